// Stand-in for the Unity engine: what the screens' layouts (scenes and prefabs, not in the repo)
// hold that the code needs to open a screen, read from the plain file data/layouts.txt and applied
// when a placeholder component is made (a scene's root, a prefab's part). One entry a line, '#'
// starts a comment:
//     <Class>.<field>[.<field>...] <value>...   that serialised field of a placeholder Class (or of
//         a subclass), reached through the fields before it, gets: a class name -> the component of
//         that class on the field's object or the nearest above it (a PrefabLoader's owner); paths
//         -> a list of create params, one a path (its _path, and a blank attach point); names, for
//         an array of components -> the layout's parts of that class, one a name ("<field>/<name>":
//         under the object that field of the placeholder Class holds); .<field>[...]
//         -> what that field of the placeholder Class holds (two fields that name one part)
//     <Class> <Component>...                    a placeholder Class's object holds these too
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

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

		// the layout's entries for a placeholder component just made
		static void applyLayout(Component c) {
			foreach (string[] entry in layouts()) {
				string[] fields = entry[0].Split('.');
				Type owner = layoutType(fields[0]);
				if (owner == null || !owner.IsInstanceOfType(c)) continue;
				if (fields.Length == 1) {
					for (int i = 1; i < entry.Length; i++) {
						Type t = layoutType(entry[i]);
						if (t != null) c.gameObject.GetComponent(t);
					}
					continue;
				}
				object target = c;
				for (int i = 1; i < fields.Length - 1 && target != null; i++) {
					FieldInfo via = layoutField(target, fields[i]);
					target = via == null ? null : via.GetValue(target);
				}
				FieldInfo f = target == null ? null : layoutField(target, fields[fields.Length - 1]);
				if (f == null) {
					log("Layout entry " + entry[0] + " does not reach a field", LogType.Warning);
					continue;
				}
				if (entry.Length == 2 && entry[1].StartsWith(".")) {
					object v = c;
					foreach (string name in entry[1].Substring(1).Split('.')) {
						FieldInfo via = v == null ? null : layoutField(v, name);
						v = via == null ? null : via.GetValue(v);
					}
					f.SetValue(target, v);
					continue;
				}
				f.SetValue(target, layoutValue(f.FieldType, entry, target is Component ? ((Component)target).gameObject : c.gameObject, c));
			}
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

		// a component on the object or above it, or the list of create params for the paths
		static object layoutValue(Type type, string[] entry, GameObject holder, Component owner) {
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
			Array list = Array.CreateInstance(elem, entry.Length - 1);
			for (int i = 1; i < entry.Length; i++) {
				if (typeof(Component).IsAssignableFrom(elem)) {
					// a part of the layout: its placeholders start afresh too
					string[] under = entry[i].Split('/');
					FieldInfo parent = under.Length == 2 ? layoutField(owner, under[0]) : null;
					object held = parent == null ? null : parent.GetValue(owner);
					GameObject at = held is GameObject ? (GameObject)held : held is Component ? ((Component)held).gameObject : holder;
					list.SetValue(blankValue(elem, under[under.Length - 1], at, 0), i - 1);
					continue;
				}
				object p = Activator.CreateInstance(elem, true);
				// the attach point is an object of the layout: its placeholders start afresh
				fillPlaceholders(p, holder, 0);
				elem.GetField("_path", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(p, entry[i]);
				list.SetValue(p, i - 1);
			}
			return list;
		}
	}
}
