/// <summary>
/// Maps a dungeon event ID to a fresh master event object, creating a new instance on every call.
/// Most IDs get their own class with a parameterless constructor. Trap and seal IDs, buff IDs and
/// attribute-weakness IDs are instead folded into three shared classes, each handed the ID so one
/// class can serve a whole group. Any ID not listed falls to the default and yields null, so
/// callers must handle a null result.
/// </summary>
public static class MasterDungeonEventFactory {
	public static AbstractMasterDungeonEvent create( AbstractMasterDungeonEvent.EVENT_ID eventId ) {
		AbstractMasterDungeonEvent returnValue = null;
		switch( eventId ) {
			case AbstractMasterDungeonEvent.EVENT_ID.TREASURE_BOX:
				returnValue = new MasterDungeonEventTreasureBox();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.HEAL_AREA:
				returnValue = new MasterDungeonEventHealArea();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.LUCK_UP:
				returnValue = new MasterDungeonEventLuckUpArea();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.LUCK_DOWN:
				returnValue = new MasterDungeonEventLuckDownArea();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.ENEMY:
				returnValue = new MasterDungeonEventEnemy();
				break;
			// These trap and seal IDs fall through to one shared constructor, so adding another
			// debuff-style ID to this list is enough for it to be built, as long as
			// MasterDungeonEventDebuff accepts it.
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.FRACTURE_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.POISON_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.DISEASE_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.JAM_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.PARALYSIS_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.FAINT_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.DARKNESS_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.CONFUSION_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.CURSE_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.CONSTRAINT_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.LESSER_GOOD_LUCK_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.BAD_LUCK_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.CALAMITY_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.AROUND_HEAVEN_TRAP:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ITEM:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ASSIST:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_RELOAD:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_EXIT:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_FIRE:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_ICE:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_THUNDER:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_EARTH:
			case AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_WIND:
				// eventId is passed on because this class is shared by every ID listed above, and
				// the ID is the only thing that tells those events apart here.
				returnValue = new MasterDungeonEventDebuff( eventId );
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.CURE:
				returnValue = new MasterDungeonEventCure();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.EXIT:
				// Passes the EXIT constant rather than eventId; in this branch the two are equal,
				// so the result is the same.
				returnValue = new MasterDungeonEventExit( AbstractMasterDungeonEvent.EVENT_ID.EXIT );
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.RANDOM:
				returnValue = new MasterDungeonEventRandom();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.SURVEY:
				returnValue = new MasterDungeonEventSurvey();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.MEETING_POINT:
				returnValue = new MasterDungeonEventMeetingPoint();
				break;
			// Buff-style IDs likewise share one class that is told which ID it was built for.
			case AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_TURN:
			case AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_MOVE:
			case AbstractMasterDungeonEvent.EVENT_ID.BONUS_LUCK:
			case AbstractMasterDungeonEvent.EVENT_ID.BONUS_ATTR:
			case AbstractMasterDungeonEvent.EVENT_ID.BONUS_BURST:
			case AbstractMasterDungeonEvent.EVENT_ID.UP_CRITICAL:
			case AbstractMasterDungeonEvent.EVENT_ID.UP_GRANT_DEBUFF:
			case AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_RELOAD:
			case AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_DEBUFF:
			case AbstractMasterDungeonEvent.EVENT_ID.ENEMY_BURST:
			case AbstractMasterDungeonEvent.EVENT_ID.DOWN_DAMAGE:
			case AbstractMasterDungeonEvent.EVENT_ID.BUFF_RANDOM:
				returnValue = new MasterDungeonEventBuff( eventId );
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.CANDLE_EVNENT:
				returnValue = new MasterDungeonEventCandle();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.ESCAPE_MODE_ONLY_EXIT:
				returnValue = new MasterDungeonEventEscapeModeOnlyExit();
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.SHORTEN_RELOAD:
				returnValue = new MasterDungeonEventShortenReload();
				break;
			// The five attribute-weakness IDs share MasterDungeonEventAttrWeak, which receives the
			// ID as the only distinction between them.
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_FIRE:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_ICE:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_THUNDER:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_EARTH:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_WIND:
				returnValue = new MasterDungeonEventAttrWeak( eventId );
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.HP_DOWN:
				returnValue = new MasterDungeonEventHpDownArea();
				break;
			// Returning null here instead of throwing means an unmapped or newly added ID silently
			// yields no event; a new ID needs its own case above.
			default:
				return null;
		}
		return returnValue;
	}
}
