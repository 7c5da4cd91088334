/// <summary>
/// Moves to the next floor; the request carries only the current floor's timestamp.
/// </summary>
public class NetworkApiDungeonEntryNextFloor : AbstractNetworkApiDungeon{
	
	public override string connectPath{
		get{ return "app/api/dungeon/entry_next_floor"; }
	}
	
	protected override NetworkRequest createRequest(){
		NetworkRequest request = base.createRequest();
		
		
		
		return request; 
	}
}
