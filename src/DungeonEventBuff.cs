/*
 * Turns a buff-type dungeon event's raw uint values into the parameter data the game and HUD read.
 * Three static tables drive it: event ID to unit condition, event ID to the index of the effect
 * value in values, and condition to HUD icon type. The constructor takes one of two paths.
 * BUFF_RANDOM looks up a condition spec group by values[0] and takes the icon from that group,
 * while any other ID maps to a condition and then to an icon. Both paths then read the effect
 * value by table index, and buff reports true only while the inherited extParam.incidence is
 * nonzero.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バフ系ダンジョンイベントパラメータ
/// </summary>
public class DungeonEventBuff : AbstractDungeonEventTrap {
	/// <summary>
	/// Fixed buff events and the condition each one applies; an ID missing here, other than
	/// BUFF_RANDOM, fails the constructor's assertion.
	/// </summary>
	public static readonly Hashtable EVENT = new Hashtable() {
		{ AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_TURN,			AbstractUnit.CONDITION.HEAL_HP_TURN },				// ターン毎HP回復
		{ AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_MOVE,			AbstractUnit.CONDITION.HEAL_HP_MOVE },				// 移動毎HP回復
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_LUCK,			AbstractUnit.CONDITION.BONUS_LUCK },				// 幸運度増加
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_ATTR,			AbstractUnit.CONDITION.BONUS_ATTR },				// 属性一致ボーナス増加
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_BURST,			AbstractUnit.CONDITION.BONUS_BURST },				// バーストゲージボーナス増加
		
		{ AbstractMasterDungeonEvent.EVENT_ID.UP_CRITICAL,			AbstractUnit.CONDITION.UP_CRITICAL },				// クリティカル率上昇
		{ AbstractMasterDungeonEvent.EVENT_ID.UP_GRANT_DEBUFF,		AbstractUnit.CONDITION.UP_GRANT_DEBUFF },			// 敵へのデバフ付与率上昇
		{ AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_RELOAD,		AbstractUnit.CONDITION.AVOIDANCE_RELOAD },			// 敵からのリロード阻害付与無効化
		{ AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_DEBUFF,		AbstractUnit.CONDITION.AVOIDANCE_DEBUFF },			// 敵からのデバフ付与無効化
		{ AbstractMasterDungeonEvent.EVENT_ID.ENEMY_BURST,			AbstractUnit.CONDITION.ENEMY_BURST },				// バーストゲージ増加
		{ AbstractMasterDungeonEvent.EVENT_ID.DOWN_DAMAGE,			AbstractUnit.CONDITION.DOWN_DAMAGE },				// 被ダメージ軽減
	};

	/// <summary>
	/// Every entry is 0, so for these events effValue is values[0], the same slot the random path
	/// reads as a group ID. IDs not listed here, BUFF_RANDOM among them, leave effValue at 0.
	/// </summary>
	public static readonly Hashtable EFF_VALUE_INDEX_TABLE = new Hashtable() {
		{ AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_TURN,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_MOVE,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_LUCK,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_ATTR,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_BURST,			0 },

		{ AbstractMasterDungeonEvent.EVENT_ID.UP_CRITICAL,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.UP_GRANT_DEBUFF,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_RELOAD,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_DEBUFF,		0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.ENEMY_BURST,			0 },
		{ AbstractMasterDungeonEvent.EVENT_ID.DOWN_DAMAGE,			0 },
	};

	/// <summary>
	/// Keyed by condition rather than event ID; the ATTR_*_COUNTER entries are never produced by
	/// EVENT, so this constructor never looks them up.
	/// </summary>
	private static readonly Hashtable ICON_TYPES = new Hashtable() {
		{ AbstractUnit.CONDITION.HEAL_HP_TURN,				CockpitIconDungeonPoint.ICON_TYPE.BUFF_HP },
		{ AbstractUnit.CONDITION.HEAL_HP_MOVE,				CockpitIconDungeonPoint.ICON_TYPE.BUFF_HP },
		{ AbstractUnit.CONDITION.BONUS_LUCK,				CockpitIconDungeonPoint.ICON_TYPE.BUFF_BONUS },
		{ AbstractUnit.CONDITION.BONUS_ATTR,				CockpitIconDungeonPoint.ICON_TYPE.BUFF_BONUS },
		{ AbstractUnit.CONDITION.BONUS_BURST,				CockpitIconDungeonPoint.ICON_TYPE.BUFF_BONUS },
		
		{ AbstractUnit.CONDITION.UP_CRITICAL,				CockpitIconDungeonPoint.ICON_TYPE.BUFF_RATE },
		{ AbstractUnit.CONDITION.UP_GRANT_DEBUFF,			CockpitIconDungeonPoint.ICON_TYPE.BUFF_RATE },
		{ AbstractUnit.CONDITION.AVOIDANCE_RELOAD,			CockpitIconDungeonPoint.ICON_TYPE.BUFF_AVOID },
		{ AbstractUnit.CONDITION.AVOIDANCE_DEBUFF,			CockpitIconDungeonPoint.ICON_TYPE.BUFF_AVOID },
		{ AbstractUnit.CONDITION.ENEMY_BURST,				CockpitIconDungeonPoint.ICON_TYPE.BUFF },
		{ AbstractUnit.CONDITION.DOWN_DAMAGE,				CockpitIconDungeonPoint.ICON_TYPE.BUFF_DEFENCE },

		{ AbstractUnit.CONDITION.ATTR_NONE_COUNTER,			CockpitIconDungeonPoint.ICON_TYPE.BUFF },
		{ AbstractUnit.CONDITION.ATTR_FIRE_COUNTER,			CockpitIconDungeonPoint.ICON_TYPE.BUFF },
		{ AbstractUnit.CONDITION.ATTR_ICE_COUNTER,			CockpitIconDungeonPoint.ICON_TYPE.BUFF },
		{ AbstractUnit.CONDITION.ATTR_THUNDER_COUNTER,		CockpitIconDungeonPoint.ICON_TYPE.BUFF },
		{ AbstractUnit.CONDITION.ATTR_EARTH_COUNTER,		CockpitIconDungeonPoint.ICON_TYPE.BUFF },
		{ AbstractUnit.CONDITION.ATTR_WIND_COUNTER,			CockpitIconDungeonPoint.ICON_TYPE.BUFF },
	};

	private uint _effValue;
	private CockpitIconDungeonPoint.ICON_TYPE _iconType;
	/// <summary>
	/// Set only on the BUFF_RANDOM path; for fixed events it stays null.
	/// </summary>
	private MasterConditionSpecGroup _conditionGroup;

	/// <summary>
	/// 効果値
	/// </summary>
	public uint			effValue		{ get { return _effValue; } }
	/// <summary>
	/// HUD上に表示するアイコンの種類
	/// </summary>
	override public CockpitIconDungeonPoint.ICON_TYPE iconType				{ get { return _iconType; } }
	/// <summary>
	/// HUD上に表示する枠の種類
	/// </summary>
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType			{ get { return CockpitIconDungeonPoint.FRAME_TYPE.POSITIVE; } }

	override public bool buff { get { return extParam.incidence != 0; } }
	override public bool debuff { get { return false; } }
	public MasterConditionSpecGroup conditionGroup { get { return _conditionGroup; } }

	public DungeonEventBuff(MasterDungeonEventBuff master, uint[] values, AbstractMasterDungeonEvent.EVENT_ID eventId) : base(master, eventId) {
		// At least one value is needed because values[0] is read on both paths.
		Sys.assert(values.Length >= 1, "eveParams is invalid.");
		MasterConditionSpecDriver masterConditonSpec = SingletonBase<DataManager>.getInstance().masterConditionSpec;

		uint conditionGroupId = values[0];

		// バフランダムの場合は状態グループから決める
		if (eventId == AbstractMasterDungeonEvent.EVENT_ID.BUFF_RANDOM) {
			// This path leaves _condition unassigned by this constructor and takes the icon from
			// the group instead.
			MasterConditionSpecGroup conditionGroup = masterConditonSpec.getGroup(conditionGroupId);
			_iconType = conditionGroup.get(AbstractUnit.CONDITION_TYPE.BUFF);
			_conditionGroup = conditionGroup;

		} else {
			// Checked before the indexer because a missing Hashtable key returns null, and
			// unboxing null to the enum would throw.
			Sys.assert(EVENT.ContainsKey(eventId), "[DungeonEventBuff] eventId is invalid. : " + eventId);
			
			// イベント状態
			this._condition = (AbstractUnit.CONDITION)EVENT[eventId];

			// アイコンの種類
			Sys.assert(ICON_TYPES.ContainsKey(_condition), "unknown icon type condition");
			// Example: HEAL_HP_MOVE gives the HEAL_HP_MOVE condition, which maps to BUFF_HP;
			// UP_CRITICAL ends at BUFF_RATE.
			_iconType = (CockpitIconDungeonPoint.ICON_TYPE)ICON_TYPES[_condition];
		}

		// 効果値
		if (EFF_VALUE_INDEX_TABLE.ContainsKey(eventId)) {
			// The table stores boxed ints, so the cast must be to int; an index past the end of
			// values would throw.
			int effValueIndex = (int)EFF_VALUE_INDEX_TABLE[eventId];
			_effValue = values[effValueIndex];
		}
	}
}
