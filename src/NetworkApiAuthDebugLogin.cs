/// <summary>
/// [DEBUG]ログイン.
/// </summary>
public class NetworkApiAuthDebugLogin : NetworkApiAuthLogin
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
			// Debug path; the constructor inherited from login still resets the shared request
			// counter.
			return "debug/api/auth/login";
		}
	}

	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		// Sends everything login sends, including native_session_id, plus the device uuid under
		// uuid; an invalid uuid trips the assert.
		NetworkRequest request = base.createRequest();

		Uuid uuid = SingletonBase<DataManager>.getInstance().uuid.uuid;
		Sys.assert(uuid.isValid, "uuid is invalid.");
		request.setUrlParam("uuid", uuid.guid);

		return request;
	}
	// ============================================================
}
