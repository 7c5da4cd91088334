// Replaces NGUI's UIButton: a tinted button that runs its onClick delegates when clicked while
// enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	/// <summary>
	/// The button whose delegates are running.
	/// </summary>
	public static UIButton current;

	/// <summary>
	/// When set, dragging any touch over the button highlights it, not only the touch that
	/// pressed it.
	/// </summary>
	public bool dragHighlight = false;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public override bool isEnabled
	{
		get { return enabled; }
		set
		{
			if (enabled == value) return;
			enabled = value;
			UpdateColor(value, false);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
