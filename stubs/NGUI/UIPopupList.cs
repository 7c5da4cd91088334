// Replaces NGUI's UIPopupList: a list of items of which one is chosen; choosing one runs the
// onChange delegates.
using System.Collections.Generic;

public class UIPopupList : UIWidgetContainer
{
	/// <summary>
	/// The list whose onChange delegates are running.
	/// </summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}
