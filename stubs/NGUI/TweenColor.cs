// Replaces NGUI's TweenColor: tweens the colour of the object's widget.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mColor = Color.white;		// kept when the object has no widget

	UIWidget widget
	{
		get
		{
			if (mWidget == null) mWidget = NGUITools.existing<UIWidget>(gameObject);
			return mWidget;
		}
	}

	public Color value
	{
		get { return widget != null ? widget.color : mColor; }
		set
		{
			mColor = value;
			if (widget != null) widget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp.finishIfInstant();
		return comp;
	}
}
