// Replaces NGUI's UIWidget: a drawn rectangle with colour, alpha, depth, size and pivot.
// Nothing is rendered; the values are kept for the code that reads them.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	/// <summary>
	/// When set, a box collider on the widget follows the widget's size.
	/// </summary>
	public bool autoResizeBoxCollider = false;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set
		{
			mWidth = Mathf.Max(0, value);
			onSizeChanged();
		}
	}

	public virtual int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Mathf.Max(0, value);
			onSizeChanged();
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>
	/// Where the pivot sits in the rectangle: (0,0) bottom-left, (1,1) top-right.
	/// </summary>
	protected Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>
	/// Copies the four anchors and lays the widget out on them at once.
	/// </summary>
	public void setAncher(AnchorPoint left, AnchorPoint right, AnchorPoint bottom, AnchorPoint top)
	{
		copyAnchor(left, leftAnchor);
		copyAnchor(right, rightAnchor);
		copyAnchor(bottom, bottomAnchor);
		copyAnchor(top, topAnchor);
		ResetAnchors();
	}

	/// <summary>
	/// Sets the pixel offsets of the four anchors, keeping their targets, and lays the widget out.
	/// </summary>
	public void setAncher(int left, int right, int bottom, int top)
	{
		leftAnchor.absolute = left;
		rightAnchor.absolute = right;
		bottomAnchor.absolute = bottom;
		topAnchor.absolute = top;
		ResetAnchors();
	}

	static void copyAnchor(AnchorPoint from, AnchorPoint to)
	{
		if (from == null) return;
		to.target = from.target;
		to.relative = from.relative;
		to.absolute = from.absolute;
	}

	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector3 scale = transform.localScale;
		float sx = scale.x != 0f ? scale.x : 1f;
		float sy = scale.y != 0f ? scale.y : 1f;
		mWidth = Mathf.Max(0, Mathf.RoundToInt((right - left) / sx));
		mHeight = Mathf.Max(0, Mathf.RoundToInt((top - bottom) / sy));
		Vector2 po = pivotOffset;
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Lerp(left, right, po.x);
		pos.y = Mathf.Lerp(bottom, top, po.y);
		transform.localPosition = pos;
		onSizeChanged();
	}

	void onSizeChanged()
	{
		if (autoResizeBoxCollider) ResizeCollider();
	}

	/// <summary>
	/// Fits a box collider on the widget to the widget's rectangle.
	/// </summary>
	public void ResizeCollider()
	{
		BoxCollider box = NGUITools.existing<BoxCollider>(gameObject);
		if (box == null) return;
		Vector3[] c = localCorners;
		box.center = (c[0] + c[2]) * 0.5f;
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}

	/// <summary>
	/// Tells the widget that its look changed. There is no drawing to refresh here.
	/// </summary>
	public virtual void MarkAsChanged()
	{
	}

	protected virtual void Update()
	{
		if (isAnchored) updateAnchorsIfNeeded();
	}
}
