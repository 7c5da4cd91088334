/*
 * Base for the auth-family server calls and their game subclasses: it points the request at the
 * configured root plus connectPath, sends at high priority with a retry maximum of zero, and tags
 * it with version, device type, a shared request counter and an optional camouflage time. Outgoing
 * parameters pass through this object, then encryption with the current key, pack table and ignore
 * list, then JSON conversion. Responses pass maintenance check, decryption, debug log, MsgPack
 * decoding and common game handling before returning to this object. Acting as both pre and post
 * task, the object opens the connecting overlay before sending and closes it at the end.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using MiniJSON;

/// <summary>
/// AUTH関連APIの基底クラス.
/// </summary>
public abstract class AbstractNetworkAuthApi : AbstractNetworkApi, INetworkPreTask, INetworkPostTask
{
	/// <summary>
	/// APPRIバージョンパラメータのキー.
	/// </summary>
	public const string APPRI_VERSION_PARAM_KEY = "av";

	/// <summary>
	/// デバイスタイプパラメータのキー.
	/// </summary>
	public const string DEVICE_TYPE_PARAM_KEY = "dt";

	/// <summary>
	/// リクエストIDパラメータのキー.
	/// </summary>
	public const string REQUEST_ID_PARAM_KEY = "r";

	/// <summary>
	/// 不正リクエストID.
	/// </summary>
	protected const uint INVALID_REQUEST_ID = 0;

	/// <summary>
	/// カモフラージュ時間.
	/// </summary>
	protected const string CAMOUFLAGE_TIME = "ct";

	/// <summary>
	/// リクエストID.
	/// </summary>
	private static uint _requestId = 0;

	/// <summary>
	/// カモフラージュ時間.
	/// </summary>
	private static int _camouflageTime = 0;



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 接続先のパス.
	/// </summary>
	public abstract string connectPath {get;}

	/// <summary>
	/// 暗号化キー.
	/// </summary>
	protected virtual string cryptKey {
		// Auth calls encrypt with the auth key held in the auth data; the game subclass overrides
		// this to return the shared key instead.
		get {
			DataManager dataManager = SingletonBase<DataManager>.getInstance();
			Auth auth               = dataManager.auth.get();
			return auth.authCryptKey;
		}
	}

	/// <summary>
	/// PACK.
	/// </summary>
	protected virtual int[] cryptPackReplaceTable {
		get {
            DataManager dataManager = SingletonBase<DataManager>.getInstance();
			Auth auth               = dataManager.auth.get();
			return auth.authPackReplaceTable;
		}
	}

	/// <summary>
	/// 暗号化無視キー.
	/// </summary>
	protected virtual List<string> cryptIgnoreParamKeys {
		// Keys listed here stay unencrypted in the outgoing crypt task; a new list is built on
		// each read, so changing one returned list does not affect later reads.
		get {
			List<string> ignore = new List<string>();
			ignore.Add(CAMOUFLAGE_TIME);
			return ignore;
		}
	}

	/// <summary>
	/// 通信エラーをスキップするかの判定.
	/// </summary>
	public virtual bool skipError {
		// Read only when building the post chain, where it is passed to the common game task.
		get {
			return false;
		}
	}

	/// <summary>
	/// 通信後処理をスキップするかの判定.
	/// </summary>
	public virtual bool skipPostTasks {
		// When true the post chain holds only this object, so the response is neither decrypted
		// nor decoded and only the overlay is closed.
		get {
			return false;
		}
	}

    /// <summary>
    /// カモフラージュ時間.
    /// </summary>
    public static int camouflageTime {
		// Static, so one value is shared by every instance; zero means the ct parameter is left
		// out.
		get {
			return _camouflageTime;
		}
		set {
			_camouflageTime = value;
		}
	}
	// ============================================================



	// public methods.
	// ------------------------------------------------------------
	/// <summary>
	/// 通信前処理メソッド.<br/>
	/// タスクキューに入る直前.
	/// </summary>
	public void preProcess(ref NetworkRequest request)
    {
        // Runs as the first pre task, before encryption, and shows the connecting overlay with the
        // ZERO alpha type.
        SingletonBaseWithGameObject<OverlayManager>.getInstance().dispSystemConnecting(AbstractScreenMask.ALPHA_TYPE.ZERO);
    }

    /// <summary>
    /// 通信後処理メソッド.<br/>
    /// 全てのPostタスクに渡す前.
    /// </summary>
    public void postProcess(ref NetworkResponse response)
    {
        // Runs as the last post task, also when skipPostTasks empties the chain, so the overlay
        // opened in preProcess is closed on that path too.
        SingletonBaseWithGameObject<OverlayManager>.getInstance().endSystemConnecting();
    }
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		// The full URL is the configured root followed by the subclass path, e.g. the root plus
		// "app/api/auth/login".
		request.url = NetworkConfig.URL_ROOT + connectPath;
		request.priority = NetworkRequest.PRIORITY.HIGH;
		request.retryCountMax = 0;

		request.setUrlParam(APPRI_VERSION_PARAM_KEY, "1.2.3");
		request.setUrlParam(DEVICE_TYPE_PARAM_KEY, Device.CUR_TYPE_STR);

		// The counter is shared by all instances and 0 means no r parameter, so right after
		// initRequestId the first request goes out without r, the next sends r=1, then r=2 and so
		// on.
		if (_requestId != INVALID_REQUEST_ID) {
			request.setUrlParam(REQUEST_ID_PARAM_KEY, _requestId);
		}
		// Incremented whether or not r was sent, so it counts every request built.
		++_requestId;

		// Only a nonzero camouflage time is sent, as a string under ct, which every ignore list in
		// these classes keeps unencrypted.
		if (_camouflageTime != 0) {
			request.setUrlParam(CAMOUFLAGE_TIME, _camouflageTime.ToString());
		}

		return request;
	}

	/// <summary>
	/// プリプロセスを生成して返す.
	/// </summary>
	protected override List<INetworkPreTask> createPreTasks() {
		// Order matters: this object runs first to open the overlay, then parameters are encrypted
		// with the key, pack table and ignore list read at this moment, and JSON conversion comes
		// last.
		List<INetworkPreTask> pre = new List<INetworkPreTask>();

		// このクラスのメソッドを呼ぶ.
		pre.Add(this);

		// 認証用セキュリティキーを使用し、AUTHキーで圧縮したものを送る.
		pre.Add(new NetworkTaskCrypt(cryptKey, cryptPackReplaceTable, cryptIgnoreParamKeys));

		// Json変換.
		pre.Add(new NetworkTaskJson());

		return pre;
	}

	/// <summary>
	/// ポストプロセスを生成して返す.
	/// </summary>
	protected override List<INetworkPostTask> createPostTasks() {
		// The decrypting crypt task gets no ignore list; this object is added last in both
		// branches so postProcess runs after every other task.
		List<INetworkPostTask> post = new List<INetworkPostTask>();

		// skipPostTasksが設定されていたら、スキップして直接ポストプロセスを呼ぶ.
		if (!skipPostTasks) {
			post.Add(new NetworkTaskMaintenance());						// メンテナンスチェック.
			post.Add(new NetworkTaskCrypt(cryptKey, cryptPackReplaceTable, null ));	// 暗号解除.
			post.Add(new NetworkTaskDebugLog());						// デバッグログ.
			post.Add(new NetworkTaskMsgPack());							// MsgPack変換.
			post.Add(new NetworkTaskGameCommon(skipError));				// ゲームコモン.
		}

		// このクラスのメソッドを呼ぶ.
		post.Add(this);

		return post;
	}

	/// <summary>
	/// リクエストIDを初期化.
	/// </summary>
	protected void initRequestId() {
		// Resets the shared counter; login-type subclasses call this from their constructors, so
		// merely creating one restarts numbering for all requests built afterwards.
		_requestId = 0;
	}
	// ============================================================



	// private methods.
	// ============================================================
}
