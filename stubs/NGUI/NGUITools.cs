// Replaces NGUI's NGUITools: helpers that walk the object tree.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// The first component of the type on the transform or above it.
	/// </summary>
	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = existing<T>(t.gameObject);
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// The object's component of the type if it has one. Unlike GetComponent, this never makes one
	/// on a placeholder object.
	/// </summary>
	internal static T existing<T>(GameObject go) where T : class
	{
		T[] comps = go.GetComponents<T>();
		return comps.Length > 0 ? comps[0] : null;
	}

	/// <summary>
	/// The camera that shows the object: the one under the object's UI root, else the main
	/// camera, else any camera.
	/// </summary>
	internal static Camera cameraFor(GameObject go)
	{
		UIRoot root = FindInParents<UIRoot>(go.transform);
		Camera cam = null;
		if (root != null)
		{
			Camera[] under = root.GetComponentsInChildren<Camera>();
			if (under.Length > 0) cam = under[0];
		}
		if (cam == null) cam = Camera.main;
		if (cam == null)
		{
			Camera[] all = Camera.allCameras;
			if (all.Length > 0) cam = all[0];
		}
		return cam;
	}
}
