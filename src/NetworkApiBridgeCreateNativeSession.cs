/*
 * Opens a native session through the bridge endpoint and stores the result in the auth data.
 * Deriving from the plain API base, it gets none of the auth parameters, overlay or encryption:
 * the request goes to the bridge root with UUID, deviceType and nativeToken and only JSON
 * conversion, and the response is decompressed, decoded as UTF-8, logged and parsed from JSON
 * before postProcess reads it. On success the returned native session id and shared security key
 * go into the auth data, where login and related calls later read nativeSessionId.
 */
using MiniJSON;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// ネイティブセッションの作成.
/// </summary>
public class NetworkApiBridgeCreateNativeSession : AbstractNetworkApi, INetworkPostTask
{
	/// <summary>
	/// ブリッジのパス.
	/// </summary>
	private const string CONNECT_PATH = "native/session";

	/// <summary>
	/// UUID.
	/// </summary>
	private string _uuid;

	/// <summary>
	/// オリジナルトークン.
	/// </summary>
	private string _nativeToken;



	// public methods.
	// ------------------------------------------------------------
	public NetworkApiBridgeCreateNativeSession() {
	}
	// ============================================================



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// UUID.
	/// </summary>
	public string uuid {
		get {
			return _uuid;
		}
		set {
			_uuid = value;
		}
	}

	/// <summary>
	/// オリジナルトークン.
	/// </summary>
	public string nativeToken {
		get {
			return _nativeToken;
		}
		set {
			_nativeToken = value;
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// 通信後処理メソッド.<br/>
	/// 全てのPostタスクが完了した後.
	/// </summary>
	public void postProcess(ref NetworkResponse response) {
		// エラーレスポンスを返してきた場合はエラー.
		if (response.errorMessage != null) {
			// A response carrying an error message reports a network error and returns before the
			// auth data is touched, so the previously stored values stay in place.
			ErrorManager error = SingletonBase<ErrorManager>.getInstance();
			error.error(ErrorManager.ERROR.NETWORK, null);
			return;
		}

		// ブリッジはDictionary<String, Object>を返す.
		Sys.assert(response.body is Dictionary<string, object>, "response is not Dictionary<string, string>.");
		// The JSON task yields a string-keyed dictionary; both keys must be present and hold
		// strings before they are cast.
		Dictionary<string, object> data = response.body as Dictionary<string, object>;

		// セキュリティキーが返ってくる.
		Sys.assert(data.ContainsKey("sharedSecurityKey"), "sharedSecurityKey is not set.");
		Sys.assert(data.ContainsKey("nativeSessionId"), "nativeSessionId is not set.");
		Sys.assert(data["sharedSecurityKey"] is string, "sharedSecurityKey is not string.");
		Sys.assert(data["nativeSessionId"] is string, "nativeSessionId is not string.");
		Auth auth = SingletonBase<DataManager>.getInstance().auth.get();
		// Stored through the auth data's setters; the auth calls read nativeSessionId from this
		// same object.
		auth.setNativeSessionId((string)data["nativeSessionId"]);
		auth.setSharedCryptKey((string)data["sharedSecurityKey"]);
	}

	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		request.url = NetworkConfig.URL_BRIDGE_ROOT + CONNECT_PATH;

		request.additiveHeaders.Add("Accept-Encoding", "gzip");

		// Both values must be set before sending; deviceType is always sent as the string "2".
		Sys.assert(!string.IsNullOrEmpty(_uuid), "uuid is null or empty.");
		Sys.assert(!string.IsNullOrEmpty(_nativeToken), "nativeToken is null or empty.");

		request.setUrlParam("UUID", _uuid);
		request.setUrlParam("deviceType", 2.ToString());
		request.setUrlParam("nativeToken", _nativeToken);

		return request;
	}

	/// <summary>
	/// プリプロセスを生成して返す.
	/// </summary>
	protected override List<INetworkPreTask> createPreTasks() {
		// Only JSON conversion runs before sending; nothing is encrypted, unlike the auth calls.
		List<INetworkPreTask> pre = new List<INetworkPreTask>();

		// 送信の時は圧縮はしない.

		// Json変換.
		pre.Add(new NetworkTaskJson());

		return pre;
	}

	/// <summary>
	/// ポストプロセスを生成して返す.
	/// </summary>
	protected override List<INetworkPostTask> createPostTasks() {
		// Order matters: the body is decompressed before it is decoded to text, the JSON task
		// needs that text, and this object runs last on the parsed dictionary.
		List<INetworkPostTask> post = new List<INetworkPostTask>();

		post.Add(new NetworkTaskZlibDecompress());				// ZLIB解凍.
		post.Add(new NetworkTaskTextDecode(new UTF8Encoding()));// デコード.
		post.Add(new NetworkTaskDebugLog());					// デバッグログ.
		post.Add(new NetworkTaskJson());						// Json変換.
		post.Add(this);											// このクラスのメソッドを呼ぶ.

		return post;
	}

	/// <summary>
	/// 通信実行オブジェクトを生成して返す.
	/// </summary>
	protected override NetworkProcess createProcess() {
		// Runs the exchange through a NetworkProcessHttp object, as the native token call does.
		return new NetworkProcessHttp();
	}
	// ============================================================
}
