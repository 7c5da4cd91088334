// Replaces NGUI's UIRect: the base of widgets and panels, a rectangle that can be anchored by its
// four sides to another rectangle (or to the UI root, which spans the screen).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One side's anchor: the side sits at `relative` (0 = target's left/bottom, 1 = right/top)
	/// of the target's rectangle plus `absolute` pixels.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>
	/// False until the anchors have been applied; clearing it makes the next update apply them again.
	/// </summary>
	[System.NonSerialized] public bool mAnchorsCached = false;

	public abstract float alpha { get; set; }

	protected bool isAnchored
	{
		get
		{
			return (leftAnchor != null && leftAnchor.target) || (rightAnchor != null && rightAnchor.target)
				|| (bottomAnchor != null && bottomAnchor.target) || (topAnchor != null && topAnchor.target);
		}
	}

	/// <summary>
	/// The rectangle's corners in its own space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public abstract Vector3[] localCorners { get; }

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.localToWorldMatrix.MultiplyPoint3x4(c[i]);
			return c;
		}
	}

	/// <summary>
	/// Gives the rectangle the sides that its anchors name, in its parent's space.
	/// </summary>
	protected abstract void OnAnchor(float left, float bottom, float right, float top);

	public virtual void ResetAnchors()
	{
		mAnchorsCached = false;
		UpdateAnchors();
	}

	/// <summary>
	/// Applies the anchors: each anchored side is placed on its target's rectangle; a side without
	/// a target keeps where it is.
	/// </summary>
	public void UpdateAnchors()
	{
		mAnchorsCached = true;
		if (!isAnchored) return;
		Transform parent = transform.parent;
		Vector3[] own = localCorners;
		for (int i = 0; i < 4; ++i) own[i] = toParent(transform.localToWorldMatrix.MultiplyPoint3x4(own[i]), parent);
		float left = anchorSide(leftAnchor, parent, true, own[0].x);
		float right = anchorSide(rightAnchor, parent, true, own[2].x);
		float bottom = anchorSide(bottomAnchor, parent, false, own[0].y);
		float top = anchorSide(topAnchor, parent, false, own[2].y);
		OnAnchor(left, bottom, right, top);
	}

	protected void updateAnchorsIfNeeded()
	{
		if (!mAnchorsCached) UpdateAnchors();
	}

	static Vector3 toParent(Vector3 world, Transform parent)
	{
		return parent != null ? parent.worldToLocalMatrix.MultiplyPoint3x4(world) : world;
	}

	static float anchorSide(AnchorPoint ap, Transform parent, bool horizontal, float current)
	{
		if (ap == null || !ap.target) return current;
		Vector3[] c = targetCorners(ap.target);
		Vector3 lo = toParent(c[0], parent);
		Vector3 hi = toParent(c[2], parent);
		float v = horizontal ? Mathf.Lerp(lo.x, hi.x, ap.relative) : Mathf.Lerp(lo.y, hi.y, ap.relative);
		return v + ap.absolute;
	}

	/// <summary>
	/// World corners of an anchor target: its rectangle, the screen for the UI root, else its point.
	/// </summary>
	static Vector3[] targetCorners(Transform target)
	{
		UIRect rect = NGUITools.existing<UIRect>(target.gameObject);
		if (rect != null) return rect.worldCorners;
		UIRoot root = NGUITools.existing<UIRoot>(target.gameObject);
		Vector3[] c = new Vector3[4];
		if (root != null)
		{
			float h = root.activeHeight * 0.5f;
			float w = h * Screen.width / Mathf.Max(1, Screen.height);
			c[0] = new Vector3(-w, -h); c[1] = new Vector3(-w, h); c[2] = new Vector3(w, h); c[3] = new Vector3(w, -h);
			for (int i = 0; i < 4; ++i) c[i] = target.localToWorldMatrix.MultiplyPoint3x4(c[i]);
			return c;
		}
		for (int i = 0; i < 4; ++i) c[i] = target.position;
		return c;
	}
}
