/// <summary>
/// Exposes a set-event floor skill's settings by position in the master's values array: slot 0 is
/// read as a dungeon event id, and slots 1 to 6 are returned unchanged, with slots 3 and 4 bounding
/// how many events are set.
/// </summary>
public class EnemyFloorSkillSetEvent : AbstractEnemyFloorSkill {
	public EnemyFloorSkillSetEvent (MasterEnemyFloorSkill master) : base(master) {}
	public AbstractMasterDungeonEvent.EVENT_ID eventId { get { return (AbstractMasterDungeonEvent.EVENT_ID)_m.values[0]; } }
	public uint range{ get { return _m.values[1]; } }
	public uint limit { get { return _m.values[2]; } }
	public uint setEventNumMin { get { return _m.values[3]; } }
	public uint setEventNumMax { get { return _m.values[4]; } }
	/**
	 * 発動条件.
	 */
	public uint conditionGroupId { get { return _m.values[5]; } }
	public uint conditionNo { get { return _m.values[6]; } }
}
