/// <summary>
/// Represents an event built from a WEAK_ATTR master. The constructor requires at least as many
/// values as DungeonPoint.ATTRIBUTE_EVENT_PARAM has members, takes the turn count from values[0],
/// and maps the event id to an attribute through MasterDungeonEventAttrWeak.EVENT.
/// </summary>
public class DungeonEventAttrWeak : AbstractDungeonEvent {
	private BattleAttr.ATTR _attr;
	private uint _turn;


	public DungeonEventAttrWeak(MasterDungeonEventAttrWeak master, uint[] values, AbstractMasterDungeonEvent.EVENT_ID eventId) : base(master) {
		Sys.assert(values.Length >= EnumExtension.Length<DungeonPoint.ATTRIBUTE_EVENT_PARAM>(), "values is invalid.");
		_turn = values[0];
		_attr = (BattleAttr.ATTR)MasterDungeonEventAttrWeak.EVENT[eventId];
	}

	#region プロパティ
	public BattleAttr.ATTR attr { get { return _attr; } }
	public uint turn { get { return _turn; } }
	public override CockpitIconDungeonPoint.ICON_TYPE iconType { get { return CockpitIconDungeonPoint.ICON_TYPE.TRAP_ATTR; } }
	public override CockpitIconDungeonPoint.FRAME_TYPE frameType { get { return CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE; } }
	public override bool buff { get { return false; } }
	public override bool debuff { get { return false; } }
	#endregion
}
