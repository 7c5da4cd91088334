// Replaces NGUI's UIButtonColor: tints the target widget by the touch's state (normal, hover,
// pressed, disabled), tweening the colour over `duration`. The touch's messages (OnPress,
// OnHover, OnDragOver, ...) come from UICamera.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	/// <summary>
	/// The object whose widget is tinted; this object when not set.
	/// </summary>
	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
	public Color disabledColor = Color.gray;
	public float duration = 0.2f;

	protected Color mDefaultColor = Color.white;
	protected bool mStarted = false;

	/// <summary>
	/// The colour of the normal state: the target widget's colour when the button starts.
	/// </summary>
	public Color defaultColor
	{
		get
		{
			start();
			return mDefaultColor;
		}
		set
		{
			start();
			mDefaultColor = value;
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	void start()
	{
		if (mStarted) return;
		mStarted = true;
		Init();
	}

	protected virtual void Init()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = NGUITools.existing<UIWidget>(tweenTarget);
		if (widget != null) mDefaultColor = widget.color;
	}

	protected virtual void Start()
	{
		start();
	}

	/// <summary>
	/// A button that starts or stops listening shows its normal colour at once.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (mStarted) tint(mDefaultColor, true);
	}

	protected virtual void OnDisable()
	{
		if (mStarted) tint(mDefaultColor, true);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		start();
		tint(isPressed ? pressed : mDefaultColor, false);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!isEnabled) return;
		start();
		tint(isOver ? hover : mDefaultColor, false);
	}

	protected virtual void OnDragOver()
	{
		if (!isEnabled) return;
		start();
		tint(pressed, false);
	}

	protected virtual void OnDragOut()
	{
		if (!isEnabled) return;
		start();
		tint(mDefaultColor, false);
	}

	protected virtual void OnSelect(bool isSelected)
	{
		if (!isEnabled) return;
		start();
		tint(isSelected ? hover : mDefaultColor, false);
	}

	/// <summary>
	/// Shows the normal colour, or the disabled one, at once or over the duration.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		start();
		tint(shouldBeEnabled ? mDefaultColor : disabledColor, immediate);
	}

	void tint(Color color, bool immediate)
	{
		if (tweenTarget == null) return;
		TweenColor.Begin(tweenTarget, immediate ? 0f : duration, color);
	}
}
