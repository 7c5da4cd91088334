/// <summary>
/// Resolves a luck-down area event by sending point_id plus floor_ts.
/// </summary>
public class NetworkApiDungeonEventLuckDownArea : AbstractNetworkApiDungeonEvent {
	
	public override string connectPath {
		get { return "app/api/dungeon/event_luck_down_area"; }
	}

	public NetworkApiDungeonEventLuckDownArea( DungeonPoint point ) : base( point ) {
	}
}
