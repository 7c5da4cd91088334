// Stand-in for the Unity engine: what the screens' layouts (scenes and prefabs, not in the repo)
// hold that the code needs to open a screen, read from the plain file data/layouts.txt and applied
// when a placeholder component is made (a scene's root, a prefab's part, a part's parameter),
// before its other fields get placeholders. One entry a line, '#' starts a comment:
//     <Class>.<field>[.<field>...] <value>...   that serialised field of a placeholder Class (or of
//         a subclass without an entry of its own for the field), reached through the fields before
//         it, gets: a class name -> the component of that class on the field's object or the
//         nearest above it (a part's root, a loader's owner); paths -> a list of create params,
//         one a path (its _path, a blank attach point, and with ":<ParamClass>" after the path a
//         parameter of that class); names, for an array of components (or objects) -> the layout's parts
//         of that class (or of the class a name names), one a name ("<field>/<name>": under the
//         object that field of the placeholder Class holds); .<field>[.<field>...] -> what that field of the placeholder Class holds (two
//         fields that name one part); a path, for a ScriptableObject -> that asset, its fields from
//         data/assets/<path>.json; a number, an enum's member's name or a word, for such a field;
//         x,y,z for a vector; <Class>.<method>..., for a list of callbacks (EventDelegate) -> that
//         method of the component of that class on the field's object or above it
//     <Class> <Component>...                    a placeholder Class's object holds these too (the
//         components of a subclass's entry instead, where it has one); <name>/<Component>[.<field>=
//         <value>...]: a child called name holds that component, with those values in its fields
//         (or its transform's: localPosition=x,y,z); <field>/<name>/<Component>...: a child of the
//         object in that field
//     <Prefab> layer <n>                        a blank prefab of that name is on that layer
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class StandIn
	{
		// the layout file: by default the first data/layouts.txt found from this assembly's folder upward
		public static string layoutFile = findLayoutFile();

		static string _layoutRead;
		static List<string[]> _layouts = new List<string[]>();
		static readonly Dictionary<string, Type> _layoutTypes = new Dictionary<string, Type>();

		static string findLayoutFile() {
			for (string dir = Path.GetDirectoryName(typeof(StandIn).Assembly.Location); dir != null; dir = Path.GetDirectoryName(dir)) {
				string file = Path.Combine(dir, "data", "layouts.txt");
				if (File.Exists(file)) return file;
			}
			return null;
		}

		static List<string[]> layouts() {
			if (_layoutRead == layoutFile) return _layouts;
			_layoutRead = layoutFile;
			_layouts = new List<string[]>();
			if (layoutFile == null || !File.Exists(layoutFile)) return _layouts;
			foreach (string line in File.ReadAllLines(layoutFile)) {
				string s = line.Split('#')[0].Trim();
				if (s.Length > 0) _layouts.Add(s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
			}
			return _layouts;
		}

		// the layout's entries for a placeholder component just made, before its other fields are filled
		static void applyLayout(Component c) {
			foreach (string[] entry in layouts()) {
				string[] fields = entry[0].Split('.');
				Type owner = layoutType(fields[0]);
				if (owner == null || !owner.IsInstanceOfType(c) || overridden(owner, entry[0], c)) continue;
				if (fields.Length == 1) {
					for (int i = 1; i < entry.Length; i++) {
						int slash = entry[i].IndexOf('/');
						if (slash > 0) { layoutChild(c, entry[i].Substring(0, slash), entry[i].Substring(slash + 1).Split('.')); continue; }
						Type t = layoutType(entry[i]);
						if (t != null) c.gameObject.GetComponent(t);
					}
					continue;
				}
				object target = c;
				GameObject holder = c.gameObject;
				FieldInfo f = null;
				for (int i = 1; i < fields.Length && target != null; i++) {
					f = layoutField(target, fields[i]);
					if (f == null || i == fields.Length - 1) break;
					// a field on the way: as the placeholder would have it
					if (f.GetValue(target) == null) f.SetValue(target, blankValue(f.FieldType, f.Name, holder, holder._placeholderDepth));
					target = f.GetValue(target);
					if (target is Component) holder = ((Component)target).gameObject;
				}
				if (f == null || target == null) {
					log("Layout entry " + entry[0] + " does not reach a field", LogType.Warning);
					continue;
				}
				f.SetValue(target, entry.Length == 2 && entry[1].StartsWith(".") ? layoutPart(c, entry[1].Substring(1)) : layoutValue(f.FieldType, entry, holder, c));
			}
		}

		// a child of the placeholder's object called name, holding a component of the class that spec
		// names first, with the values "<field>=<value>" that follow (or of its transform's property);
		// "<field>/<name>/<Component>": a child of the object that field holds
		static void layoutChild(Component c, string name, string[] spec) {
			GameObject parent = c.gameObject;
			int slash = spec[0].IndexOf('/');
			if (slash > 0) {
				object at = layoutPart(c, name);
				parent = objectOf(at, parent);
				name = spec[0].Substring(0, slash);
				spec[0] = spec[0].Substring(slash + 1);
			}
			GameObject child = (GameObject)blankValue(typeof(GameObject), name, parent, Math.Max(parent._placeholderDepth, 0));
			Type t = layoutType(spec[0]);
			Component part = child == null || t == null ? null : child.GetComponent(t);
			for (int i = 1; i < spec.Length && part != null; i++) {
				string[] value = spec[i].Split('=');
				FieldInfo f = layoutField(part, value[0]);
				PropertyInfo p = f == null ? typeof(Transform).GetProperty(value[0]) : null;
				if (f != null) f.SetValue(part, layoutValue(f.FieldType, value, child, part));
				else if (p != null) p.SetValue(child.transform, layoutValue(p.PropertyType, value, child, part));
			}
		}

		// the object that a layout part is or is on, or the fallback where there is none
		static GameObject objectOf(object at, GameObject fallback) {
			return at is GameObject ? (GameObject)at : at is Component ? ((Component)at).gameObject : fallback;
		}

		// the layer of a blank prefab of that name (the last part of its path), as the layout puts it
		internal static int layoutLayer(string name) {
			foreach (string[] entry in layouts()) {
				if (entry.Length == 3 && entry[1] == "layer" && entry[0] == name) return int.Parse(entry[2]);
			}
			return 0;
		}

		// what the placeholder's field (through the fields before it) holds, as the placeholder would have it
		static object layoutPart(Component c, string fields) {
			object v = c;
			foreach (string name in fields.Split('.')) {
				FieldInfo f = v == null ? null : layoutField(v, name);
				if (f == null) return null;
				if (f.GetValue(v) == null) f.SetValue(v, blankValue(f.FieldType, f.Name, c.gameObject, c.gameObject._placeholderDepth));
				v = f.GetValue(v);
			}
			return v;
		}

		// an entry of a subclass for the same field (or for the object's components) stands instead of the base class's
		static bool overridden(Type owner, string key, Component c) {
			foreach (string[] e in layouts()) {
				Type t = layoutType(e[0].Split('.')[0]);
				if (t != null && t != owner && owner.IsAssignableFrom(t) && t.IsInstanceOfType(c) && layoutKey(e[0]) == layoutKey(key)) return true;
			}
			return false;
		}

		static string layoutKey(string key) {
			int dot = key.IndexOf('.');
			return dot < 0 ? "" : key.Substring(dot);
		}

		static Type layoutType(string name) {
			Type t;
			if (!_layoutTypes.TryGetValue(name, out t)) _layoutTypes[name] = t = findType(name);
			return t;
		}

		static FieldInfo layoutField(object target, string name) {
			foreach (FieldInfo f in serializedFields(target.GetType())) {
				if (f.Name == name) return f;
			}
			return null;
		}

		// an asset of the layout (a scene's text table, a character's words), as data/assets holds it
		static Object layoutAsset(Type type, string path) {
			Object asset = placeholderAsset(type, path.Substring(path.LastIndexOf('/') + 1), 0);
			string file = Path.Combine(Path.GetDirectoryName(layoutFile), "assets", path + ".json");
			if (File.Exists(file)) {
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) AssetBundle.fill(asset, doc.RootElement);
			}
			return asset;
		}

		// a number, an enum's member or a word; a component on the object or above it; or the list of
		// create params (or components) for the parts, in an array or a list
		static object layoutValue(Type type, string[] entry, GameObject holder, Component owner) {
			if (type.IsEnum) return Enum.Parse(type, entry[1]);
			if (type.IsPrimitive || type == typeof(string)) return Convert.ChangeType(entry[1], type, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(Vector3)) {
				float[] v = Array.ConvertAll(entry[1].Split(','), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
				return new Vector3(v[0], v[1], v[2]);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return layoutAsset(type, entry[1]);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type, layoutValue(type.GetGenericArguments()[0].MakeArrayType(), entry, holder, owner));
			if (!type.IsArray) {
				Type t = layoutType(entry[1]);
				for (Transform p = holder._transform; p != null && t != null; p = p._parent) {
					foreach (Component c in p._gameObject._components) {
						if (t.IsInstanceOfType(c) && !c._destroyed) return c;
					}
				}
				return null;
			}
			Type elem = type.GetElementType();
			int depth = Math.Max(holder._placeholderDepth, 0);
			Array list = Array.CreateInstance(elem, entry.Length - 1);
			for (int i = 1; i < entry.Length; i++) {
				// a callback (an EventDelegate): "<Class>.<method>" on the component of that class on the object or above it
				if (elem == typeof(EventDelegate)) { string[] call = entry[i].Split('.'); list.SetValue(new EventDelegate((MonoBehaviour)layoutValue(typeof(MonoBehaviour), new[] { "", call[0] }, holder, owner), call[1]), i - 1); continue; }
				if (typeof(Component).IsAssignableFrom(elem) || elem == typeof(GameObject)) {
					string[] under = entry[i].Split('/');
					object at = under.Length == 2 ? layoutPart(owner, under[0]) : null;
					GameObject parent = objectOf(at, holder);
					Type named = layoutType(under[under.Length - 1]);
					list.SetValue(blankValue(named != null && elem.IsAssignableFrom(named) ? named : elem, under[under.Length - 1], parent, depth), i - 1);
					continue;
				}
				string[] part = entry[i].Split(':');
				object p = Activator.CreateInstance(elem, true);
				elem.GetField("_path", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p, part[0]);
				Type paramType = part.Length > 1 ? layoutType(part[1]) : null;
				if (paramType != null) {
					// the part's parameter: a component of that class on an object of the layout
					object param = blankValue(paramType, part[1], holder, depth);
					foreach (FieldInfo pf in serializedFields(elem)) {
						if (pf.FieldType.IsAssignableFrom(paramType)) pf.SetValue(p, param);
					}
				}
				fillPlaceholders(p, holder, depth);
				list.SetValue(p, i - 1);
			}
			return list;
		}
	}
}
