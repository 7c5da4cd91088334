
/// <summary>
/// Turns a master event definition into its runtime dungeon event object by switching on the
/// master's event id and casting the master to the matching subtype. A null master or an unknown id
/// yields null.
/// </summary>
public static class DungeonEventFactory {
	/// <summary>
	/// The values array is passed on unchanged to every constructor except the two exit variants,
	/// which take only the master.
	/// </summary>
	public static AbstractDungeonEvent create(AbstractMasterDungeonEvent master, params uint[] values){
		
		if(master == null){
			return null;
		}
		
		AbstractDungeonEvent result = null;
		
		// Each cast assumes that the master's runtime type matches its eventId; a mismatch throws
		// InvalidCastException.
		switch(master.eventId){
			case AbstractMasterDungeonEvent.EVENT_ID.TREASURE_BOX:
				result = new DungeonEventTreasureBox((MasterDungeonEventTreasureBox)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.HEAL_AREA:
				result = new DungeonEventHealArea((MasterDungeonEventHealArea)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.LUCK_UP:
				result = new DungeonEventLuckUpArea((MasterDungeonEventLuckUpArea)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.LUCK_DOWN:
				result = new DungeonEventLuckDownArea((MasterDungeonEventLuckDownArea)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.ENEMY:
				result = new DungeonEventEnemy((MasterDungeonEventEnemy)master, values);
				break;
			// All trap and seal ids share one debuff class, which receives the eventId so it can
			// tell the variants apart.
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
				// Casting to MasterDungeonEventDebuff means every id in this group must be backed
				// by that master type.
				result = new DungeonEventDebuff((MasterDungeonEventDebuff)master, values, master.eventId);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.CURE:
				result = new DungeonEventCure((MasterDungeonEventCure)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.EXIT:
				result = new DungeonEventExit((MasterDungeonEventExit)master);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.RANDOM:
				result = new DungeonEventRandom((MasterDungeonEventRandom)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.SURVEY:
				result = new DungeonEventSurvey((MasterDungeonEventSurvey)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.MEETING_POINT:
				result = new DungeonEventMeetingPoint((MasterDungeonEventMeetingPoint)master, values);
				break;
			// The healing, bonus and avoidance ids are all handled by the single buff class, keyed
			// by eventId.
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
				// The eventId is passed on here too, because one class serves every id in this
				// group.
				result = new DungeonEventBuff((MasterDungeonEventBuff)master, values, master.eventId);
				break;
			// ロウソクイベント
			case AbstractMasterDungeonEvent.EVENT_ID.CANDLE_EVNENT:
				result = new DungeonEventCandle((MasterDungeonEventCandle)master, values);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.ESCAPE_MODE_ONLY_EXIT:
				result = new DungeonEventEscapeModeOnlyExit((MasterDungeonEventEscapeModeOnlyExit)master);		// 出口（行動回数消費なし版）
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.SHORTEN_RELOAD:			// 次のカード再使用時間固定化
				result = new DungeonEventShortenReload((MasterDungeonEventShortenReload)master, values);
				break;
			// The five attribute-weakness ids share one class and are told apart by eventId.
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_FIRE:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_ICE:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_THUNDER:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_EARTH:
			case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_WIND:
				result = new DungeonEventAttrWeak((MasterDungeonEventAttrWeak)master, values, master.eventId);
				break;
			case AbstractMasterDungeonEvent.EVENT_ID.HP_DOWN:
				result = new DungeonEventHpDownArea((MasterDungeonEventHpDownArea)master, values);
				break;
			// Unlisted ids return null instead of throwing, so callers must check the result.
			default:
				return null;
		}
		
		return result;
	}
}
