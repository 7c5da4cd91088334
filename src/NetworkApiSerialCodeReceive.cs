/// <summary>
/// シリアルコード受取API.
/// </summary>
public class NetworkApiSerialCodeReceive : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// シリアルコード
	/// </summary>
	private string _code;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/serial_code/receive"; }
	}
	
	/// <summary>
	/// code
	/// </summary>
    public string code 
	{
		get {
			return _code;
		}
		set {
			_code = value;
		}
	}
	
	//
	// パブリックメソッド
	//
	
	// リクエストのパラメータを作る.
	
	/// <summary>
	/// リクエストのパラメータを作る.
	/// </summary>
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		// Both null and empty codes are rejected.
		Sys.assert(!string.IsNullOrEmpty(_code), "code is invalid.");
		request.setUrlParam("code", _code);
		
		return request;
	}
}
