// Stand-in for the Unity engine: Object, the base of every engine object. A destroyed object
// compares equal to null, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool _destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static Object Instantiate(Object original) {
			return StandIn.instantiate(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object clone = StandIn.instantiate(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : (clone is Component ? ((Component)clone).transform : null);
			if (t != null) {
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		// removed at the end of the frame
		public static void Destroy(Object obj) {
			StandIn.destroyLater(obj);
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type) {
			foreach (Object o in StandIn.findObjects(type)) {
				return o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> list = new List<T>();
			foreach (Object o in StandIn.findObjects(typeof(T))) {
				list.Add((T)o);
			}
			return list.ToArray();
		}

		// the object (a root) stays when a scene is loaded
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go._transform.root()._gameObject._keepOnLoad = true;
		}

		static bool isNull(Object o) {
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool an = isNull(a), bn = isNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !isNull(o); }

		public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && isNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}
}
