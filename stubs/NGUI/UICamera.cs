// Replaces NGUI's UICamera: the input side of the UI. NGUI tells objects about touches by
// sending them messages (OnPress, OnClick, OnDrag, ...). Here a touch only comes from the program
// that drives the game, through tap() and drag(); nothing is ever pressed by itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// One finger on the screen (or the mouse).
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;					// screen position
		public Vector2 delta;				// movement since the last frame
		public GameObject pressed;			// object the touch went down on
	}

	public bool allowMultiTouch = true;

	public static MouseOrTouch currentTouch = null;

	/// <summary>
	/// Gets the messages of touches that hit no UI object.
	/// </summary>
	public static GameObject fallThrough = null;

	/// <summary>
	/// Touches reach objects only while no more fingers than this are down.
	/// </summary>
	public static uint permissionButtonTouchFingerCount = 1;

	static readonly List<MouseOrTouch> mTouches = new List<MouseOrTouch>();

	public static int touchCount { get { return mTouches.Count; } }

	public static MouseOrTouch GetTouch(int id)
	{
		return id >= 0 && id < mTouches.Count ? mTouches[id] : null;
	}

	/// <summary>
	/// One finger goes down on the object and comes up again: the object gets OnPress(true),
	/// OnPress(false) and OnClick, as NGUI sends them. The touch sits at the object's place on the
	/// screen of the camera that shows it. A null object means a touch on no UI object, which
	/// goes to fallThrough. An inactive object is under no touch and gets nothing. An object of the
	/// 3D world (a collider under no UIRoot) is no UI object either: the touch goes to fallThrough, at
	/// the place on the screen where a camera that shows the collider sees it.
	/// </summary>
	public static void tap(GameObject go)
	{
		Collider col = go == null || !go.activeInHierarchy || NGUITools.FindInParents<UIRoot>(go.transform) != null ? null : go.GetComponentsInChildren<Collider>().FirstOrDefault();
		if (col != null) { tap(null, screenPosOf(col)); return; }
		GameObject target = go != null ? go : fallThrough;
		tap(go, screenPosOf(target));
	}

	/// <summary>
	/// As tap(go), at the given screen position.
	/// </summary>
	public static void tap(GameObject go, Vector2 screenPos)
	{
		GameObject target = go != null ? go : fallThrough;
		if (target == null || !target.activeInHierarchy) return;

		MouseOrTouch touch = new MouseOrTouch();
		touch.pos = screenPos;
		touch.delta = Vector2.zero;
		touch.pressed = target;
		mTouches.Add(touch);
		currentTouch = touch;
		try
		{
			if (mTouches.Count <= permissionButtonTouchFingerCount)
			{
				send(target, "OnPress", true);
				send(target, "OnPress", false);
				send(target, "OnClick", null);
			}
		}
		finally
		{
			touch.pressed = null;
			mTouches.Remove(touch);
			currentTouch = null;
		}
	}

	/// <summary>
	/// One finger goes down on the object, moves over the screen by delta in the given number of
	/// steps, a frame after each, and comes up, as NGUI tells it: OnPress(true) to the object; at each
	/// step OnDragOut to what the finger leaves and OnDragOver to what it comes onto (each with the
	/// object), then OnDrag(the step's delta) to the object; at the end OnDragOut to what the finger is
	/// over and OnPress(false) to the object. The engine's Input holds the touch while it is down.
	/// </summary>
	public static void drag(GameObject go, Vector2 delta, int steps)
	{
		if (go == null || !go.activeInHierarchy) return;
		MouseOrTouch touch = new MouseOrTouch();
		touch.pos = screenPosOf(go);
		touch.delta = delta / steps;
		touch.pressed = go;
		mTouches.Add(touch);
		currentTouch = touch;
		StandIn.touches.Add(new Touch { position = touch.pos, phase = TouchPhase.Began });
		GameObject over = null;
		try
		{
			send(go, "OnPress", true);
			for (int i = 0; i < steps; i++)
			{
				touch.pos += touch.delta;
				StandIn.touches[0] = new Touch { position = touch.pos, deltaPosition = touch.delta, phase = TouchPhase.Moved };
				GameObject now = under(touch.pos);
				if (now != over && over != null) send(over, "OnDragOut", go);
				if (now != over && now != null) send(now, "OnDragOver", go);
				over = now;
				send(go, "OnDrag", touch.delta);
				StandIn.runFrame();
			}
			if (over != null) send(over, "OnDragOut", go);
			send(go, "OnPress", false);
		}
		finally
		{
			touch.pressed = null;
			mTouches.Remove(touch);
			currentTouch = null;
			StandIn.touches.Clear();
		}
	}

	// what lies under the screen position: the object of the nearest collider that the ray of the
	// camera showing it hits there, or null
	static GameObject under(Vector2 pos)
	{
		GameObject found = null;
		float nearest = float.MaxValue;
		foreach (Collider col in StandIn.findObjects(typeof(Collider)))
		{
			Camera cam = NGUITools.cameraFor(col.gameObject);
			RaycastHit hit;
			if (cam != null && col.Raycast(cam.ScreenPointToRay(pos), out hit, float.MaxValue) && hit.distance < nearest)
			{
				nearest = hit.distance;
				found = col.gameObject;
			}
		}
		return found;
	}

	// the collider's centre on the screen of the first camera whose ray through it hits the collider,
	// a camera on the collider's layer first (the game's cameras draw the layer that they are on)
	static Vector2 screenPosOf(Collider col)
	{
		Vector3 centre = col is CapsuleCollider ? ((CapsuleCollider)col).center : col is BoxCollider ? ((BoxCollider)col).center : Vector3.zero;
		Vector3 world = col.transform.localToWorldMatrix.MultiplyPoint3x4(centre);
		foreach (Camera cam in Camera.allCameras.OrderBy(c => c.gameObject.layer == col.gameObject.layer ? 0 : 1))
		{
			Vector3 p = cam.WorldToScreenPoint(world);
			RaycastHit hit;
			if (col.Raycast(cam.ScreenPointToRay(p), out hit, float.MaxValue)) return new Vector2(p.x, p.y);
		}
		return screenPosOf(col.gameObject);
	}

	static Vector2 screenPosOf(GameObject go)
	{
		Camera cam = go != null ? NGUITools.cameraFor(go) : null;
		if (cam == null) return Vector2.zero;
		Vector3 p = cam.WorldToScreenPoint(go.transform.position);
		return new Vector2(p.x, p.y);
	}

	/// <summary>
	/// Calls the message's method on every script of the object, as the engine's SendMessage does:
	/// the method of that name (public or not, declared on the script or a base) that takes the
	/// argument, or that takes nothing.
	/// </summary>
	static void send(GameObject go, string message, object arg)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			MethodInfo m = findMethod(mb.GetType(), message, arg);
			if (m == null) continue;
			try
			{
				m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
			}
		}
	}

	static MethodInfo findMethod(Type type, string name, object arg)
	{
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			MethodInfo m = arg != null ? t.GetMethod(name, flags, null, new Type[] { arg.GetType() }, null) : null;
			if (m == null) m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
			if (m != null) return m;
		}
		return null;
	}
}
