using UnityEngine;

/// <summary>
/// 言語リソースを参照してラベルを設定するクラス.
/// </summary>
[ExecuteInEditMode]
public class UILabelLocaleSetter : MonoBehaviour
{
	/// <summary> ラベル </summary>
	[SerializeField]
	private UILabel _label;

	/// <summary> 言語キー </summary>
	[SerializeField]
	private string _key;

	/// <summary> Use this for initialization </summary>
	private void Start()
	{
		// With ExecuteInEditMode, Start also runs in the editor, so the label shows its localized
		// text at edit time.
		Sys.assert(_label != null, "_label is null.");
		Sys.assert(!string.IsNullOrEmpty(_key), "_key is null or empty.");

		// キーからマスタデータ取得
		MasterLocale locale = DataManager.getInstance().masterLocale.get(_key);

		Sys.assert(locale != null, "key is undefined.\t\"" + _key + "\"");

		_label.text = locale.msg;
	}
}
