// Replaces NGUI's UILabel: a widget that shows text. The text is kept as set; the label's height
// follows the text, wrapped at the label's width (see NGUIText for how text is measured).
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public enum Modifier
	{
		None,
		ToUppercase,
		ToLowercase,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] float mOutlineWidth = 1f;
	[SerializeField] Color mOutlineColor = Color.black;
	[SerializeField] Modifier mModifier = Modifier.None;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			fitText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			mFontSize = value;
			fitText();
		}
	}

	/// <summary>
	/// The most lines the label shows; 0 means no limit.
	/// </summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set
		{
			mMaxLineCount = value;
			fitText();
		}
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public float outlineWidth
	{
		get { return mOutlineWidth; }
		set { mOutlineWidth = value; }
	}

	public Color outlineColor
	{
		get { return mOutlineColor; }
		set { mOutlineColor = value; }
	}

	public Modifier modifier
	{
		get { return mModifier; }
		set { mModifier = value; }
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set { mApplyGradient = value; }
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set { mGradientTop = value; }
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set { mGradientBottom = value; }
	}

	public override int width
	{
		get { return base.width; }
		set
		{
			base.width = value;
			fitText();
		}
	}

	/// <summary>
	/// Sets the height to the lines the text takes: each '\n' line wraps as often as it is wider
	/// than the label.
	/// </summary>
	void fitText()
	{
		if (string.IsNullOrEmpty(mText)) return;
		NGUIText.fontSize = mFontSize;
		int lines = 0;
		foreach (string line in mText.Split('\n'))
		{
			float w = NGUIText.CalculatePrintedSize(line).x;
			lines += (mWidth > 0 && w > mWidth) ? Mathf.CeilToInt(w / mWidth) : 1;
		}
		if (mMaxLineCount > 0) lines = Mathf.Min(lines, mMaxLineCount);
		mHeight = lines * mFontSize;
		if (autoResizeBoxCollider) ResizeCollider();
	}
}
