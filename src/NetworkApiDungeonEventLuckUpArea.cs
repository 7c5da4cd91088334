/// <summary>
/// Resolves a luck-up area event by sending point_id plus floor_ts.
/// </summary>
public class NetworkApiDungeonEventLuckUpArea : AbstractNetworkApiDungeonEvent {
	
	public override string connectPath {
		get { return "app/api/dungeon/event_luck_up_area"; }
	}

	public NetworkApiDungeonEventLuckUpArea( DungeonPoint point ) : base( point ) {
	}
}
