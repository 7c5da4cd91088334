// Replaces NGUI's UICenterOnChild: springs the scroll view above it so that a child sits at the
// centre of the view.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;

	public void CenterOn(Transform target)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(transform);
		if (target == null || panel == null) return;
		UIScrollView sv = NGUITools.existing<UIScrollView>(panel.gameObject);
		Transform pt = panel.transform;

		Vector3[] c = panel.worldCorners;
		Vector3 center = (c[0] + c[2]) * 0.5f;
		Matrix4x4 toParent = pt.parent != null ? pt.parent.worldToLocalMatrix : Matrix4x4.identity;
		Vector3 offset = toParent.MultiplyPoint3x4(target.position) - toParent.MultiplyPoint3x4(center);
		if (sv != null)
		{
			if (sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			else offset.x = 0f;
		}
		offset.z = 0f;
		SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength);
	}
}
