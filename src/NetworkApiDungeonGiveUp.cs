/// <summary>
/// Gives up the dungeon by sending the shared exit payload.
/// </summary>
public class NetworkApiDungeonGiveUp : AbstractNetworkApiDungeonExit {
	public override string connectPath {
		get { return "app/api/dungeon/give_up"; }
	}
}
