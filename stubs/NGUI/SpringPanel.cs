// Replaces NGUI's SpringPanel: springs a panel (and its scroll view) to a target position,
// closing a share of the distance each frame by the strength, then stops.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	bool mHasTarget = false;

	/// <summary>
	/// Springs the object to the position (in its parent's space).
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.mHasTarget = true;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		if (!mHasTarget)
		{
			// never begun: there is nowhere to go
			enabled = false;
			return;
		}
		Vector3 before = transform.localPosition;
		float share = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 after = before + (target - before) * share;
		bool done = (target - after).sqrMagnitude < 0.01f;
		if (done) after = target;
		move(after - before);
		if (done)
		{
			mHasTarget = false;
			enabled = false;
		}
	}

	void move(Vector3 offset)
	{
		UIScrollView sv = NGUITools.existing<UIScrollView>(gameObject);
		if (sv != null)
		{
			sv.MoveRelative(offset);
			return;
		}
		transform.localPosition += offset;
		UIPanel panel = NGUITools.existing<UIPanel>(gameObject);
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			panel.clipOffset = new Vector2(co.x - offset.x, co.y - offset.y);
		}
	}
}
