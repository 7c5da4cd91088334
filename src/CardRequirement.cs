/*
 * Decides whether a card's equip condition holds by looking up a condition key in a static table
 * and running the requirement object stored under it against the current player, dungeon or battle
 * state. Each table entry is built from small static delegates: value getters paired with a
 * comparer, unit getters paired with a unit check, plain checks, and And/Or nodes that split the
 * string requirement values among their children. Exec calls the entry's exec, which runs
 * execInternal and then swaps TRUE and FALSE when the entry's reversal flag is set. Exec then
 * turns the remaining value into a description string. The static constructor runs after the field
 * initializers have filled the table, so it can clone the entries named in the NOT table and
 * register reversed copies under their not-keys. Table entries are shared by every caller and are
 * never cloned per call.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// カード装備条件。
/// 特定の条件を満たしてないと装備できないカードに使用する。
/// 
/// </summary>
public static class CardRequirement
{
	#region キー未指定時の条件処理
	/// <summary>
	/// カード条件判定の抽象クラス。
	/// </summary>
	private abstract class AbstractRequirement : ICloneable
	{
		/// <summary>
		/// Three-state result. ERROR is kept apart from FALSE so that reversal cannot turn a failed
		/// evaluation into a pass; Exec treats anything other than TRUE as not met.
		/// </summary>
		public enum RESULT
		{
			TRUE,		//条件判定True
			FALSE,	//条件判定False
			ERROR 	//条件判定でエラーが発生した
		}

		//条件結果を逆特性
		private bool _execReversal = false;
		/// <summary>
		/// Every subclass passes its execReversal argument through here, so Clone can rebuild an
		/// identical object by reading the property back.
		/// </summary>
		public AbstractRequirement(bool execReversal)
		{
			_execReversal = execReversal;
		}
		/// <summary>
		/// The setter is what the static constructor uses to flip cloned entries into NOT variants.
		/// Setting it on an object already in the table would change the result for every card that
		/// uses that key.
		/// </summary>
		public bool execReversal
		{
			get { return _execReversal; }
			set { _execReversal = value; }
		}
		/// <summary>
		/// 判定の結果を逆転させて返す。
		/// TRUE,FALSEは判定結果逆特性がONの場合に逆転処理を行う。
		/// ERRORはエラーが発生している為逆転は行われない。
		/// </summary>
		/// <param name="r">判定結果</param>
		/// <returns>逆転処理された結果</returns>
		public static RESULT reversal(RESULT r)
		{
			// TRUE becomes FALSE and FALSE becomes TRUE. ERROR, or any other value, falls through
			// to the final return unchanged.
			if (r == RESULT.TRUE)
			{
				return RESULT.FALSE;
			}
			else if (r == RESULT.FALSE)
			{
				return RESULT.TRUE;
			}
			return r;
		}

		/// <summary>
		/// 判定条件ON/OFFをそのまま結果として使用する時に使用する。
		/// </summary>
		public static RESULT toResult(bool result)
		{
			// Never yields ERROR, so checks built on it can only signal an error through their own
			// early returns.
			return result ? RESULT.TRUE : RESULT.FALSE;
		}

		//抽象クラスの外部メソッド
		public RESULT exec(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
		{
			// The subclass result is computed first and reversed only afterwards, so subclasses
			// never see the flag. remainingValue passes through unchanged whether or not the flag
			// is set. For example, a compLessEq FALSE with remaining 5 becomes TRUE on a reversed
			// entry but still reports 5.
			RESULT ret = this.execInternal(card, scene, requirementValues, out remainingValue);
			if (this._execReversal)
			{
				return reversal(ret);
			}
			return ret;
		}

		/// <summary>
		/// Each override must return a new AbstractRequirement that carries the same delegates,
		/// settings and flag. The static constructor flips the flag on this copy, so the copy must
		/// not share mutable state with the original.
		/// </summary>
		public abstract object Clone();
		/// <summary>
		/// 継承クラスの実装。
		/// 逆特性は外部メソッド側で処理するので、継承クラス側では考慮する必要が無い。
		/// </summary>
		/// <param name="card">使用カード</param>
		/// <param name="scene">実行中のシーン</param>
		/// <param name="requirementValues">判定条件値</param>
		/// <returns>判定結果</returns>
		protected abstract RESULT execInternal(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue);
	}

	/// <summary>
	/// 条件判定処理。
	/// 指定した条件判定デリゲートを実行して結果を求める。
	/// 条件判定NOT用の条件うらがえし機能も保持している。
	/// </summary>
	private class Requirement : AbstractRequirement
	{
		/// <summary>
		/// Same shape as execInternal, so the delegate does the whole evaluation and must assign
		/// remainingValue itself. Every check in this class sets it to -1.
		/// </summary>
		public delegate RESULT Execute(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue);

		//実行メソッド
		private Execute _execute = null;

		/// <summary>
		/// execReversal defaults to false. The table passes true for negated children, such as the
		/// second child of isPlayerNotInConditionAtTurnStart.
		/// </summary>
		public Requirement(Execute execute, bool execReversal = false)
			: base(execReversal)
		{
			Sys.assert(execute != null, "requirement execute delegate is null.");
			this._execute = execute;
		}

		/// <summary>
		/// The copy reuses the same delegate reference and copies the current flag, so flipping the
		/// copy leaves the original as it was.
		/// </summary>
		override public object Clone()
		{
			return new Requirement(this._execute, this.execReversal);
		}

		/// <summary>
		/// Delegates straight to the stored check, and the base exec applies any reversal.
		/// </summary>
		protected override RESULT execInternal(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
		{
			return this._execute(card, scene, requirementValues, out remainingValue);
		}
	}

	/// <summary>
	/// 値比較による条件判定処理。
	/// ２つの条件値を取得し、比較を行う。
	/// コンテキストから「値の取得」と「値の比較」を分離する。
	/// これによって複数の値の取得、比較を組み合わせて使用できる。
	/// 条件判定NOT用の条件うらがえし機能も保持している。
	/// </summary>
	private class RequirementValue : AbstractRequirement
	{
		/// <summary>
		/// Getters return uint and receive only their own slice of the requirement values, which
		/// execInternal prepares.
		/// </summary>
		public delegate uint GetValue(Card card, GameSceneRoot scene, string[] requirementValues);
		public delegate RESULT Compare(uint value1, uint value2, out int remainingValue);

		//カスタム条件の場合は全ての支配権がカスタム条件に移る。
		//条件判定定義上で先頭の条件設定値かカスタムの場合は、一律オフセットが有効になる。
		private CardRequirement.RequirementValue.GetValue _getValue1 = null; //値１取得メソッド
		/// <summary>
		/// The second getter receives the values after the offset. In every table entry it is
		/// either a percentage-of-max getter or getRequirementValue0, so it supplies the threshold.
		/// </summary>
		private CardRequirement.RequirementValue.GetValue _getValue2 = null; //値２取得メソッド
		/// <summary>
		/// Receives the first getter's value as value1 and the second getter's value as value2.
		/// </summary>
		private CardRequirement.RequirementValue.Compare _compare = null; //値を比較する
		/// <summary>
		/// Number of leading requirement values given to the first getter. Entries keyed by action
		/// type or card type use 1, so element 0 names the type and element 1 is the threshold. All
		/// other entries use 0.
		/// </summary>
		private int _reqValueOffset;
		/// <summary>
		/// All three delegates are asserted non-null at construction, so execInternal calls them
		/// without null checks.
		/// </summary>
		public RequirementValue(GetValue getValue1, int reqValueOffset, GetValue getValue2, Compare compare, bool execReversal = false)
			: base(execReversal)
		{
			Sys.assert(getValue1 != null, "requirement get value1 delegate is null.");
			Sys.assert(getValue2 != null, "requirement get value2 delegate is null.");
			Sys.assert(compare != null, "requirement compare delegate is null.");

			this._getValue1 = getValue1;
			this._getValue2 = getValue2;
			this._compare = compare;
			this._reqValueOffset = reqValueOffset;
		}
		override public object Clone()
		{
			return new CardRequirement.RequirementValue(this._getValue1, this._reqValueOffset,
						this._getValue2, this._compare, this.execReversal);
		}

		/// <summary>
		/// requirementValues must not be null, because its Length is read at once. And nodes only
		/// pass null to children with valuesCount 0, and every RequirementValue child in the table
		/// has valuesCount 1.
		/// </summary>
		protected override RESULT execInternal(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
		{
			// An offset equal to the length is allowed and leaves the second slice empty. Only an
			// offset larger than the length returns ERROR, with remaining -1, which Exec shows as
			// an empty description.
			if(_reqValueOffset > requirementValues.Length)
			{
				remainingValue = -1;
				dumpLog("requirment value offset out of range values in RequirementValue. offset : " + this._reqValueOffset, card, requirementValues);
				return RESULT.ERROR;
			}

			//要求値指定の先頭にカスタム値定義がついている
			//実際の要求条件値はオフセット分ずれているので取り出し時にオフセットを考慮する。
			string[] val1 = new string[_reqValueOffset];
			// Splits the values at the offset. With two values and offset 1, val1 holds element 0
			// and val2 holds element 1. With offset 0, val1 is empty and val2 is the whole array,
			// so getRequirementValue0 still finds the threshold at index 0.
			string[] val2 = new string[requirementValues.Length - _reqValueOffset];
			// Array.Copy is skipped for empty slices, so an offset of 0, or one equal to the
			// length, needs no special handling.
			if(val1.Length > 0)
			{
				Array.Copy(requirementValues, 0, val1, 0, val1.Length);
			}
			// This copy starts at the offset, so getters of the second value always index their
			// slice from 0.
			if(val2.Length > 0)
			{
				Array.Copy(requirementValues, _reqValueOffset, val2, 0, val2.Length);
			}

			//条件比較値１を求める
			uint reqValue = this._getValue1(card, scene, val1);

			//条件比較値２を求める
			//オフセット分ずらした値を取得
			uint playerValue = this._getValue2(card, scene, val2);

			//比較メソッドで比較する
			RESULT result = this._compare(reqValue, playerValue, out  remainingValue);
			// The first getter's value goes in as value1 and the second's as value2. For
			// lessEqualCurrentHp with value "50", the test is virtual HP <= 50, and remainingValue
			// is whatever the comparer reports.
			return result;
		}
	}

	/// <summary>
	/// ユニットの状態による条件判定処理。
	/// 指定したユニットを取得し指定した状態を参照する。
	/// 条件判定NOT用の条件うらがえし機能も保持している。
	/// </summary>
	private class RequirementUnit : AbstractRequirement
	{
		/// <summary>
		/// May return null when the scene has no unit of that kind, and execInternal turns null
		/// into ERROR.
		/// </summary>
		public delegate ISceneUnit GetUnit(Card card, GameSceneRoot scene, string[] requirementValues);
		/// <summary>
		/// Receives the full requirement values, not a slice. Checks that parse a name read index
		/// 0.
		/// </summary>
		public delegate RESULT Execute(ISceneUnit unit, Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue);

		/// <summary>
		/// Protected and set once in the constructor. Clone passes the same references to the copy.
		/// </summary>
		protected CardRequirement.RequirementUnit.GetUnit _getUnit = null;
		protected CardRequirement.RequirementUnit.Execute _execute = null;

		/// <summary>
		/// Both delegates are asserted non-null. The flag is forwarded to the base class.
		/// </summary>
		public RequirementUnit(GetUnit getUnit, Execute execute, bool execReversal = false)
			: base(execReversal)
		{
			Sys.assert(getUnit != null, "requirement get unit delegate is null.");
			Sys.assert(execute != null, "requirement execute delegate is null.");
			this._getUnit = getUnit;
			this._execute = execute;
		}

		/// <summary>
		/// A shallow rebuild is enough here, because the only state is the two delegates and the
		/// flag.
		/// </summary>
		public override object Clone()
		{
			return new CardRequirement.RequirementUnit(this._getUnit, this._execute, this.execReversal);
		}

		/// <summary>
		/// Looks up the unit first so the check never runs without one.
		/// </summary>
		protected override RESULT execInternal(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
		{
			ISceneUnit unit = this._getUnit(card, scene, requirementValues);
			// A null unit gives ERROR with remaining -1 before the check runs. Reversal cannot
			// turn this into a pass, so a NOT entry used in an unsupported scene still evaluates
			// as not met.
			if (unit == null)
			{
				remainingValue = -1;
				return RESULT.ERROR;
			}
			// The check's own remainingValue is returned as is.
			RESULT ret = this._execute(unit, card, scene, requirementValues, out remainingValue);
			return ret;
		}
	}

	/// <summary>
	/// ユニットの状態による条件を、耐性の引数で指定する。
	/// ユニットの状態による条件判定処理。
	/// 指定したユニットを取得し指定した状態を参照する。
	/// 条件判定NOT用の条件うらがえし機能も保持している。
	/// </summary>
	private class RequirementUnitTolerance : AbstractRequirement
	{
		/// <summary>
		/// Receives the scene unit's inner AbstractUnit and the fixed tolerance only. No
		/// requirement values reach it, and it has no remaining value.
		/// </summary>
		public delegate RESULT Execute(AbstractUnit unit, BattleAttr.TOLERANCE tolerance);

		protected CardRequirement.RequirementUnit.GetUnit _getUnit = null;
		protected CardRequirement.RequirementUnitTolerance.Execute _execute = null;
		/// <summary>
		/// Fixed at construction, so each tolerance kind needs its own table entry, such as NORMAL,
		/// WEAKNESS, HALF, INVALID, REFLECT or ABSORPTION.
		/// </summary>
		protected BattleAttr.TOLERANCE _tolerance;

		public RequirementUnitTolerance(CardRequirement.RequirementUnit.GetUnit getUnit, CardRequirement.RequirementUnitTolerance.Execute execute, BattleAttr.TOLERANCE tolerance, bool execReversal = false)
			: base(execReversal)
		{
			Sys.assert(getUnit != null, "requirement get unit delegate is null.");
			Sys.assert(execute != null, "requirement execute delegate is null.");
			this._getUnit = getUnit;
			this._execute = execute;
			this._tolerance = tolerance;
		}

		/// <summary>
		/// Copies the tolerance together with both delegates and the flag.
		/// </summary>
		public override object Clone()
		{
			return new CardRequirement.RequirementUnitTolerance(this._getUnit, this._execute, this._tolerance, this.execReversal);
		}

		protected override RESULT execInternal(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
		{
			// Assigned before any branch, so both the ERROR path and the normal path report -1,
			// and Exec shows no description.
			remainingValue = -1;
			ISceneUnit unit = this._getUnit(card, scene, requirementValues);
			// ERROR when the scene has no unit to inspect, for example getEnemyUnit outside a
			// BattleScene.
			if (unit == null)
			{
				return RESULT.ERROR;
			}
			// Passes unit.unit, the AbstractUnit inside the scene unit, which is what
			// receiveDamageTolerance inspects.
			RESULT ret = this._execute(unit.unit, this._tolerance);
			return ret;
		}
	}

	/// <summary>
	/// 全てのチェック項目の条件がTRUEであるかを判定する。
	/// 条件判定NOT用の条件うらがえし機能も保持している。
	/// </summary>
	private class RequirementAnd : AbstractRequirement
	{
		/// <summary>
		/// Children are evaluated in array order, and each one takes the next valuesCount entries
		/// from the shared value array.
		/// </summary>
		private RequirementChild[] _children = null;
		public RequirementAnd(RequirementChild[] children, bool execReversal = false)
			: base(execReversal)
		{
			// Only the array reference is checked. An empty array is accepted, and execInternal
			// then returns TRUE with remaining 0.
			Sys.assert(children != null, "and requirement children are null.");
			this._children = children;
		}

		/// <summary>
		/// Each child requirement is cloned as well, so a NOT copy of an And entry owns its own
		/// child objects. Only the And node's flag is flipped by the static constructor; the
		/// children keep their own flags.
		/// </summary>
		public override object Clone()
		{
			RequirementChild[] childrenClone = new RequirementChild[this._children.Length];
			for (int i = 0; i < this._children.Length; ++i)
			{
				RequirementChild child = this._children[i];
				RequirementChild childClone = new RequirementChild()
				{
					requirement = (child.requirement.Clone() as AbstractRequirement),
					valuesCount = child.valuesCount
				};
				childrenClone[i] = childClone;
			}
			return new RequirementAnd(childrenClone, this.execReversal);
		}

		/// <summary>
		/// valOffset walks forward through requirementValues. For lessEqualEnemyHpMaxRatio, child 0
		/// (isInBattle, count 0) receives null and child 1 receives a one-element array holding
		/// values[0]. If the counts add up to more values than were given, Array.Copy throws.
		/// </summary>
		protected override RESULT execInternal(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
		{
			int valOffset = 0;
			foreach (RequirementChild child in this._children)
			{
				AbstractRequirement req = child.requirement;
				int valCnt = child.valuesCount;

				string[] values = null;
				// A child with count 0 gets null, not an empty array, so such children must not
				// read their values.
				if (valCnt > 0)
				{
					values = new string[valCnt];
					//必要な要求値を取り出す
					Array.Copy(requirementValues, valOffset, values, 0, valCnt);
					valOffset += valCnt;
				}

				//AND要求は１つチェックに失敗したら終わり
				RESULT retval = req.exec(card, scene, values, out  remainingValue);
				// Stops at the first child that is not TRUE, whether FALSE or ERROR, and returns
				// that child's result and remaining value. Outside battle, isInBattle gives FALSE
				// with -1, so later children never run and Exec shows no description.
				if (retval != RESULT.TRUE)
				{
					return retval;
				}
			}
			// All children passed. The remaining value is reset to 0, whatever the children
			// reported, so Exec shows "0".
			remainingValue = 0;
			return RESULT.TRUE;
		}
	}

	/// <summary>
	/// いづれか１つのチェック項目の条件がTRUEであるかを判定する。
	/// 条件判定NOT用の条件うらがえし機能も保持している。
	/// </summary>
	private class RequirementOr : AbstractRequirement
	{
		/// <summary>
		/// Children are evaluated in order with the same value slicing as RequirementAnd.
		/// </summary>
		private RequirementChild[] _children = null;
		public RequirementOr(RequirementChild[] children, bool execReversal = false)
			: base(execReversal)
		{
			// Only the array reference is checked. An empty array makes execInternal return FALSE
			// with remaining -1.
			Sys.assert(children != null, "and requirement children are null.");
			this._children = children;
		}

		/// <summary>
		/// Deep-copies the children in the same way as RequirementAnd.Clone, so the copy can be
		/// flipped on its own.
		/// </summary>
		public override object Clone()
		{
			RequirementChild[] childrenClone = new RequirementChild[this._children.Length];
			for (int i = 0; i < this._children.Length; ++i)
			{
				RequirementChild child = this._children[i];
				RequirementChild childClone = new RequirementChild()
				{
					requirement = (child.requirement.Clone() as AbstractRequirement),
					valuesCount = child.valuesCount
				};
				childrenClone[i] = childClone;
			}
			return new RequirementOr(childrenClone, this.execReversal);
		}

		protected override RESULT execInternal(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
		{
			// Starts at -1 so that an all-FALSE run with no usable remaining value gives Exec an
			// empty description.
			remainingValue = -1;
			// Value offsets advance in the same way as in RequirementAnd.
			int valOffset = 0;
			foreach (RequirementChild child in this._children)
			{
				AbstractRequirement req = child.requirement;
				int valCnt = child.valuesCount;

				string[] values = null;
				if (valCnt > 0)
				{
					values = new string[valCnt];
					//必要な要求値を取り出す
					Array.Copy(requirementValues, valOffset, values, 0, valCnt);
					valOffset += valCnt;
				}

				// Each child reports into a temporary, so a failing child cannot overwrite a value
				// that was already kept.
				int tempRemainingValue;
				//OR要求は１つチェックに成功したら終わり
				RESULT retval = req.exec(card, scene, values, out tempRemainingValue);
				//FALSE以外で終了する
				if (retval != RESULT.FALSE)
				{
					// The first child that is not FALSE ends the search, whether it is TRUE or
					// ERROR, and its own remaining value is passed up unchanged.
					remainingValue = tempRemainingValue;
					return retval;
				}
				// While every child fails, the first non-negative remaining value is kept. Failing
				// children reporting -1, 7 and 3 leave 7.
				if (remainingValue < 0 && tempRemainingValue >= 0)
				{
					remainingValue = tempRemainingValue;
				}
			}
			// Reached only when every child returned FALSE, or when there are no children.
			return RESULT.FALSE;
		}
	}

	/// <summary>
	/// And、Orで使用する子要素の定義。
	/// </summary>
	private struct RequirementChild
	{
		/// <summary>
		/// Evaluated through exec, so this child's own reversal flag applies before the parent sees
		/// the result.
		/// </summary>
		public AbstractRequirement requirement; //要求内容
		/// <summary>
		/// How many consecutive requirement values this child consumes. 0 means it receives null.
		/// </summary>
		public int valuesCount;	//要求バッチの要求値の持ち出し数
	}
	#endregion

	#region 条件取得処理
	//使用できる判定条件のハッシュ＆判定処理
	private static readonly Hashtable REQUIREMENTS = new Hashtable()
	{
		//-------------------
		//HP割合～～%以下
		{ "lessEqualActiveHpMaxRatio",
			new RequirementValue(getPlayerHp, 0, 
						getPlayerHpMaxByRatio, compLessEq, false)
		},
		//-------------------
		//HP割合～～%以上
		{ "greaterEqualActiveHpMaxRatio",
			new RequirementValue(getPlayerHp, 0,
						getPlayerHpMaxByRatio, compGreaterEq, false)
		},
		//-------------------
		//HP割合～～%未満
		{ "lessActiveHpMaxRatio",
			new RequirementValue(getPlayerHp, 0,
						getPlayerHpMaxByRatio, compLess, false)
		},
		//-------------------
		//HP割合～～%超過
		{ "greaterActiveHpMaxRatio",
			new RequirementValue(getPlayerHp, 0,
						getPlayerHpMaxByRatio, compGreater, false)
		},
		//-------------------
		//現在HP割合～～%以下
		{ "lessEqualCurrentHpMaxRatio",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getPlayerHpMaxByRatio, compLessEq, false)
		},
		//-------------------
		//現在HP割合～～%以上
		{ "greaterEqualCurrentHpMaxRatio",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getPlayerHpMaxByRatio, compGreaterEq, false)
		},
		//-------------------
		//現在HP割合～～%未満
		{ "lessCurrentHpMaxRatio",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getPlayerHpMaxByRatio, compLess, false)
		},
		//-------------------
		//現在HP割合～～%超過
		{ "greaterCurrentHpMaxRatio",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getPlayerHpMaxByRatio, compGreater, false)
		},
		//-------------------
		//現在HP～～以下
		{ "lessEqualCurrentHp",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//現在HP～～以上
		{ "greaterEqualCurrentHp",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getRequirementValue0, compGreaterEq, false)
		},
		//-------------------
		//現在HP～～未満
		{ "lessCurrentHp",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getRequirementValue0, compLess, false)
		},
		//-------------------
		//現在HP～～超過
		{ "greaterCurrentHp",
			new RequirementValue(getPlayerHpConsiderRisk, 0,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//現在幸運割合～～%以下
		{ "lessEqualCurrentLuckMaxRatio",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getPlayerLuckMaxByRatio, compLessEq, false)
		},
		//-------------------
		//現在幸運割合～～%以上
		{ "greaterEqualCurrentLuckMaxRatio",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getPlayerLuckMaxByRatio, compGreaterEq, false)
		},
		//-------------------
		//現在幸運割合～～%未満
		{ "lessCurrentLuckMaxRatio",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getPlayerLuckMaxByRatio, compLess, false)
		},
		//-------------------
		//現在幸運割合～～%超過
		{ "greaterCurrentLuckMaxRatio",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getPlayerLuckMaxByRatio, compGreater, false) 
		},
		//-------------------
		//現在幸運～～以下
		{ "lessEqualCurrentLuck",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//現在幸運～～以上
		{ "greaterEqualCurrentLuck",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getRequirementValue0, compGreaterEq, false)
		},
		//-------------------
		//現在幸運～～未満
		{ "lessCurrentLuck",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getRequirementValue0, compLess, false)
		},
		//-------------------
		//現在幸運～～超過
		{ "greaterCurrentLuck",
			new RequirementValue(getPlayerLuckConsiderRisk, 0,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//自分のカード使用回数～回以下
		{ "lessEqualUseInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeon, 0,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//自分のカード使用回数～回以上
		{ "greaterEqualUseInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeon, 0,
						getRequirementValue0, compGreaterEq, false)
		},
		//-------------------
		//自分のカード使用回数～回未満
		{ "lessUseInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeon, 0,
						getRequirementValue0, compLess, false)
		},
		//-------------------
		//自分のカード使用回数～回超過
		{ "greaterUseInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeon, 0,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//自分のカード使用回数～回以下
		{ "lessEqualUseInBattle",
			new RequirementValue(getPlayerCardUseCntInBattle, 0,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//自分のカード使用回数～回以上
		{ "greaterEqualUseInBattle",
			new RequirementValue(getPlayerCardUseCntInBattle, 0,
						getRequirementValue0, compGreaterEq, false)
		},
		//-------------------
		//自分のカード使用回数～回未満
		{ "lessUseInBattle",
			new RequirementValue(getPlayerCardUseCntInBattle, 0,
						getRequirementValue0, compLess, false) 
		},
		//-------------------
		//自分のカード使用回数～回超過
		{ "greaterUseInBattle",
			new RequirementValue(getPlayerCardUseCntInBattle, 0,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//敵HP割合～～%以下
		{ "lessEqualEnemyHpMaxRatio",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyHp, 0,
									getEnemyHpMaxByRatio, compLessEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//敵HP割合～～%以上
		{ "greaterEqualEnemyHpMaxRatio",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyHp, 0,
									getEnemyHpMaxByRatio, compGreaterEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//敵HP割合～～%未満
		{ "lessEnemyHpMaxRatio",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyHp, 0,
									getEnemyHpMaxByRatio, compLess, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//敵HP割合～～%超過
		{ "greaterEnemyHpMaxRatio",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyHp, 0,
									getEnemyHpMaxByRatio, compGreater, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//PlayerRiskBetが以下
		{ "lessEqualPlayerRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerRiskBet, 0,
									getRequirementValue0, compLessEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//PlayerRiskBetが以上
		{ "greaterEqualPlayerRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerRiskBet, 0,
									getRequirementValue0, compGreaterEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//PlayerRiskBetが未満
		{ "lessPlayerRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerRiskBet, 0,
									getRequirementValue0, compLess, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//PlayerRiskBetが超過
		{ "greaterPlayerRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerRiskBet, 0,
									getRequirementValue0, compGreater, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//EnemyRiskBetが以下
		{ "lessEqualEnemyRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyRiskBet, 0,
									getRequirementValue0, compLessEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//EnemyRiskBetが以上
		{ "greaterEqualEnemyRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyRiskBet, 0,
									getRequirementValue0, compGreaterEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//EnemyRiskBetが未満
		{ "lessEnemyRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyRiskBet, 0,
									getRequirementValue0, compLess, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//EnemyRiskBetが超過
		{ "greaterEnemyRiskBet",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getEnemyRiskBet, 0,
									getRequirementValue0, compGreater, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//プレイヤーの行動回数～回以下
		{ "lessEqualActionCounter",
			new RequirementValue(getPlayerActCntByType, 1,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//プレイヤーの行動回数～回以上
		{ "greaterEqualActionCounter",
			new RequirementValue(getPlayerActCntByType, 1,
						getRequirementValue0, compGreaterEq, false)
		},
		//-------------------
		//プレイヤーの行動回数～回未満
		{ "lessActionCounter",
			new RequirementValue(getPlayerActCntByType, 1,
						getRequirementValue0, compLess, false)
		},
		//-------------------
		//プレイヤーの行動回数～回超過
		{ "greaterActionCounter",
			new RequirementValue(getPlayerActCntByType, 1,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//自分のカード使用回数(ダンジョン)～回以下
		{ "lessEqualUseCardTypeInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeonByType, 1,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//自分のカード使用回数(ダンジョン)～回以上
		{ "greaterEqualUseCardTypeInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeonByType, 1,
						getRequirementValue0, compGreaterEq, false)
		},
		//-------------------
		//自分のカード使用回数(ダンジョン)～回未満
		{ "lessUseCardTypeInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeonByType, 1,
						getRequirementValue0, compLess, false) 
		},
		//-------------------
		//自分のカード使用回数(ダンジョン)～回超過
		{ "greaterUseCardTypeInDungeon",
			new RequirementValue(getPlayerCardUseCntInDungeonByType, 1,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//自分のカード使用回数(バトル)～回以下
		{ "lessEqualUseCardTypeInBattle",
			new RequirementValue(getPlayerCardUseCntInBattleByType, 1,
						getRequirementValue0, compLessEq, false) 
		},
		//-------------------
		//自分のカード使用回数(バトル)～回以上
		{ "greaterEqualUseCardTypeInBattle",
			new RequirementValue(getPlayerCardUseCntInBattleByType, 1,
						getRequirementValue0, compGreaterEq, false) 
		},
		//-------------------
		//自分のカード使用回数(バトル)～回未満
		{ "lessUseCardTypeInBattle",
			new RequirementValue(getPlayerCardUseCntInBattleByType, 1,
						getRequirementValue0, compLess, false) 
		},
		//-------------------
		//自分のカード使用回数(バトル)～回超過
		{ "greaterUseCardTypeInBattle",
			new RequirementValue(getPlayerCardUseCntInBattleByType, 1,
						getRequirementValue0, compGreater, false) 
		},
		//-------------------
		//アシスト人数が以下
		{ "lessEqualAssistCharactersCount",
			new RequirementValue(getAssistCnt, 0,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//アシスト人数が以上
		{ "greaterEqualAssistCharactersCount",
			new RequirementValue(getAssistCnt, 0,
						getRequirementValue0, compGreaterEq, false) 
		},
		//-------------------
		//アシスト人数が未満
		{ "lessAssistCharactersCount",
			new RequirementValue(getAssistCnt, 0,
						getRequirementValue0, compLess, false) 
		},
		//-------------------
		//アシスト人数が超過
		{ "greaterAssistCharactersCount",
			new RequirementValue(getAssistCnt, 0,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//仮の所持金が以下
		{ "lessEqualMoney",
			new RequirementValue(getMoneyConsiderRisk, 0,
						getRequirementValue0, compLessEq, false)
		},
		//-------------------
		//仮の所持金が以上
		{ "greaterEqualMoney",
			new RequirementValue(getMoneyConsiderRisk, 0,
						getRequirementValue0, compGreaterEq, false)
		},
		//-------------------
		//仮の所持金が未満
		{ "lessMoney",
			new RequirementValue(getMoneyConsiderRisk, 0,
						getRequirementValue0, compLess, false) 
		},
		//-------------------
		//仮の所持金が超過
		{ "greaterMoney",
			new RequirementValue(getMoneyConsiderRisk, 0,
						getRequirementValue0, compGreater, false)
		},
		//-------------------
		//バトルターンが～の倍数
		{ "multiplesBattleTurn",
			new RequirementValue(getBattleTurn, 0,
						getRequirementValue0, compMultiple, false) 
		},
		//-------------------
		//ターン開始時にプレイヤーが条件付き
		{ "isPlayerInConditionAtTurnStart",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new Requirement(isPlayerConditionAtTurnStart), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//ターン開始時にプレイヤーが条件付ではない 
		{ "isPlayerNotInConditionAtTurnStart",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new Requirement(isPlayerConditionAtTurnStart, true), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//デッキにリチャージ準備ができていないカードがある 
		{ "deckHasNotReloadingCards",
			new Requirement(isExistsUsableCardWithoutHand, false)
		},
		//-------------------
		//デッキにリチャージ中のカードがある 
		{ "deckHasReloadingCards",
			new Requirement(isExistsReloadingCard, false)
		},
		//-------------------
		//敵HPがプレイヤーの前ターンのバースト攻撃により～%以下になっている
		{ "lessEqualEnemyDamagedByRiskBetAtk",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isEnemyHpDamagedByPlayerBurstAtk, false), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerTurnRiskBet, 0,
									getRequirementValue0, compLessEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//敵HPがプレイヤーの前ターンのバースト攻撃により～%以上になっている
		{ "greaterEqualEnemyDamagedByRiskBetAtk",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isEnemyHpDamagedByPlayerBurstAtk, false), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerTurnRiskBet, 0,
									getRequirementValue0, compGreaterEq, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//敵HPがプレイヤーの前ターンのバースト攻撃により～%未満になっている
		{ "lessEnemyDamagedByRiskBetAtk",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isEnemyHpDamagedByPlayerBurstAtk, false), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerTurnRiskBet, 0,
									getRequirementValue0, compLess, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//敵HPがプレイヤーの前ターンのバースト攻撃により～%超過になっている
		{ "greaterEnemyDamagedByRiskBetAtk",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isEnemyHpDamagedByPlayerBurstAtk, false), valuesCount = 0,},
					new RequirementChild{ requirement = new RequirementValue(getPlayerTurnRiskBet, 0,
									getRequirementValue0, compGreater, false), valuesCount = 1}
				}, 
				false)
		},
		//-------------------
		//戦闘中に敵がフォーメーション攻撃を受けた
		{ "isEnemyDamagedByFormation",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new Requirement(isEnemyHpDamagedByFormationAtk, false), valuesCount = 0}
				}, 
				false)
		},
		//-------------------
		//戦闘中に敵がフォーメーション攻撃を受けていない
		{ "isEnemyNotDamagedByFormation",
			new RequirementAnd(
				new RequirementChild[]{
					new RequirementChild{ requirement = new Requirement(isInBattle), valuesCount = 0,},
					new RequirementChild{ requirement = new Requirement(isEnemyHpDamagedByFormationAtk, true), valuesCount = 0}
				}, 
				false)
		},
		//-------------------
		//プレイヤーの状態は～
		{ "isPlayerInCondition",
			new RequirementUnit(getPlayerUnit, isUnitConditionConsiderRisk, false)
		},
		//-------------------
		//敵の状態は～
		{ "isEnemyInCondition",
			new RequirementUnit(getEnemyUnit, isUnitConditionConsiderRisk, false)
		},
		//-------------------
		//プレイヤーにバフがついている
		{ "isPlayerInBuffCondition",
			new RequirementUnit(getPlayerUnit, isUnitAnyBuff, false)
		},
		//-------------------
		//敵にバフがついている
		{ "isEnemyInBuffCondition",
			new RequirementUnit(getEnemyUnit, isUnitAnyBuff, false)
		},
		//-------------------
		//プレイヤーにデバフがついている
		{ "isPlayerInDebuffCondition",
			new RequirementUnit(getPlayerUnit, isUnitAnyDebuff, false)
		},
		//-------------------
		//敵にデバフがついている
		{ "isEnemyInDebuffCondition",
			new RequirementUnit(getEnemyUnit, isUnitAnyDebuff, false)
		},
		//-------------------
		//プレイヤーにTmp耐性ステータスがついている
		{ "isPlayerInTmpTolerance",
			new RequirementUnit(getPlayerUnit, isUnitTmpTolerance, false)
		},
		//-------------------
		//敵にTmp耐性ステータスがついている
		{ "isEnemyInTmpTolerance",
			new RequirementUnit(getEnemyUnit, isUnitTmpTolerance, false) 
		},
		//-------------------
		//プレイヤーに～属性攻撃が通っている
		{ "playerReceiveDamageAttr",
			new RequirementUnit(getPlayerUnit, isUnitReceiveDamageAttr, false)
		},
		//-------------------
		//敵に～属性攻撃が通っている
		{ "enemyReceiveDamageAttr",
			new RequirementUnit(getEnemyUnit, isUnitReceiveDamageAttr, false) 
		},
		//-------------------
		//プレイヤーに等倍属性攻撃が通っている
		{ "playerReceiveDamageAttrNormal",
			new RequirementUnitTolerance(getPlayerUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.NORMAL, false)
		},
		//-------------------
		//敵に等倍属性攻撃が通っている
		{ "enemyReceiveDamageAttrNormal",
			new RequirementUnitTolerance(getEnemyUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.NORMAL, false) 
		},
		//-------------------
		//プレイヤーに弱点属性攻撃が通っている
		{ "playerReceiveDamageWeekAttr",
			new RequirementUnitTolerance(getPlayerUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.WEAKNESS, false)
		},
		//-------------------
		//敵に弱点属性攻撃が通っている
		{ "enemyReceiveDamageWeekAttr",
			new RequirementUnitTolerance(getEnemyUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.WEAKNESS, false) 
		},
		//-------------------
		//プレイヤーに半減属性攻撃が通っている
		{ "playerReceiveDamageHalfAttr",
			new RequirementUnitTolerance(getPlayerUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.HALF, false)
		},
		//-------------------
		//敵に半減属性攻撃が通っている
		{ "enemyReceiveDamageHalfAttr",
			new RequirementUnitTolerance(getEnemyUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.HALF, false) 
		},
		//-------------------
		//プレイヤーに無効属性攻撃が通っている
		{ "playerReceiveDamageInvalidAttr",
			new RequirementUnitTolerance(getPlayerUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.INVALID, false)
		},
		//-------------------
		//敵に無効属性攻撃が通っている
		{ "enemyReceiveDamageInvalidAttr",
			new RequirementUnitTolerance(getEnemyUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.INVALID, false) 
		},
		//-------------------
		//プレイヤーに反射属性攻撃が通っている
		{ "playerReceiveDamageRefrectAttr",
			new RequirementUnitTolerance(getPlayerUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.REFLECT, false)
		},
		//-------------------
		//敵に反射属性攻撃が通っている
		{ "enemyReceiveDamageRefrectAttr",
			new RequirementUnitTolerance(getEnemyUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.REFLECT, false) 
		},
		//-------------------
		//プレイヤーに吸収属性攻撃が通っている
		{ "playerReceiveDamageAbsorptionAttr",
			new RequirementUnitTolerance(getPlayerUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.ABSORPTION, false)
		},
		//-------------------
		//敵に吸収属性攻撃が通っている
		{ "enemyReceiveDamageAbsorptionAttr",
			new RequirementUnitTolerance(getEnemyUnit, receiveDamageTolerance, BattleAttr.TOLERANCE.ABSORPTION, false) 
		},
	};

	//Not lstで指定される反転処理条件
	//<条件判定キー, 条件判定反映キー>
	private static readonly Hashtable NOT_REQUIREMENTS_HASH = new Hashtable()
	{
		{"multiplesBattleTurn", "notMultiplesBattleTurn"},
		{"lessEqualEnemyDamagedByRiskBetAtk", "lessEqualEnemyNotDamagedByRiskBetAtk"},
		{"greaterEqualEnemyDamagedByRiskBetAtk", "greaterEqualEnemyNotDamagedByRiskBetAtk"},
		{"lessEnemyDamagedByRiskBetAtk", "lessEnemyNotDamagedByRiskBetAtk"},
		{"greaterEnemyDamagedByRiskBetAtk", "greaterEnemyNotDamagedByRiskBetAtk"},
		{"isPlayerInCondition", "isPlayerNotInCondition"},
		{"isEnemyInCondition", "isEnemyNotInCondition"},
		{"isPlayerInBuffCondition", "isPlayerNotInBuffCondition"},
		{"isEnemyInBuffCondition", "isEnemyNotInBuffCondition"},
		{"isPlayerInDebuffCondition", "isPlayerNotInDebuffCondition"},
		{"isEnemyInDebuffCondition", "isEnemyNotInDebuffCondition"},
		{"isPlayerInTmpTolerance", "isPlayerNotInTmpTolerance"},
		{"isEnemyInTmpTolerance", "isEnemyNotInTmpTolerance"},
		{"playerReceiveDamageAttr", "playerNotReceiveDamageAttr"},
		{"enemyReceiveDamageAttr", "enemyNotReceiveDamageAttr"},
		{"playerReceiveDamageAttrNormal", "playerNotReceiveDamageAttrNormal"},
		{"enemyReceiveDamageAttrNormal", "enemyNotReceiveDamageAttrNormal"},
		{"playerReceiveDamageWeekAttr", "playerNotReceiveDamageWeekAttr"},
		{"enemyReceiveDamageWeekAttr", "enemyNotReceiveDamageWeekAttr"},
		{"playerReceiveDamageHalfAttr", "playerNotReceiveDamageHalfAttr"},
		{"enemyReceiveDamageHalfAttr", "enemyNotReceiveDamageHalfAttr"},
		{"playerReceiveDamageInvalidAttr", "playerNotReceiveDamageInvalidAttr"},
		{"enemyReceiveDamageInvalidAttr", "enemyNotReceiveDamageInvalidAttr"},
		{"playerReceiveDamageRefrectAttr", "playerNotReceiveDamageRefrectAttr"},
		{"enemyReceiveDamageRefrectAttr", "enemyNotReceiveDamageRefrectAttr"},
		{"playerReceiveDamageAbsorptionAttr", "playerNotReceiveDamageAbsorptionAttr"},
		{"enemyReceiveDamageAbsorptionAttr", "enemyNotReceiveDamageAbsorptionAttr"},
	};
	//残り値を表示しない判定条件
	private static readonly HashSet<string> NO_DESC_REQUIREMENTS = new HashSet<string>{
		"lessEqualUseInDungeon", 
		"lessUseInDungeon",
		"lessEqualUseInBattle",
		"lessUseInBattle",
		"lessEqualUseCardTypeInDungeon",
		"lessUseCardTypeInDungeon",
		"lessEqualUseCardTypeInBattle",
		"lessUseCardTypeInBattle"
	};

	/// <summary>
	/// 静 的 初 期 化。
	/// </summary>
	static CardRequirement()
	{
		//NOT条件登録
		foreach (DictionaryEntry pair in NOT_REQUIREMENTS_HASH)
		{
			// C# runs the static field initializers before this constructor body, so REQUIREMENTS
			// is already filled. For each pair, the original key's entry is cloned, the clone's
			// flag is flipped, and the clone is stored under the not-key. For example,
			// isPlayerNotInCondition returns FALSE when the player has the named condition, and
			// stays ERROR in an unsupported scene.
			string orgKey = pair.Key as string;
			string notKey = pair.Value as string;
			// A pair whose original key has no entry is skipped without registering anything.
			if(!REQUIREMENTS.ContainsKey(orgKey))
			{
				//そもそもコード上の反映先の判定条件処理が見つからず
				continue;
			}
			// An entry already stored under the not-key is kept, so an explicit table entry takes
			// priority over a generated one.
			if(REQUIREMENTS.ContainsKey(notKey))
			{
				//NOT_KEYの判定条件が既に登録されている
				continue;
			}
			// The as-cast yields null for a value that is not an AbstractRequirement, and such
			// pairs are skipped.
			AbstractRequirement org = REQUIREMENTS[orgKey] as AbstractRequirement;
			if (org == null)
			{
				continue;
			}
			//コピーする
			AbstractRequirement copy = org.Clone() as AbstractRequirement;
			// The clone goes into the table as a separate object, so it must exist before its flag
			// is changed.
			Sys.assert(copy != null, string.Format("{0} clone is null. ", orgKey));
			//条件を反転させて登録する
			copy.execReversal = (copy.execReversal == false) ? true : false;
			// Writes into REQUIREMENTS while the loop enumerates NOT_REQUIREMENTS_HASH, a
			// different table, so the enumeration is not affected.
			REQUIREMENTS[notKey] = copy;
		}
	}

	#endregion

	#region 値取得処理
	//----------------------------------
	//一般的な内容の取得処理
	//----------------------------------
	//カード条件取得処理
	private static uint getPlayerHp(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//プレイヤーの現在HPを返す
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Stored HP with no risk adjustment, whatever the scene. It is read from the current
		// player character, not from the scene.
		uint currentHp = chara.hp;
		return currentHp;
	}

	/// <summary>
	/// Returns 0 outside a BattleScene. Every table entry that uses this getter puts isInBattle
	/// first in an And, so it only runs in battle.
	/// </summary>
	private static uint getEnemyHp(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//敵の現在HPを返す
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			return 0;
		}
		BattleEnemy battleEnemy = battleScene.enemyCtrl;
		return battleEnemy.enemy.hp;
	}

	/// <summary>
	/// In battle, the pending risk damage is subtracted with a cap of hp - 1, so for HP of at least
	/// 1 the result stays at 1 or more. HP 30 with risk 50 gives 30 - min(50, 29) = 1, and HP 30
	/// with risk 10 gives 20. Outside battle the stored HP is returned.
	/// </summary>
	private static uint getPlayerHpConsiderRisk(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//プレイヤーの仮想のHPを返す
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		uint virtualHp = chara.hp;
		BattleScene battleScene = scene as BattleScene;
		if (battleScene != null)
		{
			BattlePlayer ctrl = battleScene.playerCtrl;
			// The subtraction is done through float Mathf.Min and then cast back to uint.
			virtualHp -= (uint)Mathf.Min((float)ctrl.allRiskDamage, (float)(virtualHp - 1));
		}
		return virtualHp;
	}

	private static uint getPlayerLuck(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Stored luck with no risk adjustment.
		uint luck = chara.luck;
		return luck;
	}

	/// <summary>
	/// In battle, pending luck damage is subtracted with a floor of 0. Luck 20 with risk 25 gives
	/// 0, and luck 20 with risk 5 gives 15. Outside battle the stored luck is returned.
	/// </summary>
	private static uint getPlayerLuckConsiderRisk(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		uint luck = chara.luck;
		BattleScene battleScene = scene as BattleScene;
		if (battleScene != null)
		{
			BattlePlayer ctrl = battleScene.playerCtrl;
			// Checked before subtracting so the uint result cannot wrap below zero.
			if (luck < ctrl.allRiskLuckDamage)
			{
				return 0;
			}
			luck -= ctrl.allRiskLuckDamage;
		}
		return luck;
	}

	private static uint getPlayerHpMax(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Maximum HP of the current character, with no ratio applied.
		uint hp = chara.hpMax;
		return hp;
	}

	private static uint getPlayerLuckMax(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Maximum luck of the current character, with no ratio applied.
		uint luck = chara.luckMax;
		return luck;
	}
	//-----------------------
	//最大値からの割合
	//-----------------------
	private static uint getPlayerHpMaxByRatio(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//プレイヤーの最大HPから要求値の割合を算出して返す。
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Turns the percentage in values[0] into an HP threshold. With hpMax 250 and "30",
		// calcRating gives 75, so lessEqualActiveHpMaxRatio is TRUE at HP 75 or lower. uint.Parse
		// throws on empty, negative or non-numeric text.
		uint hp = chara.hpMax;
		uint ratio = uint.Parse(requirementValues[0]);
		uint byRatio = calcRating(hp, ratio);
		return byRatio;
	}
	/// <summary>
	/// Returns 0 outside a BattleScene, otherwise the same percentage calculation on the enemy's
	/// hpMax.
	/// </summary>
	private static uint getEnemyHpMaxByRatio(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//敵の最大HPから要求値の割合を算出して返す。
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			return 0;
		}
		BattleEnemy battleEnemy = battleScene.enemyCtrl;
		uint hp = battleEnemy.enemy.hpMax;
		uint ratio = uint.Parse(requirementValues[0]);
		uint byRatio = calcRating(hp, ratio);
		return byRatio;
	}

	private static uint getPlayerLuckMaxByRatio(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// The same percentage calculation applied to luckMax. With luckMax 40 and "50", the
		// threshold is 20.
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		uint hp = chara.luckMax;
		uint ratio = uint.Parse(requirementValues[0]);
		uint byRatio = calcRating(hp, ratio);
		return byRatio;
	}
	//-----------------------
	//カード関係
	//-----------------------
	private static uint getPlayerCardUseCntInDungeon(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// Counts uses of this particular card (keyed by card.m) in the current dungeon, so card
		// must not be null.
		var playerCharacterData = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		uint useCount = playerCharacterData.playerDungeon.cardUseCounterInDungeon.getCount(card.m);
		return useCount;
	}

	private static uint getPlayerCardUseCntInBattle(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		var playerCharacterData = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// The same lookup keyed by card.m, using the battle counter instead of the dungeon
		// counter.
		uint useCount = playerCharacterData.playerDungeon.cardUseCounterInBattle.getCount(card.m);
		return useCount;
	}
	//-----------------------
	//その他
	//-----------------------
	private static uint getPlayerRiskBet(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//プレイヤーのリスクベット値を返す。
		uint ratio = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().getRiskBet();
		// Read from the player character, so the value does not depend on the scene. The table's
		// risk-bet entries still put isInBattle in front of it.
		return ratio;
	}

	/// <summary>
	/// Returns 0 outside a BattleScene, otherwise the enemy's risk bet.
	/// </summary>
	private static uint getEnemyRiskBet(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			return 0;
		}
		var enemy = battleScene.enemyCtrl.enemy;
		uint ratio = enemy.getRiskBet();
		return ratio;
	}
	
	/// <summary>
	/// Returns 0 outside a BattleScene. In battle, reads turnRiskBet from battleScene.enemyBattle.
	/// It is the second child after the burst-damage check, which already returns ERROR outside
	/// battle.
	/// </summary>
	private static uint getPlayerTurnRiskBet(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			return 0;
		}
		var ratio = battleScene.enemyBattle.turnRiskBet;
		return ratio;
	}

	/// <summary>
	/// Receives the first slice produced by offset 1, so values[0] here is the counter type name,
	/// while the threshold reaches getRequirementValue0 in the second slice. Enum.Parse throws on a
	/// name that is not in ActionCounter.TYPE.
	/// </summary>
	private static uint getPlayerActCntByType(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//ここでパースした値は直で受け渡しせず、オフセットして使用する。
		//カスタム型定義が、現状先頭のみだから決め打ちしてる感じ。
		//通常設定値と共存できるように、配列の先頭をもう１つ指定するように変換しても良いかも
		ActionCounter.TYPE counterType = (ActionCounter.TYPE)System.Enum.Parse(typeof(ActionCounter.TYPE), requirementValues[0]);
		PlayerDungeonPlay dungeon = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
		// Counts actions of the parsed type across the whole dungeon.
		uint actCnt = dungeon.actionCounterInDungeon.getCount(counterType);
		return actCnt;
	}

	private static uint getPlayerCardUseCntInDungeonByType(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// Same offset-1 layout as the action counter. values[0] must name a MasterCard.TYPE
		// member, or Enum.Parse throws.
		MasterCard.TYPE counterType = (MasterCard.TYPE)System.Enum.Parse(typeof(MasterCard.TYPE), requirementValues[0]);
		PlayerCharacter playerCharacterData = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// The counter is queried by card type here instead of by card.m.
		uint actCnt = playerCharacterData.playerDungeon.cardUseCounterInDungeon.getCount(counterType);
		return actCnt;
	}

	private static uint getPlayerCardUseCntInBattleByType(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// Same parsing as the dungeon variant, but read from the battle counter.
		MasterCard.TYPE counterType = (MasterCard.TYPE)System.Enum.Parse(typeof(MasterCard.TYPE), requirementValues[0]);
		PlayerCharacter playerCharacterData = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		uint actCnt = playerCharacterData.playerDungeon.cardUseCounterInBattle.getCount(counterType);
		return actCnt;
	}

	private static uint getAssistCnt(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// The list Count is an int, cast to uint for comparison.
		uint cnt = (uint)chara.playerDungeon.assistCharacters.Count;
		return cnt;
	}
	
	private static uint getMoneyConsiderRisk(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		//MEMO:Playerの通貨概念をPlayerInventoryで管理する場合は修正必要
		Player player = DataManager.getInstance().player.getMine();
		// Adds the character's tempMoney to the player's money. In battle it then subtracts
		// pending risk money, with a floor of 0. Money 100 plus temp 20 with risk 150 gives 0, and
		// with risk 50 gives 70.
		uint virtualMoney = player.money + player.getCurrentPlayerCharacter().tempMoney;
		BattleScene battleScene = scene as BattleScene;
		if (battleScene != null)
		{
			BattlePlayer ctrl = battleScene.playerCtrl;
			// Checked before subtracting so the uint result cannot wrap.
			if (virtualMoney < ctrl.allRiskSubMoney)
			{
				return 0;
			}
			virtualMoney -= ctrl.allRiskSubMoney;
		}
		return virtualMoney;
	}

	/// <summary>
	/// バトルターンを返す。
	/// </summary>
	/// <param name="card">カード</param>
	/// <param name="scene">シーン情報</param>
	/// <param name="requirementValues">判定条件値</param>
	/// <returns>バトルターン</returns>
	private static uint getBattleTurn(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// Read from player data rather than the scene, so it works in any scene. It returns 0 when
		// there is no dungeon play or no enemy battle.
		var playChara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		if (playChara.playerDungeon == null)
		{
			return 0;
		}
		var dungeonPlay = playChara.playerDungeon;
		if (dungeonPlay.enemyBattle == null)
		{
			return 0;
		}
		// With compMultiple, a turn of 0 is a multiple of any non-zero value, so
		// multiplesBattleTurn is TRUE outside battle.
		return dungeonPlay.enemyBattle.turn;
	}
	#endregion

	#region 内部ユーティリティメソッド
	//パーセンテージから必要な値を計算する
	//floor */100 する形に計算方式を修正
	//こっちのが計算方式安定しそうだった
	private static uint calcRating(uint baseValue, uint ratio)
	{
		// floor(baseValue × ratio × 0.01), computed in float. 250 and 30 give 75, and 99 and 50
		// give 49.5, which floors to 49. The result is truncated, never rounded up.
		uint byRatio = (uint)Mathf.FloorToInt((float)baseValue * (float)ratio * 0.01f);
		return byRatio;
	}
	//第０要求値を単純に取得して返す 
	private static uint getRequirementValue0(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// The threshold for most entries. uint.Parse throws on empty, negative or non-numeric
		// text, and values must hold at least one element.
		uint val = uint.Parse(requirementValues[0]);
		return val;
	}

	//----------------------------------
	//一般的な比較処理
	//----------------------------------
	//value1がvalue2以下かを判定する。
	//value1 = 100でvalue2 = 100のようにイコールの場合はTrueを返す。
	private static AbstractRequirement.RESULT compLessEq(uint value1, uint value2, out int remainingValue)
	{
		// Both values are converted to int and the difference is value2 - value1. When value1 <=
		// value2 the result is TRUE with remaining 0. Otherwise the remaining value is value1 -
		// value2, the amount value1 must drop. Virtual HP 80 against 75 gives FALSE, 5.
		int comp = (int)value2 - (int)value1;
		if (comp >= 0)
		{
			remainingValue = 0;
			return AbstractRequirement.RESULT.TRUE;
		}
		remainingValue = -comp;
		return AbstractRequirement.RESULT.FALSE;
	}

	//value1がvalue2以上かを判定する。
	//value1 = 100でvalu2 = 100のようにイコールの場合はTrueを返す。
	private static AbstractRequirement.RESULT compGreaterEq(uint value1, uint value2, out int remainingValue)
	{
		// TRUE when value1 >= value2. Otherwise the remaining value is value2 - value1, the amount
		// value1 must rise. Luck 60 against 75 gives FALSE, 15.
		int comp = (int)value2 - (int)value1;
		if (comp <= 0)
		{
			remainingValue = 0;
			return AbstractRequirement.RESULT.TRUE;
		}
		remainingValue = comp;
		return AbstractRequirement.RESULT.FALSE;
	}

	//value1がvalue2未満かを判定する。
	//value1 = 100でvalue2 = 100のようにイコールの場合はFalseを返す。
	private static AbstractRequirement.RESULT compLess(uint value1, uint value2, out int remainingValue)
	{
		// TRUE when value1 < value2. Otherwise the remaining value is value1 - value2 + 1, because
		// equality still fails. 75 against 75 gives FALSE, 1, and 80 against 75 gives FALSE, 6.
		int comp = (int)value2 - (int)value1;
		if (comp > 0)
		{
			remainingValue = 0;
			return AbstractRequirement.RESULT.TRUE;
		}
		remainingValue = -comp+1;
		return AbstractRequirement.RESULT.FALSE;
	}

	//value1がvalue2超過かを判定する。
	//value1 = 100でvalue2 = 100のようにイコールの場合はFalseを返す。
	private static AbstractRequirement.RESULT compGreater(uint value1, uint value2, out int remainingValue)
	{
		// TRUE when value1 > value2. Otherwise the remaining value is value2 - value1 + 1. 75
		// against 75 gives FALSE, 1, and 70 against 75 gives FALSE, 6.
		int comp = (int)value2 - (int)value1;
		if (comp < 0)
		{
			remainingValue = 0;
			return AbstractRequirement.RESULT.TRUE;
		}
		remainingValue = comp+1;
		return AbstractRequirement.RESULT.FALSE;
	}

	//value1がvalue2と同じかを判定する。
	//value1 = 3でvalue2 = 3のようにイコールの場合はTrueを返す。
	private static bool compEq(uint value1, uint value2, out int remainingValue)
	{
		// Returns bool rather than RESULT, so it does not match the Compare delegate. The
		// remaining value is always -1.
		remainingValue = -1;
		return value1 == value2;
	}

	//value1がvalue2と違うかを判定する。
	//value1 = 3でvalue2 = 5のようにイコールでない場合はTrueを返す。
	private static bool compNeq(uint value1, uint value2, out int remainingValue)
	{
		// Negates compEq and reuses its -1 remaining value.
		return !compEq(value1, value2, out remainingValue);
	}

	//対象値(value1)が、要求値（value2）の倍数かどうかを判定する。
	//value1 = 10, value2 = 10なら、value1は, value2の倍数か？という判定で、倍数の為trueが返る。
	private static AbstractRequirement.RESULT compMultiple(uint value1, uint value2, out int remainingValue)
	{
		// Only TRUE or FALSE with -1, so there is never a description. value2 must not be 0,
		// because the % operator throws for a zero divisor. Turn 6 against 3 gives TRUE, and turn
		// 7 against 3 gives FALSE.
		remainingValue = -1;
		uint div = value1 % value2;
		return AbstractRequirement.toResult(div == 0);
	}
	#endregion

	#region それぞれの判定条件処理本体
	//----------------------------------
	//各条件のチェック内容
	//----------------------------------
	//バトルシーン内か
	private static AbstractRequirement.RESULT isInBattle(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		// Only the scene type matters, and FALSE is a plain result, not an error. As the first And
		// child, it makes the later children run only in battle.
		remainingValue = -1;
		BattleScene battleScene = scene as BattleScene;
		return AbstractRequirement.toResult(battleScene != null);
	}
	//ターン開始時にプレイヤーが条件付きか
	//カード使用者がプレイヤー操作者を指している前提で動いている
	private static AbstractRequirement.RESULT isPlayerConditionAtTurnStart(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		// Outside battle this returns ERROR, which stays ERROR even in the reversed child of
		// isPlayerNotInConditionAtTurnStart. The enclosing And stops earlier anyway, because
		// isInBattle fails first.
		remainingValue = -1;
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			dumpLog("isPlayerConditionAtTurnStart can only use in battle.", card, requirementValues);
			return AbstractRequirement.RESULT.ERROR;
		}
		AbstractUnit.CONDITION condition;
		// values comes from the And slice of one element. A null name, or one that does not parse,
		// returns ERROR instead of throwing.
		string condName = requirementValues[0];
		if (condName == null || !EnumExtension.TryParse(condName, out condition))
		{
			dumpLog("condition parse failed in isPlayerConditionAtTurnStart.", card, requirementValues);
			return AbstractRequirement.RESULT.ERROR;
		}
		bool turnStart = battleScene.playerCtrl.isConditionAtTurnStart(condition);
		return AbstractRequirement.toResult(turnStart);
	}

	//リチャージ準備が完了していないカードがあるか
	//カードは手札に存在しない物に限る
	private static AbstractRequirement.RESULT isExistsUsableCardWithoutHand(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		// TRUE when at least one reloaded card from either deck is not currently in a hand. The
		// remaining value is always -1.
		remainingValue = -1;
		var playerCharacter = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();

		//全部検査しながらだと、内容で作業中に列挙物が変わる可能性があるので、
		//１回キャッシュで列挙してから処理する。
		Dictionary<uint, PossessionCard> usableCards = new Dictionary<uint, PossessionCard>();
		// Keyed by uid, so a card listed twice is counted once.
		Action<List<PossessionCard>> storeListing = (List<PossessionCard> deckCards) =>
		{
			deckCards.ForEach(c =>
			{
				usableCards[c.data.uid] = c;
			});
		};
		// Both decks are collected first, and only afterwards are hand cards removed, so the order
		// of the two deck reads does not matter.
		storeListing(playerCharacter.curDeck.getAllReloadedCards());
		storeListing(playerCharacter.classDeck.getAllReloadedCards());

		//一つも使用可能なスキルがない場合は早期に返す。
		if (usableCards.Count <= 0)
		{
			// With no reloaded cards at all, hand cards are not inspected.
			return AbstractRequirement.RESULT.FALSE;
		}

		//　各種ハンドル上のカードはリストから除外する
		Action<Dictionary<MasterCard.TYPE, PossessionCard[]>> decUsableCardCounter =
			(Dictionary<MasterCard.TYPE, PossessionCard[]> handCards) =>
		{
			foreach (KeyValuePair<MasterCard.TYPE, PossessionCard[]> row in handCards)
			{
				PossessionCard[] cards = row.Value;
				foreach (PossessionCard d in cards)
				{
					// Hand arrays can contain null slots, and those are skipped.
					if (d == null)
					{
						continue;
					}
					uint key = d.data.uid;
					// Only uids that were collected from the decks can be removed. Hand cards that
					// are not reloaded are ignored. Three reloaded cards with two of them in hand
					// leave one, which gives TRUE.
					if (usableCards.ContainsKey(key))
					{
						usableCards.Remove(key);
					}
				}
			}
		};

		//デッキ
		decUsableCardCounter(playerCharacter.playerDungeon.getHandCards(PossessionCard.TYPE.DECK));
		//クラスデッキ
		decUsableCardCounter(playerCharacter.playerDungeon.getHandCards(PossessionCard.TYPE.CLASS));


		//MEMO:ここでusableCards以外=手持ちの利用判定すると、手札にあるカードを使えなくさせるのような条件もつくれるので、
		//条件ロジックは同じ形で呼び出しだけ調整しても良いかも。

		//ハンドルに残っているカードを除外したら、後は使えるかどうか検査する。
		return AbstractRequirement.toResult(usableCards.Count > 0);

	}

	private static AbstractRequirement.RESULT isExistsReloadingCard(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		var playerCharacter = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();

		// Each deck is asked for its reloading cards. The check only needs to know whether either
		// list is non-empty.
		var decks = playerCharacter.curDeck.getAllReloadingCards();
		var classDecks = playerCharacter.classDeck.getAllReloadingCards();

		return AbstractRequirement.toResult(decks.Count > 0 || classDecks.Count > 0);
	}

	//敵のHPが減ったかを判定
	private static AbstractRequirement.RESULT isEnemyHpDamagedByPlayerAtk(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			dumpLog("requirement isEnemyHpDamagedByPlayerAtk can only use in battle.", card, requirementValues);
			return AbstractRequirement.RESULT.ERROR;
		}
		// Outside battle this returns ERROR, otherwise it reads the attack-damage flag kept by
		// battleScene.enemyBattle.
		return AbstractRequirement.toResult(battleScene.enemyBattle.isEnemyHpDamagedByPlayerAttack);
	}
	
	//敵のHPがバースト攻撃によって減ったかを判定
	private static AbstractRequirement.RESULT isEnemyHpDamagedByPlayerBurstAtk(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			dumpLog("requirement isEnemyHpDamagedByPlayerBurstAtk can only use in battle.", card, requirementValues);
			return AbstractRequirement.RESULT.ERROR;
		}
		// This check has no isInBattle in front of it in its table entries, so outside battle they
		// return ERROR and Exec returns false. Their NOT variants also return false, because ERROR
		// is never reversed.
		return AbstractRequirement.toResult(battleScene.enemyBattle.isEnemyHpDamagedByPlayerBurstAttack);
	}

	//敵のHPがフォーメーション攻撃で減ったか
	private static AbstractRequirement.RESULT isEnemyHpDamagedByFormationAtk(Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		BattleScene battleScene = scene as BattleScene;
		if (battleScene == null)
		{
			dumpLog("requirement isEnemyHpDamagedByFormationAtk can only use in battle.", card, requirementValues);
			return AbstractRequirement.RESULT.ERROR;
		}
		// In isEnemyNotDamagedByFormation this child is reversed, but the isInBattle child before
		// it already rules out the ERROR path.
		return AbstractRequirement.toResult(battleScene.enemyBattle.isEnemyHpDamagedByFormationAttack);
	}

	//プレイヤーユニットを取得する。
	//返すユニットが無い場合は、nullが返る。
	private static ISceneUnit getPlayerUnit(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// GameMainScene is tested before BattleScene. Any other scene returns null, which the
		// Requirement classes turn into ERROR.
		GameMainScene gameScene = scene as GameMainScene;
		if (gameScene != null)
		{
			return gameScene.unitCtrl.playerCtrl;
		}
		BattleScene battleScene = scene as BattleScene;
		if (battleScene != null)
		{
			return battleScene.playerCtrl;
		}
		dumpLog("getPlayerUnit used in unsuport scene.", card, requirementValues);
		return null;
	}

	//敵ユニットを取得する
	private static ISceneUnit getEnemyUnit(Card card, GameSceneRoot scene, string[] requirementValues)
	{
		// Only a BattleScene has an enemy unit. Elsewhere this returns null, so every enemy unit
		// check gives ERROR.
		BattleScene battleScene = scene as BattleScene;
		if (battleScene != null)
		{
			return battleScene.enemyCtrl;
		}
		dumpLog("getEnemyUnit used in unsuport scene.", card, requirementValues);
		return null;
	}
	
	private static AbstractRequirement.RESULT isUnitConditionConsiderRisk(ISceneUnit unit, Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		if(unit == null)
		{
			return AbstractRequirement.RESULT.ERROR;
		}
		// values[0] must name an AbstractUnit.CONDITION member, or Enum.Parse throws. A condition
		// counts if the unit has it now, or, for a battle unit controller, if it is among the
		// pending risk conditions.
		AbstractUnit.CONDITION condition= (AbstractUnit.CONDITION)System.Enum.Parse(typeof(AbstractUnit.CONDITION), requirementValues[0]);
		bool isCondition = unit.unit.isCondition(condition);
		AbstractBattleUnitController ctrl = unit as AbstractBattleUnitController;
		// The risk list is consulted only when the current state has not already matched.
		if (ctrl != null && isCondition == false)
		{
			isCondition = ctrl.allRiskConditions.Contains(condition);
		}
		return AbstractRequirement.toResult(isCondition);
	}
	private static AbstractRequirement.RESULT isUnitAnyBuff(ISceneUnit unit, Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		if(unit == null)
		{
			return AbstractRequirement.RESULT.ERROR;
		}
		AbstractUnit u = unit.unit;
		// A buff counts if it is either a condition buff or an attribute buff. Pending risk is not
		// considered here.
		bool hasBuff = u.isBuff() || u.isBuffAttr();
		return AbstractRequirement.toResult(hasBuff);
	}
	private static AbstractRequirement.RESULT isUnitAnyDebuff(ISceneUnit unit, Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		if(unit == null)
		{
			return AbstractRequirement.RESULT.ERROR;
		}
		// FEAR is passed as the exclusion mask to the first debuff check, so fear alone does not
		// count as a debuff there.
		EnumBit64<AbstractUnit.CONDITION> dontCareDebuff = new EnumBit64<AbstractUnit.CONDITION>(new AbstractUnit.CONDITION[] { AbstractUnit.CONDITION.FEAR });
		AbstractUnit u = unit.unit;
		bool hasDebuff = u.isDebuff(dontCareDebuff) || u.isDebuffAttr();
		AbstractBattleUnitController ctrl = unit as AbstractBattleUnitController;
		// For battle controllers, pending risk conditions and any pending risk attribute can still
		// make the result TRUE when the current state shows no debuff.
		if (ctrl != null && hasDebuff == false)
		{
			var condRisk = ctrl.allRiskConditions.ToArray();
			var attrRisk = ctrl.allRiskAttrs;
			hasDebuff = u.isExistsDebuff(condRisk, null) || attrRisk.Count > 0;
		}
		return AbstractRequirement.toResult(hasDebuff);
	}
	
	private static AbstractRequirement.RESULT isUnitTmpTolerance(ISceneUnit unit, Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		if(unit == null)
		{
			return AbstractRequirement.RESULT.ERROR;
		}
		// values[0] must name a BattleAttr.TOLERANCE member. A match is any attribute with that
		// tolerance on the unit.
		BattleAttr.TOLERANCE tolerance= (BattleAttr.TOLERANCE)System.Enum.Parse(typeof(BattleAttr.TOLERANCE), requirementValues[0]);
		AbstractUnit u = unit.unit;
		bool hasTolerance = u.findAttrByTolerances(tolerance).Count > 0;
		AbstractBattleUnitController ctrl = unit as AbstractBattleUnitController;
		// The fallback counts any pending risk attribute, whatever its tolerance, once the current
		// attributes have no match.
		if (ctrl != null && hasTolerance == false)
		{
			hasTolerance = ctrl.allRiskAttrs.Count > 0;
		}
		return AbstractRequirement.toResult(hasTolerance);
	}
	
	private static AbstractRequirement.RESULT isUnitReceiveDamageAttr(ISceneUnit unit, Card card, GameSceneRoot scene, string[] requirementValues, out int remainingValue)
	{
		remainingValue = -1;
		if(unit == null)
		{
			return AbstractRequirement.RESULT.ERROR;
		}
		// values[0] must name a BattleAttr.ATTR member. The result is whether that attribute's bit
		// is up in the unit's damageAttr.
		BattleAttr.ATTR attr = (BattleAttr.ATTR)System.Enum.Parse(typeof(BattleAttr.ATTR), requirementValues[0]);
		AbstractUnit u = unit.unit;
		return AbstractRequirement.toResult(u.damageAttr.isUp(attr));
	}
	
	private static AbstractRequirement.RESULT receiveDamageTolerance(AbstractUnit unit, BattleAttr.TOLERANCE tolerance)
	{
		// TRUE as soon as any attribute with the given tolerance is up in damageAttr. An empty
		// list, or no match, gives FALSE. For example, if the unit is weak to two attributes and
		// only the second one has damaged it, the WEAKNESS check is TRUE.
		List<BattleAttr.ATTR> attrs = unit.findAttrByTolerances(tolerance);
		foreach (BattleAttr.ATTR attr in attrs)
		{
			if (unit.damageAttr.isUp(attr))
			{
				return AbstractRequirement.RESULT.TRUE;
			}
		}
		return AbstractRequirement.RESULT.FALSE;
	}
	#endregion

	#region 共通処理
	/// <summary>
	/// The body is empty, so the diagnostic calls in this class produce no output.
	/// </summary>
	private static void dumpLog(string header, Card card, string[] values)
	{
	}
	#endregion
	#region 判定処理実行部
	//----------------------------------
	//判定実行部
	//----------------------------------
	public static bool Exec(string name, Card card, GameSceneRoot scene, string[] requirementValues, out string requirementStateDesc)
	{
		// The key must already be in REQUIREMENTS. This includes the not-keys that the static
		// constructor generates.
		Sys.assert(REQUIREMENTS.ContainsKey(name), "requirement not found. : " + name);
		// The entry stored in the shared table is used directly, without a per-call copy.
		AbstractRequirement requirement = REQUIREMENTS[name] as AbstractRequirement;
		Sys.assert(requirement != null, "requirement cast failed. name : " + name);
		int remainingValue = -1;
		// requirementValues is handed unchanged to the top-level entry, which slices it by offset
		// or by the child valuesCount.
		AbstractRequirement.RESULT result = requirement.exec(card, scene, requirementValues, out remainingValue);
		// The description stays empty when the remaining value is negative, or when the key is one
		// of the "less" use-count keys in NO_DESC_REQUIREMENTS. Otherwise it is the decimal
		// remaining value. Virtual HP 58 against lessEqualCurrentHp "50" gives "8", and a passed
		// And entry gives "0".
		if(remainingValue < 0 || NO_DESC_REQUIREMENTS.Contains(name))
		{
			requirementStateDesc = string.Empty;
		}else
		{
			requirementStateDesc = remainingValue.ToString();
		}
		// Only TRUE counts as met. FALSE and ERROR both return false, and the description is the
		// only place where they can differ.
		return result == AbstractRequirement.RESULT.TRUE;
	}
	#endregion
}
