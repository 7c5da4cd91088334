/*
 * Maps each of the five WEAK_ATTR event ids to its battle attribute. DungeonEventAttrWeak reads
 * this table, so any other id has no entry.
 */
using System.Collections;

public class MasterDungeonEventAttrWeak : AbstractMasterDungeonEvent {
	public static readonly Hashtable EVENT = new Hashtable() {
		{EVENT_ID.WEAK_ATTR_FIRE, BattleAttr.ATTR.FIRE},
		{EVENT_ID.WEAK_ATTR_ICE, BattleAttr.ATTR.ICE},
		{EVENT_ID.WEAK_ATTR_THUNDER, BattleAttr.ATTR.THUNDER},
		{EVENT_ID.WEAK_ATTR_EARTH, BattleAttr.ATTR.EARTH},
		{EVENT_ID.WEAK_ATTR_WIND, BattleAttr.ATTR.WIND},
	};


	public MasterDungeonEventAttrWeak(EVENT_ID eventId) : base(eventId) { }
}
