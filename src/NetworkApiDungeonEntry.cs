/// <summary>
/// Enters a dungeon floor. It derives from AbstractNetworkGameApi, so it sends no floor timestamp;
/// instead dungeonId, floorId and appearId must all be nonzero. The invite and continue flags are
/// sent as "1" or "0". appearId is sent as dungeon_appear_id and isContinue as continue.
/// </summary>
public class NetworkApiDungeonEntry : AbstractNetworkGameApi{

	private uint _dungeonId;
	private uint _floorId;
	private uint _appearId;
	private bool _invite;
	private bool _continue;
	
	public override string connectPath{
		get{ return "app/api/dungeon/entry"; }
	}

	public uint dungeonId {
		get{ return _dungeonId; }
		set{ _dungeonId = value; }
	}

	public uint floorId {
		get{ return _floorId; }
		set{ _floorId = value; }
	}

	public uint appearId {
		get{ return _appearId; }
		set{ _appearId = value; }
	}

	public bool invite {
		get{ return _invite; }
		set{ _invite = value; }
	}

	public bool isContinue {
		get{ return _continue; }
		set{ _continue = value; }
	}
	
	protected override NetworkRequest createRequest(){
		NetworkRequest request = base.createRequest();
		
		Sys.assert( _dungeonId != 0, "dungeonId is invalid." );
		Sys.assert( _floorId != 0, "floorId is invalid." );
		Sys.assert( _appearId != 0, "appearId is invalid." );

		request.setUrlParam( "dungeon_id", _dungeonId.ToString() );
		request.setUrlParam( "floor_id", _floorId.ToString() );
		request.setUrlParam( "dungeon_appear_id", _appearId.ToString() );
		request.setUrlParam( "invite", _invite ? "1" : "0" );
		request.setUrlParam( "continue", _continue ? "1" : "0" );
		
		return request; 
	}
}
