/*
 * Holds trap-type dungeon events: a master record that forces a stop for whatever event ID it is
 * given, and a parameter object built from raw uint values. The constructor only copies the effect
 * value, using the index table for the event ID. The HUD icon is not fixed at construction.
 * Instead, the iconType getter maps the inherited _condition through a condition-keyed table each
 * time it is read. The frame is always NEGATIVE, and debuff reports true only while
 * extParam.incidence is nonzero.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 罠系ダンジョンイベント
/// </summary>
public class MasterDungeonEventDebuff : AbstractMasterDungeonEvent {
	/// <summary>
	/// Takes the event ID from the caller, so one master class serves every trap and seal event.
	/// </summary>
	public MasterDungeonEventDebuff(AbstractMasterDungeonEvent.EVENT_ID eventId) : base(eventId) {}

	/// <summary>
	/// FORCE stop type, the same as the enemy master.
	/// </summary>
	override public AbstractMasterDungeonEvent.STOP_TYPE stopType { get { return AbstractMasterDungeonEvent.STOP_TYPE.FORCE; } }
}

/// <summary>
/// 罠系ダンジョンイベントパラメータ
/// </summary>
public class DungeonEventDebuff : AbstractDungeonEventTrap {
	/// <summary>
	/// Every entry is 0, so listed events take effValue from values[0]; an unlisted event ID reads
	/// nothing and leaves effValue at 0.
	/// </summary>
	public static readonly Hashtable EFF_VALUE_INDEX_TABLE = new Hashtable() {
		{ AbstractMasterDungeonEvent.EVENT_ID.WEAK_TRAP,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.FRACTURE_TRAP,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.POISON_TRAP,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.JAM_TRAP,				0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.CONFUSION_TRAP,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.DARKNESS_TRAP,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.FAINT_TRAP,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.CURSE_TRAP,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.CONSTRAINT_TRAP,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.LESSER_GOOD_LUCK_TRAP,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.BAD_LUCK_TRAP,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.CALAMITY_TRAP,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.AROUND_HEAVEN_TRAP,		0 },

		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_ITEM,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_ASSIST,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_RELOAD,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_EXIT,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_FIRE,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_ICE,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_THUNDER,	0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_EARTH,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_WIND,		0 },
	};

	/// <summary>
	/// Keyed by condition, not event ID; conditions fall into four icon groups: HP, action, luck
	/// and seal.
	/// </summary>
	private static readonly Hashtable ICON_NAMES = new Hashtable() {
		{ AbstractUnit.CONDITION.WEAK,					CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP },
		{ AbstractUnit.CONDITION.FRACTURE,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP },
		{ AbstractUnit.CONDITION.POISON,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP },
		{ AbstractUnit.CONDITION.DISEASE,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP },
		{ AbstractUnit.CONDITION.JAM,					CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP },
		
		{ AbstractUnit.CONDITION.PARALYSIS,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT },
		{ AbstractUnit.CONDITION.FAINT,					CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT },
		{ AbstractUnit.CONDITION.DARKNESS,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT },
		{ AbstractUnit.CONDITION.CONFUSION,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT },
		{ AbstractUnit.CONDITION.CURSE,					CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT },
		{ AbstractUnit.CONDITION.CONSTRAINT,			CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT },

		{ AbstractUnit.CONDITION.LESSER_GOOD_LUCK,		CockpitIconDungeonPoint.ICON_TYPE.TRAP_LUCK },
		{ AbstractUnit.CONDITION.BAD_LUCK,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_LUCK },
		{ AbstractUnit.CONDITION.CALAMITY,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_LUCK },
		{ AbstractUnit.CONDITION.AROUND_HEAVEN,			CockpitIconDungeonPoint.ICON_TYPE.TRAP_LUCK },

		{ AbstractUnit.CONDITION.SEAL_ITEM,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_ASSIST,			CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_RELOAD,			CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_EXIT,				CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_ATTR_FIRE,		CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_ATTR_ICE,			CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_ATTR_THUNDER,		CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_ATTR_EARTH,		CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
		{ AbstractUnit.CONDITION.SEAL_ATTR_WIND,		CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL },
	};

	private uint _effValue;

	/// <summary>
	/// 効果値
	/// </summary>
	public uint			effValue		{ get { return _effValue; } }
	/// <summary>
	/// HUD上に表示するアイコンの種類
	/// </summary>
	override public CockpitIconDungeonPoint.ICON_TYPE iconType {
		get {
			// Asserted on every read, since _condition is looked up here rather than checked in
			// the constructor; for example POISON yields TRAP_HP and CURSE yields TRAP_ACT.
			Sys.assert(ICON_NAMES.ContainsKey(_condition), "unknown condition icon type");
			return (CockpitIconDungeonPoint.ICON_TYPE)ICON_NAMES[_condition];
		}
	}
	/// <summary>
	/// HUD上に表示する枠の種類
	/// </summary>
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType			{ get { return CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE; } }

	override public bool buff { get { return false; } }
	/// <summary>
	/// True only while the inherited extParam.incidence is nonzero; buff above is always false.
	/// </summary>
	override public bool debuff { get { return extParam.incidence != 0; } }

	/// <summary>
	/// No length check runs here, so for a listed event ID values must hold at least one element or
	/// the read below throws.
	/// </summary>
	public DungeonEventDebuff(MasterDungeonEventDebuff master, uint[] values, AbstractMasterDungeonEvent.EVENT_ID eventId) : base(master, eventId) {
		
		// 値
		if (EFF_VALUE_INDEX_TABLE.ContainsKey(eventId)) {
			// The table stores boxed ints, so the cast is to int.
			int effValueIndex = (int)EFF_VALUE_INDEX_TABLE[eventId];
			_effValue = values[effValueIndex];
		}
	}
}
