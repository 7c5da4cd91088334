/// <summary>
/// バナー詳細情報取得.
/// </summary>
public class NetworkApiBannerGetDetail : AbstractNetworkGameApi
{
	/// <summary>
	/// バナーID.
	/// </summary>
	private uint _bannerId;

	/// <summary>
	/// バナー設定値.
	/// </summary>
	/// 指定したバナーの効果が何らかの値で去れていた場合の詳細を取得できるようになります。
	/// 例：プレイヤー向けの、ログインごとに選ばれたフレーバーテキストを取得　など
	private string _value = string.Empty;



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
			return "app/api/banner/get_detail";
		}
	}

	/// <summary>
	/// バナーID.
	/// </summary>
	public uint bannerId {
		get {
			return _bannerId;
		}
		set {
			_bannerId = value;
		}
	}

	/// <summary>
	/// バナー設定値.
	/// </summary>
	public string value {
		get {
			return _value;
		}
		set {
			_value = value;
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

		Sys.assert(_bannerId != 0, "bannerId is invalid.");
		request.setUrlParam("banner_id", _bannerId.ToString());
		if (!string.IsNullOrEmpty(_value)) {
			request.setUrlParam("value", _value);
		}

		return request;
	}
	// ============================================================
}
