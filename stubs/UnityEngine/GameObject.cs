// Stand-in for the Unity engine: GameObject, an object of the scene holding a Transform and
// other components. Objects made by `new GameObject` are in the scene; placeholders that
// Resources and asset bundles give are assets until instantiated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		// in the scene (gets Awake/Start/Update), as opposed to an asset
		internal bool _inScene;
		// placeholder depth, -1 for an ordinary object
		internal int _placeholderDepth = -1;
		// has been active in the scene (an instantiated prefab's components were woken then)
		internal bool _wasActive;
		// kept when a scene is loaded (DontDestroyOnLoad)
		internal bool _keepOnLoad;

		public GameObject() : this("New Game Object") {}

		public GameObject(string name) : this(name, true) {}

		internal GameObject(string name, bool inScene) {
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (inScene) StandIn.register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy {
			get {
				for (Transform t = _transform; t != null; t = t._parent) {
					if (!t._gameObject._activeSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy) StandIn.activeChanged(this, !was);
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T AddComponent<T>() where T : Component {
			return (T)StandIn.addComponent(this, typeof(T));
		}

		public Component AddComponent(Type type) {
			return StandIn.addComponent(this, type);
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			foreach (Component c in _components) {
				if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			}
			// a placeholder hands out what is asked of it
			return StandIn.placeholderComponent(this, type);
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in _components) {
				if (c is T && !c._destroyed) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			foreach (GameObject go in StandIn.hierarchy(this, false)) {
				foreach (Component c in go._components) {
					if (c is T && !c._destroyed) return (T)(object)c;
				}
			}
			return (T)(object)StandIn.placeholderComponent(this, typeof(T));
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			foreach (GameObject go in StandIn.hierarchy(this, includeInactive)) {
				foreach (Component c in go._components) {
					if (c is T && !c._destroyed) list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInParent<T>() {
			for (Transform t = _transform; t != null; t = t._parent) {
				if (!t._gameObject.activeInHierarchy) continue;
				foreach (Component c in t._gameObject._components) {
					if (c is T && !c._destroyed) return (T)(object)c;
				}
			}
			return default(T);
		}

		// an active object of the scene by name, or by path ("a/b"; "/a/b" from a root object)
		public static GameObject Find(string name) {
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in StandIn.allObjects()) {
				if (!go.activeInHierarchy) continue;
				Transform t = go._transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i]) {
					t = t._parent;
					i--;
				}
				if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
			}
			return null;
		}
	}
}
