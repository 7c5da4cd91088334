/// <summary>
/// 新着詳細情報取得.
/// </summary>
public class NetworkApiNewsGetDetail : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// 対象ニュースID.
	/// </summary>
	private uint _newsId;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/news/get_detail"; }
	}
	
	/// <summary>
	/// newsId
	/// </summary>
    public uint newsId 
	{
		get {
			return _newsId;
		}
		set {
			_newsId = value;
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
		// Zero is treated as unset and is rejected.
		Sys.assert(_newsId != 0, "newsId is invalid.");
		request.setUrlParam("news_id", _newsId.ToString());
		
		return request;
	}
}
