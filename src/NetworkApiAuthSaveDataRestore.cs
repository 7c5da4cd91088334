/// <summary>
/// プレイヤーデータ取得.
/// </summary>
public class NetworkApiAuthSaveDataRestore : AbstractNetworkAuthApi
{
	// public methods.
	// ------------------------------------------------------------
	// ============================================================



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 接続先のパス.
	/// </summary>
	public override string connectPath {
		get {
			// This class does not reset the counter, so r continues from the calls before it.
			return "app/api/auth/savedata_restore";
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		// Unlike backup this is an auth-family call, so it uses the auth key and sends no session
		// id; the native session id must already be stored and is sent as native_session_id.
		NetworkRequest request = base.createRequest();

		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		Auth auth               = dataManager.auth.get();
		Sys.assert(auth.nativeSessionId != null, "nativeSessionId is null.");
		request.setUrlParam("native_session_id", auth.nativeSessionId);

		return request;
	}
	// ============================================================
}
