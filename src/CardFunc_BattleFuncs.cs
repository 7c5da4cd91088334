/*
 * Defines battle card effects as nested classes of CardFunc. Each class parses its parameters from
 * string values and acts in hitAction. Risk subclasses do not act at once. Their hitAction first
 * calls onCacheRisk to compute and register the cost on the invoker's controller, then sets the
 * risk type and queues a Task whose callback runs riskAction later, so values cached at hit time
 * are the ones riskAction uses. The other classes act immediately: luck attacks, debuffs, buffs
 * and tolerance grants on targets or the invoker, hand-card discards, assist removal, enemy-state
 * flags, and resets of action and card-use counters held in the player's dungeon state. Several
 * init overrides bind scene or dungeon objects up front and return false when the scene or invoker
 * is not of the needed kind.
 */
using System;
using UnityEngine;

/**
 * カード効果の用途ごとにクラスを分けている。関数名は基本的にCommon.BATTLE_FUNC_TYPEの名前となる。
 */
public static partial class CardFunc
{
	/// <summary>
	/// 運値を対象のキャラクターから減算し、残り全てをダメージとして与える。
	/// </summary>
	private partial class LuckAttack : SpecialAttack
	{
		/// <summary>
		/// For every target unit, the damage starts from _atk cast to uint and may be raised by a
		/// critical roll. It is passed to receiveLuckAttack together with onLuckDamage, which later
		/// subtracts the displayed value from the player's luck. Each target, and finally the
		/// invoker, is tagged with _attr for effect display.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			AbstractBattleUnitController invokerCtrl = invoker as AbstractBattleUnitController;
            BattlePlayer player = null;

            foreach (AbstractBattleUnitController enemyCtrl in target.units)
            {
                // The target is stored in the _player field because onLuckDamage has no other way
                // to know whose luck to reduce. A target that is not a BattlePlayer ends the whole
                // method at once, so the remaining targets and the invoker's attribute tag are
                // skipped.
                player = enemyCtrl as BattlePlayer;
                _player = player;
                if (_player == null) return;

                uint dmg = (uint)_atk;

                // クリティカル判定
                Battle2DEffectTask.ValueInfo.TYPE type = Battle2DEffectTask.ValueInfo.TYPE.LUCK_DAMAGE;
                if (invoker.unit.isCritical(_criticalProbability))
                {
                    type = Battle2DEffectTask.ValueInfo.TYPE.LUCK_CRITICAL_DAMAGE;
                    // A critical hit scales the damage by CRITICAL_DAMAGE_RATE and rounds any
                    // fraction up with Ceil before the cast back to uint. It also switches the
                    // displayed value type to the critical variant.
                    dmg = (uint)Mathf.Ceil(dmg * CRITICAL_DAMAGE_RATE);
                }
                enemyCtrl.receiveLuckAttack(dmg, type, onLuckDamage);

				enemyCtrl.addEffectAttr(_attr);
			}

			// 攻撃者にも属性をつける
			invokerCtrl.addEffectAttr(_attr);
		}


		/// <summary>
		/// Callback handed to receiveLuckAttack. It reads _player when it runs, so it acts on
		/// whichever player hitAction assigned last. It subtracts the value carried by the effect
		/// info rather than the locally computed dmg.
		/// </summary>
		void onLuckDamage(Battle2DEffectTask.ValueInfo valueInfo)
		{
            _player.chara.subLuck(valueInfo.value);
		}
	}



	/// <summary>
	/// リスク属性
	/// </summary>
	private abstract class Risk : AbstractBattleFunc
	{
		/// <summary>
		/// Category registered through setRiskType when the card hits; each subclass here returns a
		/// fixed value.
		/// </summary>
		public abstract AbstractBattleUnitController.RISK_TYPE riskType { get; }
		/// <summary>
		/// Deferred effect run by the queued Task; its return value becomes the task's result.
		/// </summary>
		protected abstract TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target);


		/// <summary>
		/// Order matters here. onCacheRisk runs before the task is queued, so any value it
		/// computes, such as RiskHpRatio's damage, is fixed from the unit's state at hit time and
		/// read later by riskAction. The lambda captures scene, invoker and target, so riskAction
		/// sees the same objects.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			// ターン終了時に実行させるため、ここでは発動準備のみ行う
			onCacheRisk(scene, invoker, target);

			// The invoker is expected to be an AbstractBattleUnitController, since risk type and
			// task are stored on it.
			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.setRiskType(riskType);
			ctrl.addRiskTask(new Task(null, () =>
			{
				return riskAction(scene, invoker, target);
			}, null));
		}


		/// <summary>
		/// A miss queues nothing, so no risk cost applies.
		/// </summary>
		protected override void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target) { }


		/// <summary>
		/// Hook for subclasses to precompute and register the risk on the controller before the
		/// task is queued; the base does nothing.
		/// </summary>
		protected virtual void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target) { }
	}


	/// <summary>
	/// HP設定。
	/// </summary>
	private class RiskSetHp : Risk
	{
		/// <summary>
		/// HP value written as-is to the invoker's unit when the risk fires.
		/// </summary>
		uint _value;


		public override AbstractBattleUnitController.RISK_TYPE riskType { get { return AbstractBattleUnitController.RISK_TYPE.CONSUME; } }


		/// <summary>
		/// Needs one unsigned value at index 0; a parse failure rejects the card data.
		/// </summary>
		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _value)) return false;

			return true;
		}


		/// <summary>
		/// Sets HP to the fixed value regardless of current or maximum HP, and produces no damage
		/// display.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			AbstractUnit unit = invoker.unit;
			unit.setHp(_value);

			return TaskSystem.RESULT.SUCCESS;
		}
	}


	/// <summary>
	/// 現在HPからの割合ダメージを受ける。
	/// </summary>
	private class RiskHpRatio : Risk
	{
		/// <summary>
		/// Percentage of maximum HP, parsed from index 0; 30 means 30 percent.
		/// </summary>
		uint _ratio;

		/// <summary>
		/// Damage computed at hit time by onCacheRisk and applied later by riskAction.
		/// </summary>
		uint _damage;


		public override AbstractBattleUnitController.RISK_TYPE riskType { get { return AbstractBattleUnitController.RISK_TYPE.CONSUME; } }


		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _ratio)) return false;

			return true;
		}


		/// <summary>
		/// Applies the cached damage as a risk-damage hit on the invoker. It does not recompute, so
		/// HP changes between hit and task execution do not alter the amount.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.receiveAttack(_damage, Battle2DEffectTask.ValueInfo.TYPE.RISK_DAMAGE);

			return TaskSystem.RESULT.SUCCESS;
		}


		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			AbstractUnit unit = invoker.unit;

			// Floors hpMax times the ratio percent: hpMax 200 with _ratio 30 gives 60.
			_damage = (uint)Mathf.FloorToInt(unit.hpMax * _ratio * 0.01f);

			// Caps the damage so the unit keeps 1 HP: with hp 50 and a computed 60, the damage
			// becomes 49.
			if (unit.hp <= _damage) _damage = unit.hp - 1;


			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			// Registers the amount on the controller at hit time, ahead of the queued task.
			ctrl.addRiskDamage(_damage);
		}
	}


	/// <summary>
	/// 運勢を減らす。
	/// </summary>
	private class RiskLuck : Risk
	{
		/// <summary>
		/// Fixed luck amount subtracted when the risk fires.
		/// </summary>
		uint _value;
		

		public override AbstractBattleUnitController.RISK_TYPE riskType { get { return AbstractBattleUnitController.RISK_TYPE.CONSUME; } }


		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _value)) return false;

			return true;
		}


		/// <summary>
		/// The invoker must be a BattlePlayer, because luck is read from its chara.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			BattlePlayer player = invoker as BattlePlayer;
			player.chara.subLuck(_value);

			return TaskSystem.RESULT.SUCCESS;
		}


		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);


			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			// Registers the same fixed amount that riskAction subtracts later.
			ctrl.addRiskLuckDamage(_value);
		}
	}


	/// <summary>
	/// 運勢を減らす。
	/// </summary>
	private class RiskLuckRatio : Risk
	{
		/// <summary>
		/// Percentage of luck to take, parsed from index 0.
		/// </summary>
		protected uint _ratio;
		/// <summary>
		/// Luck amount computed in onCacheRisk and subtracted by riskAction.
		/// </summary>
		protected uint _value;


		public override AbstractBattleUnitController.RISK_TYPE riskType { get { return AbstractBattleUnitController.RISK_TYPE.CONSUME; } }


		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _ratio)) return false;

			return true;
		}


		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			BattlePlayer player = invoker as BattlePlayer;
			player.chara.subLuck(_value);

			return TaskSystem.RESULT.SUCCESS;
		}


		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			BattlePlayer player = invoker as BattlePlayer;

			// Uses current luck at hit time: luck 80 with _ratio 25 gives floor(20.0) = 20.
			_value = (uint)Mathf.FloorToInt((float)player.chara.luck * _ratio * 0.01f);


			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.addRiskLuckDamage(_value);
		}
	}


	/// <summary>
	/// 運勢を減らす。
	/// </summary>
	private class RiskLuckMaxRatio : RiskLuckRatio
	{
		/// <summary>
		/// Replaces the parent computation instead of extending it. Base is not called, so _value
		/// comes only from luckMax and is registered once. Example: luckMax 150 with _ratio 10
		/// gives 15, even if current luck is lower.
		/// </summary>
		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			BattlePlayer player = invoker as BattlePlayer;

			_value = (uint)Mathf.FloorToInt((float)player.chara.luckMax * _ratio * 0.01f);


			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.addRiskLuckDamage(_value);
		}
	}


	/// <summary>
	/// 次の戦闘報酬を賭ける。
	/// </summary>
	private class Bet : AbstractBattleFunc
	{
		/// <summary>
		/// Stake parsed from index 0; the BONUS_BURST bonus is added onto this field on hit.
		/// </summary>
		uint _betVal;


		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _betVal)) return false;

			return true;
		}


		/// <summary>
		/// Acts at once rather than through a queued risk task. The stake, increased by the
		/// invoker's bonusBurstValue while BONUS_BURST is active, is recorded on the unit with
		/// addRiskBet. Example: a stake of 100 with a bonus of 50 records 150.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			AbstractUnit invokerUnit = invoker.unit;

			if (invoker.unit.isCondition(AbstractUnit.CONDITION.BONUS_BURST))
			{
				uint upBetMoney = invoker.unit.getConditionParam(AbstractUnit.CONDITION.BONUS_BURST).bonusBurstValue;
				_betVal += upBetMoney;
			}

			invokerUnit.addRiskBet(_betVal);
		}

		protected override void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target) { }
	}


	private abstract class AbandonBattleResult : Risk
	{
		/// <summary>
		/// Bound in init; each subclass's riskAction turns off one gettable flag on it.
		/// </summary>
		protected EnemyBattle _enemyBattle;


		/// <summary>
		/// All abandon effects share the ABANDON risk type.
		/// </summary>
		public override AbstractBattleUnitController.RISK_TYPE riskType { get { return AbstractBattleUnitController.RISK_TYPE.ABANDON; } }


		/// <summary>
		/// Setup fails unless base init succeeds, the scene is a BattleScene and that scene has an
		/// enemyBattle. After that, subclasses can use _enemyBattle without checks.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
		{
			if (!base.init(scene, invoker, target, values, effectiveCardUid)) return false;

			BattleScene battleScene = scene as BattleScene;
			if (battleScene == null) return false;
			_enemyBattle = battleScene.enemyBattle;
			if (_enemyBattle == null) return false;

			return true;
		}


		/// <summary>
		/// Takes no parameters; any values given are ignored.
		/// </summary>
		protected override bool parseValue(string[] values)
		{
			return true;
		}
	}

	/// <summary>
	/// 戦闘後のお金を放棄する。
	/// </summary>
	private class AbandonMoney : AbandonBattleResult
	{
		/// <summary>
		/// Turns off gettableMoney on the bound battle when the queued task runs. onCacheRisk has
		/// already registered the abandon on the invoker's controller at hit time.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_enemyBattle.gettableMoney = false;

			return TaskSystem.RESULT.SUCCESS;
		}

		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.addRiskAbandonMoney();
		}
	}


	/// <summary>
	/// 戦闘後の経験値を放棄する。
	/// </summary>
	private class AbandonExp : AbandonBattleResult
	{
		/// <summary>
		/// Same pattern as AbandonMoney, applied to gettableExp.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_enemyBattle.gettableExp = false;

			return TaskSystem.RESULT.SUCCESS;
		}


		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.addRiskAbandonExp();
		}
	}


	/// <summary>
	/// 戦闘後の運勢を放棄する。
	/// </summary>
	private class AbandonLuck : AbandonBattleResult
	{
		/// <summary>
		/// Same pattern as AbandonMoney, applied to gettableLuck.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_enemyBattle.gettableLuck = false;

			return TaskSystem.RESULT.SUCCESS;
		}


		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.addRiskAbandonLuck();
		}
	}


	/// <summary>
	/// 戦闘後のアイテムを放棄する。
	/// </summary>
	private class AbandonItem : AbandonBattleResult
	{
		/// <summary>
		/// Same pattern as AbandonMoney, applied to gettableItem.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_enemyBattle.gettableItem = false;

			return TaskSystem.RESULT.SUCCESS;
		}


		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			ctrl.addRiskAbandonItem();
		}
	}


	/// <summary>
	/// 状態異常化効果。
	/// </summary>
	private abstract class ConditionAction : SpecialAction
	{
		/// <summary>
		/// Looked up from master data in parseValue. Subclasses read its kind for display and pass
		/// it to addConditionProc.
		/// </summary>
		protected MasterConditionSpec.ConditionSpecDetail _conditionSpecDetail;
		protected uint _groupId;
		protected uint _no;
		/// <summary>
		/// Chance passed to addConditionProc; Debuff may raise it, clamped at 100.
		/// </summary>
		protected uint _grantRate;


		/// <summary>
		/// Expects four values: condition kind at 0, group id at 1, number at 2 and grant rate at
		/// 3. The first three key the lookup in the master condition spec held by the DataManager
		/// singleton.
		/// </summary>
		protected override bool parseValue(string[] values)
		{
			AbstractUnit.CONDITION condition = AbstractUnit.CONDITION.NONE;
			if (!tryParseEnum(values, 0, out condition)) return false;
			if (!tryParseUInt(values, 1, out _groupId)) return false;
			if (!tryParseUInt(values, 2, out _no)) return false;
			if (!tryParseUInt(values, 3, out _grantRate)) return false;
			_conditionSpecDetail = SingletonBase<DataManager>.getInstance().masterConditionSpec.get(_groupId, condition, _no);
			return true;
		}
	}



	/// <summary>
	/// デバフ状態異常化。
	/// </summary>
	private class Debuff : ConditionAction
	{
		/// <summary>
		/// For each target that does not pass its random debuff avoidance, the condition is tried
		/// with the grant rate. A zero-damage DEBUFF hit is shown only when addConditionProc
		/// reports success. The effect icon for the condition kind is added to every target,
		/// avoided or not, and then to the invoker.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
            foreach (AbstractBattleUnitController enemyCtrl in target.units)
            {
                if (!enemyCtrl.unit.checkRandomAvoidanceDebuff())
                {
                    if (invoker.unit.isCondition(AbstractUnit.CONDITION.UP_GRANT_DEBUFF))
                    {
                        uint upGrantDebuff = invoker.unit.getConditionParam(AbstractUnit.CONDITION.UP_GRANT_DEBUFF).upGrantDebuffRate;
                        // Raises the field itself, not a local copy: 60 plus a bonus of 50 gives
                        // 110, which is clamped to 100.
                        _grantRate += upGrantDebuff;
                        _grantRate = System.Math.Min(_grantRate, 100);
                    }
                    if (addConditionProc(enemyCtrl, _conditionSpecDetail, _grantRate))
                    {
                        enemyCtrl.receiveAttack(0, Battle2DEffectTask.ValueInfo.TYPE.DEBUFF);
                    }
                }
                enemyCtrl.addEffectCondition(_conditionSpecDetail.kind);
            }

			AbstractBattleUnitController inovkerCtrl = invoker as AbstractBattleUnitController;
			inovkerCtrl.addEffectCondition(_conditionSpecDetail.kind);
		}
	}


	/// <summary>
	/// デバフ状態異常化 リスク版。基本的に呪いの札にしか使わない。
	/// </summary>
	private class RiskDebuff : Debuff
	{
		/// <summary>
		/// Does not apply the debuff to targets. It registers the condition on the invoker and
		/// queues a task that applies the condition to the invoker itself when run. The task then
		/// shows a zero-damage DEBUFF hit whether or not the condition took hold.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			// ターン終了時に実行させるため、ここでは発動準備のみ行う
			onCacheRisk(scene, invoker, target);

			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			battleInvoker.setRiskType(AbstractBattleUnitController.RISK_TYPE.CONDITION);

			battleInvoker.addRiskTask(new Task(null, () =>
			{
				addConditionProc(battleInvoker, _conditionSpecDetail, _grantRate);
				battleInvoker.receiveAttack(0, Battle2DEffectTask.ValueInfo.TYPE.DEBUFF);
				return TaskSystem.RESULT.SUCCESS;
			}, null));
		}


		/// <summary>
		/// Not an override, since Debuff does not derive from Risk; it only registers the condition
		/// kind on the invoker's controller.
		/// </summary>
		protected void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			battleInvoker.addRiskCondition(_conditionSpecDetail.kind);
		}
	}

	/// <summary>
	/// 弱体化効果。
	/// </summary>
	private class Weak : AbstractToleranceFunc
	{
		/// <summary>
		/// Every call resets the tolerance to WEAKNESS before looping. Targets that pass random
		/// debuff avoidance are skipped entirely, and the others receive weakness to _attr with
		/// isArousal false.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_tolerance = BattleAttr.TOLERANCE.WEAKNESS;
            bool isArousal = false;
            foreach (AbstractBattleUnitController enemyCtrl in target.units)
            {
                if (enemyCtrl.unit.checkRandomAvoidanceDebuff()) continue;
                if (invoker.unit.isCondition(AbstractUnit.CONDITION.UP_GRANT_DEBUFF))
                {
                    uint upGrantDebuff = invoker.unit.getConditionParam(AbstractUnit.CONDITION.UP_GRANT_DEBUFF).upGrantDebuffRate;
                    _grantRate += upGrantDebuff;
                    _grantRate = System.Math.Min(_grantRate, 100);
                }

				addAttrToleranceProc(enemyCtrl, _attr, _tolerance, _effectTurn, _isRepeatableEffect, _grantRate, isArousal);
			}
		}
	}



	/// <summary>
	/// 弱体化効果 リスク属性版。
	/// </summary>
	private class RiskRandomWeak : Risk
	{
		/// <summary>
		/// Chosen randomly in onCacheRisk and reused by riskAction.
		/// </summary>
		BattleAttr.ATTR _attr;
		/// <summary>
		/// Only weakness is applied; nothing here changes this value.
		/// </summary>
		BattleAttr.TOLERANCE _tolerance = BattleAttr.TOLERANCE.WEAKNESS;
		uint _effectTurn;
		bool _isRepeatableEffect;
		uint _grantRate;


		public override AbstractBattleUnitController.RISK_TYPE riskType { get { return AbstractBattleUnitController.RISK_TYPE.CONDITION; } }


		/// <summary>
		/// Unlike AbstractToleranceFunc, no attribute is parsed: index 0 is the turn count, 1 the
		/// repeatable flag and 2 the grant rate.
		/// </summary>
		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _effectTurn)) return false;
			if (!tryParseBool(values, 1, out _isRepeatableEffect)) return false;
			if (!tryParseUInt(values, 2, out _grantRate)) return false;

			return true;
		}


		/// <summary>
		/// Applies the weakness to the invoker itself, using the attribute picked at hit time.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			// 興奮属性に対する効果ではないので、falseを渡す
			bool isArousal = false;

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			addAttrToleranceProc(ctrl, _attr, _tolerance, _effectTurn, _isRepeatableEffect, _grantRate, isArousal);

			return TaskSystem.RESULT.SUCCESS;
		}


		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;

			// Random.Range with int arguments excludes the upper bound, so the index runs from 1
			// to Length - 1 and the element at index 0 of the GetValues array is never chosen.
			// With five values, indexes 1 to 4 are possible.
			System.Array attrs = System.Enum.GetValues(typeof(BattleAttr.ATTR));
			int randomIndex = UnityEngine.Random.Range(1, attrs.Length);
			_attr = (BattleAttr.ATTR)attrs.GetValue(randomIndex);
			// The chosen attribute is registered on the controller at hit time, before the task
			// applies it.
			ctrl.addRiskAttrs(_attr);
		}
	}


	/// <summary>
	/// 演舞属性を付与する耐性化処理の基底クラス。
	/// </summary>
	private abstract class AbstractToleranceFunc : AbstractBattleFunc
	{
		/// <summary>
		/// Filled by parseValue, except _tolerance, which each subclass assigns in hitAction before
		/// use.
		/// </summary>
		protected BattleAttr.ATTR _attr;
		protected BattleAttr.TOLERANCE _tolerance;
		protected uint _effectTurn;
		protected bool _isRepeatableEffect;
		protected uint _grantRate;


		/// <summary>
		/// Expects the attribute at 0, effect turns at 1, the repeatable flag at 2 and the grant
		/// rate at 3.
		/// </summary>
		protected override bool parseValue(string[] values)
		{
			if (!tryParseEnum(values, 0, out _attr)) return false;
			if (!tryParseUInt(values, 1, out _effectTurn)) return false;
			if (!tryParseBool(values, 2, out _isRepeatableEffect)) return false;
			if (!tryParseUInt(values, 3, out _grantRate)) return false;

			return true;
		}


		/// <summary>
		/// Misses do nothing for any tolerance effect.
		/// </summary>
		protected override void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target) { }
	}


	/// <summary>
	/// 耐性付与(半減)。
	/// </summary>
	private class AttributeHalf : AbstractToleranceFunc
	{
		/// <summary>
		/// Grants the tolerance to the invoker rather than to targets, with isArousal true, then
		/// tags the invoker with the attribute for display. AttributeInvalidation, AttributeReflect
		/// and AttributeAbsorption follow the same steps with INVALID, REFLECT and ABSORPTION.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{

			_tolerance = BattleAttr.TOLERANCE.HALF;
			bool isArousal = true;
			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			addAttrToleranceProc(ctrl, _attr, _tolerance, _effectTurn, _isRepeatableEffect, _grantRate, isArousal);

			ctrl.addEffectAttr(_attr);
		}
	}


	/// <summary>
	/// 耐性付与(無効化)。
	/// </summary>
	private class AttributeInvalidation : AbstractToleranceFunc
	{
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_tolerance = BattleAttr.TOLERANCE.INVALID;
			bool isArousal = true;
			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			addAttrToleranceProc(ctrl, _attr, _tolerance, _effectTurn, _isRepeatableEffect, _grantRate, isArousal);

			ctrl.addEffectAttr(_attr);
		}
	}

	/// <summary>
	/// 耐性付与(反転)。
	/// </summary>
	private class AttributeReflect : AbstractToleranceFunc
	{
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_tolerance = BattleAttr.TOLERANCE.REFLECT;
			bool isArousal = true;

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			addAttrToleranceProc(ctrl, _attr, _tolerance, _effectTurn, _isRepeatableEffect, _grantRate, isArousal);

			ctrl.addEffectAttr(_attr);
		}
	}

	/// <summary>
	/// 耐性付与(回復)。
	/// </summary>
	private class AttributeAbsorption : AbstractToleranceFunc
	{
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			_tolerance = BattleAttr.TOLERANCE.ABSORPTION;
			bool isArousal = true;
			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			addAttrToleranceProc(ctrl, _attr, _tolerance, _effectTurn, _isRepeatableEffect, _grantRate, isArousal);

			ctrl.addEffectAttr(_attr);
		}
	}


	/// <summary>
	/// リスク属性再装填時間付与
	/// 0or未指定：上限最大
	/// それ以外：指定した数値延長
	/// </summary>
	private class RiskReloadWaitCard : Risk
	{
		/// <summary>
		/// A turn value equal to this selects the maximum-wait procedure instead of a fixed
		/// extension.
		/// </summary>
		const uint ADD_MAX_RELOAD_WAIT = 0;

		/// <summary>
		/// Parsed from index 0; 0 means maximum wait, and any other value is a number of turns.
		/// </summary>
		uint _turn;


		public override AbstractBattleUnitController.RISK_TYPE riskType
		{
			get { return AbstractBattleUnitController.RISK_TYPE.CONSUME; }
		}

		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _turn)) return false;


			return true;
		}


		/// <summary>
		/// Passes the turn count and the chosen procedure to
		/// addReloadWaitReloadingAllDeckAndClassCards for the invoking player's character. The
		/// invoker must be a BattlePlayer.
		/// </summary>
		protected override TaskSystem.RESULT riskAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			BattlePlayer player = invoker as BattlePlayer;
			addReloadWaitReloadingAllDeckAndClassCards(player.chara, _turn, getAddReloadWaitProc());

			return TaskSystem.RESULT.SUCCESS;
		}

		protected override void onCacheRisk(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			base.onCacheRisk(scene, invoker, target);

			AbstractBattleUnitController ctrl = invoker as AbstractBattleUnitController;
			// The raw turn value, including 0, is what gets registered on the controller.
			ctrl.addRiskReloadWait(_turn);
		}


		/// <summary>
		/// Example: _turn 0 returns a delegate to addReloadWaitProcMax, and _turn 3 returns one to
		/// addReloadWaitProcNumOfTurn.
		/// </summary>
		AddReloadWaitProc getAddReloadWaitProc()
		{
			if (_turn == ADD_MAX_RELOAD_WAIT)
			{
				return new AddReloadWaitProc(addReloadWaitProcMax);
			}
			else
			{
				return new AddReloadWaitProc(addReloadWaitProcNumOfTurn);
			}
		}

	}

	/// <summary>
	/// 手札から礼装、奉仕、バトルカードを選択して効果を実行する。
	/// 指定した数だけ捨てられる。捨て札完了のタイミングでバトルカードを補充する。
	/// 指定した数はメニュー側でチェックしている
	/// </summary>
	private class ThrowHandCard : SpecialAction
	{
		uint _num;
		PossessionCard.TYPE _posType;


		/// <summary>
		/// Count at index 0, hand-card kind at index 1.
		/// </summary>
		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _num)) return false;
			if (!tryParseEnum(values, 1, out _posType)) return false;

			return true;
		}


		/// <summary>
		/// Finds the player among the targets and returns if there is none. Nothing is thrown for
		/// PRIZE cards or a count of 0.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			PlayerCharacter player = findPlayerCharacter(target);
			if (player == null) return;

			BattleScene battleScene = scene as BattleScene;
			PlayerDungeonPlay dungeon = player.playerDungeon;

			if (_posType != PossessionCard.TYPE.PRIZE)
			{
				if (_num > 0)
				{
					int count = 0;
					int thrownNum = 0;
					// Walks the hand's battle cards of the parsed kind, skipping null slots, and
					// stops once _num cards are thrown. With _num 2 and a hand of [null, A, B, C],
					// A and B are thrown.
					foreach (PossessionCard card in dungeon.getHandCards(_posType, MasterCard.TYPE.BATTLE))
					{
						if (card == null) continue;
						++count;
                        player.throwCard(card, true, false);
						++thrownNum;
						if (count == _num) break;
					}

                    if (thrownNum > 0)
                    {
                        // The dialog condition is added only when at least one card was thrown.
                        battleScene.enemyBattle.addDispDialogCondition(EnemyBattle.DISP_DIALOG_CONDITION.THROW_HANDCARD);
                    }
				}
			}
		}
	}

	/// <summary>
	/// 手札から礼装、奉仕、バトルカードを選択して効果を実行する。
	/// 指定した数だけ捨てられる。即捨て
	/// 指定した数はメニュー側でチェックしている
	/// </summary>
	private class ForceShuffleCard : SpecialAction
	{
		uint _num;
		PossessionCard.TYPE _posType;
		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _num)) return false;
			if (!tryParseEnum(values, 1, out _posType)) return false;

			return true;
		}


		/// <summary>
		/// Same selection as ThrowHandCard, but throwCard's first flag is false and the
		/// FORCE_SHUFFLE dialog is used.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			PlayerCharacter player = findPlayerCharacter(target);
			if (player == null) return;

			BattleScene battleScene = scene as BattleScene;
			PlayerDungeonPlay dungeon = player.playerDungeon;

            if (_posType != PossessionCard.TYPE.PRIZE)
            {
                if (_num > 0)
                {
                    int count = 0;
                    int thrownNum = 0;
                    foreach (PossessionCard card in dungeon.getHandCards(_posType, MasterCard.TYPE.BATTLE))
                    {
                        if (card == null) continue;
                        ++count;
                        player.throwCard(card, false, false);
                        ++thrownNum;
                        if (count == _num) break;
                    }

                    if (thrownNum > 0)
                    {
                        battleScene.enemyBattle.addDispDialogCondition(EnemyBattle.DISP_DIALOG_CONDITION.FORCE_SHUFFLE);
                    }
                }
            }

			// Runs even when nothing was thrown, including for PRIZE or a count of 0. It refills
			// empty battle-card slots of the parsed kind.
			player.playerDungeon.reloadEmptyHandCard(scene, _posType, MasterCard.TYPE.BATTLE);
		}
	}

	/// <summary>
	/// 加護効果削除
	/// </summary>
	private class RemoveAssist : SpecialAction
	{
		uint _num;

		protected override bool parseValue(string[] values)
		{
			if (!tryParseUInt(values, 0, out _num)) return false;
			return true;
		}

		/// <summary>
		/// Works on the scene's player controller rather than on target, so the scene must be a
		/// BattleScene.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			BattleScene battleScene = scene as BattleScene;

			PlayerCharacter player = battleScene.playerCtrl.chara;
			PlayerDungeonPlay dungeon = player.playerDungeon;
			if (dungeon.assistCharacters.Count == 0) return;

			// Asking for as many assists as exist, or more, clears all of them through
			// clearAssistPlayers and returns without adding the dialog.
			if (_num >= dungeon.assistCharacters.Count)
			{
				dungeon.clearAssistPlayers();
				return;
			}
			// Removes from the front: with three assists and _num 1, the first is removed and two
			// remain.
			for (int i = 0; i < _num; ++i)
			{
				dungeon.assistCharacters.RemoveAt(0);
			}
            battleScene.enemyBattle.addDispDialogCondition(EnemyBattle.DISP_DIALOG_CONDITION.REMOVE_ASSIST);
        }
	}


	/// <summary>
	/// バフ状態異常化。
	/// </summary>
	private class Buff : ConditionAction
	{
		/// <summary>
		/// ENEMY_BURST is added directly as a turn-continue effect on the invoker's unit, bypassing
		/// addConditionProc, so the grant rate plays no part and no effect icon is added. Any other
		/// kind goes through addConditionProc on the invoker with the grant rate and is tagged for
		/// display.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			// 敵の狂気状態は演舞札によらないバフ
			if (_conditionSpecDetail.kind == AbstractUnit.CONDITION.ENEMY_BURST)
			{
				AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam(
					_conditionSpecDetail.kind,
					_conditionSpecDetail.values,
					0);
				invoker.unit.addTurnContinueEffect(param);
			}
            else
            {
                AbstractBattleUnitController inovkerCtrl = invoker as AbstractBattleUnitController;
                addConditionProc(inovkerCtrl, _conditionSpecDetail, _grantRate);
                inovkerCtrl.addEffectCondition(_conditionSpecDetail.kind);
            }
        }
    }

    /// <summary>
    /// 敵の狂気状態を解除
    /// </summary>
    private class RemoveEnemyBurst : SpecialAction
    {
        /// <summary>
        /// Only sets a flag on the enemy battle; the scene is expected to be a BattleScene.
        /// </summary>
        protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            BattleScene battleScene = scene as BattleScene;
            battleScene.enemyBattle.isRemoveEnemyBurst = true;
        }
    }

    /// <summary>
    /// 敵の逃走
    /// </summary>
    private class EnemyEscape : SpecialAction
    {
        /// <summary>
        /// Marks the current enemy as escaping; outside a BattleScene it does nothing.
        /// </summary>
        protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            BattleScene battleScene = scene as BattleScene;
            if (battleScene == null)
            {
                return;
            }
            battleScene.enemyBattle.enemy.isEscape = true;
        }
    }

    /// <summary>
    /// アクションカウンターをリセットする
    /// </summary>
    private class ActionCounterReset : SpecialAction
    {
        /// <summary>
        /// Bound in init to the dungeon's action counter, so a reset affects dungeon-wide state.
        /// </summary>
        ActionCounter _counter;
        /// <summary>
        /// Overwritten by parseValue from index 0.
        /// </summary>
        ActionCounter.TYPE _type = ActionCounter.TYPE.FIND_TREASURE;

        // ダンジョン中のアクションカウンターへの参照を使う
        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            if (!base.init(scene, invoker, target, values, effectiveCardUid)) return false;

            // Init fails when the invoker is not a BattlePlayer, since the counter is taken from
            // that player's dungeon.
            BattlePlayer player = invoker as BattlePlayer;
            if (player == null) return false;

            PlayerDungeonPlay dungeon = player.chara.playerDungeon;
            _counter = dungeon.actionCounterInDungeon;

            return true;
        }

        protected override bool parseValue(string[] values)
        {
            if (!tryParseEnum(values, 0, out _type)) return false;

            return true;
        }


        /// <summary>
        /// Sets the COUNT risk type on the invoker, then resets the parsed counter type immediately
        /// rather than through a queued task.
        /// </summary>
        protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            AbstractBattleUnitController invokerCtrl = invoker as AbstractBattleUnitController;
            invokerCtrl.setRiskType(AbstractBattleUnitController.RISK_TYPE.COUNT);
            _counter.reset(_type);
        }
    }

    /// <summary>
    /// カード使用カウンターをリセットする 基底クラス
    /// </summary>
    private abstract class CardUseCounterAction : SpecialAction
    {
        /// <summary>
        /// Selects which counter init binds: the dungeon-wide one or the battle one.
        /// </summary>
        public enum COUNTER_SCENE
        {
            DUNGEON,
            BATTLE,
        }

        protected COUNTER_SCENE _counterScene;
        protected CardUseCounter _counter;

        protected CardUseCounterAction() { }

        /// <summary>
        /// The counter is chosen from _counterScene, so the bound counter depends on that field's
        /// value when init runs; an unset field is DUNGEON, the enum's zero value. Init fails when
        /// the invoker is not a BattlePlayer.
        /// </summary>
        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            if (!base.init(scene, invoker, target, values, effectiveCardUid)) return false;

            BattlePlayer player = invoker as BattlePlayer;
            if (player == null) return false;

            PlayerDungeonPlay dungeon = player.chara.playerDungeon;
            if (_counterScene == COUNTER_SCENE.DUNGEON)
            {
                _counter = dungeon.cardUseCounterInDungeon;
            }
            else
            {
                _counter = dungeon.cardUseCounterInBattle;
            }

            return true;
        }

        /// <summary>
        /// Reads the counter scene at index 0; subclasses call this first and read their own
        /// argument from index 1.
        /// </summary>
        protected override bool parseValue(string[] values)
        {
            if (!tryParseEnum(values, 0, out _counterScene)) return false;

            return true;
        }

        /// <summary>
        /// The base only sets the COUNT risk type; subclasses override this to add their reset.
        /// </summary>
        protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            AbstractBattleUnitController invokerCtrl = invoker as AbstractBattleUnitController;
            invokerCtrl.setRiskType(AbstractBattleUnitController.RISK_TYPE.COUNT);
        }
    }

    /// <summary>
    /// カード使用カウンターをリセットする カード名指定
    /// </summary>
    private class CardUseCounterResetByName : CardUseCounterAction
    {
        string _cardName;

        protected override bool parseValue(string[] values)
        {
            if (!base.parseValue(values)) return false;
            // A null or empty name at index 1 rejects the data.
            if (string.IsNullOrEmpty(values[1])) return false;

            _cardName = values[1];

            return true;
        }


        /// <summary>
        /// Resets only the counts recorded for the named card in the bound counter.
        /// </summary>
        protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            AbstractBattleUnitController invokerCtrl = invoker as AbstractBattleUnitController;
            invokerCtrl.setRiskType(AbstractBattleUnitController.RISK_TYPE.COUNT);
            _counter.resetByCardName(_cardName);
        }
    }

    /// <summary>
    /// カード使用カウンターをリセットする カードタイプ指定
    /// </summary>
	private class CardUseCounterResetByType : CardUseCounterAction
	{
		/// <summary>
		/// Overwritten by parseValue from index 1.
		/// </summary>
		MasterCard.TYPE _type = MasterCard.TYPE.BATTLE;

		protected override bool parseValue(string[] values)
		{
			if (!base.parseValue(values)) return false;
			if (!tryParseEnum(values, 1, out _type)) return false;

			return true;
		}


		/// <summary>
		/// Resets the counts of the parsed card type in whichever counter init bound.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target)
		{
			AbstractBattleUnitController invokerCtrl = invoker as AbstractBattleUnitController;
			invokerCtrl.setRiskType(AbstractBattleUnitController.RISK_TYPE.COUNT);
			_counter.reset(_type);
		}
	}

    /// <summary>
    /// カード使用カウンターをリセットする 使用した札の効果指定
    /// </summary>
    private partial class CardUseCounterResetByFuncName : CardUseCounterAction
    {
        string _funcName;

    }
}
