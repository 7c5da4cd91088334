// Stand-in for the Unity engine: the engine's own work, which the real engine does in native
// code: the objects of the scene, the frame loop, the scripts' messages, scenes by name, the data
// folder. Its public members are the control surface for the program's player and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class StandIn
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Object> _pendingDestroy = new List<Object>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static string _pendingScene;
		internal static bool _resumeNextFrame;
		static readonly List<KeyValuePair<string, AsyncOperation>> _pendingAdditive = new List<KeyValuePair<string, AsyncOperation>>();

		// frames run so far
		public static int frameCount;

		// raised with the scene name whenever Application.LoadLevel creates a scene object
		public static event Action<string> sceneLoaded;

		// the folder for persistentDataPath, temporaryCachePath, StreamingAssets and the WWW cache
		public static void setDataFolder(string dir) {
			dir = Path.GetFullPath(dir);
			Application._dataFolder = dir;
			Directory.CreateDirectory(Application.persistentDataPath);
			Directory.CreateDirectory(Application.temporaryCachePath);
			Directory.CreateDirectory(Application.streamingAssetsPath);
			Directory.CreateDirectory(Caching.folder);
		}

		// every live object of the scene
		public static IEnumerable<GameObject> allObjects() {
			return _objects.Where(o => !o._destroyed).ToArray();
		}

		// destroys every object and starts over: time, frames, coroutines, loaded resources, touches, random numbers
		public static void reset() {
			foreach (GameObject go in _objects.ToArray()) {
				if (go._transform._parent == null) destroyNow(go);
			}
			_objects.Clear();
			_behaviours.Clear();
			_pendingDestroy.Clear();
			_coroutines.Clear();
			_pendingScene = null;
			_pendingAdditive.Clear();
			_resumeNextFrame = false;
			sceneLoaded = null;
			frameCount = 0;
			Time.reset();
			Application.targetFrameRate = -1;
			Resources.clear();
			touches.Clear();
			Random._random = new System.Random(0);
		}

		// one whole frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene load
		public static void runFrame() {
			frameCount++;
			Time.advance();
			if (_resumeNextFrame) {
				_resumeNextFrame = false;
				applicationPause(false);
			}
			// a server answers in real time: while a request is on the wire, frames keep its pace
			if (WWW._pending > 0) System.Threading.Thread.Sleep(1000 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30));
			deliverPluginMessages();
			foreach (MonoBehaviour b in _behaviours.ToArray()) {
				if (!b._destroyed && !b._started && b.isActiveAndEnabled) {
					b._started = true;
					object r = send(b, "Start");
					if (r is System.Collections.IEnumerator) startCoroutine(b, (System.Collections.IEnumerator)r, null);
				}
			}
			foreach (MonoBehaviour b in _behaviours.ToArray()) {
				if (!b._destroyed && b._started && b.isActiveAndEnabled) send(b, "Update");
			}
			stepCoroutines(false);
			foreach (MonoBehaviour b in _behaviours.ToArray()) {
				if (!b._destroyed && b._started && b.isActiveAndEnabled) send(b, "LateUpdate");
			}
			stepCoroutines(true);
			// what an OnDestroy destroys in turn goes at the next frame's end, not with this list
			Object[] dying = _pendingDestroy.ToArray();
			_pendingDestroy.Clear();
			foreach (Object o in dying) {
				destroyNow(o);
			}
			if (_pendingScene != null) {
				string scene = _pendingScene;
				_pendingScene = null;
				loadScene(scene, true);
			}
			foreach (KeyValuePair<string, AsyncOperation> p in _pendingAdditive.ToArray()) {
				_pendingAdditive.Remove(p);
				loadScene(p.Key, false);
				p.Value._isDone = true;
			}
		}

		// ---- scenes

		// a whole scene (op null) or one added beside the others
		internal static void loadLevel(string name, AsyncOperation op) {
			if (op == null) {
				_pendingScene = name;
			} else {
				_pendingAdditive.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			}
		}

		// the scene's objects go (but those kept by DontDestroyOnLoad) unless it is added; a new
		// object of the scene's name with its root class XScene (or X) comes, as a placeholder
		static void loadScene(string name, bool single) {
			if (single) {
				foreach (GameObject go in _objects.ToArray()) {
					if (!go._destroyed && go._transform._parent == null && !go._keepOnLoad) destroyNow(go);
				}
			}
			Type root = findType(name + "Scene") ?? findType(name);
			if (root == null || !typeof(Component).IsAssignableFrom(root)) {
				log("Level '" + name + "' couldn't be loaded because it has no root class " + name + "Scene or " + name, LogType.Error);
				return;
			}
			// there are no scene files: the scene object is a placeholder, so the root's serialised
			// fields get placeholders as the scene's other objects
			GameObject scene = new GameObject(name);
			scene._placeholderDepth = 0;
			scene.GetComponent(root);
			if (sceneLoaded != null) sceneLoaded(name);
		}

		// a type by full name in the loaded assemblies
		internal static Type findType(string fullName) {
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(fullName, false);
				if (t != null) return t;
			}
			return null;
		}

		// ---- objects

		internal static void register(GameObject go) {
			go._inScene = true;
			_objects.Add(go);
			foreach (Component c in go._components) {
				if (c is MonoBehaviour) _behaviours.Add((MonoBehaviour)c);
			}
		}

		// the object and its descendants, pre-order; inactive branches only if asked
		internal static IEnumerable<GameObject> hierarchy(GameObject root, bool includeInactive) {
			List<GameObject> list = new List<GameObject>();
			collect(root, includeInactive, list);
			return list;
		}

		static void collect(GameObject go, bool includeInactive, List<GameObject> list) {
			if (go._destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			list.Add(go);
			foreach (Transform c in go._transform._children) {
				collect(c._gameObject, includeInactive, list);
			}
		}

		// the objects and components of a type on active objects of the scene
		internal static IEnumerable<Object> findObjects(Type type) {
			foreach (GameObject go in _objects.ToArray()) {
				if (go._destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go._components.ToArray()) {
					if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		internal static Component addComponent(GameObject go, Type type) {
			Component c = createComponent(go, type);
			awake(c);
			return c;
		}

		// the component, its constructor run with gameObject already set; no messages yet
		internal static Component createComponent(GameObject go, Type type) {
			if (type == typeof(Transform)) return go._transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type t in new[] { req.m_Type0, req.m_Type1 }) {
					if (t != null && go.GetComponents<Component>().All(x => !t.IsInstanceOfType(x))) addComponent(go, t);
				}
			}
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c._gameObject = go;
			go._components.Add(c);
			if (go._inScene && c is MonoBehaviour) _behaviours.Add((MonoBehaviour)c);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) invoke(c, ctor);
			return c;
		}

		// Awake, then OnEnable, for a component of an active object in the scene
		internal static void awake(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b._awoken || !b._gameObject._inScene || !b._gameObject.activeInHierarchy) return;
			b._awoken = true;
			send(b, "Awake");
			if (b.enabled && !b._destroyed) send(b, "OnEnable");
		}

		// the object and its active descendants went active (Awake/OnEnable) or inactive (OnDisable, coroutines stop)
		internal static void activeChanged(GameObject go, bool active) {
			if (go._inScene) changeActive(go, active);
		}

		static void changeActive(GameObject o, bool active) {
			if (active) o._wasActive = true;
			foreach (Component c in o._components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b._destroyed) continue;
				if (active) {
					if (!b._awoken) awake(b);
					else if (b.enabled) send(b, "OnEnable");
				} else {
					if (b._awoken && b.enabled) send(b, "OnDisable");
					stopCoroutine(b, null, null);
				}
			}
			foreach (Transform t in o._transform._children.ToArray()) {
				if (t._gameObject._activeSelf && !t._gameObject._destroyed) changeActive(t._gameObject, active);
			}
		}

		internal static void enabledChanged(Behaviour c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !b._gameObject._inScene || !b._gameObject.activeInHierarchy) return;
			if (!b._awoken) {
				awake(b);
			} else {
				send(b, b.enabled ? "OnEnable" : "OnDisable");
			}
		}

		internal static void destroyLater(Object obj) {
			if (obj == null) return;
			if (!(obj is GameObject) && !(obj is Component)) {
				obj._destroyed = true;
				return;
			}
			if (!_pendingDestroy.Contains(obj)) _pendingDestroy.Add(obj);
		}

		static void destroyNow(Object obj) {
			if (obj._destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = (Component)obj;
				if (c is Transform) return;
				MonoBehaviour lone = c as MonoBehaviour;
				if (lone != null && lone._awoken && lone.isActiveAndEnabled) send(lone, "OnDisable");
				destroyComponent(c);
				c._gameObject._components.Remove(c);
				return;
			}
			List<GameObject> all = (List<GameObject>)hierarchy(go, true);
			if (go._inScene && go.activeInHierarchy) {
				foreach (GameObject o in all) {
					if (!o.activeInHierarchy) continue;
					foreach (Component c in o._components.ToArray()) {
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && b._awoken && b.enabled && !b._destroyed) send(b, "OnDisable");
					}
				}
			}
			foreach (GameObject o in all) {
				foreach (Component c in o._components.ToArray()) {
					destroyComponent(c);
				}
				o._destroyed = true;
				_objects.Remove(o);
			}
			if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
			go._transform._parent = null;
		}

		static void destroyComponent(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				if (b._awoken && !b._destroyed) send(b, "OnDestroy");
				stopCoroutine(b, null, null);
				_behaviours.Remove(b);
			}
			c._destroyed = true;
		}

		// ---- messages

		// the parameterless method of that name on the script or its bases, whatever its access
		internal static MethodInfo findMessage(Type type, string name) {
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (_messages.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) break;
			}
			_messages[key] = m;
			return m;
		}

		// OnApplicationPause(pause) to the scripts of active objects
		internal static void applicationPause(bool pause) {
			foreach (MonoBehaviour b in _behaviours.ToArray()) {
				if (b._destroyed || !b._awoken || !b._gameObject.activeInHierarchy) continue;
				for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					MethodInfo m = t.GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(bool) }, null);
					if (m == null) continue;
					try {
						m.Invoke(b, new object[] { pause });
					} catch (TargetInvocationException e) {
						logException(e.InnerException ?? e);
					}
					break;
				}
			}
		}

		static object send(MonoBehaviour b, string message) {
			MethodInfo m = findMessage(b.GetType(), message);
			return m == null ? null : invoke(b, m);
		}

		// an exception in a script is logged and the frame goes on, as in the engine
		static object invoke(object target, MethodBase m) {
			try {
				return m.Invoke(target, null);
			} catch (TargetInvocationException e) {
				logException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void logException(Exception e) {
			log(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace, LogType.Exception);
		}

		internal static void log(string message, LogType type) {
			Console.Error.WriteLine(type + ": " + message);
			Application.raiseLog(message, "", type);
		}
	}
}
