/// <summary>
/// 認証URL取得（新規登録向け）.
/// </summary>
public class NetworkApiAuthGetRegisterUrl : AbstractNetworkAuthApi
{
	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 接続先のパス.
	/// </summary>
	public override string connectPath {
		get {
			return "app/api/auth/get_register_url";
		}
	}
	// ============================================================
}
