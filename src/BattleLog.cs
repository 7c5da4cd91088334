/*
 * Records a battle as an ordered list of log entries for replay, and restores scene state from
 * such a list. Each AbstractBattleLogParam subclass snapshots player, enemy and reward state when
 * BattleLog.addLog calls its init, and later turns that snapshot into a dictionary. BattleLog's
 * shared _snapShot dictionary holds the last value written for each key, and deltaCheckAdd and
 * forceAdd read and update it, so most values are emitted only when they differ from what an
 * earlier entry wrote. Entries must therefore be serialized in list order, and every serialize
 * call moves the shared snapshot forward. deserializeToData reads the list given to setLog,
 * applies the newest value of each key to the scene, then runs per-type restore functions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// バトルログ(リプレイを実現するために必要な情報).
/// </summary>
public class BattleLog {
	/// <summary>
	/// バトルログに記録するパラメーターの抽象クラス.
	/// </summary>
	public abstract class AbstractBattleLogParam {
		//======================================================================================
		// スナップショット
		//======================================================================================
		// 変化したログだけを記録（バトル開始時に状態に＋したものは差分として記録されるなど）する仕組みのため、
		// 差分を作るためスナップショットをとって差分を計算する。
		// 初期化時にスナップショットを撮る

		//======================================================================================
		// プレイヤー変更データ
		//======================================================================================
		/// <summary>
		/// 経験値獲得率のスナップショット.
		/// </summary>
		private float _expGetRatio;

		/// <summary>
		/// 資金獲得率のスナップショット.
		/// </summary>
		private float _moneyGetRatio;

		/// <summary>
		/// 幸運ポイント獲得率のスナップショット.
		/// </summary>
		private float _luckGetRatio;

		/// <summary>
		/// プレイヤーキャラクターが経験値を得ることが出来るか.
		/// </summary>
		private bool _gettableExp;

		/// <summary>
		/// プレイヤーキャラクターが幸運ポイントを得ることが出来るか.
		/// </summary>
		private bool _gettableLuck;

		/// <summary>
		/// プレイヤーキャラクターが資金を得ることが出来るか.
		/// </summary>
		private bool _gettableMoney;

		/// <summary>
		/// プレイヤーキャラクターがアイテムを得ることが出来るか.
		/// </summary>
		private bool _gettableItem;

		//======================================================================================
		// バトルデータ
		//======================================================================================
		/// <summary>
		/// バトルログ.
		/// </summary>
		private BattleLog _logger;

		/// <summary>
		/// 幸運ポイントのスナップショット.
		/// </summary>
		private uint _luck;

		/// <summary>
		/// 資金のスナップショット.
		/// </summary>
		private uint _money;

		/// <summary>
		/// 獲得資金のスナップショット.
		/// </summary>
		private uint _tempMoney;

		//======================================================================================
		// プレイヤー変更データ
		//======================================================================================
		/// <summary>
		/// プレイヤーが受けたダメージのスナップショット.
		/// </summary>
		private List<uint> _playerDamages;

		/// <summary>
		/// Total damage kept apart from _playerDamages; logHpDiff uses this total, not the sum of
		/// the list, to compute the HP after damage.
		/// </summary>
		private uint _playerAllDamage;

		/// <summary>
		/// プレイヤーが受けた回復のスナップショット.
		/// </summary>
		private List<uint> _playerHeals;

		/// <summary>
		/// Total healing kept apart from _playerHeals; logHpDiff uses this total, not the sum of
		/// the list, to compute the healed HP.
		/// </summary>
		private uint _playerAllHeal;

		/// <summary>
		/// プレイヤーの体力のスナップショット.
		/// </summary>
		private uint _playerHp;

		/// <summary>
		/// プレイヤーのバトル状態異常のスナップショット.
		/// <param name="key">CONDITION</param>
		/// <param name="value">AbstractUnit.ConditionParam</param>
		/// </summary>
		private Hashtable _playerConditions;

		/// <summary>
		/// プレイヤーの属性耐性倍率のスナップショット.
		/// <param name="key">BattleAttr.ATTR</param>
		/// <param name="value">AbstractUnit.AttrParam</param>
		/// </summary>
		private Hashtable _playerAttrTolerances;

		//======================================================================================
		// エネミー変更データ
		//======================================================================================
		/// <summary>
		/// エネミーが受けたダメージのスナップショット.
		/// </summary>
		private List<uint> _enemyDamages;

		/// <summary>
		/// Enemy counterpart of _playerAllDamage, passed to logHpDiff as the damage total.
		/// </summary>
		private uint _enemyAllDamage;

		/// <summary>
		/// エネミーが受けた回復のスナップショット.
		/// </summary>
		private List<uint> _enemyHeals;

		/// <summary>
		/// Enemy counterpart of _playerAllHeal, passed to logHpDiff as the heal total.
		/// </summary>
		private uint _enemyAllHeal;

		/// <summary>
		/// エネミーの体力のスナップショット.
		/// </summary>
		private uint _enemyHp;

		/// <summary>
		/// エネミーのバトル状態異常のスナップショット.
		/// <param name="key">CONDITION</param>
		/// <param name="value">AbstractUnit.ConditionParam</param>
		/// </summary>
		private Hashtable _enemyConditions;

		/// <summary>
		/// エネミーの属性耐性倍率のスナップショット.
		/// <param name="key">BattleAttr.ATTR</param>
		/// <param name="value">AbstractUnit.AttrParam</param>
		/// </summary>
		private Hashtable _enemyAttrTolerances;

		//======================================================================================
		// プロパティ
		//======================================================================================
		/// <summary>
		/// ログを記録するバトルシーン.
		/// </summary>
		public BattleLog logger {
			// Set only by init; serialize asserts it is non-null, so an entry must go through
			// BattleLog.addLog before it is serialized.
			get {
				return _logger;
			}
		}

		/// <summary>
		/// ログタイプ名.
		/// </summary>
		protected abstract string logTypeName {
			// Each concrete entry returns a fixed name, which serialize writes under logTypeName;
			// the refresh filters and the restore lookup in BattleLog both key on it.
			get;
		}

		/// <summary>
		/// Called by BattleLog.addLog with that log. The logger is stored first because every later
		/// read goes through _logger.scene. Scalar values and new lists built from the damage and
		/// heal lists are taken as they stand, while the condition and attribute tables start from
		/// the unit's current effects and are then adjusted by the controller's grant and decrease
		/// plans, so the snapshot describes the state those plans lead to.
		/// </summary>
		public void init(BattleLog logger)
		{
			//======================================================================================
			// バトルデータの変更をスナップショット
			//======================================================================================
			_logger = logger;

			BattlePlayer player = _logger.scene.playerCtrl;
			BattleEnemy enemy = _logger.scene.enemyCtrl;
			// Luck and temporary money come from the current character, while money comes from the
			// player object itself.
			PlayerCharacter playerCharacter = _logger.scene.playerCtrl.player.getCurrentPlayerCharacter();

			_luck = playerCharacter.luck;
			_money = _logger.scene.playerCtrl.player.money;
			_tempMoney = playerCharacter.tempMoney;
			// Gain ratios and gettable flags live on the scene's enemyBattle object, not on either
			// unit.
			_expGetRatio = _logger.scene.enemyBattle.expGetRatio;
			_luckGetRatio = _logger.scene.enemyBattle.luckGetRatio;
			_moneyGetRatio = _logger.scene.enemyBattle.moneyGetRatio;
			_gettableExp = _logger.scene.enemyBattle.gettableExp;
			_gettableLuck = _logger.scene.enemyBattle.gettableLuck;
			_gettableMoney = _logger.scene.enemyBattle.gettableMoney;
			_gettableItem = _logger.scene.enemyBattle.gettableItem;

			//======================================================================================
			// プレイヤー変更データのスナップショット
			//======================================================================================
			_playerHp = player.unit.hp;
			// Building a new list lets the AddRange below append log-only values without changing
			// the list getDamages returned.
			_playerDamages = new List<uint>(player.getDamages());
			_playerAllDamage = player.getAllDamage();
			_playerHeals = new List<uint>(player.getHeals());
			_playerAllHeal = player.getAllHeal();
			_playerConditions = new Hashtable();
			_playerAttrTolerances = new Hashtable();

			//-------------------------------------------------------------
			// ログ専用の値を格納
			//-------------------------------------------------------------
			_playerDamages.AddRange(new List<uint>(player.getLogOnlyDamages()));
			// Values the controller keeps only for the log are folded into this entry's lists and
			// totals, so logHpDiff accounts for them.
			_playerAllDamage += player.getLogOnlyAllDamage();
			_playerHeals.AddRange(new List<uint>(player.getLogOnlyHeals()));
			_playerAllHeal += player.getLogOnlyAllHeal();
			// Clearing them here hands each log-only value to exactly one entry, the next one
			// initialised after it was recorded.
			player.clearLogOnlyValueInfos();

			// Hashtable.Add throws on a duplicate key, so this loop needs getConditionParams to
			// hold at most one entry per condition type.
			foreach (AbstractUnit.ConditionParam conditionParam in player.unit.getConditionParams()) {
				AbstractUnit.CONDITION condition = conditionParam.type;
				_playerConditions.Add(condition, new AbstractUnit.ConditionParam(conditionParam));
			}

			// Planned grants are folded in: a type already present is combined through
			// AbstractUnit.mergeCondition, a new type is added, and the indexer assignment inserts
			// or replaces without throwing.
			foreach (AbstractUnit.ConditionParam conditionParam in player.getConditionsOfGrantPlan()) {
				AbstractUnit.CONDITION condition = conditionParam.type;
				AbstractUnit.ConditionParam conds = null;
				if (_playerConditions.ContainsKey(condition)) {
					AbstractUnit.ConditionParam existsConds = _playerConditions[condition] as AbstractUnit.ConditionParam;
					conds = AbstractUnit.mergeCondition(existsConds, conditionParam);
				} else {
					conds = new AbstractUnit.ConditionParam(conditionParam);
				}
				_playerConditions[condition] = conds;
			}

			// As with conditions, Add requires each attribute to appear at most once in
			// getTmpAttrTolerances.
			foreach (AbstractUnit.AttrParam attrParam in player.unit.getTmpAttrTolerances()) {
				BattleAttr.ATTR attr = attrParam.attr;
				_playerAttrTolerances.Add(attr, new AbstractUnit.AttrParam(attrParam));
			}

			// Unlike conditions, a planned tolerance replaces any existing entry for the same
			// attribute outright, with no merge.
			foreach (AbstractUnit.AttrParam attrParam in player.getAttrTolerancesOfGrantPlan()) {
				BattleAttr.ATTR attr = attrParam.attr;
				AbstractUnit.AttrParam param = new AbstractUnit.AttrParam(attrParam);
				_playerAttrTolerances[attr] = param;
			}

			// NOTE 「ターン経過型の設定」は、付与したターンにターン消費しても変化させるため、バトルログに記録する。
			foreach (AbstractUnit.ConditionDelta conditionDlta in player.getConditionsOfDecreasePlan()) {
				// For each planned decrease, the matching snapshot entry's turn count is lowered
				// by dTurn and the entry is removed once isEndTurn reports it finished. A delta
				// whose type has no entry in the table, or whose paramType matches neither case,
				// changes nothing.
				AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE paramType = conditionDlta.before.paramType;
				switch (paramType) {
				case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION:
					AbstractUnit.ConditionParam condParam = conditionDlta.before as AbstractUnit.ConditionParam;
					AbstractUnit.CONDITION condition = condParam.type;
					if (_playerConditions.ContainsKey(condition)) {
						AbstractUnit.ConditionParam conds = _playerConditions[condition] as AbstractUnit.ConditionParam;
						conds.addTurn(-conditionDlta.dTurn);
						if (conds.isEndTurn) {
							// 該当ターンが来たので、設定を解除
							_playerConditions.Remove(condition);
						}
					}
					break;
				case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE:
					AbstractUnit.AttrParam attrParam = conditionDlta.before as AbstractUnit.AttrParam;
					BattleAttr.ATTR attr = attrParam.attr;
					if (_playerAttrTolerances.ContainsKey(attr)) {
						AbstractUnit.AttrParam attrs = _playerAttrTolerances[attr] as AbstractUnit.AttrParam;
						attrs.addTurn(-conditionDlta.dTurn);
						if (attrs.isEndTurn) {
							// 該当ターンが来たので、設定を解除
							_playerAttrTolerances.Remove(attr);
						}
					}
					break;
				default:
					break;
				}
			}

			//======================================================================================
			// エネミー変更データのスナップショット
			//======================================================================================
			_enemyHp = enemy.unit.hp;
			// The enemy block mirrors the player block step for step against enemyCtrl, so a
			// change to one usually needs the same change in the other.
			_enemyDamages = new List<uint>(enemy.getDamages());
			_enemyAllDamage = enemy.getAllDamage();
			_enemyHeals = new List<uint>(enemy.getHeals());
			_enemyAllHeal = enemy.getAllHeal();
			_enemyConditions = new Hashtable();
			_enemyAttrTolerances = new Hashtable();

			//-------------------------------------------------------------
			// ログ専用の値を格納
			//-------------------------------------------------------------
			_enemyDamages.AddRange(new List<uint>(enemy.getLogOnlyDamages()));
			_enemyAllDamage += enemy.getLogOnlyAllDamage();
			_enemyHeals.AddRange(new List<uint>(enemy.getLogOnlyHeals()));
			_enemyAllHeal += enemy.getLogOnlyAllHeal();
			// As for the player, clearing here hands the enemy's log-only values to this entry
			// alone.
			enemy.clearLogOnlyValueInfos();

			foreach (AbstractUnit.ConditionParam conditionParam in enemy.unit.getConditionParams()) {
				AbstractUnit.CONDITION condition = conditionParam.type;
				_enemyConditions.Add(condition, new AbstractUnit.ConditionParam(conditionParam));
			}
			foreach (AbstractUnit.ConditionParam conditionParam in enemy.getConditionsOfGrantPlan()) {
				AbstractUnit.CONDITION condition = conditionParam.type;
				AbstractUnit.ConditionParam conds = null;
				if (_enemyConditions.ContainsKey(condition)) {
					AbstractUnit.ConditionParam existsConds = _enemyConditions[condition] as AbstractUnit.ConditionParam;
					conds = AbstractUnit.mergeCondition(existsConds, conditionParam);
				} else {
					conds = new AbstractUnit.ConditionParam(conditionParam);
				}
				_enemyConditions[condition] = conds;
			}

			foreach (AbstractUnit.AttrParam attrParam in enemy.unit.getTmpAttrTolerances()) {
				BattleAttr.ATTR attr = attrParam.attr;
				_enemyAttrTolerances.Add(attr, new AbstractUnit.AttrParam(attrParam));
			}
			foreach (AbstractUnit.AttrParam attrParam in enemy.getAttrTolerancesOfGrantPlan()) {
				BattleAttr.ATTR attr = attrParam.attr;
				AbstractUnit.AttrParam param = new AbstractUnit.AttrParam(attrParam);
				_enemyAttrTolerances[attr] = param;
			}

			// NOTE 「ターン経過型の設定」は、付与したターンにターン消費しても変化させるため、バトルログに記録する。
			foreach (AbstractUnit.ConditionDelta conditionDlta in enemy.getConditionsOfDecreasePlan()) {
				AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE paramType = conditionDlta.before.paramType;
				switch (paramType) {
				case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION:
					AbstractUnit.ConditionParam condParam = conditionDlta.before as AbstractUnit.ConditionParam;
					AbstractUnit.CONDITION condition = condParam.type;
					if (_enemyConditions.ContainsKey(condition)) {
						AbstractUnit.ConditionParam conds = _enemyConditions[condition] as AbstractUnit.ConditionParam;
						conds.addTurn(-conditionDlta.dTurn);
						if (conds.isEndTurn) {
							// 該当ターンが来たので、設定を解除
							_enemyConditions.Remove(condition);
						}
					}
					break;
				case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE:
					AbstractUnit.AttrParam attrParam = conditionDlta.before as AbstractUnit.AttrParam;
					BattleAttr.ATTR attr = attrParam.attr;
					if (_enemyAttrTolerances.ContainsKey(attr)) {
						AbstractUnit.AttrParam attrs = _enemyAttrTolerances[attr] as AbstractUnit.AttrParam;
						attrs.addTurn(-conditionDlta.dTurn);
						if (attrs.isEndTurn) {
							// 該当ターンが来たので、設定を解除
							_enemyAttrTolerances.Remove(attr);
						}
					}
					break;
				default:
					break;
				}
			}
		}

		//======================================================================================
		// ログメソッド
		//======================================================================================
		/// <summary>
		/// ユニットの体力変化ログを取得する処理.
		/// </summary>
		private void logHpDiff(Dictionary<string, object> output, string hpKey, uint hp, uint hpMax, string damagesKey, List<uint> damages, uint allDamage, string healsKey, List<uint> heals, uint allHeal)
		{
			// Rebuilds one unit's HP change in two stages. Healing is applied first and capped at
			// hpMax: with hp 80, hpMax 100 and allHeal 30, the sum 110 exceeds 100, so healHp
			// stays 100.
			uint healHp = hpMax;
			if (hp + allHeal <= hpMax) {
				healHp = hp + allHeal;
			}
			// When heals were recorded, the healed HP goes through deltaCheckAdd, so it reaches
			// output only if it differs from the shared snapshot, while the heal list itself is
			// always written.
			if (heals.Count > 0) {
				List<object> hs = new List<object>();
				foreach (uint h in heals) {
					hs.Add(h);
				}
				logger.deltaCheckAdd(output, hpKey, healHp);
				output.Add(healsKey, hs);
			}

			// Damage is then taken from the healed value and floored at 0 because the values are
			// unsigned; continuing the example, allDamage 40 gives 60 and allDamage 120 gives 0.
			uint afterDamageHp = healHp;
			if (afterDamageHp > allDamage) {
				afterDamageHp -= allDamage;
			} else {
				afterDamageHp = 0;
			}

			// ダメージと回復の務衡を保つために、記録されたダメージまたは回復数を使ってHPを仮に＋－計算し、
			// 前後のHPの大小比較はここのHPを使う
			if (damages.Count > 0) {
				List<object> ds = new List<object>();
				foreach (uint d in damages) {
					ds.Add(d);
				}
				// This second deltaCheckAdd on the same key overwrites the healed HP in output and
				// in the snapshot, so an entry holding both lists ends with the post-damage HP.
				logger.deltaCheckAdd(output, hpKey, afterDamageHp);
				output.Add(damagesKey, ds);
			}

			// ダメージと回復が同時に存在した場合、暗黙的に補填している可能性がある。
			// 暗黙的に補填している場合の処理
			if (damages.Count <= 0 || heals.Count <= 0) {
				// When at least one list is empty, HP may still have moved with no matching
				// recorded value. The callback runs only if afterDamageHp differs from the
				// snapshot, receives the previous HP, and writes the gap as a single damage or
				// heal in whichever list is still empty.
				logger.deltaCheckAdd(output, hpKey, afterDamageHp, (uint beforeHp) =>
					{
						// Example: snapshot HP 70, afterDamageHp 55 and no recorded damages, so a
						// damage list of [15] is added; with snapshot 55 and afterDamageHp 70 and
						// no heals, a heal list of [15] is added instead.
						if (beforeHp > afterDamageHp) {
							if (damages.Count > 0) {
								// おそらくだが、ここには来ない
								return;
							}
							output.Add(damagesKey, new List<object>() {
								beforeHp - afterDamageHp
							});
						} else {
							if (heals.Count > 0) {
								return;
							}
							// On the very first record of this key, deltaCheckAdd passes the new
							// value itself, so beforeHp equals afterDamageHp and, with no heals
							// recorded, a heal list holding 0 is written.
							output.Add(healsKey, new List<object>() {
								afterDamageHp - beforeHp
							});
						}
					}
				);
			}
		}

		/// <summary>
		/// ユニットのバトル状態異常の変化ログを取得する処理.
		/// </summary>
		private void logConditionsDiff(Dictionary<string, object> output, string conditionsKey, string enabledConditionsKey, string disabledConditionsKey, string updateConditionsKey, Hashtable conditions)
		{
			// Serialises every current condition and classifies it against the list stored in the
			// shared snapshot under conditionsKey: absent there means enabled, and present with
			// different values, turn or elapsedTurnFlg means updated.
			if (conditions == null) {
				// 設定無し
				return;
			}

			// シリアルデータ
			List<object> cs = new List<object>();
			// 付与されたデータのみ(シリアルデータ)
			List<object> enabled = new List<object>();
			// 解除されたデータのみ(シリアルデータ)
			List<object> disabled = new List<object>();
			// 更新されたデータのみ(シリアルデータ)
			List<object> updated = new List<object>();

			foreach (DictionaryEntry entry in conditions) {
				AbstractUnit.CONDITION condition = (AbstractUnit.CONDITION)entry.Key;
				AbstractUnit.ConditionParam conds = entry.Value as AbstractUnit.ConditionParam;
				Dictionary<string, object> serialCond = new Dictionary<string, object>();

				// 差分チェック
				// 該当データが無ければ差分あり
				List<object> values = new List<object>();
				foreach (uint value in conds.values) {
					values.Add(value);
				}
				serialCond.Add("values", values);
				// type is stored as an int, and checkConditionDiff and deserializeToData read it
				// back through casts.
				serialCond.Add("type", (int)condition);
				serialCond.Add("elapsedTurnFlg", conds.elapsedTurnFlg);
				// turn is the string from turnStr, and checkConditionDiff compares that string,
				// not a number.
				serialCond.Add("turn", conds.turnStr);
				// With no snapshot list yet, every current condition counts as newly enabled.
				if (_logger._snapShot.ContainsKey(conditionsKey)) {
					List<object> beforeSerialConds = _logger._snapShot[conditionsKey] as List<object>;
					DIFF diff = checkConditionDiff(conditionsKey, beforeSerialConds, serialCond);
					switch (diff) {
					case DIFF.ADD:
						// なかったパターン
						enabled.Add(serialCond);
						break;
					case DIFF.UPDATE:
						// 数値が変動したパターン
						updated.Add(serialCond);
						break;
					default:
						break;
					}
				} else {
					// なかったパターン
					enabled.Add(serialCond);
				}

				cs.Add(serialCond);
			}
			// 前回あって今回ないデータを解除として検出する
			if (_logger._snapShot.ContainsKey(conditionsKey)) {
				List<object> beforeSerialConds = _logger._snapShot[conditionsKey] as List<object>;
				foreach (Dictionary<string, object> serialCond in beforeSerialConds) {
					// The roles swap here: each previous entry is looked up in the current list,
					// so ADD now means that type is gone, and the previous dictionary is reported
					// as disabled.
					DIFF diff = checkConditionDiff(conditionsKey, cs, serialCond);
					if (diff == DIFF.ADD) {
						// 今回はなくて、前回はあるパターン
						disabled.Add(serialCond);
					}
				}
			}

			// 強制出力
			if (enabled.Count > 0) {
				// forceAdd writes these lists without comparison and also stores them in the
				// shared snapshot under their own keys.
				logger.forceAdd(output, enabledConditionsKey, enabled);
			}
			if (disabled.Count > 0) {
				logger.forceAdd(output, disabledConditionsKey, disabled);
			}
			if (updated.Count > 0) {
				logger.forceAdd(output, updateConditionsKey, updated);
			}
			// The full current list replaces the snapshot only when something changed; otherwise
			// neither output nor snapshot is touched, and the next entry compares against the same
			// older list. With no conditions and no snapshot list yet, nothing is written at all.
			if (enabled.Count > 0 || disabled.Count > 0 || updated.Count > 0) {
				// スナップショットをとる
				logger.forceAdd(output, conditionsKey, cs);
			}
		}

		/// <summary>
		/// 新旧条件比較.
		/// </summary>
		private DIFF checkConditionDiff(string conditionsKey, List<object> toConditions, Dictionary<string, object> fromCondition)
		{
			// Returns ADD when toConditions has no entry of the same type, UPDATE when the
			// compared values, the turn string or elapsedTurnFlg differ, otherwise NONE;
			// conditionsKey is not read.
			Dictionary<string, object> toCondition = null;

			AbstractUnit.CONDITION condition = (AbstractUnit.CONDITION)fromCondition["type"];
			// The loop does not break, so if several entries share a type, the last one is the one
			// compared.
			foreach (Dictionary<string, object> natCondition in toConditions) {
				if ((int)natCondition["type"] != (int)condition) {
					continue;
				}
				toCondition = natCondition;
			}

			// なかったパターン
			if (toCondition == null) {
				return DIFF.ADD;
			}

			List<object> toValues = toCondition["values"] as List<object>;
			List<object> fromValues = fromCondition["values"] as List<object>;
			// Only the first getConditionValuesLength(condition) values are compared, and both
			// lists must hold at least that many, or the List indexer throws.
			for (int k = 0; k < AbstractUnit.getConditionValuesLength(condition); k++) {
				if ((uint)toValues[k] != (uint)fromValues[k]) {
					return DIFF.UPDATE;
				}
			}
			if ((string)toCondition["turn"] != (string)fromCondition["turn"]) {
				return DIFF.UPDATE;
			}
			if ((bool)toCondition["elapsedTurnFlg"] != (bool)fromCondition["elapsedTurnFlg"]) {
				return DIFF.UPDATE;
			}
			return DIFF.NONE;
		}

		/// <summary>
		/// ユニットの耐性(属性)変化ログを取得する処理.
		/// </summary>
		private void logAttrTolerancesDiff(Dictionary<string, object> output, string attrTolerancesKey, string enabledAttrTolerancesKey, string disabledAttrTolerancessKey, string updateAttrTolerancessKey, Hashtable attrTolerances)
		{
			// Same procedure as logConditionsDiff, keyed by attribute and comparing
			// elapsedTurnFlg, tolerance, turnMax and turn.
			if (attrTolerances == null) {
				// 設定無し
				return;
			}

			// シリアルデータ
			List<object> ats = new List<object>();
			// 付与されたデータのみ(シリアルデータ)
			List<object> enabled = new List<object>();
			// 解除されたデータのみ(シリアルデータ)
			List<object> disabled = new List<object>();
			// 更新されたデータのみ(シリアルデータ)
			List<object> updated = new List<object>();

			foreach (DictionaryEntry entry in attrTolerances) {
				BattleAttr.ATTR attr = (BattleAttr.ATTR)entry.Key;
				AbstractUnit.AttrParam attrs = entry.Value as AbstractUnit.AttrParam;
				Dictionary<string, object> serialAttr = new Dictionary<string, object>();

				// 差分チェック
				// 該当データが無ければ差分あり
				serialAttr.Add("attr", (int)attr);
				serialAttr.Add("elapsedTurnFlg", attrs.elapsedTurnFlg);
				// tolerance is stored as an int, and turnMax keeps its own type, which
				// checkAttrToleranceDiff unboxes as uint.
				serialAttr.Add("tolerance", (int)attrs.tolerance);
				serialAttr.Add("turnMax", attrs.turnMax);
				serialAttr.Add("turn", attrs.turnStr);
				if (_logger._snapShot.ContainsKey(attrTolerancesKey)) {
					List<object> beforeSerialConds = _logger._snapShot[attrTolerancesKey] as List<object>;
					DIFF diff = checkAttrToleranceDiff(attrTolerancesKey, beforeSerialConds, serialAttr);
					switch (diff) {
					case DIFF.ADD:
						// なかったパターン
						enabled.Add(serialAttr);
						break;
					case DIFF.UPDATE:
						// 数値が変動したパターン
						updated.Add(serialAttr);
						break;
					default:
						break;
					}
				} else {
					// なかったパターン
					enabled.Add(serialAttr);
				}

				ats.Add(serialAttr);
			}
			// 前回あって今回ないデータを解除として検出する
			if (_logger._snapShot.ContainsKey(attrTolerancesKey)) {
				List<object> beforeSerialConds = _logger._snapShot[attrTolerancesKey] as List<object>;
				foreach (Dictionary<string, object> serialCond in beforeSerialConds) {
					// As with conditions, looking up a previous entry in the current list and
					// getting ADD marks that attribute as disabled.
					DIFF diff = checkAttrToleranceDiff(attrTolerancesKey, ats, serialCond);
					if (diff == DIFF.ADD) {
						// 今回はなくて、前回はあるパターン
						disabled.Add(serialCond);
					}
				}
			}

			// 強制出力
			if (enabled.Count > 0) {
				logger.forceAdd(output, enabledAttrTolerancesKey, enabled);
			}
			if (disabled.Count > 0) {
				logger.forceAdd(output, disabledAttrTolerancessKey, disabled);
			}
			if (updated.Count > 0) {
				logger.forceAdd(output, updateAttrTolerancessKey, updated);
			}
			// As for conditions, the full list and its snapshot are replaced only when at least
			// one attribute was enabled, disabled or updated.
			if (enabled.Count > 0 || disabled.Count > 0 || updated.Count > 0) {
				// スナップショットをとる
				logger.forceAdd(output, attrTolerancesKey, ats);
			}
		}

		/// <summary>
		/// 新旧属性耐性比較.
		/// </summary>
		private DIFF checkAttrToleranceDiff(string attrTolerancesKey, List<object> toAttrTolerances, Dictionary<string, object> fromAttrTolerance)
		{
			// Picks the last entry in toAttrTolerances with the same attr and returns ADD if there
			// is none; otherwise it returns UPDATE at the first differing field among
			// elapsedTurnFlg, tolerance, turnMax and turn, since the attr check right after the
			// match compares equal values.
			Dictionary<string, object> toAttrTolerance = null;

			foreach (Dictionary<string, object> nat in toAttrTolerances) {
				if ((int)nat["attr"] != (int)fromAttrTolerance["attr"]) {
					continue;
				}
				toAttrTolerance = nat;
			}

			// なかったパターン
			if (toAttrTolerance == null) {
				return DIFF.ADD;
			}

			if ((int)toAttrTolerance["attr"] != (int)fromAttrTolerance["attr"]) {
				return DIFF.UPDATE;
			}
			if ((bool)toAttrTolerance["elapsedTurnFlg"] != (bool)fromAttrTolerance["elapsedTurnFlg"]) {
				return DIFF.UPDATE;
			}
			if ((int)toAttrTolerance["tolerance"] != (int)fromAttrTolerance["tolerance"]) {
				return DIFF.UPDATE;
			}
			if ((uint)toAttrTolerance["turnMax"] != (uint)fromAttrTolerance["turnMax"]) {
				return DIFF.UPDATE;
			}
			if ((string)toAttrTolerance["turn"] != (string)fromAttrTolerance["turn"]) {
				return DIFF.UPDATE;
			}
			return DIFF.NONE;
		}

		/// <summary>
		/// 差分区分
		/// </summary>
		private enum DIFF
		{
			/// <summary>
			/// 変化なし
			/// </summary>
			NONE,
			/// <summary>
			/// 追加
			/// </summary>
			ADD,
			/// <summary>
			/// 更新
			/// </summary>
			UPDATE
		}

		/// <summary>
		/// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
		/// </summary>
		/// <returns>ログ情報一覧(シリアライズ済み).</returns>
		public virtual Dictionary<string, object> serialize()
		{
			// Every tracked value goes through the shared snapshot, so calling this moves the
			// snapshot; serialising the same entry twice gives a smaller second result because its
			// values are already recorded.
			Sys.assert(_logger != null, "logger is null.");

			Dictionary<string, object> serialLog = new Dictionary<string, object>();
			serialLog.Add("logTypeName", logTypeName);

			//======================================================================================
			// バトルデータの変更を記録
			//======================================================================================
			logger.deltaCheckAdd(serialLog, "luck", _luck, (uint beforeLuck) =>
				{
					// The callback runs only when luck is new or has changed. The uint subtraction
					// wraps and the int cast turns it back into a signed difference in unchecked
					// arithmetic, so luck falling from 80 to 50 gives luckDiff -30; on the first
					// record the callback receives the new value itself, giving 0.
					serialLog.Add("luckDiff", (int)(_luck - beforeLuck));
				}
			);
			// money and tempMoney follow the same pattern as luck, each with its own diff key.
			logger.deltaCheckAdd(serialLog, "money", _money, (uint beforeMoney) =>
				{
					serialLog.Add("moneyDiff", (int)(_money - beforeMoney));
				}
			);
			logger.deltaCheckAdd(serialLog, "tempMoney", _tempMoney, (uint beforeTempMoney) =>
				{
					serialLog.Add("tempMoneyDiff", (int)(_tempMoney - beforeTempMoney));
				}
			);

			// The ratios are compared as floats through IComparable, so any change, however small,
			// is logged along with a float difference.
			logger.deltaCheckAdd(serialLog, "luckGetRatio", _luckGetRatio, (float before) =>
				{
					serialLog.Add("luckGetRatioDiff", (_luckGetRatio - before));
				}
			);
			logger.deltaCheckAdd(serialLog, "expGetRatio", _expGetRatio, (float before) =>
				{
					serialLog.Add("expGetRatioDiff", (_expGetRatio - before));
				}
			);
			logger.deltaCheckAdd(serialLog, "moneyGetRatio", _moneyGetRatio, (float before) =>
				{
					serialLog.Add("moneyGetRatioDiff", (_moneyGetRatio - before));
				}
			);
			// The gettable flags get no diff key; bool's CompareTo makes any flip count as a
			// change.
			logger.deltaCheckAdd(serialLog, "gettableLuck", _gettableLuck);
			logger.deltaCheckAdd(serialLog, "gettableExp", _gettableExp);
			logger.deltaCheckAdd(serialLog, "gettableMoney", _gettableMoney);
			logger.deltaCheckAdd(serialLog, "gettableItem", _gettableItem);

			//======================================================================================
			// プレイヤーデータの変更を記録
			//======================================================================================
			logHpDiff(serialLog, "playerHp", _playerHp, _logger.startingPlayerHpMax, "playerDamages", _playerDamages, _playerAllDamage, "playerHeals", _playerHeals, _playerAllHeal);
			// Player and enemy use separate key names, so their condition and tolerance lists are
			// tracked separately in the shared snapshot.
			logConditionsDiff(serialLog, "playerConditions", "playerEnabledConditions", "playerDisabledConditions", "playerUpdateConditions", _playerConditions);
			logAttrTolerancesDiff(serialLog, "playerAttrTolerances", "playerEnabledAttrTolerances", "playerDisabledAttrTolerances", "playerUpdateAttrTolerances", _playerAttrTolerances);

			//======================================================================================
			// エネミーデータの変更を記録
			//======================================================================================
			logHpDiff(serialLog, "enemyHp", _enemyHp, _logger.scene.enemyCtrl.enemy.hpMax, "enemyDamages", _enemyDamages, _enemyAllDamage, "enemyHeals", _enemyHeals, _enemyAllHeal);
			logConditionsDiff(serialLog, "enemyConditions", "enemyEnabledConditions", "enemyDisabledConditions", "enemyUpdateConditions", _enemyConditions);
			logAttrTolerancesDiff(serialLog, "enemyAttrTolerances", "enemyEnabledAttrTolerances", "enemyDisabledAttrTolerances", "enemyUpdateAttrTolerances", _enemyAttrTolerances);

			return serialLog;
		}
	}

	/// <summary>
	/// リフレッシュ時のログ情報(差分だけ出力されるので必要).
	/// </summary>
    public class Reflesh : AbstractBattleLogParam {

		/// <summary>
		/// Reflesh.
		/// </summary>
		public const string LOG_TYPE_NAME = "reflesh";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			// Both BattleLog.serialize overloads drop entries with this name from their output,
			// but only after the entry's serialize has run, so its changes still move the shared
			// snapshot and later entries omit those values.
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// ターン開始時のログ情報(差分だけ出力されるので必要).
	/// </summary>
	public class TurnStart : AbstractBattleLogParam {
		/// <summary>
		/// TurnStart.
		/// </summary>
		public const string LOG_TYPE_NAME = "turnStart";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			// This and the other turn entries add nothing to the base output; they differ only in
			// the name written under logTypeName.
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// ターン終了時のログ情報(差分だけ出力されるので必要).
	/// </summary>
	public class TurnEnd : AbstractBattleLogParam {
		/// <summary>
		/// TurnEnd.
		/// </summary>
		public const string LOG_TYPE_NAME = "turnEnd";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// プレイヤーターン開始時のログ情報(差分だけ出力されるので必要).
	/// </summary>
	public class PlayerTurnStart : AbstractBattleLogParam {
		/// <summary>
		/// PlayerTurnStart.
		/// </summary>
		public const string LOG_TYPE_NAME = "playerTurnStart";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// エネミーターン開始時のログ情報(差分だけ出力されるので必要).
	/// </summary>
	public class EnemyTurnStart : AbstractBattleLogParam {
		/// <summary>
		/// EnemyTurnStart.
		/// </summary>
		public const string LOG_TYPE_NAME = "enemyTurnStart";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// プレイヤーターン終了時のログ情報(差分だけ出力されるので必要).
	/// </summary>
	public class PlayerTurnEnd : AbstractBattleLogParam {
		/// <summary>
		/// PlayerTurnEnd.
		/// </summary>
		public const string LOG_TYPE_NAME = "playerTurnEnd";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// エネミーターン終了時のログ情報(差分だけ出力されるので必要).
	/// </summary>
	public class EnemyTurnEnd : AbstractBattleLogParam {
		/// <summary>
		/// EnemyTurnEnd.
		/// </summary>
		public const string LOG_TYPE_NAME = "enemyTurnEnd";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

    /// <summary>
    /// Adds to the base output an optional burst condition, placed into enemyConditions, and an
    /// optional reload count.
    /// </summary>
    public class EnemyAttack : AbstractBattleLogParam {

        public const string LOG_TYPE_NAME = "enemyAttack";

        //======================================================================================
        // プロパティ
        //======================================================================================
        /// <summary>
        /// 発動したバーストカードを使用した状態異常.
        /// </summary>
        private AbstractUnit.ConditionParam _burstParam;

        /// <summary>
        /// リロード残数.
        /// </summary>
        private uint _reloadWait;

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }

        /// <summary>
        /// Both arguments are optional. A burst condition is kept only if it is non-null and not of
        /// type ENEMY_BURST, and reloadWait is stored either way but written only when it is
        /// non-zero.
        /// </summary>
        public EnemyAttack(AbstractUnit.ConditionParam burstParam = null, uint reloadWait = 0)
        {
            _reloadWait = reloadWait;
            if (burstParam == null) {
                return;
            }

            // 「敵のバーストカード」の状態異常は記録しない
            if (burstParam.type == AbstractUnit.CONDITION.ENEMY_BURST) {
                return;
            }

            _burstParam = burstParam;
        }

        /// <summary>
        /// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
        /// </summary>
        /// <returns>ログ情報一覧(シリアライズ済み).</returns>
        public override Dictionary<string, object> serialize()
        {
            // base.serialize runs first so that addBurstParam can see whether the diff already
            // wrote enemyConditions for this entry.
            Dictionary<string, object> serialLog = base.serialize();

            //======================================================================================
            // 上記で足りない情報を記録
            // バーストカードによるパラメーター計算の不具合回避
            //======================================================================================
            addBurstParam(serialLog);

            //======================================================================================
            // 上記で足りない情報を記録
            //======================================================================================
            addReloadWait(serialLog);
            return serialLog;
        }

        /// <summary>
        /// バーストカードに記録してある状態異常をdstに出力.
        /// </summary>
        /// <param name="dst">Dst.</param>
        private void addBurstParam(Dictionary<string, object> dst)
        {
            if (_burstParam == null) {
                return;
            }
            List<object> data = new List<object>();
            // When the base diff wrote no enemy conditions, the burst entry is added to a copy of
            // the previous enemy conditions snapshot.
            if (dst.ContainsKey("enemyConditions")) {
                // This list is the same object forceAdd stored in the shared snapshot, so adding
                // to it changes the snapshot as well.
                data = dst["enemyConditions"] as List<object>;
            } else if (logger._snapShot.ContainsKey("enemyConditions")) {
                data = new List<object>(logger._snapShot["enemyConditions"] as List<object>);
            }

            // The burst entry holds only values and type, and type here is the enum value itself,
            // while the condition diff stores an int.
            Dictionary<string, object> item = new Dictionary<string, object>();
            List<object> values = new List<object>();
            foreach (uint value in _burstParam.values) {
                values.Add(value);
            }

            // 状態異常
            item.Add("values", values);
            item.Add("type", _burstParam.type);

            // 追加
            data.Add(item);

            // 上書き
            logger.forceAdd(dst, "enemyConditions", data);
        }

        /// <summary>
        /// リロード残数をdstに追加.
        /// </summary>
        /// <param name="dst">Dst.</param>
        private void addReloadWait(Dictionary<string, object> dst)
        {
            // Zero stands for no reload count, and the key is then left out of the output.
            if (_reloadWait == 0) {
                return;
            }
            dst.Add("reloadWait", _reloadWait);
        }
    }

    /// <summary>
    /// Adds the used card's uid to the base output.
    /// </summary>
    public class UseSkillCard : AbstractBattleLogParam {

        public const string LOG_TYPE_NAME = "useSkillCard";

        private BattleCard _useCard;

        public UseSkillCard(BattleCard useCard)
        {
            _useCard = useCard;
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }

        /// <summary>
        /// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
        /// </summary>
        /// <returns>ログ情報一覧(シリアライズ済み).</returns>
        public override Dictionary<string, object> serialize()
        {
            Dictionary<string, object> serialLog = base.serialize();

            // _useCard is read only when serialize runs, so it must still be non-null at that
            // time.
            serialLog.Add("uid", _useCard.uid);

            return serialLog;
        }
    }

    /// <summary>
    /// Adds the burst card's uid and the bet amount to the base output.
    /// </summary>
    public class UseBurstCard : AbstractBattleLogParam {

        public const string LOG_TYPE_NAME = "useBurstCard";

        //======================================================================================
        // プロパティ
        //======================================================================================
        private BattleCard _useCard;
        private uint _bet;

        public UseBurstCard(BattleCard useCard, uint bet)
        {
            _useCard = useCard;
            _bet = bet;
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }

        /// <summary>
        /// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
        /// </summary>
        /// <returns>ログ情報一覧(シリアライズ済み).</returns>
        public override Dictionary<string, object> serialize()
        {
            Dictionary<string, object> serialLog = base.serialize();
            serialLog.Add("uid", _useCard.uid);
            serialLog.Add("bet", _bet);

            return serialLog;
        }
    }

    /// <summary>
    /// Adds the formation card's master id and the card ids of its members, in list order.
    /// </summary>
    public class UseFormationCard : AbstractBattleLogParam {

        public const string LOG_TYPE_NAME = "useFormationCard";

        //======================================================================================
        // プロパティ
        //======================================================================================
        private MasterFormationCard _useFormationCard;
        private List<MasterBattleCard> _memberCards;

        public UseFormationCard(MasterFormationCard useFormationCard, List<MasterBattleCard> memberCards)
        {
            _useFormationCard = useFormationCard;
            _memberCards = memberCards;
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }

        public override Dictionary<string, object> serialize()
        {
            Dictionary<string, object> serialLog = base.serialize();
            serialLog.Add("masterId", _useFormationCard.cardId);
            List<object> memberCardIds = new List<object>();
            // An empty member list produces an empty memberCardIds list, not a missing key.
            foreach (MasterBattleCard card in _memberCards) {
                memberCardIds.Add(card.cardId);
            }
            serialLog.Add("memberCardIds", memberCardIds);

            return serialLog;
        }
    }

    /// <summary>
    /// Adds the controller's risk reload count when it was positive at construction time.
    /// </summary>
    public class Risk : AbstractBattleLogParam {

        public const string LOG_TYPE_NAME = "risk";

        //======================================================================================
        // プロパティ
        //======================================================================================
        private Hashtable _risks = new Hashtable();

        /// <summary>
        /// The count is read once here, so later changes to allRiskReloadWait do not reach this
        /// entry.
        /// </summary>
        public Risk(	AbstractBattleUnitController	unit )
		{
			if ( unit.allRiskReloadWait > 0 ) {
				_risks.Add( "reloadWait", unit.allRiskReloadWait );
			}
		}

		/// <summary>
		/// ログタイプ.
		/// </summary>
		/// <value>The type of the log.</value>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}

		/// <summary>
		/// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
		/// </summary>
		/// <returns>ログ情報一覧(シリアライズ済み).</returns>
		public override Dictionary<string, object> serialize()
        {
            Dictionary<string, object> serialLog = base.serialize();
            // Only string keys are copied, each with Add, so a key equal to one the base output
            // already holds would throw.
            foreach (DictionaryEntry entry in _risks) {
				string	key	=	entry.Key as string;
				if ( key == null ) {
					continue;
				}

				serialLog.Add(key, entry.Value);
            }

            return serialLog;
        }
    }

    /// <summary>
    /// Base for entries that add the int value of one condition type under condition.
    /// </summary>
    public abstract class AbstractConditionParam : AbstractBattleLogParam {
        //======================================================================================
        // プロパティ
        //======================================================================================
        private AbstractUnit.CONDITION _condition;

        public AbstractConditionParam(AbstractUnit.CONDITION condition)
        {
            _condition = condition;
        }

        /// <summary>
        /// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
        /// </summary>
        /// <returns>ログ情報一覧(シリアライズ済み).</returns>
        public override Dictionary<string, object> serialize()
        {
            Dictionary<string, object> serialLog = base.serialize();
            serialLog.Add("condition", (int)_condition);

            return serialLog;
        }
    }

    /// <summary>
    /// The four condition entries write the same fields and differ only in their type names.
    /// </summary>
    public class PlayerConditionDamage : AbstractConditionParam {

        public const string LOG_TYPE_NAME = "playerConditionDamage";

        public PlayerConditionDamage(AbstractUnit.CONDITION condition) : base(condition)
        {
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }
    }

    public class EnemyConditionDamage : AbstractConditionParam {

        public const string LOG_TYPE_NAME = "enemyConditionDamage";

        public EnemyConditionDamage(AbstractUnit.CONDITION condition) : base(condition) {
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }
    }

    public class PlayerConditionHeal : AbstractConditionParam {

        public const string LOG_TYPE_NAME = "playerConditionHeal";

        public PlayerConditionHeal(AbstractUnit.CONDITION condition) : base(condition)
        {
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }
    }

    public class EnemyConditionHeal : AbstractConditionParam {

        public const string LOG_TYPE_NAME = "enemyConditionHeal";

        public EnemyConditionHeal(AbstractUnit.CONDITION condition) : base(condition)
        {
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }
    }

    /// <summary>
    /// Base for entries that add a damage amount under damage.
    /// </summary>
    public abstract class AbstractHealFaintByDamage : AbstractBattleLogParam {
        //======================================================================================
        // プロパティ
        //======================================================================================
        private uint _damage;

        public AbstractHealFaintByDamage(uint damage)
        {
            _damage = damage;
        }

		/// <summary>
		/// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
		/// </summary>
		/// <returns>ログ情報一覧(シリアライズ済み).</returns>
		public override Dictionary<string, object> serialize()
        {
            Dictionary<string, object> serialLog = base.serialize();
            serialLog.Add("damage", _damage);

            return serialLog;
        }
    }

    /// <summary>
    /// Keeps only logTypeName, playerDisabledConditions and damage from the full output.
    /// </summary>
    public class PlayerHealFaintByDamage : AbstractHealFaintByDamage {

        public const string LOG_TYPE_NAME = "playerHealFaintByDamage";

        public PlayerHealFaintByDamage(uint damage) : base(damage)
        {
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }

        /// <summary>
        /// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
        /// </summary>
        /// <returns>ログ情報一覧(シリアライズ済み).</returns>
        public override Dictionary<string, object> serialize()
        {
            // base.serialize still runs in full, so every value it compared is stored in the
            // shared snapshot even though most are filtered out here; the next entry will not
            // write those values again unless they change.
            Dictionary<string, object> serialLog = base.serialize();
            Dictionary<string, object> serial = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> item in serialLog) {
                string key = item.Key;
                if (key.Equals("logTypeName") || key.Equals("playerDisabledConditions") || key.Equals("damage")) {
					serial.Add(key, item.Value);
                }
            }

            return serial;
        }
    }

	/// <summary>
	/// Same filtering as the player version, keeping enemyDisabledConditions instead of
	/// playerDisabledConditions.
	/// </summary>
	public class EnemyHealFaintByDamage : AbstractHealFaintByDamage {

		public const string LOG_TYPE_NAME = "enemyHealFaintByDamage";

		public EnemyHealFaintByDamage(uint damage) : base(damage)
		{
		}

		/// <summary>
		/// ログタイプ.
		/// </summary>
		/// <value>The type of the log.</value>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}

		/// <summary>
		/// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
		/// </summary>
		/// <returns>ログ情報一覧(シリアライズ済み).</returns>
		public override Dictionary<string, object> serialize()
		{
			Dictionary<string, object> serialLog = base.serialize();
			Dictionary<string, object> serial = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> item in serialLog) {
				string key = item.Key;
				if (key.Equals("logTypeName") || key.Equals("enemyDisabledConditions") || key.Equals("damage")) {
					serial.Add(key, item.Value);
				}
			}

			return serial;
		}
	}

	/// <summary>
	/// アイテムによる体力回復のログ情報.
	/// NOTE これを使わないとリプレイ時に、プレイヤーのアイテムが目減りしない。
	/// </summary>
	public class UseItem : AbstractBattleLogParam {

        /// <summary>
        /// useItem is the only type registered in BattleLog's restore table, so this is the only
        /// entry whose own restore runs during deserializeToData.
        /// </summary>
        public const string LOG_TYPE_NAME = "useItem";

        //======================================================================================
        // プロパティ
        //======================================================================================
        private AbstractItem _useItem;
        private uint _useCount;

        public UseItem(AbstractItem useItem, uint useCount)
        {
            _useItem = useItem;
            _useCount = useCount;
        }

        /// <summary>
        /// ログタイプ.
        /// </summary>
        /// <value>The type of the log.</value>
        protected override string logTypeName {
            get {
                return LOG_TYPE_NAME;
            }
        }

        /// <summary>
        /// Reads itemId and useCount from a logged entry and subtracts that many of the item for
        /// the player's current character. If a parse does not call back, the defaults remain: item
        /// id 0 and count 1.
        /// </summary>
        public static void restore(BattleScene scene, Dictionary<string, object> data)
        {
            uint useItemId = 0;
            uint useCount = 1;
            DataParser.parse(data, "itemId", (uint itemId) =>
                {
                    useItemId = itemId;
                }
            );
            DataParser.parse(data, "useCount", (uint count) =>
                    {
                        useCount = count;
                    }
            );

            Player player = scene.playerCtrl.player;
            uint playerCharacterId = player.currentCharacterId;
            player.subItem(useItemId, useCount, playerCharacterId);
        }

        /// <summary>
        /// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
        /// </summary>
        /// <returns>ログ情報一覧(シリアライズ済み).</returns>
        public override Dictionary<string, object> serialize()
        {
            Dictionary<string, object> serialLog = base.serialize();

            // The item is identified by its master itemId, and useCount is written as given.
            serialLog.Add("itemId", _useItem.m.itemId);
            serialLog.Add("useCount", _useCount);

            return serialLog;
        }
    }

	/// <summary>
	/// サポートキャラクターの実アタックログ情報.
	/// 記録必須.
	/// </summary>
	public class RealAssistAttack : AbstractBattleLogParam {
		public const string LOG_TYPE_NAME = "realAssistAttack";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// プレイヤーのカウンター発動ログ情報.
	/// 記録必須.
	/// </summary>
	public class PlayerCounter : AbstractBattleLogParam {
		public const string LOG_TYPE_NAME = "playerCounter";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// エネミーのカウンター発動ログ情報.
	/// 記録必須.
	/// </summary>
	public class EnemyCounter : AbstractBattleLogParam {
		public const string LOG_TYPE_NAME = "enemyCounter";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}


	/// <summary>
	/// サブスキルのログ情報.
	/// 記録必須.
	/// </summary>
	public class SubSkill : AbstractBattleLogParam {
		public const string LOG_TYPE_NAME = "subSkill";

		/// <summary>
		/// 盗みスキルのログに記録する、無効な盗みカードIndex.
		/// </summary>
		public const int INVALID_STEALED_INDEX = -1;

		/// <summary>
		/// 使用したカードのユニークID.
		/// </summary>
		private uint _uid;

		/// <summary>
		/// サブスキル名.
		/// </summary>
		private string _subSkillName = string.Empty;

		/// <summary>
		/// 盗まれたカードのIndex.
		/// </summary>
		private int _stealedIndex;

		/// <summary>
		/// stealedIndex matters only when subSkillName is stealCard; other callers can pass
		/// INVALID_STEALED_INDEX.
		/// </summary>
		public SubSkill(uint uid, string subSkillName, int stealedIndex)
		{
			_uid = uid;
			_subSkillName = subSkillName;
			_stealedIndex = stealedIndex;
		}

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}

		/// <summary>
		/// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
		/// </summary>
		/// <returns>ログ情報一覧(シリアライズ済み).</returns>
		public override Dictionary<string, object> serialize()
		{
			Dictionary<string, object> serialLog = base.serialize();
			serialLog.Add("uid", _uid);
			serialLog.Add("subSkillName", _subSkillName);
			// The stolen card's id is looked up in the scene's stealedCards list when serialize
			// runs, so the index must still be valid in that list at that time.
			if (_subSkillName == "stealCard" && _stealedIndex != INVALID_STEALED_INDEX) {
				serialLog.Add("stealCardId", logger.scene.enemyBattle.stealedCards[_stealedIndex].cardId);
			}

			return serialLog;
		}
	}

	/// <summary>
	/// カードリロードのログ情報.
	/// 記録必須.
	/// </summary>
	public class ReloadCard : AbstractBattleLogParam {
		public const string LOG_TYPE_NAME = "reloadCard";

		/// <summary>
		/// リロードしたカードのユニークID.
		/// </summary>
		private uint _uid;

		public ReloadCard(uint uid)
		{
			_uid = uid;
		}

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}

		/// <summary>
		/// ログ情報一覧をシリアライズ(Json形式の文字列にする)して返す処理.
		/// </summary>
		/// <returns>ログ情報一覧(シリアライズ済み).</returns>
		public override Dictionary<string, object> serialize()
		{
			Dictionary<string, object> serialLog = base.serialize();
			serialLog.Add("uid", _uid);
			return serialLog;
		}
	}

	/// <summary>
	/// エネミーの逃げた場合のログ情報.
	/// 記録必須.
	/// </summary>
	public class EnemyEscape : AbstractBattleLogParam {
		public const string LOG_TYPE_NAME = "enemyEscape";

		/// <summary>
		/// ログタイプ.
		/// </summary>
		protected override string logTypeName {
			get {
				return LOG_TYPE_NAME;
			}
		}
	}

	/// <summary>
	/// バトルログ情報.
	/// </summary>
	private List<AbstractBattleLogParam> _logList = new List<AbstractBattleLogParam>();

	/// <summary>
	/// スナップショット.
	/// </summary>
	private Dictionary<string, object> _snapShot = new Dictionary<string, object>();

	/// <summary>
	/// プレイヤーの初期体力上限.
	/// </summary>
	private uint _startingPlayerHpMax;

	/// <summary>
	/// バトルシーン.
	/// </summary>
	private BattleScene _scene;

	/// <summary>
	/// ログから状態を復元する関数(ログタイプ名をキーとする).
	/// </summary>
	private Hashtable _restoreFunctions = new Hashtable();

	/// <summary>
	/// Entries given to setLog; serialize emits them ahead of _logList, and deserializeToData reads
	/// only this list.
	/// </summary>
	private List< object >	_defaultLog;

	/// <summary>
	/// Initializes a new instance of the <see cref="BattleLog"/> class.
	/// </summary>
	/// <param name="scene">Scene.</param>
	public BattleLog(BattleScene scene)
	{
		_scene = scene;
		// The player's HP ceiling is captured once here, from DataManager's own player, and is
		// used for every player HP record this log writes.
		_startingPlayerHpMax = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().hpMax;

		// Restore functions are keyed by log type name, and useItem is the only one registered.
		_restoreFunctions.Add("useItem", new Action<BattleScene, Dictionary<string, object>>(UseItem.restore));
	}

	/// <summary>
	/// バトルシーン.
	/// </summary>
	/// <value>The scene.</value>
	public BattleScene scene {
		get {
			return _scene;
		}
	}

	/// <summary>
	/// プレイヤーの初期体力上限.
	/// </summary>
	/// <value>The starting player hp max.</value>
	public uint startingPlayerHpMax {
		get {
			return _startingPlayerHpMax;
		}
	}

	////////////////////////////////////////////////////////////////////
	//////////////////            public
	////////////////////////////////////////////////////////////////////

	/// <summary>
	/// セットアップされていたログを設定する.
	/// </summary>
	/// <param name="defaultLog">Default log.</param>
	public void setLog( List< object > defaultLog )
	{
		// The list reference is kept as given, so later changes by the caller, or key removals
		// made by reductionSerialize, show through here.
		_defaultLog = defaultLog;
	}

	/// <summary>
	/// Drops the oldest recorded entry, and RemoveAt throws on an empty list. The shared snapshot
	/// is not rewound, so later serialization still compares against values the removed entry may
	/// have written.
	/// </summary>
	public void removeFirst()
	{
		_logList.RemoveAt(0);
	}

	/// <summary>
	/// バトルログパラメーターを追加.
	/// </summary>
	/// <param name="battleLogParam">Battle log parameter.</param>
	public void addLog(AbstractBattleLogParam battleLogParam)
	{
		// init runs before the entry joins the list, so its snapshot reflects the scene at the
		// moment of adding.
		battleLogParam.init(this);
		_logList.Add(battleLogParam);
	}

	/// <summary>
	/// シリアライズされた文字列をJson形式に変換して返す処理.
	/// </summary>
	/// <returns>シリアライズされた文字列(Json形式).</returns>
	public string serializeToJson()
	{
		// Goes through reductionSerialize, so the JSON omits refresh entries and the four full
		// condition and tolerance lists.
		string serialLog = MiniJSON.Json.Serialize(reductionSerialize());
		return serialLog;
	}

	/// <summary>
	/// ログ情報一覧をシリアライズ(リフレッシュを切り捨て)して返す処理.
	/// </summary>
	/// <returns>ログ情報一覧(シリアライズ済み)切り捨てあり.</returns>
	public List<object> serialize()
	{
		// Drops refresh entries and keeps every key of the remaining entries.
		List<object> serialLogs = serialize(delegate(Dictionary<string, object> serialLog) {
			Sys.assert(serialLog.ContainsKey("logTypeName"), "invalid log type.");
			string logTypeName = (string)serialLog["logTypeName"];
			// リフレッシュログを切り捨て
			return logTypeName != Reflesh.LOG_TYPE_NAME;
		});
		return serialLogs;
	}

	/// <summary>
	/// ログ情報一覧をシリアライズ(切り捨てあり)して返す処理.
	/// 「ログを消さないと、バトルログのデータ量が多くなってしまう」 の対応です。
	/// </summary>
	/// <returns>ログ情報一覧(シリアライズ済み)切り捨てあり.</returns>
	public List<object> reductionSerialize()
	{
		// Besides dropping refresh entries, removes the four full-list keys so only the enabled,
		// disabled and update lists remain. The removal acts on the dictionaries passed in, and
		// for setLog entries these are the stored dictionaries themselves, so the keys are gone
		// from that list afterwards too.
		List<object> serialLogs = serialize(delegate(Dictionary<string, object> serialLog) {
			Sys.assert(serialLog.ContainsKey("logTypeName"), "invalid log type.");
			string logTypeName = (string)serialLog["logTypeName"];
			if (logTypeName == Reflesh.LOG_TYPE_NAME) {
				// リフレッシュログを切り捨て
				return false;
			}

			//======================================================================================
			// ログ容量を削減するために、切り捨て可能なログを切り捨てる
			//======================================================================================
			// プレイヤーの付与状態異常はログに残さない
			if (serialLog.ContainsKey("playerConditions")) {serialLog.Remove("playerConditions");}

			// エネミーの付与状態異常はログに残さない
			if (serialLog.ContainsKey("enemyConditions")) {serialLog.Remove("enemyConditions");}

			// プレイヤーの属性耐性倍率はログに残さない
			if (serialLog.ContainsKey("playerAttrTolerances")) {serialLog.Remove("playerAttrTolerances");}

			// エネミーの属性耐性倍率はログに残さない
			if (serialLog.ContainsKey("enemyAttrTolerances")) {serialLog.Remove("enemyAttrTolerances");}
			return true;
		});
		return serialLogs;
	}

	/// <summary>
	/// ログ情報一覧をシリアライズして返す処理.
	/// </summary>
	/// <returns>ログ情報一覧(シリアライズ済み).</returns>
	public List<object> serialize(Func<Dictionary<string, object>, bool> condFunc)
	{
		// Applies condFunc to the setLog entries first, skipping any that are not dictionaries,
		// then serialises each _logList entry in order; a null condFunc keeps everything. setLog
		// entries pass through unchanged and never touch the shared snapshot.
		List<object> serialLogs = new List<object>();
		if (condFunc == null) {
			condFunc = (Dictionary<string, object> serialLog) => {
				return true;
			};
		}

		if ( _defaultLog != null ) {
			foreach ( object log in _defaultLog ) {
				var	df = log as Dictionary< string, object >;
				if ( df == null ) {
					continue;
				}

				if ( !condFunc( df ) ) {
					continue;
				}

				serialLogs.Add( df );
			}
		}

		foreach (AbstractBattleLogParam log in _logList) {
			// Serialising here moves the shared snapshot even for entries the filter then drops.
			Dictionary<string, object> logSerial = log.serialize();
			if (!condFunc(logSerial)) {
				continue;
			}

			serialLogs.Add(logSerial);
		}
		return serialLogs;
	}

	/// <summary>
	/// ログ情報一覧をデシリアライズで全てデータに反映させる処理.
	/// </summary>
	public void deserializeToData()
	{
		// Works only on the list passed to setLog; entries added with addLog are not read here.
		List<object> logs = this._defaultLog;

		var	player		=	this._scene.playerCtrl.player;
		// Each latestParse call below applies only the newest value of its key, so the scene ends
		// in the state the last logged change describes.
		PlayerCharacter playerCharacter = this._scene.playerCtrl.player.getCurrentPlayerCharacter();

		//////////////////////////////////////////////////////////////////////
		//////////////        データ
		//////////////////////////////////////////////////////////////////////

        latestParse ( logs, "luck", ( uint luck ) => {
            playerCharacter.setLuck(luck, true);
        } );
        latestParse ( logs, "money", ( uint money ) => {
            player.setMoney(money);
        } );
        latestParse ( logs, "tempMoney", ( uint tempMoney ) => {
            playerCharacter.setTempMoney(tempMoney);
        } );
        latestParse ( logs, "luckGetRatio", ( uint luckGetRatio ) => {
            _scene.enemyBattle.luckGetRatio = luckGetRatio;
        } );
        latestParse ( logs, "expGetRatio", ( uint expGetRatio ) => {
            _scene.enemyBattle.expGetRatio =	expGetRatio;
        } );

        latestParse ( logs, "moneyGetRatio", ( uint moneyGetRatio ) => {
            _scene.enemyBattle.moneyGetRatio = moneyGetRatio;
        } );
        latestParse ( logs, "gettableLuck", ( bool gettableLuck ) => {
            _scene.enemyBattle.gettableLuck = gettableLuck;
        } );
        latestParse ( logs, "gettableExp", ( bool gettableExp ) => {
            _scene.enemyBattle.gettableExp = gettableExp;
        } );
        latestParse ( logs, "gettableMoney", ( bool gettableMoney ) => {
            _scene.enemyBattle.gettableMoney = gettableMoney;
        } );
        latestParse ( logs, "gettableItem", ( bool gettableItem ) => {
            _scene.enemyBattle.gettableItem = gettableItem;
        } );

        // HP is restored from the last logged playerHp, which logHpDiff writes as the value after
        // both healing and damage.
        latestParse ( logs, "playerHp", ( uint playerHp ) => {
            _scene.playerCtrl.unit.setHp(playerHp);
        } );
		// The unit's conditions are cleared and rebuilt from the newest full playerConditions
		// list; this happens only when such a list is present, and output from reductionSerialize
		// holds none.
		latestParse ( logs, "playerConditions", ( List<object> playerConditions ) => {
			scene.playerCtrl.unit.clearConditions();
            foreach ( Dictionary<string, object> data in playerConditions ) {
				int condTurn = 0;
				AbstractUnit.CONDITION condType = AbstractUnit.CONDITION.NONE;
				uint[] condValues = null;

				DataParser.parse(data, "turn", ( string turn ) => {
					// turn was written as a string, so it is parsed back with int.Parse, which
					// throws on a non-numeric string.
					condTurn = int.Parse(turn);
				});
				DataParser.parse(data, "type", ( uint type ) => {
					condType = (AbstractUnit.CONDITION)type;
				});
				// The first callback sizes the array from the count and the second fills it by
				// index.
				DataParser.parseList (data, "values", (int count) => {
					condValues = new uint[count];
				},  (int i, uint value) => {
					condValues[i] = value;
				});

				_scene.playerCtrl.unit.addTurnContinueEffect(new AbstractUnit.ConditionParam (condType, condValues, condTurn));
			}
		});
		// Tolerances are rebuilt the same way after clearing, with turn and turnMax both parsed
		// from strings.
		latestParse ( logs, "playerAttrTolerances", ( List<object> playerAttrTolerances ) => {
			scene.playerCtrl.unit.clearAttrTolerance();
			foreach ( Dictionary<string, object> data in playerAttrTolerances ) {
				int condTurn = 0;
				uint condTurnMax = 0;
				BattleAttr.ATTR condAttr = BattleAttr.ATTR.NONE;
				BattleAttr.TOLERANCE condTolerance = BattleAttr.TOLERANCE.NORMAL;

				DataParser.parse(data, "turn", ( string turn ) => {
					condTurn = int.Parse(turn);
				});
				DataParser.parse(data, "turnMax", ( string turnMax ) => {
					condTurnMax = uint.Parse(turnMax);
				});
				DataParser.parse(data, "attr", ( uint attr ) => {
					condAttr = (BattleAttr.ATTR)attr;
				});
				DataParser.parse(data, "tolerance", ( uint tolerance ) => {
					condTolerance = (BattleAttr.TOLERANCE)tolerance;
				});

				this._scene.playerCtrl.unit.addTurnContinueEffect( new AbstractUnit.AttrParam (condAttr, condTolerance, condTurnMax, condTurn) );
			}
		});

        // The enemy side repeats the player restore against enemyCtrl.
        latestParse ( logs, "enemyHp", ( uint enemyHp ) => {
            this._scene.enemyCtrl.unit.setHp(enemyHp);
        } );
		latestParse ( logs, "enemyConditions", ( List<object> enemyConditions ) => {
			this.scene.enemyCtrl.unit.clearConditions();
			foreach ( Dictionary<string, object> data in enemyConditions ) {
				int condTurn = 0;
				AbstractUnit.CONDITION condType = AbstractUnit.CONDITION.NONE;
				uint[] condValues = null;

				DataParser.parse(data, "turn", ( string turn ) => {
					condTurn = int.Parse(turn);
				});
				DataParser.parse(data, "type", ( uint type ) => {
					condType = (AbstractUnit.CONDITION)type;
				});
				DataParser.parseList (data, "values", (int count) => {
					condValues = new uint[count];
				},  (int i, uint value) => {
					condValues[i] = value;
				});

				this._scene.enemyCtrl.unit.addTurnContinueEffect( new AbstractUnit.ConditionParam (condType, condValues, condTurn) );
			}
		});
		latestParse ( logs, "enemyAttrTolerances", ( List<object> enemyAttrTolerances ) => {
			this.scene.enemyCtrl.unit.clearAttrTolerance();
			foreach ( Dictionary<string, object> data in enemyAttrTolerances ) {
				int condTurn = 0;
				uint condTurnMax = 0;
				BattleAttr.ATTR condAttr = BattleAttr.ATTR.NONE;
				BattleAttr.TOLERANCE condTolerance = BattleAttr.TOLERANCE.NORMAL;

				DataParser.parse(data, "turn", ( string turn ) => {
					condTurn = int.Parse(turn);
				});
				DataParser.parse(data, "turnMax", ( string turnMax ) => {
					condTurnMax = uint.Parse(turnMax);
				});
				DataParser.parse(data, "attr", ( uint attr ) => {
					condAttr = (BattleAttr.ATTR)attr;
				});
				DataParser.parse(data, "tolerance", ( uint tolerance ) => {
					condTolerance = (BattleAttr.TOLERANCE)tolerance;
				});

				this._scene.enemyCtrl.unit.addTurnContinueEffect( new AbstractUnit.AttrParam (condAttr, condTolerance, condTurnMax, condTurn) );
			}
		});

		// After the state values, each logged entry whose type has a registered restore function
		// is replayed in list order; entries of other types are skipped.
		int index = 0;
		foreach (Dictionary<string, object> log in logs) {
			// Every entry must carry logTypeName; the assert guards the string cast below.
			Sys.assert(log.ContainsKey("logTypeName"), "invalid log type.");
			string logTypeName = (string)log["logTypeName"];
			if (!_restoreFunctions.ContainsKey(logTypeName)) {
				index++;
				continue;
			}

			// ログタイプをキーに関数検索
			var restoreFunc = _restoreFunctions[logTypeName] as System.Action<BattleScene, Dictionary<string, object>>;
			Sys.assert(restoreFunc != null, "restore func is null.");
			restoreFunc(_scene, log);
			index++;
		}
	}

	////////////////////////////////////////////////////////////////////
	//////////////////            private
	////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 前回の値から変化した場合だけ記録し、スナップショットを更新する.
	/// </summary>
	/// <param name="serialLog">Serial log.</param>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
    private void deltaCheckAdd<T>(Dictionary<string, object> serialLog, string key, T value, System.Action<T> serialize = null) where T : System.IComparable
    {
        // The first time a key appears it is stored and written unconditionally, and the callback
        // receives the new value itself. Example: snapshot money 500 and value 650, so the
        // callback receives 500 and 650 becomes both the snapshot and the logged value; with value
        // 500 nothing is written.
        if (!_snapShot.ContainsKey(key)) {
            // 情報がなければ無条件で追加
            _snapShot.Add(key, value);
            if (serialize != null) {
                serialize((T)_snapShot[key]);
            }
            // Add throws if serialLog already holds the key; later writes to the same key go
            // through the indexer below.
            serialLog.Add(key, value);
            return;
        }

        // 変化していない場合
        T snapValue = (T)_snapShot[key];
        if (snapValue.CompareTo(value) == 0) {
            return;
        }

        // The callback sees the old value before the snapshot is overwritten, which is what lets
        // it compute a difference.
        if (serialize != null) {
            serialize((T)_snapShot[key]);
        }

        // 変化した場合
        _snapShot[key] = value;
        serialLog[key] = value;
    }

    /// <summary>
    /// Writes without comparison and stores the same object in the snapshot, so later changes to a
    /// list passed here are visible through both.
    /// </summary>
    private void forceAdd<T>(Dictionary<string, object> serialLog, string key, T value)
    {
        if (!_snapShot.ContainsKey(key)) {
            // 情報がなければ無条件で追加
            _snapShot.Add(key, value);
            serialLog.Add(key, value);
            return;
        }

        _snapShot[key] = value;
        serialLog[key] = value;
    }

    /// <summary>
    /// Walks dataList from the end to find the newest entry holding key, then hands that value to
    /// DataParser.parse. If no entry has the key, the loop ends on the first entry, which is passed
    /// on without it; only an empty list returns early.
    /// </summary>
    private void latestParse<T> ( List< object > dataList, string key, System.Action<T> callback )
	{
		int i = 0;
		Dictionary< string, object >	latestData = null;
		for ( i = dataList.Count - 1; i >= 0; -- i ) {
			latestData = dataList[i] as Dictionary< string, object >;
			if ( latestData.ContainsKey(key) ) {
				break;
			}
		}

		if ( latestData == null ) {
			return;
		}

		DataParser.parse(latestData, key, callback);

	}

}
