/// <summary>
/// Exits a mission; createRequest adds nothing beyond the current floor's timestamp.
/// </summary>
public class NetworkApiDungeonExitMission : AbstractNetworkApiDungeon {

	public override string connectPath {
		get{ return "app/api/dungeon/exit_mission"; }
	}
	
	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		
		return request;
	}
}
