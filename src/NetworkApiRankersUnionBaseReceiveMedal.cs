/// <summary>
/// ランキング報酬メダル交換.
/// </summary>
public class NetworkApiRankersUnionBaseReceiveMedal : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// ランキング情報.
	/// </summary>
	private MasterRanking _ranking;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/rankers_union_base/receive_medal"; }
	}
	
	/// <summary>
	/// ranking
	/// </summary>
    public MasterRanking ranking 
	{
		get {
			return _ranking;
		}
		set {
			_ranking = value;
		}
	}
	
	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		// A ranking is required; only its rankingId is sent.
		Sys.assert(_ranking != null, "ranking is null.");
		request.setUrlParam("ranking_id", _ranking.rankingId);
		
		return request;
	}
}
