// Replaces NGUI's UIPanel: the rectangle that holds widgets, with its alpha, depth and clipping
// region (a clipped panel shows only the part of its children inside the region).
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		SoftClip,
	}

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	Camera mCam;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>
	/// How far the clipping region is moved; a scroll view moves it against its own movement.
	/// </summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>
	/// The region the panel shows, in its own space: the clipping region, or the screen when the
	/// panel does not clip.
	/// </summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping != Clipping.None)
			{
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			}
			Vector2 size = screenSize();
			return new Vector4(0f, 0f, size.x, size.y);
		}
	}

	public float width { get { return finalClipRegion.z; } }
	public float height { get { return finalClipRegion.w; } }

	public Vector2 GetViewSize()
	{
		Vector4 r = finalClipRegion;
		return new Vector2(r.z, r.w);
	}

	/// <summary>
	/// The camera that shows the panel; found when the anchors are reset.
	/// </summary>
	public Camera anchorCamera { get { return mCam; } }

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f;
			float y0 = r.y - r.w * 0.5f;
			float x1 = x0 + r.z;
			float y1 = y0 + r.w;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>
	/// Anchors move the clipping region's sides (a panel without clipping has no sides to move).
	/// </summary>
	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		if (mClipping == Clipping.None) return;
		Transform parent = transform.parent;
		Vector3 lb = new Vector3(left, bottom);
		Vector3 rt = new Vector3(right, top);
		if (parent != null)
		{
			lb = parent.localToWorldMatrix.MultiplyPoint3x4(lb);
			rt = parent.localToWorldMatrix.MultiplyPoint3x4(rt);
		}
		lb = transform.worldToLocalMatrix.MultiplyPoint3x4(lb);
		rt = transform.worldToLocalMatrix.MultiplyPoint3x4(rt);
		mClipRange = new Vector4((lb.x + rt.x) * 0.5f - mClipOffset.x, (lb.y + rt.y) * 0.5f - mClipOffset.y, rt.x - lb.x, rt.y - lb.y);
	}

	public override void ResetAnchors()
	{
		mCam = NGUITools.cameraFor(gameObject);
		base.ResetAnchors();
	}

	/// <summary>
	/// The screen in UI units of the UI root above the panel.
	/// </summary>
	Vector2 screenSize()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
		float h = root != null ? root.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / Mathf.Max(1, Screen.height), h);
	}

	/// <summary>
	/// Asks for the panel's widgets to be drawn again; nothing is drawn here, so nothing waits.
	/// </summary>
	public void SetDirty()
	{
	}

	/// <summary>
	/// Frees the buffers kept for drawing between scenes; nothing is drawn here, so none are kept.
	/// </summary>
	public static void releaseCachedWork()
	{
	}
}
