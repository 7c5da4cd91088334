// Replaces NGUI's UIScrollView: moves the widgets under it inside the clipping region of its panel.
// Moving the view moves its object and the panel's clip offset the other way, so the region
// stays where it is on the screen while the content passes under it.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	/// <summary>
	/// Part of the view's size that one full turn of the wheel (Scroll(1)) moves the content.
	/// </summary>
	public float scrollWheelFactor = 0.25f;

	/// <summary>
	/// Called when a drag of the view ends.
	/// </summary>
	public OnDragNotification onDragFinished;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>
	/// The speed the content keeps after a drag. Only a drag gives momentum, and the player does
	/// not drag here, so there is none.
	/// </summary>
	public Vector3 currentMomentum
	{
		get { return Vector3.zero; }
	}

	/// <summary>
	/// The box around the active widgets under the view, in the view's space.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			bool any = false;
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			{
				if (!w.enabled) continue;
				foreach (Vector3 wc in w.worldCorners)
				{
					Vector3 p = toLocal.MultiplyPoint3x4(wc);
					if (!any)
					{
						min = p;
						max = p;
						any = true;
						continue;
					}
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	/// <summary>
	/// The shown region in the view's space, inside the soft edges: x, y = min corner; z, w = max.
	/// </summary>
	Vector4 viewRegion()
	{
		Vector4 r = panel.finalClipRegion;
		Vector2 soft = panel.clipping != UIPanel.Clipping.None ? panel.clipSoftness : Vector2.zero;
		return new Vector4(r.x - r.z * 0.5f + soft.x, r.y - r.w * 0.5f + soft.y, r.x + r.z * 0.5f - soft.x, r.y + r.w * 0.5f - soft.y);
	}

	/// <summary>
	/// Moves the content by the offset; the clipping region stays in place on the screen.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			p.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y);
		}
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Scrolls the content as a turn of the mouse wheel does: a positive amount shows what lies
	/// further on (to the right, or below).
	/// </summary>
	public void Scroll(float delta)
	{
		Vector4 v = viewRegion();
		if (movement == Movement.Horizontal)
		{
			MoveRelative(new Vector3(-delta * scrollWheelFactor * (v.z - v.x), 0f, 0f));
		}
		else
		{
			MoveRelative(new Vector3(0f, delta * scrollWheelFactor * (v.w - v.y), 0f));
		}
	}

	/// <summary>
	/// Puts the start of the content (its left edge, or its top) at the start of the region.
	/// </summary>
	public void ResetPosition()
	{
		Bounds b = bounds;
		Vector4 v = viewRegion();
		if (movement == Movement.Horizontal)
		{
			MoveRelative(new Vector3(v.x - b.min.x, 0f, 0f));
		}
		else
		{
			MoveRelative(new Vector3(0f, v.w - b.max.y, 0f));
		}
	}

	/// <summary>
	/// Brings content that has left the region back: content larger than the region must cover
	/// it, smaller content starts at the region's start. Instantly, or with a spring.
	/// Returns whether the content had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;
		Vector4 v = viewRegion();
		Vector3 move = Vector3.zero;
		if (horizontal && movement == Movement.Horizontal)
		{
			if (b.size.x <= v.z - v.x || b.min.x > v.x) move.x = v.x - b.min.x;
			else if (b.max.x < v.z) move.x = v.z - b.max.x;
		}
		if (vertical && movement == Movement.Vertical)
		{
			if (b.size.y <= v.w - v.y || b.max.y < v.w) move.y = v.w - b.max.y;
			else if (b.min.y > v.y) move.y = v.y - b.min.y;
		}
		if (move.sqrMagnitude < 0.0001f) return false;
		if (instant) MoveRelative(move);
		else SpringPanel.Begin(gameObject, transform.localPosition + move, 13f);
		return true;
	}

	/// <summary>
	/// Sets the scroll bars to how far the content is scrolled: 0 at its start, 1 at its end.
	/// The box of the content is measured anew each time.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		Bounds b = bounds;
		Vector4 v = viewRegion();
		if (horizontalScrollBar != null)
		{
			float extra = b.size.x - (v.z - v.x);
			horizontalScrollBar.value = extra > 0f ? Mathf.Clamp01((v.x - b.min.x) / extra) : 0f;
		}
		if (verticalScrollBar != null)
		{
			float extra = b.size.y - (v.w - v.y);
			verticalScrollBar.value = extra > 0f ? Mathf.Clamp01((b.max.y - v.w) / extra) : 0f;
		}
	}
}
