/*
 * Abstract base for a battle unit's controller: it runs a per-unit task queue each frame, keeps a
 * shadow object under an attach point, and records hits and heals as value entries whose callbacks
 * change HP only when they are emitted. Buffs and debuffs are held in a grant plan and turn
 * reductions in a decrease plan; they reach the unit only when a cut-in task finishes or
 * forceUpdateTurnContinueEffect runs. A separate task list and a set of accumulators track risk
 * penalties until clearRisk resets them. Subclasses provide the scene objects and build their
 * cut-ins from the protected helpers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// init must run before any method that touches scene or effectSupporter, since both are set there.
/// </summary>
public abstract class AbstractBattleUnitController : IBattleController, ISceneUnit
{
    //--------------------------------------------------------------------------------
    //  abstracts
    //--------------------------------------------------------------------------------
    public abstract GameObject obj { get; }
    /// <summary>
    /// isLoaded is true only when both obj and this root are non-null.
    /// </summary>
    public abstract GameObject root { get; }
    public abstract Animator anim { get; }
    public abstract AbstractUnit unit { get; }
    /// <summary>
    /// removeEffects tests this with Unity's object-to-bool conversion, so a missing or destroyed
    /// receiver is skipped.
    /// </summary>
    public abstract AnimEventReceiver bodyReceiver { get; }

    /// <summary>
    /// Percentage of hpMax that pending damage must exceed before checkHealFaintByDamage rolls to
    /// wake a fainted unit.
    /// </summary>
    protected abstract uint getTryHealFaintDamageRate();
    /// <summary>
    /// Implementations add buff/debuff cut-in tasks to the given list and return true only if they
    /// added any; addAllConditionTasks combines the results.
    /// </summary>
    protected abstract bool addConditionTasks(TaskSystem.Tasks tasks);
    /// <summary>
    /// Same contract as addConditionTasks, for cut-ins that shorten existing effects.
    /// </summary>
    protected abstract bool addCureConditionTasks(TaskSystem.Tasks tasks);



    //--------------------------------------------------------------------------------
    //  consts
    //--------------------------------------------------------------------------------
    protected static readonly Vector3 SHADOW_ROT_OFFSET = new Vector3(90f, 0f, 0f);



    //--------------------------------------------------------------------------------
    //  enums
    //--------------------------------------------------------------------------------
    public enum RISK_TYPE
    {
        /// <summary>
        /// Bits of RISK_TYPE are set through setRiskType; several can be set at once.
        /// </summary>
        CONSUME,
        CONDITION,
        ABANDON,
        /// <summary>
        /// COUNT is the number of real members, not a risk kind.
        /// </summary>
        COUNT
    }



    //--------------------------------------------------------------------------------
    //  members
    //--------------------------------------------------------------------------------
    private TaskQueue _taskQ = new TaskQueue(null, null);

    private BattleScene _scene;

    /// <summary>
    /// Its unit field is set to this controller in init.
    /// </summary>
    private BattleEffectSupporter _effectSupporter = new BattleEffectSupporter();
    /// <summary>
    /// Pending hit and heal entries in arrival order. Order matters: risk damage is capped against
    /// the damage summed before it.
    /// </summary>
    private List<Battle2DEffectTask.ValueInfo> _effectValueInfos = new List<Battle2DEffectTask.ValueInfo>();
    private List<BattleAttr.ATTR> _effectAttrs = new List<BattleAttr.ATTR>();
    private List<AbstractUnit.CONDITION> _effectConditions = new List<AbstractUnit.CONDITION>();
    /// <summary>
    /// Buffs and debuffs waiting to be applied to unit; while a formation is running, some kinds
    /// are merged into an existing entry instead of appended.
    /// </summary>
    private List<AbstractUnit.AbstractTurnContinueEffectParam> _turnContinueEffectsOfGrantPlan = new List<AbstractUnit.AbstractTurnContinueEffectParam>();
    /// <summary>
    /// Turn reductions waiting to be applied, each as a negative turn change on delta.before.
    /// </summary>
    private List<AbstractUnit.ConditionDelta> _turnContinueEffectsOfDecreasePlan = new List<AbstractUnit.ConditionDelta>();
    /// <summary>
    /// Local transform snapshots filled by cachePause and replayed by restorePause.
    /// </summary>
    private List<PauseCacheData> _pauseCaches = new List<PauseCacheData>();

    private GameObject _shadowObj;
    private Transform _shadowAttatchObj;
    /// <summary>
    /// Switches addTurnContinueEffectOfGrantPlan between plain appending and merging.
    /// </summary>
    private bool _isRunningFormation;

    private EnumBit32<RISK_TYPE> _riskType = new EnumBit32<RISK_TYPE>();
    /// <summary>
    /// Kept apart from _taskQ: it runs only when executeRiskTask is called, never from update.
    /// </summary>
    private TaskSystem _riskTask = new TaskSystem(null, null);
    private uint _allRiskDamage;
    private uint _allRiskLuckDamage;
    private uint _allRiskSubMoney;
    private uint _allRiskReloadWait;
    private List<AbstractUnit.CONDITION> _allRiskConditions = new List<AbstractUnit.CONDITION>();
    private List<BattleAttr.ATTR> _allRiskAttrs = new List<BattleAttr.ATTR>();
    /// <summary>
    /// The four abandon flags start true, are set false by the matching addRiskAbandon method, and
    /// go back to true in clearRisk.
    /// </summary>
    private bool _riskAbandonMoney = true;
    private bool _riskAbandonExp = true;
    private bool _riskAbandonLuck = true;
    private bool _riskAbandonItem = true;
    /// <summary>
    /// Summed by addReceiveReloadWait and reset only by clearReceiveValues; clearRisk leaves it
    /// alone.
    /// </summary>
    private uint _receiveReloadWait;

    /// <summary>
    /// Entries used only for the log totals; forceDamage never fires their callbacks and the hit
    /// counters ignore them.
    /// </summary>
    private List<Battle2DEffectTask.ValueInfo> _logOnlyValueInfos = new List<Battle2DEffectTask.ValueInfo>();


    //--------------------------------------------------------------------------------
    //  accessors
    //--------------------------------------------------------------------------------
    public virtual bool isLoaded { get { return obj != null && root != null; } }
    
    public BattleScene scene { get { return _scene; } }
    public BattleEffectSupporter effectSupporter { get { return _effectSupporter; } } 
    /// <summary>
    /// Returns the live list, so callers that add or clear through it change the pending entries.
    /// </summary>
    public List<Battle2DEffectTask.ValueInfo> effectViewInfos { get { return _effectValueInfos; } }
    public List<BattleAttr.ATTR> effectAttrs { get { return _effectAttrs; } }
    public List<AbstractUnit.CONDITION> effectConditions { get { return _effectConditions; } }

    public bool isRunningFormation
    {
        get { return _isRunningFormation; }
        set { _isRunningFormation = value; }
    }

    public EnumBit32<RISK_TYPE> riskType { get { return _riskType; } }
    public uint allRiskDamage { get { return _allRiskDamage; } }
    public uint allRiskLuckDamage { get { return _allRiskLuckDamage; } }
    public uint allRiskSubMoney { get { return _allRiskSubMoney; } }
    public uint allRiskReloadWait { get { return _allRiskReloadWait; } }
    public List<AbstractUnit.CONDITION> allRiskConditions { get { return _allRiskConditions; } }
    public List<BattleAttr.ATTR> allRiskAttrs { get { return _allRiskAttrs; } }
    public bool riskAbandonMoney { get { return _riskAbandonMoney; } }
    public bool riskAbandonExp { get { return _riskAbandonExp; } }
    public bool riskAbandonLuck { get { return _riskAbandonLuck; } }
    public bool riskAbandonItem { get { return _riskAbandonItem; } }
    public uint receiveReloadWait { get { return _receiveReloadWait; } }



    //--------------------------------------------------------------------------------
    //  functions
    //--------------------------------------------------------------------------------
    public virtual void init(BattleScene scene)
    {
        _scene = scene;

        _effectSupporter.unit = this;
    }

    public virtual void update()
    {
        // Queued tasks run first, so the shadow reads the transforms as this frame's tasks left
        // them.
        _taskQ.execute();

        updateShadow();
    }

    public virtual void destroy() 
    { 
    }

    public virtual void onLoaded()
    {
    }





    public void addEffectAttr(BattleAttr.ATTR attr)
    {
        _effectAttrs.Add(attr);
    }

    public void clearEffectAttrs()
    {
        _effectAttrs.Clear();
    }


    public void addEffectCondition(AbstractUnit.CONDITION condition)
    {
        _effectConditions.Add(condition);
    }

    public void clearEffectConditions()
    {
        _effectConditions.Clear();
    }


    /// <summary>
    /// Wraps the value with the callback that applies it and returns the entry so the caller can
    /// keep a reference. Nothing happens to HP until the callback is invoked, for example by
    /// forceDamage.
    /// </summary>
    public Battle2DEffectTask.ValueInfo addEffectValueInfo(uint value, Battle2DEffectTask.ValueInfo.TYPE type, Action<Battle2DEffectTask.ValueInfo> emitCB)
    {
        Battle2DEffectTask.ValueInfo valueInfo = new Battle2DEffectTask.ValueInfo(value, type, emitCB);
        _effectValueInfos.Add(valueInfo);

        return valueInfo;
    }

    /// <summary>
    /// Sums only HP damage entries, with each risk entry capped by the damage before it; see
    /// getDamageValue.
    /// </summary>
    public uint getAllDamage()
    {
        return getAllDamage(_effectValueInfos);
    }

    public uint getAllHeal()
    {
        return getAllHeal(_effectValueInfos);
    }

    public List<uint> getDamages()
    {
        return getDamages(_effectValueInfos);
    }

    public List<uint> getHeals()
    {
        return getHeals(_effectValueInfos);
    }

    public uint getLogOnlyAllDamage()
    {
        return getAllDamage(_logOnlyValueInfos);
    }

    public uint getLogOnlyAllHeal()
    {
        return getAllHeal(_logOnlyValueInfos);
    }

    public List<uint> getLogOnlyDamages()
    {
        return getDamages(_logOnlyValueInfos);
    }

    public List<uint> getLogOnlyHeals()
    {
        return getHeals(_logOnlyValueInfos);
    }

    /// <summary>
    /// Counts every entry that is not an HP heal, so misses and debuffs are counted too.
    /// </summary>
    public int getReceiveAttackCnt()
    {
        return getValueInfoCount(valInfo => !valInfo.isHpHeal());
    }

    public int getReceiveHealAttackCnt()
    {
        return getValueInfoCount(valInfo => valInfo.isHpHeal());
    }

    /// <summary>
    /// Returns true at the first entry that is neither DEBUFF nor MISS. If all entries are debuffs
    /// or misses, it returns true only when their count equals the grant plan's count: two debuffs
    /// with two planned effects gives true, two misses with no plan gives false, and an empty list
    /// with an empty plan gives true.
    /// </summary>
    public bool isHitReceivedAttacks()
    {
        foreach (Battle2DEffectTask.ValueInfo valInfo in _effectValueInfos)
        {
            if (valInfo.type == Battle2DEffectTask.ValueInfo.TYPE.DEBUFF)
            {
                continue;
            }

            if (valInfo.type == Battle2DEffectTask.ValueInfo.TYPE.MISS)
            {
                continue;
            }

            return true;
        }

        if (_effectValueInfos.Count == _turnContinueEffectsOfGrantPlan.Count)
        {
            return true;
        }

        return false;
    }

    public bool isExistsCriticalDamage()
    {
        foreach (Battle2DEffectTask.ValueInfo valInfo in _effectValueInfos)
        {
            if (valInfo.type == Battle2DEffectTask.ValueInfo.TYPE.CRITICAL_DAMAGE)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// If the unit is not fainted, returns false with damage 0 and a null param. Otherwise both
    /// outputs are filled even when the result is false. Example: hpMax 1000 and a rate of 20 give
    /// allow 200; pending damage 250 exceeds it, so the result depends on simulateProbability
    /// called with the faint param's healFaintRate.
    /// </summary>
    public bool checkHealFaintByDamage(out uint damage, out AbstractUnit.ConditionParam faintParam)
    {
        damage = 0;
        faintParam = null;

        if (!unit.isCondition(AbstractUnit.CONDITION.FAINT))
        {
            return false;
        }

        damage = getAllDamage();

        faintParam = unit.getConditionParam(AbstractUnit.CONDITION.FAINT);

        // Computed in float, so the comparison with damage is a float comparison.
        float allow = unit.hpMax * getTryHealFaintDamageRate() * 0.01f;
        uint allowParcent = faintParam.healFaintRate;

        return (damage > allow) && MathExtension.simulateProbability(allowParcent);
    }


    public virtual void removeEffects()
    {
        if (bodyReceiver)
        {
            bodyReceiver.removeMarkingEffects();
        }

        _effectSupporter.stopEffects();
    }

    /// <summary>
    /// Cycles through the list: [A, B, C] returns A and leaves [B, C, A], so repeated calls return
    /// A, B, C, A and so on. An empty list returns NONE.
    /// </summary>
    public BattleAttr.ATTR selectAttr()
    {
        if (_effectAttrs == null || _effectAttrs.Count <= 0)
        {
            return BattleAttr.ATTR.NONE;
        }

        BattleAttr.ATTR attr = _effectAttrs[0];
        _effectAttrs.RemoveAt(0);
        _effectAttrs.Add(attr);

        return attr;
    }

    /// <summary>
    /// Cycles in the same way as selectAttr; an empty list returns NONE.
    /// </summary>
    public AbstractUnit.CONDITION selectCondition()
    {
        if (_effectConditions == null || _effectConditions.Count <= 0)
        {
            return AbstractUnit.CONDITION.NONE;
        }

        AbstractUnit.CONDITION condition = _effectConditions[0];
        _effectConditions.RemoveAt(0);
        _effectConditions.Add(condition);

        return condition;
    }


    /// <summary>
    /// Heal types are dropped and null is returned, so callers must handle a null entry. Other
    /// types get onDamage as their callback.
    /// </summary>
    public Battle2DEffectTask.ValueInfo receiveAttack(uint damage, Battle2DEffectTask.ValueInfo.TYPE type)
    {
        // HACK HP回復状態での回復攻撃時、エラー対策として追加。
        if (type == Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL ||
            type == Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL_IN_DISEASE) {
            return null;
        }

        return addEffectValueInfo(damage, type, onDamage);
    }
    

    /// <summary>
    /// While the unit has DISEASE the heal is still recorded, but with value 0 and the in-disease
    /// type, so onHeal adds nothing.
    /// </summary>
    public Battle2DEffectTask.ValueInfo receiveHeal(uint heal)
    {
        Battle2DEffectTask.ValueInfo.TYPE type = Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL;

        if (unit.isCondition(AbstractUnit.CONDITION.DISEASE))
        {
            type = Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL_IN_DISEASE;
            heal = 0;
        }

        return addEffectValueInfo(heal, type, onHeal);
    }


    /// <summary>
    /// The caller's callback decides what happens on emit; this class does not change HP for these
    /// entries.
    /// </summary>
    public Battle2DEffectTask.ValueInfo receiveLuckAttack(uint damage, Battle2DEffectTask.ValueInfo.TYPE type, Action<Battle2DEffectTask.ValueInfo> emitCB)
    {
        return addEffectValueInfo(damage, type, emitCB);
    }


    /// <summary>
    /// Outside a formation every effect is appended. During one, a DOWN_DAMAGE status merges into
    /// the first planned DOWN_DAMAGE entry, and any counter status merges into the first planned
    /// counter entry of any counter type. Everything else is appended.
    /// </summary>
    public void addTurnContinueEffectOfGrantPlan(AbstractUnit.AbstractTurnContinueEffectParam param)
    {
        // 行動中ではない場合はそのまま（直列に）付与
        if (!_isRunningFormation)
        {
            _turnContinueEffectsOfGrantPlan.Add(param);

            return;
        }


        // NOTE 行動中カウンタ等多重付与が不可能なバフ/デバフが来た場合（コンバート処理する）
        if (param.paramType == AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.STATUS)
        {
            AbstractUnit.ConditionParam now = param as AbstractUnit.ConditionParam;

            // 非クリテカル防御の場合
            if (now.type == AbstractUnit.CONDITION.DOWN_DAMAGE)
            {
                // Example: planned DOWN_DAMAGE with reduction 10 and turnMax 2, new one with 5 and
                // turnMax 3, gives reduction 15 and turns 3, with the critical invalidation taken
                // from the new one. If the new turnMax were smaller, only the reduction would
                // grow.
                foreach (AbstractUnit.AbstractTurnContinueEffectParam val in _turnContinueEffectsOfGrantPlan)
                {
                    if (val.paramType !=  AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.STATUS)
                    {
                        continue;
                    }

                    AbstractUnit.ConditionParam param2 = val as AbstractUnit.ConditionParam;

                    if (param2.type != AbstractUnit.CONDITION.DOWN_DAMAGE)
                    {
                        continue;
                    }

                    // NOTE コンバートする（非クリテカル防御のダメージ軽減幅は足す）
                    param2.values[0] += now.downDamageValue;

                    // NOTE 親ターン数の大きい方のターン数, クリティカル無効を優先する
                    if (param2.turnMax <= now.turnMax)
                    {
                        param2.values[1] = now.turnMax;
                        param2.values[2] = now.downDamageCriticalInvalidationValue;
                    }

                    // Returning here means the merged-in param itself is never stored.
                    return;
                }
            }

            // カウンター状態の場合
            else if (AbstractUnit.COUNTER_CONDITION.ContainsKey(now.type))
            {
                // Any counter type can absorb another, so the merged entry keeps its own type
                // while it takes the new attack bonus and, when the new turnMax is not smaller,
                // the new turns and probabilities.
                foreach (AbstractUnit.AbstractTurnContinueEffectParam val in _turnContinueEffectsOfGrantPlan)
                {
                    if (val.paramType !=  AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.STATUS)
                    {
                        continue;
                    }

                    AbstractUnit.ConditionParam param2 = val as AbstractUnit.ConditionParam;

                    // NOTE コンバート対象がカウンター状態でなければ次のループへ（カウンター状態はカウンター状態間でコンバートするため）
                    if (!AbstractUnit.COUNTER_CONDITION.ContainsKey(param2.type))
                    {
                        continue;
                    }


                    // NOTE コンバートする（カウンターの加算値は足す）
                    param2.values[0] += now.counterAtk;

                    // NOTE 親ターン数の大きい方のターン数, カウンター確率, クリティカル確率を優先する
                    if (param2.turnMax <= now.turnMax)
                    {
                        param2.values[1] = now.turnMax;
                        param2.values[2] = now.counterCriticalProbability;
                        param2.values[3] = now.counterProbability;
                    }

                    return;
                }
            }
        }


        // NOTE バッティングしない場合や、バッティングしてもコンバートしなかった場合はそのまま付与
        _turnContinueEffectsOfGrantPlan.Add(param);
    }


    /// <summary>
    /// Appended as is; duplicate deltas are not merged.
    /// </summary>
    public void addTurnContinueEffectOfDecreasePlan(AbstractUnit.ConditionDelta delta)
    {
        _turnContinueEffectsOfDecreasePlan.Add(delta);
    }


    /// <summary>
    /// Applies all pending entries at once, in order, instead of waiting for their effects. Each
    /// onDamage call caps risk damage against unit.hp as it stands when that entry fires.
    /// </summary>
    public void forceDamage()
    {
        if (effectViewInfos.Count > 0)
        {
            effectViewInfos.ForEach(damage => damage.emitCB(damage));
            effectViewInfos.Clear();

        }
    }

    /// <summary>
    /// Applies both plans straight to the unit without cut-ins, then empties them.
    /// </summary>
    public void forceUpdateTurnContinueEffect()
    {
        if (_turnContinueEffectsOfGrantPlan.Count > 0)
        {
            _turnContinueEffectsOfGrantPlan.ForEach(condition => unit.addTurnContinueEffect(condition));
            _turnContinueEffectsOfGrantPlan.Clear();
        }

        if (_turnContinueEffectsOfDecreasePlan.Count > 0)
        {
            _turnContinueEffectsOfDecreasePlan.ForEach(delta => unit.addTurnContinueEffectTurn(delta.before, -delta.dTurn));
            _turnContinueEffectsOfDecreasePlan.Clear();
        }
    }


    /// <summary>
    /// Builds a new list, but its items are the planned objects themselves, so changing them
    /// changes the plan.
    /// </summary>
    public List<AbstractUnit.ConditionParam> getConditionsOfGrantPlan()
    {
        List<AbstractUnit.ConditionParam> conditions = new List<AbstractUnit.ConditionParam>();

        foreach (AbstractUnit.AbstractTurnContinueEffectParam val in _turnContinueEffectsOfGrantPlan)
        {
            if (val.paramType !=  AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.STATUS)
            {
                continue;
            }

            AbstractUnit.ConditionParam param = val as AbstractUnit.ConditionParam;
            conditions.Add(param);
        }

        return conditions;
    }

    /// <summary>
    /// Shallow copy: the list is new, the deltas are shared.
    /// </summary>
    public List<AbstractUnit.ConditionDelta> getConditionsOfDecreasePlan()
    {
        return new List<AbstractUnit.ConditionDelta>(_turnContinueEffectsOfDecreasePlan);
    }

    public List<AbstractUnit.AttrParam> getAttrTolerancesOfGrantPlan()
    {
        List<AbstractUnit.AttrParam> attrTolerances = new List<AbstractUnit.AttrParam>();

        foreach (AbstractUnit.AbstractTurnContinueEffectParam val in _turnContinueEffectsOfGrantPlan)
        {
            if (val.paramType !=  AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE)
            {
                continue;
            }

            AbstractUnit.AttrParam param = val as AbstractUnit.AttrParam;
            attrTolerances.Add(param);
        }

        return attrTolerances;
    }


    public void addRiskTask(ITask task)
    {
        _riskTask.add(task);
    }

    public void executeRiskTask()
    {
        _riskTask.execute();
    }

    public bool isImposedRisk()
    {
        // True while any risk task is still queued.
        return !_riskTask.isEmpty;
    }

    public void setRiskType(RISK_TYPE riskType)
    {
        _riskType.up(riskType);
    }

    /// <summary>
    /// Resets risk bits and accumulators only; queued risk tasks and receiveReloadWait stay.
    /// </summary>
    public void clearRisk()
    {
        _riskType.clear();

        _allRiskDamage = 0;
        _allRiskLuckDamage = 0;
        _allRiskSubMoney = 0;
        _allRiskReloadWait = 0;
        _allRiskConditions.Clear();
        _allRiskAttrs.Clear();
        _riskAbandonMoney = true;
        _riskAbandonExp = true;
        _riskAbandonLuck = true;
        _riskAbandonItem = true;
    }

    public void addRiskDamage(uint value)
    {
        _allRiskDamage += value;
    }

    public void addRiskLuckDamage(uint value)
    {
        _allRiskLuckDamage += value;
    }

    public void addRiskSubMoney(uint value)
    {
        _allRiskSubMoney += value;
    }

    public void addRiskReloadWait(uint value)
    {
        _allRiskReloadWait = value;
    }

    /// <summary>
    /// Keeps each condition at most once.
    /// </summary>
    public void addRiskCondition(AbstractUnit.CONDITION value)
    {
        if (_allRiskConditions.Contains(value))
        {
            return;
        }

        _allRiskConditions.Add(value);
    }

    /// <summary>
    /// Keeps each attribute at most once.
    /// </summary>
    public void addRiskAttrs(BattleAttr.ATTR value)
    {
        if (_allRiskAttrs.Contains(value))
        {
            return;
        }

        _allRiskAttrs.Add(value);
    }

    public void addRiskAbandonMoney()
    {
        _riskAbandonMoney = false;
    }

    public void addRiskAbandonExp()
    {
        _riskAbandonExp = false;
    }

    public void addRiskAbandonLuck()
    {
        _riskAbandonLuck = false;
    }

    public void addRiskAbandonItem()
    {
        _riskAbandonItem = false;
    }

    public void clearReceiveValues()
    {
        _receiveReloadWait = 0;
    }

    public void addReceiveReloadWait(uint reloadWait)
    {
        _receiveReloadWait += reloadWait;
    }


    /// <summary>
    /// True when the pending HP damage reaches current HP, e.g. hp 100 with entries 60 and 40. Risk
    /// entries are capped so that, when earlier damage leaves HP above zero, they alone do not
    /// reach it.
    /// </summary>
    public bool isJustBeforeDead()
    {
        // 現在のHP値内でエフェクトが収まっているかの判定
        return getAllDamage() >= unit.hp;
    }


    /// <summary>
    /// Does nothing unless cachePause has filled the snapshot list; destroyed transforms are
    /// skipped.
    /// </summary>
    public void restorePause()
    {
        foreach (PauseCacheData cache in _pauseCaches)
        {
            cache.restorePause();
        }
    }


    public void addLogOnlyValueInfo(Battle2DEffectTask.ValueInfo valueInfo)
    {
        _logOnlyValueInfos.Add(valueInfo);
    }


    public void clearLogOnlyValueInfos()
    {
        _logOnlyValueInfos.Clear();
    }





    /// <summary>
    /// Both hooks always run because |= does not short-circuit. If either added a cut-in, the
    /// caller's list gets: slow the scene to 0.05, wait 0.5, play the cut-ins, restore speed 1.
    /// Otherwise nothing is added and false is returned.
    /// </summary>
    public virtual bool addAllConditionTasks(ITaskHolder tasks)
    {
        bool isCutIn  = false;

        TaskSystem.Tasks tasksCutIn = new TaskSystem.Tasks();

        isCutIn |= addConditionTasks(tasksCutIn);
        isCutIn |= addCureConditionTasks(tasksCutIn);

        if (!isCutIn)
        {
            return false;
        }


        // Set when the tasks are built, not when the slow-down task runs.
        scene.calcCutSpeedFlg = true;
        tasks.add(new Task(
            () =>
            {
                scene.cutSpeed = 0.05f;
            }
        ));

        tasks.add(new WaitTimeTask(0.5f));

        tasks.add(tasksCutIn);

        tasks.add(new Task(
            () =>
            {
                scene.cutSpeed = 1;
            }
        ));

        return true;
    }




    /// <summary>
    /// Queued tasks run from update through _taskQ.execute.
    /// </summary>
    protected void addTasks(params ITask[] tasks)
    {
        _taskQ.add(tasks);
    }

    protected void addTasks(TaskSystem.Tasks tasks)
    {
        _taskQ.add(tasks);
    }


    /// <summary>
    /// Helper for subclass overrides of addConditionTasks. The debuff cut-in is added before the
    /// buff cut-in, then a final task applies the whole grant plan. It returns true whenever the
    /// plan is non-empty, even if no entry is a buff or debuff and no cut-in is added.
    /// </summary>
    protected bool addConditionTasks(TaskSystem.Tasks tasks, BattleScene.AddConditionCutInTasks addBuffTasksDelegate, BattleScene.AddConditionCutInTasks addDebuffTasksDelegate, GameObject buffTarget, GameObject debuffTarget, Action onFinishedBuff, Action onFinishedDebuff)
    {
        if (_turnContinueEffectsOfGrantPlan.Count <= 0)
        {
            return false;
        }

        List<AbstractUnit.AbstractTurnContinueEffectParam> buffs = new List<AbstractUnit.AbstractTurnContinueEffectParam>();
        List<AbstractUnit.AbstractTurnContinueEffectParam> debuffs = new List<AbstractUnit.AbstractTurnContinueEffectParam>();

        _turnContinueEffectsOfGrantPlan.ForEach(
            effect =>
            {
                // An effect marked as both buff and debuff is shown only with the buffs; one
                // marked as neither gets no cut-in but is still applied by the final task.
                if (effect.isBuff)
                {
                    buffs.Add(effect);

                    return;
                }

                if (effect.isDebuff)
                {
                    debuffs.Add(effect);

                    return;
                }
            }
        );

        addConditionTasks(tasks, addDebuffTasksDelegate, debuffs, false, debuffTarget, onFinishedDebuff);
        addConditionTasks(tasks, addBuffTasksDelegate, buffs, true, buffTarget, onFinishedBuff);

        // Reads the plan when the task runs, so effects planned after this call but before then
        // are applied too.
        tasks.Add(
            new Task(
                () =>
                {
                    foreach (AbstractUnit.AbstractTurnContinueEffectParam condition in _turnContinueEffectsOfGrantPlan)
                    {
                        unit.addTurnContinueEffect(condition);
                    }

                    _turnContinueEffectsOfGrantPlan.Clear();
                }
            )
        );

        return true;
    }


    /// <summary>
    /// Hands the scene three callbacks: a condition check, a setup that fills the cure cut-in, and
    /// a finish handler. A waiting task then holds the list until the cut-in ends and applies the
    /// turn reductions.
    /// </summary>
    protected bool addCureConditionTasks(TaskSystem.Tasks tasks, GameObject target)
    {
        if (_turnContinueEffectsOfDecreasePlan.Count <= 0)
        {
            return false;
        }

        // Starts true so the wait ends at once unless the condition callback runs while the plan
        // is non-empty; the finish callback sets it true again.
        bool isEnd = true;

        // Taken when the tasks are built, so the cut-in color comes from this delta even if the
        // plan changes later.
        AbstractUnit.ConditionDelta firstEffect = _turnContinueEffectsOfDecreasePlan.First();

        scene.addConditionCureCutInTasks(
            tasks,
            () =>
            {
                bool ret = _turnContinueEffectsOfDecreasePlan.Count > 0;
                if (ret)
                {
                    isEnd = false;
                }
                
                return ret;
            },
            cutInObj =>
            {
                CockpitConditionCureCutIn conditionCureCutIn = cutInObj.GetComponent<CockpitConditionCureCutIn>();
                Sys.assert(conditionCureCutIn != null, "BattleUnit addCureConditionTasks CutIn Component is null.");

                Color color = firstEffect.before.categoryColor;

                // Snapshot taken when the setup callback runs, not when this method is called.
                AbstractUnit.ConditionDelta[] conditionDeltas = _turnContinueEffectsOfDecreasePlan.ToArray();

                conditionCureCutIn.setCutInInfo(conditionDeltas, color, target);
            },
            () =>
            {
                isEnd = true;
            }
        );


        tasks.Add(
            new Task(
                null,
                () =>
                {
                    // The wait reports RUNNING while isEnd is false; the next delegate applies
                    // every queued delta as a negative turn change and empties the plan.
                    if (isEnd)
                    {
                        return TaskSystem.RESULT.FINISHED;
                    }

                    return TaskSystem.RESULT.RUNNING;
                },
                () =>
                {
                    foreach (AbstractUnit.ConditionDelta delta in _turnContinueEffectsOfDecreasePlan)
                    {
                        unit.addTurnContinueEffectTurn(delta.before, -delta.dTurn);
                    }

                    _turnContinueEffectsOfDecreasePlan.Clear();
                }
            )
        );

        return true;
    }

    protected void clearConditionPlans()
    {
        _turnContinueEffectsOfGrantPlan.Clear();
        _turnContinueEffectsOfDecreasePlan.Clear();
    }


    /// <summary>
    /// Child transforms are stored depth-first with each node after its descendants, and the root
    /// is added last, so restorePause puts back leaves before their parents.
    /// </summary>
    protected void cachePause()
    {
        _pauseCaches.Clear();

        cachePauseProc(obj.transform);
        _pauseCaches.Add(new PauseCacheData(obj.transform));
    }

    protected void cachePauseProc(Transform target)
    {
        foreach (Transform child in target)
        {
            cachePauseProc(child);
            _pauseCaches.Add(new PauseCacheData(child));
        }
    }


    /// <summary>
    /// Does nothing unless a shadow is attached. The shadow is hidden while the attach point's
    /// world y is below 0 and shown otherwise, calling SetActive only when the state changes. It
    /// keeps x and z rotation from SHADOW_ROT_OFFSET, follows the attach point's local yaw, and
    /// sits at its local x and z with y fixed at 1.
    /// </summary>
    protected void updateShadow()
    {
        if (_shadowObj != null && _shadowAttatchObj != null)
        {
            if (_shadowAttatchObj.transform.position.y < 0.0f && _shadowObj.activeSelf)
            {
                _shadowObj.SetActive(false);
            }else if (_shadowAttatchObj.transform.position.y >= 0.0f && !_shadowObj.activeSelf)
            {
                _shadowObj.SetActive(true);
            }

            _shadowObj.transform.localEulerAngles = new Vector3(SHADOW_ROT_OFFSET.x,
                                                                _shadowAttatchObj.transform.localEulerAngles.y,
                                                                SHADOW_ROT_OFFSET.z);

            _shadowObj.transform.localPosition = new Vector3(_shadowAttatchObj.localPosition.x,
                                                             1.0f,
                                                             _shadowAttatchObj.localPosition.z);
        }
    }

    protected void attachShadow(GameObject shadowObj, Transform shadowAttatchObj)
    {
        _shadowObj = shadowObj;
        _shadowAttatchObj = shadowAttatchObj;
    }

    /// <summary>
    /// After this, updateShadow leaves the shadow object as it is.
    /// </summary>
    protected void dettachShadow()
    {
        if (_shadowObj == null)
        {
            return;
        }

        _shadowAttatchObj = null;
        _shadowObj = null;
    }

    protected Color getEffectColor()
    {
        return _effectSupporter.getEffectColor();
    }


    protected virtual Dictionary<string, System.Action> createAnimEventCBTable()
    {
        return new Dictionary<string, System.Action>();
    }


    /// <summary>
    /// Keys must be boxed SCENE_STATE values and values boxed ints, or the casts throw. rnd runs
    /// from 0 to total inclusive, so the first key iterated gets one extra chance: weights A 1 and
    /// B 3 give rnd 0..4, with 0–1 choosing A and 2–4 choosing B. Hashtable order is not defined,
    /// so which key gets the extra chance is not fixed. If every weight is 0, the first key is
    /// returned.
    /// </summary>
    protected BattleScene.SCENE_STATE decideStateWithWeight(Hashtable stateList)
    {
        int total = 0;
        foreach (object key in stateList.Keys)
        {
            total += (int)stateList[key];
        }

        int rnd = UnityEngine.Random.Range(0, total + 1);
        int sum = 0;

        foreach (BattleScene.SCENE_STATE ret in stateList.Keys)
        {
            sum += (int)stateList[ret];
            if (rnd <= sum)
            {
                return ret;
            }
        }

        // Reached only for an empty table; INIT is returned after the assert.
        Sys.assert(false, "It is something wrong value in weight.");
        return BattleScene.SCENE_STATE.INIT;
    }


    //--------------------------------------------------------------------------------
    //  helpers
    //--------------------------------------------------------------------------------
    private void onDamage(Battle2DEffectTask.ValueInfo valueInfo)
    {
        // A MISS plays a sound, and subHp still runs, but getDamageValue gives 0 for any entry
        // that is not HP damage.
        if (valueInfo.type == Battle2DEffectTask.ValueInfo.TYPE.MISS)
        {
            // 音を鳴らす
            SoundManager.getInstance().playSE(SoundDef.SE_BATTLE_PLAYER.HIT_MISS);
        }

        unit.subHp(getDamageValue(valueInfo));
    }


    /// <summary>
    /// allDamage is the damage already counted before this entry. It defaults to 0, so
    /// forceDamage's per-entry calls compare against live HP.
    /// </summary>
    private uint getDamageValue(Battle2DEffectTask.ValueInfo valueInfo, uint allDamage = 0)
    {
        if (!valueInfo.isHpDamage())
        {
            return 0;
        }

        uint damage = valueInfo.value;

        if (valueInfo.type == Battle2DEffectTask.ValueInfo.TYPE.RISK_DAMAGE)
        {
            // Example: hp 100 and earlier damage 70 leave 30, so a risk entry of 50 becomes 29 and
            // HP stays above zero.
            uint remainHp = (uint)Mathf.Max((int)(unit.hp - allDamage), 0);

            // リスクダメージではHP残量は 0にならない
            damage = (uint)Mathf.Min(damage, remainHp - 1);
        }

        return damage;
    }


    private void onHeal(Battle2DEffectTask.ValueInfo valueInfo)
    {
        unit.addHp(valueInfo.value);
    }


    private uint getAllHeal(List<Battle2DEffectTask.ValueInfo> valueInfos)
    {
        uint allHeal = 0;

        valueInfos.ForEach(
            valueInfo =>
            {
                if (!valueInfo.isHpHeal())
                {
                    return;
                }

                allHeal += valueInfo.value;
            }
        );

        return allHeal;
    }

    private List<uint> getDamages(List<Battle2DEffectTask.ValueInfo> valueInfos)
    {
        List<uint> damages = new List<uint>();

        uint allDamage = 0;

        valueInfos.ForEach(
            valueInfo =>
            {
                if (!valueInfo.isHpDamage())
                {
                    return;
                }

                // The running total makes each risk entry see the damage listed before it.
                uint damage = getDamageValue(valueInfo, allDamage);
                allDamage += damage;

                damages.Add(damage);
            }
        );

        return damages;
    }


    private uint getAllDamage(List<Battle2DEffectTask.ValueInfo> valueInfos)
    {
        uint allDamage = 0;

        valueInfos.ForEach(info =>
        {
            if (!info.isHpDamage())
            {
                return;
            }

            allDamage += getDamageValue(info, allDamage);
        }
        );

        return allDamage;
    }

    private List<uint> getHeals(List<Battle2DEffectTask.ValueInfo> valueInfos)
    {
        List<uint> heals = new List<uint>();

        valueInfos.ForEach(
            valueInfo =>
            {
                if (!valueInfo.isHpHeal())
                {
                    return;
                }

                heals.Add(valueInfo.value);
            }
        );

        return heals;
    }


    /// <summary>
    /// Counts only _effectValueInfos; log-only entries are never included.
    /// </summary>
    int getValueInfoCount(Func<Battle2DEffectTask.ValueInfo, bool> isEnabled)
    {
        int cnt = 0;
        
        _effectValueInfos.ForEach(
            valInfo =>
            {
                if (!isEnabled(valInfo))
                {
                    return;
                }

                cnt++;
            }
        );

        return cnt;
    }





    /// <summary>
    /// Local position, scale and rotation of one transform, captured when it is constructed.
    /// </summary>
    private class PauseCacheData
    {
        private Transform _target;

        private Vector3 _pos;
        private Vector3 _scale;
        private Quaternion _rotate;


        public PauseCacheData(Transform target)
        {
            _target = target;

            _pos = target.localPosition;
            _scale = target.localScale;
            _rotate = target.localRotation;
        }

        public void restorePause()
        {
            // Unity's overloaded == also treats a destroyed transform as null, so destroyed
            // objects are skipped.
            if (_target == null)
            {
                return;
            }

            _target.localPosition = _pos;
            _target.localScale = _scale;
            _target.localRotation = _rotate;
        }

    }





    /// <summary>
    /// Adds one cut-in for the given list plus a task that waits for it and then calls onFinished
    /// if one was given. The isEnd handling matches addCureConditionTasks. It returns false without
    /// adding anything when the list is empty.
    /// </summary>
    private bool addConditionTasks(TaskSystem.Tasks tasks, BattleScene.AddConditionCutInTasks addConditionTasksDelegate, List<AbstractUnit.AbstractTurnContinueEffectParam> conditions, bool isBuff, GameObject target, Action onFinished)
    {
        if (conditions.Count <= 0)
        {
            return false;
        }

        bool isEnd = true;

        AbstractUnit.AbstractTurnContinueEffectParam firstEffect = conditions.First();

        addConditionTasksDelegate(
            tasks,
            () =>
            {
                bool ret = conditions.Count > 0;
                if (ret)
                {
                    isEnd = false;
                }
                
                return ret;
            },
            cutInObj =>
            {
                CockpitConditionCutIn conditionCutIn = cutInObj.GetComponent<CockpitConditionCutIn>();
                Sys.assert(conditionCutIn != null, "conditionCutIn is null.");

                AbstractUnit.AbstractTurnContinueEffectParam[] parameters = conditions.ToArray();
                // Color, description and turn count shown on the cut-in come from the first effect
                // only.
                Color color = firstEffect.categoryColor;
                string desc = firstEffect.battleDesc;
                string turn = firstEffect.turnMax.ToString();
                
                conditionCutIn.setCutInInfo(parameters, isBuff, color, target, desc, turn);
            },
            () =>
            {
                isEnd = true;
            }
        );

        tasks.Add(
            new Task(
                null,
                () =>
                {
                    if (isEnd)
                    {
                        return TaskSystem.RESULT.FINISHED;
                    }

                    return TaskSystem.RESULT.RUNNING;
                },
                () =>
                {
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }
            )
        );

        return true;
    }

}
