/*
 * Resolves card effects in two areas: single attacks plus probabilistic condition and tolerance
 * grants, and player movement along a dungeon route. attackProc checks the target's tolerance,
 * adjusts attack power for HP-ratio or critical hits, and has the attacker's unit compute damage.
 * It then either heals the target (absorption) or applies damage and runs the damage converters.
 * The move wrappers each build a MoveOption and call move, which resets the per-move fields on
 * effProc and walks target.moveRoute one point at a time. At each point, checkInvocateEvent runs
 * fear, HP and paralysis checks and then the eliminator, enemy, heritage, trail, trap and non-trap
 * checks, each returning NONE, STOP or BACK_PREV to steer the walk.
 */
using UnityEngine;
using System.Collections.Generic;
using static TaskSystem;

/// <summary>
/// 効果付与処理
/// </summary>
public static partial class CardFunc
{
	/// <summary>
	/// 攻撃処理
	/// </summary>
	/// <param name="invoker">攻撃ユニットコントローラ</param>
	/// <param name="targetUnit">ターゲットユニットコントローラ</param>
	/// <param name="atk">攻撃力</param>
	/// <param name="attr">攻撃属性</param>
	/// <param name="criticalProbability">会心発生率[%]</param>
	/// <param name="isAllAttributeAttack">全属性攻撃フラグ</param>
	/// <param name="isHpRatioAttack">HP割合ダメージフラグ</param>
	/// <param name="isExcludeDefence">防御無効フラグ</param>
	/// <param name="isEnableAttackerBurst">攻撃側バーストの有効フラグ</param>
	/// <param name="isConsumptionAttackerBurst">攻撃側バーストの消費フラグ</param>
	/// <returns>ダメージ値</returns>
	public static uint attackProc(AbstractBattleUnitController invoker, AbstractBattleUnitController targetUnit, int atk, BattleAttr.ATTR attr, uint criticalProbability, bool isAllAttributeAttack = false, bool isHpRatioAttack = false, bool isExcludeDefence = false, bool isEnableAttackerBurst = true, bool isConsumptionAttackerBurst = true)
	{
		// ダメージ
		uint _damage = 0;
		// ダメージの種類
		Battle2DEffectTask.ValueInfo.TYPE _damageType = Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE;

		// 攻撃属性に対する相手の耐性取得
		BattleAttr.TOLERANCE _tolerance = targetUnit.unit.getAttrToleranceByAttr (attr);
		// リフレクトの場合は何もしない
		if (_tolerance == BattleAttr.TOLERANCE.REFLECT) {
			// A reflected attribute returns 0 before any power adjustment, counter check,
			// damageAttr increase or effect call, so the target's state is left untouched.
			return 0;
		}

		// 攻撃力
		if (isHpRatioAttack) {
			// HP割合ダメージ
			atk = (int)(atk >= 100 ? targetUnit.unit.hpMax : (uint)Mathf.FloorToInt (targetUnit.unit.hpMax * atk * 0.01f));
		} else if (invoker.unit.isCritical (criticalProbability) && !targetUnit.unit.isCriticalInvalidation ()) {
			// 会心ダメージ確率発生
			_damageType = Battle2DEffectTask.ValueInfo.TYPE.CRITICAL_DAMAGE;
			// This branch is reached only when isHpRatioAttack is false, so HP-ratio attacks never
			// crit. In the ratio branch above, atk is a percentage of hpMax: hpMax 250 with atk 30
			// gives floor(75.0) = 75, and any atk of 100 or more uses hpMax directly. The crit
			// multiplier rounds up, so if the rate were 1.5, atk 101 would become ceil(151.5) =
			// 152.
			atk = (int)Mathf.Ceil (atk * CRITICAL_DAMAGE_RATE);
		}

		// 攻撃
		_damage = invoker.unit.calcDamage(targetUnit.unit, atk, attr, isAllAttributeAttack, isHpRatioAttack, isExcludeDefence, isEnableAttackerBurst, isConsumptionAttackerBurst);

		// ガード被弾
		if(targetUnit.unit.isCondition(AbstractUnit.CONDITION.DOWN_DAMAGE)){
			// DOWN_DAMAGE overrides the type even after a critical roll. Only the display type
			// handed to receiveAttack changes here, not the damage value.
			_damageType = Battle2DEffectTask.ValueInfo.TYPE.GUARD_DAMAGE;
		}

		// カウンター予約
		if (_tolerance != BattleAttr.TOLERANCE.INVALID) {
			// Uses the tolerance read before calcDamage. An INVALID tolerance skips the counter
			// reservation, but damage is still applied below.
			targetUnit.unit.checkCounter ();
		}

		// 被ダメージ属性アップ
		targetUnit.unit.damageAttr.up (attr);
		// 吸収属性かどうか
		if (targetUnit.unit.getAttrToleranceByAttr (attr) == BattleAttr.TOLERANCE.ABSORPTION) {
			// 吸収
			targetUnit.receiveHeal (_damage);
			// On absorption the computed damage heals the target, and the method reports 0 damage.
			// damageConvertProc is not run on this path.
			_damage = 0;
		} else {
			// ダメージ
			Battle2DEffectTask.ValueInfo _valueInfo = targetUnit.receiveAttack (_damage, _damageType);

			// 戦闘中系ダメージ上書きの通常攻撃変換処理
			damageConvertProc (targetUnit, _valueInfo);
		}

		// 耐性効果（被ダメージを無効化するものを含む）
		targetUnit.addEffectAttr(attr);

		// Returns 0 on reflect or absorb; otherwise it returns the damage passed to receiveAttack.
		// addEffectAttr has already run for both the absorb and damage paths.
		return _damage;
	}

	/// <summary>
	/// 状態変化付与処理
	/// </summary>
	/// <param name="targetUnit">ターゲットユニットコントローラ</param>
	/// <param name="conditionDetail">状態変化定義構造体</param>
	/// <param name="grantRate">状態変化付与率</param>
	/// <returns>付与に成功すればtrue</returns>
	private static bool addConditionProc (AbstractBattleUnitController targetUnit, MasterConditionSpec.ConditionSpecDetail conditionDetail, uint grantRate)
	{
		// 状態変化付与
        if (MathExtension.simulateProbability(grantRate))
        {
			// Param系の状態異常は効果値の付与時の参照が異なるため、効果値を保持できる形式で渡す
			AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam (conditionDetail.kind, conditionDetail.values);
			// The kind and values travel together in ConditionParam and are handed to the grant
			// plan rather than applied to the unit directly here.
			targetUnit.addTurnContinueEffectOfGrantPlan (param);
			return true;
		}
		// A failed roll queues nothing and reports false.
		return false;
	}

	/// <summary>
	/// 特性耐性効果付与処理
	/// </summary>
	/// <param name="targetUnit">対象のユニットコントローラ</param>
	/// <param name="attr">属性</param>
	/// <param name="tolerance">耐性</param>
	/// <param name="effectTurn">効果ターン</param>
	/// <param name="repeatableEffect">聖痕状態が継続できるかどうか</param>
	/// <param name="grantRate">聖痕付与確率</param>
	/// <returns>付与に成功すればtrue</returns>
	private static bool addAttrToleranceProc (AbstractBattleUnitController targetUnit, BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance, uint effectTurn, bool repeatableEffect, uint grantRate, bool isBuff)
	{
		// 状態変化付与
		if (MathExtension.simulateProbability (grantRate)) {
			// Built from attr, tolerance and effectTurn and queued exactly as addConditionProc
			// queues a condition. true only means the grantRate roll succeeded.
			AbstractUnit.AttrParam param = new AbstractUnit.AttrParam (attr, tolerance, effectTurn);
			targetUnit.addTurnContinueEffectOfGrantPlan (param);
			return true;
		}
		return false;
	}

	/// <summary>
	/// ダメージ変換
	/// 戦闘中系のダメージ上書きによって、通常攻撃と解釈されなくなった場合にユニットの状態をそれに合わせて変更する
	/// </summary>
	private static void damageConvertProc (AbstractBattleUnitController targetUnit, Battle2DEffectTask.ValueInfo valueInfo)
	{
		// 実際はここを実行しないようにしているが、保険のため弾いておく
		BattlePlayer playerUnit = targetUnit as BattlePlayer;
		// Only player units take part in conversion; any other controller returns with no change.
		if (playerUnit == null)
			return;

		// Conversions act on the player's current character, not on the battle controller.
		PlayerCharacter playerCharacter = playerUnit.player.getCurrentPlayerCharacter ();

		// 各変換パターン処理
		AbstractDamageConvertProc[] procs = new AbstractDamageConvertProc[]{
			new DamageConvertProcLuck(AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_LUCK, new CalcDamageConvertInfo()),
			new DamageConvertProcLuck(AbstractUnit.CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK, new CalcDownDamageConvertInfo()),
			new DamageConvertProcTempMoney(AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_MONEY, new CalcDamageConvertInfo()),
			new DamageConvertProcTempMoney(AbstractUnit.CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY, new CalcDownDamageConvertInfo()),
		};
		// All four converters receive every hit's ValueInfo in this fixed order. Each pairs a
		// condition with either the normal or the down-damage calculation, feeding luck or
		// temporary money.
		foreach (AbstractDamageConvertProc proc in procs) {
			proc.exec (playerCharacter, valueInfo);
		}
	}

	/// <summary>
	/// リロード操作: 「全てのデッキとクラスのカード」
	/// </summary>
	private static int addReloadWaitReloadingAllDeckAndClassCards (PlayerCharacter character, uint turn, AddReloadWaitProc addReloadWaitProc)
	{
		// The four card categories whose reloading cards are affected.
		MasterCard.TYPE[] cardTypes = new MasterCard.TYPE[] {
			MasterCard.TYPE.MOVE,
			MasterCard.TYPE.SOLO,
			MasterCard.TYPE.COOP,
			MasterCard.TYPE.BATTLE
		};
		// Only deck and class holdings are scanned.
		PossessionCard.TYPE[] posTypes = new PossessionCard.TYPE[] {
			PossessionCard.TYPE.DECK,
			PossessionCard.TYPE.CLASS
		};
		// Returns how many cards the chosen proc was applied to.
		return addReloadWait (character, turn, cardTypes, posTypes, addReloadWaitProc);
	}

	/// <summary>
	/// リロード操作
	/// </summary>
	private static int addReloadWait (PlayerCharacter character, uint turn, MasterCard.TYPE[] cardTypes, PossessionCard.TYPE[] posTypes, AddReloadWaitProc addReloadWaitProc)
	{
		// Counts every card handed to the proc across the 4x2 or other type combinations. For
		// example, two reloading MOVE deck cards plus one BATTLE class card gives 3. Empty lists
		// simply add nothing.
		int invocateds = 0;
		foreach (MasterCard.TYPE cardType in cardTypes) {
			foreach (PossessionCard.TYPE posType in posTypes) {
				List<PossessionCard> cards = character.getReloadingCards (cardType, posType);
				foreach (PossessionCard card in cards) {
					// The proc decides what happens to each card; addReloadWaitProcMax and
					// addReloadWaitProcNumOfTurn below match this signature.
					addReloadWaitProc(card, turn);
					invocateds++;
				}
			}
		}
		return invocateds;
	}

	/// <summary>
	/// リロード操作: 「カードを指定のターン数残す」のターン数の値が「0」の場合の処理
	/// </summary>
	private static void addReloadWaitProcMax (PossessionCard card, uint turn)
	{
		// 使用不可にすればよいので「UseTurn」操作を行う
		card.use();
	}

	/// <summary>
	/// リロード操作: 「カードを指定のターン数残す」のターン数の値が「1以上」の場合の処理
	/// </summary>
	private static void addReloadWaitProcNumOfTurn (PossessionCard card, uint turn)
	{
		// Delegates to the card to extend its reload wait by the given turn count.
		card.addReloadWait(turn);
	}

	/// <summary>
	/// A plain move with an empty MoveOption, so every check below falls through to its default
	/// stop rules.
	/// </summary>
	private static RESULT move (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values)
	{
		MoveOption option = new MoveOption();
		return move (scene, invoker, target, option);
	}

	private static RESULT moveToTreasure (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values)
	{
		MoveOption option = new MoveOption();
		// Adds a forced stop at points whose event id matches 1; it is read through
		// isStopForceEvent in the trap and non-trap checks.
		option.set (MoveOption.TYPE.STOP_FORCE, MoveOption.PARAM.EVENT_ID, 1);
		return move (scene, invoker, target, option);
	}

	private static RESULT moveThroughEnemy (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values)
	{
		MoveOption option = new MoveOption();
		// Enemies are passed on intermediate points and recorded as avoided, but an enemy on the
		// final step still stops the move.
		option.set (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.ENEMY);
		return move (scene, invoker, target, option);
	}

	private static RESULT moveThroughTrap (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values)
	{
		MoveOption option = new MoveOption();
		// Traps on intermediate points are passed and marked avoided, while a trap on the final
		// step still triggers.
		option.set (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.TRAP);
		return move (scene, invoker, target, option);
	}

	private static RESULT moveThroughEnemyAndStopTreasure (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values)
	{
		MoveOption option = new MoveOption();
		option.set (MoveOption.TYPE.STOP_FORCE, MoveOption.PARAM.EVENT_ID, 1);
		// Combines the forced stop at event id 1 with passing enemies except on the last step.
		option.set (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.ENEMY);
		return move (scene, invoker, target, option);
	}

	private static RESULT moveBeforeDanger (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values)
	{
		MoveOption option = new MoveOption ();
		// STOP_BEFORE makes the matching check return BACK_PREV, so move zeroes the remaining
		// steps and re-checks the previous point. Heritage and trail are not included and behave
		// normally.
		option.set (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.ENEMY);
		option.set (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.TRAP);
		option.set (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.ELIMINATOR);
		return move (scene, invoker, target, option);
	}

	private static RESULT moveThroughAll (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values)
	{
		MoveOption option = new MoveOption ();
		// THROUGH ignores isLast, so enemies, traps and non-trap events never stop this move.
		// Eliminators, heritage and trail are not set and still act.
		option.set (MoveOption.TYPE.THROUGH, MoveOption.PARAM.ENEMY);
		option.set (MoveOption.TYPE.THROUGH, MoveOption.PARAM.TRAP);
		option.set (MoveOption.TYPE.THROUGH, MoveOption.PARAM.NO_TRAP);
		return move (scene, invoker, target, option);
	}

	private static RESULT moveSwapHp (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values)
	{
		GameMainPlayer playerUnit = invoker as GameMainPlayer;
		// 移動後にHPを入れ替えるため、あらかじめ設定しておく
		playerUnit.swapHp = true;
		// values[0] must parse as an unsigned integer. The swap flag and value are set before
		// moving so they are already in place once movement finishes.
		playerUnit.swapHpValue = uint.Parse(values[0]);

		MoveOption option = new MoveOption ();
		return move (scene, invoker, target, option);
	}

	private static RESULT moveWarp (TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values)
	{
		MoveOption option = new MoveOption ();
		// The WARP option is handed to warpMove, which move tries before any route walking.
		option.set (MoveOption.TYPE.WARP, MoveOption.PARAM.NONE);
		return move (scene, invoker, target, option);
	}

	private static RESULT move (GameSceneRoot scene, ISceneUnit invoker, Target target, MoveOption option)
	{

		// invoker must be a GameMainPlayer; every following line dereferences playerUnit.
		GameMainPlayer playerUnit = invoker as GameMainPlayer;

		// 移動前HPを記録
		playerUnit.chara.playerDungeon.effProc.afterMoveHp = playerUnit.chara.hp;
		
		// 移動時に移動可能箇所を通過した数
		playerUnit.chara.playerDungeon.effProc.moveStep = 0;

		// 移動時に通過したポイントを記録
		playerUnit.chara.playerDungeon.effProc.movePointIds.Clear ();

		// 失神していたら移動しない
		if (playerUnit.chara.isCondition (AbstractUnit.CONDITION.FAINT)) {
			// A fainted player loses all remaining steps, after the effProc fields above have
			// already been reset.
			playerUnit.chara.playerDungeon.step = 0;
			return RESULT.END;
		}
		
		// HP0だったら移動しない
		if (playerUnit.chara.playerDungeon.effProc.afterMoveHp <= 0) {
			// afterMoveHp holds the HP captured above, so a character at 0 HP ends here without
			// walking.
			return RESULT.END;
		}
		
		GameMainScene gameScene = scene as GameMainScene;
		if (gameScene == null) {
			// Outside the main game scene, nothing moves.
			return RESULT.END;
		}
		
		// ワープ系移動
		if (warpMove(gameScene, invoker, target, option)) {
			// Each warp handler is tried in turn; the first one that reports true ends the move
			// without walking the route.
			return RESULT.END;
		}
		
		if (warpMeeting(gameScene, invoker, target, option)) {
			return RESULT.END;
		}
		
		if (warpResque(gameScene, invoker, target, option)) {
			return RESULT.END;
		}

		List<List<uint>> routes = target.routes;
		if (routes == null || routes.Count <= 0) {
			// Without any route, the walk and the route-selection check below are both skipped.
			return RESULT.END;
		}
		
		List<uint> route = target.moveRoute;
		// An empty moveRoute with non-empty routes skips the walk but still reaches the
		// route-selection check with lastPointId 0.
		if (route != null && route.Count > 0) {
			
			PlayerCharacter character = playerUnit.player.getCurrentPlayerCharacter ();
			GameMainDungeon dungeon = gameScene.dungeonCtrl;
			
			// 移動前のポイント
			GameMainDungeonPoint beforePoint = dungeon.getPoint (character.dungeon.pointId);
			
			List<uint>.Enumerator e = target.moveRoute.GetEnumerator ();
			
			// moveCnt is the number of steps already used. With stepMax 5 and step 3, moveCnt is
			// 2, so the enumerator skips the first two route entries and turn reaches 3. This
			// relies on step never exceeding stepMax, since the value is unsigned.
			uint moveCnt = character.playerDungeon.stepMax - character.playerDungeon.step;
			
			// turn is the 1-based step number about to be taken; a point is the last one when turn
			// equals stepMax.
			int turn = 1;
			MOVE_OPT_RESULT optResult = MOVE_OPT_RESULT.NONE;
			// Only a resumed move (some steps already used) re-checks the current point first,
			// treating it as last when step is 0. A non-NONE result there prevents the loop from
			// walking further.
			if (moveCnt > 0) {
				for (int i = 0; i < moveCnt; ++i) {
					e.MoveNext ();
					turn++;
				}
				
				// 現在地の強制イベント処理
				optResult = checkInvocateEvent (gameScene, playerUnit, beforePoint, character.playerDungeon.step == 0, option);
			}
			// 移動させる
			while (e.MoveNext () && optResult == MOVE_OPT_RESULT.NONE) {
				
				// MoveNext runs before optResult is tested in the loop condition, so the order of
				// the two checks matters only for whether an entry is consumed.
				uint stop = e.Current;
				
				// 最後のステップだったら true
				bool isLast = character.playerDungeon.stepMax == turn;
				
				// 移動先予定のポイント
				GameMainDungeonPoint afterPoint = dungeon.getPoint (stop);
				
				// ステップ数を減らす
				playerUnit.chara.playerDungeon.step--;
				// 移動ステップ数を増やす
				playerUnit.chara.playerDungeon.usedStep ++;
				// 通過したポイントを記録
				playerUnit.chara.playerDungeon.effProc.movePointIds.Add (stop);

				// 移動時に通過したステップ数を記録
				playerUnit.chara.playerDungeon.effProc.moveStep++;

				// 成就戦闘スキップの場合はここでの移動歩数カウントをスキップする
				if(! playerUnit.chara.playerDungeon.isBattleEscaping){
					// 歩数カウント
					playerUnit.chara.playerDungeon.actionCounterInDungeon.tmpCountUp(ActionCounter.TYPE.MOVE_STEP);
				}
				
				// 次のステップのイベント
				optResult = checkInvocateEvent (gameScene, playerUnit, afterPoint, isLast, option);
				// STOP ends the walk; step and usedStep keep the changes made for the points
				// already entered.
				if (optResult == MOVE_OPT_RESULT.STOP) {
					break;
				} else if (optResult == MOVE_OPT_RESULT.BACK_PREV) {
					
					// 現在地に戻す
					character.playerDungeon.step = 0;
					// 通過したポイントを記録
					// 現在地でイベント判定を行うために現在地を戻り値情報に加える
					playerUnit.chara.playerDungeon.effProc.movePointIds.Add (beforePoint.data.data.pointId);
					// 現在地の強制イベント処理
					optResult = checkInvocateEvent (gameScene, playerUnit, beforePoint, true, option);
					// BACK_PREV drops all remaining steps and appends the previous point so it
					// becomes the last recorded point. Events there are then re-checked as a final
					// stop.
					break;
				}
				
				// The point just entered becomes the fallback target for any later BACK_PREV.
				beforePoint = afterPoint;
				turn++;
			}
	

			// 最後のステップだった場合直線移動チュートリアル発生条件記録
			if (character.playerDungeon.stepMax <= turn) {
				// Recorded whenever turn reached stepMax, whether the loop ran to the end or
				// stopped on the final step.
				gameScene.tutorial.addTiming(TutorialDef.LOCATION.GENERIC_MOVE, TutorialDef.TIMING.MOVE_BEGINNING);
			}
		}
		
		uint lastPointId = 0;
		if (route != null && route.Count > 0) {
			// lastPointId stays 0 when there is no move route, which the condition below treats as
			// a match.
			lastPointId = route.Last ();
		}
		
		// 分岐ポイントリストの分岐ポイントのIDと最後に移動したポイントのIDが一致していたら分岐選択イベント発生
		if (playerUnit.eventCheckPointId == lastPointId || lastPointId == 0) {
			// A route choice is offered only when more than one route exists, steps remain, and
			// the last checked point is the route's end (or there was no route).
			if (routes.Count > 1 && playerUnit.chara.playerDungeon.step > 0) {
				playerUnit.addInvocationEvent (GameMainPlayer.EVENT.ROUTE_SELECT);
			}
		}
		
		return RESULT.END;
	}

	
	/// <summary>
	/// Returns BACK_PREV as soon as any check asks for it. Otherwise it returns STOP if any check
	/// stopped, or NONE. Several events can be queued on one point.
	/// </summary>
	private static MOVE_OPT_RESULT checkInvocateEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point, bool isLast, MoveOption option)
	{
		// 移動を開始した場所のイベントは発生禁止 かつ 移動ステップ数が0だったら発生させない
		if (invoker.chara.dungeon.pointId == point.data.data.pointId &&
		    invoker.chara.playerDungeon.effProc.moveStep == 0) {
			// ただし移動直後の現在地イベントリセット(全体マップスキップ時は除く)
			if(invoker.chara.playerDungeon.effProc.currentPointCheck){
				invoker.chara.playerDungeon.effProc.currentPointCheck = false;
			}
			else{
				return MOVE_OPT_RESULT.NONE;
			}
		}
		
		// Stored for move, which compares it with the route's last point to decide on route
		// selection.
		invoker.eventCheckPointId = point.data.data.pointId;
		
		MOVE_OPT_RESULT result = MOVE_OPT_RESULT.NONE;
		
		CharacterDungeonPoint characterPoint = point.data;
		PlayerCharacter character = invoker.player.getCurrentPlayerCharacter ();

		// 成就戦闘スキップ状態でないこと
		if(! character.playerDungeon.isBattleEscaping){
			// 移動時回復状態判定
			if (character.isCondition (AbstractUnit.CONDITION.HEAL_HP_MOVE)) {
				// The heal is added before fracture and fear damage and is not capped at hpMax
				// here.
				uint healHp = character.getConditionParam (AbstractUnit.CONDITION.HEAL_HP_MOVE).healHpMoveValue;
				character.playerDungeon.effProc.afterMoveHp += healHp;
			}

			// 骨折判定
			if (character.isCondition (AbstractUnit.CONDITION.FRACTURE)) {
				uint fractureDamage = character.getConditionParam (AbstractUnit.CONDITION.FRACTURE).fractureDamage;
				uint beforeHp = character.playerDungeon.effProc.afterMoveHp;
				// Clamped because the value is unsigned: HP 8 with fracture damage 10 gives 0
				// instead of wrapping.
				character.playerDungeon.effProc.afterMoveHp = beforeHp >= fractureDamage ? beforeHp - fractureDamage : 0;
			}
			
			// 恐慌の処理
			MOVE_OPT_RESULT ret = checkFearEvent (scene, invoker, point);
			if (ret != MOVE_OPT_RESULT.NONE) {
				// A fear result is kept, but the later checks still run unless HP has reached 0.
				result = ret;
			}

			// 恐慌でも戦闘スキップできるようにする
			// 恐慌で死なないかどうかをここでチェック
			// 先にここで死んだかどうか判定しないと麻痺でHP0になっているというおかしな状況になる
			if (character.playerDungeon.effProc.afterMoveHp <= 0) {
				// Death ends the step before paralysis or any point event is considered.
				return MOVE_OPT_RESULT.STOP;
			}

			// 麻痺での移動無効化 移動可能地点で確率が発生する仕様
			if (character.isCondition (AbstractUnit.CONDITION.PARALYSIS) && !isLast) {
				// Paralysis is rolled only on intermediate points. A hit forces isLast so the
				// remaining checks treat this point as the final stop.
				if (MathExtension.simulateProbability (INVALID_TARGET_PER_AT_PARALYSIS)) {
					invoker.addInvocationEvent (GameMainPlayer.EVENT.PARALYSIS);
					result = MOVE_OPT_RESULT.STOP;
					isLast = true;
				}
			}
		}
		else{
			// 成就戦闘スキップで死ぬ可能性のある恐慌に遭遇した場合は通常戦闘に移行する
			MOVE_OPT_RESULT ret = checkFearEvent (scene, invoker, point);
			// While escaping, fear can still stop the move, but checkFearEvent leaves afterMoveHp
			// unchanged.
			if (ret != MOVE_OPT_RESULT.NONE) {
				result = ret;
			}
		}
		
		// 危険物
		MOVE_OPT_RESULT optResult = checkEliminatorEvent (scene, invoker, point, option, isLast);
		// The checks run in the order eliminator, enemy, heritage, trail, then point events. A
		// STOP is remembered while later checks continue, but BACK_PREV returns at once.
		if (optResult == MOVE_OPT_RESULT.BACK_PREV) {
			return optResult;
		} else if (optResult == MOVE_OPT_RESULT.STOP) {
			result = optResult;
		}
		
		// もんすた
		optResult = checkEnemyEvent (scene, invoker, point, option, isLast);
		if (optResult == MOVE_OPT_RESULT.BACK_PREV) {
			return optResult;
		} else if (optResult == MOVE_OPT_RESULT.STOP) {
			result = optResult;
		}
		
		// ダンジョン遺産アイテム
		optResult = checkHeritageEvent (scene, invoker, point, option, isLast);
		if (optResult == MOVE_OPT_RESULT.BACK_PREV) {
			return optResult;
		} else if (optResult == MOVE_OPT_RESULT.STOP) {
			result = optResult;
		}
		
		// 足跡
		optResult = checkTrailEvent (scene, invoker, point, option, isLast);
		if (optResult == MOVE_OPT_RESULT.BACK_PREV) {
			return optResult;
		} else if (optResult == MOVE_OPT_RESULT.STOP) {
			result = optResult;
		}

		// ポイントイベントが有効な場合
		if (characterPoint.isEnabledEvent) {

			// トラップ地点
			optResult = checkTrapEvent (scene, invoker, point, option, isLast);
			if (optResult == MOVE_OPT_RESULT.BACK_PREV) {
				return optResult;
			} else if (optResult == MOVE_OPT_RESULT.STOP) {
				result = optResult;
			}
			
			// 非トラップ地点
			optResult = checkNoTrapEvent (scene, invoker, point, option, isLast);
			if (optResult == MOVE_OPT_RESULT.BACK_PREV) {
				return optResult;
			} else if (optResult == MOVE_OPT_RESULT.STOP) {
				result = optResult;
			}
		}
		
		return result;
	}

	/// <summary>
	/// 恐慌遭遇判定メソッド
	/// </summary>
	/// <param name="scene">現在のゲームシーン</param>
	/// <param name="invoker">恐慌を受けるユニット</param>
	/// <param name="point">遭遇した恐慌が発生するダンジョンポイント</param>
	/// <returns>恐慌の遭遇結果</returns>
	private static MOVE_OPT_RESULT checkFearEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point)
	{
		PlayerCharacter character = invoker.player.getCurrentPlayerCharacter ();
		
		MOVE_OPT_RESULT result = MOVE_OPT_RESULT.NONE;

		// Non-null only when the character already has the FEAR condition.
		AbstractUnit.ConditionParam fearParam = null;
		if (character.isCondition (AbstractUnit.CONDITION.FEAR)) {
			fearParam = character.getConditionParam (AbstractUnit.CONDITION.FEAR);
		}
		
		uint damage = point.data.data.getFearDamage(character.level, character.hpMax);
		// With damage and no existing FEAR, the event fires and stops the move. With damage and
		// existing FEAR, only HP drops and NONE is returned.
		if (damage > 0u) {

			// 成就戦闘スキップ状態でないこと
			if(! character.playerDungeon.isBattleEscaping){
				uint beforeHp = character.playerDungeon.effProc.afterMoveHp;
				// The same unsigned clamp as fracture: HP 30 with damage 45 gives 0.
				character.playerDungeon.effProc.afterMoveHp = beforeHp >= damage ? beforeHp - damage : 0;
			}
			
			// 恐慌状態判定
			if (fearParam == null) {
				invoker.addInvocationEvent (GameMainPlayer.EVENT.FEAR);
				result = MOVE_OPT_RESULT.STOP;
			}
		} else if(fearParam != null) {
			// With no damage but an existing FEAR condition, the event still fires and stops the
			// move.
			invoker.addInvocationEvent (GameMainPlayer.EVENT.FEAR);
			result = MOVE_OPT_RESULT.STOP;
		}

		return result;
	}

	private static MOVE_OPT_RESULT checkEliminatorEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		
		GameMainEliminatorUnit eliminatorUnit = scene.unitCtrl.eliCtrl.findEliminator (point.data.data.pointId);
		
		// 危険物がそもそも存在しない
		if (eliminatorUnit == null) {
			// Points without an eliminator have no effect.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 危険物直前で止める処理
		if (option.isSet (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.ELIMINATOR)) {
			// Stop-before takes priority over pass-through and the threat flag.
			return MOVE_OPT_RESULT.BACK_PREV;
		}
		
		// 危険物を避ける処理
		if (option.isSet (MoveOption.TYPE.THROUGH, MoveOption.PARAM.ELIMINATOR) ||
		    (option.isSet (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.ELIMINATOR) && !isLast)) {
			// Passed eliminators are not recorded as avoided, unlike enemies and traps.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 脅威でなければ何もしない
		if (eliminatorUnit.isThreat == false) {
			// A non-threatening eliminator never stops movement.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 通知して戦闘
		invoker.addInvocationEvent (GameMainPlayer.EVENT.ELIMINATOR);
		
		return MOVE_OPT_RESULT.STOP;
	}

	/// <summary>
	/// もんすたの処理
	/// </summary>
	private static MOVE_OPT_RESULT checkEnemyEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		// この場所にもんすたが存在しない
		if (!scene.unitCtrl.enemyCtrl.isExistsEnemy (point.data.data.pointId, true)) {
			// The enemy check passes true to both the existence test and the lookup below.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// ここで発生したもんすたを避ける
		if (scene.unitCtrl.playerCtrl.chara.playerDungeon.isAvoidEvent (point.data.data.pointId, GameMainPlayer.EVENT.ENEMY)) {
			// An enemy already avoided at this point is ignored on later passes.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// もんすた直前で止める
		if (option.isSet (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.ENEMY)) {
			return MOVE_OPT_RESULT.BACK_PREV;
		}
		
		if (option.isSet (MoveOption.TYPE.THROUGH, MoveOption.PARAM.ENEMY) ||
		    (option.isSet (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.ENEMY) && !isLast)) {
			// もんすたを避ける
			scene.unitCtrl.playerCtrl.chara.playerDungeon.addAvoidanceEvent (point.data.data.pointId, GameMainPlayer.EVENT.ENEMY);
			// Recording the avoidance makes isAvoidEvent skip this enemy on later visits.
			return MOVE_OPT_RESULT.NONE;
		}
		
		GameMainEnemyUnit enemyUnit = scene.unitCtrl.enemyCtrl.findEnemy (point.data.data.pointId, true);
		// If the lookup finds nothing, movement continues.
		if (enemyUnit != null) {
			invoker.addInvocationEvent (GameMainPlayer.EVENT.ENEMY);
			return MOVE_OPT_RESULT.STOP;
		}
		
		return MOVE_OPT_RESULT.NONE;
	}

	/// <summary>
	/// ダンジョン遺産アイテムイベントの処理
	/// </summary>
	private static MOVE_OPT_RESULT checkHeritageEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		if (!scene.heritageCtrl.isExistsHeritage (point.data.data.pointId)) {
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 直前で止める
		if (option.isSet (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.HERITAGE)) {
			// Stop-before returns BACK_PREV so move steps back to the previous point.
			return MOVE_OPT_RESULT.BACK_PREV;
		}

		if (option.isSet (MoveOption.TYPE.THROUGH, MoveOption.PARAM.HERITAGE) ||
			(option.isSet (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.HERITAGE) && !isLast)) {
			// THROUGH passes heritage on any step; THROUGH_NO_LAST passes it only on intermediate
			// steps.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 強制停止
		if (option.isSet (MoveOption.TYPE.STOP_FORCE, MoveOption.PARAM.HERITAGE) ||
		    isLast) {
			// Heritage stops the move only on the final step or with a forced stop; otherwise it
			// is passed by.
			invoker.addInvocationEvent (GameMainPlayer.EVENT.HERITAGE);
			return MOVE_OPT_RESULT.STOP;
		}
		
		return MOVE_OPT_RESULT.NONE;
	}

	/// <summary>
	/// 足跡イベントの処理
	/// </summary>
	private static MOVE_OPT_RESULT checkTrailEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		// Only trail-marked points are considered.
		if (!point.data.isTrail) {
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 直前で止める
		if (option.isSet (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.TRAIL)) {
			return MOVE_OPT_RESULT.BACK_PREV;
		}

		if (option.isSet (MoveOption.TYPE.THROUGH, MoveOption.PARAM.TRAIL) ||
			(option.isSet (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.TRAIL) && !isLast)) {
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 強制停止
		if (option.isSet (MoveOption.TYPE.STOP_FORCE, MoveOption.PARAM.TRAIL) ||
		    isLast) {
			// As with heritage, a trail stops the move only on the last step or under STOP_FORCE.
			invoker.addInvocationEvent (GameMainPlayer.EVENT.TRAIL);
			return MOVE_OPT_RESULT.STOP;
		}
		
		return MOVE_OPT_RESULT.NONE;
	}
	
	/// <summary>
	/// 特定のイベントIDで停止する
	/// </summary>
	private static bool isStopBeforeEvent (GameMainDungeonPoint point, MoveOption option)
	{
		if (!point.data.isExistsEvent) {
			return false;
		}
		
		// Narrows the event id to int so it can be matched against the id stored with EVENT_ID in
		// MoveOption.
		int eventId = (int)point.data.eve.m.eventId;
		return option.isSet (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.EVENT_ID, eventId);
	}
	
	/// <summary>
	/// 特定のイベントIDを避ける
	/// </summary>
	private static bool isThroughEvent (GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		if (!point.data.isExistsEvent) {
			return false;
		}
		
		int eventId = (int)point.data.eve.m.eventId;
		// A per-event pass-through, following the same THROUGH and THROUGH_NO_LAST rules as the
		// category options.
		return option.isSet (MoveOption.TYPE.THROUGH, MoveOption.PARAM.EVENT_ID, eventId) ||
			(option.isSet (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.EVENT_ID, eventId) && !isLast);
	}
	
	/// <summary>
	/// 特定のイベントIDで必ず停止
	/// </summary>
	private static bool isStopForceEvent (GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		if (!point.data.isExistsEvent) {
			return false;
		}
		
		int eventId = (int)point.data.eve.m.eventId;
		// Also true on the last step even when no option matches.
		return option.isSet (MoveOption.TYPE.STOP_FORCE, MoveOption.PARAM.EVENT_ID, eventId) || isLast;
	}

	/// <summary>
	/// トラップ地点のイベントの処理
	/// </summary>
	private static MOVE_OPT_RESULT checkTrapEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		// 地点イベント情報が存在しない 
		if (!point.data.isExistsEvent) {
			// Points with no event data are skipped.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// この場所で発生したポイントを避ける
		if (scene.unitCtrl.playerCtrl.chara.playerDungeon.isAvoidEvent (point.data.data.pointId, GameMainPlayer.EVENT.POINT_EVENT)) {
			// A trap recorded as avoided is ignored on later passes.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// トラップではない
		if (!AbstractMasterDungeonEvent.TRAP_ID_BITS.isUp(point.data.eve.m.eventId)) {
			// Only event ids inside TRAP_ID_BITS are handled here; checkNoTrapEvent skips them.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 直前で止める
		if (option.isSet (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.TRAP) ||
		    isStopBeforeEvent (point, option)) {
			// Either the category option or an event-id option can request the step back.
			return MOVE_OPT_RESULT.BACK_PREV;
		}
		
		// 避ける
		if (option.isSet (MoveOption.TYPE.THROUGH, MoveOption.PARAM.TRAP) ||
		    (option.isSet (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.TRAP) && !isLast) ||
		    isThroughEvent (point, option, isLast)) {
			// A passed trap is recorded as avoided, so later visits skip it.
			scene.unitCtrl.playerCtrl.chara.playerDungeon.addAvoidanceEvent (point.data.data.pointId, GameMainPlayer.EVENT.POINT_EVENT);
			return MOVE_OPT_RESULT.NONE;
		}

		// トラップが発生する可能性がある地点も確率で分岐させる
		if (point.isOpened () && !isLast && !isStopForceEvent (point, option, isLast)) {
			//　表示済み再訪問地点 or 未表示位置
			uint incidenceRate = point.data.eve.extParam.incidence > 100 ? 100 : point.data.eve.extParam.incidence;
			// 基本50% 強制表示地点で10%
            uint invalidTargetPerAtParalysis = (uint)(point.isForceOpened() ? INVALID_TARGET_PER_AT_PARALYSIS : 50);
			// The chance shrinks as incidence rises. In the 50 case with incidence 40, the result
			// is 50 * 60 / 100 = 30. Incidence above 100 is clamped so the subtraction cannot
			// underflow.
			uint invalidTargetPer = invalidTargetPerAtParalysis * (100 - incidenceRate) / 100;

			// On success the trap fires and stops the move; on failure it is marked avoided.
			if(MathExtension.simulateProbability(invalidTargetPer)) {
				invoker.addInvocationEvent (GameMainPlayer.EVENT.POINT_EVENT);
				return MOVE_OPT_RESULT.STOP;
			}else{
				scene.unitCtrl.playerCtrl.chara.playerDungeon.addAvoidanceEvent (point.data.data.pointId, GameMainPlayer.EVENT.POINT_EVENT);
				return MOVE_OPT_RESULT.NONE;
			}
		} else {
			// Unopened points, the final step and forced event ids always trigger the trap.
			invoker.addInvocationEvent (GameMainPlayer.EVENT.POINT_EVENT);
			return MOVE_OPT_RESULT.STOP;
		}
	}

	/// <summary>
	/// 非トラップ地点でのイベント判定
	/// </summary>
	private static MOVE_OPT_RESULT checkNoTrapEvent (GameMainScene scene, GameMainPlayer invoker, GameMainDungeonPoint point, MoveOption option, bool isLast)
	{
		if (!point.data.isExistsEvent) {
			return MOVE_OPT_RESULT.NONE;
		}
		
		// Enemy and trap event ids are left to their own checks.
		AbstractMasterDungeonEvent.EVENT_ID eventId = point.data.eve.m.eventId;
		
		// もんすたイベントは個別である
		if (eventId == AbstractMasterDungeonEvent.EVENT_ID.ENEMY) {
			return MOVE_OPT_RESULT.NONE;
		}
		
		// トラップも処理済み
		if (AbstractMasterDungeonEvent.TRAP_ID_BITS.isUp(eventId)) {
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 直前で止める
		if (option.isSet (MoveOption.TYPE.STOP_BEFORE, MoveOption.PARAM.NO_TRAP) ||
		    isStopBeforeEvent (point, option)) {
			// Either the category option or an event-id option can request the step back.
			return MOVE_OPT_RESULT.BACK_PREV;
		}
		
		// 避ける
		if (option.isSet (MoveOption.TYPE.THROUGH, MoveOption.PARAM.NO_TRAP) ||
		    (option.isSet (MoveOption.TYPE.THROUGH_NO_LAST, MoveOption.PARAM.NO_TRAP) && !isLast) ||
		    isThroughEvent (point, option, isLast)) {
			// Passed non-trap events are not recorded as avoided.
			return MOVE_OPT_RESULT.NONE;
		}
		
		// 強制停止
		if (option.isSet (MoveOption.TYPE.STOP_FORCE, MoveOption.PARAM.NO_TRAP) ||
		    isLast ||
		    GameMainSceneUtils.isOccurEvent (point.data, isLast) ||
		    isStopForceEvent (point, option, isLast)) {
			// The event fires on the final step, under a forced stop, or when
			// GameMainSceneUtils.isOccurEvent reports that it occurs.
			invoker.addInvocationEvent (GameMainPlayer.EVENT.POINT_EVENT);
			return MOVE_OPT_RESULT.STOP;
		}
		
		// Any other event is passed by without stopping.
		return MOVE_OPT_RESULT.NONE;
	}
}
