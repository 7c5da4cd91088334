/// <summary>
/// バトルを観覧する.
/// </summary>
public class NetworkApiHeroDungeonPublicViewingEntry : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// ダンジョンID.
	/// </summary>
	private uint _dungeonId;
	
	/// <summary>
	/// フロアID.
	/// </summary>
	private uint _floorId;

	/// <summary>
	/// appear_id
	/// </summary>
	private uint _appearId;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/hero_dungeon/public_viewing_entry"; }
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
	/// floorId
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

	/// <summary>
	/// appearId
	/// </summary>
    public uint appearId 
	{
		get {
			return _appearId;
		}
		set {
			_appearId = value;
		}
	}
	
	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		// All three IDs must be non-zero. The appear ID is sent as dungeon_appear_id, not
		// appear_id.
		Sys.assert(_dungeonId != 0, "dungeonId is invalid.");
		Sys.assert(_floorId != 0, "floorId is invalid.");
		Sys.assert(_appearId != 0, "appearId is invalid.");
		request.setUrlParam("dungeon_id", _dungeonId.ToString());
		request.setUrlParam("floor_id", _floorId.ToString());
		request.setUrlParam("dungeon_appear_id", _appearId.ToString());
		
		return request;
	}
}
