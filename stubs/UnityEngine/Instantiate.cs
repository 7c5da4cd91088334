// Stand-in for the Unity engine: Instantiate and the placeholders of assets that are not here.
// Instantiate clones an object's hierarchy; each component gets the values of the fields the
// engine serialises (public or [SerializeField], not [NonSerialized]), references into the
// cloned hierarchy pointing into the clone. A placeholder (what Resources and asset bundles give
// for an asset that is not here) gives any component asked of it (GetComponent,
// GetComponentInChildren), made on first ask, whose null serialised fields get placeholders in
// turn (named after the field), to a bounded depth; asked for an abstract class or an interface,
// it gives the game's class named as the prefab where that class fits, else a blank class. Asked
// for all components of a type (GetComponents...), it gives those it has: a list of parts may well
// be empty. The entries of data/layouts.txt (Layouts.cs) apply to each component made.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class StandIn
	{
		const int PLACEHOLDER_DEPTH = 6;
		const int SERIALIZE_DEPTH = 7;

		internal static Object instantiate(Object original) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original is GameObject ? (GameObject)original : (original is Component ? ((Component)original).gameObject : null);
			if (go == null) {
				// an asset: a copy with its serialised values
				Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				ConstructorInfo ctor = original.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) invoke(copy, ctor);
				copyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = cloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map)) {
				if (p.Key is Component && !(p.Key is Transform)) copyFields(p.Key, p.Value, map, 0);
			}
			foreach (GameObject o in hierarchy(clone, true)) {
				register(o);
			}
			if (clone.activeInHierarchy) changeActive(clone, true);
			return map[original];
		}

		// the objects and their components, without values or messages yet
		static GameObject cloneTree(GameObject go, Transform parent, Dictionary<Object, Object> map) {
			GameObject c = new GameObject(go.name, false);
			c._activeSelf = go._activeSelf;
			c.layer = go.layer;
			c.tag = go.tag;
			c._placeholderDepth = go._placeholderDepth;
			map[go] = c;
			map[go._transform] = c._transform;
			Transform t = c._transform;
			t.localPosition = go._transform.localPosition;
			t.localRotation = go._transform.localRotation;
			t.localScale = go._transform.localScale;
			t._parent = parent;
			if (parent != null) parent._children.Add(t);
			foreach (Component comp in go._components) {
				if (comp is Transform || comp._destroyed) continue;
				Component cc = (Component)RuntimeHelpers.GetUninitializedObject(comp.GetType());
				cc._gameObject = c;
				c._components.Add(cc);
				ConstructorInfo ctor = comp.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) invoke(cc, ctor);
				if (comp is Behaviour) ((Behaviour)cc).enabled = ((Behaviour)comp).enabled;
				map[comp] = cc;
			}
			foreach (Transform child in go._transform._children) {
				cloneTree(child._gameObject, t, map);
			}
			return c;
		}

		// the fields the engine serialises: public or [SerializeField], neither static nor [NonSerialized]
		internal static IEnumerable<FieldInfo> serializedFields(Type type) {
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(ScriptableObject)) break;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) continue;
					yield return f;
				}
			}
		}

		static void copyFields(object from, object to, Dictionary<Object, Object> map, int depth) {
			foreach (FieldInfo f in serializedFields(from.GetType())) {
				object v;
				if (cloneValue(f.GetValue(from), f.FieldType, map, depth, out v)) f.SetValue(to, v);
			}
		}

		// false where the engine would not serialise the value (the clone keeps its own)
		static bool cloneValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result) {
			result = v;
			if (v == null) return typeof(Object).IsAssignableFrom(type) || type == typeof(string);
			if (v is Object) {
				Object mapped;
				if (map.TryGetValue((Object)v, out mapped)) result = mapped;
				return true;
			}
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) return true;
			if (depth >= SERIALIZE_DEPTH) return false;
			if (vt.IsArray) {
				Array a = (Array)v;
				Array c = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					object e;
					cloneValue(a.GetValue(i), vt.GetElementType(), map, depth + 1, out e);
					c.SetValue(e, i);
				}
				result = c;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
				IList l = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v) {
					object e;
					cloneValue(item, vt.GetGenericArguments()[0], map, depth + 1, out e);
					l.Add(e);
				}
				result = l;
				return true;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt) && vt.Namespace != "System.Collections.Generic") {
				object c = RuntimeHelpers.GetUninitializedObject(vt);
				copyFields(v, c, map, depth + 1);
				result = c;
				return true;
			}
			return false;
		}

		// ---- placeholders

		// a blank object standing for an asset that is not here
		internal static GameObject placeholder(string name) {
			GameObject go = new GameObject(name, false);
			go._placeholderDepth = 0;
			go.layer = layoutLayer(name);
			return go;
		}

		// the component asked of a placeholder, made now; null for an ordinary object
		internal static Component placeholderComponent(GameObject go, Type type) {
			if (go._placeholderDepth < 0 || go._destroyed) return null;
			if (type.IsAbstract || type.IsInterface) type = prefabType(go, type) ?? (type.IsInterface ? null : blankType(type));
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.ContainsGenericParameters) return null;
			Component c = createComponent(go, type);
			applyLayout(c);
			fillPlaceholders(c, go, go._placeholderDepth);
			awake(c);
			// one asked of a placeholder that has since gone inactive stands for a component of the
			// prefab, woken when the prefab was instantiated active: it gets its Awake now
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b._awoken && go._inScene && go._wasActive) {
				b._awoken = true;
				send(b, "Awake");
			}
			return c;
		}

		// the game's class named as the prefab (the last part of its path), where it fits the type asked
		static Type prefabType(GameObject go, Type type) {
			string name = go.name;
			while (name.EndsWith("(Clone)")) name = name.Substring(0, name.Length - "(Clone)".Length);
			Type t = findType(name.Substring(name.LastIndexOf('/') + 1));
			if (t == null || t.IsAbstract || !type.IsAssignableFrom(t) || !typeof(Component).IsAssignableFrom(t)) return null;
			return t;
		}

		// the null serialised fields as the engine's loading leaves them: strings empty, arrays and
		// lists empty, serialisable classes made, and objects as placeholders named after the field;
		// a serialisable class that the class makes itself has its fields filled in turn
		internal static void fillPlaceholders(object target, GameObject owner, int depth) {
			foreach (FieldInfo f in serializedFields(target.GetType())) {
				object cur = f.GetValue(target);
				// an array that the class sizes itself: its empty slots, as the loading fills them
				Array a = cur as Array;
				for (int i = 0; a != null && !a.GetType().GetElementType().IsValueType && i < a.Length; i++) {
					if (a.GetValue(i) == null) a.SetValue(blankValue(a.GetType().GetElementType(), f.Name + i, owner, depth), i);
					else if (isSerializableClass(a.GetValue(i).GetType()) && depth < PLACEHOLDER_DEPTH) fillPlaceholders(a.GetValue(i), owner, depth + 1);
				}
				if (cur != null && a == null && isSerializableClass(cur.GetType()) && depth < PLACEHOLDER_DEPTH) fillPlaceholders(cur, owner, depth + 1);
				if (cur != null) continue;
				object v = blankValue(f.FieldType, f.Name, owner, depth);
				if (v != null) f.SetValue(target, v);
			}
		}

		static object blankValue(Type type, string name, GameObject owner, int depth) {
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsAbstract && typeof(Component).IsAssignableFrom(type)) type = blankType(type);
			if (type == null || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
			if (typeof(Object).IsAssignableFrom(type)) {
				if (depth >= PLACEHOLDER_DEPTH) return null;
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
					// a prefab that the class instantiates (a field named ...Prefab) is an asset of its own
					if (name.EndsWith("Prefab")) return placeholderAsset(type, name, 0);
					// a child of the object, so that Instantiate takes it along
					GameObject child = new GameObject(name, false);
					child._placeholderDepth = depth + 1;
					child._transform._parent = owner == null ? null : owner._transform;
					if (owner != null) owner._transform._children.Add(child._transform);
					if (owner != null && owner._inScene) register(child);
					if (type == typeof(GameObject)) return child;
					return child.GetComponent(type);
				}
				return placeholderAsset(type, name, depth + 1);
			}
			if (isSerializableClass(type)) {
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor == null) return null;
				object o = ctor.Invoke(null);
				fillPlaceholders(o, owner, depth + 1);
				return o;
			}
			return null;
		}

		static bool isSerializableClass(Type type) {
			return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.Namespace != "System.Collections.Generic";
		}

		// an asset that is not a scene object (ScriptableObject, texture, material ...), blank
		internal static Object placeholderAsset(Type type, string name, int depth) {
			if (type == typeof(GameObject)) return placeholder(name);
			if (typeof(Component).IsAssignableFrom(type)) return placeholder(name).GetComponent(type);
			if (type.IsAbstract) return null;
			Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) invoke(o, ctor);
			o.name = name;
			if (o is ScriptableObject) fillPlaceholders(o, null, depth);
			return o;
		}

		// ---- blank component classes

		static readonly Dictionary<Type, Type> _blankTypes = new Dictionary<Type, Type>();
		static ModuleBuilder _blankModule;

		// Where no class of the game is named as the prefab, a placeholder asked for an abstract
		// type gives a blank class made at run time, "<Type>Placeholder", whose
		// abstract members do nothing and return defaults (a coroutine that ends at once). Null
		// where none can be made.
		static Type blankType(Type type) {
			Type t;
			if (_blankTypes.TryGetValue(type, out t)) return t;
			t = null;
			try {
				t = makeBlankType(type);
			} catch (Exception e) {
				log("No placeholder for " + type.FullName + ": " + e.Message, LogType.Warning);
			}
			_blankTypes[type] = t;
			return t;
		}

		static Type makeBlankType(Type type) {
			if (!type.IsVisible || type.ContainsGenericParameters) return null;
			ConstructorInfo baseCtor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (baseCtor == null || !(baseCtor.IsPublic || baseCtor.IsFamily || baseCtor.IsFamilyOrAssembly)) return null;
			if (_blankModule == null) {
				_blankModule = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("StandInPlaceholders"), AssemblyBuilderAccess.Run).DefineDynamicModule("StandInPlaceholders");
			}
			string name = type.Name.Split('`')[0] + "Placeholder";
			if (_blankModule.GetType(name) != null) name += _blankTypes.Count;
			TypeBuilder tb = _blankModule.DefineType(name, TypeAttributes.Public | TypeAttributes.Class, type);
			ILGenerator ctor = tb.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
			ctor.Emit(OpCodes.Ldarg_0);
			ctor.Emit(OpCodes.Call, baseCtor);
			ctor.Emit(OpCodes.Ret);
			HashSet<MethodInfo> done = new HashSet<MethodInfo>();
			for (Type b = type; b != null && b.IsAbstract; b = b.BaseType) {
				foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!m.IsAbstract || isOverridden(type, m) || !done.Add(m.GetBaseDefinition())) continue;
					if (m.IsGenericMethodDefinition || m.IsAssembly || m.IsPrivate || m.IsFamilyAndAssembly) return null;
					ParameterInfo[] ps = m.GetParameters();
					Type[] pts = Array.ConvertAll(ps, p => p.ParameterType);
					MethodAttributes access = m.IsPublic ? MethodAttributes.Public : MethodAttributes.Family;
					MethodBuilder mb = tb.DefineMethod(m.Name, access | MethodAttributes.Virtual | MethodAttributes.HideBySig, m.ReturnType, pts);
					ILGenerator il = mb.GetILGenerator();
					for (int i = 0; i < ps.Length; i++) {
						if (!ps[i].IsOut) continue;
						il.Emit(OpCodes.Ldarg, i + 1);
						il.Emit(OpCodes.Initobj, pts[i].GetElementType());
					}
					if (m.ReturnType == typeof(IEnumerator)) {
						// a coroutine that ends at once
						il.Emit(OpCodes.Call, typeof(Array).GetMethod("Empty").MakeGenericMethod(typeof(object)));
						il.Emit(OpCodes.Callvirt, typeof(IEnumerable).GetMethod("GetEnumerator"));
					} else if (m.ReturnType != typeof(void)) {
						LocalBuilder r = il.DeclareLocal(m.ReturnType);
						il.Emit(OpCodes.Ldloc, r);
					}
					il.Emit(OpCodes.Ret);
					tb.DefineMethodOverride(mb, m);
				}
			}
			return tb.CreateType();
		}

		// an abstract method that a class between it and the type already implements
		static bool isOverridden(Type type, MethodInfo m) {
			for (Type t = type; t != null && t != m.DeclaringType; t = t.BaseType) {
				foreach (MethodInfo o in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!o.IsAbstract && o.GetBaseDefinition() == m.GetBaseDefinition()) return true;
				}
			}
			return false;
		}
	}
}
