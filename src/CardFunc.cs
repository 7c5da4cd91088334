/*
 * Turns a card effect name plus its string parameters into work on the game's task list. Exec
 * looks the name up in CREATE_FUNCS, builds a new effect object and initialises it from the scene,
 * invoker, target and values. It then appends that object's pre tasks, a task for its data update
 * and its post tasks. Names that are not built this way go to the delegates in FUNC, which receive
 * the task list directly. ExecOnlyUpdate runs only the data update, at once, while getCondition
 * and getTargetCardUids query an instance that was never initialised. The tryParse helpers read
 * one entry of a string array by index and return false when the array is too short.
 */
using System;
using System.Collections;
using System.Collections.Generic;

// カードの効果ロジックを管理する
public static partial class CardFunc
{
    #region CONSTANT

    // クリティカル時の与ダメージ倍率.
    private const float CRITICAL_DAMAGE_RATE = 1.5f;

    // 確率パラメータ上限値.
    private const int PROBABILITY_MAX = 2;

    // 宝の残り時間.
    private const float LIMIT_OPEN_TIME = 60.0f;

    // たいまつの余命.
    public const float TORCH_POS = 140.0f;

    // レスキューの距離.
    public const float RESQUE_POS = 395.0f;

    // 麻痺時の行動失敗確率.
    private const int INVALID_TARGET_PER_AT_PARALYSIS = 10;

    // HP回復値.
    private const int RECOVERY_HP_VALUE = 0;

    #endregion

    // 捨て札による内部効果
    public static readonly string[] USED_ONLY_ONCE_IN_BATTLE_FUNC =
        new string[] { "abandonMoney", "abandonExp", "abandonLuck", "abandonItem" };

    #region PUBLIC

    /// <summary>
    /// Builds and queues one effect invocation and returns its RESULT. A name registered in
    /// CREATE_FUNCS goes through an AbstractFunc object whose work is split into pre tasks, a data
    /// update and post tasks. Any other name must be a key of FUNC. effectiveCardUid is forwarded
    /// only to init and plays no part in the FUNC path.
    /// </summary>
    public static CardFunc.RESULT Exec( string name, TaskSystem.Tasks destTasks, GameSceneRoot scene, ISceneUnit invoker,
                                       CardFunc.Target target, string[] values, uint effectiveCardUid )
    {
        // scene is the one argument not checked here, so a null scene reaches init or the FUNC
        // delegate unchanged.
        Sys.assert( destTasks != null, "destTasks is null. func : " + name );
        Sys.assert( invoker != null, "invoker is null. func : " + name );
        Sys.assert( target != null, "target is null. func : " + name );
        Sys.assert( values != null, "values is null. func : " + name );

        // タスク化.
        CardFunc.AbstractFunc func = createFunc( name, scene, invoker, target, values, effectiveCardUid );
        // createFunc yields null both for a name missing from CREATE_FUNCS and for one whose init
        // returned false, and both cases continue to the FUNC lookup below. The two tables share
        // no key, so an effect whose init returns false ends at the not-found assertion rather
        // than being skipped quietly.
        if ( func != null )
        {
            // Pre tasks are appended first so they sit ahead of the update task in destTasks, and
            // post tasks follow it; reordering these three steps changes where the data change
            // falls relative to the tasks the effect queues around it.
            func.addPreTasks( destTasks );
            // updateData is passed as a method group, not called, so the state change happens only
            // when this task is run, after Exec has already returned.
            destTasks.Add( new Task(
                        func.updateData,
                        null,
                        null ) );
            func.addPostTasks( destTasks );
            // The result is read now, before any queued task has run, so it reflects only what
            // init and the two add steps set on the object, not anything updateData later changes.
            return func.result;

        }

        // 後方互換.
        Sys.assert( FUNC.ContainsKey ( name ), "func not found. : " + name );
        // Hashtable stores values as object, so the entry is cast back to the EffectFunc delegate
        // type it was registered with.
        CardFunc.EffectFunc doFunc = (CardFunc.EffectFunc)FUNC[ name ];
        // The delegate gets destTasks itself and produces the RESULT directly; no pre, update or
        // post split applies on this path.
        return doFunc.Invoke( destTasks, scene, invoker, target, values );
    }
    /// <summary>
    ///  更新処理のみの実行（パフォーマンス重視）.
    /// この関数の中で直接指定できないステータス計算を実行.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="scene"></param>
    /// <param name="invoker"></param>
    /// <param name="values"></param>
    /// <param name="effectiveCardUid"></param>
    public static void ExecOnlyUpdate( string name, GameSceneRoot scene, ISceneUnit invoker,
                                      CardFunc.Target target, string[] values, uint effectiveCardUid )
    {
        // No task list is involved, so unlike Exec there is no destTasks check and no pre or post
        // tasks are ever built.
        Sys.assert( invoker != null, "invoker is null. func : " + name );
        Sys.assert( target != null, "target is null. func : " + name );
        Sys.assert( values != null, "values is null. func : " + name );

        // 作成可能性チェック.
        CardFunc.AbstractFunc func = createFunc( name, scene, invoker, target, values, effectiveCardUid );
        // A name not in CREATE_FUNCS, or one whose init returns false, is ignored without any
        // report; FUNC is never consulted here, so the FUNC effect names do nothing through this
        // method.
        if ( func != null )
        {
            // updateData runs synchronously, so the state has changed before this method returns,
            // and the effect's result is discarded.
            func.updateData();
            return;
        }
    }

    /// <summary>
    /// Reports the CONDITION an effect name would apply, without running the effect. The instance
    /// comes straight from the factory and init is never called, so a ConditionBase subclass must
    /// have condition set once it is constructed for this to return anything useful.
    /// </summary>
    public static bool getCondition( string name, out AbstractUnit.CONDITION condition )
    {
        // out parameters must be assigned on every path, so NONE is set first and is what callers
        // see after either false return.
        condition = AbstractUnit.CONDITION.NONE;

        // Only CREATE_FUNCS names are considered; a FUNC effect name always returns false here.
        if ( ! CREATE_FUNCS.ContainsKey ( name ) )
        {
            return false;
        }
        // Each query builds a new object, so repeated calls share no state with each other or with
        // any running effect.
        CardFunc.AbstractFunc func = ((CardFunc.CreateFunc)CREATE_FUNCS[ name ]).Invoke();
        // The as cast yields null for an effect that is not a ConditionBase, which is reported as
        // false rather than as an error.
        CardFunc.ConditionBase cond = func as CardFunc.ConditionBase;
        if ( cond == null )
        {
            return false;
        }
        condition = cond.condition;

        return true;
    }

    /// <summary>
    /// Asks an effect which card uids it would target, again on a new instance that init has never
    /// seen. Its getTargetCardUids must therefore work from the scene, invoker and target passed
    /// here, not from stored parameters. ignoreCardUids is forwarded unchanged.
    /// </summary>
    public static List<uint> getTargetCardUids( string name, GameSceneRoot scene, ISceneUnit invoker,
        CardFunc.Target target, List<uint> ignoreCardUids )
    {
        List<uint> result = new List<uint>();
        if ( !CREATE_FUNCS.ContainsKey( name ) )
        {
            // An unknown name, including any FUNC effect name, yields a new empty list rather than
            // null, so callers can iterate or add to the result without a null check.
            return new List<uint>();
        }

        CardFunc.AbstractFunc func = ((CardFunc.CreateFunc)CREATE_FUNCS[ name ]).Invoke();
        result = func.getTargetCardUids( scene, invoker, target, ignoreCardUids );

        return result;
    }

    #endregion

    #region PRIVATE

    /// <summary>
    /// Creates a new effect object per call and returns it only when init accepts the arguments.
    /// The default Hashtable compares string keys case-sensitively and the table mixes casings,
    /// such as "ReduceEvent" beside "healTurnHp", so a name must match its entry exactly or the
    /// effect is treated as unknown.
    /// </summary>
    private static CardFunc.AbstractFunc createFunc( string name, GameSceneRoot scene, ISceneUnit invoker,
                                                    CardFunc.Target target, string[] values, uint effectiveCardUid )
    {
        if ( ! CREATE_FUNCS.ContainsKey ( name ) )
        {
            return null;
        }
        CardFunc.AbstractFunc func = ((CardFunc.CreateFunc)CREATE_FUNCS[ name ]).Invoke();
        // The && means init is never called on a null object; a false from init discards the
        // instance, so the caller cannot tell a failed init from a missing name.
        if ( func != null && func.init( scene, invoker, target, values, effectiveCardUid ) )
        {
            return func;
        }
        return null;
    }

    /// <summary>
    /// Factories such as this one back CREATE_FUNCS. Returning a new instance every time gives each
    /// execution its own state, which lets Exec read result from the object it has just set up
    /// without interference from an earlier use of the same effect.
    /// </summary>
    private static CardFunc.AbstractFunc createSetEvent()
    {
        return new CardFunc.SetEvent();
    }

    private static CardFunc.AbstractFunc createOpenPoint()
    {
        return new CardFunc.OpenPoint();
    }

    private static CardFunc.AbstractFunc createOpenArea()
    {
        return new CardFunc.OpenArea();
    }

    private static CardFunc.AbstractFunc createTellOpenPoint()
    {
        return new TellOpenPoint();
    }

    private static CardFunc.AbstractFunc createAttack()
    {
        return new Attack();
    }

    private static CardFunc.AbstractFunc createNoConsumptionBurstAttack()
    {
        return new NoConsumptionBurstAttack();
    }

    private static CardFunc.AbstractFunc createRandomAttack()
    {
        return new RandomAttack();
    }

    private static CardFunc.AbstractFunc createRiskHpRatio()
    {
        return new RiskHpRatio();
    }

    private static CardFunc.AbstractFunc createBet()
    {
        return new Bet();
    }

    /// <summary>
    /// The four abandon keys also appear in USED_ONLY_ONCE_IN_BATTLE_FUNC, so renaming one of them
    /// means changing both that array and the CREATE_FUNCS entry.
    /// </summary>
    private static CardFunc.AbstractFunc createAbandonMoney()
    {
        return new AbandonMoney();
    }

    private static CardFunc.AbstractFunc createAbandonExp()
    {
        return new AbandonExp();
    }

    private static CardFunc.AbstractFunc createAbandonLuck()
    {
        return new AbandonLuck();
    }

    private static CardFunc.AbstractFunc createAbandonItem()
    {
        return new AbandonItem();
    }

    private static CardFunc.AbstractFunc createDebuff()
    {
        return new Debuff();
    }

    private static CardFunc.AbstractFunc createRiskDebuff()
    {
        return new RiskDebuff();
    }

    private static CardFunc.AbstractFunc createWeak()
    {
        return new Weak();
    }

    private static CardFunc.AbstractFunc createRiskRandomWeak()
    {
        return new RiskRandomWeak();
    }

    /// <summary>
    /// Registered under the key "lantern", so the effect name and the class name differ.
    /// </summary>
    private static CardFunc.AbstractFunc createTorchBuff()
    {
        return new TorchBuff();
    }

    /// <summary>
    /// Registered under the key "candleBuff".
    /// </summary>
    private static CardFunc.AbstractFunc createCandle()
    {
        return new Candle();
    }

    private static CardFunc.AbstractFunc createHealTurnHp()
    {
        return new HealTurnHp();
    }

    private static CardFunc.AbstractFunc createRecoveryDebuff()
    {
        return new RecoveryDebuff();
    }

    private static CardFunc.AbstractFunc createRecoveryHpDebuff()
    {
        return new RecoveryHpDebuff();
    }

    private static CardFunc.AbstractFunc createRecoveryLuckDebuff()
    {
        return new RecoveryLuckDebuff();
    }

    private static CardFunc.AbstractFunc createRecoveryActDebuff()
    {
        return new RecoveryActDebuff();
    }

    private static CardFunc.AbstractFunc createRecoverySealDebuff()
    {
        return new RecoverySealDebuff();
    }

    private static CardFunc.AbstractFunc createRecoveryAttrDebuff()
    {
        return new RecoveryAttrDebuff();
    }

    private static CardFunc.AbstractFunc createEnemyFaint()
    {
        return new EnemyFaint();
    }

    /// <summary>
    /// Registered as "addHpUpTasks". The SetEvent, SetDecoy, OpenPoint, HpUp, LuckUp, SealEli,
    /// HpDown and LuckDown entries all use keys of the form add...Tasks rather than the class name.
    /// </summary>
    private static CardFunc.AbstractFunc createHpUp()
    {
        return new HpUp();
    }

    private static CardFunc.AbstractFunc createHpDown()
    {
        return new HpDown();
    }

    private static CardFunc.AbstractFunc createLuckUp()
    {
        return new LuckUp();
    }

    private static CardFunc.AbstractFunc createLuckDown()
    {
        return new LuckDown();
    }

    private static CardFunc.AbstractFunc createShuffleCard()
    {
        return new ShuffleCard();
    }

    private static CardFunc.AbstractFunc createSetDecoy()
    {
        return new SetDecoy();
    }

    private static CardFunc.AbstractFunc createSealEli()
    {
        return new SealEli();
    }

    private static CardFunc.AbstractFunc createReduceEvent()
    {
        return new ReduceEvent();
    }

    private static CardFunc.AbstractFunc createReduceEventDebuff()
    {
        return new ReduceEventDebuff();
    }

    private static CardFunc.AbstractFunc createClearEvent()
    {
        return new ClearEvent();
    }

    private static CardFunc.AbstractFunc createDisableEvent()
    {
        return new DisableEvent();
    }

    private static CardFunc.AbstractFunc createDisableEventDebuff()
    {
        return new DisableEventDebuff();
    }

    /// <summary>
    /// Returns RemoveDungeonAttr, reached through the key "RemoveAttr".
    /// </summary>
    private static CardFunc.AbstractFunc createRemoveAttr()
    {
        return new RemoveDungeonAttr();
    }

    private static CardFunc.AbstractFunc createWaitForSeconds()
    {
        return new WaitForSeconds();
    }

    private static CardFunc.AbstractFunc createMotionJoy()
    {
        return new MotionJoy();
    }

    private static CardFunc.AbstractFunc createEffectCure()
    {
        return new EffectCure();
    }

    private static CardFunc.AbstractFunc createEffectRack()
    {
        return new EffectRack();
    }

    private static CardFunc.AbstractFunc createEffectBuff()
    {
        return new EffectBuff();
    }

    private static CardFunc.AbstractFunc createEffectReload()
    {
        return new EffectReload();
    }

    private static CardFunc.AbstractFunc createEffectTrapWeak()
    {
        return new EffectTrapWeak();
    }

    private static CardFunc.AbstractFunc createEffectTrapCancel()
    {
        return new EffectTrapCancel();
    }

    private static CardFunc.AbstractFunc createEffectEnemyWeak()
    {
        return new EffectEnemyWeak();
    }

    private static CardFunc.AbstractFunc createReloadRecover()
    {
        return new ReloadRecover();
    }

    private static CardFunc.AbstractFunc createTreasureDiscountUp()
    {
        return new TreasureDiscountUp();
    }

    private static CardFunc.AbstractFunc createHealHpMove()
    {
        return new HealHpMove();
    }

    private static CardFunc.AbstractFunc createDiscardAll()
    {
        return new DiscardAll();
    }

    /// <summary>
    /// The key is spelled "eraceDebuff", the same as the class, and callers must use that spelling.
    /// </summary>
    private static CardFunc.AbstractFunc createEraceDebuff()
    {
        return new EraceDebuff();
    }

    private static CardFunc.AbstractFunc createOccurDebuff()
    {
        return new OccurDebuff();
    }

    private static CardFunc.AbstractFunc createEnemyWeak()
    {
        return new EnemyWeak();
    }

    private static CardFunc.AbstractFunc createUpCritical()
    {
        return new UpCritical();
    }

    private static CardFunc.AbstractFunc createOccurCurse()
    {
        return new OccurCurse();
    }

    private static CardFunc.AbstractFunc createAvoidanceReload()
    {
        return new AvoidanceReload();
    }

    private static CardFunc.AbstractFunc createAvoidanceDebuff()
    {
        return new AvoidanceDebuff();
    }
    
    private static CardFunc.AbstractFunc createShortenReloadHandCard()
    {
        return new ShortenReloadHandCard();
    }

    private static CardFunc.AbstractFunc createShortenReloadWait()
    {
        return new ShortenReloadWait();
    }

    private static CardFunc.AbstractFunc createBonusLuck()
    {
        return new BonusLuck();
    }

    private static CardFunc.AbstractFunc createRiskLuck()
    {
        return new RiskLuck();
    }

    private static CardFunc.AbstractFunc createRiskLuckRatio()
    {
        return new RiskLuckRatio();
    }

    private static CardFunc.AbstractFunc createRiskLuckMaxRatio()
    {
        return new RiskLuckMaxRatio();
    }

    private static CardFunc.AbstractFunc createRiskReloadWaitCard()
    {
        return new RiskReloadWaitCard();
    }

    private static CardFunc.AbstractFunc createHpRatioDamage()
    {
        return new HpRatioDamage();
    }

    private static CardFunc.AbstractFunc createRiskSetHp()
    {
        return new RiskSetHp();
    }

    private static CardFunc.AbstractFunc createAttributeHalf()
    {
        return new AttributeHalf();
    }

    private static CardFunc.AbstractFunc createThrowHandCard()
    {
        return new ThrowHandCard();
    }

    private static CardFunc.AbstractFunc createForceShuffleCard()
    {
        return new ForceShuffleCard();
    }

    private static CardFunc.AbstractFunc createAllAttributeWeakAttack()
    {
        return new AllAttributeWeakAttack();
    }

    private static CardFunc.AbstractFunc createBuff()
    {
        return new Buff();
    }

    private static CardFunc.AbstractFunc createRemoveEnemyBurst()
    {
        return new RemoveEnemyBurst();
    }

    private static CardFunc.AbstractFunc createAttributeInvalidation()
    {
        return new AttributeInvalidation();
    }

    private static CardFunc.AbstractFunc createAttributeReflect()
    {
        return new AttributeReflect();
    }

    private static CardFunc.AbstractFunc createResqueRequest()
    {
        return new ResqueRequest();
    }

    private static CardFunc.AbstractFunc createHpAbsorptionAttack()
    {
        return new HpAbsorptionAttack();
    }

    private static CardFunc.AbstractFunc createInstantKill()
    {
        return new InstantKill();
    }

    private static CardFunc.AbstractFunc createAttributeAbsorption()
    {
        return new AttributeAbsorption();
    }

    private static CardFunc.AbstractFunc createLuckAttack()
    {
        return new LuckAttack();
    }

    private static CardFunc.AbstractFunc createEnemyEscape()
    {
        return new EnemyEscape();
    }

    private static CardFunc.AbstractFunc createActionCounterReset()
    {
        return new ActionCounterReset();
    }

    private static CardFunc.AbstractFunc createCardUseCounterResetByName()
    {
        return new CardUseCounterResetByName();
    }

    private static CardFunc.AbstractFunc createCardUseCounterResetByType()
    {
        return new CardUseCounterResetByType();
    }

    private static CardFunc.AbstractFunc createCardUseCounterResetByFuncName()
    {
        return new CardUseCounterResetByFuncName();
    }

    private static CardFunc.AbstractFunc createHeal()
    {
        return new Heal();
    }

    private static CardFunc.AbstractFunc createRiskSubMoney()
    {
        return new RiskSubMoney();
    }

    private static CardFunc.AbstractFunc createAddCardReloadWait()
    {
        return new AddCardReloadWait();
    }

    private static CardFunc.AbstractFunc createUpGrantDebuff()
    {
        return new UpGrantDebuff();
    }

    private static CardFunc.AbstractFunc createBonusAttr()
    {
        return new BonusAttr();
    }

    private static CardFunc.AbstractFunc createBonusBurst()
    {
        return new BonusBurst();
    }

    private static CardFunc.AbstractFunc createRemoveAssist()
    {
        return new RemoveAssist();
    }

    private static CardFunc.AbstractFunc createRandomBuff()
    {
        return new RandomBuff();
    }

    private static CardFunc.AbstractFunc createRandomDebuff()
    {
        return new RandomDebuff();
    }

    private static CardFunc.AbstractFunc createActionCounterSub()
    {
        return new ActionCounterSub();
    }

    private static CardFunc.AbstractFunc createCardUseCounterSubByName()
    {
        return new CardUseCounterSubByName();
    }

    private static CardFunc.AbstractFunc createCardUseCounterSubByType()
    {
        return new CardUseCounterSubByType();
    }

    private static CardFunc.AbstractFunc createCardUseCounterSubByFuncName()
    {
        return new CardUseCounterSubByFuncName();
    }

    private static CardFunc.AbstractFunc createBattleResultBonusMoney()
    {
        return new BattleResultBonusMoney();
    }

    private static CardFunc.AbstractFunc createBattleResultBonusExp()
    {
        return new BattleResultBonusExp();
    }

    private static CardFunc.AbstractFunc createBattleResultBonusLuck()
    {
        return new BattleResultBonusLuck();
    }

    private static CardFunc.AbstractFunc createStealMoney()
    {
        return new StealMoney();
    }

    private static CardFunc.AbstractFunc createStealLuck()
    {
        return new StealLuck();
    }

    private static CardFunc.AbstractFunc createStealCard()
    {
        return new StealCard();
    }

    private static CardFunc.AbstractFunc createForceClearBuff()
    {
        return new ForceClearBuff();
    }

    private static CardFunc.AbstractFunc createSubSkillHeal()
    {
        return new SubSkillHeal();
    }

    private static CardFunc.AbstractFunc createShortenReloadTime()
    {
        return new ShortenReloadTime();
    }

    /// <summary>
    /// Reads values[index] as an int. An index at or past the end, a null entry or text that
    /// int.TryParse rejects returns false with dst at 0, and int.TryParse here follows the current
    /// culture. For values {"3", "x"}, index 0 gives true and 3, index 1 gives false and 0, and
    /// index 5 gives false and 0.
    /// </summary>
    private static bool tryParseInt( string[] values, uint index, out int dst )
    {
        dst = 0;
        // values.Length is an int and index a uint, so both are widened to long before comparing,
        // and a very large index cannot wrap to a valid one.
        if ( values.Length <= index )
        {
            return false;
        }

        string str = values[ index ];
        if ( !int.TryParse( str, out dst ) )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The only public parser of the set. A minus sign, as in "-1", or a value above uint.MaxValue
    /// fails uint parsing and returns false with dst at 0.
    /// </summary>
    public static bool tryParseUInt( string[] values, uint index, out uint dst )
    {
        dst = 0;
        if ( values.Length <= index )
        {
            return false;
        }

        string str = values[ index ];
        if ( !uint.TryParse( str, out dst ) )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parses with the invariant culture, so '.' is the decimal point and ',' a group separator
    /// whatever the device locale. "1,234.5" gives 1234.5 and "2.5e1" gives 25, and a failed parse
    /// leaves dst at 0.
    /// </summary>
    private static bool tryParseFloat( string[] values, uint index, out float dst )
    {
        dst = 0.0f;
        if ( values.Length <= index )
        {
            return false;
        }

        string str = values[ index ];
        if ( !float.TryParse( str, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out dst ) )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// bool.TryParse accepts only the words true and false, in any letter case and with surrounding
    /// spaces; "1" or "yes" returns false with dst false.
    /// </summary>
    private static bool tryParseBool( string[] values, uint index, out bool dst )
    {
        dst = false;
        if ( values.Length <= index )
        {
            return false;
        }

        string str = values[ index ];
        if ( !bool.TryParse( str, out dst ) )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The generic constraints also admit value types that are not enums, such as int, so the
    /// assert checks at run time that E really is an enum. Enum.Parse matches member names
    /// case-sensitively and also accepts a numeric string, converting it to E even when no member
    /// has that value.
    /// </summary>
    private static bool tryParseEnum<E>( string[] values, uint index, out E dst ) where E : struct, IComparable, IFormattable, IConvertible
    {
        Type t = typeof( E );
        Sys.assert( t.IsEnum, "E is not Enum." );

        // dst must be assigned before the early return, so it starts at the enum's zero value,
        // which is what callers get for an index past the end.
        dst = default( E );
        if ( values.Length <= index )
        {
            return false;
        }

        string str = values[ index ];
        object obj = Enum.Parse( t, str );
        if ( obj == null )
        {
            return false;
        }
        // Enum.Parse returns a boxed value of the enum type t, which is E, so this unboxing cast
        // matches exactly.
        dst = (E)obj;
        return true;
    }

    // 定数.
    // 効果作れ名称、実体への参照.
    private static readonly Hashtable FUNC = new Hashtable
        {
            { "moveThroughAll", new EffectFunc( moveThroughAll ) },
            { "move", new EffectFunc( move ) },
            { "moveToTreasure", new EffectFunc( moveToTreasure ) },
            { "moveThroughEnemy", new EffectFunc( moveThroughEnemy ) },
            { "moveThroughEnemyAndStopTreasure", new EffectFunc( moveThroughEnemyAndStopTreasure ) },
            { "moveThroughTrap", new EffectFunc( moveThroughTrap ) },
            { "moveBeforeDanger", new EffectFunc( moveBeforeDanger ) },
            { "moveSwapHp", new EffectFunc( moveSwapHp ) },
            { "moveWarp", new EffectFunc( moveWarp ) }
        };


    // 定数.
    // 効果生成処理名称、実體への参照.
    private static readonly Hashtable CREATE_FUNCS = new Hashtable
        {
            { "addSetEventTasks", new CreateFunc( createSetEvent ) },
            { "addSetDecoyTasks", new CreateFunc( createSetDecoy ) },

            { "candleBuff", new CreateFunc( createCandle ) },

            { "addOpenPointTasks", new CreateFunc( createOpenPoint ) },
            { "OpenArea", new CreateFunc( createOpenArea ) },
            { "lantern", new CreateFunc( createTorchBuff ) },
            { "tellOpenPointInfo", new CreateFunc( createTellOpenPoint ) },

            { "ReduceEvent", new CreateFunc( createReduceEvent ) },
            { "ReduceEventDebuff", new CreateFunc( createReduceEventDebuff ) },
            { "ClearEvent", new CreateFunc( createClearEvent ) },
            { "DisableEvent", new CreateFunc( createDisableEvent ) },
            { "DisableEventDebuff", new CreateFunc( createDisableEventDebuff ) },
            { "RemoveAttr", new CreateFunc( createRemoveAttr ) },

            { "healTurnHp", new CreateFunc( createHealTurnHp ) },
            { "recoveryDebuff", new CreateFunc( createRecoveryDebuff ) },

            { "recoveryHpDebuff", new CreateFunc( createRecoveryHpDebuff ) },
            { "recoveryLuckDebuff", new CreateFunc( createRecoveryLuckDebuff ) },
            { "recoveryActDebuff", new CreateFunc( createRecoveryActDebuff ) },
            { "recoverySealDebuff", new CreateFunc( createRecoverySealDebuff ) },
            { "recoveryAttrDebuff", new CreateFunc( createRecoveryAttrDebuff ) },

            { "ShuffleCard", new CreateFunc( createShuffleCard ) },
            { "avoidanceReload", new CreateFunc( createAvoidanceReload ) },
            { "avoidanceDebuff", new CreateFunc( createAvoidanceDebuff ) },
            { "shortenReloadHandCard", new CreateFunc( createShortenReloadHandCard ) },

            { "reloadRecover", new CreateFunc( createReloadRecover ) },
            { "shortenReloadWait", new CreateFunc( createShortenReloadWait ) },

            { "treasureDiscountUp", new CreateFunc( createTreasureDiscountUp ) },
            { "healHpMove", new CreateFunc( createHealHpMove ) },

            { "addHpUpTasks", new CreateFunc( createHpUp ) },
            { "addLuckUpTasks", new CreateFunc( createLuckUp ) },
            { "bonusLuck", new CreateFunc( createBonusLuck ) },
            { "upCritical", new CreateFunc( createUpCritical ) },

            { "occurCurse", new CreateFunc( createOccurCurse ) },
            { "eraceDebuff", new CreateFunc( createEraceDebuff ) },
            { "discardAll", new CreateFunc( createDiscardAll ) },
            { "enemyFaint", new CreateFunc( createEnemyFaint ) },
            { "enemyWeak", new CreateFunc( createEnemyWeak ) },

            { "addSealEliTasks", new CreateFunc( createSealEli ) },
            { "addHpDownTasks", new CreateFunc( createHpDown ) },
            { "addLuckDownTasks", new CreateFunc( createLuckDown ) },
            { "occurDebuff", new CreateFunc( createOccurDebuff ) },

            { "resqueRequest", new CreateFunc( createResqueRequest ) },

            { "waitForSeconds", new CreateFunc( createWaitForSeconds ) },
            { "motionJoy", new CreateFunc( createMotionJoy ) },

            // 確定効果.
            { "effectCure", new CreateFunc( createEffectCure ) },
            { "effectRack", new CreateFunc( createEffectRack ) },
            { "effectBuff", new CreateFunc( createEffectBuff ) },
            { "effectReload", new CreateFunc( createEffectReload ) },
            { "effectTrapWeak", new CreateFunc( createEffectTrapWeak ) },
            { "effectTrapCancel", new CreateFunc( createEffectTrapCancel ) },
            { "effectEnemyWeak", new CreateFunc( createEffectEnemyWeak ) },

            { "attack", new CreateFunc( createAttack ) },
            { "noConsumptionBurstAttack", new CreateFunc( createNoConsumptionBurstAttack ) },
            { "randomAttack", new CreateFunc( createRandomAttack ) },
            { "allAttributeWeakAttack", new CreateFunc( createAllAttributeWeakAttack ) },
            { "hpRatioDamage", new CreateFunc( createHpRatioDamage ) },
            { "hpAbsorptionAttack", new CreateFunc( createHpAbsorptionAttack ) },

            { "bet", new CreateFunc( createBet ) },

            { "abandonMoney", new CreateFunc( createAbandonMoney ) },
            { "abandonExp", new CreateFunc( createAbandonExp ) },
            { "abandonLuck", new CreateFunc( createAbandonLuck ) },
            { "abandonItem", new CreateFunc( createAbandonItem ) },
            { "removeEnemyBurst", new CreateFunc( createRemoveEnemyBurst ) },

            { "riskReloadWaitCard", new CreateFunc( createRiskReloadWaitCard ) },
            { "throwHandCard", new CreateFunc( createThrowHandCard ) },
            { "forceShuffleCard", new CreateFunc( createForceShuffleCard ) },
            { "riskSubMoney", new CreateFunc( createRiskSubMoney ) },
            { "upGrantDebuff", new CreateFunc( createUpGrantDebuff ) },

            { "bonusAttr", new CreateFunc( createBonusAttr ) },
            { "bonusBurst", new CreateFunc( createBonusBurst ) },

            { "riskSetHp", new CreateFunc( createRiskSetHp ) },
            { "riskHpRatio", new CreateFunc( createRiskHpRatio ) },
            { "riskLuck", new CreateFunc( createRiskLuck ) },
            { "riskLuckRatio", new CreateFunc( createRiskLuckRatio ) },
            { "riskLuckMaxRatio", new CreateFunc( createRiskLuckMaxRatio ) },

            { "debuff", new CreateFunc( createDebuff ) },
            { "riskDebuff", new CreateFunc( createRiskDebuff ) },
            { "weak", new CreateFunc( createWeak ) },
            { "riskRandomWeak", new CreateFunc( createRiskRandomWeak ) },
            { "attributeHalf", new CreateFunc( createAttributeHalf ) },

            { "buff", new CreateFunc( createBuff ) },

            { "attributeInvalidation", new CreateFunc( createAttributeInvalidation ) },
            { "attributeReflect", new CreateFunc( createAttributeReflect ) },

            { "randomBuff", new CreateFunc( createRandomBuff ) },
            { "randomDebuff", new CreateFunc( createRandomDebuff ) },

            { "instantKill", new CreateFunc( createInstantKill ) },

            { "attributeAbsorption", new CreateFunc( createAttributeAbsorption ) },

            { "luckAttack", new CreateFunc( createLuckAttack ) },
            { "enemyEscape", new CreateFunc( createEnemyEscape ) },

            { "actionCounterReset", new CreateFunc( createActionCounterReset ) },
            { "cardUseCounterResetByName", new CreateFunc( createCardUseCounterResetByName ) },
            { "cardUseCounterResetByType", new CreateFunc( createCardUseCounterResetByType ) },
            { "cardUseCounterResetByFuncName", new CreateFunc( createCardUseCounterResetByFuncName ) },

            { "heal", new CreateFunc( createHeal ) },
            { "addCardReloadWait", new CreateFunc( createAddCardReloadWait ) },
            { "removeAssist", new CreateFunc( createRemoveAssist ) },

            { "actionCounterSub", new CreateFunc( createActionCounterSub ) },
            { "cardUseCounterSubByName", new CreateFunc( createCardUseCounterSubByName ) },
            { "cardUseCounterSubByType", new CreateFunc( createCardUseCounterSubByType ) },
            { "cardUseCounterSubByFuncName", new CreateFunc( createCardUseCounterSubByFuncName ) },

            { "battleResultBonusMoney", new CreateFunc( createBattleResultBonusMoney ) },
            { "battleResultBonusExp", new CreateFunc( createBattleResultBonusExp ) },
            { "battleResultBonusLuck", new CreateFunc( createBattleResultBonusLuck ) },

            { "stealMoney", new CreateFunc( createStealMoney ) },
            { "stealLuck", new CreateFunc( createStealLuck ) },
            { "stealCard", new CreateFunc( createStealCard ) },

            { "forceClearBuff", new CreateFunc( createForceClearBuff ) },

            { "subSkillHeal", new CreateFunc( createSubSkillHeal ) },
            { "shortenReloadTime", new CreateFunc( createShortenReloadTime ) }
        };

    #endregion
}
