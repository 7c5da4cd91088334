// Stand-in for the Unity engine: ScriptableObject, TextAsset, Resources and ResourceRequest.
// There is no Resources folder here: Resources.Load gives a blank placeholder named after the
// path's last part (StandIn), the same one for the same path until unloaded.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		byte[] _bytes = new byte[0];

		public TextAsset() {}

		internal TextAsset(string name, byte[] bytes) {
			this.name = name;
			_bytes = bytes;
		}

		public byte[] bytes { get { return _bytes; } }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object _asset;

		public Object asset { get { return _asset; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object {
			return (T)load(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type) {
			ResourceRequest req = new ResourceRequest();
			req._asset = load(path, type);
			req._isDone = true;
			return req;
		}

		public static void UnloadAsset(Object assetToUnload) {
			foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(_loaded)) {
				if (p.Value == assetToUnload) _loaded.Remove(p.Key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets() {
			AsyncOperation op = new AsyncOperation();
			op._isDone = true;
			return op;
		}

		static Object load(string path, Type type) {
			string key = type.FullName + ":" + path;
			Object o;
			if (_loaded.TryGetValue(key, out o) && o != null) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			o = StandIn.placeholderAsset(type == typeof(Object) ? typeof(GameObject) : type, name, 0);
			_loaded[key] = o;
			return o;
		}

		internal static void clear() { _loaded.Clear(); }
	}
}
