/// <summary>
/// Concrete master event that adds nothing beyond the base id check.
/// </summary>
public class MasterDungeonEventBuff : AbstractMasterDungeonEvent {
	public MasterDungeonEventBuff(EVENT_ID eventId) : base(eventId) { }
}
