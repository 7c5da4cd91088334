/*
 * Models a battle unit shared by characters and enemies: HP that stays clamped to a maximum, a
 * dictionary of active status conditions, and a dictionary of temporary attribute tolerances.
 * Static tables sort conditions into buff and debuff categories, list which ones each unit type
 * may not receive, and map conditions and tolerances to locale text keys. New effects enter
 * through addCondition or addAttrTolerance, where a duplicate condition is resolved by
 * mergeCondition. Effects age in updateConditionByTurn once tryUpConditionElapsedTurnFlg has
 * raised their elapsed flag, and they are removed when their turn counter reaches turnMax.
 * calcDamage applies the attribute bonus, the target's tolerance, the risk-bet burst and the
 * target's defence, in that order. The nested ConditionParam and AttrParam classes hold each
 * effect's values and turn counter, and deserializeServerSave rebuilds all of this state from
 * server data.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
* <summary>
* 戦闘キャラクター抽象
* </summary>
*/
public abstract class AbstractUnit : AbstractData,
                                     ILocalSaveData,
                                     IServerSaveData
{


//=============================================================
// 定数
//=============================================================
    public const float DYING_RATIO = 0.25f;                                 /**< 危険とみなされるHPの割合 */
    public const int CONDITION_TURN_INFINITY = 1000;                        /**< 永久ターン扱いの値 */
    public const int CRITICAL_HIT_PROBABILITY = 8;                         /**< 攻撃成功時のクリティカル判定確率(100%分率) */
    public const uint RISK_DAMAGE_REMAINING_HP = 1;                         /**< 死亡時の最低残りHP */

    /// <summary>
    /// Maps each counter condition to the attribute of the counterattack it triggers. checkCounter
    /// rolls over these keys, getCounterAttr reads the values, and mergeCondition uses ContainsKey
    /// to select the counterAtk comparison. Hashtable enumeration order is unspecified, so the
    /// order of the checkCounter rolls is not the order of these rows.
    /// </summary>
    public static readonly Hashtable COUNTER_CONDITION = new Hashtable()    /**< 反撃状態定義 */
    {
        { CONDITION.ATTR_NONE_COUNTER   , BattleAttr.ATTR.NONE    },
        { CONDITION.ATTR_FIRE_COUNTER   , BattleAttr.ATTR.FIRE    },
        { CONDITION.ATTR_ICE_COUNTER    , BattleAttr.ATTR.ICE     },
        { CONDITION.ATTR_THUNDER_COUNTER, BattleAttr.ATTR.THUNDER },
        { CONDITION.ATTR_EARTH_COUNTER  , BattleAttr.ATTR.EARTH   },
        { CONDITION.ATTR_WIND_COUNTER   , BattleAttr.ATTR.WIND    },
    };


    /// <summary>
    /// Maps an attack attribute to the condition that seals it. ATTR.NONE has no row, so isSealAttr
    /// returns false for physical attacks without looking at any condition.
    /// </summary>
    public static readonly Hashtable ATTR_SEAL_CONDITION = new Hashtable()  /**< 属性封印状態定義 */
    {
        { BattleAttr.ATTR.FIRE   , CONDITION.SEAL_ATTR_FIRE   },
        { BattleAttr.ATTR.ICE    , CONDITION.SEAL_ATTR_ICE    },
        { BattleAttr.ATTR.THUNDER, CONDITION.SEAL_ATTR_THUNDER},
        { BattleAttr.ATTR.EARTH  , CONDITION.SEAL_ATTR_EARTH  },
        { BattleAttr.ATTR.WIND   , CONDITION.SEAL_ATTR_WIND   },
    };


    /// <summary>
    /// Category-to-conditions lists for buffs. The static isBuff(CONDITION) tests membership in any
    /// of these lists, the instance isBuff(BUFF) tests whether the unit holds any condition of one
    /// list, and BUFF_CONDITION is built from these rows. TORCH and NONE appear in no buff or
    /// debuff list, so neither mask built in the constructor includes them.
    /// </summary>
    public static readonly Hashtable BUFF_CONDITION_LIST = new Hashtable()
    {
        { BUFF.HEAL     , new CONDITION[] { CONDITION.HEAL_HP_TURN,
                                            CONDITION.HEAL_HP_MOVE }},
        { BUFF.BONUS    , new CONDITION[] { CONDITION.BONUS_LUCK,
                                            CONDITION.BONUS_ATTR,
                                            CONDITION.BONUS_BURST }},
        { BUFF.RATE     , new CONDITION[] { CONDITION.UP_CRITICAL,
                                            CONDITION.UP_GRANT_DEBUFF }},
        { BUFF.AVOIDANCE, new CONDITION[] { CONDITION.AVOIDANCE_RELOAD,
                                            CONDITION.AVOIDANCE_DEBUFF }},
        { BUFF.BURST    , new CONDITION[] { CONDITION.ENEMY_BURST }},
        { BUFF.DEFENCE  , new CONDITION[] { CONDITION.DOWN_DAMAGE,
                                            CONDITION.ATTR_NONE_COUNTER,
                                            CONDITION.ATTR_FIRE_COUNTER,
                                            CONDITION.ATTR_ICE_COUNTER,
                                            CONDITION.ATTR_THUNDER_COUNTER,
                                            CONDITION.ATTR_EARTH_COUNTER,
                                            CONDITION.ATTR_WIND_COUNTER,
                                            CONDITION.CONVERT_DAMAGE_TO_MONEY,
                                            CONDITION.CONVERT_DAMAGE_TO_LUCK,
                                            CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY,
                                            CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK }},
        { BUFF.REQUEST  , new CONDITION[] { CONDITION.RESCUE_REQUEST }},
    };


    /// <summary>
    /// Holds the same groupings as bit sets so that category tests become single isUp calls. Static
    /// initializers run in textual order, so BUFF_CONDITION_LIST must stay declared above this
    /// table; if it were moved below, these lookups would find it still null.
    /// </summary>
    public static readonly Hashtable BUFF_CONDITION = new Hashtable()
    {
        { BUFF.HEAL     , new EnumBit64<CONDITION>((CONDITION[])BUFF_CONDITION_LIST[BUFF.HEAL]      )},
        { BUFF.BONUS    , new EnumBit64<CONDITION>((CONDITION[])BUFF_CONDITION_LIST[BUFF.BONUS]     )},
        { BUFF.RATE     , new EnumBit64<CONDITION>((CONDITION[])BUFF_CONDITION_LIST[BUFF.RATE]      )},
        { BUFF.AVOIDANCE, new EnumBit64<CONDITION>((CONDITION[])BUFF_CONDITION_LIST[BUFF.AVOIDANCE] )},
        { BUFF.BURST    , new EnumBit64<CONDITION>((CONDITION[])BUFF_CONDITION_LIST[BUFF.BURST]     )},
        { BUFF.DEFENCE  , new EnumBit64<CONDITION>((CONDITION[])BUFF_CONDITION_LIST[BUFF.DEFENCE]   )},
        { BUFF.REQUEST  , new EnumBit64<CONDITION>((CONDITION[])BUFF_CONDITION_LIST[BUFF.REQUEST]   )},
    };

    /// <summary>
    /// Category-to-conditions lists for debuffs, used the same way as the buff lists. FEAR sits in
    /// the HP group here, but the instance isDebuff(DEBUFF) skips it explicitly, and
    /// FORCE_OVERWRITE_CONDITIONS and NOT_PASSED_TURN_CONDITIONS give it special merge and ageing
    /// rules.
    /// </summary>
    public static readonly Hashtable DEBUFF_CONDITION_LIST = new Hashtable()
    {
        { DEBUFF.HP   , new CONDITION[] { CONDITION.POISON,
                                          CONDITION.DISEASE,
                                          CONDITION.WEAK,
                                          CONDITION.FRACTURE,
                                          CONDITION.JAM,
                                          CONDITION.FEAR }},
        { DEBUFF.LUCK , new CONDITION[] { CONDITION.LESSER_GOOD_LUCK,
                                          CONDITION.BAD_LUCK,
                                          CONDITION.CALAMITY,
                                          CONDITION.AROUND_HEAVEN }},
        { DEBUFF.ACT  , new CONDITION[] { CONDITION.PARALYSIS,
                                          CONDITION.FAINT,
                                          CONDITION.DARKNESS,
                                          CONDITION.CONFUSION,
                                          CONDITION.CURSE,
                                          CONDITION.CONSTRAINT }},
        { DEBUFF.SEAL , new CONDITION[] { CONDITION.SEAL_ITEM,
                                          CONDITION.SEAL_ASSIST,
                                          CONDITION.SEAL_RELOAD,
                                          CONDITION.SEAL_EXIT,
                                          CONDITION.SEAL_ATTR_FIRE,
                                          CONDITION.SEAL_ATTR_ICE,
                                          CONDITION.SEAL_ATTR_THUNDER,
                                          CONDITION.SEAL_ATTR_EARTH,
                                          CONDITION.SEAL_ATTR_WIND }},
    };


    /// <summary>
    /// Bit-set form of DEBUFF_CONDITION_LIST. Like BUFF_CONDITION, it depends on the list table
    /// above being initialized first. getDebuffCategory and getDebuffWithCategory read it.
    /// </summary>
    public static readonly Hashtable DEBUFF_CONDITION = new Hashtable()
    {
        { DEBUFF.HP   , new EnumBit64<CONDITION>((CONDITION[])DEBUFF_CONDITION_LIST[DEBUFF.HP]   )},
        { DEBUFF.LUCK , new EnumBit64<CONDITION>((CONDITION[])DEBUFF_CONDITION_LIST[DEBUFF.LUCK] )},
        { DEBUFF.ACT  , new EnumBit64<CONDITION>((CONDITION[])DEBUFF_CONDITION_LIST[DEBUFF.ACT]  )},
        { DEBUFF.SEAL , new EnumBit64<CONDITION>((CONDITION[])DEBUFF_CONDITION_LIST[DEBUFF.SEAL] )},
    };

    /// <summary>
    /// Per unit type, the buff categories that getBuffCategoryBits leaves out. Both unit types
    /// exclude NONE, BURST, DEFENCE and REQUEST, so for either type the result holds HEAL, BONUS,
    /// RATE and AVOIDANCE. A unit type without a row would make the cast produce null, and the isUp
    /// call on it would throw.
    /// </summary>
    private static readonly Hashtable EXCLUDED_BUFF_CATEGORY = new Hashtable()
    {
        { UNIT_TYPE.CHARACTER , new EnumBit64<BUFF>( new BUFF[] { BUFF.NONE,
                                                                 BUFF.BURST,
                                                                 BUFF.DEFENCE,
                                                                 BUFF.REQUEST  }) },
        { UNIT_TYPE.ENEMY     , new EnumBit64<BUFF>( new BUFF[] { BUFF.NONE,
                                                                 BUFF.BURST,
                                                                 BUFF.DEFENCE,
                                                                 BUFF.REQUEST  }) },
    };

    /// <summary>
    /// Per unit type, the debuff categories that getDebuffCategoryBits leaves out. Characters lose
    /// only NONE. Enemies also lose LUCK and SEAL, so an enemy's category bits are HP and ACT.
    /// </summary>
    private static readonly Hashtable EXCLUDED_DEBUFF_CATEGORY = new Hashtable()
    {
        { UNIT_TYPE.CHARACTER , new EnumBit64<DEBUFF>( new DEBUFF[] { DEBUFF.NONE } ) },
        { UNIT_TYPE.ENEMY     , new EnumBit64<DEBUFF>( new DEBUFF[] { DEBUFF.NONE,
                                                                     DEBUFF.LUCK,
                                                                     DEBUFF.SEAL  }) },
    };

    /// <summary>
    /// Nested table from unit type to buff category to the individual conditions that type cannot
    /// receive. getBuffWithCategory and getBuffConditionParamCount read it. A category that has no
    /// inner row yields a null array, which the readers treat as no exclusions; for example, an
    /// enemy's HEAL category keeps HEAL_HP_TURN but drops HEAL_HP_MOVE.
    /// </summary>
    private static readonly Hashtable EXCLUDED_BUFF = new Hashtable()
    {
        {
            UNIT_TYPE.CHARACTER, new Hashtable()
            {
                { BUFF.REQUEST    , new CONDITION[] { CONDITION.RESCUE_REQUEST }},
            }
        },
        {
            UNIT_TYPE.ENEMY    , new Hashtable()
            {
                { BUFF.HEAL       , new CONDITION[] { CONDITION.HEAL_HP_MOVE }},
                { BUFF.BONUS      , new CONDITION[] { CONDITION.BONUS_LUCK }},
                { BUFF.AVOIDANCE  , new CONDITION[] { CONDITION.AVOIDANCE_RELOAD }},
                { BUFF.BURST      , new CONDITION[] { CONDITION.ENEMY_BURST }},
            }
        },
    };

    /// <summary>
    /// Debuff counterpart of EXCLUDED_BUFF. For an enemy, the HP category drops FRACTURE, JAM and
    /// FEAR, ACT drops CURSE and CONSTRAINT, and LUCK drops AROUND_HEAVEN. For a character, only
    /// JAM and AROUND_HEAVEN are removed.
    /// </summary>
    private static readonly Hashtable EXCLUDED_DEBUFF = new Hashtable()
    {

        {
            UNIT_TYPE.CHARACTER, new Hashtable()
            {
                { DEBUFF.HP   , new CONDITION[] { CONDITION.JAM }},
                { DEBUFF.LUCK , new CONDITION[] { CONDITION.AROUND_HEAVEN }},
            }
        },
        {
            UNIT_TYPE.ENEMY    , new Hashtable()
            {
                { DEBUFF.HP   , new CONDITION[] { CONDITION.FRACTURE,
                                                  CONDITION.JAM,
                                                  CONDITION.FEAR }},
                { DEBUFF.ACT  , new CONDITION[] { CONDITION.CURSE,
                                                  CONDITION.CONSTRAINT }},
                { DEBUFF.LUCK , new CONDITION[] { CONDITION.AROUND_HEAVEN }},
            }
        },
    };

    /// <summary>
    /// Condition-to-locale-key table for display names, read by getConditionName. A CONDITION value
    /// without a row makes the indexer return null, and unboxing that null into LocaleDef.CONDITION
    /// throws. Each new condition therefore needs a row here and in the three description tables
    /// below.
    /// </summary>
    private static readonly Hashtable CONDITION_LOCALE_TABLE = new Hashtable()
    {
        { CONDITION.NONE                        , LocaleDef.CONDITION.emnone                        },   // 定義なし
        { CONDITION.POISON                      , LocaleDef.CONDITION.empoison                      },   // 毒
        { CONDITION.DISEASE                     , LocaleDef.CONDITION.emdisease                     },   // 回復無効
        { CONDITION.WEAK                        , LocaleDef.CONDITION.emweak                        },   // 衰弱
        { CONDITION.FRACTURE                    , LocaleDef.CONDITION.emfracture                    },   // 骨折
        { CONDITION.JAM                         , LocaleDef.CONDITION.emjam                         },   // 鈍足
        { CONDITION.LESSER_GOOD_LUCK            , LocaleDef.CONDITION.emlesser_good_luck            },   // 大吉
        { CONDITION.BAD_LUCK                    , LocaleDef.CONDITION.embad_luck                    },   // 中吉または小吉
        { CONDITION.CALAMITY                    , LocaleDef.CONDITION.emcalamity                    },   // 凶
        { CONDITION.AROUND_HEAVEN               , LocaleDef.CONDITION.emaround_heaven               },   // 大凶
        { CONDITION.PARALYSIS                   , LocaleDef.CONDITION.emparalysis                   },   // 麻痺
        { CONDITION.FAINT                       , LocaleDef.CONDITION.emfaint                       },   // 魅了
        { CONDITION.FEAR                        , LocaleDef.CONDITION.emfear                        },   // 恐怖
        { CONDITION.DARKNESS                    , LocaleDef.CONDITION.emdarkness                    },   // 暗闇
        { CONDITION.CONFUSION                   , LocaleDef.CONDITION.emconfusion                   },   // 混乱
        { CONDITION.CURSE                       , LocaleDef.CONDITION.emcurse                       },   // 呪い
        { CONDITION.CONSTRAINT                  , LocaleDef.CONDITION.emconstraint                  },   // 束縛
        { CONDITION.SEAL_ITEM                   , LocaleDef.CONDITION.emseal_item                   },   // アイテム封印
        { CONDITION.SEAL_ASSIST                 , LocaleDef.CONDITION.emseal_assist                 },   // アシスト封印
        { CONDITION.SEAL_RELOAD                 , LocaleDef.CONDITION.emseal_reload                 },   // 追撃封印
        { CONDITION.SEAL_EXIT                   , LocaleDef.CONDITION.emseal_exit                   },   // 撤退封印
        { CONDITION.AVOIDANCE_RELOAD            , LocaleDef.CONDITION.emavoidance_reload            },   // 確定回避
        { CONDITION.AVOIDANCE_DEBUFF            , LocaleDef.CONDITION.emavoidance_debuff            },   // バッド無効
        { CONDITION.BONUS_LUCK                  , LocaleDef.CONDITION.embonus_luck                  },   // 強奪
        { CONDITION.BONUS_ATTR                  , LocaleDef.CONDITION.embonus_attr                  },   // 強攻
        { CONDITION.BONUS_BURST                 , LocaleDef.CONDITION.embonus_burst                 },   // 強解
        { CONDITION.UP_CRITICAL                 , LocaleDef.CONDITION.emup_critical                 },   // ガン積み
        { CONDITION.UP_GRANT_DEBUFF             , LocaleDef.CONDITION.emup_grant_debuff             },   // 挑撥
        { CONDITION.HEAL_HP_TURN                , LocaleDef.CONDITION.emheal_hp_turn                },   // 毎ターン回復
        { CONDITION.HEAL_HP_MOVE                , LocaleDef.CONDITION.emheal_hp_move                },   // 特定行動で回復
        { CONDITION.ENEMY_BURST                 , LocaleDef.CONDITION.emenemy_burst                 },   // ガン積みラス
        { CONDITION.DOWN_DAMAGE                 , LocaleDef.CONDITION.emdown_damage                 },   // ダメージカット
        { CONDITION.TORCH                       , LocaleDef.CONDITION.emtorch                       },   // 松明
        { CONDITION.RESCUE_REQUEST              , LocaleDef.CONDITION.emrescue_request              },   // 救援要請
        { CONDITION.SEAL_ATTR_FIRE              , LocaleDef.CONDITION.emseal_attr_fire              },   // 火属性封印
        { CONDITION.SEAL_ATTR_ICE               , LocaleDef.CONDITION.emseal_attr_ice               },   // 氷属性封印
        { CONDITION.SEAL_ATTR_THUNDER           , LocaleDef.CONDITION.emseal_attr_thunder           },   // 雷属性封印
        { CONDITION.SEAL_ATTR_EARTH             , LocaleDef.CONDITION.emseal_attr_earth             },   // 土属性封印
        { CONDITION.SEAL_ATTR_WIND              , LocaleDef.CONDITION.emseal_attr_wind              },   // 風属性封印
        { CONDITION.ATTR_NONE_COUNTER           , LocaleDef.CONDITION.emattr_none_counter           },   // 物理反撃
        { CONDITION.ATTR_FIRE_COUNTER           , LocaleDef.CONDITION.emattr_fire_counter           },   // 火炎反撃
        { CONDITION.ATTR_ICE_COUNTER            , LocaleDef.CONDITION.emattr_ice_counter            },   // 氷結反撃
        { CONDITION.ATTR_THUNDER_COUNTER        , LocaleDef.CONDITION.emattr_thunder_counter        },   // 衝撃反撃
        { CONDITION.ATTR_EARTH_COUNTER          , LocaleDef.CONDITION.emattr_earth_counter          },   // 激震反撃
        { CONDITION.ATTR_WIND_COUNTER           , LocaleDef.CONDITION.emattr_wind_counter           },   // 紅蓮反撃
        { CONDITION.CONVERT_DAMAGE_TO_MONEY     , LocaleDef.CONDITION.emconvert_damage_to_money     },   // ダメージ金運変換
        { CONDITION.CONVERT_DAMAGE_TO_LUCK      , LocaleDef.CONDITION.emconvert_damage_to_luck      },   // ダメージ運気変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, LocaleDef.CONDITION.emconvert_down_damage_to_money},   // ダウン金運変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , LocaleDef.CONDITION.emconvert_down_damage_to_luck },   // ダウン運気変換
    };

    /// <summary>
    /// Condition-to-key table for the general description text read by getConditionDesc. It is
    /// keyed the same way as the name table, and row order does not matter because lookups go
    /// through the Hashtable.
    /// </summary>
    private static readonly Hashtable CONDITION_DESC_LOCALE_TABLE = new Hashtable()
    {
        { CONDITION.NONE                        , LocaleDef.CONDITION.emdesc_none                        },   // 定義なし
        { CONDITION.POISON                      , LocaleDef.CONDITION.emdesc_poison                      },   // 毒
        { CONDITION.DISEASE                     , LocaleDef.CONDITION.emdesc_disease                     },   // 回復無効
        { CONDITION.WEAK                        , LocaleDef.CONDITION.emdesc_weak                        },   // 衰弱
        { CONDITION.FRACTURE                    , LocaleDef.CONDITION.emdesc_fracture                    },   // 骨折
        { CONDITION.JAM                         , LocaleDef.CONDITION.emdesc_jam                         },   // 鈍足
        { CONDITION.LESSER_GOOD_LUCK            , LocaleDef.CONDITION.emdesc_lesser_good_luck            },   // 大吉
        { CONDITION.BAD_LUCK                    , LocaleDef.CONDITION.emdesc_bad_luck                    },   // 中吉または小吉
        { CONDITION.CALAMITY                    , LocaleDef.CONDITION.emdesc_calamity                    },   // 凶
        { CONDITION.AROUND_HEAVEN               , LocaleDef.CONDITION.emdesc_around_heaven               },   // 大凶
        { CONDITION.PARALYSIS                   , LocaleDef.CONDITION.emdesc_paralysis                   },   // 麻痺
        { CONDITION.FAINT                       , LocaleDef.CONDITION.emdesc_faint                       },   // 魅了
        { CONDITION.DARKNESS                    , LocaleDef.CONDITION.emdesc_darkness                    },   // 暗闇
        { CONDITION.CONFUSION                   , LocaleDef.CONDITION.emdesc_confusion                   },   // 混乱
        { CONDITION.CURSE                       , LocaleDef.CONDITION.emdesc_curse                       },   // 呪い
        { CONDITION.CONSTRAINT                  , LocaleDef.CONDITION.emdesc_constraint                  },   // 束縛
        { CONDITION.SEAL_ITEM                   , LocaleDef.CONDITION.emdesc_seal_item                   },   // アイテム封印
        { CONDITION.SEAL_ASSIST                 , LocaleDef.CONDITION.emdesc_seal_assist                 },   // アシスト封印
        { CONDITION.SEAL_RELOAD                 , LocaleDef.CONDITION.emdesc_seal_reload                 },   // 追撃封印
        { CONDITION.SEAL_EXIT                   , LocaleDef.CONDITION.emdesc_seal_exit                   },   // 撤退封印
        { CONDITION.AVOIDANCE_RELOAD            , LocaleDef.CONDITION.emdesc_avoidance_reload            },   // 確定回避
        { CONDITION.AVOIDANCE_DEBUFF            , LocaleDef.CONDITION.emdesc_avoidance_debuff            },   // バッド無効
        { CONDITION.BONUS_LUCK                  , LocaleDef.CONDITION.emdesc_bonus_luck                  },   // 強奪
        { CONDITION.BONUS_ATTR                  , LocaleDef.CONDITION.emdesc_bonus_attr                  },   // 強攻
        { CONDITION.BONUS_BURST                 , LocaleDef.CONDITION.emdesc_bonus_burst                 },   // 強解
        { CONDITION.UP_CRITICAL                 , LocaleDef.CONDITION.emdesc_up_critical                 },   // ガン積み
        { CONDITION.UP_GRANT_DEBUFF             , LocaleDef.CONDITION.emdesc_up_grant_debuff             },   // 挑撥
        { CONDITION.HEAL_HP_TURN                , LocaleDef.CONDITION.emdesc_heal_hp_turn                },   // 毎ターン回復
        { CONDITION.HEAL_HP_MOVE                , LocaleDef.CONDITION.emdesc_heal_hp_move                },   // 特定行動で回復
        { CONDITION.ENEMY_BURST                 , LocaleDef.CONDITION.emdesc_enemy_burst                 },   // ガン積みラス
        { CONDITION.DOWN_DAMAGE                 , LocaleDef.CONDITION.emdesc_down_damage                 },   // ダメージカット
        { CONDITION.TORCH                       , LocaleDef.CONDITION.emdesc_torch                       },   // 松明
        { CONDITION.RESCUE_REQUEST              , LocaleDef.CONDITION.emdesc_rescue_request              },   // 救援要請
        { CONDITION.SEAL_ATTR_FIRE              , LocaleDef.CONDITION.emdesc_seal_attr_fire              },   // 火属性封印
        { CONDITION.SEAL_ATTR_ICE               , LocaleDef.CONDITION.emdesc_seal_attr_ice               },   // 氷属性封印
        { CONDITION.SEAL_ATTR_THUNDER           , LocaleDef.CONDITION.emdesc_seal_attr_thunder           },   // 雷属性封印
        { CONDITION.SEAL_ATTR_EARTH             , LocaleDef.CONDITION.emdesc_seal_attr_earth             },   // 土属性封印
        { CONDITION.SEAL_ATTR_WIND              , LocaleDef.CONDITION.emdesc_seal_attr_wind              },   // 風属性封印
        { CONDITION.ATTR_NONE_COUNTER           , LocaleDef.CONDITION.emdesc_attr_none_counter           },   // 物理反撃
        { CONDITION.ATTR_FIRE_COUNTER           , LocaleDef.CONDITION.emdesc_attr_fire_counter           },   // 火炎反撃
        { CONDITION.ATTR_ICE_COUNTER            , LocaleDef.CONDITION.emdesc_attr_ice_counter            },   // 氷結反撃
        { CONDITION.ATTR_THUNDER_COUNTER        , LocaleDef.CONDITION.emdesc_attr_thunder_counter        },   // 衝撃反撃
        { CONDITION.ATTR_EARTH_COUNTER          , LocaleDef.CONDITION.emdesc_attr_earth_counter          },   // 激震反撃
        { CONDITION.ATTR_WIND_COUNTER           , LocaleDef.CONDITION.emdesc_attr_wind_counter           },   // 紅蓮反撃
        { CONDITION.CONVERT_DAMAGE_TO_MONEY     , LocaleDef.CONDITION.emdesc_convert_damage_to_money     },   // ダメージ金運変換
        { CONDITION.CONVERT_DAMAGE_TO_LUCK      , LocaleDef.CONDITION.emdesc_convert_damage_to_luck      },   // ダメージ運気変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, LocaleDef.CONDITION.emdesc_convert_down_damage_to_money},   // ダウン金運変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , LocaleDef.CONDITION.emdesc_convert_down_damage_to_luck },   // ダウン運気変換
        { CONDITION.FEAR                        , LocaleDef.CONDITION.emdesc_fear                        },   // 恐怖
    };

    /// <summary>
    /// Condition-to-key table for the in-battle description read by getConditionBattleDesc. It has
    /// the same keying and the same rule for missing rows as the name table.
    /// </summary>
    private static readonly Hashtable CONDITION_BATTLE_DESC_LOCALE_TABLE = new Hashtable()
    {
        { CONDITION.NONE                        , LocaleDef.CONDITION.emdesc_battle_none                        },   // 定義なし
        { CONDITION.POISON                      , LocaleDef.CONDITION.emdesc_battle_poison                      },   // 毒
        { CONDITION.DISEASE                     , LocaleDef.CONDITION.emdesc_battle_disease                     },   // 回復無効
        { CONDITION.WEAK                        , LocaleDef.CONDITION.emdesc_battle_weak                        },   // 衰弱
        { CONDITION.FRACTURE                    , LocaleDef.CONDITION.emdesc_battle_fracture                    },   // 骨折
        { CONDITION.JAM                         , LocaleDef.CONDITION.emdesc_battle_jam                         },   // 鈍足
        { CONDITION.LESSER_GOOD_LUCK            , LocaleDef.CONDITION.emdesc_battle_lesser_good_luck            },   // 大吉
        { CONDITION.BAD_LUCK                    , LocaleDef.CONDITION.emdesc_battle_bad_luck                    },   // 中吉または小吉
        { CONDITION.CALAMITY                    , LocaleDef.CONDITION.emdesc_battle_calamity                    },   // 凶
        { CONDITION.AROUND_HEAVEN               , LocaleDef.CONDITION.emdesc_battle_around_heaven               },   // 大凶
        { CONDITION.PARALYSIS                   , LocaleDef.CONDITION.emdesc_battle_paralysis                   },   // 麻痺
        { CONDITION.FAINT                       , LocaleDef.CONDITION.emdesc_battle_faint                       },   // 魅了
        { CONDITION.DARKNESS                    , LocaleDef.CONDITION.emdesc_battle_darkness                    },   // 暗闇
        { CONDITION.CONFUSION                   , LocaleDef.CONDITION.emdesc_battle_confusion                   },   // 混乱
        { CONDITION.CURSE                       , LocaleDef.CONDITION.emdesc_battle_curse                       },   // 呪い
        { CONDITION.CONSTRAINT                  , LocaleDef.CONDITION.emdesc_battle_constraint                  },   // 束縛
        { CONDITION.SEAL_ITEM                   , LocaleDef.CONDITION.emdesc_battle_seal_item                   },   // アイテム封印
        { CONDITION.SEAL_ASSIST                 , LocaleDef.CONDITION.emdesc_battle_seal_assist                 },   // アシスト封印
        { CONDITION.SEAL_RELOAD                 , LocaleDef.CONDITION.emdesc_battle_seal_reload                 },   // 追撃封印
        { CONDITION.SEAL_EXIT                   , LocaleDef.CONDITION.emdesc_battle_seal_exit                   },   // 撤退封印
        { CONDITION.AVOIDANCE_RELOAD            , LocaleDef.CONDITION.emdesc_battle_avoidance_reload            },   // 確定回避
        { CONDITION.AVOIDANCE_DEBUFF            , LocaleDef.CONDITION.emdesc_battle_avoidance_debuff            },   // バッド無効
        { CONDITION.BONUS_LUCK                  , LocaleDef.CONDITION.emdesc_battle_bonus_luck                  },   // 強奪
        { CONDITION.BONUS_ATTR                  , LocaleDef.CONDITION.emdesc_battle_bonus_attr                  },   // 強攻
        { CONDITION.BONUS_BURST                 , LocaleDef.CONDITION.emdesc_battle_bonus_burst                 },   // 強解
        { CONDITION.UP_CRITICAL                 , LocaleDef.CONDITION.emdesc_battle_up_critical                 },   // ガン積み
        { CONDITION.UP_GRANT_DEBUFF             , LocaleDef.CONDITION.emdesc_battle_up_grant_debuff             },   // 挑撥
        { CONDITION.HEAL_HP_TURN                , LocaleDef.CONDITION.emdesc_battle_heal_hp_turn                },   // 毎ターン回復
        { CONDITION.HEAL_HP_MOVE                , LocaleDef.CONDITION.emdesc_battle_heal_hp_move                },   // 特定行動で回復
        { CONDITION.ENEMY_BURST                 , LocaleDef.CONDITION.emdesc_battle_enemy_burst                 },   // ガン積みラス
        { CONDITION.DOWN_DAMAGE                 , LocaleDef.CONDITION.emdesc_battle_down_damage                 },   // ダメージカット
        { CONDITION.TORCH                       , LocaleDef.CONDITION.emdesc_battle_torch                       },   // 松明
        { CONDITION.RESCUE_REQUEST              , LocaleDef.CONDITION.emdesc_battle_rescue_request              },   // 救援要請
        { CONDITION.ATTR_NONE_COUNTER           , LocaleDef.CONDITION.emdesc_battle_attr_none_counter           },   // 物理反撃
        { CONDITION.ATTR_FIRE_COUNTER           , LocaleDef.CONDITION.emdesc_battle_attr_fire_counter           },   // 火炎反撃
        { CONDITION.ATTR_ICE_COUNTER            , LocaleDef.CONDITION.emdesc_battle_attr_ice_counter            },   // 氷結反撃
        { CONDITION.ATTR_THUNDER_COUNTER        , LocaleDef.CONDITION.emdesc_battle_attr_thunder_counter        },   // 衝撃反撃
        { CONDITION.ATTR_EARTH_COUNTER          , LocaleDef.CONDITION.emdesc_battle_attr_earth_counter          },   // 激震反撃
        { CONDITION.ATTR_WIND_COUNTER           , LocaleDef.CONDITION.emdesc_battle_attr_wind_counter           },   // 紅蓮反撃
        { CONDITION.SEAL_ATTR_FIRE              , LocaleDef.CONDITION.emdesc_battle_seal_attr_fire              },   // 火属性封印
        { CONDITION.SEAL_ATTR_ICE               , LocaleDef.CONDITION.emdesc_battle_seal_attr_ice               },   // 氷属性封印
        { CONDITION.SEAL_ATTR_THUNDER           , LocaleDef.CONDITION.emdesc_battle_seal_attr_thunder           },   // 雷属性封印
        { CONDITION.SEAL_ATTR_EARTH             , LocaleDef.CONDITION.emdesc_battle_seal_attr_earth             },   // 土属性封印
        { CONDITION.SEAL_ATTR_WIND              , LocaleDef.CONDITION.emdesc_battle_seal_attr_wind              },   // 風属性封印
        { CONDITION.CONVERT_DAMAGE_TO_MONEY     , LocaleDef.CONDITION.emdesc_battle_convert_damage_to_money     },   // ダメージ金運変換
        { CONDITION.CONVERT_DAMAGE_TO_LUCK      , LocaleDef.CONDITION.emdesc_battle_convert_damage_to_luck      },   // ダメージ運気変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, LocaleDef.CONDITION.emdesc_battle_convert_down_damage_to_money},   // ダウン金運変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , LocaleDef.CONDITION.emdesc_battle_convert_down_damage_to_luck },   // ダウン運気変換
        { CONDITION.FEAR                        , LocaleDef.CONDITION.emdesc_battle_fear                        },   // 恐怖
    };

    /// <summary>
    /// Condition-to-key table for the dungeon description read by getConditionDungeonDesc. It has
    /// the same keying and the same rule for missing rows as the name table.
    /// </summary>
    private static readonly Hashtable CONDITION_DUNGEON_DESC_LOCALE_TABLE = new Hashtable()
    {
        { CONDITION.NONE                        , LocaleDef.CONDITION.emdesc_dungeon_none                        },   // 定義なし
        { CONDITION.POISON                      , LocaleDef.CONDITION.emdesc_dungeon_poison                      },   // 毒
        { CONDITION.DISEASE                     , LocaleDef.CONDITION.emdesc_dungeon_disease                     },   // 回復無効
        { CONDITION.WEAK                        , LocaleDef.CONDITION.emdesc_dungeon_weak                        },   // 衰弱
        { CONDITION.FRACTURE                    , LocaleDef.CONDITION.emdesc_dungeon_fracture                    },   // 骨折
        { CONDITION.JAM                         , LocaleDef.CONDITION.emdesc_dungeon_jam                         },   // 鈍足
        { CONDITION.LESSER_GOOD_LUCK            , LocaleDef.CONDITION.emdesc_dungeon_lesser_good_luck            },   // 大吉
        { CONDITION.BAD_LUCK                    , LocaleDef.CONDITION.emdesc_dungeon_bad_luck                    },   // 中吉または小吉
        { CONDITION.CALAMITY                    , LocaleDef.CONDITION.emdesc_dungeon_calamity                    },   // 凶
        { CONDITION.AROUND_HEAVEN               , LocaleDef.CONDITION.emdesc_dungeon_around_heaven               },   // 大凶
        { CONDITION.PARALYSIS                   , LocaleDef.CONDITION.emdesc_dungeon_paralysis                   },   // 麻痺
        { CONDITION.FAINT                       , LocaleDef.CONDITION.emdesc_dungeon_faint                       },   // 魅了
        { CONDITION.DARKNESS                    , LocaleDef.CONDITION.emdesc_dungeon_darkness                    },   // 暗闇
        { CONDITION.CONFUSION                   , LocaleDef.CONDITION.emdesc_dungeon_confusion                   },   // 混乱
        { CONDITION.CURSE                       , LocaleDef.CONDITION.emdesc_dungeon_curse                       },   // 呪い
        { CONDITION.CONSTRAINT                  , LocaleDef.CONDITION.emdesc_dungeon_constraint                  },   // 束縛
        { CONDITION.SEAL_ITEM                   , LocaleDef.CONDITION.emdesc_dungeon_seal_item                   },   // アイテム封印
        { CONDITION.SEAL_ASSIST                 , LocaleDef.CONDITION.emdesc_dungeon_seal_assist                 },   // アシスト封印
        { CONDITION.SEAL_RELOAD                 , LocaleDef.CONDITION.emdesc_dungeon_seal_reload                 },   // 追撃封印
        { CONDITION.SEAL_EXIT                   , LocaleDef.CONDITION.emdesc_dungeon_seal_exit                   },   // 撤退封印
        { CONDITION.AVOIDANCE_RELOAD            , LocaleDef.CONDITION.emdesc_dungeon_avoidance_reload            },   // 確定回避
        { CONDITION.AVOIDANCE_DEBUFF            , LocaleDef.CONDITION.emdesc_dungeon_avoidance_debuff            },   // バッド無効
        { CONDITION.BONUS_LUCK                  , LocaleDef.CONDITION.emdesc_dungeon_bonus_luck                  },   // 強奪
        { CONDITION.BONUS_ATTR                  , LocaleDef.CONDITION.emdesc_dungeon_bonus_attr                  },   // 強攻
        { CONDITION.BONUS_BURST                 , LocaleDef.CONDITION.emdesc_dungeon_bonus_burst                 },   // 強解
        { CONDITION.UP_CRITICAL                 , LocaleDef.CONDITION.emdesc_dungeon_up_critical                 },   // ガン積み
        { CONDITION.UP_GRANT_DEBUFF             , LocaleDef.CONDITION.emdesc_dungeon_up_grant_debuff             },   // 挑撥
        { CONDITION.HEAL_HP_TURN                , LocaleDef.CONDITION.emdesc_dungeon_heal_hp_turn                },   // 毎ターン回復
        { CONDITION.HEAL_HP_MOVE                , LocaleDef.CONDITION.emdesc_dungeon_heal_hp_move                },   // 特定行動で回復
        { CONDITION.ENEMY_BURST                 , LocaleDef.CONDITION.emdesc_dungeon_enemy_burst                 },   // ガン積みラス
        { CONDITION.DOWN_DAMAGE                 , LocaleDef.CONDITION.emdesc_dungeon_down_damage                 },   // ダメージカット
        { CONDITION.TORCH                       , LocaleDef.CONDITION.emdesc_dungeon_torch                       },   // 松明
        { CONDITION.RESCUE_REQUEST              , LocaleDef.CONDITION.emdesc_dungeon_rescue_request              },   // 救援要請
        { CONDITION.SEAL_ATTR_FIRE              , LocaleDef.CONDITION.emdesc_dungeon_seal_attr_fire              },   // 火属性封印
        { CONDITION.SEAL_ATTR_ICE               , LocaleDef.CONDITION.emdesc_dungeon_seal_attr_ice               },   // 氷属性封印
        { CONDITION.SEAL_ATTR_THUNDER           , LocaleDef.CONDITION.emdesc_dungeon_seal_attr_thunder           },   // 雷属性封印
        { CONDITION.SEAL_ATTR_EARTH             , LocaleDef.CONDITION.emdesc_dungeon_seal_attr_earth             },   // 土属性封印
        { CONDITION.SEAL_ATTR_WIND              , LocaleDef.CONDITION.emdesc_dungeon_seal_attr_wind              },   // 風属性封印
        { CONDITION.ATTR_NONE_COUNTER           , LocaleDef.CONDITION.emdesc_dungeon_attr_none_counter           },   // 物理反撃
        { CONDITION.ATTR_FIRE_COUNTER           , LocaleDef.CONDITION.emdesc_dungeon_attr_fire_counter           },   // 火炎反撃
        { CONDITION.ATTR_ICE_COUNTER            , LocaleDef.CONDITION.emdesc_dungeon_attr_ice_counter            },   // 氷結反撃
        { CONDITION.ATTR_THUNDER_COUNTER        , LocaleDef.CONDITION.emdesc_dungeon_attr_thunder_counter        },   // 衝撃反撃
        { CONDITION.ATTR_EARTH_COUNTER          , LocaleDef.CONDITION.emdesc_dungeon_attr_earth_counter          },   // 激震反撃
        { CONDITION.ATTR_WIND_COUNTER           , LocaleDef.CONDITION.emdesc_dungeon_attr_wind_counter           },   // 紅蓮反撃
        { CONDITION.CONVERT_DAMAGE_TO_MONEY     , LocaleDef.CONDITION.emdesc_dungeon_convert_damage_to_money     },   // ダメージ金運変換
        { CONDITION.CONVERT_DAMAGE_TO_LUCK      , LocaleDef.CONDITION.emdesc_dungeon_convert_damage_to_luck      },   // ダメージ運気変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, LocaleDef.CONDITION.emdesc_dungeon_convert_down_damage_to_money},   // ダウン金運変換
        { CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , LocaleDef.CONDITION.emdesc_dungeon_convert_down_damage_to_luck },   // ダウン運気変換
        { CONDITION.FEAR                        , LocaleDef.CONDITION.emdesc_dungeon_fear                        },   // 恐怖
    };

    /// <summary>
    /// Two-level table from attribute to tolerance to locale key, read by getAttrToleranceName.
    /// TOLERANCE.NORMAL has no inner row, so asking for the name of a NORMAL tolerance trips the
    /// second assert in that method, and an AttrParam with NORMAL tolerance cannot produce a name.
    /// </summary>
    private static readonly Hashtable ATTR_TOLERANCE_LOCALE_TABLE = new Hashtable()
    {
        { BattleAttr.ATTR.NONE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emnone_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emnone_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emnone_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emnone_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emnone_absorption},
          }
        },
        { BattleAttr.ATTR.FIRE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emfire_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emfire_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emfire_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emfire_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emfire_absorption},
          }
        },
        { BattleAttr.ATTR.ICE    , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emice_weakness   },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emice_half       },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emice_invalid    },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emice_reflect    },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emice_absorption },
          }
        },
        { BattleAttr.ATTR.THUNDER, new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emthunder_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emthunder_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emthunder_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emthunder_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emthunder_absorption},
          }
        },
        { BattleAttr.ATTR.WIND   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emwind_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emwind_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emwind_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emwind_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emwind_absorption},
          }
        },
        { BattleAttr.ATTR.EARTH  , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emearth_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emearth_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emearth_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emearth_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emearth_absorption},
          }
        },
    };

    /// <summary>
    /// Description keys for attribute tolerances, with the same two-level layout and the same
    /// missing-NORMAL rule as ATTR_TOLERANCE_LOCALE_TABLE.
    /// </summary>
    private static readonly Hashtable ATTR_TOLERANCE_DESC_LOCALE_TABLE = new Hashtable()
    {
        { BattleAttr.ATTR.NONE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emnone_desc_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emnone_desc_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emnone_desc_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emnone_desc_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emnone_desc_absorption},
          }
        },
        { BattleAttr.ATTR.FIRE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emfire_desc_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emfire_desc_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emfire_desc_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emfire_desc_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emfire_desc_absorption},
          }
        },
        { BattleAttr.ATTR.ICE    , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emice_desc_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emice_desc_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emice_desc_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emice_desc_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emice_desc_absorption},
          }
        },
        { BattleAttr.ATTR.THUNDER, new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emthunder_desc_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emthunder_desc_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emthunder_desc_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emthunder_desc_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emthunder_desc_absorption},
          }
        },
        { BattleAttr.ATTR.WIND   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emwind_desc_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emwind_desc_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emwind_desc_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emwind_desc_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emwind_desc_absorption},
          }
        },
        { BattleAttr.ATTR.EARTH  , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emearth_desc_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emearth_desc_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emearth_desc_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emearth_desc_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emearth_desc_absorption},
          }
        },
    };

    /// <summary>
    /// In-battle description keys for attribute tolerances, read by getAttrToleranceBattleDesc,
    /// with the same two-level layout.
    /// </summary>
    private static readonly Hashtable ATTR_TOLERANCE_BATTLE_DESC_LOCALE_TABLE = new Hashtable()
    {
        { BattleAttr.ATTR.NONE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_battle_none_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_battle_none_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_battle_none_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_battle_none_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_battle_none_absorption},
          }
        },
        { BattleAttr.ATTR.FIRE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_battle_fire_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_battle_fire_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_battle_fire_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_battle_fire_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_battle_fire_absorption},
          }
        },
        { BattleAttr.ATTR.ICE    , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_battle_ice_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_battle_ice_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_battle_ice_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_battle_ice_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_battle_ice_absorption},
          }
        },
        { BattleAttr.ATTR.THUNDER, new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_battle_thunder_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_battle_thunder_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_battle_thunder_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_battle_thunder_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_battle_thunder_absorption},
          }
        },
        { BattleAttr.ATTR.WIND   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_battle_wind_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_battle_wind_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_battle_wind_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_battle_wind_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_battle_wind_absorption},
          }
        },
        { BattleAttr.ATTR.EARTH  , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_battle_earth_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_battle_earth_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_battle_earth_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_battle_earth_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_battle_earth_absorption},
          }
        },
    };

    /// <summary>
    /// Dungeon description keys for attribute tolerances, read by getAttrToleranceDungeonDesc, with
    /// the same two-level layout.
    /// </summary>
    private static readonly Hashtable ATTR_TOLERANCE_DUNGEON_DESC_LOCALE_TABLE = new Hashtable()
    {
        { BattleAttr.ATTR.NONE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_dungeon_none_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_dungeon_none_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_dungeon_none_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_dungeon_none_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_dungeon_none_absorption},
          }
        },
        { BattleAttr.ATTR.FIRE   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_dungeon_fire_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_dungeon_fire_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_dungeon_fire_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_dungeon_fire_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_dungeon_fire_absorption},
          }
        },
        { BattleAttr.ATTR.ICE    , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_dungeon_ice_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_dungeon_ice_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_dungeon_ice_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_dungeon_ice_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_dungeon_ice_absorption},
          }
        },
        { BattleAttr.ATTR.THUNDER, new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_dungeon_thunder_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_dungeon_thunder_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_dungeon_thunder_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_dungeon_thunder_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_dungeon_thunder_absorption},
          }
        },
        { BattleAttr.ATTR.WIND   , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_dungeon_wind_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_dungeon_wind_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_dungeon_wind_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_dungeon_wind_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_dungeon_wind_absorption},
          }
        },
        { BattleAttr.ATTR.EARTH  , new Hashtable()
          {
            { BattleAttr.TOLERANCE.WEAKNESS  , LocaleDef.CONDITION.emdesc_dungeon_earth_weakness  },
            { BattleAttr.TOLERANCE.HALF      , LocaleDef.CONDITION.emdesc_dungeon_earth_half      },
            { BattleAttr.TOLERANCE.INVALID   , LocaleDef.CONDITION.emdesc_dungeon_earth_invalid   },
            { BattleAttr.TOLERANCE.REFLECT   , LocaleDef.CONDITION.emdesc_dungeon_earth_reflect   },
            { BattleAttr.TOLERANCE.ABSORPTION, LocaleDef.CONDITION.emdesc_dungeon_earth_absorption},
          }
        },
    };

    //-----------------------------------------
    // 状態効果の重複時に強制上書きする状態
    //-----------------------------------------
    public static readonly List<CONDITION> FORCE_OVERWRITE_CONDITIONS = new List<CONDITION>()
    {
        CONDITION.FEAR,
    };
    //-----------------------------------------
    // 状態効果の重複時に取捨選択で上書きする状態
    //  ※特殊処理必要な状態（反撃確率など）が対象
    //-----------------------------------------
    public static readonly List<CONDITION> UNIQUE_OVERWRITE_RULE_CONDITIONS = new List<CONDITION>()
    {
        CONDITION.DOWN_DAMAGE,
        CONDITION.ATTR_EARTH_COUNTER,
        CONDITION.ATTR_FIRE_COUNTER,
        CONDITION.ATTR_ICE_COUNTER,
        CONDITION.ATTR_NONE_COUNTER,
        CONDITION.ATTR_THUNDER_COUNTER,
        CONDITION.ATTR_WIND_COUNTER,
    };
    //-----------------------------------------
    // ターンを経過しない状態
    //-----------------------------------------
    public static readonly List<CONDITION> NOT_PASSED_TURN_CONDITIONS = new List<CONDITION>()
    {
        CONDITION.FEAR,
    };
    //-----------------------------------------
    // 確定回避で回避できない技のカードID
    //-----------------------------------------
    public static readonly List<uint> NOT_AVOIDANCE_RELOAD_CARD_IDS = new List<uint>()
    {
        300142,300143,300144,300145,
        399041,399042,399043,399044,399045,399046,399047,
        100071,100072,100073,100074,100075,
    };

    //-----------------------------------------
    // 救援要請アイコン非表示状態定義
    //-----------------------------------------
    private static readonly EnumBit64<CONDITION> HIDE_REQUEST_CONDITIONS = new EnumBit64<CONDITION>(new CONDITION[]
    {
        CONDITION.FEAR,
    });

//=============================================================
// 変数
//=============================================================

    protected uint _level = 1u;
    /// <summary>
    /// Current HP. setHp, addHp, subHp and fixHp keep it between 0 and hpMax, but
    /// deserializeServerSave and subclasses can write it directly, without that clamp.
    /// </summary>
    protected uint _hp = 100u;
    /// <summary>
    /// Base maximum HP before the WEAK reduction. The hpMax property derives the effective maximum
    /// from it, and initState restores HP to this value.
    /// </summary>
    protected uint _hpMax = 100u;
    /// <summary>
    /// Active conditions keyed by type, with at most one entry per type. Whether a key is present
    /// is the sole test isCondition uses, whatever the values in the entry.
    /// </summary>
    protected Conditions _conditions = new Conditions();
    protected System.Action<ConditionParam> _addConditionDelegate = null;
    /// <summary>
    /// Counter conditions whose probability roll succeeded in checkCounter. checkCounter appends
    /// without clearing, so clearCounterableCondition resets the list between rolls.
    /// </summary>
    protected List<CONDITION> _countableCondition = new List<CONDITION>();
    /// <summary>
    /// Holds the outcome of the latest hitCheck roll until it is overwritten by another roll or
    /// through the setter.
    /// </summary>
    protected bool _isHit;
    /// <summary>
    /// The condition recorded as having caused damage. updateConditionByMovePoint sets it to
    /// FRACTURE whenever fracture damage is applied, even when the unit survives.
    /// </summary>
    protected CONDITION _causeOfDeathCondition = CONDITION.NONE;
    /// <summary>
    /// Temporary tolerance per attribute, with one entry per attribute. An attribute with no entry
    /// reads as NORMAL through getAttrToleranceByAttr, which subclasses may override.
    /// </summary>
    protected Dictionary<BattleAttr.ATTR,AttrParam> _tmpAttrTolerance = new Dictionary<BattleAttr.ATTR,AttrParam>();
    protected EnumBit32<BattleAttr.ATTR> _damageAttr = new EnumBit32<BattleAttr.ATTR>();
    /// <summary>
    /// Bit set of every condition that appears in any buff category. The constructor builds it, and
    /// the removal, query and count methods read it.
    /// </summary>
    protected EnumBit64<CONDITION> _buffsMask = new EnumBit64<CONDITION>();
    /// <summary>
    /// Bit set of every condition that appears in any debuff category, built the same way as
    /// _buffsMask.
    /// </summary>
    protected EnumBit64<CONDITION> _debuffsMask = new EnumBit64<CONDITION>();

//=============================================================
// プロパティ
//=============================================================

    public abstract UNIT_TYPE unitType { get; }

    public abstract string unitId { get; }

    public uint level
    {
        get
        {
            return this._level;
        }
        set
        {
            this._level = value;
        }
    }

    /// <summary>
    /// Read-only view of HP. Changes go through setHp, addHp and subHp so that the clamp to hpMax
    /// is applied.
    /// </summary>
    public uint hp
    {
        get
        {
            return this._hp;
        }
    }

    /// <summary>
    /// Effective maximum HP. WEAK subtracts weakSubHpMaxVal from the base value but never lets it
    /// go below 1. For example, a base of 100 with WEAK 30 gives 70, while WEAK 100 or WEAK 120
    /// gives 1.
    /// </summary>
    public virtual uint hpMax
    {
        get
        {
            if (!this.isCondition(CONDITION.WEAK))
            {
                return this._hpMax;
            }
            else
            {
                uint hpMax = this._hpMax > _conditions[CONDITION.WEAK].weakSubHpMaxVal ? this._hpMax - _conditions[CONDITION.WEAK].weakSubHpMaxVal : 1;
                return hpMax;
            }
        }
    }
    /// <summary>
    /// Raw maximum that ignores WEAK. It is useful where the unreduced cap is needed, for example
    /// to display the WEAK reduction.
    /// </summary>
    public virtual uint hpMaxBase
    {
        get
        {
            return this._hpMax;
        }
    }

    /// <summary>
    /// Exposes the live dictionary, not a copy. Writing to it directly bypasses mergeCondition and
    /// the fixHp call that addCondition and removeCondition perform.
    /// </summary>
    public Conditions conditions
    {
        get
        {
            return this._conditions;
        }
    }

    /// <summary>
    /// Exposes the live tolerance dictionary. updateConditionByTurn enumerates it through this
    /// property.
    /// </summary>
    public Dictionary<BattleAttr.ATTR,AttrParam> tmpAttrTolerance
    {
        get
        {
            return this._tmpAttrTolerance;
        }
    }

    public EnumBit32<BattleAttr.ATTR> damageAttr
    {
        get
        {
            return this._damageAttr;
        }

        set
        {
            this._damageAttr = value;
        }
    }

    /// <summary>
    /// The hit flag from hitCheck. Other code can also set it directly.
    /// </summary>
    public bool isHit
    {
        get
        {
            return this._isHit;
        }

        set
        {
            this._isHit = value;
        }
    }

    /// <summary>
    /// Read-only. setCauseOfDeathCondition and removeCauseOfDeathCondition change it.
    /// </summary>
    public CONDITION causeOfDeathCondition
    {
        get
        {
            return this._causeOfDeathCondition;
        }
    }

//=============================================================
// メソッド
//=============================================================

    public abstract uint calcDefence();

    /// <summary>
    /// Builds the per-instance buff and debuff masks from the static category tables. Because they
    /// are instance fields, every unit recomputes the same bits. Calling clearConditions here only
    /// empties a dictionary that is still new.
    /// </summary>
    public AbstractUnit()
    {
        this.clearConditions();

        // 状態分類ビットセット作成
        foreach (CONDITION conditionBit in EnumExtension.Values<CONDITION>())
        {
            // バフ分類
            foreach(EnumBit64<CONDITION> conditions in BUFF_CONDITION.Values)
            {
                // Tests whether this condition falls inside the current category's bit set.
                // Categories that do not contain it are skipped.
                if (!conditions.isUp(conditionBit))
                {
                    continue;
                }

                // A condition needs its mask bit set only once, so the search through the
                // remaining categories stops at the first match.
                this._buffsMask.up(conditionBit);
                break;
            }
        }
        
        // Builds the debuff mask in the same way. A condition that is in neither family, such as
        // TORCH, ends up in neither mask.
        foreach (CONDITION conditionBit in EnumExtension.Values<CONDITION>())
        {
            // デバフ分類
            foreach (EnumBit64<CONDITION> conditions in DEBUFF_CONDITION.Values)
            {
                if (!conditions.isUp(conditionBit))
                {
                    continue;
                }

                this._debuffsMask.up(conditionBit);
                break;
            }
        }
    }

    /// <summary>
    /// Counts the members of the index enum registered for the condition, which is the size of its
    /// values array. For example, DARKNESS maps to DARKNESS_TRAP_PARAM_ID and gives 3, a counter
    /// maps to 4, and DISEASE gives 1. A condition with no row makes Enum.GetValues receive null
    /// and throw.
    /// </summary>
    public static int getConditionValuesLength(CONDITION condition)
    {
        return Enum.GetValues((Type)ConditionParam.VALUES_INDEX_TYPE_TABLE[condition]).Length;
    }

    /// <summary>
    /// Resolves the display name through the master locale data. The condition's row in
    /// CONDITION_LOCALE_TABLE supplies the key, and msg of the returned entry is the text.
    /// </summary>
    public static string getConditionName(CONDITION condition)
    {
        var driver = DataManager.getInstance().masterLocale;
        return driver.get((LocaleDef.CONDITION)AbstractUnit.CONDITION_LOCALE_TABLE[condition]).msg;
    }

    /// <summary>
    /// Same lookup as getConditionName, but it uses the general description table.
    /// </summary>
    public static string getConditionDesc(CONDITION condition)
    {
        var driver = DataManager.getInstance().masterLocale;
        return driver.get((LocaleDef.CONDITION)AbstractUnit.CONDITION_DESC_LOCALE_TABLE[condition]).msg;
    }

    /// <summary>
    /// Same lookup, but it uses the in-battle description table.
    /// </summary>
    public static string getConditionBattleDesc(CONDITION condition)
    {
        var driver = DataManager.getInstance().masterLocale;
        return driver.get((LocaleDef.CONDITION)AbstractUnit.CONDITION_BATTLE_DESC_LOCALE_TABLE[condition]).msg;
    }

    /// <summary>
    /// Same lookup, but it uses the dungeon description table.
    /// </summary>
    public static string getConditionDungeonDesc(CONDITION condition)
    {
        var driver = DataManager.getInstance().masterLocale;
        return driver.get((LocaleDef.CONDITION)AbstractUnit.CONDITION_DUNGEON_DESC_LOCALE_TABLE[condition]).msg;
    }

    /// <summary>
    /// Two-step lookup: the attribute row first, then the tolerance inside it. Each step is
    /// asserted, so a NORMAL tolerance or an unlisted attribute fails at the assert rather than at
    /// the cast.
    /// </summary>
    public static string getAttrToleranceName(BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance)
    {
        var driver = DataManager.getInstance().masterLocale;
        Sys.assert(ATTR_TOLERANCE_LOCALE_TABLE.ContainsKey(attr), $"{attr} is not contain ATTR_TOLERANCE_LOCALE_TABLE.");
        var table = (Hashtable)ATTR_TOLERANCE_LOCALE_TABLE[attr];
        Sys.assert(table.ContainsKey(tolerance), $"{tolerance} is not contain ATTR_TOLERANCE_LOCALE_TABLE[{attr}].");
        return driver.get((LocaleDef.CONDITION)table[tolerance]).msg;
    }

    /// <summary>
    /// Description variant of getAttrToleranceName, with the same two asserted steps.
    /// </summary>
    public static string getAttrToleranceDesc(BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance)
    {
        var driver = DataManager.getInstance().masterLocale;
        Sys.assert(ATTR_TOLERANCE_DESC_LOCALE_TABLE.ContainsKey(attr), $"{attr} is not contain ATTR_TOLERANCE_DESC_LOCALE_TABLE.");
        var table = (Hashtable)ATTR_TOLERANCE_DESC_LOCALE_TABLE[attr];
        Sys.assert(table.ContainsKey(tolerance), $"{tolerance} is not contain ATTR_TOLERANCE_DESC_LOCALE_TABLE[{attr}].");
        return driver.get((LocaleDef.CONDITION)table[tolerance]).msg;
    }

    /// <summary>
    /// In-battle variant, with the same two asserted steps.
    /// </summary>
    public static string getAttrToleranceBattleDesc(BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance)
    {
        var driver = DataManager.getInstance().masterLocale;
        Sys.assert(ATTR_TOLERANCE_BATTLE_DESC_LOCALE_TABLE.ContainsKey(attr), $"{attr} is not contain ATTR_TOLERANCE_BATTLE_DESC_LOCALE_TABLE.");
        var table = (Hashtable)ATTR_TOLERANCE_BATTLE_DESC_LOCALE_TABLE[attr];
        Sys.assert(table.ContainsKey(tolerance), $"{tolerance} is not contain ATTR_TOLERANCE_BATTLE_DESC_LOCALE_TABLE[{attr}].");
        return driver.get((LocaleDef.CONDITION)table[tolerance]).msg;
    }

    /// <summary>
    /// Dungeon variant, with the same two asserted steps.
    /// </summary>
    public static string getAttrToleranceDungeonDesc(BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance)
    {
        var driver = DataManager.getInstance().masterLocale;
        Sys.assert(ATTR_TOLERANCE_DUNGEON_DESC_LOCALE_TABLE.ContainsKey(attr), $"{attr} is not contain ATTR_TOLERANCE_DUNGEON_DESC_LOCALE_TABLE.");
        var table = (Hashtable)ATTR_TOLERANCE_DUNGEON_DESC_LOCALE_TABLE[attr];
        Sys.assert(table.ContainsKey(tolerance), $"{tolerance} is not contain ATTR_TOLERANCE_DUNGEON_DESC_LOCALE_TABLE[{attr}].");
        return driver.get((LocaleDef.CONDITION)table[tolerance]).msg;
    }

    /// <summary>
    /// Scans the buff categories and returns the first one whose bit set contains the condition, or
    /// NONE if no category does. For example, TORCH and POISON both give NONE. Each condition
    /// belongs to at most one buff category, so the unspecified Hashtable order does not change the
    /// result.
    /// </summary>
    public static BUFF getBuffCategory(CONDITION condition)
    {
        foreach(DictionaryEntry tempCondition in BUFF_CONDITION)
        {
            if (!((EnumBit64<CONDITION>)tempCondition.Value).isUp(condition))
            {
                continue;
            }
            return (BUFF)tempCondition.Key;
        }
        return BUFF.NONE;
    }

    /// <summary>
    /// Debuff counterpart of getBuffCategory. For example, FEAR gives DEBUFF.HP and BONUS_LUCK
    /// gives NONE.
    /// </summary>
    public static DEBUFF getDebuffCategory(CONDITION condition)
    {
        foreach (DictionaryEntry tempCondition in DEBUFF_CONDITION)
        {
            if (!((EnumBit64<CONDITION>)tempCondition.Value).isUp(condition))
            {
                continue;
            }
            return (DEBUFF)tempCondition.Key;
        }
        return DEBUFF.NONE;
    }

    /// <summary>
    /// Starts from every DEBUFF value and drops the categories excluded for the unit type. For
    /// example, a character gets HP, LUCK, ACT and SEAL, and an enemy gets HP and ACT.
    /// </summary>
    public static EnumBit64<DEBUFF> getDebuffCategoryBits(UNIT_TYPE unitType)
    {
        var bits = new EnumBit64<DEBUFF>();
        var excluded = (EnumBit64<DEBUFF>)EXCLUDED_DEBUFF_CATEGORY[unitType];
        foreach (DEBUFF key in EnumExtension.Values<DEBUFF>())
        {
            if (excluded.isUp(key))
            {
                continue;
            }
            bits.up(key);
        }
        return bits;
    }
    /// <summary>
    /// Buff counterpart of getDebuffCategoryBits. Both unit types get HEAL, BONUS, RATE and
    /// AVOIDANCE.
    /// </summary>
    public static EnumBit64<BUFF> getBuffCategoryBits(UNIT_TYPE unitType)
    {
        var bits = new EnumBit64<BUFF>();
        var excluded = (EnumBit64<BUFF>)EXCLUDED_BUFF_CATEGORY[unitType];
        foreach (BUFF key in EnumExtension.Values<BUFF>())
        {
            if (excluded.isUp(key))
            {
                continue;
            }
            bits.up(key);
        }
        return bits;
    }

    /// <summary>
    /// Lists the conditions of one debuff category that the unit type can receive. It walks the
    /// CONDITION enum, so the result follows declaration order, not the order in
    /// DEBUFF_CONDITION_LIST. For example, HP gives POISON, DISEASE and WEAK for an enemy, and
    /// POISON, DISEASE, WEAK, FRACTURE and FEAR for a character. The debuff must be a key of
    /// DEBUFF_CONDITION, which DEBUFF.NONE is not.
    /// </summary>
    public static List<CONDITION> getDebuffWithCategory(DEBUFF debuff, UNIT_TYPE unitType)
    {
        var result = new List<CONDITION>();

        // Inner exclusion table for the unit type. It may lack the category, in which case
        // excludedConditions stays null.
        var tableUnogetter = (Hashtable)AbstractUnit.EXCLUDED_DEBUFF[unitType];
        var excludedConditions = (CONDITION[])tableUnogetter[debuff];

        foreach (CONDITION tempCondition in EnumExtension.Values<CONDITION>())
        {
            if (!((EnumBit64<CONDITION>)DEBUFF_CONDITION[debuff]).isUp(tempCondition))
            {
                continue;
            }

            // A null exclusion array means no condition in this category is excluded for this unit
            // type.
            if (excludedConditions != null && Array.IndexOf(excludedConditions, tempCondition) >= 0)
            {
                continue;
            }

            result.Add(tempCondition);
        }

        return result;
    }

    /// <summary>
    /// Buff counterpart of getDebuffWithCategory. For example, an enemy asking for AVOIDANCE gets
    /// AVOIDANCE_DEBUFF only, and a character asking for REQUEST gets an empty list.
    /// </summary>
    public static List<CONDITION> getBuffWithCategory(BUFF buff, UNIT_TYPE unitType)
    {
        var result = new List<CONDITION>();

        var tableUnogetter = (Hashtable)AbstractUnit.EXCLUDED_BUFF[unitType];
        var excludedConditions = (CONDITION[])tableUnogetter[buff];

        foreach (CONDITION tempCondition in EnumExtension.Values<CONDITION>())
        {
            if (!((EnumBit64<CONDITION>)BUFF_CONDITION[buff]).isUp(tempCondition))
            {
                continue;
            }

            if (excludedConditions != null && Array.IndexOf(excludedConditions, tempCondition) >= 0)
            {
                continue;
            }

            result.Add(tempCondition);
        }

        return result;
    }


    /// <summary>
    /// Decides which of the held condition (to) and the incoming one (from) survives, and returns a
    /// fresh copy of the winner. The copy constructor keeps the turn counter but not the elapsed
    /// flag, so a merged condition starts with that flag down until tryUpConditionElapsedTurnFlg
    /// raises it again. Both parameters are expected to have the same type.
    /// </summary>
    public static ConditionParam mergeCondition(ConditionParam to, ConditionParam from)
    {
        // For the two direct damage-conversion conditions, the higher damageConvertRatio wins
        // regardless of duration, and a tie goes to the incoming condition. The down-damage
        // conversion variants fall through to the general rules.
        if (from.type == AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_MONEY || from.type == AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_LUCK)
        {
            if (from.damageConvertRatio < to.damageConvertRatio)
            {
                return new ConditionParam(to);
            }
            return new ConditionParam(from);
        }
        else if (FORCE_OVERWRITE_CONDITIONS.Contains(from.type))
        {
            // FEAR always replaces what is held, whatever the turns or values.
            return new ConditionParam(from);
        }
        else
        {
            // For DOWN_DAMAGE and the counter conditions, the stronger value decides only when
            // both durations are equal. Otherwise the duration rule below applies.
            if (from.turnMax == to.turnMax && AbstractUnit.UNIQUE_OVERWRITE_RULE_CONDITIONS.Contains(from.type))
            {
                // With equal turnMax, the higher cut value wins, and a tie keeps the incoming
                // condition.
                if (from.type == AbstractUnit.CONDITION.DOWN_DAMAGE)
                {
                    if (from.downDamageValue < to.downDamageValue)
                    {
                        return new ConditionParam(to);
                    }
                    return new ConditionParam(from);
                }
                else if (COUNTER_CONDITION.ContainsKey(from.type))
                {
                    if (from.counterAtk < to.counterAtk)
                    {
                        return new ConditionParam(to);
                    }
                    return new ConditionParam(from);
                }
            }

            // General rule: the longer turnMax wins, and a tie favours the incoming condition. For
            // example, a held POISON with turnMax 3 and value 10 beats an incoming one with
            // turnMax 2 and value 50, and the held one keeps its elapsed turns.
            if (from.turnMax < to.turnMax)
            {
                return new ConditionParam(to);
            }
            return new ConditionParam(from);
        }
    }

    // デバフ状態判定
    public static bool isDebuff(CONDITION param)
    {
        // Linear scan over the list table instead of a mask, so it works without an instance. FEAR
        // counts as a debuff here, while TORCH and NONE do not.
        foreach (DictionaryEntry debuffConditionListEntry in DEBUFF_CONDITION_LIST)
        {
            CONDITION[] debuffConditionList = (CONDITION[])debuffConditionListEntry.Value;

            foreach (CONDITION debuffCondition in debuffConditionList)
            {
                if (debuffCondition == param)
                {
                    return true;
                }
            }
        }

        return false;
    }


    // バフ状態判定
    public static bool isBuff(CONDITION param)
    {
        // Linear scan over the buff lists. It returns false for NONE, TORCH and every debuff.
        foreach (DictionaryEntry buffConditionListEntry in BUFF_CONDITION_LIST)
        {
            CONDITION[] buffConditionList = (CONDITION[])buffConditionListEntry.Value;

            foreach (CONDITION buffCondition in buffConditionList)
            {
                if (buffCondition == param)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // 救援要請アイコン表示可能判定
    public static bool isRequestEnabled(CONDITION condition)
    {
        // The rescue-request icon stays visible unless the condition is in
        // HIDE_REQUEST_CONDITIONS, which currently holds only FEAR.
        return !AbstractUnit.HIDE_REQUEST_CONDITIONS.isUp(condition);
    }

    // サーバーからデータを取得する
    public virtual void deserializeServerSave(Dictionary<string, object> data)
    {
        // Applies the server snapshot in this order: HP, enabled conditions, disabled conditions,
        // enabled tolerances, disabled tolerances. HP is assigned directly with no clamp to hpMax.
        DataParser.parse< uint>(data, "hp", (uint hp) =>
        {
            this._hp = hp;
        });

        DataParser.parse< List<object> >(data, "enabledConditions", (List<object> conditions) =>
        {
            // Each element is cast to a dictionary as the foreach runs, so an element of another
            // type throws InvalidCastException.
            foreach (Dictionary<string, object> conditionsEntry in conditions)
            {
                // The type arrives as an unsigned number and is cast through int to the enum, so
                // it must match the enum's positional values.
                AbstractUnit.CONDITION conditionType = (AbstractUnit.CONDITION)(int)DataParser.parse<uint>(conditionsEntry, "type");
                if (!this._conditions.ContainsKey(conditionType))
                {
                    // An unknown type gets a new default-sized param first. Either way, the
                    // entry's fields are then written into the param the unit already holds, so
                    // existing objects are updated in place.
                    var newCondition = new ConditionParam(conditionType);
                    this._conditions.Add(conditionType, newCondition);
                }
                this._conditions[conditionType].deserializeServerSave(conditionsEntry);
            }
        });

        DataParser.parse< List<object> >(data, "disabledConditions", (List<object> conditions) =>
        {
            // The loop variable is typed long, so each element must be boxed as long. A boxed int
            // would throw InvalidCastException on unboxing.
            foreach (long condition in conditions)
            {
                AbstractUnit.CONDITION conditionType = (AbstractUnit.CONDITION)(int)condition;
                if (!this._conditions.ContainsKey(conditionType))
                {
                    continue;
                }
                // Types listed as disabled are removed outright, and no fixHp runs afterwards.
                this._conditions.Remove(conditionType);
            }
        });

        DataParser.parse< List<object> >(data, "enabledAttrs", (List<object> attrs) =>
        {
            foreach (Dictionary<string, object> attrsEntry in attrs)
            {
                BattleAttr.ATTR attrType = (BattleAttr.ATTR)(int)DataParser.parse<uint>(attrsEntry, "attr");
                if (!this._tmpAttrTolerance.ContainsKey(attrType))
                {
                    // Placeholder with NORMAL tolerance and turnMax 0. The entry's deserialization
                    // then overwrites the tolerance and turnMax.
                    var newAttr = new AttrParam(attrType, BattleAttr.TOLERANCE.NORMAL, 0u);
                    this._tmpAttrTolerance.Add(attrType, newAttr);
                }
                this._tmpAttrTolerance[attrType].deserializeServerSave(attrsEntry);
            }
        });

        DataParser.parse< List<object> >(data, "disabledAttrs", (List<object> attrs) =>
        {
            // Same unboxing rule as for disabled conditions: elements must be boxed longs.
            foreach (long attr in attrs)
            {
                BattleAttr.ATTR attrType = (BattleAttr.ATTR)(int)attr;
                if (!this._tmpAttrTolerance.ContainsKey(attrType))
                {
                    continue;
                }
                this._tmpAttrTolerance.Remove(attrType);
            }
        });
    }


    // ローカルに保存してるデータにする
    public virtual void serializeLocalSave(Dictionary<string, object> dstData)
    {
    }

    /**
     * <summary>
     * ローカルからデータを取得する
     * 
     * バトル中にクエスト終了アイテムを使用した場合にシーケンスの切り替えポイントでパーティの状態を
     * ローカル保存データに戻す必要があるためパラメータをローカル保存データに戻す
     * </summary>
     */
    public virtual void deserializeLocalSave(Dictionary<string, object> srcData)
    {
    }

    /// <summary>
    /// Resets to full base HP and removes all conditions. Because WEAK is gone afterwards, _hpMax
    /// equals hpMax. Attribute tolerances and counter state are left untouched.
    /// </summary>
    public virtual void initState()
    {
        this._hp = this._hpMax;
        this.clearConditions();
    }

    /// <summary>
    /// Clamps to the WEAK-reduced maximum. For uint arguments, Mathf.Min resolves to its float
    /// overload, so the comparison happens in float before the cast back to uint.
    /// </summary>
    public virtual void setHp(uint value)
    {
        value = (uint)Mathf.Min(value, this.hpMax);
        this._hp = value;
    }

    /// <summary>
    /// DISEASE blocks healing unless ignoreCondition is true. The gain is capped at the room left
    /// below hpMax. For example, with hp 90, hpMax 100 and value 30, only 10 is added.
    /// </summary>
    public virtual void addHp(uint value, bool ignoreCondition = false)
    {
        if (!ignoreCondition && this.isCondition(CONDITION.DISEASE))
        {
            return;
        }

        value = (uint)Mathf.Min(value, this.hpMax - this.hp);
        this._hp += value;
    }

    /// <summary>
    /// Caps the loss at current HP so that the unsigned value cannot wrap. For example, hp 5 minus
    /// 20 leaves 0.
    /// </summary>
    public virtual void subHp(uint value)
    {
        value = (uint)Mathf.Min(value, this.hp);
        this._hp -= value;
    }


    // 毎ターンの効果を取得
    // 状態異常及び属性耐性の一覧を返す
    public List<AbstractTurnContinueEffectParam> getSortedBuffTurnContinueEffects()
    {
        // Builds the buff list for display: buff conditions sorted by enum value, then tolerances
        // sorted by attribute, skipping WEAKNESS. NORMAL tolerances therefore land in the buff
        // list.
        var tempResult = new List<AbstractTurnContinueEffectParam>();

        var condParams = this._conditions.ToValueList();
        condParams.Sort((left,right) =>
        {
            // Subtracting the enum values gives ascending order. The values are small, so the
            // subtraction cannot overflow.
            return (int)left.type - (int)right.type;
        });
        foreach (var condParam in condParams)
        {
            if (!isBuff(condParam.type))
            {
                continue;
            }

            tempResult.Add(condParam);
        }

        var attrParams = this._tmpAttrTolerance.ToValueList();
        attrParams.Sort((left, right) =>
        {
            return (int)left.attr - (int)right.attr;
        });
        foreach (var attr in attrParams)
        {
            // WEAKNESS is the one tolerance treated as a debuff, so it is the only one excluded
            // here.
            if (attr.tolerance == BattleAttr.TOLERANCE.WEAKNESS)
            {
                continue;
            }

            tempResult.Add(attr);
        }

        return tempResult;
    }

    /// <summary>
    /// Debuff counterpart of the sorted buff list: debuff conditions by enum value, then only
    /// WEAKNESS tolerances by attribute.
    /// </summary>
    public List<AbstractTurnContinueEffectParam> getSortedDebuffTurnContinueEffects()
    {
        var tempResult = new List<AbstractTurnContinueEffectParam>();

        var condParams = this._conditions.ToValueList();
        condParams.Sort((left, right) =>
        {
            return (int)left.type - (int)right.type;
        });
        foreach (var condParam in condParams)
        {
            if (!isDebuff(condParam.type))
            {
                continue;
            }

            tempResult.Add(condParam);
        }

        var attrParams = this._tmpAttrTolerance.ToValueList();
        attrParams.Sort((left, right) =>
        {
            return (int)left.attr - (int)right.attr;
        });
        foreach (var attr in attrParams)
        {
            if (attr.tolerance != BattleAttr.TOLERANCE.WEAKNESS)
            {
                continue;
            }

            tempResult.Add(attr);
        }

        return tempResult;
    }

    /// <summary>
    /// Unsorted variant that excludes debuffs instead of selecting buffs. As a result, conditions
    /// in neither family, such as TORCH, are included here but not in the sorted buff list.
    /// </summary>
    public List<AbstractTurnContinueEffectParam> getBuffTurnContinueEffects()
    {
        var tempResult = new List<AbstractTurnContinueEffectParam>();

        foreach (KeyValuePair<CONDITION,ConditionParam> condParam in this._conditions)
        {
            if (isDebuff(condParam.Value.type))
            {
                continue;
            }

            tempResult.Add(condParam.Value);
        }

        foreach (KeyValuePair<BattleAttr.ATTR,AbstractUnit.AttrParam> attr in this._tmpAttrTolerance)
        {
            if (attr.Value.tolerance == BattleAttr.TOLERANCE.WEAKNESS)
            {
                continue;
            }

            tempResult.Add(attr.Value);
        }

        return tempResult;
    }

    /// <summary>
    /// Unsorted variant that excludes buffs, so TORCH and other conditions in neither family also
    /// appear here.
    /// </summary>
    public List<AbstractTurnContinueEffectParam> getDebuffTurnContinueEffects()
    {
        var tempResult = new List<AbstractTurnContinueEffectParam>();

        foreach (KeyValuePair<CONDITION, ConditionParam> condParam in this._conditions)
        {
            if (isBuff(condParam.Value.type))
            {
                continue;
            }

            tempResult.Add(condParam.Value);
        }

        foreach (KeyValuePair<BattleAttr.ATTR, AbstractUnit.AttrParam> attr in this._tmpAttrTolerance)
        {
            if (attr.Value.tolerance != BattleAttr.TOLERANCE.WEAKNESS)
            {
                continue;
            }

            tempResult.Add(attr.Value);
        }

        return tempResult;
    }

    /// <summary>
    /// All effects in one array, conditions first and then tolerances, each group in dictionary
    /// order. The array is sized exactly to both counts.
    /// </summary>
    public AbstractTurnContinueEffectParam[] getTurnContinueEffects()
    {
        var tempResult = new AbstractTurnContinueEffectParam[this._conditions.Count + this._tmpAttrTolerance.Count];

        int idx = 0;
        foreach ( KeyValuePair<CONDITION,ConditionParam> condParam in this._conditions )
        {
            tempResult[idx] = condParam.Value;
            idx++;
        }

        foreach (KeyValuePair<BattleAttr.ATTR,AttrParam> attr in this._tmpAttrTolerance)
        {
            tempResult[idx] = attr.Value;
            idx++;
        }

        return tempResult;
    }


    /// <summary>
    /// Routes by the declared paramType, with the as casts trusting that declaration. A param whose
    /// paramType does not match its class would arrive as null.
    /// </summary>
    public void addTurnContinueEffect(AbstractTurnContinueEffectParam param)
    {
        switch(param.paramType)
        {
            case AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION:
                this.addCondition(param as ConditionParam);
                break;

            case AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE:
                this.addAttrTolerance(param as AttrParam);
                break;

            default:
                Sys.assert(false, "add TurnContinueEffect paramType is invalid.");
                break;
        }
    }


    /// <summary>
    /// Tolerances are replaced outright with no merge, and the passed object is stored by
    /// reference.
    /// </summary>
    public void addAttrTolerance(AttrParam param)
    {
        if (this._tmpAttrTolerance.ContainsKey(param.attr))
        {
            this._tmpAttrTolerance[param.attr] = param;
        }
        else
        {
            this._tmpAttrTolerance.Add(param.attr, param);
        }
    }

    /// <summary>
    /// Merges when the type is already held. Otherwise it stores the caller's object itself, so
    /// later changes to that object show on the unit. The DOWN_DAMAGE hook and fixHp run in both
    /// cases.
    /// </summary>
    public void addCondition(ConditionParam param)
    {
        if (this.isCondition(param.type)) 
        {
            ConditionParam merge = AbstractUnit.mergeCondition(this.getConditionParam(param.type), param);
            // merge.type equals param.type, so this overwrites the held entry with the fresh
            // merged copy.
            this._conditions[merge.type] = merge;
        }
        else 
        {
            this._conditions.Add(param.type,param);
        }

        // Applying DOWN_DAMAGE converts the unit's current risk bet into a defence bet and then
        // clears it. The bet must be read before useRiskBet resets it. Both hooks do nothing in
        // this class.
        if (param.type == AbstractUnit.CONDITION.DOWN_DAMAGE)
        {
            this.addDefenceRiskBet(this.getRiskBet());
            this.useRiskBet();
        }

        // Needed after adding WEAK. For example, at 100/100 HP, WEAK 30 lowers hpMax to 70, and
        // this call cuts HP to 70.
        this.fixHp();
    }

    /// <summary>
    /// Only the type or attribute of param is used, as a key, so it need not be the instance the
    /// unit holds.
    /// </summary>
    public void addTurnContinueEffectTurn(AbstractTurnContinueEffectParam param, int turn)
    {
        switch(param.paramType)
        {
            case AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION:
            {
                var condParam = param as ConditionParam;
                this.addConditionTurn(condParam.type, turn);
                break;
            }

            case AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE:
            {
                var attrTolerance = param as AttrParam;
                this.addAttrToleranceTurn(attrTolerance.attr, turn);
                break;
            }

            default:
                Sys.assert(false, "add TurnContinueEffectTurn paramType is invalid.");
                break;
        }
    }

    /// <summary>
    /// A positive turn ages the tolerance and a negative one extends it, since addTurn clamps into
    /// the range 0 to turnMax. For example, with turnMax 3 and turn 1, adding 2 reaches 3, the
    /// remaining turns become 0, and the tolerance is removed. Adding -5 instead sets the turn to
    /// 0.
    /// </summary>
    public void addAttrToleranceTurn(BattleAttr.ATTR attr, int turn)
    {
        if (!this._tmpAttrTolerance.ContainsKey(attr))
        {
            return;
        }

        var targetAttr = this._tmpAttrTolerance[attr];
        targetAttr.addTurn(turn);
        if ( targetAttr.restTurn > 0u )
        {
            return;
        }

        this.removeAttrTolerance(attr);
    }

    /// <summary>
    /// Same ageing rule as addAttrToleranceTurn. Removal goes through removeCondition, so HP is
    /// refit when WEAK ends.
    /// </summary>
    public void addConditionTurn(CONDITION type, int turn)
    {
        if (!this._conditions.ContainsKey(type))
        {
            return;
        }

        var targetCondition = this._conditions[type];
        targetCondition.addTurn( turn );
        if ( targetCondition.restTurn > 0u )
        {
            return;
        }

        this.removeCondition(type);
    }

    // 特定の状態異常を解除
    public void removeCondition(params CONDITION[] conditions)
    {
        // Types that are not held are skipped. fixHp runs once after all removals. Removing WEAK
        // raises hpMax, but fixHp only lowers HP, so HP does not grow back.
        foreach(CONDITION condition in conditions)
        {
            if (!this.isCondition(condition))
            {
                continue;
            }

            this._conditions.Remove(condition);
        }

        this.fixHp();
    }

    // 補助効果を全て解除
    public void removeAllBuffs()
    {
        // Walks the enum and removes each condition in the buff mask. Each removeCondition call
        // does its own fixHp.
        foreach (CONDITION condition in EnumExtension.Values<CONDITION>())
        {
            if (!this._buffsMask.isUp(condition))
            {
                continue;
            }

            this.removeCondition(condition);
        }

        // getTmpBuffAttrTolerance returns a separate list, so removing entries from the dictionary
        // does not disturb the loop's enumeration.
        foreach (var targetAttr in this.getTmpBuffAttrTolerance())
        {
            this._tmpAttrTolerance.Remove(targetAttr.attr);
        }

        this.fixHp();
    }

    // 妨害効果を全て解除
    public void removeAllDebuffs()
    {
        // Debuff counterpart of removeAllBuffs. Conditions are chosen by the debuff mask and
        // tolerances by BattleAttr.DEBUFF_TOLERANCE.
        foreach (CONDITION condition in EnumExtension.Values<CONDITION>())
        {
            if (!this._debuffsMask.isUp(condition))
            {
                continue;
            }

            this.removeCondition(condition);
        }

        foreach(var targetAttr in this.getTmpDebuffAttrTolerance())
        {
            this._tmpAttrTolerance.Remove(targetAttr.attr);
        }

        this.fixHp();
    }

    // 状態を全て解除
    public void clearConditions()
    {
        // Empties the dictionary without calling fixHp, and leaves tolerances and the counter list
        // as they are.
        this._conditions.Clear();
    }


    // 移動ごとの状態を更新
    public void updateConditionByMovePoint()
    {
        // Healing is applied before fracture damage. For example, at 5 HP with a heal of 10 and
        // fracture damage of 12, the unit ends at 3 HP. Healing still respects DISEASE through
        // addHp.
        if (this.isCondition(CONDITION.HEAL_HP_MOVE))
        {
            // HP回復
            this.addHp(this.getConditionParam(CONDITION.HEAL_HP_MOVE).healHpMoveValue);
        }

        if (this.isCondition(CONDITION.FRACTURE))
        {
            // ダメージ
            this.subHp(this.getConditionParam(CONDITION.FRACTURE).fractureDamage);
            // Recorded every time fracture damage lands, whether or not HP reaches 0.
            this.setCauseOfDeathCondition(CONDITION.FRACTURE);
        }
    }


    // ターンごとの状態を更新
    public void updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER trigger )
    {
        // Master condition rows supply each condition's ageing trigger. Conditions that end are
        // collected first and removed after the loop, because removing them from the dictionary
        // while enumerating it would throw.
        var dataMng = DataManager.getInstance();
        var driverCondition = dataMng.masterCondition;
        var masters = driverCondition.getAll();

        // 寿命が尽きた状態一覧
        var deadConditionParams = new List<AbstractUnit.ConditionParam>();

        // ターン経過処理
        foreach (AbstractUnit.ConditionParam conditionParam in this.conditions.Values)
        {
            if (!this.isCondition(conditionParam.type))
            {
                continue;
            }
            // A condition does not age until tryUpConditionElapsedTurnFlg has raised its flag, so
            // a newly added condition survives its first triggers.
            if (!conditionParam.elapsedTurnFlg)
            {
                continue;
            }
            // FEAR never ages here. It ends only through removal, merge or a direct change to its
            // turn.
            if (AbstractUnit.NOT_PASSED_TURN_CONDITIONS.Contains(conditionParam.type) == true)
            {
                continue;
            }

            // Every flagged condition needs a master row keyed by its numeric type.
            Sys.assert(masters.ContainsKey((uint)conditionParam.type), "unknown condition type. " + conditionParam.type);
            var masterCondition = masters[(uint)conditionParam.type];
            // Only conditions whose master trigger matches this call age, so one call per trigger
            // kind ages each condition at most once.
            if (masterCondition.elapsedTurnTrigger != trigger)
            {
                continue;
            }

            // For example, with turnMax 2, the first matching call moves the turn to 1 and the
            // second moves it to 2. At that point isEndTurn is true and the condition is removed.
            conditionParam.addTurn(1);
            if (!conditionParam.isEndTurn)
            {
                continue;
            }

            deadConditionParams.Add(conditionParam);
        }

        // 寿命が尽きた状態を削除
        foreach( var deadCondition in deadConditionParams)
        {
            this.removeCondition(deadCondition.type);
        }

        // ターン終了時に状態が解除される属性耐性の寿命を減少
        if (trigger == MasterCondition.ELAPSED_TURN_TRIGGER.TURN_END)
        {
            // Tolerances ignore master data and age only on the TURN_END trigger, and only after
            // their own elapsed flag has been raised. A tolerance with turnMax 0 is removed on its
            // first such pass.
            var deadAttrTolerances = new List<AttrParam>();
            foreach(var attr in this.tmpAttrTolerance.Values)
            {
                if (!attr.elapsedTurnFlg)
                {
                    continue;
                }
                attr.addTurn(1);
                if (!attr.isEndTurn)
                {
                    continue;
                }

                deadAttrTolerances.Add(attr);
            }

            foreach(var deadAttr in deadAttrTolerances)
            {
                // Removed after the loop, for the same reason as the conditions.
                this.removeAttrTolerance(deadAttr.attr);
            }
        }
    }


    // 状態経過フラグの起動条件を満たしたら起動させる
    public void tryUpConditionElapsedTurnFlg(MasterCondition.ENABLE_TRIGGER trigger)
    {
        // Passes the trigger to every effect. Conditions check their master enableTriggers,
        // tolerances accept END_ACTION and HOSTILE_INTERFERENCE, and neither kind lowers the flag
        // here.
        foreach(ConditionParam condition in this._conditions.Values)
        {
            condition.tryUpElapsedTurnFlg(trigger);
        }

        foreach (AttrParam attr in this._tmpAttrTolerance.Values)
        {
            attr.tryUpElapsedTurnFlg(trigger);
        }
    }


    // 特定の状態効果の値を取り出す
    public ConditionParam getConditionParam(CONDITION type)
    {
        // Asserts that the condition is held. Callers in this class check isCondition first.
        Sys.assert(this._conditions.ContainsKey(type), "invalid type. " + type.ToString());
        return this._conditions[type];
    }


    // 状態効果値すべてを取り出す
    public List<ConditionParam> getConditionParams()
    {
        // All held condition params, with no filtering.
        return this._conditions.ToValueList();
    }
    // 効果のある状態を取り出す（フィルターあり）
    public List<ConditionParam> getDebuffConditionParams(EnumBit64<CONDITION> excludedBits = null)
    {
        // A null excludedBits stands for an empty set. Only conditions in the debuff mask that are
        // not excluded are returned.
        if (excludedBits == null)
        {
            excludedBits = new EnumBit64<CONDITION>();
        }
        var tempResult = new List<ConditionParam>();
        foreach (ConditionParam condition in this._conditions.Values)
        {
            if (!this._debuffsMask.isUp(condition.type))
            {
                continue;
            }
            if (excludedBits.isUp(condition.type))
            {
                continue;
            }
            if (!this.isCondition(condition.type))
            {
                continue;
            }
            tempResult.Add(condition);
        }
        return tempResult;
    }
    // 効果のある状態を取り出す（フィルターあり）
    public List<ConditionParam> getBuffConditionParams()
    {
        // Returns the held conditions that are in the buff mask. This method has no exclusion
        // argument.
        var tempResult = new List<ConditionParam>();
        foreach (ConditionParam condition in this._conditions.Values)
        {
            if (!this._buffsMask.isUp(condition.type))
            {
                continue;
            }
            if (!this.isCondition(condition.type))
            {
                continue;
            }
            tempResult.Add(condition);
        }
        return tempResult;
    }

    // 効果のある状態をフィルタリングした上で数える（デバフ）
    public int getDebuffConditionParamCount()
    {
        // Counts held debuffs while skipping those that EXCLUDED_DEBUFF lists for this unit's
        // type. For example, an enemy holding POISON, JAM and CURSE counts 1, because JAM and
        // CURSE are excluded for enemies.
        return this.getConditionParamCount<DEBUFF>(EXCLUDED_DEBUFF, getDebuffCategory, this._debuffsMask);
    }
  
    // 効果のある状態をフィルタリングした上で数える（バフ）
    public int getBuffConditionParamCount()
    {
        // Counts held buffs while skipping exclusions for this unit's type. For example, an enemy
        // holding HEAL_HP_TURN and HEAL_HP_MOVE counts 1.
        return this.getConditionParamCount<BUFF>(EXCLUDED_BUFF, getBuffCategory, this._buffsMask);
    }

    // 特定の状態異常かを調べる
    public bool isCondition(CONDITION type)
    {
        // Presence is the sole test. A held condition with zero values still counts.
        return this._conditions.ContainsKey(type);
    }

    // 属性封印状態か判定
    public bool isSealAttr(BattleAttr.ATTR attr)
    {
        // Attributes with no seal condition, such as NONE, are never sealed.
        if(!ATTR_SEAL_CONDITION.ContainsKey(attr))
        {
            return false;
        }

        CONDITION condition = (CONDITION)ATTR_SEAL_CONDITION[attr];
        return this.isCondition(condition);
    }

    // バフ状態か？
    public bool isBuff(BUFF type)
    {
        // DEBUFF-style precondition: BUFF.NONE has no list, so its null array would make the
        // foreach throw.
        CONDITION[] conditions = (CONDITION[])BUFF_CONDITION_LIST[type];

        foreach (var condition in conditions)
        {
            if (this._conditions.ContainsKey(condition))
            {
                return true;
            }
        }

        return false;
    }

    // デバフ状態か？
    public bool isDebuff(DEBUFF type)
    {
        // FEAR is skipped, so a unit holding only FEAR does not count as having an HP debuff here.
        // DEBUFF.NONE has no list and would throw.
        CONDITION[] conditions = (CONDITION[])DEBUFF_CONDITION_LIST[type];

        foreach (var condition in conditions)
        {
            if (condition == CONDITION.FEAR)
            {
                continue;
            }
            if (this._conditions.ContainsKey(condition))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Takes a snapshot of the held keys and tests them against the buff mask.
    /// </summary>
    public bool isBuff()
    {
        var keys = this._conditions.createKeys(); ;
        return isExistsBuff(keys);
    }
    //バフ含まれるか
    public bool isExistsBuff(CONDITION[] conditions)
    {
        // Works on any array of conditions, not only the ones this unit holds, and uses this
        // unit's buff mask.
        foreach (var condition in conditions)
        {
            if (this._buffsMask.isUp(condition))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tests the held keys against the debuff mask, skipping any in excludedBits.
    /// </summary>
    public bool isDebuff(EnumBit64<CONDITION> excludedBits = null)
    {
        var keys = this._conditions.createKeys(); ;
        return isExistsDebuff(keys, excludedBits);
    }
    //デバフ含まれるか
    public bool isExistsDebuff(CONDITION[] conditions, EnumBit64<CONDITION> excludedBits = null)
    {
        // The exclusion test runs before the mask test, so an excluded debuff never makes the
        // result true.
        foreach(var condition in conditions)
        {
            if (excludedBits != null && excludedBits.isUp(condition))
            {
                continue;
            }
            if (this._debuffsMask.isUp(condition))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when any temporary tolerance is something other than WEAKNESS, including NORMAL.
    /// </summary>
    public bool isBuffAttr()
    {
        foreach (KeyValuePair<BattleAttr.ATTR, AttrParam> attr in this._tmpAttrTolerance)
        {
            if (attr.Value.tolerance != BattleAttr.TOLERANCE.WEAKNESS)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when at least one temporary tolerance is WEAKNESS.
    /// </summary>
    public bool isDebuffAttr()
    {
        foreach (KeyValuePair<BattleAttr.ATTR, AttrParam> attr in this._tmpAttrTolerance)
        {
            if (attr.Value.tolerance == BattleAttr.TOLERANCE.WEAKNESS)
            {
                return true;
            }
        }

        return false;
    }

    // 属性耐性を外す
    public void removeAttrTolerance(params BattleAttr.ATTR[] attrs)
    {
        // Attributes that are not held are skipped. No fixHp is needed, because tolerances do not
        // affect HP.
        foreach( var attr in attrs)
        {
            if (!this._tmpAttrTolerance.ContainsKey(attr))
            {
                continue;
            }
            this._tmpAttrTolerance.Remove(attr);
        }
    }

    // 属性耐性をクリアする
    public void clearAttrTolerance()
    {
        // Drops every temporary tolerance at once. Conditions and HP are left as they are.
        this._tmpAttrTolerance.Clear();
    }

    // 属性耐性を取り出す
    public virtual BattleAttr.TOLERANCE getAttrToleranceByAttr(BattleAttr.ATTR attr)
    {
        // Falls back to NORMAL when no temporary tolerance is held. Subclasses can override this
        // to supply base tolerances.
        if (!this._tmpAttrTolerance.ContainsKey(attr))
        {
            return BattleAttr.TOLERANCE.NORMAL;
        }

        return this._tmpAttrTolerance[attr].tolerance;
    }


    // 属性情報を取り出す
    public AttrParam getAttrParam(BattleAttr.ATTR attr)
    {
        // Returns the held object when there is one, so callers share it. Otherwise it returns a
        // fresh param carrying the virtual tolerance lookup with turnMax 0. This is how a
        // subclass's base tolerance reaches calcDamage.
        var attrParam = this.getTmpAttrParam(attr);
        if (attrParam == null)
        {
            var tolerance = this.getAttrToleranceByAttr(attr);
            attrParam = new AttrParam(attr, tolerance, 0u);
        }
        return attrParam;
    }
    /// <summary>
    /// Returns null when no temporary tolerance is held for the attribute.
    /// </summary>
    public AttrParam getTmpAttrParam(BattleAttr.ATTR attr)
    {
        AttrParam attrParam = null;
        if (this._tmpAttrTolerance.ContainsKey(attr))
        {
            attrParam = this._tmpAttrTolerance[attr];
        }
        return attrParam;
    }

    // 特定の属性耐性を持つ属性検索()
    public virtual List<BattleAttr.ATTR> findAttrByTolerances(BattleAttr.TOLERANCE tolerance)
    {
        // Searches temporary tolerances only and returns attributes in dictionary order.
        // calcDamage uses it for all-weak attacks.
        var result = new List<BattleAttr.ATTR>();
        // 検索
        foreach (AttrParam attrParam in this._tmpAttrTolerance.Values)
        {
            if (attrParam.tolerance == tolerance)
            {
                result.Add(attrParam.attr);
            }   
        }
        return result;
    }

    // 属性耐性（変動分）を取り出す
    public List<AttrParam> getTmpAttrTolerances()
    {
        return this._tmpAttrTolerance.ToValueList();
    }
    /// <summary>
    /// Classification here comes from BattleAttr.DEBUFF_TOLERANCE, not from the WEAKNESS comparison
    /// that isDebuffAttr uses.
    /// </summary>
    public List<AttrParam> getTmpDebuffAttrTolerance()
    {
        var tempResult = new List<AttrParam>();
        foreach (AttrParam temp in this._tmpAttrTolerance.Values)
        {
            if (BattleAttr.DEBUFF_TOLERANCE.isUp(temp.tolerance))
            {
                tempResult.Add(temp);
            }
        }
        return tempResult;
    }
    /// <summary>
    /// Classification here comes from BattleAttr.BUFF_TOLERANCE. removeAllBuffs reads this list
    /// before deleting entries.
    /// </summary>
    public List<AttrParam> getTmpBuffAttrTolerance()
    {
        var tempResult = new List<AttrParam>();
        foreach (AttrParam temp in this._tmpAttrTolerance.Values)
        {
            if (BattleAttr.BUFF_TOLERANCE.isUp(temp.tolerance))
            {
                tempResult.Add(temp);
            }
        }
        return tempResult;
    }
    /// <summary>
    /// Counts matches against the same BattleAttr.DEBUFF_TOLERANCE set as
    /// getTmpDebuffAttrTolerance, without building a list.
    /// </summary>
    public int getTmpDebuffAttrToleranceCount()
    {
        var tempCount = 0;
        foreach (AttrParam temp in this._tmpAttrTolerance.Values)
        {
            if (BattleAttr.DEBUFF_TOLERANCE.isUp(temp.tolerance))
            {
                tempCount++;
            }
        }
        return tempCount;
    }
    /// <summary>
    /// Counts matches against the same BattleAttr.BUFF_TOLERANCE set as getTmpBuffAttrTolerance,
    /// without building a list.
    /// </summary>
    public int getTmpBuffAttrToleranceCount()
    {
        var tempCount = 0;
        foreach (AttrParam temp in this._tmpAttrTolerance.Values)
        {
            if (BattleAttr.BUFF_TOLERANCE.isUp(temp.tolerance))
            {
                tempCount++;
            }
        }
        return tempCount;
    }

    public bool isTmpDebuffAttrTolerance()
    {
        return (this.getTmpDebuffAttrToleranceCount() > 0);
    }
    public bool isTmpBuffAttrTolerance()
    {
        return (this.getTmpBuffAttrToleranceCount() > 0);
    }

    // バッド回避判定
    public bool checkRandomAvoidanceDebuff()
    {
        // Without AVOIDANCE_DEBUFF there is nothing to roll, so this returns false.
        if ( !this.isCondition(CONDITION.AVOIDANCE_DEBUFF) )
        {
            return false;
        }

        var param = this.getConditionParam(CONDITION.AVOIDANCE_DEBUFF);
        // Reads the first value slot, which for AVOIDANCE_DEBUFF's COMMON_VALUE_TURN layout is
        // VALUE.
        uint rate = param.values[0]; // 絶対回避
        return MathExtension.simulateProbability(rate);
    }

    // 危険状態であるかを判定
    public bool isDying()
    {
        // Compares in float against a quarter of the effective maximum. For example, with hpMax
        // 100, 25 HP counts as dying and 26 does not. Under WEAK with hpMax 70 the threshold is
        // 17.5, so 17 counts as dying and 18 does not.
        return (float)this.hp <= ((float)this.hpMax * DYING_RATIO);
    }

    // 生死判定
    public bool isDead()
    {
        // Only exactly 0 HP counts as dead, and subHp stops HP at 0.
        return this.hp == 0;
    }

    // 攻撃時のダメージを算出
    public virtual uint calcDamage(AbstractUnit target, int atk, BattleAttr.ATTR attr, bool isAllWeakAttrAttack = false, bool isHpRatioAttack = false, bool isExcludeDefence=false, bool isEnableAttackerBurst = true, bool isConsumptionAttackerBurst = true)
    {
        // Damage flows from atk through the attribute bonus, the target's tolerance, the burst and
        // the target's defence, with a floor of 0. For example, atk 100 with FIRE and BONUS_ATTR
        // 20 gives 120. If the tolerance leaves 120 and the risk bet is 50, the burst adds 60 for
        // 180, and a defence of 30 returns 150.
        int result = atk;
        
        // 属性強攻
        if (attr != BattleAttr.ATTR.NONE && this.isCondition(CONDITION.BONUS_ATTR))
        {
            // The bonus applies only to attributed attacks, never to NONE.
            int attrAtk = (int)this.getConditionParam(CONDITION.BONUS_ATTR).bonusAttrValue;
            result += attrAtk;
        }

        // 耐性の寄せ集めが有れば、そちらを優先（全弱点攻撃）
        List<BattleAttr.ATTR> weaknessAttrs = null;
        // If the target holds any temporary WEAKNESS, the weakness rate is applied directly, and
        // the per-attribute tolerance below, absorption included, is skipped.
        if (isAllWeakAttrAttack)
        {
            weaknessAttrs = target.findAttrByTolerances(BattleAttr.TOLERANCE.WEAKNESS);
            if (weaknessAttrs.Count > 0)
            {
                result = (int)(result * BattleAttr.TOLERANCE_EFFECT_RATE[(int)BattleAttr.TOLERANCE.WEAKNESS]);
            }
        }
        
        // Reached for a normal attack, or for an all-weak attack against a target without any
        // weakness.
        if (weaknessAttrs == null || weaknessAttrs.Count <= 0)
        {
            // Uses the target's held tolerance object, or a NORMAL-or-base fallback built by
            // getAttrParam.
            AttrParam tolerance = target.getAttrParam(attr);
            result = BattleAttr.calcEffectValue(result, tolerance);

            // 属性吸収
            if (tolerance.tolerance == BattleAttr.TOLERANCE.ABSORPTION)
            {
                // Under absorption, the attacker's own risk bet adds burst, and the attacker's bet is
                // then consumed, as the attacker's burst flags allow.
                int burst = isEnableAttackerBurst ? this.getBurstValue(result, null) : 0;

                // 攻撃側の死が確定
                if (isEnableAttackerBurst && isConsumptionAttackerBurst) this.useRiskBet();

                // The absorption path returns early, so it skips defence and the second burst
                // below.
                result = result + burst;
                // Returns the magnitude whatever sign the effect produced. The uint result carries
                // no sign, so only the target's tolerance shows that this damage is absorbed.
                result = Mathf.Abs(result);
                
                return (uint)result;
            }
        }

        // 攻撃側の解放1積み（相手の防御力や吸収の結果に関わらずに解)
        if (isEnableAttackerBurst)
        {
            // The burst is added before defence, so defence is subtracted from the boosted value.
            // The bet is then cleared when consumption is allowed.
            result = result + this.getBurstValue(result);
            if (isConsumptionAttackerBurst)
            {
                this.useRiskBet();
            }
        }

        // 防御計算
        if (!isExcludeDefence)
        {
            // Defence is the target's value from calcDefence, which is abstract here.
            result -= (int)target.calcDefence();
        }

        // A floor of 0 keeps the uint cast from wrapping when defence exceeds the damage.
        result = Mathf.Max(result, 0);
        
        return (uint)result;
    }
    /// <summary>
    /// Spending a bet means clearing it here. Subclasses can override either step.
    /// </summary>
    public virtual void useRiskBet()
    {
        this.clearRiskBet();
    }
    /// <summary>
    /// Does nothing in this class. Subclasses that hold a bet reset it.
    /// </summary>
    public virtual void clearRiskBet()
    {
    }
    /// <summary>
    /// Does nothing in this class. It is a hook for subclasses that track a risk bet.
    /// </summary>
    public virtual void addRiskBet(uint bet)
    {
    }
    /// <summary>
    /// Does nothing in this class. addCondition calls it when DOWN_DAMAGE is applied.
    /// </summary>
    public virtual void addDefenceRiskBet(uint bet)
    {
    }
    /// <summary>
    /// Burst is the bet taken as a percentage of baseValue, rounded up. For example, a bet of 30 on
    /// 55 gives 16.5, which becomes 17. A negative base rounds toward zero, so -16.5 becomes -16. A
    /// null function falls back to this unit's getRiskBet.
    /// </summary>
    public int getBurstValue(int baseValue, System.Func<uint> getRiskBetProc = null)
    {
        if (getRiskBetProc == null)
        {
            getRiskBetProc = this.getRiskBet;
        }
        return Mathf.CeilToInt(getRiskBetProc() * baseValue * 0.01f);
    }
    /// <summary>
    /// The base class holds no bet, so the burst is 0 unless a subclass overrides this.
    /// </summary>
    public virtual uint getRiskBet()
    {
        return 0u;
    }

    // 命中計算
    public void hitCheck()
    {
        // With no darkness the ratio is 100. DARKNESS replaces it with darknessHitRate rather than
        // scaling it.
        float ratio = 100f;

        // 暗闇補正計算
        if (this.isCondition(CONDITION.DARKNESS))
        {
            var param = this.getConditionParam(CONDITION.DARKNESS);
            ratio = param.darknessHitRate;
        }

        this._isHit = MathExtension.simulateProbability((uint)ratio);
    }

    // 急所判定
    public bool isCritical(uint criticalProbability)
    {
        // 運気補正計算
        if (this.isCondition(CONDITION.UP_CRITICAL))
        {
            // UP_CRITICAL adds its rate to the probability supplied by the caller.
            var param = this.getConditionParam(CONDITION.UP_CRITICAL);
            criticalProbability = criticalProbability + param.upCriticalRate;
        }

        return MathExtension.simulateProbability(criticalProbability);
    }

    // ダウン急所無効判定
    public bool isCriticalInvalidation()
    {
        // Only a unit with DOWN_DAMAGE can roll to cancel a critical, using that condition's
        // critical-invalidation value.
        if (!this.isCondition(CONDITION.DOWN_DAMAGE))
        {
            return false;
        }

        var param = this.getConditionParam(CONDITION.DOWN_DAMAGE);
        return MathExtension.simulateProbability(param.downDamageCriticalInvalidationValue);
    }

    // 反撃状態判定
    public void checkCounter()
    {
        // Each held counter condition is rolled independently, so more than one can succeed in a
        // single call.
        foreach (CONDITION counterType in COUNTER_CONDITION.Keys)
        {
            if (!this.isCondition(counterType))
            {
                continue;
            }

            var param = this.getConditionParam(counterType);
            bool isSucceed = MathExtension.simulateProbability(param.counterProbability);
            if (!isSucceed)
            {
                continue;
            }

            this._countableCondition.Add(counterType);
        }            
    }

    // 反撃可能条件が存在しない場合に取り除く
    public void checkRemoveOfCounterable()
    {
        // Two passes avoid changing the list while enumerating it. Each duplicate entry is listed
        // and removed separately.
        List<CONDITION> removeConditions = new List<CONDITION>();
        foreach (CONDITION counterable in this._countableCondition)
        {
            if (this.isCondition(counterable))
            {
                continue;
            }

            removeConditions.Add(counterable);
        }

        foreach (CONDITION removeCondition in removeConditions)
        {
            this._countableCondition.Remove(removeCondition);
        }
    }

    // 反撃可能かどうか
    public bool isCounterable()
    {
        // 魅了で反撃不能になる
        if (this.isCondition(CONDITION.FAINT))
        {
            // FAINT rules out countering regardless of any successful rolls.
            return false;
        }

        return (this._countableCondition.Count != 0);
    }

    // 反撃可能条件のセレクト
    public CONDITION selectCouterableCondition()
    {
        // Picks one successful counter condition through the Rand list extension. Call it only
        // after isCounterable returns true.
        return this._countableCondition.Rand();
    }

    // 反撃属性取得
    public BattleAttr.ATTR getCounterAttr(CONDITION condition)
    {
        // Asserts that the condition is a counter condition before reading its attribute.
        Sys.assert(COUNTER_CONDITION.ContainsKey(condition), condition.ToString() + " is not counter condition");
        return (BattleAttr.ATTR)COUNTER_CONDITION[condition];
    }

    // 反撃可能条件を削除
    public void clearCounterableCondition()
    {
        // Empties the list of successful counter rolls. checkCounter adds to it without clearing.
        this._countableCondition.Clear();
    }

    // 死亡状態異常を設定
    public void setCauseOfDeathCondition(CONDITION condition)
    {
        this._causeOfDeathCondition = condition;
    }
    
    // 死亡状態異常を解除
    public void removeCauseOfDeathCondition()
    {
        this._causeOfDeathCondition = AbstractUnit.CONDITION.NONE;
    }


    /**
     * <summary>
     * 状態効果値初期化.
     * </summary>
     */
    private void initConditionParam(CONDITION conditionBit)
    {
        // Zeroes the turn counter of a held condition. The indexer throws KeyNotFoundException if
        // the condition is not held.
        this._conditions[conditionBit].resetTurn();
    }


    /// <summary>
    /// Shared counter behind getBuffConditionParamCount and getDebuffConditionParamCount. The
    /// excluded table gives this unit type's per-category lists, getCategoryFunc maps each held
    /// condition to its category, and maskBit selects the family being counted.
    /// </summary>
    private int getConditionParamCount<T>(Hashtable excludedTable, System.Func<CONDITION, T> getCategoryFunc, EnumBit64<CONDITION> maskBit)
    {
        Hashtable categoryBitsHashtable = null;
        // A unit type without a row leaves the inner table null, and then nothing is excluded.
        if (excludedTable != null && excludedTable.ContainsKey(this.unitType))
        {
            categoryBitsHashtable = excludedTable[this.unitType] as Hashtable;
        }
        
        int count = 0;
        foreach (ConditionParam condition in this._conditions.Values)
        {
            // Conditions outside the family map to NONE, which has no inner row, so they reach the
            // mask test and are rejected there.
            if (categoryBitsHashtable != null && categoryBitsHashtable.ContainsKey(getCategoryFunc(condition.type)))
            {
                AbstractUnit.CONDITION[] categoryBits = categoryBitsHashtable[getCategoryFunc(condition.type)] as AbstractUnit.CONDITION[];
                if (categoryBits != null && Array.IndexOf(categoryBits, condition.type) >= 0)
                {
                    continue;
                }
            }
            if (!maskBit.isUp(condition.type))
            {
                continue;
            }
            if (!this.isCondition(condition.type))
            {
                continue;
            }
            ++count;
        }
        return count;
    }

    // HP調整
    protected virtual void fixHp()
    {
        // Only lowers HP to hpMax and never raises it.
        this._hp = this.hp > this.hpMax ? this.hpMax : this.hp;
    }



//=============================================================
// サブクラス
//=============================================================
    public class Conditions : Dictionary<CONDITION,ConditionParam>
    {
        /// <summary>
        /// Dictionary of the conditions a unit holds, keyed by condition type.
        /// </summary>
        public Conditions()
        {

        }

        /// <summary>
        /// Deep copy made through ConditionParam's copy constructor. That constructor does not
        /// carry the elapsed flag, so every copied condition starts with the flag down.
        /// </summary>
        public Conditions(Conditions c)
        {
            foreach( var value in c)
            {
                ConditionParam conditionParam = new ConditionParam(value.Value);
                this.Add(value.Key, conditionParam);
            }
        }

        /// <summary>
        /// Snapshot of the keys, so callers can keep the array while the dictionary changes.
        /// </summary>
        public CONDITION[] createKeys()
        {
            CONDITION[] keys = new CONDITION[this.Count];
            int count = 0;
            foreach(var pair in this)
            {
                keys[count] = pair.Key;
                count++;
            }

            return keys;
        }
    }

    /// <summary>
    /// Base for both effect kinds. _turn counts the turns elapsed, from 0 up to turnMax, and
    /// _elapsedTurnFlg decides whether updateConditionByTurn ages the effect.
    /// </summary>
    public abstract class AbstractTurnContinueEffectParam
    {
        protected bool _elapsedTurnFlg;
        protected int _turn;


        protected AbstractTurnContinueEffectParam()
        {

        }

        public bool elapsedTurnFlg
        {
            get
            {
                return this._elapsedTurnFlg;
            }
        }

        /// <summary>
        /// True until the effect has aged at all.
        /// </summary>
        public bool isFirstTurn
        {
            get
            {
                return this._turn == 0;
            }
        }

        /// <summary>
        /// Exact equality is enough because addTurn never lets _turn exceed turnMax.
        /// </summary>
        public bool isEndTurn
        {
            get
            {
                return this._turn == (int)this.turnMax;
            }
        }

        /// <summary>
        /// The unsigned subtraction relies on _turn staying at or below turnMax.
        /// </summary>
        public uint restTurn
        {
            get
            {
                return this.turnMax - (uint)this._turn;
            }
        }

        public string turnStr
        {
            get
            {
                return this._turn.ToString();
            }
        }

        /// <summary>
        /// Reads the elapsed flag and turn that both effect kinds share. The subclasses call this
        /// first.
        /// </summary>
        public virtual void deserializeServerSave(Dictionary<string, object> data)
        {
            DataParser.parse<bool>(data,"elapsedTurnFlg", (bool elapsedTurnFlg) =>
            {
                this._elapsedTurnFlg = elapsedTurnFlg;
            });
            DataParser.parse<int>(data,"turn", (int turn) =>
            {
                this._turn = turn;
            });
        }

        /// <summary>
        /// Clamps the turn into the range 0 to turnMax. For example, with turnMax 3 and turn 2,
        /// adding 5 gives 3 and adding -4 gives 0.
        /// </summary>
        public void addTurn(int add)
        {
            this._turn += add;
            if (this._turn < 0)
            {
                this._turn = 0;
            }
            else if (this._turn > this.turnMax)
            {
                this._turn = (int)this.turnMax;      
            }
        }

        /// <summary>
        /// Sets the turn counter back to 0 without touching turnMax or the elapsed flag.
        /// </summary>
        public void resetTurn()
        {
            this._turn = 0;
        }

        /// <summary>
        /// Identifies the concrete kind, so that addTurnContinueEffect and
        /// addTurnContinueEffectTurn can cast safely.
        /// </summary>
        public enum PARAM_TYPE
        {
            CONDITION = 0,
            ATTR_TOLERANCE,
            // Other names the callers use for the values above.
            STATUS = CONDITION,
        }


        /// <summary>
        /// For conditions, turnMax lives in a slot of the values array. For tolerances it is a
        /// separate field.
        /// </summary>
        public abstract uint turnMax { get; protected set; }
        public abstract Color categoryColor { get; }
        public abstract PARAM_TYPE paramType { get; }
        public abstract string name { get; }
        public abstract string desc { get; }
        public abstract string battleDesc { get; }
        public abstract string dungeonDesc { get; }
        public abstract bool isBuff { get; }
        public abstract bool isDebuff { get; }

        public abstract void tryUpElapsedTurnFlg(MasterCondition.ENABLE_TRIGGER trigger);
        public abstract AbstractTurnContinueEffectParam clone();
    }

    /// <summary>
    /// One held condition. The layout of its values array depends on the index enum registered for
    /// its type, and the named accessors read fixed slots of that array.
    /// </summary>
    public class ConditionParam : AbstractTurnContinueEffectParam
    {
        /// <summary>
        /// Single-slot layout that holds only the turn count.
        /// </summary>
        public enum COMMON_TURN_PARAM_ID
        {
            TURN = 0,
        }

        /// <summary>
        /// Two-slot layout with the effect value first and the turn count second.
        /// </summary>
        public enum COMMON_VALUE_TURN_PARAM_ID
        {
            VALUE = 0,
            TURN = 1,
        }

        /// <summary>
        /// Four-slot layout for counter conditions: attack value, turns, critical chance and
        /// counter chance.
        /// </summary>
        public enum COUNTER_VALUE_TURN_PARAM_ID
        {
            VALUE = 0,
            TURN = 1,
            CRITICAL_PROBABILITY = 2,
            COUNTER_PROBABILITY = 3,
        }

        /// <summary>
        /// Three-slot layout for DOWN_DAMAGE: cut value, turns and critical-invalidation chance.
        /// </summary>
        public enum DOWN_DAMAGE_VALUE_TURN_PARAM_ID
        {
            VALUE = 0,
            TURN = 1,
            CRITICAL_INVALIDATION_VALUE = 2,
        }

        /// <summary>
        /// FAINT stores its turn count first and its heal rate second.
        /// </summary>
        public enum FAINT_PARAM_ID
        {
            TURN = 0,
            HEAL_RATE = 1,
        }

        /// <summary>
        /// DARKNESS stores range, hit rate and turns, with the turn count last at slot 2.
        /// </summary>
        public enum DARKNESS_TRAP_PARAM_ID
        {
            RANGE = 0,
            HIT_RATE = 1,
            TURN = 2,
        }

        /// <summary>
        /// The slot that holds each condition's turn count. It must match the TURN member of that
        /// condition's index enum; for example, DARKNESS is 2 and POISON is 1.
        /// </summary>
        public static readonly Hashtable EFF_TURN_INDEX_TABLE = new Hashtable()
        {
            {CONDITION.NONE                        , 0},
            {CONDITION.POISON                      , 1},
            {CONDITION.DISEASE                     , 0},
            {CONDITION.WEAK                        , 1},
            {CONDITION.FRACTURE                    , 1},
            {CONDITION.JAM                         , 1},
            {CONDITION.LESSER_GOOD_LUCK            , 0},
            {CONDITION.BAD_LUCK                    , 0},
            {CONDITION.CALAMITY                    , 1},
            {CONDITION.AROUND_HEAVEN               , 1},
            {CONDITION.PARALYSIS                   , 0},
            {CONDITION.FAINT                       , 0},
            {CONDITION.DARKNESS                    , 2},
            {CONDITION.CONFUSION                   , 1},
            {CONDITION.CURSE                       , 0},
            {CONDITION.CONSTRAINT                  , 0},
            {CONDITION.SEAL_ITEM                   , 0},
            {CONDITION.SEAL_ASSIST                 , 0},
            {CONDITION.SEAL_RELOAD                 , 0},
            {CONDITION.SEAL_EXIT                   , 0},
            {CONDITION.AVOIDANCE_RELOAD            , 0},
            {CONDITION.AVOIDANCE_DEBUFF            , 1},
            {CONDITION.BONUS_LUCK                  , 1},
            {CONDITION.BONUS_ATTR                  , 1},
            {CONDITION.BONUS_BURST                 , 1},
            {CONDITION.UP_CRITICAL                 , 1},
            {CONDITION.UP_GRANT_DEBUFF             , 1},
            {CONDITION.HEAL_HP_TURN                , 1},
            {CONDITION.HEAL_HP_MOVE                , 1},
            {CONDITION.ENEMY_BURST                 , 1},
            {CONDITION.DOWN_DAMAGE                 , 1},
            {CONDITION.TORCH                       , 1},
            {CONDITION.RESCUE_REQUEST              , 0},
            {CONDITION.ATTR_NONE_COUNTER           , 1},
            {CONDITION.ATTR_FIRE_COUNTER           , 1},
            {CONDITION.ATTR_ICE_COUNTER            , 1},
            {CONDITION.ATTR_THUNDER_COUNTER        , 1},
            {CONDITION.ATTR_EARTH_COUNTER          , 1},
            {CONDITION.ATTR_WIND_COUNTER           , 1},
            {CONDITION.SEAL_ATTR_FIRE              , 0},
            {CONDITION.SEAL_ATTR_ICE               , 0},
            {CONDITION.SEAL_ATTR_THUNDER           , 0},
            {CONDITION.SEAL_ATTR_EARTH             , 0},
            {CONDITION.SEAL_ATTR_WIND              , 0},
            {CONDITION.CONVERT_DAMAGE_TO_MONEY     , 1},
            {CONDITION.CONVERT_DAMAGE_TO_LUCK      , 1},
            {CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, 1},
            {CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , 1},
            {CONDITION.FEAR                        , 1},
        };

        /// <summary>
        /// The slot that holds each condition's main value. DARKNESS uses 1, which is its hit-rate
        /// slot.
        /// </summary>
        public static readonly Hashtable EFF_VALUE_INDEX_TABLE = new Hashtable()
        {
            {CONDITION.NONE                        , 0},
            {CONDITION.POISON                      , 0},
            {CONDITION.DISEASE                     , 0},
            {CONDITION.WEAK                        , 0},
            {CONDITION.FRACTURE                    , 0},
            {CONDITION.JAM                         , 0},
            {CONDITION.LESSER_GOOD_LUCK            , 0},
            {CONDITION.BAD_LUCK                    , 0},
            {CONDITION.CALAMITY                    , 0},
            {CONDITION.AROUND_HEAVEN               , 0},
            {CONDITION.PARALYSIS                   , 0},
            {CONDITION.FAINT                       , 0},
            {CONDITION.DARKNESS                    , 1},
            {CONDITION.CONFUSION                   , 0},
            {CONDITION.CURSE                       , 0},
            {CONDITION.CONSTRAINT                  , 0},
            {CONDITION.SEAL_ITEM                   , 0},
            {CONDITION.SEAL_ASSIST                 , 0},
            {CONDITION.SEAL_RELOAD                 , 0},
            {CONDITION.SEAL_EXIT                   , 0},
            {CONDITION.AVOIDANCE_RELOAD            , 0},
            {CONDITION.AVOIDANCE_DEBUFF            , 0},
            {CONDITION.BONUS_LUCK                  , 0},
            {CONDITION.BONUS_ATTR                  , 0},
            {CONDITION.BONUS_BURST                 , 0},
            {CONDITION.UP_CRITICAL                 , 0},
            {CONDITION.UP_GRANT_DEBUFF             , 0},
            {CONDITION.HEAL_HP_TURN                , 0},
            {CONDITION.HEAL_HP_MOVE                , 0},
            {CONDITION.ENEMY_BURST                 , 0},
            {CONDITION.DOWN_DAMAGE                 , 0},
            {CONDITION.TORCH                       , 0},
            {CONDITION.RESCUE_REQUEST              , 0},
            {CONDITION.ATTR_NONE_COUNTER           , 0},
            {CONDITION.ATTR_FIRE_COUNTER           , 0},
            {CONDITION.ATTR_ICE_COUNTER            , 0},
            {CONDITION.ATTR_THUNDER_COUNTER        , 0},
            {CONDITION.ATTR_EARTH_COUNTER          , 0},
            {CONDITION.ATTR_WIND_COUNTER           , 0},
            {CONDITION.SEAL_ATTR_FIRE              , 0},
            {CONDITION.SEAL_ATTR_ICE               , 0},
            {CONDITION.SEAL_ATTR_THUNDER           , 0},
            {CONDITION.SEAL_ATTR_EARTH             , 0},
            {CONDITION.SEAL_ATTR_WIND              , 0},
            {CONDITION.CONVERT_DAMAGE_TO_MONEY     , 0},
            {CONDITION.CONVERT_DAMAGE_TO_LUCK      , 0},
            {CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, 0},
            {CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , 0},
            {CONDITION.FEAR                        , 0},
        };

        /// <summary>
        /// Registers each condition's index enum. Its member count sets the length of the values
        /// array.
        /// </summary>
        public static readonly Hashtable VALUES_INDEX_TYPE_TABLE = new Hashtable()
        {
            {CONDITION.NONE                        , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.POISON                      , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.DISEASE                     , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.WEAK                        , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.FRACTURE                    , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.JAM                         , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.LESSER_GOOD_LUCK            , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.BAD_LUCK                    , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.CALAMITY                    , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.AROUND_HEAVEN               , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.PARALYSIS                   , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.FAINT                       , typeof(FAINT_PARAM_ID)},
            {CONDITION.DARKNESS                    , typeof(DARKNESS_TRAP_PARAM_ID)},
            {CONDITION.CONFUSION                   , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.CURSE                       , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.CONSTRAINT                  , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_ITEM                   , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_ASSIST                 , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_RELOAD                 , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_EXIT                   , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.AVOIDANCE_RELOAD            , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.AVOIDANCE_DEBUFF            , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.BONUS_LUCK                  , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.BONUS_ATTR                  , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.BONUS_BURST                 , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.UP_CRITICAL                 , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.UP_GRANT_DEBUFF             , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.HEAL_HP_TURN                , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.HEAL_HP_MOVE                , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.ENEMY_BURST                 , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.DOWN_DAMAGE                 , typeof(DOWN_DAMAGE_VALUE_TURN_PARAM_ID)},
            {CONDITION.TORCH                       , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.RESCUE_REQUEST              , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.ATTR_NONE_COUNTER           , typeof(COUNTER_VALUE_TURN_PARAM_ID)},
            {CONDITION.ATTR_FIRE_COUNTER           , typeof(COUNTER_VALUE_TURN_PARAM_ID)},
            {CONDITION.ATTR_ICE_COUNTER            , typeof(COUNTER_VALUE_TURN_PARAM_ID)},
            {CONDITION.ATTR_THUNDER_COUNTER        , typeof(COUNTER_VALUE_TURN_PARAM_ID)},
            {CONDITION.ATTR_EARTH_COUNTER          , typeof(COUNTER_VALUE_TURN_PARAM_ID)},
            {CONDITION.ATTR_WIND_COUNTER           , typeof(COUNTER_VALUE_TURN_PARAM_ID)},
            {CONDITION.SEAL_ATTR_FIRE              , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_ATTR_ICE               , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_ATTR_THUNDER           , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_ATTR_EARTH             , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.SEAL_ATTR_WIND              , typeof(COMMON_TURN_PARAM_ID)},
            {CONDITION.CONVERT_DAMAGE_TO_MONEY     , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.CONVERT_DAMAGE_TO_LUCK      , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , typeof(COMMON_VALUE_TURN_PARAM_ID)},
            {CONDITION.FEAR                        , typeof(COMMON_VALUE_TURN_PARAM_ID)},

        };

        /// <summary>
        /// Display colour per condition. HP and luck debuffs and FEAR use red, act and seal debuffs
        /// use magenta, every buff uses the same RGB colour, and NONE uses white. A missing row
        /// makes the unboxing in categoryColor throw.
        /// </summary>
        public static readonly Hashtable CATEGORY_COLOR = new Hashtable()
        {
            { CONDITION.NONE                        , Color.white },
            { CONDITION.POISON                      , Color.red   },
            { CONDITION.DISEASE                     , Color.red   },
            { CONDITION.WEAK                        , Color.red   },
            { CONDITION.FRACTURE                    , Color.red   },
            { CONDITION.JAM                         , Color.red   },
            { CONDITION.LESSER_GOOD_LUCK            , Color.red   },
            { CONDITION.BAD_LUCK                    , Color.red   },
            { CONDITION.CALAMITY                    , Color.red   },
            { CONDITION.AROUND_HEAVEN               , Color.red   },
            { CONDITION.PARALYSIS                   , Color.magenta },
            { CONDITION.FAINT                       , Color.magenta },
            { CONDITION.DARKNESS                    , Color.magenta },
            { CONDITION.CONFUSION                   , Color.magenta },
            { CONDITION.CURSE                       , Color.magenta },
            { CONDITION.CONSTRAINT                  , Color.magenta },
            { CONDITION.SEAL_ITEM                   , Color.magenta },
            { CONDITION.SEAL_ASSIST                 , Color.magenta },
            { CONDITION.SEAL_RELOAD                 , Color.magenta },
            { CONDITION.SEAL_EXIT                   , Color.magenta },
            { CONDITION.AVOIDANCE_RELOAD            , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.AVOIDANCE_DEBUFF            , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.BONUS_LUCK                  , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.BONUS_ATTR                  , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.BONUS_BURST                 , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.UP_CRITICAL                 , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.UP_GRANT_DEBUFF             , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.HEAL_HP_TURN                , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.HEAL_HP_MOVE                , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.ENEMY_BURST                 , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.DOWN_DAMAGE                 , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.TORCH                       , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.RESCUE_REQUEST              , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.ATTR_NONE_COUNTER           , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.ATTR_FIRE_COUNTER           , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.ATTR_ICE_COUNTER            , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.ATTR_THUNDER_COUNTER        , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.ATTR_EARTH_COUNTER          , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.ATTR_WIND_COUNTER           , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.SEAL_ATTR_FIRE              , Color.magenta },
            { CONDITION.SEAL_ATTR_ICE               , Color.magenta },
            { CONDITION.SEAL_ATTR_THUNDER           , Color.magenta },
            { CONDITION.SEAL_ATTR_EARTH             , Color.magenta },
            { CONDITION.SEAL_ATTR_WIND              , Color.magenta },
            { CONDITION.CONVERT_DAMAGE_TO_MONEY     , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.CONVERT_DAMAGE_TO_LUCK      , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK , new Color(0.000f, 0.549f, 1.000f) },
            { CONDITION.FEAR                        , Color.red },

        };

        /// <summary>
        /// Used when the values array is empty, and in place of a zero turn count at construction.
        /// </summary>
        public const uint DEFAULT_TURN_NUM = 1u;

        private CONDITION _type;
        private uint[] _values;

        //=============================================================
        // プロパティ
        //=============================================================
        public override PARAM_TYPE paramType
        {
            get
            {
                return PARAM_TYPE.CONDITION;
            }
        }

        public CONDITION type
        {
            get
            {
                return this._type;
            }
        }

        public uint[] values
        {
            get
            {
                return this._values;
            }
        }

        /// <summary>
        /// An empty values array reports DEFAULT_TURN_NUM, and setting turnMax on an empty array
        /// does nothing.
        /// </summary>
        public override uint turnMax
        {
            get
            {
                if (this._values.Length <= 0)
                {
                    return DEFAULT_TURN_NUM;
                }
                return this._values[(int)EFF_TURN_INDEX_TABLE[this._type]];
            }

            protected set
            {
                if (this._values.Length <= 0)
                {
                    return;
                }
                this._values[(int)EFF_TURN_INDEX_TABLE[this._type]] = value;
            }
        }

        /// <summary>
        /// Looks up the colour registered for this condition's type in CATEGORY_COLOR.
        /// </summary>
        public override Color categoryColor
        {
            get
            {
                return (Color)CATEGORY_COLOR[this._type];
            }
        }

        /// <summary>
        /// Text properties defer to the static locale lookups by condition type.
        /// </summary>
        public override string name
        {
            get
            {
                return AbstractUnit.getConditionName(this._type);
            }
        }
        public override string desc
        {
            get
            {
                return AbstractUnit.getConditionDesc(this._type);
            }
        }
        public override string battleDesc
        {
            get
            {
                return AbstractUnit.getConditionBattleDesc(this._type);
            }
        }
        public override string dungeonDesc
        {
            get
            {
                return AbstractUnit.getConditionDungeonDesc(this._type);
            }
        }
        /// <summary>
        /// Uses the static list membership tests, so TORCH reports neither buff nor debuff.
        /// </summary>
        public override bool isBuff
        {
            get
            {
                return AbstractUnit.isBuff(this._type);
            }
        }
        public override bool isDebuff
        {
            get
            {
                return AbstractUnit.isDebuff(this._type);
            }
        }

        /// <summary>
        /// Many accessors read slot 0, and the property name only shows which condition it is meant
        /// for. Reading one on the wrong condition returns another meaning, and for single-slot
        /// types it returns the turn count.
        /// </summary>
        public uint poisonDamage
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }
        public uint weakSubHpMaxVal
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }
        public uint fractureDamage
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }
        public uint jamDamage
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }
        public uint calamitySubLuckVal
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }
        public uint aroundHeavenDamage
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        /// <summary>
        /// FAINT's heal rate lives in slot 1.
        /// </summary>
        public uint healFaintRate
        {
            get
            {
                return this._values[(int)FAINT_PARAM_ID.HEAL_RATE];
            }
        }

        /// <summary>
        /// DARKNESS's range lives in slot 0.
        /// </summary>
        public uint darknessRange
        {
            get
            {
                return this._values[(int)DARKNESS_TRAP_PARAM_ID.RANGE];
            }
        }

        /// <summary>
        /// Read by hitCheck as the replacement hit ratio.
        /// </summary>
        public uint darknessHitRate
        {
            get
            {
                return this._values[(int)DARKNESS_TRAP_PARAM_ID.HIT_RATE];
            }
        }

        public uint confusionDamage
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint bonusLuckValue
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint bonusAttrValue
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint bonusBurstValue
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint upCriticalRate
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }
        public uint upGrantDebuffRate
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint healHpTurnValue
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint healHpMoveValue
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint enemyBurstRiskBet
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        /// <summary>
        /// Compared by mergeCondition when two DOWN_DAMAGE conditions have equal duration.
        /// </summary>
        public uint downDamageValue
        {
            get
            {
                return this._values[(int)DOWN_DAMAGE_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        /// <summary>
        /// Rolled by isCriticalInvalidation.
        /// </summary>
        public uint downDamageCriticalInvalidationValue
        {
            get
            {
                return this._values[(int)DOWN_DAMAGE_VALUE_TURN_PARAM_ID.CRITICAL_INVALIDATION_VALUE];
            }
        }

        public uint torchRange
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        /// <summary>
        /// Compared by mergeCondition when two counter conditions have equal duration.
        /// </summary>
        public uint counterAtk
        {
            get
            {
                return this._values[(int)COUNTER_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint counterCriticalProbability
        {
            get
            {
                return this._values[(int)COUNTER_VALUE_TURN_PARAM_ID.CRITICAL_PROBABILITY];
            }
        }

        /// <summary>
        /// Rolled by checkCounter to decide whether a counter becomes available.
        /// </summary>
        public uint counterProbability
        {
            get
            {
                return this._values[(int)COUNTER_VALUE_TURN_PARAM_ID.COUNTER_PROBABILITY];
            }
        }

        /// <summary>
        /// Compared by mergeCondition for the direct damage-conversion conditions.
        /// </summary>
        public uint damageConvertRatio
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }

        public uint fearLevel
        {
            get
            {
                return this._values[(int)COMMON_VALUE_TURN_PARAM_ID.VALUE];
            }
        }


        //=============================================================
        // メソッド
        //=============================================================
        public ConditionParam(CONDITION type, uint[] values = null, int turn = 0)
        {
            // Without values, the array is zero-filled at the registered length. Given values must
            // be at least that long; only the needed prefix is copied and any extra values are
            // ignored. A zero turn count becomes 1; for example, POISON given 10 and 0 becomes 10
            // and 1.
            int length = AbstractUnit.getConditionValuesLength(type);
            if (values == null)
            {
                if (!VALUES_INDEX_TYPE_TABLE.ContainsKey( type ))
                {
                    this._values = new uint[0];
                }
                else
                {
                    this._values = new uint[length];
                }
            }
            else
            {
                Sys.assert((values.Length >= length), "values index is illegal. condition:" + type);
                this._values = new uint[length];
                for (int i = 0; i < length; i++)
                {
                    this._values[i] = values[i];
                }
            }

            this._type = type;
            // The turn argument is stored only after this check, so a type without a turn slot
            // keeps the default turn of 0.
            if (!EFF_TURN_INDEX_TABLE.ContainsKey(type))
            {
                return;
            }

            int index = (int)EFF_TURN_INDEX_TABLE[type];
            if (this._values[index] == 0)
            {
                this._values[index] = DEFAULT_TURN_NUM;
            }
            this._turn = turn;
        }

        /// <summary>
        /// Copies the type, the turn and a fresh values array, so the two objects share no array.
        /// The elapsed flag is not copied.
        /// </summary>
        public ConditionParam(ConditionParam from)
        {
            this._type = from.type;
            this._turn = from._turn;
            Sys.assert((from._values.Length == AbstractUnit.getConditionValuesLength(this._type)), "values index is illegal. condition:" + type);
            this._values = new uint[from._values.Length];
            for (int i = 0; i < this._values.Length; i++)
            {
                this._values[i] = from.values[i];
            }
        }

        /// <summary>
        /// Base fields are read first, then the type, then the comma-separated values. A missing
        /// trailing slot becomes 0, and extra slots are ignored. The existing array is reused, not
        /// reallocated, so the entry's type must have the same layout as the one this object was
        /// built with.
        /// </summary>
        public override void deserializeServerSave(Dictionary<string, object> data)
        {
            base.deserializeServerSave(data);

            DataParser.parse<uint>(data, "type" , (uint type) =>
            {
                this._type = (AbstractUnit.CONDITION)type;
            });
            DataParser.parse<string>(data, "values", (string valuesStr) =>
            {
                string[] values = valuesStr.Split(',');
                int length = AbstractUnit.getConditionValuesLength(this._type);
                for (int i = 0; i < length; i++)
                {
                    if (i < values.Length)
                    {
                        // Each piece is converted with Convert.ChangeType, so text that is not
                        // numeric throws. Unlike the constructor, a 0 turn count read here is not
                        // replaced with the default.
                        this._values[i] = (uint)Convert.ChangeType(values[i], typeof(uint));
                    }
                    else
                    {
                        this._values[i] = 0;
                    }
                }
            });
        }

        /// <summary>
        /// Raises the flag only when the master row for this type lists the trigger. Once raised,
        /// the flag is not lowered here.
        /// </summary>
        public override void tryUpElapsedTurnFlg(MasterCondition.ENABLE_TRIGGER trigger)
        {
            var dataMng = DataManager.getInstance();
            var driverCondition = dataMng.masterCondition;
            var masterCondition = driverCondition.get(this._type);
            if (!masterCondition.enableTriggers.isUp(trigger))
            {
                return;
            }
            this._elapsedTurnFlg = true;
        }

        /// <summary>
        /// Deep copy made through the copy constructor, so the elapsed flag is not carried over.
        /// </summary>
        public override AbstractTurnContinueEffectParam clone()
        {
            return new ConditionParam(this);
        }
    }

    /// <summary>
    /// A temporary attribute tolerance with its own turnMax field, instead of a slot in a values
    /// array.
    /// </summary>
    public class AttrParam : AbstractTurnContinueEffectParam
    {
        /// <summary>
        /// WEAKNESS is shown in red, NORMAL in white, and every other tolerance in the shared buff
        /// colour.
        /// </summary>
        public static readonly Hashtable CATEGORY_COLOR = new Hashtable()
        {
            { BattleAttr.TOLERANCE.NORMAL   , Color.white                        },
            { BattleAttr.TOLERANCE.WEAKNESS , Color.red                          },
            { BattleAttr.TOLERANCE.HALF     , new Color(0.000f, 0.549f, 1.000f)  },
            { BattleAttr.TOLERANCE.INVALID  , new Color(0.000f, 0.549f, 1.000f)  },
            { BattleAttr.TOLERANCE.REFLECT  , new Color(0.000f, 0.549f, 1.000f) },
            { BattleAttr.TOLERANCE.ABSORPTION, new Color(0.000f, 0.549f, 1.000f) },
        };

        /// <summary>
        /// The FIRE default is always overwritten by both constructors.
        /// </summary>
        private BattleAttr.ATTR _attr = BattleAttr.ATTR.FIRE;
        private BattleAttr.TOLERANCE _tolerance;
        private uint _turnMax;

        //=============================================================
        // プロパティ
        //=============================================================
        public override PARAM_TYPE paramType
        {
            get
            {
                return PARAM_TYPE.ATTR_TOLERANCE;
            }
        }

        public BattleAttr.ATTR attr
        {
            get
            {
                return this._attr;
            }
        }

        public BattleAttr.TOLERANCE tolerance
        {
            get
            {
                return this._tolerance;
            }
        }

        public override uint turnMax
        {
            get
            {
                return this._turnMax;
            }

            protected set
            {
                this._turnMax = value;
            }
        }

        public override Color categoryColor
        {
            get
            {
                return (Color)CATEGORY_COLOR[this._tolerance];
            }
        }
        public override string name
        {
            get
            {
                return AbstractUnit.getAttrToleranceName(this._attr, this._tolerance);
            }
        }
        public override string desc
        {
            get
            {
                return AbstractUnit.getAttrToleranceDesc(this._attr, this._tolerance);
            }
        }
        public override string battleDesc
        {
            get
            {
                return AbstractUnit.getAttrToleranceBattleDesc(this._attr, this._tolerance);
            }
        }
        public override string dungeonDesc
        {
            get
            {
                return AbstractUnit.getAttrToleranceDungeonDesc(this._attr, this._tolerance);
            }
        }
        /// <summary>
        /// Every tolerance except WEAKNESS counts as a buff, NORMAL included.
        /// </summary>
        public override bool isBuff
        {
            get
            {
                return !(this.tolerance == BattleAttr.TOLERANCE.WEAKNESS);
            }
        }
        public override bool isDebuff
        {
            get
            {
                return (this.tolerance == BattleAttr.TOLERANCE.WEAKNESS);
            }
        }

        //=============================================================
        // メソッド
        //=============================================================
        public AttrParam(BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance, uint turnMax, int turn = 0)
        {
            // With turnMax 0 the tolerance has no remaining turns, so any addAttrToleranceTurn
            // call or flagged TURN_END pass removes it.
            this._attr = attr;
            this._tolerance = tolerance;
            this._turnMax = turnMax;
            this._turn = turn;
        }

        /// <summary>
        /// Field-by-field copy. The elapsed flag is not carried.
        /// </summary>
        public AttrParam(AttrParam from)
        {
            this._attr = from._attr;
            this._tolerance = from._tolerance;
            this._turnMax = from._turnMax;
            this._turn = from._turn;
        }

        /// <summary>
        /// Base fields first, then attribute, tolerance and turnMax, each cast from its numeric
        /// form.
        /// </summary>
        public override void deserializeServerSave(Dictionary<string, object> data)
        {
            base.deserializeServerSave(data);


            DataParser.parse<int>(data, "attr", (int attr) =>
            {
                this._attr = (BattleAttr.ATTR)attr;
            });
            DataParser.parse<int>(data, "tolerance", (int tolerance) =>
            {
                this._tolerance = (BattleAttr.TOLERANCE)tolerance;
            });
            DataParser.parse<uint>(data, "turnMax", (uint turnMax) =>
            {
                this._turnMax = turnMax;
            });
        }

        /// <summary>
        /// Tolerances ignore master data, and only the END_ACTION and HOSTILE_INTERFERENCE triggers
        /// raise their flag.
        /// </summary>
        public override void tryUpElapsedTurnFlg(MasterCondition.ENABLE_TRIGGER trigger)
        {
            if (trigger != MasterCondition.ENABLE_TRIGGER.END_ACTION
             && trigger != MasterCondition.ENABLE_TRIGGER.HOSTILE_INTERFERENCE)
            {
                return;
            }
            this._elapsedTurnFlg = true;
        }

        /// <summary>
        /// Returns a new AttrParam made through the copy constructor, so the elapsed flag is not
        /// carried over.
        /// </summary>
        public override AbstractTurnContinueEffectParam clone()
        {
            return new AttrParam(this);
        }
    }

    /// <summary>
    /// Pairs an effect with a turn change. The constructor stores the reference it is given, not a
    /// clone.
    /// </summary>
    public class ConditionDelta
    {
        AbstractTurnContinueEffectParam _before;
        int _dTurn;

        public ConditionDelta(AbstractTurnContinueEffectParam beforeConditionParam, int deltaTurn)
        {
            this._before = beforeConditionParam;
            this._dTurn = deltaTurn;
        }

        public AbstractTurnContinueEffectParam before
        {
            get
            {
                return this._before;
            }
        }

        public int dTurn
        {
            get
            {
                return this._dTurn;
            }
        }
    }


    /// <summary>
    /// Key for the exclusion tables. A new unit type needs rows in all four exclusion tables, or
    /// their lookups return null.
    /// </summary>
    public enum UNIT_TYPE
    {
        CHARACTER = 0,
        ENEMY
    }

    public enum CONDITION_TYPE    // 状態異常の種類
    {
        BUFF = 0,                           // 補助効果
        DEBUFF                              // 妨害効果
    }


    /// <summary>
    /// Numeric values are positional. Server data, master rows keyed by (uint)type, and the sorting
    /// in the turn-effect lists all depend on them, so new conditions belong at the end.
    /// </summary>
    public enum CONDITION
    {
        NONE = 0,                       // 定義なし

        //---------------------
        // HP関係
        //---------------------
        POISON,                         // 毒                       
        DISEASE,                        // 回復無効
        WEAK,                           // 衰弱
        FRACTURE,                       // 骨折
        JAM,                            // 鈍足

        //---------------------
        // 運気関係
        //---------------------
        LESSER_GOOD_LUCK,               // 大吉
        BAD_LUCK,                       // 中吉または小吉
        CALAMITY,                       // 凶
        AROUND_HEAVEN,                  // 大凶

        //---------------------
        // 行動関係
        //---------------------
        PARALYSIS,                      // 麻痺
        FAINT,                          // 魅了
        DARKNESS,                       // 暗闇
        CONFUSION,                      // 混乱
        CURSE,                          // 呪い
        CONSTRAINT,                     // 束縛
     
        //---------------------
        // 封印関係
        //---------------------
        SEAL_ITEM,                      // アイテム封印
        SEAL_ASSIST,                    // アシスト封印
        SEAL_RELOAD,                    // 追撃封印
        SEAL_EXIT,                      // 撤退封印

        AVOIDANCE_RELOAD,               // 確定回避
        AVOIDANCE_DEBUFF,               // バッド無効
        BONUS_LUCK,                     // 強奪
        BONUS_ATTR,                     // 強攻
        BONUS_BURST,                    // 強解
        UP_CRITICAL,                    // ガン積み
        UP_GRANT_DEBUFF,                // 挑撥
        
        HEAL_HP_TURN,                   // 毎ターン回復
        HEAL_HP_MOVE,                   // 特定行動で回復
        ENEMY_BURST,                    // ガン積みラス
        
        DOWN_DAMAGE,                    // ダメージカット
        TORCH,                          // 松明
        RESCUE_REQUEST,                 // 救援要請

        ATTR_NONE_COUNTER,              // 物理反撃
        ATTR_FIRE_COUNTER,              // 火炎反撃
        ATTR_ICE_COUNTER,               // 氷結反撃
        ATTR_THUNDER_COUNTER,           // 衝撃反撃
        ATTR_EARTH_COUNTER,             // 激震反撃
        ATTR_WIND_COUNTER,              // 紅蓮反撃

        //---------------------
        // 追加状態
        //---------------------
        SEAL_ATTR_FIRE,                 // 火属性封印
        SEAL_ATTR_ICE,                  // 氷属性封印
        SEAL_ATTR_THUNDER,              // 雷属性封印
        SEAL_ATTR_EARTH,                // 土属性封印
        SEAL_ATTR_WIND,                 // 風属性封印

        CONVERT_DAMAGE_TO_MONEY,        // ダメージ金運変換
        CONVERT_DAMAGE_TO_LUCK,         // ダメージ運気変換

        CONVERT_DOWN_DAMAGE_TO_MONEY,   // ダウン金運変換
        CONVERT_DOWN_DAMAGE_TO_LUCK,    // ダウン運気変換

        FEAR,                           // 恐怖
    }

    /// <summary>
    /// NONE has no condition list and is excluded from every unit type's category bits.
    /// </summary>
    public enum BUFF
    {
        NONE = 0,   /* なし*/
        HEAL,       /* 回復*/
        BONUS,      /* ボーナス*/
        RATE,       /* 確率*/
        AVOIDANCE,  /* 回避*/
        BURST,      /* 解放*/
        DEFENCE,    /* 防御*/
        REQUEST,    /* 要請*/
    }
    /// <summary>
    /// NONE has no condition list and is excluded from both unit types' category bits.
    /// </summary>
    public enum DEBUFF
    {
        NONE = 0,   /* なし*/
        HP,         /* HP関係*/
        LUCK,       /* 運気関係*/
        ACT,        /* 行動関係*/
        SEAL,       /* 封印関係*/
    }

}
