/// <summary>
/// 踏破状態を公開する.
/// </summary>
public class NetworkApiDungeonSharePoint : AbstractNetworkApiDungeon
{
	//
	// フィールド
	//
	
	/// <summary>
	/// 対象地点ID.
	/// </summary>
	private uint _pointId;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/share_point"; }
	}
	
	/// <summary>
	/// pointId
	/// </summary>
    public uint pointId 
	{
		get {
			return _pointId;
		}
		set {
			_pointId = value;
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
		// Unlike the other point requests, no zero check is made here; the pointId is passed as it
		// is, even when unset.
		request.setUrlParam("point_id", _pointId);
		return request;
	}
}
