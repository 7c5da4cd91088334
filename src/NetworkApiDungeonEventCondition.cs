/// <summary>
/// Resolves a condition event at a point, sending point_id and floor_ts.
/// </summary>
public class NetworkApiDungeonEventCondition : AbstractNetworkApiDungeonEvent {
	public override string connectPath {
		get { return "app/api/dungeon/event_condition"; }
	}

	public NetworkApiDungeonEventCondition( DungeonPoint point ) : base( point ) {
	}
}
