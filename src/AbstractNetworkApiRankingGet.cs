/// <summary>
/// ランキング情報の取得.
/// </summary>
public abstract class AbstractNetworkApiRankingGet : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// ランキング情報.
	/// </summary>
	private MasterRanking _ranking;

	/// <summary>
	/// 開始順位
	/// </summary>
	private uint _startRank;

	/// <summary>
	/// 終了順位
	/// </summary>
	private uint _endRank;
	
	//
	// プロパティ
	//
	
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
	
	/// <summary>
	/// 開始順位.
	/// </summary>
    public uint startRank 
	{
		get {
			return _startRank;
		}
		set {
			_startRank = value;
		}
	}
	
	/// <summary>
	/// 終了順位.
	/// </summary>
    public uint endRank 
	{
		get {
			return _endRank;
		}
		set {
			_endRank = value;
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
		// The ranking and both ranks are required and must be non-zero. There is no check that
		// startRank is at most endRank. Subclasses share these parameters and differ only in path.
		Sys.assert(_ranking != null, "ranking is null.");
		Sys.assert(_startRank != 0, "startRank is invalid.");
		Sys.assert(_endRank != 0, "endRank is invalid.");
		request.setUrlParam("ranking_id", _ranking.rankingId);
		request.setUrlParam("start_rank", _startRank);
		request.setUrlParam("end_rank", _endRank);
		
		return request;
	}
}
