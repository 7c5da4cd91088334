/// <summary>
/// 作成.
/// </summary>
public class NetworkApiAuthCreate : NetworkApiAuthLogin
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
		// Same request as login, including native_session_id and the counter reset from the
		// inherited constructor, but sent to the create path.
		get {
			return "app/api/auth/create";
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
		// Adds invite_code only when the code is neither null nor empty, so an unset code sends
		// nothing extra.
		NetworkRequest request = base.createRequest();

		if (!string.IsNullOrEmpty(_inviteCode)) {
			request.setUrlParam("invite_code", _inviteCode);
		}

		return request;
	}
	// ============================================================
}
