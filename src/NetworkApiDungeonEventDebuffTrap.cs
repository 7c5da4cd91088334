/// <summary>
/// Reports a debuff trap by passing the debuff event's condition and values on to the
/// condition-setting request.
/// </summary>
public class NetworkApiDungeonEventDebuffTrap : AbstractNetworkApiDungeonEventSetCondition {
	
	public override string connectPath {
		get { return "app/api/dungeon/event_debuff_trap"; }
	}

	public NetworkApiDungeonEventDebuffTrap( DungeonEventDebuff dEvent, CharacterDungeonPoint point ) : base( dEvent.condition, dEvent.values, point ){
	}
}
