/*
 * Drives the player's unit in a battle scene on top of the shared avatar controller. Animation
 * events are routed by name, through the table from createAnimEventCBTable, to handlers that play
 * attribute-specific sounds and muzzle effects, show queued damage values, and queue buff, risk
 * and cut-in tasks. State such as _receivingFlg, _executedBonusAction and the turn-start condition
 * snapshot is set by start/end calls made around each turn and read later by on2DEffect,
 * enableExecuteBonusAttack and isConditionAtTurnStart. init must run before the card and counter
 * members are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlePlayer : AbstractBattleAvatarUnitController
{
    /// <summary>
    /// Confusion outcome weights; the three values add up to 100.
    /// </summary>
    public const int CONFUSION_WEIGHT_NOT_OCCURE = 80;
    public const int CONFUSION_WEIGHT_BEHAVIOR_INCAPACITY = 10;
    public const int CONFUSION_WEIGHT_DAMAGE = 10;
    /// <summary>
    /// Paralysis outcome weights; the two values add up to 100.
    /// </summary>
    public const int PARALYSIS_WEIGHT_NOT_OCCURE = 80;
    public const int PARALYSIS_WEIGHT_BEHAVIOR_INCAPACITY = 20;

    /// <summary>
    /// Burst cut-in thresholds on the total risk bet. SortedDictionary keeps the keys ascending,
    /// which getBurstBattleCutNo relies on to stop at the first key above the bet.
    /// </summary>
    public static readonly SortedDictionary<uint, BattleScene.BATTLE_CUT_NO> BURST_CUT_TABLE = new SortedDictionary<uint, BattleScene.BATTLE_CUT_NO>()
    {
        { 1, BattleScene.BATTLE_CUT_NO.PLAYER_BURST01 },
        { 200, BattleScene.BATTLE_CUT_NO.PLAYER_BURST02 },
        { 500, BattleScene.BATTLE_CUT_NO.PLAYER_BURST03 }
    };

    /// <summary>
    /// Risk flag to label text. The sorted enum order fixes the order in which labels appear in the
    /// risk cut-in message.
    /// </summary>
    public static readonly SortedDictionary<AbstractBattleUnitController.RISK_TYPE, LocaleDef.BATTLE> RISK_LOCALE_TABLE = new SortedDictionary<AbstractBattleUnitController.RISK_TYPE, LocaleDef.BATTLE>()
    {
        { AbstractBattleUnitController.RISK_TYPE.CONSUME, LocaleDef.BATTLE.RISK_CONSUME_SELECTED },
        { AbstractBattleUnitController.RISK_TYPE.ABANDON, LocaleDef.BATTLE.RISK_ABANDON_SELECTED },
        { AbstractBattleUnitController.RISK_TYPE.CONDITION, LocaleDef.BATTLE.RISK_CONDITION_SELECTED },
        { AbstractBattleUnitController.RISK_TYPE.COUNT, LocaleDef.BATTLE.RISK_COUNT_SELECTED }
    };
    /// <summary>
    /// Once this many risk labels have been appended, onRisk replaces the whole list with a single
    /// summary text.
    /// </summary>
    public static readonly int RISK_WORD_MAX = 3;

    /// <summary>
    /// Sound tables keyed by attack attribute, one per attack strength; each covers the six
    /// BattleAttr.ATTR values listed.
    /// </summary>
    public static readonly Hashtable LOW_ATTACK_SE_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE,SoundDef.SE_BATTLE_PLAYER._288_LOW_NORMAL},
        {BattleAttr.ATTR.FIRE,SoundDef.SE_BATTLE_PLAYER._286_LOW_FIRE},
        {BattleAttr.ATTR.THUNDER,SoundDef.SE_BATTLE_PLAYER._290_LOW_LIGHTNING},
        {BattleAttr.ATTR.ICE,SoundDef.SE_BATTLE_PLAYER._287_LOW_ICE},
        {BattleAttr.ATTR.WIND,SoundDef.SE_BATTLE_PLAYER._291_LOW_WIND},
        {BattleAttr.ATTR.EARTH,SoundDef.SE_BATTLE_PLAYER._289_LOW_SOIL},
    };
    public static readonly Hashtable MIDDLE_ATTACK_SE_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE,SoundDef.SE_BATTLE_PLAYER._295_MIDDLE_NORMAL},
        {BattleAttr.ATTR.FIRE,SoundDef.SE_BATTLE_PLAYER._293_MIDDLE_FIRE},
        {BattleAttr.ATTR.THUNDER,SoundDef.SE_BATTLE_PLAYER._297_MIDDLE_LIGHTNING},
        {BattleAttr.ATTR.ICE,SoundDef.SE_BATTLE_PLAYER._294_MIDDLE_ICE},
        {BattleAttr.ATTR.WIND,SoundDef.SE_BATTLE_PLAYER._298_MIDDLE_WIND},
        {BattleAttr.ATTR.EARTH,SoundDef.SE_BATTLE_PLAYER._296_MIDDLE_SOIL},
    };
    public static readonly Hashtable HIGH_ATTACK_SE_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE,SoundDef.SE_BATTLE_PLAYER._303_HIGH_NORMAL},
        {BattleAttr.ATTR.FIRE,SoundDef.SE_BATTLE_PLAYER._301_HIGH_FIRE},
        {BattleAttr.ATTR.THUNDER,SoundDef.SE_BATTLE_PLAYER._305_HIGH_LIGHTNING},
        {BattleAttr.ATTR.ICE,SoundDef.SE_BATTLE_PLAYER._302_HIGH_ICE},
        {BattleAttr.ATTR.WIND,SoundDef.SE_BATTLE_PLAYER._306_HIGH_WIND},
        {BattleAttr.ATTR.EARTH,SoundDef.SE_BATTLE_PLAYER._304_HIGH_SOIL},
    };

    /// <summary>
    /// Muzzle and bullet effect paths keyed by attack attribute, with one table for each hand, link
    /// variant or attack strength.
    /// </summary>
    public static readonly Hashtable COMMON_L_ATTACK_LINK_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/gun_muz/L_hand_normal_muz_link"},
        {BattleAttr.ATTR.FIRE, "player/gun_muz/L_hand_fire_muz_link"},
        {BattleAttr.ATTR.THUNDER, "player/gun_muz/L_hand_thunder_muz_link"},
        {BattleAttr.ATTR.ICE, "player/gun_muz/L_hand_ice_muz_link"},
        {BattleAttr.ATTR.WIND, "player/gun_muz/L_hand_wind_muz_link"},
        {BattleAttr.ATTR.EARTH, "player/gun_muz/L_hand_tuchi_muz_link"}
    };
    public static readonly Hashtable COMMON_R_ATTACK_LINK_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/gun_muz/R_hand_normal_muz_link"},
        {BattleAttr.ATTR.FIRE, "player/gun_muz/R_hand_fire_muz_link"},
        {BattleAttr.ATTR.THUNDER, "player/gun_muz/R_hand_thunder_muz_link"},
        {BattleAttr.ATTR.ICE, "player/gun_muz/R_hand_ice_muz_link"},
        {BattleAttr.ATTR.WIND, "player/gun_muz/R_hand_wind_muz_link"},
        {BattleAttr.ATTR.EARTH, "player/gun_muz/R_hand_tuchi_muz_link"}
    };
    public static readonly Hashtable COMMON_L_ATTACK_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/gun_muz/L_hand_normal_muz"},
        {BattleAttr.ATTR.FIRE, "player/gun_muz/L_hand_fire_muz"},
        {BattleAttr.ATTR.THUNDER, "player/gun_muz/L_hand_thunder_muz"},
        {BattleAttr.ATTR.ICE, "player/gun_muz/L_hand_ice_muz"},
        {BattleAttr.ATTR.WIND, "player/gun_muz/L_hand_wind_muz"},
        {BattleAttr.ATTR.EARTH, "player/gun_muz/L_hand_tuchi_muz"}
    };
    public static readonly Hashtable COMMON_R_ATTACK_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/gun_muz/R_hand_normal_muz"},
        {BattleAttr.ATTR.FIRE, "player/gun_muz/R_hand_fire_muz"},
        {BattleAttr.ATTR.THUNDER, "player/gun_muz/R_hand_thunder_muz"},
        {BattleAttr.ATTR.ICE, "player/gun_muz/R_hand_ice_muz"},
        {BattleAttr.ATTR.WIND, "player/gun_muz/R_hand_wind_muz"},
        {BattleAttr.ATTR.EARTH, "player/gun_muz/R_hand_tuchi_muz"}
    };
    public static readonly Hashtable LOW_ATTACK_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/gun_muz/c03_01_normal_muz"},
        {BattleAttr.ATTR.FIRE, "player/gun_muz/c03_01_fire_muz"},
        {BattleAttr.ATTR.THUNDER, "player/gun_muz/c03_01_thunder_muz"},
        {BattleAttr.ATTR.ICE, "player/gun_muz/c03_01_ice_muz"},
        {BattleAttr.ATTR.WIND, "player/gun_muz/c03_01_wind_muz"},
        {BattleAttr.ATTR.EARTH, "player/gun_muz/c03_01_tuchi_muz"}
    };
    public static readonly Hashtable MIDDLE_ATTACK_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/gun_muz/c03_02_normal_muz"},
        {BattleAttr.ATTR.FIRE, "player/gun_muz/c03_02_fire_muz"},
        {BattleAttr.ATTR.THUNDER, "player/gun_muz/c03_02_thunder_muz"},
        {BattleAttr.ATTR.ICE, "player/gun_muz/c03_02_ice_muz"},
        {BattleAttr.ATTR.WIND, "player/gun_muz/c03_02_wind_muz"},
        {BattleAttr.ATTR.EARTH, "player/gun_muz/c03_02_tuchi_muz"}
    };
    public static readonly Hashtable HIGH_ATTACK_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/gun_muz/c03_03_normal_muz"},
        {BattleAttr.ATTR.FIRE, "player/gun_muz/c03_03_fire_muz"},
        {BattleAttr.ATTR.THUNDER, "player/gun_muz/c03_03_thunder_muz"},
        {BattleAttr.ATTR.ICE, "player/gun_muz/c03_03_ice_muz"},
        {BattleAttr.ATTR.WIND, "player/gun_muz/c03_03_wind_muz"},
        {BattleAttr.ATTR.EARTH, "player/gun_muz/c03_03_tuchi_muz"}
    };
    public static readonly Hashtable HIGH_BULLET_EFFECT_TABLE = new Hashtable() {
        {BattleAttr.ATTR.NONE, "player/attack/c03_03_bullet"},
        {BattleAttr.ATTR.FIRE, "player/attack/c03_03_bullet_fire"},
        {BattleAttr.ATTR.THUNDER, "player/attack/c03_03_bullet_thunder"},
        {BattleAttr.ATTR.ICE, "player/attack/c03_03_bullet_ice"},
        {BattleAttr.ATTR.WIND, "player/attack/c03_03_bullet_wind"},
        {BattleAttr.ATTR.EARTH, "player/attack/c03_03_bullet_tuchi"},
    };

    /// <summary>
    /// Single debuff-variant paths, passed to effectSupporter next to the matching per-attribute
    /// table.
    /// </summary>
    public static readonly string COMMON_DEBUFF_L_ATTACK_EFFECT = "player/gun_muz/L_hand_bad_muz";
    public static readonly string COMMON_DEBUFF_R_ATTACK_EFFECT = "player/gun_muz/R_hand_bad_muz";
    public static readonly string COMMON_DEBUFF_L_ATTACK_LINK_EFFECT = "player/gun_muz/L_hand_bad_muz_link";
    public static readonly string COMMON_DEBUFF_R_ATTACK_LINK_EFFECT = "player/gun_muz/R_hand_bad_muz_link";
    public static readonly string LOW_DEBUFF_ATTACK_EFFECT = "player/gun_muz/c03_01_bad_muz";
    public static readonly string MIDDLE_DEBUFF_ATTACK_EFFECT = "player/gun_muz/c03_02_bad_muz";
    public static readonly string HIGH_DEBUFF_ATTACK_EFFECT = "player/gun_muz/c03_03_bad_muz";
    public static readonly string HIGH_DEBUFF_BULLET_EFFECT = "player/attack/c03_03_bullet_bad";

    /// <summary>
    /// Reset to 0 in init and otherwise written only through the public setter.
    /// </summary>
    private uint _highestAttackDamage;
    private uint _useCardCount;
    private bool _receivingFlg;
    /// <summary>
    /// Set by startBonusAction and cleared in endTurn, so at most one bonus action per turn passes
    /// enableExecuteBonusAttack.
    /// </summary>
    private bool _executedBonusAction;
    /// <summary>
    /// Percent-style threshold compared against a 1–99 roll in enableExecuteBonusAttack.
    /// </summary>
    private int BONUS_ACTION_RATE = 30;
    private uint TRY_HEAL_FAINT_DAMAGE_RATE = 20;
    /// <summary>
    /// Built in init from the master card of the character's class; null until init runs.
    /// </summary>
    private BattleCard _classBattleCard;
    public BattleCard classBattleCard
    {
        get
        {
            return this._classBattleCard;
        }
    }
    /// <summary>
    /// Bit set of the conditions the character had when saveConditionAtTurnStart last ran.
    /// </summary>
    private EnumBit64<AbstractUnit.CONDITION> _conditionsAtTurnStart = new EnumBit64<AbstractUnit.CONDITION>();

    /// <summary>
    /// Binds the controller to the local player's data and that player's current character; the
    /// base class holds them as data and unit.
    /// </summary>
    public BattlePlayer() : base(SingletonBase<DataManager>.getInstance().player.getMine(), SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter())
    {
    }
    public Player player
    {
        get
        {
            // The `as` cast yields null if data is not a Player.
            return this.data as Player;
        }
    }
    public PlayerCharacter chara
    {
        get
        {
            return this.unit as PlayerCharacter;
        }
    }
    public uint highestAttackDamage
    {
        get
        {
            return this._highestAttackDamage;
        }
        set
        {
            this._highestAttackDamage = value;
        }
    }
    public uint useCardCount { get {
            return _useCardCount;
        }
    }
    /// <summary>
    /// Calls base.init first, then zeroes the per-battle counters and builds the class card. The
    /// class card is looked up through chara.avatar.classInfo.battleCardId, so chara must already
    /// resolve at this point.
    /// </summary>
    public override void init(BattleScene scene)
    {
        base.init(scene);
        this._useCardCount = 0;
        this._highestAttackDamage = 0;

        DataManager dm = DataManager.getInstance();
        MasterCardDriver masterCard = dm.masterCard;
        MasterCard classMasterCard = masterCard.get(this.chara.avatar.classInfo.battleCardId);
        this._classBattleCard = CardFactory.create(classMasterCard.cardId, classMasterCard) as BattleCard;
    }
    public override void update()
    {
        base.update();
    }
    public override void destroy()
    {
        base.destroy();
    }
    /// <summary>
    /// カットインを得る
    /// </summary>
    public BattleScene.BATTLE_CUT_NO getBurstBattleCutNo()
    {
        // Starts as the default pair, so when no threshold is reached the method returns the
        // enum's default value.
        KeyValuePair<uint, BattleScene.BATTLE_CUT_NO> result = new KeyValuePair<uint, BattleScene.BATTLE_CUT_NO>();
        // Keeps the last entry whose key is at or below totalRiskBet. Example: a bet of 350 passes
        // 1 and 200, stops at 500, and yields PLAYER_BURST02; a bet of 0 matches nothing.
        foreach (KeyValuePair<uint, BattleScene.BATTLE_CUT_NO> data in BURST_CUT_TABLE)
        {
            if (data.Key > this.chara.playerDungeon.enemyBattle.totalRiskBet) break;
            result = data;
        }

        return result.Value;
    }
    /// <summary>
    /// 2Dエフェクトのイベント
    /// </summary>
    public void on2DEffect()
    {
        // Nothing to show means no tasks are queued and no screen effect plays.
        if (this.effectViewInfos.Count <= 0) return;

        Battle2DEffectTask.ViewInfo info = new Battle2DEffectTask.ViewInfo();
        // Copies the list, because effectViewInfos is cleared at the end of this method while the
        // task still needs the values.
        info.valueInfos = new List<Battle2DEffectTask.ValueInfo>(this.effectViewInfos);

        // The screen-wide damage effect plays only between startReceive and endReceive.
        if (this._receivingFlg)
        {
            SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen(PathDef.PACK_TYPE.DG_BATTLE, "BattleDamage", this.scene.effectObjRoot.transform);
        }

        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        tasks.Add(new Battle2DEffectTask(info, this.scene, this.root));

        // Condition tasks are queued only when the unit survives and a received attack hit.
        // Otherwise any planned conditions are discarded so they cannot carry over to a later
        // event.
        if (this.isJustBeforeDead() == false && this.isHitReceivedAttacks())
        {
            if (this.addAllConditionTasks(tasks) == true)
            {
                SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen(PathDef.PACK_TYPE.DG_BATTLE, "BattleDebBuff", this.scene.effectObjRoot.transform);
            }
        } else
        {
            this.clearConditionPlans();
        }

        // The display task goes first in the batch, ahead of any condition tasks added above.
        this.addTasks(tasks);

        // ビューインフォのクリア
        this.effectViewInfos.Clear();
    }

    /// <summary>
    /// バフやデバフタスクのイベント
    /// </summary>
    public void onBuff()
    {
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        // Tasks and the screen effect are queued only when at least one condition task was added.
        if (this.addAllConditionTasks(tasks) == true)
        {
            SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen(PathDef.PACK_TYPE.DG_BATTLE, "BattleBuff", this.scene.effectObjRoot.transform);
            this.addTasks(tasks);
        }
    }

    // ------------
    // リスク選択用
    // ------------
    /// <summary>
    /// リスクが発動した際のイベント
    /// </summary>
    public void onRisk()
    {
        // Damage and the turn-continue effect are forced before the message is built, so they
        // apply even when no risk flag is set and the method returns early.
        this.forceDamage();
        this.forceUpdateTurnContinueEffect();

        MasterLocaleDriver masterLocale = DataManager.getInstance().masterLocale;
        string SEPARATE_WORD = masterLocale.get(LocaleDef.BATTLE.RISK_SEPARATE).msg;
        string CUTIN_MESSAGE = String.Empty;
        int count = 0;
        // Appends "label + separator" for each set risk flag in table order. Example: CONSUME and
        // CONDITION set gives label, separator, label, separator; the trailing separator is
        // stripped below.
        foreach (KeyValuePair<AbstractBattleUnitController.RISK_TYPE, LocaleDef.BATTLE> data in BattlePlayer.RISK_LOCALE_TABLE)
        {
            if (this.riskType.isUp(data.Key) == false) continue;
            CUTIN_MESSAGE += masterLocale.get(data.Value).msg;
            CUTIN_MESSAGE += SEPARATE_WORD;
            ++count;
            // On reaching three labels the accumulated text is replaced outright by the summary
            // text.
            if (count >= BattlePlayer.RISK_WORD_MAX)
            {
                CUTIN_MESSAGE = masterLocale.get(LocaleDef.BATTLE.RISK_MAXTEXT).msg;
                break;
            }
        }

        // No risk flag set: no cut-in is queued.
        if (CUTIN_MESSAGE == String.Empty) return;

        // TrimEnd strips any trailing run of characters that occur in the separator.
        CUTIN_MESSAGE = CUTIN_MESSAGE.TrimEnd(SEPARATE_WORD.ToCharArray());

        string message = String.Format(masterLocale.get(LocaleDef.BATTLE.RISK_MESSAGE).msg, CUTIN_MESSAGE);
        // The risk-bet object is framed in only after the cut-in sequence reports it has finished.
        this.addSubSkillCutInTasks(masterLocale.get(LocaleDef.BATTLE.RISK_NAME).msg, message, () =>
        {
            this.scene.cockpitCtrl.framInRiskBetObject();
        });
    }

    /// <summary>
    /// Queues a fixed sequence: slow the cut speed, wait 0.5, play the sub-skill cut-in, wait 1.5,
    /// then cut out. The speed is set back to 1.0 and onFinished runs from the cut-in's finished
    /// callback.
    /// </summary>
    public void addSubSkillCutInTasks(string skillName,string skillMessage, Action onFinished = null)
    {
        // Set immediately, not as a queued task, so it is already on before the first queued step
        // runs.
        this.scene.calcCutSpeedFlg = true;

        // カットスピードを等速に上げる
        this.addTasks(new Task(() =>
        {
            this.scene.cutSpeed = 0.05f;
        }));

        // 0.5拍待つ
        this.addTasks(new WaitTimeTask(0.5f));

        // サブスキルのエフェクト開始
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        // Captured by the closures. It is assigned when the cut-in object is created and read
        // later by the cut-out task at the end of the queue.
        SubSkillCutIn cutIn = null;
        this.scene.addSubSkillCutInTasks(tasks, (AbstractEffect cutInObj) =>
        {
            cutIn = cutInObj.GetComponent<SubSkillCutIn>();
            Sys.assert(cutIn != null, "cutIn is null.");
            cutIn.setSkillData(skillName, skillMessage);
        }, () =>
        {
            // The speed reset is queued as a new task from inside the callback rather than applied
            // on the spot.
            this.addTasks(new Task(() =>
            {
                this.scene.cutSpeed = 1.0f;
            }));

            if(onFinished != null)
            {
                onFinished();
            }
        });
        this.addTasks(tasks);

        // 1.5拍待つ
        this.addTasks(new WaitTimeTask(1.5f));

        // Runs after the 1.5 wait and closes the cut-in whose reference was captured when it was
        // created.
        this.addTasks(new Task(() =>
        {
            cutIn.cutOut();
        }));
    }

    // ----------------
    // 攻撃の演出に関する
    // ----------------
    /// <summary>
    /// 低弱攻撃SEイベント
    /// </summary>
    public void onLowAttackSE()
    {
        // Chooses the sound for the current attack attribute from the low-strength table.
        this.effectSupporter.playSEFromAttr(BattlePlayer.LOW_ATTACK_SE_TABLE);
    }
    /// <summary>
    /// 中攻撃SEイベント
    /// </summary>
    public void onMiddleAttackSE()
    {
        this.effectSupporter.playSEFromAttr(BattlePlayer.MIDDLE_ATTACK_SE_TABLE);
    }
    /// <summary>
    /// 高攻撃SEイベント
    /// </summary>
    public void onHighAttackSE()
    {
        this.effectSupporter.playSEFromAttr(BattlePlayer.HIGH_ATTACK_SE_TABLE);
    }
    /// <summary>
    /// 共通左腕攻撃(リンク)エフェクトイベント
    /// </summary>
    public void onCommonLAttackLinkEffect()
    {
        // Each effect handler emits at bodyReceiver's transform and hands effectSupporter both the
        // per-attribute table and the debuff-variant path.
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.COMMON_L_ATTACK_LINK_EFFECT_TABLE, BattlePlayer.COMMON_DEBUFF_L_ATTACK_LINK_EFFECT);
    }
    /// <summary>
    /// 共通右腕攻撃(リンク)エフェクトイベント
    /// </summary>
    public void onCommonRAttackLinkEffect()
    {
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.COMMON_R_ATTACK_LINK_EFFECT_TABLE, BattlePlayer.COMMON_DEBUFF_R_ATTACK_LINK_EFFECT);
    }
    /// <summary>
    /// 共通左腕攻撃エフェクトイベント
    /// </summary>
    public void onCommonLAttackEffect()
    {
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.COMMON_L_ATTACK_EFFECT_TABLE, BattlePlayer.COMMON_DEBUFF_L_ATTACK_EFFECT);
    }
    /// <summary>
    /// 共通右腕攻撃エフェクトイベント
    /// </summary>
    public void onCommonRAttackEffect()
    {
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.COMMON_R_ATTACK_EFFECT_TABLE, BattlePlayer.COMMON_DEBUFF_R_ATTACK_EFFECT);
    }
    /// <summary>
    /// 低攻撃エフェクトイベント
    /// </summary>
    public void onLowAttackEffect()
    {
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.LOW_ATTACK_EFFECT_TABLE, BattlePlayer.LOW_DEBUFF_ATTACK_EFFECT);
    }
    /// <summary>
    /// 中攻撃エフェクトイベント
    /// </summary>
    public void onMiddleAttackEffect()
    {
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.MIDDLE_ATTACK_EFFECT_TABLE, BattlePlayer.MIDDLE_DEBUFF_ATTACK_EFFECT);
    }
    /// <summary>
    /// 高攻撃エフェクトイベント
    /// </summary>
    public void onHighAttackEffect()
    {
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.HIGH_ATTACK_EFFECT_TABLE, BattlePlayer.HIGH_DEBUFF_ATTACK_EFFECT);
    }
    /// <summary>
    /// 高弾丸射出エフェクトイベント
    /// </summary>
    public void onHighBulletEffect()
    {
        this.effectSupporter.emitEffectFromAttr(this.bodyReceiver.transform, BattlePlayer.HIGH_BULLET_EFFECT_TABLE, BattlePlayer.HIGH_DEBUFF_BULLET_EFFECT);
    }

    /// <summary>
    /// 麻痺を表現する
    /// </summary>
    public void initParalysis()
    {
        // Condition display here is only a color change on the model.
        this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.PARALYSIS);
    }
    /// <summary>
    /// 混乱を表現する
    /// </summary>
    public void initConfusion()
    {
        this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.CONFUSION);
    }
    /// <summary>
    /// 戦闘不能を表現する
    /// </summary>
    public void initFaint()
    {
        this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.FAINT);
    }
    /// <summary>
    /// 陣形状態を表現する
    /// </summary>
    public void initFormation()
    {
        // Only toggles the base-class flag; destroyFormation clears it.
        this.isRunningFormation = true;
    }
    /// <summary>
    /// 陣形状態を終了する
    /// </summary>
    public void destroyFormation()
    {
        this.isRunningFormation = false;
    }
    /// <summary>
    /// ボーナスアタックに入る
    /// </summary>
    public void startBonusAction()
    {
        this._executedBonusAction = true;
    }
    /// <summary>
    /// プレイヤーのエフェクトを処理する
    /// </summary>
    public void startPlayerEffect()
    {
        // Picks one of the current effect attributes at random; when there are none the color is
        // left unchanged.
        if (this.effectAttrs.Count > 0)
        {
            this.effectSupporter.setColorByAttr(this.effectAttrs.Rand());
        }
    }
    /// <summary>
    /// 攻撃を受ける
    /// </summary>
    public void startReceive()
    {
        // Read by on2DEffect to decide whether the screen damage effect plays.
        this._receivingFlg = true;
    }
    /// <summary>
    /// 攻撃を受けるのを終了する
    /// </summary>
    public void endReceive()
    {
        this._receivingFlg = false;
    }
    /// <summary>
    /// エフェクトパラメーターをクリアする
    /// </summary>
    public void clearEffectParams()
    {
        // Resets both the attribute and the condition lists that drive the player's effects.
        this.clearEffectAttrs();
        this.clearEffectConditions();
    }
    /// <summary>
    /// ターン終了の処理を開始する
    /// </summary>
    public void endTurn()
    {
        // Drops counterable conditions and re-arms the bonus action so the next turn may roll
        // again.
        this.unit.clearCounterableCondition();
		_executedBonusAction = false;
    }
    /// <summary>
    /// 毒を開始する
    /// </summary>
    public void startPoison()
    {
        // Does nothing unless the character is poisoned; the damage amount comes from that
        // condition's parameters.
        if (this.chara.isCondition(AbstractUnit.CONDITION.POISON) == false) return;

        AbstractUnit.ConditionParam param = this.chara.getConditionParam(AbstractUnit.CONDITION.POISON);

        this.receiveAttack(param.poisonDamage, Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE);

        this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.POISON);

        // A log entry is added for each poison tick.
        this.scene.battleLog.addLog(new BattleLog.PlayerConditionDamage(AbstractUnit.CONDITION.POISON));
    }
    /// <summary>
    /// 災厄を開始する
    /// </summary>
    public void startCalamity()
    {
        if (this.chara.isCondition(AbstractUnit.CONDITION.CALAMITY) == false) return;

        AbstractUnit.ConditionParam param = this.chara.getConditionParam(AbstractUnit.CONDITION.CALAMITY);

        // Luck loss is shown as a value and subtracted in the callback using the value that was
        // displayed.
        this.receiveLuckAttack(param.calamitySubLuckVal, Battle2DEffectTask.ValueInfo.TYPE.LUCK_DAMAGE, (Battle2DEffectTask.ValueInfo v) =>
        {
            this.chara.subLuck(v.value);
        });

        this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.CALAMITY);
    }
    /// <summary>
    /// 結果画面開始時の状態
    /// </summary>
    public void startResult()
    {
        // Places the model at x = -15 and zeroes its Y rotation via setTransform.
        this.setTransform(new Vector3(-15, 0, 0), 0);
    }
    /// <summary>
    /// 使用カードの数を増やす
    /// </summary>
    public void incrementUseCardCount()
    {
        ++this._useCardCount;
    }
    /// <summary>
    /// ボーナスアタックが有効かチェック
    /// </summary>
    public bool enableExecuteBonusAttack()
    {
		// The training dungeon never allows a bonus attack, whatever the roll.
		uint dungeonId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.dungeonId;
		if (dungeonId == TutorialEventTask.TRAINING_DUNGEON_ID) {
			return false;
		}
        // Range(int,int) excludes the maximum, so the roll is 1–99. With a rate of 30, rolls 1–29
        // succeed, which is 29 of 99 outcomes, about 29%.
        int gacha = UnityEngine.Random.Range(1, 100);
        // The roll is made even when a bonus action has already run this turn, but the result is
        // then false.
        return this._executedBonusAction == false && gacha < this.BONUS_ACTION_RATE;
    }
    /// <summary>
    /// ターン開始時の状態を覚えておく
    /// </summary>
    public void saveConditionAtTurnStart()
    {
        // Cleared first so conditions that have since ended do not stay set in the snapshot.
        this._conditionsAtTurnStart.clear();
        // Records only which conditions are present; their parameters are not saved.
        foreach (KeyValuePair<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> data in this.chara.conditions)
        {
            this._conditionsAtTurnStart.up(data.Key);
        }
    }
    public bool isConditionAtTurnStart(AbstractUnit.CONDITION condition)
    {
        // Answers from the last snapshot, not the character's current conditions.
        return this._conditionsAtTurnStart.isUp(condition);
    }
    protected override void onModelLoaded()
    {
        base.onModelLoaded();

        // モデルを作る
        this.createModel(this.scene.playerObjRoot.transform, Vector3.zero, Vector3.zero, Vector3.one);
    }

    /// <summary>
    /// Maps animation event names to handlers. Some entries point at the enemy controller, so
    /// player animations also trigger the enemy's damage display and buffs. Dictionary.Add throws
    /// on a repeated name.
    /// </summary>
    protected override Dictionary<string, Action> createAnimEventCBTable()
    {
        Dictionary<string, Action> cbTable = new Dictionary<string, Action>();
        cbTable.Add("DamageEnemy", scene.enemyCtrl.on2DEffect);
        cbTable.Add("DamagePlayer", this.on2DEffect);
        cbTable.Add("BuffPlayer", this.onBuff);
        cbTable.Add("BuffEnemy", scene.enemyCtrl.onBuff);
        cbTable.Add("RiskPlayer", this.onRisk);
        cbTable.Add("LowAttackSE", this.onLowAttackSE);
        cbTable.Add("MiddleAttackSE", this.onMiddleAttackSE);
        cbTable.Add("HighAttackSE", this.onHighAttackSE);
        cbTable.Add("CommonLAttackEffect", this.onCommonLAttackEffect);
        cbTable.Add("CommonRAttackEffect", this.onCommonRAttackEffect);
        cbTable.Add("CommonLAttackLinkEffect", this.onCommonLAttackLinkEffect);
        cbTable.Add("CommonRAttackLinkEffect", this.onCommonRAttackLinkEffect);
        cbTable.Add("LowAttackEffect", this.onLowAttackEffect);
        cbTable.Add("MiddleAttackEffect", this.onMiddleAttackEffect);
        cbTable.Add("HighAttackEffect", this.onHighAttackEffect);
        cbTable.Add("HighBulletEffect", this.onHighBulletEffect);
        return cbTable;
    }

    protected override uint getTryHealFaintDamageRate()
    {
        // Returns the fixed rate of 20 held in TRY_HEAL_FAINT_DAMAGE_RATE.
        return this.TRY_HEAL_FAINT_DAMAGE_RATE;
    }

    /// <summary>
    /// Supplies the player-side cut-in delegates, cockpit buttons and callbacks to the shared base
    /// implementation.
    /// </summary>
    protected override bool addConditionTasks(TaskSystem.Tasks tasks)
    {
        BattleScene.AddConditionCutInTasks addBuffCut = this.scene.addBuffConditionCutInTasks;
        BattleScene.AddConditionCutInTasks addDebuffCut = this.scene.addDebuffConditionCutInTasks;
        GameObject buff = this.scene.cockpitCtrl.conditionButtonBuff;
        GameObject debuff = this.scene.cockpitCtrl.conditionButtonDebuff;
        Action onBuff = this.scene.cockpitCtrl.onBuff;
        Action onDebuff = this.scene.cockpitCtrl.onDebuff;
        return base.addConditionTasks(tasks, addBuffCut, addDebuffCut, buff, debuff, onBuff, onDebuff);
    }

    protected override bool addCureConditionTasks(TaskSystem.Tasks tasks)
    {
        // Cures are shown against the debuff button only.
        return base.addCureConditionTasks(tasks, this.scene.cockpitCtrl.conditionButtonDebuff);
    }

    private void setTransform(Vector3 pos, float rot)
    {
        this.model.root.transform.localPosition = pos;
        // Rotation is applied around the Y axis only.
        this.model.root.transform.localEulerAngles = new Vector3(0, rot, 0);
    }
}
