/// <summary>
/// 宝箱を開ける.
/// </summary>
public class NetworkApiDungeonUpdateTreasureBox : AbstractNetworkApiDungeon
{
	//
	// フィールド
	//
	
	/// <summary>
	/// 宝箱のある地点.
	/// </summary>
	private DungeonPoint _point;
	
	//
	// コンストラクタ
	//
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public NetworkApiDungeonUpdateTreasureBox( DungeonPoint point )
	{
		// A point is required when the request is built and cannot be replaced afterwards, because
		// the property is read-only.
		Sys.assert(point != null, "point is null.");
		_point = point;
	}
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/update_treasure_box"; }
	}
	
	/// <summary>
	/// point
	/// </summary>
    public DungeonPoint point 
	{
		get {
			return _point;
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
		// The ID is read from the point when the request is built, not when it is constructed.
		request.setUrlParam<uint>("point_id", _point.pointId);
		return request;
	}
}
