/// <summary>
/// Sends only floor_ts, with sendTutorialId overridden to false.
/// </summary>
public class NetworkApiDungeonKeepAlive : AbstractNetworkApiDungeon {
	
	public override string connectPath {
		get { return "app/api/dungeon/keep_alive"; }
	}

	protected override bool sendTutorialId {
		get { return false; }
	}
}
