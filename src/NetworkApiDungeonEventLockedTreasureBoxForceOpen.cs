/// <summary>
/// Force-opens a locked treasure box at a point; only point_id and floor_ts are sent.
/// </summary>
public class NetworkApiDungeonEventLockedTreasureBoxForceOpen : AbstractNetworkApiDungeonEvent {
	public override string connectPath {
		get { return "app/api/dungeon/event_locked_treasure_box_force_open"; }
	}
	public NetworkApiDungeonEventLockedTreasureBoxForceOpen( DungeonPoint point ) : base( point ) {
	}
}
