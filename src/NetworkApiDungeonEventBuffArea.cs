/// <summary>
/// Applies a buff area by passing the buff event's condition and values on to the condition
/// request.
/// </summary>
public class NetworkApiDungeonEventBuffArea : AbstractNetworkApiDungeonEventSetCondition {
	
	public override string connectPath {
		get { return "app/api/dungeon/event_buff_area"; }
	}

	public NetworkApiDungeonEventBuffArea( DungeonEventBuff dEvent, CharacterDungeonPoint point ) : base( dEvent.condition, dEvent.values, point  ){
	}
}
