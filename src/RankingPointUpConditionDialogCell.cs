/*
 * Displays one condition line as either a heading or a bullet entry. A string that starts with the
 * content marker ("・" by default) shows in the content label with the marker removed; any other
 * string shows in the title label. Only the matching GameObject is active. height returns the
 * height of the active label, and the dialog uses it to stack the cells.
 */
using UnityEngine;

public class RankingPointUpConditionDialogCell : MonoBehaviour
{
	[SerializeField]
	private UILabel _labelTitle;

	[SerializeField]
	private UILabel _labelContent;

	[SerializeField]
	private GameObject _titleGo;

	[SerializeField]
	private GameObject _contentGo;

	[SerializeField]
	private string _contentKey = "・";

	private bool _isTitle;

	/// <summary>
	/// Only valid after init, because _isTitle picks which label is measured.
	/// </summary>
	public int height => (!_isTitle) ? _labelContent.height : _labelTitle.height;

	public void init(Transform parent, Vector3 pos, string label)
	{
		base.transform.SetParent(parent, false);
		base.transform.localPosition = pos;
		// A null or empty label counts as a title, so Substring never runs on it. For example,
		// "・Win 3 times" shows "Win 3 times" as content, and "Bonus" shows as a title.
		_isTitle = (string.IsNullOrEmpty(label) || label.Substring(0, 1) != _contentKey);
		_titleGo.SetActive(_isTitle);
		_contentGo.SetActive(!_isTitle);
		if (_isTitle)
		{
			_labelTitle.text = label;
		}
		else
		{
			_labelContent.text = label.Substring(1, label.Length - 1);
		}
	}

	private void Start()
	{
		Sys.assert(_labelTitle != null, "labelContent is null.");
		Sys.assert(_labelContent != null, "labelContent is null.");
	}
}
