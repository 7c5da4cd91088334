/// <summary>
/// 認証URL取得（ログイン情報変更向け）.
/// </summary>
public class NetworkApiAuthGetUpdateLoginUrl : AbstractNetworkAuthApi
{
	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 接続先のパス.
	/// </summary>
	public override string connectPath {
		get {
			return "app/api/auth/get_update_login_url";
		}
	}
	// ============================================================
}
