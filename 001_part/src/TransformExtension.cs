using UnityEngine;

/// <summary>
/// Helpers for the children of a transform.
/// </summary>
public static class TransformExtension {
	// 子オブジェクトをすべて破棄(破棄はフレームの終わり)
	public static void DestroyChildren(Transform parent) {
		foreach (Transform child in parent) {
			Object.Destroy(child.gameObject);
		}
	}

	// 子オブジェクトを切り離して破棄(すぐに子の数から外れる)
	public static void DestroyChildrenWithDetach(Transform parent) {
		var children = new System.Collections.Generic.List<Transform>();
		foreach (Transform child in parent) {
			children.Add(child);
		}
		parent.DetachChildren();
		foreach (Transform child in children) {
			Object.Destroy(child.gameObject);
		}
	}
}
