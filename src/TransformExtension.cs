using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shorthands on a transform: one axis of its position, rotation or scale, its children, and
/// moving it under another parent.
/// </summary>
public static class TransformExtension {
	//=========================================================================
	// 位置
	//=========================================================================
	public static void SetLocalPos(this Transform t, float x, float y, float z) {
		t.localPosition = new Vector3(x, y, z);
	}

	public static void SetLocalPosX(this Transform t, float x) {
		// localPosition returns a copy of the struct. Edit the copy and assign it back, because
		// changing p alone moves nothing.
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}

	public static void SetLocalPosY(this Transform t, float y) {
		Vector3 p = t.localPosition;
		p.y = y;
		t.localPosition = p;
	}

	public static void AddLocalPosX(this Transform t, float x) {
		t.SetLocalPosX(t.localPosition.x + x);
	}

	public static void AddLocalPosY(this Transform t, float y) {
		t.SetLocalPosY(t.localPosition.y + y);
	}

	/// <summary>
	/// This works in world space, unlike the local setters above.
	/// </summary>
	public static void SetPosY(this Transform t, float y) {
		Vector3 p = t.position;
		p.y = y;
		t.position = p;
	}

	//=========================================================================
	// 回転
	//=========================================================================
	public static void SetEulerAngles(this Transform t, float x, float y, float z) {
		t.eulerAngles = new Vector3(x, y, z);
	}

	public static void SetEulerAnglesY(this Transform t, float y) {
		// eulerAngles is read back as an equivalent triple in the range 0 to 360, not as the
		// values that were set. Setting one axis can therefore change how the others read.
		Vector3 e = t.eulerAngles;
		e.y = y;
		t.eulerAngles = e;
	}

	public static void SetEulerAnglesZ(this Transform t, float z) {
		Vector3 e = t.eulerAngles;
		e.z = z;
		t.eulerAngles = e;
	}

	public static void AddEulerAnglesZ(this Transform t, float z) {
		// The sum wraps on assignment. For example, 350 + 20 is stored as 10.
		t.SetEulerAnglesZ(t.eulerAngles.z + z);
	}

	public static void SetLocalEulerAngles(this Transform t, float x, float y, float z) {
		t.localEulerAngles = new Vector3(x, y, z);
	}

	public static void SetLocalEulerAnglesY(this Transform t, float y) {
		Vector3 e = t.localEulerAngles;
		e.y = y;
		t.localEulerAngles = e;
	}

	//=========================================================================
	// 拡縮
	//=========================================================================
	public static void SetLocalScale(this Transform t, float x, float y, float z) {
		t.localScale = new Vector3(x, y, z);
	}

	public static void SetLocalScaleX(this Transform t, float x) {
		Vector3 s = t.localScale;
		s.x = x;
		t.localScale = s;
	}

	//=========================================================================
	// 親子
	//=========================================================================
	// 親を変えても、ローカルの位置・回転・拡縮とレイヤーはそのまま
	public static void SetParentKeepingLocalWithoutLayer(this Transform t, Transform parent) {
		// Assigning parent keeps the world transform, so the local values are saved first and
		// restored after the move.
		Vector3 pos = t.localPosition;
		Quaternion rot = t.localRotation;
		Vector3 scale = t.localScale;
		t.parent = parent;
		t.localPosition = pos;
		t.localRotation = rot;
		t.localScale = scale;
	}

	// 子孫から名前で探す(深さ優先). 見つからなければnull
	public static Transform FindRecursively(this Transform t, string name) {
		// The search is depth-first, so a child's whole subtree is searched before the next
		// sibling. t itself is never matched.
		foreach (Transform child in t) {
			if (child.name == name) {
				return child;
			}
			Transform found = child.FindRecursively(name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	// 子オブジェクトをすべて破棄(破棄はフレームの終わり)
	public static void DestroyChildren(this Transform parent) {
		foreach (Transform child in parent) {
			// Destroy takes effect at the end of the frame. The children still count in childCount
			// until then, which also keeps this loop valid.
			Object.Destroy(child.gameObject);
		}
	}

	// 子オブジェクトを切り離して破棄(すぐに子の数から外れる)
	public static void DestroyChildrenWithDetach(this Transform parent) {
		// The children are copied first, because DetachChildren empties the list the enumerator
		// walks.
		var children = new List<Transform>();
		foreach (Transform child in parent) {
			children.Add(child);
		}
		// The detached children move to the scene root until they are destroyed at the end of the
		// frame.
		parent.DetachChildren();
		foreach (Transform child in children) {
			Object.Destroy(child.gameObject);
		}
	}
}
