/// <summary>
/// Resolves a random event, sending point_id and the floor timestamp.
/// </summary>
public class NetworkApiDungeonEventRandom : AbstractNetworkApiDungeonEvent {
	
	public override string connectPath {
		get { return "app/api/dungeon/event_random"; }
	}

	public NetworkApiDungeonEventRandom( DungeonPoint point ) : base( point ) {
	}
}
