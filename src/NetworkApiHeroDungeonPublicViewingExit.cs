/// <summary>
/// バトル観覧を終了する.
/// </summary>
public class NetworkApiHeroDungeonPublicViewingExit : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// ダンジョンID.
	/// </summary>
	private uint _dungeonId;
	
	/// <summary>
	/// dungeonFloorId
	/// </summary>
	private uint _floorId;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/hero_dungeon/public_viewing_exit"; }
	}
	
	/// <summary>
	/// dungeonId
	/// </summary>
    public uint dungeonId 
	{
		get {
			return _dungeonId;
		}
		set {
			_dungeonId = value;
		}
	}
	/// <summary>
	/// dungeonFloorId
	/// </summary>
    public uint floorId 
	{
		get {
			return _floorId;
		}
		set {
			_floorId = value;
		}
	}
	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		
		// Only the cached floor's timestamp is sent; the dungeon and floor IDs only look it up.
		// The floor must already be loaded and have a non-empty timestamp.
		DungeonFloor floor = SingletonBase<DataManager>.getInstance().dungeon.getFloor(_dungeonId, _floorId);
		Sys.assert(string.IsNullOrEmpty(floor.timestamp) == false, "timestamp is null.");
		request.setUrlParam("floor_ts", floor.timestamp);
		
		return request;
	}
}
