/// <summary>
/// [DEBUG]作成.
/// </summary>
public class NetworkApiAuthDebugCreate : NetworkApiAuthLogin
{
	/// <summary>
	/// 招待コード.
	/// </summary>
	private string _inviteCode;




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
			// Uses the debug path while keeping login's native_session_id parameter and its
			// counter reset on construction.
			return "debug/api/auth/create";
		}
	}

	/// <summary>
	/// 招待コード.
	/// </summary>
	public string inviteCode {
		get {
			return _inviteCode;
		}
		set {
			_inviteCode = value;
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		// After login's parameters, this debug variant also sends the device uuid held by the data
		// manager, which must be valid, as uuid.
		NetworkRequest request = base.createRequest();

		Uuid uuid = SingletonBase<DataManager>.getInstance().uuid.uuid;
		Sys.assert(uuid.isValid, "uuid is invalid.");
		request.setUrlParam("uuid", uuid.guid);

		return request;
	}
	// ============================================================
}
