/// <summary>
/// Resolves a heal area event, sending point_id and the floor timestamp.
/// </summary>
public class NetworkApiDungeonEventHealArea : AbstractNetworkApiDungeonEvent {
	public override string connectPath {
		get { return "app/api/dungeon/event_heal_area"; }
	}
	public NetworkApiDungeonEventHealArea( DungeonPoint point ) : base( point ) {
	}
}
