/// <summary>
/// Resolves a shorten-reload event by sending point_id and floor_ts.
/// </summary>
public class NetworkApiDungeonEventShortenReload : AbstractNetworkApiDungeonEvent {
	public override string connectPath {
		get { return "app/api/dungeon/event_shorten_reload"; }
	}

	public NetworkApiDungeonEventShortenReload( DungeonPoint point ) : base( point ) {
	}
}
