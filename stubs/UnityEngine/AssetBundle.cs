// Stand-in for the Unity engine: AssetBundle, read from bytes in the stand-in's own plain format
// (UTF-8, length-prefixed so that bodies can hold anything):
//     STANDIN-BUNDLE 1\n
//     main <assetName>\n                          (optional: the asset that mainAsset gives)
//     asset <assetName> <TypeName> <byteCount>\n  (then exactly byteCount bytes of body, then \n)
//     ... more asset entries ...
// TypeName is TextAsset (the body is its bytes), UnityEngine.GameObject (a model: the body is a JSON
// object whose "parts" are the names of its child objects), another engine asset class (blank art:
// the body holds the stand-in's own fields, an animator controller's entry state), a component class (a prefab that holds it: the body is not read) or the full
// name of a ScriptableObject class,
// found in the loaded assemblies, whose body is a JSON object of the fields the engine serialises
// (public and [SerializeField] fields by name; arrays, lists and [Serializable] classes nested).
// Load with a name the bundle lacks gives a blank placeholder; so does mainAsset without a main line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		const string MAGIC = "STANDIN-BUNDLE 1";

		readonly Dictionary<string, KeyValuePair<string, byte[]>> _entries = new Dictionary<string, KeyValuePair<string, byte[]>>();
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
		string _main;

		// the bundle in these bytes, or null (with an error logged) if they are not one
		internal static AssetBundle fromBytes(byte[] data, string name) {
			AssetBundle b = new AssetBundle();
			b.name = name;
			int pos = 0;
			if (readLine(data, ref pos) != MAGIC) {
				StandIn.log("The asset bundle '" + name + "' can't be loaded because it is not a bundle", LogType.Error);
				return null;
			}
			while (pos < data.Length) {
				string line = readLine(data, ref pos);
				if (line.Length == 0) continue;
				if (line.StartsWith("main ")) {
					b._main = line.Substring(5);
					continue;
				}
				string[] parts = line.Split(' ');
				if (parts[0] != "asset" || parts.Length < 4) {
					StandIn.log("The asset bundle '" + name + "' has a bad line: " + line, LogType.Error);
					return null;
				}
				int count = int.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
				string type = parts[parts.Length - 2];
				string assetName = string.Join(" ", parts, 1, parts.Length - 3);
				byte[] body = new byte[count];
				Array.Copy(data, pos, body, 0, count);
				pos += count + 1;
				b._entries[assetName] = new KeyValuePair<string, byte[]>(type, body);
			}
			return b;
		}

		static string readLine(byte[] data, ref int pos) {
			int end = Array.IndexOf(data, (byte)'\n', pos);
			if (end < 0) end = data.Length;
			string s = Encoding.UTF8.GetString(data, pos, end - pos);
			pos = end + 1;
			return s;
		}

		public Object mainAsset {
			get { return _main != null ? Load(_main, typeof(Object)) : get(name, typeof(GameObject)); }
		}

		public Object Load(string name, Type type) {
			return get(name, type);
		}

		// an asset once made stays the same object until the bundle is unloaded with its objects
		Object get(string assetName, Type type) {
			Object o;
			if (_loaded.TryGetValue(assetName, out o) && o != null && type.IsInstanceOfType(o)) return o;
			KeyValuePair<string, byte[]> entry;
			if (_entries.TryGetValue(assetName, out entry)) {
				o = read(assetName, entry.Key, entry.Value);
			}
			if (o == null || !type.IsInstanceOfType(o)) {
				// named as the engine names an asset: the last part of its path
				o = StandIn.placeholderAsset(type == typeof(Object) ? typeof(GameObject) : type, assetName.Substring(assetName.LastIndexOf('/') + 1), 0);
			}
			_loaded[assetName] = o;
			return o;
		}

		Object read(string assetName, string typeName, byte[] body) {
			if (typeName == "TextAsset") return new TextAsset(assetName, body);
			Type t = StandIn.findType(typeName);
			// a prefab whose class is not the one named as it: a placeholder that holds that class
			if (t != null && typeof(Component).IsAssignableFrom(t)) return ((Component)StandIn.placeholderAsset(t, assetName, 0)).gameObject;
			// a model: a placeholder with the named parts (bones) that the code finds in it
			if (t == typeof(GameObject)) return model(assetName, body);
			// art (a texture, an animator controller ...) is not here: a blank one of its type, with
			// the fields that its data gives (a controller's entry state)
			if (t != null && typeof(Object).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t)) {
				Object art = StandIn.placeholderAsset(t, assetName, 0);
				using (JsonDocument doc = JsonDocument.Parse(body.Length == 0 ? new byte[] { (byte)'{', (byte)'}' } : body)) fill(art, doc.RootElement);
				return art;
			}
			if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t)) {
				StandIn.log("The asset '" + assetName + "' has an unknown type " + typeName, LogType.Error);
				return null;
			}
			ScriptableObject so = (ScriptableObject)StandIn.placeholderAsset(t, assetName, 0);
			using (JsonDocument doc = JsonDocument.Parse(body)) {
				fill(so, doc.RootElement);
			}
			return so;
		}

		// {"parts":["Hips",...]}: a placeholder object with those children, each a placeholder too
		static GameObject model(string assetName, byte[] body) {
			GameObject go = StandIn.placeholder(assetName);
			using (JsonDocument doc = JsonDocument.Parse(body)) {
				JsonElement parts;
				if (!doc.RootElement.TryGetProperty("parts", out parts)) return go;
				foreach (JsonElement part in parts.EnumerateArray()) StandIn.placeholder(part.GetString()).transform.SetParent(go.transform, false);
			}
			return go;
		}

		// the JSON object's values into the target's serialised fields of the same names
		internal static void fill(object target, JsonElement json) {
			foreach (FieldInfo f in StandIn.serializedFields(target.GetType())) {
				JsonElement v;
				if (json.TryGetProperty(f.Name, out v)) f.SetValue(target, convert(v, f.FieldType));
			}
		}

		static object convert(JsonElement v, Type type) {
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray) {
				Array a = Array.CreateInstance(type.GetElementType(), v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray()) a.SetValue(convert(e, type.GetElementType()), i++);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList l = (IList)Activator.CreateInstance(type);
				foreach (JsonElement e in v.EnumerateArray()) l.Add(convert(e, type.GetGenericArguments()[0]));
				return l;
			}
			object o = RuntimeHelpers.GetUninitializedObject(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) ctor.Invoke(o, null);
			fill(o, v);
			return o;
		}

		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects) {
				foreach (Object o in _loaded.Values) Destroy(o);
			}
			_loaded.Clear();
			_entries.Clear();
			_destroyed = true;
		}
	}
}
