/// <summary>
/// Starts a battle with the encounter named by appearId, which must be nonzero, and sends appear_id
/// together with the current floor timestamp.
/// </summary>
public class NetworkApiDungeonBattleStart : AbstractNetworkApiDungeon {

	private uint _appearId;

	public override string connectPath {
		get { return "app/api/dungeon/battle_start"; }
	}
	public uint appearId {
		get { return _appearId; }
		set { _appearId = value; }
	}
	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		Sys.assert( _appearId != 0, "appearId is invalid." );
		request.setUrlParam( "appear_id", _appearId.ToString() );
		return request;
	}
}
