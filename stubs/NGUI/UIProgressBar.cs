// Replaces NGUI's UIProgressBar: a bar whose foreground fills the background by its value
// (0 to 1), optionally in a number of steps; scroll views use it as their scroll bars; a press
// on it sets the value where the finger is, and a drag takes the value along with the finger.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	/// <summary>
	/// With more than one step the value snaps to the nearest step (0, 1/(n-1), ..., 1).
	/// </summary>
	public int numberOfSteps = 0;

	public UIWidget backgroundWidget
	{
		get { return mBG; }
		set { mBG = value; }
	}

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { mFG = value; }
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return (float)Mathf.RoundToInt(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			mValue = Mathf.Clamp01(value);
			ForceUpdate();
		}
	}

	/// <summary>
	/// A finger pressed on the bar sets the value where it is along the background (or the
	/// foreground), from left (0) to right (1), as NGUI's slider takes a press or a drag.
	/// </summary>
	protected virtual void OnPress(bool pressed)
	{
		UIWidget bar = mBG != null ? mBG : mFG;
		if (!pressed || bar == null || UICamera.currentTouch == null) return;
		Camera cam = NGUITools.cameraFor(gameObject);
		if (cam == null) return;
		Vector3[] corners = bar.worldCorners;
		float left = cam.WorldToScreenPoint(corners[0]).x, right = cam.WorldToScreenPoint(corners[3]).x;
		if (right != left) value = (UICamera.currentTouch.pos.x - left) / (right - left);
	}

	/// <summary>
	/// A finger dragged on the bar takes the value along: its movement over the bar's width (the
	/// UI's units are the screen's pixels, as on a pixel-perfect UI root).
	/// </summary>
	protected virtual void OnDrag(Vector2 delta)
	{
		UIWidget bar = mBG != null ? mBG : mFG;
		if (bar != null && bar.width > 0) value = mValue + delta.x / bar.width;
	}

	/// <summary>
	/// Shows the value: a filled sprite fills by it, another foreground takes that part of the
	/// background's width.
	/// </summary>
	public virtual void ForceUpdate()
	{
		if (mFG == null) return;
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null)
		{
			sprite.fillAmount = value;
		}
		else if (mBG != null)
		{
			mFG.width = Mathf.RoundToInt(mBG.width * value);
		}
	}
}
