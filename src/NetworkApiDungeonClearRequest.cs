/// <summary>
/// Sends the clear request with only the current floor's timestamp.
/// </summary>
public class NetworkApiDungeonClearRequest : AbstractNetworkApiDungeon {
	public override string connectPath {
		get { return "app/api/dungeon/clear_request"; }
	}
}
