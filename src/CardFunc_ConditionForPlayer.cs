/*
 * Card effects that change unit conditions. It has condition effects that only choose a condition
 * and a target kind, a group that cures debuffs on players, enemy faint and weak effects that also
 * open the enemy's map point for a time, and effects that shorten reload on hand cards. The
 * AbstractFunc subclasses split their work across init, which parses the card values; addPreTasks,
 * which queues animations; updateData, which changes game state; and addPostTasks, which queues
 * follow-up presentation. The RecoveryDebuff subclasses differ only in the debuff group they write
 * into the values before the shared parsing runs.
 */
using System.Collections.Generic;
using UnityEngine;
using dungeon = GameMainDungeon;

/// <summary>
/// カードイベント一覧
/// </summary>
public static partial class CardFunc
{
    /// <summary>
    /// Applies the HEAL_HP_TURN condition to unit targets. All its behaviour comes from
    /// ConditionBase, set up only by the two fields assigned in the constructor.
    /// </summary>
    private class HealTurnHp : ConditionBase
    {
        //----- method -----
        public HealTurnHp()
        {
            condition = AbstractUnit.CONDITION.HEAL_HP_TURN;
            selTarget = CONDITION_TARGET.UNIT;
        }
    }

    /// <summary>
    /// Cures debuffs from the HP group. Only the value written at index 1 differs from the other
    /// RecoveryDebuff subclasses.
    /// </summary>
    private class RecoveryHpDebuff : RecoveryDebuff
    {
        public RecoveryHpDebuff() : base()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            // Overwrites the kind slot with the HP debuff group so that RecoveryDebuff.init parses
            // it as _kind. Whatever the card data held at index 1 is replaced, and the caller's
            // array is changed in place.
            values[1] = ((uint)AbstractUnit.DEBUFF.HP).ToString();

            return base.init(scene, invoker, target, values, effectiveCardUid);
        }
    }

    private class RecoveryLuckDebuff : RecoveryDebuff
    {
        public RecoveryLuckDebuff() : base()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            // Same as the HP variant, but selects the LUCK debuff group.
            values[1] = ((uint)AbstractUnit.DEBUFF.LUCK).ToString();

            return base.init(scene, invoker, target, values, effectiveCardUid);
        }
    }

    private class RecoveryActDebuff : RecoveryDebuff
    {
        public RecoveryActDebuff() : base()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            // Same as the HP variant, but selects the ACT debuff group.
            values[1] = ((uint)AbstractUnit.DEBUFF.ACT).ToString();

            return base.init(scene, invoker, target, values, effectiveCardUid);
        }
    }

    private class RecoverySealDebuff : RecoveryDebuff
    {
        public RecoverySealDebuff() : base()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            // Same as the HP variant, but selects the SEAL debuff group.
            values[1] = ((uint)AbstractUnit.DEBUFF.SEAL).ToString();

            return base.init(scene, invoker, target, values, effectiveCardUid);
        }
    }

    /// <summary>
    /// Shared cure logic. values[0] is the turn count and values[1] is the debuff kind. Kind 0
    /// means every debuff turn effect in the player's snapshot, and any other kind selects a group
    /// from AbstractUnit.DEBUFF_CONDITION_LIST.
    /// </summary>
    private class RecoveryDebuff : AbstractFunc
    {
        //----- field -----
        private uint _kind;
        private uint _turn;

        //----- method -----
        public RecoveryDebuff()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            // Base init runs first, and on failure neither the turn count nor the kind is read.
            if(!base.init(scene, invoker, target, values, effectiveCardUid))
            {
                return false;
            }

            // Index 0 is the turn count. A failed parse makes init fail before the kind is read.
            if (!tryParseUInt(values, 0, out _turn))
            {
                return false;
            }

            if (!tryParseUInt(values, 1, out _kind))
            {
                return false;
            }

            return true;
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var units = target.units;
            // With no target units no pre tasks are queued and false is returned.
            if (units == null || units.Count <= 0)
            {
                return false;
            }

            var taskResult = new TaskQueue();
            // The builder task is queued instead of building the per-unit effects now, so each
            // player's conditions are read when the queue reaches it. The parallel effects it
            // creates are appended to the same queue, so they play after it.
            taskResult.add(new Task(() =>
            {
                TaskSystem parallelTasks = new TaskSystem();
                foreach (var sceneUnit in units)
                {
                    var taskOne = new TaskQueue();
                    if(addUnitRecoveryEffTasks(taskOne, sceneUnit))
                    {
                        parallelTasks.add(taskOne);
                    }
                }

                // When no target produced any effect, nothing is appended and the queue ends after
                // the builder task.
                if(parallelTasks.isEmpty)
                {
                    return;
                }
                else
                {
                    taskResult.add(parallelTasks);
                }
            }));

            tasks.add(taskResult);
            
            return true;
        }
        
        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var units = target.units;
            if (units == null || units.Count <= 0)
            {
                return;
            }

            foreach (var sceneUnit in units)
            {
                var realPlayer = sceneUnit as GameMainRealPlayerUnit;
                if(realPlayer == null)
                {
                    continue;
                }

                // Hands _kind, cast to CONDITION, and _turn, cast to int, to the character's
                // addConditionTurn. Only targets that cast to GameMainRealPlayerUnit get here.
                realPlayer.chara.addConditionTurn((AbstractUnit.CONDITION)_kind, (int)_turn);
            }
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var units = target.units;
            if (units == null || units.Count <= 0)
            {
                return false;
            }

            // Icon refresh tasks for every real-player target run in parallel. When none of them
            // produced a task, nothing is added and false is returned.
            TaskSystem parallelTasks = new TaskSystem();
            foreach (var sceneUnit in units)
            {
                var realPlayer = sceneUnit as GameMainRealPlayerUnit;
                if (realPlayer == null)
                {
                    continue;
                }

                var taskOne = new TaskQueue();
                if (realPlayer.addUpdateRequestIconTasks(taskOne))
                {
                    parallelTasks.add(taskOne);
                }
                
            }

            if (parallelTasks.isEmpty)
            {
                return false;
            }

            tasks.add(parallelTasks);
            

            return true;
        }

        /// <summary>
        /// Builds one unit's cure presentation into tasks and reports whether anything was added.
        /// Units that are not AbstractPlayerController add nothing. Player controllers that are not
        /// GameMainPlayer get only the joy animation and arrow effects. A GameMainPlayer also gets
        /// a cut-in for one chosen condition, but only if one qualifies.
        /// </summary>
        private bool addUnitRecoveryEffTasks(ITaskHolder tasks, ISceneUnit unit)
        {
            var player = unit as AbstractPlayerController;
            if (player == null)
            {
                return false;
            }

            var mine = unit as GameMainPlayer;
            if (mine == null)
            {
                return addPlayerRecoveryActTasks(tasks, player);
            }

            var conditions = getTargetConditions(mine);
            // Orders the candidates with the most remaining turns first. On a tie, two conditions
            // compare by type and two attribute tolerances by attribute; any other pair compares
            // by paramType. Example: a condition with 5 turns left sorts before one with 2 turns,
            // whatever their types.
            conditions.Sort((a, b) =>
            {
                var result = b.restTurn.CompareTo(a.restTurn);   //残ターン数の多いもの優先
                if (result != 0)
                {
                    return result;
                }

                if (a.paramType == AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION
                    && b.paramType == AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION)
                {

                    var ac = a as AbstractUnit.ConditionParam;
                    var bc = b as AbstractUnit.ConditionParam;
                    if(ac != null && bc != null)
                    {
                        return ac.type.CompareTo(bc.type);
                    }
                }

                
                if (a.paramType == AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE
                    && b.paramType == AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE)
                {
                    var aa = a as AbstractUnit.AttrParam;
                    var ba = b as AbstractUnit.AttrParam;
                    if (aa != null && ba != null)
                    {
                        return aa.attr.CompareTo(ba.attr);
                    }
                }

                return a.paramType.CompareTo(b.paramType);
            });

            var restTurnParam = null as AbstractUnit.AbstractTurnContinueEffectParam;
            // Picks the first sorted entry that is not FEAR. Example: FEAR with 5 turns and
            // another condition with 3 turns sort as [FEAR, other], so the 3-turn one is chosen.
            // If FEAR is the only entry, nothing is chosen.
            foreach (var param in conditions)
            {
                if (param.paramType == AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION)
                {
                    var cond = param as AbstractUnit.ConditionParam;
                    if (cond.type == AbstractUnit.CONDITION.FEAR)
                    {
                        continue;
                    }

                }

                restTurnParam = param;
                break;
            }

            //回復するものがなければ終了
            if (restTurnParam == null)
            {
                // With nothing to cure, even the joy animation is skipped and false is returned.
                return false;
            }

            addPlayerRecoveryActTasks(tasks, player);
            // Only the chosen entry is shown in the cut-in, together with this card's turn count.
            mine.addConditionCureCutInTasks(tasks, new List<AbstractUnit.AbstractTurnContinueEffectParam>() { restTurnParam }, _turn, Color.white, null);

            // Refreshes the effect at the player's current map point once the cut-in tasks before
            // it have run.
            tasks.add(new Task(() =>
            {
                mine.updateEffectPointWithCondition(mine.chara.dungeon.pointId);
            }));
            
            return true;
        }

        private bool addPlayerRecoveryActTasks(ITaskHolder tasks, AbstractPlayerController player)
        {
            // If the act animation can't be queued, the arrow and shot effects are skipped too and
            // false is returned.
            if(!player.addActTasks(tasks, AbstractPlayerController.FLAGED_ANIM.JOY, 0.0f))
            {
                return false;
            }

            var em = EffectManager.getInstance();
            // The arrow effect is emitted when the task runs, at the player's transform as it is
            // at that moment.
            tasks.add(new Task(() =>
            {
                em.emitByName(PathDef.PACK_TYPE.EFFECT, "ef_f_arrow/ef_f_arrow_up", player.obj.transform);
                return;
            }));

            tasks.add(new OneShotEffectTask(PathDef.PACK_TYPE.EFFECT, "ef_f_target_shot/ef_f_target_shot_bufu", player.obj.transform));

            return true;
        }

        private List<AbstractUnit.AbstractTurnContinueEffectParam> getTargetConditions(GameMainPlayer player)
        {
            // Reads the player's condition snapshot. Kind 0 returns the snapshot's debuff turn
            // effects as given. Other kinds return only the conditions of that debuff group that
            // are present in the snapshot, in the group list's order. The caller sorts the result
            // afterwards.
            var snapShot = player.chara.playerDungeon.getPlayerConditionSnapShot();
            if (_kind == 0)
            {
                return snapShot.getDebuffTurnContinueEffects();
            }

            List<AbstractUnit.AbstractTurnContinueEffectParam> restTurnParams = new List<AbstractUnit.AbstractTurnContinueEffectParam>();
            var sortedConditions = snapShot.conditions.ToSortedDictionary();
            var conditionTypes = (AbstractUnit.CONDITION[])AbstractUnit.DEBUFF_CONDITION_LIST[(AbstractUnit.DEBUFF)_kind];
            foreach(AbstractUnit.CONDITION conditionType in conditionTypes)
            {
                if(!sortedConditions.ContainsKey(conditionType))
                {
                    continue;
                }

                restTurnParams.Add(sortedConditions[conditionType]);
            }

            return restTurnParams;
        }
        
    }

    private class RecoveryAttrDebuff : AbstractFunc
    {
        //----- method -----
        public RecoveryAttrDebuff()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            return base.init(scene, invoker, target, values, effectiveCardUid);
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return false;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return true;
        }
    }

    private class EnemyFaint : ConditionBase
    {
        //----- method -----
        public EnemyFaint()
        {
            condition = AbstractUnit.CONDITION.FAINT;
            selTarget = CONDITION_TARGET.ENEMY;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            base.updateData(scene, invoker, target);

            // After the base applies FAINT, each enemy target refreshes its point's real-player
            // state. Unless the point is already force-opened, the point then opens for
            // LIMIT_OPEN_TIME.
            foreach (var sceneUnit in _units)
            {
                var enemyUnit = sceneUnit as GameMainEnemyUnit;
                if(enemyUnit == null)
                {
                    continue;
                }

                enemyUnit.point.updateRealPlayerProd();

                if (enemyUnit.point.isForceOpened())
                {
                    continue;
                }

                enemyUnit.point.limitOpen(LIMIT_OPEN_TIME, false);
            }
        }
    }

    private class EnemyWeak : ConditionBase
    {
        //----- method -----
        public EnemyWeak()
        {
            condition = AbstractUnit.CONDITION.WEAK;
            selTarget = CONDITION_TARGET.ENEMY;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            base.updateData(scene, invoker, target);

            //一時的に開く
            _units.ForEach(sceneUnit =>
            {
                var enemyUnit = sceneUnit as GameMainEnemyUnit;
                if (enemyUnit == null)
                {
                    return;
                }
                if (enemyUnit.point.isForceOpened())
                {
                    return;
                }
                enemyUnit.point.limitOpen(LIMIT_OPEN_TIME, false);
            });
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            if (_units == null || _units.Count <= 0)
            {
                return false;
            }

            _units.ForEach(sceneUnit =>
            {
                var enemyUnit = sceneUnit as GameMainEnemyUnit;
                if (enemyUnit == null)
                {
                    return;
                }

                // Effects play only for enemies whose point is currently open; enemies on closed
                // points get none.
                if (!enemyUnit.point.isOpened())
                {
                    return;
                }

                var em = EffectManager.getInstance();
                tasks.Add(new Task(() =>
                {
                    em.emitByName(PathDef.PACK_TYPE.EFFECT, "ef_f_arrow/ef_f_arrow_down", enemyUnit.obj.transform);
                }));
                tasks.Add(new Task(() =>
                {
                    // The target shot is tinted magenta through the effect's AbstractEffect
                    // component once it has been emitted.
                    em.emitByName(PathDef.PACK_TYPE.EFFECT, "ef_f_target_shot/ef_f_target_shot_e", enemyUnit.obj.transform, (eff) =>
                    {
                        eff.GetComponent<AbstractEffect>().setColor(Color.magenta);
                    });
                }));
            });
            // The one-second wait is added once, after the loop. It is added even when no enemy
            // was open, because only an empty _units list returns early.
            tasks.Add(new WaitTimeTask(1.0f));

            return true;
        }
    }

    private class UpCritical : ConditionBase
    {
        public UpCritical()
        {
            condition = AbstractUnit.CONDITION.UP_CRITICAL;
            selTarget = CONDITION_TARGET.UNIT;
        }
    }

    private class OccurCurse : ConditionBase
    {
        public OccurCurse()
        {
            condition = AbstractUnit.CONDITION.CURSE;
            selTarget = CONDITION_TARGET.UNIT;
        }
    }

    private class AvoidanceReload : ConditionBase
    {
        public AvoidanceReload()
        {
            condition = AbstractUnit.CONDITION.AVOIDANCE_RELOAD;
            selTarget = CONDITION_TARGET.UNIT;
        }
    }

    private class ShortenReloadHandCard : AbstractFunc
    {
        //----- field -----
        uint _turn;

        //----- method -----
        public ShortenReloadHandCard()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            if (!base.init(scene, invoker, target, values, effectiveCardUid))
            {
                return false;
            }

            // values[0] is the number of turns that each hand card's reload is shortened by. Init
            // fails if it can't be parsed.
            if (!tryParseUInt(values, 0, out _turn))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects the uids of all non-null cards in the invoker's current character's hand,
        /// walking card type and then the inner grouping. PRIZE cards and any uid in ignoreCardUids
        /// are left out. An invoker that is not a GameMainPlayer gives an empty list.
        /// </summary>
        public override List<uint> getTargetCardUids(GameSceneRoot scene, ISceneUnit invoker, Target target, List<uint> ignoreCardUids = null)
        {
            var result = new List<uint>();
            var mine = invoker as GameMainPlayer;
            if (mine == null)
            {
                return result;
            }
            // The hand is read from the invoker's current character, not from the target units.
            PlayerCharacter pc = mine.player.getCurrentPlayerCharacter();

            var handCards = pc.playerDungeon.getHandCards();
            foreach (var handCard in handCards)
            {
                if (handCard.Key == PossessionCard.TYPE.PRIZE) //報酬は除去
                {
                    continue;
                }
                foreach (var cards in handCard.Value)
                {
                    foreach (var possessionCard in cards.Value)
                    {
                        if (possessionCard == null)
                        {
                            continue;
                        }
                        if (ignoreCardUids != null && ignoreCardUids.Contains(possessionCard.data.uid))
                        {
                            continue;
                        }
                        result.Add(possessionCard.data.uid);
                    }
                }
            }

             return result;
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return false;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            //対象が不正であればリターン
            var units = target.units;
            if (units == null || units.Count <= 0)
            {
                return;
            }

            units.ForEach(sceneUnit =>
            {
                var player = sceneUnit as GameMainPlayer;
                if (player == null)
                {
                    return;
                }
                PlayerCharacter pc = player.chara;
                // The uid list comes from the invoker's hand for each target and is looked up in
                // that target's own character. Cards the target doesn't hold fail the lookup and
                // are skipped.
                var uids = getTargetCardUids(scene, invoker, target);
                foreach (var cardUid in uids)
                {
                    var card = pc.findPosCard(cardUid);
                    if(card == null)
                    {
                        continue;
                    }
                    // Each card that was found gets _turn added through addNextReloadOff.
                    card.addNextReloadOff(_turn);
                }
            });
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return true;
        }
    }

    private partial class ShortenReloadWait : AbstractFunc
    {
        //----- field -----
        private uint _turn;

        //----- method -----
        public ShortenReloadWait()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            if (!base.init(scene, invoker, target, values, effectiveCardUid))
            {
                return false;
            }

            // values[0] gives the turn count. Init fails when index 0 can't be parsed.
            if (!tryParseUInt(values, 0, out _turn))
            {
                return false;
            }

            return true;
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return false;
        }
    }
}
