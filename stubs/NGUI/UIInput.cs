// Replaces NGUI's UIInput: a text field. Its label shows the typed value, or the default text
// while the value is empty.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	/// <summary>
	/// The most characters the value takes; 0 means no limit.
	/// </summary>
	public int characterLimit = 0;

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			updateLabel();
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			mValue = v;
			updateLabel();
		}
	}

	void updateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}
