/// <summary>
/// 遺産獲得.
/// </summary>
public class NetworkApiDungeonReceiveHeritage : AbstractNetworkApiDungeon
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
		get { return "app/api/dungeon/receive_heritage"; }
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
		
		// Zero is rejected, so an unset pointId is never sent; the value goes out as its decimal
		// string.
		Sys.assert(_pointId != 0, "pointId is invalid.");
		request.setUrlParam("point_id", _pointId.ToString());
		
		return request;
	}
}
