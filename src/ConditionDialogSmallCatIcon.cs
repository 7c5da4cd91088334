/*
 * Shows one small status icon for a unit's turn-based effect, with an optional remaining-turn
 * label, and supplies the localized name and description text for that effect. IconData wraps
 * either a condition parameter or an attribute-tolerance parameter, together with an isSet flag
 * and the turn count to show. Two static Hashtables give the display record. The first maps each
 * condition to a sprite name and two locale keys. The second maps each tolerance to an inner table
 * keyed by attribute, which holds the same kind of record. setData stores the IconData, picks the
 * sprite and shows or hides the turn label; the name and description getters read that stored
 * value afterwards, so they must be called after setData, and table misses give an empty string or
 * leave the sprite unchanged.
 */
using UnityEngine;
using System.Collections;

public class ConditionDialogSmallCatIcon : MonoBehaviour {
	/// <summary>
	/// Holds what one icon displays. Each constructor routes to exactly one init method, so an
	/// instance carries either a condition parameter or an attribute parameter and never both; the
	/// other field stays null, which is how getDesc, setIconSprite and the scroll object tell the
	/// two kinds apart.
	/// </summary>
	public class IconData {
		private AbstractUnit.ConditionParam _conditionParam = null;
		private AbstractUnit.AttrParam      _attrParam      = null;
		private bool _isSet                                 = false;
		/// <summary>
		/// Turn count shown on the label. setData hides the label when this is 0, and prints it as
		/// a number only below 1000.
		/// </summary>
		private uint _turn                                  = 0;

		/// <summary>
		/// Picks the init method from paramType and downcasts with as, so the object's runtime type
		/// must match its paramType; a mismatched cast gives null to the init method. An unknown
		/// paramType trips the assertion, and if execution continues every field keeps its default:
		/// both parameters null, isSet false, turn 0.
		/// </summary>
		public IconData(bool isSet, AbstractUnit.AbstractTurnContinueEffectParam turnContinueEffect, uint? dispTurn = null) {
			switch(turnContinueEffect.paramType) {
			case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION:
				initConditionParam(isSet, turnContinueEffect as AbstractUnit.ConditionParam, dispTurn);
				break;
			case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE:
				initAttrParam(isSet, turnContinueEffect as AbstractUnit.AttrParam, dispTurn);
				break;
			default:
				Sys.assert(false, "invalid type TURN_CONTINUE_PARAM_TYPE:" + turnContinueEffect.paramType);
				break;
			}
		}

		/// <summary>
		/// Overloads without dispTurn display the parameter's own restTurn. The overloads that take
		/// dispTurn display that value instead.
		/// </summary>
		public IconData(bool isSet, AbstractUnit.ConditionParam conditionParam) {
			initConditionParam(isSet, conditionParam);
		}

		/// <summary>
		/// An explicit dispTurn is used as given, including 0, which makes setData hide the turn
		/// label even when isSet is true.
		/// </summary>
		public IconData(bool isSet, AbstractUnit.ConditionParam conditionParam, uint dispTurn) {
			initConditionParam(isSet, conditionParam, dispTurn);
		}

		public IconData(bool isSet, AbstractUnit.AttrParam attrParam) {
			initAttrParam(isSet, attrParam);
		}

		public IconData(bool isSet, AbstractUnit.AttrParam attrParam, uint dispTurn) {
			initAttrParam(isSet, attrParam, dispTurn);
		}

		public AbstractUnit.AttrParam attrParam {
			get { return _attrParam; }
		}

		public AbstractUnit.ConditionParam conditionParam {
			get { return _conditionParam; }
		}

		public bool isSet {
			get { return _isSet; }
		}

		public uint turn {
			get { return _turn; }
		}

		/// <summary>
		/// A null dispTurn falls back to restTurn; otherwise the given value wins even when it is
		/// smaller or zero. For example, restTurn 5 with dispTurn 2 yields turn 2, and restTurn 5
		/// with no dispTurn yields 5.
		/// </summary>
		private void initConditionParam(bool isSet, AbstractUnit.ConditionParam conditionParam, uint? dispTurn = null) {
			_conditionParam = conditionParam;
			_isSet          = isSet;
			_turn           = dispTurn == null ? conditionParam.restTurn : dispTurn.Value;
		}

		/// <summary>
		/// Applies the same turn rule as initConditionParam. Only _attrParam is assigned, so
		/// _conditionParam stays null and every branch that tests conditionParam first skips this
		/// instance.
		/// </summary>
		private void initAttrParam(bool isSet, AbstractUnit.AttrParam attrParam, uint? dispTurn = null) {
			_attrParam = attrParam;
			_isSet     = isSet;
			_turn      = dispTurn == null ? attrParam.restTurn : dispTurn.Value;
		}
	}

	/// <summary>
	/// Value type of both lookup tables: a sprite name written to _categoryIcon and two locale
	/// keys, one for the name and one for the description, both resolved through masterLocale.
	/// </summary>
	private class IconDispData {
		private string          _spriteName     = string.Empty;
		/// <summary>
		/// These defaults are placeholders only; the constructor overwrites all three fields.
		/// </summary>
		private LocaleDef.CONDITION _localeDefName  = LocaleDef.CONDITION.WEAK;
		private LocaleDef.CONDITION _localeDefDesc = LocaleDef.CONDITION.WEAK_DESC;

		public IconDispData(string spriteName, LocaleDef.CONDITION localeDefName, LocaleDef.CONDITION localeDefDesc) {
			_spriteName     = spriteName;
			_localeDefName  = localeDefName;
			_localeDefDesc = localeDefDesc;
		}

		public string spriteName {
			get { return _spriteName; }
		}

		public LocaleDef.CONDITION localeDefName {
			get { return _localeDefName; }
		}

		public LocaleDef.CONDITION localeDefDesc {
			get { return _localeDefDesc; }
		}
	}

	//! ステータスアイコンテーブル
	private static readonly Hashtable ICON_DISP_DATA_TABLE =
		new Hashtable() {
			// 毒
			{AbstractUnit.CONDITION.POISON,
			 new IconDispData("omega_icon_de_hp_venom",
							  LocaleDef.CONDITION.POISON,
							  LocaleDef.CONDITION.POISON_DESC)
			},
			// 病気
			{AbstractUnit.CONDITION.DISEASE,
			 new IconDispData("omega_icon_de_hp_ill",
							  LocaleDef.CONDITION.DISEASE,
							  LocaleDef.CONDITION.DISEASE_DESC)
			},
			// 衰弱
			{AbstractUnit.CONDITION.WEAK,
			 new IconDispData("omega_icon_de_hp_weak",
							  LocaleDef.CONDITION.WEAK,
							  LocaleDef.CONDITION.WEAK_DESC)
			},
			// 骨折
			{AbstractUnit.CONDITION.FRACTURE,
			 new IconDispData("omega_icon_de_hp_break",
							  LocaleDef.CONDITION.FRACTURE,
							  LocaleDef.CONDITION.FRACTURE_DESC)
			},
			// 封印（ジャム）
			{AbstractUnit.CONDITION.JAM,
			 new IconDispData("omega_icon_de_hp_jam",
							  LocaleDef.CONDITION.JAM,
							  LocaleDef.CONDITION.JAM_DESC)
			},
			// 小吉
			{AbstractUnit.CONDITION.LESSER_GOOD_LUCK,
			 new IconDispData("omega_icon_de_luck_tiny",
							  LocaleDef.CONDITION.LESSER_GOOD_LUCK,
							  LocaleDef.CONDITION.LESSER_GOOD_LUCK_DESC)
			},
			// ふつう
			{AbstractUnit.CONDITION.BAD_LUCK,
			 new IconDispData("omega_icon_de_luck_non",
							  LocaleDef.CONDITION.BAD_LUCK,
							  LocaleDef.CONDITION.BAD_LUCK_DESC)
			},
			// 凶
			{AbstractUnit.CONDITION.CALAMITY,
			 new IconDispData("omega_icon_de_luck_bad",
							  LocaleDef.CONDITION.CALAMITY,
							  LocaleDef.CONDITION.CALAMITY_DESC)
			},
			// 大凶
			{AbstractUnit.CONDITION.AROUND_HEAVEN,
			 new IconDispData("omega_icon_de_luck_veer",
							  LocaleDef.CONDITION.AROUND_HEAVEN,
							  LocaleDef.CONDITION.AROUND_HEAVEN_DESC)
			},
			// 停止
			{AbstractUnit.CONDITION.PARALYSIS,
			 new IconDispData("omega_icon_de_act_palsy",
							  LocaleDef.CONDITION.PARALYSIS,
							  LocaleDef.CONDITION.PARALYSIS_DESC)
			},
			// 気絶
			{AbstractUnit.CONDITION.FAINT,
			 new IconDispData("omega_icon_de_act_faint",
							  LocaleDef.CONDITION.FAINT,
							  LocaleDef.CONDITION.FAINT_DESC)
			},
			// 暗闇
			{AbstractUnit.CONDITION.DARKNESS,
			 new IconDispData("omega_icon_de_act_dark",
							  LocaleDef.CONDITION.DARKNESS,
							  LocaleDef.CONDITION.DARKNESS_DESC)
			},
			// 混乱
			{AbstractUnit.CONDITION.CONFUSION,
			 new IconDispData("omega_icon_de_act_chaos",
							  LocaleDef.CONDITION.CONFUSION,
							  LocaleDef.CONDITION.CONFUSION_DESC)
			},
			// 呪い
			{AbstractUnit.CONDITION.CURSE,
			 new IconDispData("omega_icon_de_act_curse",
							  LocaleDef.CONDITION.CURSE,
							  LocaleDef.CONDITION.CURSE_DESC)
			},
			// 制限
			{AbstractUnit.CONDITION.CONSTRAINT,
			 new IconDispData("omega_icon_de_act_limit",
							  LocaleDef.CONDITION.CONSTRAINT,
							  LocaleDef.CONDITION.CONSTRAINT_DESC)
			},
			// アイテム制限
			{AbstractUnit.CONDITION.SEAL_ITEM,
			 new IconDispData("omega_icon_de_seal_item",
							  LocaleDef.CONDITION.SEAL_ITEM,
							  LocaleDef.CONDITION.SEAL_ITEM_DESC)
			},
			// アシスト制限
			{AbstractUnit.CONDITION.SEAL_ASSIST,
			 new IconDispData("omega_icon_de_seal_pal",
							  LocaleDef.CONDITION.SEAL_ASSIST,
							  LocaleDef.CONDITION.SEAL_ASSIST_DESC)
			},
			// リロード制限
			{AbstractUnit.CONDITION.SEAL_RELOAD,
			 new IconDispData("omega_icon_de_seal_load",
							  LocaleDef.CONDITION.SEAL_RELOAD,
							  LocaleDef.CONDITION.SEAL_RELOAD_DESC)
			},
			// 離脱制限
			{AbstractUnit.CONDITION.SEAL_EXIT,
			 new IconDispData("omega_icon_de_seal_exit",
							  LocaleDef.CONDITION.SEAL_EXIT,
							  LocaleDef.CONDITION.SEAL_EXIT_DESC)
			},
			// 回避リロード
			{AbstractUnit.CONDITION.AVOIDANCE_RELOAD,
			 new IconDispData("omega_icon_bu_shun_load",
							  LocaleDef.CONDITION.AVOIDANCE_RELOAD,
							  LocaleDef.CONDITION.AVOIDANCE_RELOAD_DESC)
			},
			// 回避デバフ
			{AbstractUnit.CONDITION.AVOIDANCE_DEBUFF,
			 new IconDispData("omega_icon_bu_shun_debf",
							  LocaleDef.CONDITION.AVOIDANCE_DEBUFF,
							  LocaleDef.CONDITION.AVOIDANCE_DEBUFF_DESC)
			},
			// 運バフ
			{AbstractUnit.CONDITION.BONUS_LUCK,
			 new IconDispData("omega_icon_bu_bns_luck",
							  LocaleDef.CONDITION.BONUS_LUCK,
							  LocaleDef.CONDITION.BONUS_LUCK_DESC)
			},
			// 属性バフ
			{AbstractUnit.CONDITION.BONUS_ATTR,
			 new IconDispData("omega_icon_bu_bns_type",
							  LocaleDef.CONDITION.BONUS_ATTR,
							  LocaleDef.CONDITION.BONUS_ATTR_DESC)
			},
			// バーストバフ
			{AbstractUnit.CONDITION.BONUS_BURST,
			 new IconDispData("omega_icon_bu_bns_burst",
							  LocaleDef.CONDITION.BONUS_BURST,
							  LocaleDef.CONDITION.BONUS_BURST_DESC)
			},
			// クリティカル率UP
			{AbstractUnit.CONDITION.UP_CRITICAL,
			 new IconDispData("omega_icon_bu_rate_sore",
							  LocaleDef.CONDITION.UP_CRITICAL,
							  LocaleDef.CONDITION.UP_CRITICAL_DESC)
			},
			// 付与確率UP
			{AbstractUnit.CONDITION.UP_GRANT_DEBUFF,
			 new IconDispData("omega_icon_bu_rate_debf",
							  LocaleDef.CONDITION.UP_GRANT_DEBUFF,
							  LocaleDef.CONDITION.UP_GRANT_DEBUFF_DESC)
			},
			// 毎ターンHP回復
			{AbstractUnit.CONDITION.HEAL_HP_TURN,
			 new IconDispData("omega_icon_bu_hp_turn",
							  LocaleDef.CONDITION.HEAL_HP_TURN,
							  LocaleDef.CONDITION.HEAL_HP_TURN_DESC)
			},
			// 行動毎HP回復
			{AbstractUnit.CONDITION.HEAL_HP_MOVE,
			 new IconDispData("omega_icon_bu_hp_move",
							  LocaleDef.CONDITION.HEAL_HP_MOVE,
							  LocaleDef.CONDITION.HEAL_HP_MOVE_DESC)
			},
			// バースト
			{AbstractUnit.CONDITION.ENEMY_BURST,
			 new IconDispData("omega_icon_bu_burst",
							  LocaleDef.CONDITION.ENEMY_BURST,
							  LocaleDef.CONDITION.ENEMY_BURST_DESC)
			},
			// 被ダメージダウン
			{AbstractUnit.CONDITION.DOWN_DAMAGE,
			 new IconDispData("omega_icon_bu_dmg_down",
							  LocaleDef.CONDITION.DOWN_DAMAGE,
							  LocaleDef.CONDITION.DOWN_DAMAGE_DESC)
			},
			// 属性カウンター無し
			{AbstractUnit.CONDITION.ATTR_NONE_COUNTER,
			 new IconDispData("omega_icon_bu_coun_none",
							  LocaleDef.CONDITION.ATTR_NONE_COUNTER,
							  LocaleDef.CONDITION.ATTR_NONE_COUNTER_DESC)
			},
			// 属性カウンター炎
			{AbstractUnit.CONDITION.ATTR_FIRE_COUNTER,
			 new IconDispData("omega_icon_bu_coun_burn",
							  LocaleDef.CONDITION.ATTR_FIRE_COUNTER,
							  LocaleDef.CONDITION.ATTR_FIRE_COUNTER_DESC)
			},
			// 属性カウンター氷
			{AbstractUnit.CONDITION.ATTR_ICE_COUNTER,
			 new IconDispData("omega_icon_bu_coun_lce",
							  LocaleDef.CONDITION.ATTR_ICE_COUNTER,
							  LocaleDef.CONDITION.ATTR_ICE_COUNTER_DESC)
			},
			// 属性カウンター雷
			{AbstractUnit.CONDITION.ATTR_THUNDER_COUNTER,
			 new IconDispData("omega_icon_bu_coun_elec",
							  LocaleDef.CONDITION.ATTR_THUNDER_COUNTER,
							  LocaleDef.CONDITION.ATTR_THUNDER_COUNTER_DESC)
			},
			// 属性カウンター土
			{AbstractUnit.CONDITION.ATTR_EARTH_COUNTER,
			 new IconDispData("omega_icon_bu_coun_quake",
							  LocaleDef.CONDITION.ATTR_EARTH_COUNTER,
							  LocaleDef.CONDITION.ATTR_EARTH_COUNTER_DESC)
			},
			// 属性カウンター風
			{AbstractUnit.CONDITION.ATTR_WIND_COUNTER,
			 new IconDispData("omega_icon_bu_coun_wind",
							  LocaleDef.CONDITION.ATTR_WIND_COUNTER,
							  LocaleDef.CONDITION.ATTR_WIND_COUNTER_DESC)
			},
			// 属性封印（炎）
			{AbstractUnit.CONDITION.SEAL_ATTR_FIRE,
			 new IconDispData("omega_icon_de_seal_burn",
							  LocaleDef.CONDITION.SEAL_ATTR_FIRE,
							  LocaleDef.CONDITION.SEAL_ATTR_FIRE_DESC)
			},
			// 属性封印（氷）
			{AbstractUnit.CONDITION.SEAL_ATTR_ICE,
			 new IconDispData("omega_icon_de_seal_lce",
							  LocaleDef.CONDITION.SEAL_ATTR_ICE,
							  LocaleDef.CONDITION.SEAL_ATTR_ICE_DESC)
			},
			// 属性封印（雷）
			{AbstractUnit.CONDITION.SEAL_ATTR_THUNDER,
			 new IconDispData("omega_icon_de_seal_elec",
							  LocaleDef.CONDITION.SEAL_ATTR_THUNDER,
							  LocaleDef.CONDITION.SEAL_ATTR_THUNDER_DESC)
			},
			// 属性封印（土）
			{AbstractUnit.CONDITION.SEAL_ATTR_EARTH,
			 new IconDispData("omega_icon_de_seal_quake",
							  LocaleDef.CONDITION.SEAL_ATTR_EARTH,
							  LocaleDef.CONDITION.SEAL_ATTR_EARTH_DESC)
			},
			// 属性封印（風）
			{AbstractUnit.CONDITION.SEAL_ATTR_WIND,
			 new IconDispData("omega_icon_de_seal_wind",
							  LocaleDef.CONDITION.SEAL_ATTR_WIND,
							  LocaleDef.CONDITION.SEAL_ATTR_WIND_DESC)
			},
			// コンバート被ダメージゲーム内通貨
			{AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_MONEY,
			 new IconDispData("omega_icon_bu_bns_cnv_money",
							  LocaleDef.CONDITION.CONVERT_DAMAGE_TO_MONEY,
							  LocaleDef.CONDITION.CONVERT_DAMAGE_TO_MONEY_DESC)
			},
			// コンバート被ダメージ運
			{AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_LUCK,
			 new IconDispData("omega_icon_bu_bns_cnv_luck",
							  LocaleDef.CONDITION.CONVERT_DAMAGE_TO_LUCK,
							  LocaleDef.CONDITION.CONVERT_DAMAGE_TO_LUCK_DESC)
			},
			// コンバート被ダメージダウンゲーム内通貨
			{AbstractUnit.CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY,
			 new IconDispData("omega_icon_bu_bns_cnv_money",
							  LocaleDef.CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY,
							  LocaleDef.CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY_DESC)
			},
			// コンバート被ダメージダウン運
			{AbstractUnit.CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK,
			 new IconDispData("omega_icon_bu_bns_cnv_luck",
							  LocaleDef.CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK,
							  LocaleDef.CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK_DESC)
			},
			// 恐怖
			{AbstractUnit.CONDITION.FEAR,
			 new IconDispData("omega_icon_de_scream",
							  LocaleDef.CONDITION.FEAR,
							  LocaleDef.CONDITION.FEAR_DESC)
			},
	};

	//! 耐性用ステータスアイコンテーブル
	private static readonly Hashtable ICON_DISP_DATA_TABLE_TOLERANCE =
		new Hashtable() {
			// 弱点属性
			{BattleAttr.TOLERANCE.WEAKNESS,
			 new Hashtable() {
				 {BattleAttr.ATTR.NONE,
			      new IconDispData("omega_icon_de_type_none",
							       LocaleDef.CONDITION.ATTR_WEAKNESS_NONE,
							       LocaleDef.CONDITION.ATTR_WEAKNESS_NONE_DESC)
				 },
				 {BattleAttr.ATTR.FIRE,
			      new IconDispData("omega_icon_de_type_burn",
							       LocaleDef.CONDITION.ATTR_WEAKNESS_FIRE,
							       LocaleDef.CONDITION.ATTR_WEAKNESS_FIRE_DESC)
				 },
				 {BattleAttr.ATTR.ICE,
			      new IconDispData("omega_icon_de_type_lce",
							       LocaleDef.CONDITION.ATTR_WEAKNESS_ICE,
							       LocaleDef.CONDITION.ATTR_WEAKNESS_ICE_DESC)
				 },
				 {BattleAttr.ATTR.THUNDER,
			      new IconDispData("omega_icon_de_type_elec",
							       LocaleDef.CONDITION.ATTR_WEAKNESS_THUNDER,
							       LocaleDef.CONDITION.ATTR_WEAKNESS_THUNDER_DESC)
				 },
				 {BattleAttr.ATTR.EARTH,
			      new IconDispData("omega_icon_de_type_quake",
							       LocaleDef.CONDITION.ATTR_WEAKNESS_EARTH,
							       LocaleDef.CONDITION.ATTR_WEAKNESS_EARTH_DESC)
				 },
				 {BattleAttr.ATTR.WIND,
			      new IconDispData("omega_icon_de_type_wind",
							       LocaleDef.CONDITION.ATTR_WEAKNESS_WIND,
							       LocaleDef.CONDITION.ATTR_WEAKNESS_WIND_DESC)
				 }
			 }
			},
			// 軽減属性
			{BattleAttr.TOLERANCE.HALF,
			 new Hashtable() {
				 {BattleAttr.ATTR.NONE,
			      new IconDispData("omega_icon_bu_none",
							       LocaleDef.CONDITION.ATTR_HALF_NONE,
							       LocaleDef.CONDITION.ATTR_HALF_NONE_DESC)
				 },
				 {BattleAttr.ATTR.FIRE,
			      new IconDispData("omega_icon_bu_burn",
							       LocaleDef.CONDITION.ATTR_HALF_FIRE,
							       LocaleDef.CONDITION.ATTR_HALF_FIRE_DESC)
				 },
				 {BattleAttr.ATTR.ICE,
			      new IconDispData("omega_icon_bu_ice",
							       LocaleDef.CONDITION.ATTR_HALF_ICE,
							       LocaleDef.CONDITION.ATTR_HALF_ICE_DESC)
				 },
				 {BattleAttr.ATTR.THUNDER,
			      new IconDispData("omega_icon_bu_elec",
							       LocaleDef.CONDITION.ATTR_HALF_THUNDER,
							       LocaleDef.CONDITION.ATTR_HALF_THUNDER_DESC)
				 },
				 {BattleAttr.ATTR.EARTH,
			      new IconDispData("omega_icon_bu_quake",
							       LocaleDef.CONDITION.ATTR_HALF_EARTH,
							       LocaleDef.CONDITION.ATTR_HALF_EARTH_DESC)
				 },
				 {BattleAttr.ATTR.WIND,
			      new IconDispData("omega_icon_bu_wind",
							       LocaleDef.CONDITION.ATTR_HALF_WIND,
							       LocaleDef.CONDITION.ATTR_HALF_WIND_DESC)
				 }
			 }
			},
			// 無効属性
			{BattleAttr.TOLERANCE.INVALID,
			 new Hashtable() {
				 {BattleAttr.ATTR.NONE,
			      new IconDispData("omega_icon_bu_noef_none",
							       LocaleDef.CONDITION.ATTR_INVALID_NONE,
							       LocaleDef.CONDITION.ATTR_INVALID_NONE_DESC)
				 },
				 {BattleAttr.ATTR.FIRE,
			      new IconDispData("omega_icon_bu_noef_burn",
							       LocaleDef.CONDITION.ATTR_INVALID_FIRE,
							       LocaleDef.CONDITION.ATTR_INVALID_FIRE_DESC)
				 },
				 {BattleAttr.ATTR.ICE,
			      new IconDispData("omega_icon_bu_noef_lce",
							       LocaleDef.CONDITION.ATTR_INVALID_ICE,
							       LocaleDef.CONDITION.ATTR_INVALID_ICE_DESC)
				 },
				 {BattleAttr.ATTR.THUNDER,
			      new IconDispData("omega_icon_bu_noef_elec",
							       LocaleDef.CONDITION.ATTR_INVALID_THUNDER,
							       LocaleDef.CONDITION.ATTR_INVALID_THUNDER_DESC)
				 },
				 {BattleAttr.ATTR.EARTH,
			      new IconDispData("omega_icon_bu_noef_quake",
							       LocaleDef.CONDITION.ATTR_INVALID_EARTH,
							       LocaleDef.CONDITION.ATTR_INVALID_EARTH_DESC)
				 },
				 {BattleAttr.ATTR.WIND,
			      new IconDispData("omega_icon_bu_noef_wind",
							       LocaleDef.CONDITION.ATTR_INVALID_WIND,
							       LocaleDef.CONDITION.ATTR_INVALID_WIND_DESC)
				 }
			 }
			},
			// 反射属性
			{BattleAttr.TOLERANCE.REFLECT,
			 new Hashtable() {
				 {BattleAttr.ATTR.NONE,
			      new IconDispData("omega_icon_bu_coun_none",
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_NONE,
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_NONE_DESC)
				 },
				 {BattleAttr.ATTR.FIRE,
			      new IconDispData("omega_icon_bu_coun_burn",
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_FIRE,
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_FIRE_DESC)
				 },
				 {BattleAttr.ATTR.ICE,
			      new IconDispData("omega_icon_bu_coun_lce",
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_ICE,
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_ICE_DESC)
				 },
				 {BattleAttr.ATTR.THUNDER,
			      new IconDispData("omega_icon_bu_coun_elec",
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_THUNDER,
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_THUNDER_DESC)
				 },
				 {BattleAttr.ATTR.EARTH,
			      new IconDispData("omega_icon_bu_coun_quake",
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_EARTH,
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_EARTH_DESC)
				 },
				 {BattleAttr.ATTR.WIND,
			      new IconDispData("omega_icon_bu_coun_wind",
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_WIND,
							       LocaleDef.CONDITION.ATTR_ATTACK_COUNTER_WIND_DESC)
				 }
			 }
			},
			// 吸収属性
			{BattleAttr.TOLERANCE.ABSORPTION,
			 new Hashtable() {
				 {BattleAttr.ATTR.NONE,
			      new IconDispData("omega_icon_bu_take_none",
							       LocaleDef.CONDITION.ATTR_ABOSRB_NONE,
							       LocaleDef.CONDITION.ATTR_ABOSRB_NONE_DESC)
				 },
				 {BattleAttr.ATTR.FIRE,
			      new IconDispData("omega_icon_bu_take_burn",
							       LocaleDef.CONDITION.ATTR_ABOSRB_FIRE,
							       LocaleDef.CONDITION.ATTR_ABOSRB_FIRE_DESC)
				 },
				 {BattleAttr.ATTR.ICE,
			      new IconDispData("omega_icon_bu_take_lce",
							       LocaleDef.CONDITION.ATTR_ABOSRB_ICE,
							       LocaleDef.CONDITION.ATTR_ABOSRB_ICE_DESC)
				 },
				 {BattleAttr.ATTR.THUNDER,
			      new IconDispData("omega_icon_bu_take_elec",
							       LocaleDef.CONDITION.ATTR_ABOSRB_THUNDER,
							       LocaleDef.CONDITION.ATTR_ABOSRB_THUNDER_DESC)
				 },
				 {BattleAttr.ATTR.EARTH,
			      new IconDispData("omega_icon_bu_take_quake",
							       LocaleDef.CONDITION.ATTR_ABOSRB_EARTH,
							       LocaleDef.CONDITION.ATTR_ABOSRB_EARTH_DESC)
				 },
				 {BattleAttr.ATTR.WIND,
			      new IconDispData("omega_icon_bu_take_wind",
							       LocaleDef.CONDITION.ATTR_ABOSRB_WIND,
							       LocaleDef.CONDITION.ATTR_ABOSRB_WIND_DESC)
				 }
			 }
			},
	};

	/// <summary>
	/// Sprite whose spriteName setIconSprite replaces on each setData; Start asserts that it was
	/// assigned.
	/// </summary>
	[SerializeField]
	private UISprite _categoryIcon = null;
	/// <summary>
	/// Parent of the turn label. setData toggles this object rather than the label, so everything
	/// under it shows or hides together.
	/// </summary>
	[SerializeField]
	private GameObject _labelParent = null;
	[SerializeField]
	private UILabel _turnCount = null;


	/// <summary>
	/// Last value passed to setData. getDesc and the four name and description getters all read it,
	/// so they reflect whichever entry was set most recently.
	/// </summary>
	IconData _data;


	/// <summary>
	/// Stores the entry and updates the sprite before deciding on the turn label. The label appears
	/// only when the entry is set and its turn is at least 1.
	/// </summary>
	public void setData(IconData data) {
		_data = data;

		setIconSprite(_data);

		// For example, isSet false with any turn, or isSet true with turn 0, both hide the label.
		if(_data.isSet && _data.turn >= 1) {
			_labelParent.SetActive(true);

			// Turns 1 to 999 print as digits, so 999 shows "999"; 1000 and above show the
			// EFFECT_TURN_INF locale message instead of a number.
			if(_data.turn < 1000) {
				_turnCount.text = _data.turn.ToString();
			} else {
				_turnCount.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.CONDITION.EFFECT_TURN_INF).msg; 
			}
		} else {
			_labelParent.SetActive(false);
		}
	}

	/// <summary>
	/// Can be called before setData, since a null _data returns an empty string. Attribute data is
	/// checked first, but an IconData from the shown constructors holds only one parameter, so the
	/// order does not change the result. Data with neither parameter also gives an empty string.
	/// </summary>
	public string getDesc() {
		if(_data == null) {
			return string.Empty;
		}

		if(_data.attrParam != null) {
			return getAttrDesc();
		}

		if(_data.conditionParam != null) {
			return getConditionDesc();
		}

		return string.Empty;
	}

	/// <summary>
	/// Requires that setData was given condition data, because _data.conditionParam is read
	/// directly. A condition that has no entry in ICON_DISP_DATA_TABLE returns an empty string
	/// instead of a lookup result.
	/// </summary>
	public string getConditionName() {
		AbstractUnit.CONDITION type = _data.conditionParam.type;
		// The keys are boxed enum values, and Hashtable matches them by value equality, so a
		// CONDITION read from the unit finds the entry added in the table initializer.
		if(!ICON_DISP_DATA_TABLE.ContainsKey(type)) {
			return string.Empty;
		}

		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		// The as cast yields a record for any present key, because every value in
		// ICON_DISP_DATA_TABLE is an IconDispData.
		IconDispData iconDispData = ICON_DISP_DATA_TABLE[type] as IconDispData;
		return masterLocale.get(iconDispData.localeDefName).msg;
	}



	/// <summary>
	/// Performs the same lookup as getConditionName but resolves the description key. getDesc uses
	/// this path for condition data.
	/// </summary>
	public string getConditionDesc() {
		AbstractUnit.CONDITION type = _data.conditionParam.type;
		if(!ICON_DISP_DATA_TABLE.ContainsKey(type)) {
			return string.Empty;
		}

		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		IconDispData iconDispData = ICON_DISP_DATA_TABLE[type] as IconDispData;
		return masterLocale.get(iconDispData.localeDefDesc).msg;
	}

	/// <summary>
	/// Uses a two-level lookup: the tolerance selects an inner Hashtable, then the attribute
	/// selects the IconDispData, and a miss at either level returns an empty string. For example,
	/// tolerance HALF with attr FIRE resolves to the ATTR_HALF_FIRE message. Requires that _data
	/// holds attribute data.
	/// </summary>
	public string getAttrName() {
		BattleAttr.TOLERANCE tolerance = _data.attrParam.tolerance;
		if(!ICON_DISP_DATA_TABLE_TOLERANCE.ContainsKey(tolerance)) {
			return string.Empty;
		}

		BattleAttr.ATTR attr = _data.attrParam.attr;
		// Every outer value is a Hashtable keyed by BattleAttr.ATTR, and each of the five
		// tolerances lists NONE, FIRE, ICE, THUNDER, EARTH and WIND.
		Hashtable attrHashTable = ICON_DISP_DATA_TABLE_TOLERANCE[tolerance] as Hashtable;
		if(!attrHashTable.ContainsKey(attr)) {
			return string.Empty;
		}

		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		IconDispData iconDispData = attrHashTable[attr] as IconDispData;
		return masterLocale.get(iconDispData.localeDefName).msg;
	}

	/// <summary>
	/// Mirrors getAttrName but returns the description message. getDesc takes this path whenever
	/// attrParam is set.
	/// </summary>
	public string getAttrDesc() {
		BattleAttr.TOLERANCE tolerance = _data.attrParam.tolerance;
		if(!ICON_DISP_DATA_TABLE_TOLERANCE.ContainsKey(tolerance)) {
			return string.Empty;
		}

		BattleAttr.ATTR attr = _data.attrParam.attr;
		Hashtable attrHashTable = ICON_DISP_DATA_TABLE_TOLERANCE[tolerance] as Hashtable;
		if(!attrHashTable.ContainsKey(attr)) {
			return string.Empty;
		}

		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		IconDispData iconDispData = attrHashTable[attr] as IconDispData;
		return masterLocale.get(iconDispData.localeDefDesc).msg;
	}

	/// <summary>
	/// Checks at start-up that the sprite reference was assigned in the inspector, since
	/// setIconSprite writes to it on every setData.
	/// </summary>
	void Start () {
		Sys.assert(_categoryIcon != null, "characterTexture is null.");
	}

	/// <summary>
	/// The parameter shadows the _data field but is the same object passed from setData. Condition
	/// data is looked up in the flat table and attribute data in the nested one. When no entry
	/// matches, or neither parameter is set, spriteName keeps its current value.
	/// </summary>
	private void setIconSprite(IconData _data) {
		if(_data.conditionParam != null) {
			if(ICON_DISP_DATA_TABLE.ContainsKey(_data.conditionParam.type)) {
				IconDispData iconDispData = ICON_DISP_DATA_TABLE[_data.conditionParam.type] as IconDispData;
				_categoryIcon.spriteName = iconDispData.spriteName;
			}

		} else if(_data.attrParam != null) {
			if(ICON_DISP_DATA_TABLE_TOLERANCE.ContainsKey(_data.attrParam.tolerance)) {
				// Direct casts match the table shapes: outer values are Hashtables and inner
				// values are IconDispData records.
				Hashtable attrTable = (Hashtable)ICON_DISP_DATA_TABLE_TOLERANCE[_data.attrParam.tolerance];
				if(attrTable.ContainsKey(_data.attrParam.attr)) {
					IconDispData iconDispData = (IconDispData)attrTable[_data.attrParam.attr];
					_categoryIcon.spriteName = iconDispData.spriteName;
				}
			}
		} else {
			// 何もすることはない
		}
	}
}
