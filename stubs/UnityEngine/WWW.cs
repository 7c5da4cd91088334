// Stand-in for the Unity engine: WWW (real HTTP through HttpClient; file:// and plain paths are
// read from the disk), WWWForm,
// and Caching, the folder (data folder/wwwcache) that WWW.LoadFromCacheOrDownload keeps: one file
// a URL's file name and version. A crc other than 0 must match the CRC-32 (IEEE) of the downloaded bytes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient();
		// requests on the wire; while there are any, a frame takes its real time (StandIn.runFrame)
		internal static int _pending;

		readonly string _url;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		Task _task;
		byte[] _bytes;
		string _error;
		Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
		AssetBundle _assetBundle;
		bool _bundleRead;

		public WWW(string url) : this(url, null, null) {}

		// a POST of postData with these headers; a GET without postData
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			_url = url;
			if (url.StartsWith("file://")) {
				readFile(new Uri(url).LocalPath);
				return;
			}
			// Application.streamingAssetsPath is a plain folder here, where the device's is in
			// its package and read by WWW: a plain path is read as a file
			if (Path.IsPathRooted(url) && !url.Contains("://")) {
				readFile(url);
				return;
			}
			Interlocked.Increment(ref _pending);
			_task = Task.Run(() => request(postData, headers));
		}

		WWW(string url, bool fromCache) {
			_url = url;
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _task == null || _task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? _error : null; } }
		public byte[] bytes { get { return isDone && _bytes != null ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? _responseHeaders : new Dictionary<string, string>(); } }

		// the bundle the bytes hold, read on first use
		public AssetBundle assetBundle {
			get {
				if (!isDone || _error != null) return null;
				if (!_bundleRead) {
					_bundleRead = true;
					string file = _url;
					int q = file.IndexOf('?');
					if (q >= 0) file = file.Substring(0, q);
					_assetBundle = AssetBundle.fromBytes(bytes, Path.GetFileNameWithoutExtension(file));
				}
				return _assetBundle;
			}
		}

		public void Dispose() {
			_cancel.Cancel();
		}

		void readFile(string path) {
			try {
				_bytes = File.ReadAllBytes(path);
			} catch (Exception e) {
				_error = "Couldn't open file " + path + ": " + e.Message;
			}
		}

		async Task request(byte[] postData, Dictionary<string, string> headers) {
			try {
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, _url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null) {
					foreach (KeyValuePair<string, string> h in headers) {
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) {
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage res = await _client.SendAsync(req, _cancel.Token)) {
					Dictionary<string, string> rh = new Dictionary<string, string>();
					rh["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) rh[h.Key] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) rh[h.Key] = string.Join(", ", h.Value);
					_bytes = await res.Content.ReadAsByteArrayAsync();
					_responseHeaders = rh;
					if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				_error = e is OperationCanceledException ? "aborted" : e.Message;
			} finally {
				Interlocked.Decrement(ref _pending);
			}
		}

		// the cached copy of this version, or a download that is cached when it succeeds
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) {
			string cached = Caching.file(url, version);
			if (File.Exists(cached)) {
				WWW w = new WWW(url, true);
				w.readFile(cached);
				return w;
			}
			WWW www = new WWW(url);
			if (www._task != null) {
				www._task = www._task.ContinueWith(t => www.store(cached, crc));
			} else {
				www.store(cached, crc);
			}
			return www;
		}

		void store(string cached, uint crc) {
			if (_error != null || _bytes == null) return;
			if (crc != 0 && System.IO.Hashing.Crc32.HashToUInt32(_bytes) != crc) {
				_error = "CRC Mismatch. Provided " + crc + ", calculated " + System.IO.Hashing.Crc32.HashToUInt32(_bytes) + " from data. Will not load AssetBundle";
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(cached));
			File.WriteAllBytes(cached, _bytes);
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		// the fields, URL-encoded
		public byte[] data {
			get {
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in _fields) {
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? ""));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}

		public Hashtable headers {
			get {
				Hashtable h = new Hashtable();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}
	}

	public static class Caching
	{
		internal static string folder { get { return Path.Combine(Application._dataFolder, "wwwcache"); } }

		public static bool ready { get { return true; } }

		// a cached file is known by the file name at the end of its URL and the version, as in
		// the engine, so that IsVersionCached("jn/x.bin", v) finds what "http://host/jn/x.bin" left
		internal static string file(string url, int version) {
			string name = url.Split('?', '#')[0];
			name = name.Substring(name.LastIndexOf('/') + 1);
			return Path.Combine(folder, name + "." + version);
		}

		public static bool IsVersionCached(string url, int version) {
			return File.Exists(file(url, version));
		}

		// the cached file counts as just used
		public static bool MarkAsUsed(string url, int version) {
			string f = file(url, version);
			if (!File.Exists(f)) return false;
			File.SetLastWriteTimeUtc(f, DateTime.UtcNow);
			return true;
		}

		public static bool CleanCache() {
			if (Directory.Exists(folder)) {
				foreach (string f in Directory.GetFiles(folder)) File.Delete(f);
			}
			return true;
		}

	}
}
