// Stands in for the game's servers: the game API (NetworkConfig.URL_ROOT + "app/api/..."), the
// platform bridge (URL_BRIDGE_ROOT + "native/session") and the download host for asset bundles
// (URL_CDN_ROOT + platform + "/jn/<name>_<ver>.bin"), all on one loopback port. The protocol is the
// one the client speaks (NetworkTaskCrypt, NetworkTaskJson, NetworkTaskMsgPack, NetworkTaskGameCommon,
// NetworkApiBridgeCreateNativeSession); the state behind it is in ServerState.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using MessagePack;

public static class GameServer
{
	// the client's own auth key and auth pack table (Auth's constructor seeds the same)
	internal const string AUTH_CRYPT_KEY = "REPLACE_WITH_32_CHAR_AUTH_KEY___";
	internal static readonly int[] AUTH_PACK_REPLACE_TABLE = {
		0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15,
		16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31,
	};

	const int KEY_LENGTH = 32;
	const int IV_LENGTH = 16;

	// header.errorCode values (NetworkTaskGameCommon)
	internal const uint ERROR_NONE = 0;
	internal const uint ERROR_INVALID_REQUEST_PARAM = 2;
	internal const uint ERROR_INVALID_DATA = 3;
	internal const uint ERROR_INVALID_ARGUMENT = 4;
	internal const uint ERROR_INVALID_OPERATION = 5;
	internal const uint ERROR_DUPLICATE_ACCOUNT = 6;
	internal const uint ERROR_SESSION_EXPIRED = 7;

	static HttpListener _listener;
	static Thread _thread;
	static ServerState _state;
	static readonly object _lock = new object();

	/// <summary>
	/// Starts listening on 127.0.0.1 (a free port when port is 0) and returns the base URL that
	/// serves as URL_ROOT, URL_BRIDGE_ROOT and URL_CDN_ROOT alike. With a data folder the accounts
	/// are kept in it from run to run (ServerState.keepIn).
	/// </summary>
	public static string start(int port = 0, string folder = null)
	{
		stop();
		if (port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		string baseUrl = "http://127.0.0.1:" + port + "/";
		_state = new ServerState(new ServerMaster(DataBundles.root), new ServerMaster(DataBundles.root, "server")) { baseUrl = baseUrl };
		if (folder != null) _state.keepIn(folder);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(baseUrl);
		listener.Start();
		_listener = listener;
		_thread = new Thread(() => serve(listener)) { IsBackground = true, Name = "GameServer" };
		_thread.Start();
		return baseUrl;
	}

	public static void stop()
	{
		if (_listener == null) return;
		HttpListener listener = _listener;
		_listener = null;
		try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		_thread.Join(5000);
		_thread = null;
	}

	static void serve(HttpListener listener)
	{
		while (listener.IsListening) {
			HttpListenerContext context;
			try {
				context = listener.GetContext();
			} catch (HttpListenerException) {
				return;
			} catch (ObjectDisposedException) {
				return;
			} catch (InvalidOperationException) {
				return;
			}
			ThreadPool.QueueUserWorkItem(_ => answer(context));
		}
	}

	static void answer(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try {
			string path = context.Request.Url.AbsolutePath.TrimStart('/');
			byte[] requestBody;
			using (MemoryStream ms = new MemoryStream()) {
				context.Request.InputStream.CopyTo(ms);
				requestBody = ms.ToArray();
			}
			byte[] body;
			lock (_lock) {
				if (path.StartsWith("app/api/") || path.StartsWith("debug/api/")) {
					body = answerApi(path, requestBody);
				} else if (path == "native/session") {
					body = answerBridge(requestBody);
				} else if (path.StartsWith("web/")) {
					string page = _state.page(path.Substring(4), context.Request.QueryString);
					_state.save();
					body = page == null ? null : Encoding.UTF8.GetBytes(page);
				} else {
					body = answerDownload(path);
				}
			}
			if (body == null) {
				response.StatusCode = 404;
			} else {
				response.StatusCode = 200;
				response.ContentType = path.StartsWith("web/") ? "text/html; charset=utf-8" : "application/octet-stream";
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
			}
		} catch (Exception e) {
			Console.Error.WriteLine("GameServer: " + e);
			try { response.StatusCode = 500; } catch (InvalidOperationException) { }
		} finally {
			try { response.Close(); } catch (HttpListenerException) { }
		}
	}

	// ------------------------------------------------------------
	// download host: "<platform>/jn/<name>_<ver>.bin" (platform may be empty)
	static byte[] answerDownload(string path)
	{
		int jn = path.StartsWith("jn/") ? 0 : path.IndexOf("/jn/");
		if (jn < 0) return null;
		return DataBundles.get(jn == 0 ? path : path.Substring(jn + 1));
	}

	// ------------------------------------------------------------
	// bridge: plain JSON in, gzip-framed JSON out
	static byte[] answerBridge(byte[] requestBody)
	{
		Dictionary<string, string> param = parseJson(Encoding.UTF8.GetString(requestBody));
		if (param == null) return null;
		string uuid, nativeToken;
		param.TryGetValue("UUID", out uuid);
		param.TryGetValue("nativeToken", out nativeToken);
		NativeSession native = _state.createNativeSession(uuid, nativeToken);
		if (native == null) return null;
		string json = JsonSerializer.Serialize(new Dictionary<string, string> {
			{ "sharedSecurityKey", native.sharedKey },
			{ "nativeSessionId", native.id },
		});
		using (MemoryStream ms = new MemoryStream()) {
			using (GZipStream gz = new GZipStream(ms, CompressionLevel.Fastest, true)) {
				byte[] raw = Encoding.UTF8.GetBytes(json);
				gz.Write(raw, 0, raw.Length);
			}
			return ms.ToArray();
		}
	}

	// ------------------------------------------------------------
	// game API: {"s":..., "d": Base64(shuffle(IV ‖ AES(MiniJSON(params))))} in,
	// shuffle(IV ‖ AES(MessagePack({header, body}))) out
	static byte[] answerApi(string path, byte[] requestBody)
	{
		Dictionary<string, string> outer = parseJson(Encoding.UTF8.GetString(requestBody));
		string d = null, sessionId = null;
		if (outer != null) {
			outer.TryGetValue("d", out d);
			outer.TryGetValue("s", out sessionId);
		}

		string key = AUTH_CRYPT_KEY;
		int[] table = AUTH_PACK_REPLACE_TABLE;
		Session session = null;
		Dictionary<string, string> param = null;
		if (ServerState.isAuthApi(path)) {
			param = decryptParams(d, key, table);
		} else {
			session = sessionId != null ? _state.getSession(sessionId) : null;
			if (session != null) {
				key = session.native.sharedKey;
				table = session.native.packReplaceTable;
				param = decryptParams(d, key, table);
			} else {
				// the session is unknown: find the shared key the client holds to tell it so
				foreach (NativeSession native in _state.nativeSessions) {
					if (decryptParams(d, native.sharedKey, native.packReplaceTable) != null) {
						return encrypt(pack(errorHeader(ERROR_SESSION_EXPIRED, "session expired"), null), native.sharedKey, native.packReplaceTable);
					}
				}
				return null;
			}
		}
		if (param == null) {
			return encrypt(pack(errorHeader(ERROR_INVALID_REQUEST_PARAM, "invalid request param"), null), key, table);
		}
		// the params the client leaves out of "d" (the camouflage time, savedata_backup's saveData)
		foreach (KeyValuePair<string, string> p in outer) {
			if (p.Key != "d" && !param.ContainsKey(p.Key)) param.Add(p.Key, p.Value);
		}

		ApiResult result = _state.call(path, param, session);
		_state.save();
		Dictionary<string, object> header = result.errorCode == ERROR_NONE ? okHeader() : errorHeader(result.errorCode, result.errorMessage);
		return encrypt(pack(header, result.errorCode == ERROR_NONE ? result.body : null), key, table);
	}

	static Dictionary<string, object> okHeader()
	{
		return new Dictionary<string, object> {
			{ "errorCode", 0u },
			{ "revision", DataBundles.revision },
			{ "checkSum", DataBundles.checkSum },
			{ "time", (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
			{ "inReview", false },
			{ "isEnableSmartBeat", false },
			{ "isEnableInvite", true },
			{ "isEnableSCode", true },
			{ "isEnableBilling", true },
			{ "isEndService", _state.isEndService },
		};
	}

	static Dictionary<string, object> errorHeader(uint errorCode, string message)
	{
		Dictionary<string, object> header = okHeader();
		header["errorCode"] = errorCode;
		header["errorMessage"] = message;
		return header;
	}

	static byte[] pack(Dictionary<string, object> header, Dictionary<string, object> body)
	{
		Dictionary<string, object> root = new Dictionary<string, object> { { "header", header } };
		if (body != null) root.Add("body", body);
		ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
		MessagePackWriter writer = new MessagePackWriter(buffer);
		write(ref writer, root);
		writer.Flush();
		return buffer.WrittenSpan.ToArray();
	}

	// ints, strings, bools, nil, maps with string keys and arrays: what MessagePack.cs reads
	static void write(ref MessagePackWriter writer, object value)
	{
		if (value == null) {
			writer.WriteNil();
		} else if (value is string) {
			writer.Write((string)value);
		} else if (value is bool) {
			writer.Write((bool)value);
		} else if (value is int || value is long) {
			writer.Write(Convert.ToInt64(value));
		} else if (value is uint || value is ulong) {
			writer.Write(Convert.ToUInt64(value));
		} else if (value is double || value is float) {
			writer.Write(Convert.ToDouble(value));
		} else if (value is IDictionary) {
			IDictionary map = (IDictionary)value;
			writer.WriteMapHeader(map.Count);
			foreach (DictionaryEntry entry in map) {
				writer.Write(entry.Key.ToString());
				write(ref writer, entry.Value);
			}
		} else if (value is IList) {
			IList list = (IList)value;
			writer.WriteArrayHeader(list.Count);
			foreach (object item in list) {
				write(ref writer, item);
			}
		} else {
			throw new ArgumentException("cannot pack " + value.GetType());
		}
	}

	// ------------------------------------------------------------
	// crypt: AES-256-CBC PKCS7, IV in front, every whole 32-byte pack shuffled by the table
	static Dictionary<string, string> decryptParams(string d, string key, int[] table)
	{
		if (string.IsNullOrEmpty(d)) return null;
		try {
			byte[] buf = Convert.FromBase64String(d);
			if (buf.Length <= IV_LENGTH) return null;
			for (int o = 0; o + KEY_LENGTH <= buf.Length; o += KEY_LENGTH) {
				byte[] pack = new byte[KEY_LENGTH];
				for (int i = 0; i < KEY_LENGTH; ++i) pack[table[i]] = buf[o + i];
				Buffer.BlockCopy(pack, 0, buf, o, KEY_LENGTH);
			}
			using (Aes aes = Aes.Create()) {
				aes.Key = Encoding.UTF8.GetBytes(key);
				byte[] iv = new byte[IV_LENGTH];
				Buffer.BlockCopy(buf, 0, iv, 0, IV_LENGTH);
				byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(buf, IV_LENGTH, buf.Length - IV_LENGTH), iv, PaddingMode.PKCS7);
				return parseJson(Encoding.UTF8.GetString(plain));
			}
		} catch (FormatException) {
			return null;
		} catch (CryptographicException) {
			return null;
		}
	}

	static byte[] encrypt(byte[] plain, string key, int[] table)
	{
		byte[] iv = new byte[IV_LENGTH];
		RandomNumberGenerator.Fill(iv);
		byte[] cipher;
		using (Aes aes = Aes.Create()) {
			aes.Key = Encoding.UTF8.GetBytes(key);
			cipher = aes.EncryptCbc(plain, iv, PaddingMode.PKCS7);
		}
		byte[] buf = new byte[IV_LENGTH + cipher.Length];
		Buffer.BlockCopy(iv, 0, buf, 0, IV_LENGTH);
		Buffer.BlockCopy(cipher, 0, buf, IV_LENGTH, cipher.Length);
		for (int o = 0; o + KEY_LENGTH <= buf.Length; o += KEY_LENGTH) {
			byte[] pack = new byte[KEY_LENGTH];
			for (int i = 0; i < KEY_LENGTH; ++i) pack[i] = buf[o + table[i]];
			Buffer.BlockCopy(pack, 0, buf, o, KEY_LENGTH);
		}
		return buf;
	}

	// a flat JSON object; values that are not strings keep their JSON text
	static Dictionary<string, string> parseJson(string json)
	{
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				if (doc.RootElement.ValueKind != JsonValueKind.Object) return null;
				Dictionary<string, string> ret = new Dictionary<string, string>();
				foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
					ret[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
				return ret;
			}
		} catch (JsonException) {
			return null;
		}
	}
}
