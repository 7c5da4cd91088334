/// <summary>
/// Resolves a cure event, sending the point id and floor timestamp.
/// </summary>
public class NetworkApiDungeonEventCure : AbstractNetworkApiDungeonEvent {
	public override string connectPath {
		get { return "app/api/dungeon/event_cure"; }
	}

	public NetworkApiDungeonEventCure( DungeonPoint point ) : base( point ) {
	}
}
