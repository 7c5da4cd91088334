/// <summary>
/// Finishes the dungeon by sending the shared exit payload to this path.
/// </summary>
public class NetworkApiDungeonFinish : AbstractNetworkApiDungeonExit {
	public override string connectPath {
		get { return "app/api/dungeon/finish"; }
	}
}
