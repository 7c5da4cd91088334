/// <summary>
/// 通知データ設定.
/// </summary>
public class NetworkApiAuthSetNotificationData : AbstractNetworkGameApi
{
	/// <summary>
	/// Firebase Cloud Messaging Registration ID.
	/// </summary>
	private string _notificationId;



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
			return "app/api/auth/set_notification_data";
		}
	}

	/// <summary>
	/// Firebase Cloud Messaging Registration ID.
	/// </summary>
	public string notificationId {
		get {
			return _notificationId;
		}
		set {
			_notificationId = value;
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();

        DataManager dataManager = SingletonBase<DataManager>.getInstance();
        Auth auth = dataManager.auth.get();
        Sys.assert(auth.nativeSessionId != null, "nativeSessionId is null.");
        request.setUrlParam("native_session_id", auth.nativeSessionId);
        request.setUrlParam("notification_id", _notificationId);
		return request;
	}
	// ============================================================
}
