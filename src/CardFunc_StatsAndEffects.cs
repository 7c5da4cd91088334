/*
 * Implements card effects as small classes nested in CardFunc, each reading its parameters from a
 * string array and then changing battle or dungeon state when the effect fires. SpecialAction and
 * CardUseCounterAction subclasses act in hitAction, and RiskSubMoney works in two steps:
 * onCacheRisk clamps and registers the amount, then riskAction takes it from temporary and real
 * money. AbstractFunc subclasses split their work into updateData, which changes stats, and
 * addPreTasks or addPostTasks, which queue animation, sound, effect or dialog tasks and return
 * whether they added any. The damage-convert classes pair a condition check and a value source
 * with a sink (luck or temporary money) and attach the converted amount to an effect display as a
 * callback. Parsed fields stay at their defaults or zero until parsing succeeds, and the effect
 * methods read them later.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カードの効果
/// </summary>
public static partial class CardFunc
{
	#region AbstractFunc

	/// <summary>
	/// カードの使用回数リセット
	/// </summary>
	private partial class CardUseCounterResetByFuncName : CardUseCounterAction
	{
		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// Only index 1 is read here, so values needs at least two entries or indexing throws;
			// a null or empty function name makes parsing fail with false.
			if( string.IsNullOrEmpty( values[ 1 ] ) )
			{
				return false;
			}

			// Kept for hitAction, which resets the counter entry stored under this name.
			_funcName	= values[ 1 ];

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 使用回数カウンタリセット
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			// The invoker is cast with as, so this step requires an AbstractBattleUnitController;
			// its risk type is set to COUNT before the counter changes.
			battleInvoker.setRiskType( AbstractBattleUnitController.RISK_TYPE.COUNT );
			// _counter comes from the CardUseCounterAction base; the reset is keyed by the parsed
			// function name.
			_counter.reset( _funcName );
		}
	}

	/// <summary>
	/// アクションカウンタの減算
	/// </summary>
	private class ActionCounterSub : SpecialAction
	{
		/// <summary>
		/// Bound in init to the counter of the character that is current at that moment, so
		/// hitAction changes that character's counter.
		/// </summary>
		private ActionCounter				_counter;							// 影響範囲のカウンタ
		/// <summary>
		/// Default used only until parseValue overwrites it from values[0].
		/// </summary>
		private ActionCounter.TYPE			_type				= ActionCounter.TYPE.FIND_TREASURE;
		/// <summary>
		/// Amount subtracted on hit, parsed from values[1].
		/// </summary>
		private uint						_num;

		public ActionCounterSub()
		{
		}

		// 初期化
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			// The base setup must succeed first; its failure is passed on unchanged.
			if( !base.init( scene, invoker, target, values, effectiveCardUid ) )
			{
				return false;
			}

			// Only a BattlePlayer invoker has a dungeon counter to bind, so any other invoker
			// makes init fail.
			BattlePlayer player = invoker as BattlePlayer;
			if( player == null )
			{
				return false;
			}
			// Walks from the battle player to its current character, then to that character's
			// dungeon play data, whose actionCounterInDungeon becomes the target counter.
			PlayerDungeonPlay playerDungeon = player.player.getCurrentPlayerCharacter().playerDungeon;
			_counter = playerDungeon.actionCounterInDungeon;

			return true;
		}

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// This class reads the type at index 0 and the amount at index 1, unlike the
			// use-counter classes, which start at index 1; either parse failing rejects the whole
			// effect.
			if( !tryParseEnum( values, 0, out _type ) )
			{
				return false;
			}
			if( !tryParseUInt( values, 1, out _num ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// アクションカウンタ減算
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			battleInvoker.setRiskType( AbstractBattleUnitController.RISK_TYPE.COUNT );
			// Subtracts _num from the counter entry for _type, after the invoker's risk type is
			// marked COUNT.
			_counter.sub( _type, _num );
		}
	}

	/// <summary>
	/// カードの使用回数減算(カード名指定)
	/// </summary>
	private class CardUseCounterSubByName : CardUseCounterAction
	{
		/// <summary>
		/// Card name whose use count is reduced, from values[1].
		/// </summary>
		private string _cardName;
		/// <summary>
		/// Amount to subtract, from values[2].
		/// </summary>
		private uint _num;

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// Layout is name at index 1 and amount at index 2; for example values[1] "Potion" and
			// values[2] "2" give _cardName "Potion" and _num 2.
			if( string.IsNullOrEmpty( values[ 1 ] ) )
			{
				return false;
			}

			_cardName = values[ 1 ];
			if( !tryParseUInt( values, 2, out _num ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 使用回数カウンタ減算
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			battleInvoker.setRiskType( AbstractBattleUnitController.RISK_TYPE.COUNT );
			// Uses the by-card-name call on the shared counter, unlike the function-name class,
			// which calls the string overload of sub.
			_counter.subByCardName( _cardName, _num );
		}
	}

	/// <summary>
	/// カードの使用回数減算(カード種別指定)
	/// </summary>
	private class CardUseCounterSubByType : CardUseCounterAction
	{
		/// <summary>
		/// Card type whose use count is reduced; BATTLE is kept only until parsing succeeds.
		/// </summary>
		private MasterCard.TYPE _type = MasterCard.TYPE.BATTLE;
		private uint _num;

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// The type name at index 1 and the amount at index 2 must both parse, or the effect is
			// rejected.
			if( !tryParseEnum( values, 1, out _type ) )
			{
				return false;
			}
			if( !tryParseUInt( values, 2, out _num ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 使用回数カウンタ減算
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			battleInvoker.setRiskType( AbstractBattleUnitController.RISK_TYPE.COUNT );
			// The MasterCard.TYPE overload of sub reduces the count for every card counted under
			// that type.
			_counter.sub( _type, _num );
		}
	}

	/// <summary>
	/// カードの使用回数減算(関数名指定)
	/// </summary>
	private class CardUseCounterSubByFuncName : CardUseCounterAction
	{
		private string _funcName;
		private uint _num;

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// Same layout as the by-name class: function name at index 1, amount at index 2.
			if( string.IsNullOrEmpty( values[ 1 ] ) )
			{
				return false;
			}

			_funcName = values[ 1 ];
			if( !tryParseUInt( values, 2, out _num ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 使用回数カウンタ減算
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			battleInvoker.setRiskType( AbstractBattleUnitController.RISK_TYPE.COUNT );
			// The string overload of sub is keyed by function name, not by card name.
			_counter.sub( _funcName, _num );
		}
	}

	/// <summary>
	/// 回復
	/// </summary>
	private class Heal : SpecialAction
	{
		/// <summary>
		/// Heal amount from values[0]; protected so subclasses can read it.
		/// </summary>
		protected uint _value;

		public Heal()
		{
		}

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// A missing or non-numeric values[0] rejects the effect.
			if( !tryParseUInt( values, 0, out _value ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			// The heal goes to the invoker cast as a battle unit; the target argument is not read.
			battleInvoker.receiveHeal( _value );
		}
	}

	/// <summary>
	/// 帳簿でデメリット(所持金減算)
	/// </summary>
	private class RiskSubMoney : Risk
	{
		protected uint _ratio;			// 割合(倍率1000)
		/// <summary>
		/// Parsed from values[0], then possibly lowered in onCacheRisk before riskAction reads it.
		/// </summary>
		protected uint _subMoney;		// 所持金減算値・・・readで設定するものとそれ以外のものがある

		public RiskSubMoney()
		{
		}

		// デメリットの種別
		public override AbstractBattleUnitController.RISK_TYPE riskType { get { return AbstractBattleUnitController.RISK_TYPE.CONSUME; } }

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// The parsed amount is only the requested charge; onCacheRisk can reduce it to what
			// the player can pay.
			if( !tryParseUInt( values, 0, out _subMoney ) )
			{
				return false;
			}

			return true;
		}

		// 仮デメリット発生
		protected override TaskSystem.RESULT riskAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// A non-player invoker has no money, so the risk completes without charging anything.
			BattlePlayer player = invoker as BattlePlayer;
			if( player == null )
			{
				return TaskSystem.RESULT.COMPLETE;
			}
			// Temporary money belongs to the current character, while real money is on
			// player.player.
			PlayerCharacter chara = player.player.getCurrentPlayerCharacter();

			// 所持金減算
			if( chara.tempMoney < _subMoney )
			{
				// 仮所持持金では支払いできない場合
				uint deficiency = _subMoney - chara.tempMoney;
				// When temporary money is short, only the gap comes from real money; for example
				// tempMoney 30 and _subMoney 100 take 70 from money, then the next line drains the
				// 30 of temporary money to zero.
				player.player.subMoney( deficiency );
				chara.subTempMoney( chara.tempMoney );			// 仮所持金を全て減らす

				// Returns early so the full amount is not also taken from temporary money below.
				return TaskSystem.RESULT.COMPLETE;
			}

			// 仮所持金から必要分減らす
			chara.subTempMoney( _subMoney );

			// Reached when temporary money covers the charge; for example tempMoney 150 and
			// _subMoney 100 leave 50 and real money is untouched.
			return TaskSystem.RESULT.COMPLETE;
		}

		// 仮設定
		protected override void onCacheRisk( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// Base caching runs first, then the amount is clamped and registered.
			base.onCacheRisk( scene, invoker, target );

			// 仮の所持金
			BattlePlayer player = invoker as BattlePlayer;
			if( player == null )
			{
				// Non-player invokers register nothing, matching riskAction, which also skips
				// them.
				return;
			}
			PlayerCharacter chara = player.player.getCurrentPlayerCharacter();
			// Total funds count both real and temporary money; for example 40 money plus 20
			// temporary gives 60, so a parsed charge of 100 is lowered to 60 and stored back into
			// _subMoney, which riskAction then uses.
			uint money = player.player.getMoney() + chara.tempMoney;

			// 所持金が足りない場合
			_subMoney = money < _subMoney ? money : _subMoney;

			// 仮所持金(現金含む)から減算
			player.addRiskSubMoney( _subMoney );
		}
	}

	/// <summary>
	/// カード再装填クールダウン追加 (<>自分+所有カード全て再装填クールダウンを<値>増加)
	/// </summary>
	private class AddCardReloadWait : SpecialAction
	{
		/// <summary>
		/// A parsed turn value equal to this constant chooses the add-maximum procedure instead of
		/// adding a number of turns.
		/// </summary>
		private const uint ADD_MAX_RELOAD_WAIT		= 0;	// 再装填クールダウンに最大値を加算する

		/// <summary>
		/// Turns of reload wait to add, or the special value above.
		/// </summary>
		private uint _turn;		// ターン数

		public AddCardReloadWait()
		{
		}

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// values[0] must be an unsigned integer; a negative or non-numeric value rejects the
			// effect.
			if( !tryParseUInt( values, 0, out _turn ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// Every target is visited; only BattlePlayer targets are affected and others are
			// skipped.
			foreach( ISceneUnit main in target.units )
			{
				// For each player, the received reload wait grows by _turn, then
				// addReloadWaitReloadingAllDeckAndClassCards applies the chosen procedure to the
				// deck and class cards that are reloading and returns how many cards were
				// extended.
				BattlePlayer bp = main as BattlePlayer;
				if( bp == null )
				{
					continue;
				}

				// 再装填待機時間設定
				bp.addReceiveReloadWait( _turn );

				// 装填中デッキカードの再装填クールダウン増加
				int ct = addReloadWaitReloadingAllDeckAndClassCards( bp.chara, _turn, getAddReloadWaitProc() );
				// 再装填クールダウンが伸びたカードが一枚でもある場合
				if( ct > 0 )
				{
					// 目標を定めて突撃時かつ再装填待機
					BattleScene scn = scene as BattleScene;
					// Runs only when at least one card was extended; the scene is cast with as, so
					// this path requires a BattleScene.
					scn.enemyBattle.addDispDialogCondition( EnemyBattle.DISP_DIALOG_CONDITION.RISK_RELOAD_WAIT );
				}
			}
		}


		// 再装填クールダウン加算処理の取得
		private AddReloadWaitProc getAddReloadWaitProc()
		{
			// For example _turn 0 selects addReloadWaitProcMax, while _turn 3 selects
			// addReloadWaitProcNumOfTurn, which works with three turns.
			if( _turn == ADD_MAX_RELOAD_WAIT )
			{
				return addReloadWaitProcMax;
			}
			else
			{
				return addReloadWaitProcNumOfTurn;
			}
		}
	}

	/// <summary>
	/// 戦闘開始時にランダムで自身にバフ付与
	/// </summary>
	private class RandomBuff : SpecialAction
	{
		/// <summary>
		/// Group in the master condition data from which the buff is chosen.
		/// </summary>
		private uint _groupId;		// 抽選グループID
		/// <summary>
		/// Rate passed to addConditionProc when granting the condition.
		/// </summary>
		private uint _grantRate;	// 付与確率

		public RandomBuff()
		{
		}

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// Group at index 0 and rate at index 1; both must parse as unsigned integers.
			if( !tryParseUInt( values, 0, out _groupId ) )
			{
				return false;
			}

			if( !tryParseUInt( values, 1, out _grantRate ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// バフのみ
			MasterConditionSpec.ConditionSpecDetail spec = null;
			AbstractUnit.CONDITION cond = AbstractUnit.CONDITION.NONE;
			// Looks up a BUFF entry for the group in the master condition data held by the
			// DataManager singleton.
			spec = SingletonBase<DataManager>.getInstance().masterConditionSpec.getDataByType( _groupId, AbstractUnit.CONDITION_TYPE.BUFF, out cond );
			
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			// The grant goes to the invoker and its bool result is not checked, so the next line
			// records spec.kind as an effect condition whether or not the grant took hold.
			addConditionProc ( battleInvoker, spec, _grantRate );
			battleInvoker.addEffectCondition( spec.kind );
		}
	}
	
/// <summary>
/// 戦闘開始時にランダムで相手にデバフ付与
/// </summary>
	private class RandomDebuff : SpecialAction
	{
		/// <summary>
		/// Group in the master condition data from which the debuff is chosen.
		/// </summary>
		private uint _groupId;		// 抽選グループID
		/// <summary>
		/// Rate passed to addConditionProc for each target.
		/// </summary>
		private uint _grantRate;	// 付与確率

		public RandomDebuff()
		{
		}

		// 文字列解析
		protected override bool parseValue( string[] values )
		{
			// Same layout as RandomBuff: group at index 0, rate at index 1.
			if( !tryParseUInt( values, 0, out _groupId ) )
			{
				return false;
			}

			if( !tryParseUInt( values, 1, out _grantRate ) )
			{
				return false;
			}

			return true;
		}

		// 効果発動
		protected override void hitAction( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// デバフのみ
			MasterConditionSpec.ConditionSpecDetail spec = null;
			AbstractUnit.CONDITION cond = AbstractUnit.CONDITION.NONE;
			
			AbstractBattleUnitController battleInvoker = invoker as AbstractBattleUnitController;
			// The foreach casts each target explicitly, so every target unit must be an
			// AbstractBattleUnitController or the loop throws.
			foreach( AbstractBattleUnitController main in target.units )
			{
				// The DEBUFF lookup is repeated inside the loop, once per target, and also
				// refreshes cond.
				spec = SingletonBase<DataManager>.getInstance().masterConditionSpec.getDataByType( _groupId, AbstractUnit.CONDITION_TYPE.DEBUFF, out cond );

				// デバフ無効化不可判定
				if( !main.unit.checkRandomAvoidanceDebuff() )
				{
					// 条件付与処理
					if( addConditionProc ( main, spec, _grantRate ) )
					{
						// A zero-value DEBUFF-typed attack is received only when
						// checkRandomAvoidanceDebuff returned false and addConditionProc reported
						// success.
						main.receiveAttack( 0, Battle2DEffectTask.ValueInfo.TYPE.DEBUFF );
					}
				}
				// The effect condition is recorded on every target, even when the debuff was
				// avoided or not granted.
				main.addEffectCondition( cond );
			}
			
			// The invoker records cond from the last lookup; with no targets, cond is still NONE.
			battleInvoker.addEffectCondition( cond );
		}	
	}	
	#endregion // AbstractFunc

	#region AbstractCalcDamageConvertInfo

	// 与ダメージに変換して効果値演出をする情報・条件・値・割合
	private abstract class AbstractCalcDamageConvertInfo
	{
		/// <summary>
		/// Extra gate checked after the convert condition itself is present.
		/// </summary>
		public abstract bool isEnabled( PlayerCharacter character );
		/// <summary>
		/// Source value that is scaled by the condition's convert ratio.
		/// </summary>
		public abstract uint getValue( PlayerCharacter character, Battle2DEffectTask.ValueInfo effectValueInfo );
	}

	// 変換演出(与ダメージ値)
	private class CalcDamageConvertInfo : AbstractCalcDamageConvertInfo
	{
		/// <summary>
		/// Always enabled, and converts the shown effect value itself.
		/// </summary>
		public override bool isEnabled( PlayerCharacter character ) { return true; }
		public override uint getValue( PlayerCharacter character, Battle2DEffectTask.ValueInfo effectValueInfo ) { return effectValueInfo.value; }
	}
	// 変換演出(防御力)
	private class CalcDownDamageConvertInfo : AbstractCalcDamageConvertInfo
	{
		/// <summary>
		/// Enabled only while DOWN_DAMAGE is active, and converts the character's defence instead
		/// of the effect value.
		/// </summary>
		public override bool isEnabled( PlayerCharacter character ) { return character.isCondition( AbstractUnit.CONDITION.DOWN_DAMAGE ); }
		public override uint getValue( PlayerCharacter character, Battle2DEffectTask.ValueInfo effectValueInfo ) { return character.calcDefence(); }
	}

	#endregion

	#region AbstractDamageConvertProc

	// 与ダメージを変換する処理
	private abstract class AbstractDamageConvertProc
	{
		/// <summary>
		/// Condition that must be active for any conversion to happen.
		/// </summary>
		private AbstractUnit.CONDITION _condition;
		/// <summary>
		/// Display type given to the created sub-value.
		/// </summary>
		private Battle2DEffectTask.SubValueInfo.TYPE _valueType;
		/// <summary>
		/// Supplies the extra gate and the source value.
		/// </summary>
		private AbstractCalcDamageConvertInfo _calcDamageConvertInfo;

		public AbstractDamageConvertProc( AbstractUnit.CONDITION condition, Battle2DEffectTask.SubValueInfo.TYPE valueType, AbstractCalcDamageConvertInfo calcDamageConvertInfo )
		{
			_condition = condition;
			_valueType = valueType;
			_calcDamageConvertInfo = calcDamageConvertInfo;
		}

		// 処理
		public void exec( PlayerCharacter character, Battle2DEffectTask.ValueInfo effectValueInfo )
		{
			// 条件判定
			if( !character.isCondition( _condition ) )
			{
				// Without the condition nothing is attached to the effect value.
				return;
			}

			// 特殊条件判定
			if( !_calcDamageConvertInfo.isEnabled( character ) )
			{
				// The second gate can add a further requirement, such as DOWN_DAMAGE.
				return;
			}

			// 効果値を変換
			AbstractUnit.ConditionParam conditionParam = character.getConditionParam( _condition );
			// damageConvertRatio is a percentage and the uint cast truncates; for example source
			// 250 at ratio 40 gives 100, and 33 at ratio 50 gives 16.5, stored as 16.
			uint value = (uint)( _calcDamageConvertInfo.getValue( character, effectValueInfo ) * ( (float)conditionParam.damageConvertRatio / 100 ) );
			// The lambda calls addValueProc when the sub-value's callback runs, so exec adds
			// nothing to the character itself.
			Battle2DEffectTask.SubValueInfo subValueInfo = new Battle2DEffectTask.SubValueInfo( value, _valueType, ( Battle2DEffectTask.SubValueInfo info ) => { addValueProc( character, info ); } );
			// Appended to the effect's sub-value list, so several converters can attach values to
			// one displayed effect.
			effectValueInfo.subValueInfos.Add( subValueInfo );
		}

		// 変換したダメージを各能力値に追加する処理
		protected abstract void addValueProc( PlayerCharacter character, Battle2DEffectTask.SubValueInfo valueInfo );
	}

	// 変換結果を幸運の蓄積値に反映する処理
	private class DamageConvertProcLuck : AbstractDamageConvertProc
	{
		/// <summary>
		/// Converted value goes to the character's luck.
		/// </summary>
		public DamageConvertProcLuck( AbstractUnit.CONDITION condition, AbstractCalcDamageConvertInfo calcDamageConvertInfo ) : base( condition, Battle2DEffectTask.SubValueInfo.TYPE.CONVERT_LUCK, calcDamageConvertInfo ) {  }
		protected override void addValueProc( PlayerCharacter character, Battle2DEffectTask.SubValueInfo valueInfo )
		{
			character.addLuck( valueInfo.value, false, false );
		}
	}

	// 変換結果を帳簿の仮所持金に反映する処理
	private class DamageConvertProcTempMoney : AbstractDamageConvertProc
	{
		/// <summary>
		/// Converted value goes to the character's temporary money.
		/// </summary>
		public DamageConvertProcTempMoney( AbstractUnit.CONDITION condition, AbstractCalcDamageConvertInfo calcDamageConvertInfo ) : base( condition, Battle2DEffectTask.SubValueInfo.TYPE.CONVERT_MONEY, calcDamageConvertInfo ){ }
		protected override void addValueProc( PlayerCharacter character, Battle2DEffectTask.SubValueInfo valueInfo )
		{
			character.addTempMoney( valueInfo.value );
		}
	}

	#endregion // AbstractDamageConvertProc
	
	#region EffectBase

	/// <summary>
	/// 演出系
	/// 基本演出
	/// </summary>
	private class EffectBase : AbstractFunc
	{
		public EffectBase()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			// Performs only the base setup; there are no parameters to parse.
			if( !base.init( scene, invoker, target, values, effectiveCardUid ) )
			{
				return false;
			}

			return true;
		}

		/// エフェクトの前追加処理
		protected override bool addPreTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			// Returning false reports that no pre tasks were added.
			return false;
		}

		// データ更新
		protected override void updateData( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			// Default post step adds nothing and reports false; subclasses override it to queue
			// tasks.
			return false;
		}
	}

	/// <summary>
	/// 無言
	/// </summary>
	private class WaitForSeconds : EffectBase
	{
		/// <summary>
		/// Wait length read from values[0] as a float.
		/// </summary>
		private float _waitTime;	// 待ち時間

		public WaitForSeconds()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			if( !base.init( scene, invoker, target, values, effectiveCardUid ) )
			{
				return false;
			}

			// Parsed after the base setup; for example "1.5" gives a wait of 1.5.
			if( !tryParseFloat( values, 0, out _waitTime ) )
			{
				return false;
			}

			return true;
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			// The wait is queued as a post task, and true reports that a task was added.
			tasks.Add( new WaitTimeTask( _waitTime ) );
			return true;
		}
	}

	/// <summary>
	/// 挑発
	/// </summary>
	private class MotionJoy : EffectBase
	{
		public MotionJoy()
		{
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			// Adds no tasks and returns false, so this effect queues nothing after the base steps.
			return false;
		}
	}

	/// <summary>
	/// 治癒
	/// </summary>
	private class EffectCure : EffectBase
	{
		public EffectCure()
		{
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}
	}

	/// <summary>
	/// ラック演出
	/// </summary>
	private class EffectRack : EffectBase
	{
		public EffectRack()
		{
		}
		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}
	}

	/// <summary>
	/// 自己バフ
	/// </summary>
	private class EffectBuff : EffectBase
	{
		public EffectBuff()
		{
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}
	}

	/// <summary>
	/// リロード演出
	/// </summary>
	private class EffectReload : EffectBase
	{
		public EffectReload()
		{
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}
	}

	/// <summary>
	/// 罠弱体化
	/// </summary>
	private class EffectTrapWeak : EffectBase
	{
		public EffectTrapWeak()
		{
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}
	}

	/// <summary>
	/// 罠無力化
	/// </summary>
	private class EffectTrapCancel : EffectBase
	{
		public EffectTrapCancel()
		{
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}
	}

	/// <summary>
	/// 敵弱体化
	/// </summary>
	private class EffectEnemyWeak : EffectBase
	{
		public EffectEnemyWeak()
		{
		}
			
		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}
	}
	#endregion // EffectBase

	#region その他

	/// <summary>
	/// 体力アップ
	/// </summary>
	private class HpUp : AbstractFunc
	{
		/// <summary>
		/// HP added to each player target, from values[0].
		/// </summary>
		private uint _hpUpVal;

		public HpUp()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			if( !base.init( scene, invoker, target, values, effectiveCardUid ) )
			{
				return false;
			}

			// A missing or non-numeric values[0] makes init fail after the base setup has run.
			if( !tryParseUInt( values, 0, out _hpUpVal ) )
			{
				return false;
			}

			return true;
		}

		/// エフェクトの前追加処理
		protected override bool addPreTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}

		// データ更新
		protected override void updateData( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			// A null or empty target list leaves every unit unchanged.
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return;
			}

			// データ更新
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				// Only player controllers gain HP; other target kinds are skipped.
				AbstractPlayerController ctrl = ISceneUnit as AbstractPlayerController;
				if( ctrl == null )
				{
					continue;
				}
				ctrl.unit.addHp( _hpUpVal, false );
			}
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return false;
			}
			// Fetched once and captured by each target's sound lambda.
			SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();

			// Collects one queue per player target; each queue runs the joy animation, then the
			// recovery sound, then the heal effect in that order.
			TaskSystem props = new TaskSystem( null, null );
			// 被弾エフェクトとかのタスク・・・
			// データ更新
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				AbstractPlayerController ctrl = ISceneUnit as AbstractPlayerController;
				if( ctrl == null )
				{
					continue;
				}
				TaskQueue queue = new TaskQueue( null, null );
				TaskSystem.Tasks joyTasks = new TaskSystem.Tasks();
				ctrl.addActTasks( joyTasks, AbstractPlayerController.FLAGED_ANIM.JOY, 0.0f );
				queue.add( joyTasks );
				queue.add( new Task( () => {
					// 回復SE
					sm.playSE( SoundDef.SE_COMMON.HP_RECOVERY );
				}, null, null ));
				// 回復VFX
				queue.add( new OneShotEffectTask( PathDef.PACK_TYPE.FXM_REQ, "ef_f_target_shot/ef_f_target_shot_heal", ctrl.obj.transform, null, 0, new Color ( 80.0f/255.0f, 255.0f/255.0f, 180.0f / 255.0f ) ) );
				props.add( queue );
			}
			// props is added once after the loop, and true is returned whenever the list was
			// non-empty, even if every target was skipped.
			tasks.Add( props );
			return true;
		}
	}

	/// <summary>
	/// 体力ダウン
	/// </summary>
	private class HpDown : AbstractFunc
	{
		/// <summary>
		/// HP removed from each player target, from values[0].
		/// </summary>
		private uint _hpDownVal;

		public HpDown()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			if( !base.init( scene, invoker, target, values, effectiveCardUid ) )
			{
				return false;
			}

			if( !tryParseUInt( values, 0, out _hpDownVal ) )
			{
				return false;
			}

			return true;
		}

		/// エフェクトの前追加処理
		protected override bool addPreTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}

		// データ更新
		protected override void updateData( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return;
			}

			// データ更新
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				AbstractPlayerController ctrl = ISceneUnit as AbstractPlayerController;
				if( ctrl == null )
				{
					continue;
				}
				// Non-player targets are skipped; each player controller's unit loses _hpDownVal
				// HP.
				ctrl.unit.subHp( _hpDownVal );
			}
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return false;
			}

			// One queue per player target: damage animation, then a red hit effect, then a death
			// animation when needed.
			TaskSystem props = new TaskSystem( null, null );
			// 被弾エフェクトとかのタスク・・・
			// データ更新
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				AbstractPlayerController ctrl = ISceneUnit as AbstractPlayerController;
				if( ctrl == null )
				{
					continue;
				}
				TaskQueue queue = new TaskQueue( null, null );

				TaskSystem.Tasks hurtTasks = new TaskSystem.Tasks();
				ctrl.addActTasks( hurtTasks, AbstractPlayerController.FLAGED_ANIM.DAMAGE, 0.0f );
				queue.add( hurtTasks );

				// 被弾VFX
				queue.add( new OneShotEffectTask( PathDef.PACK_TYPE.FXM_REQ, "ef_f_target_shot/ef_f_target_shot_e", ctrl.obj.transform, null, 0, Color.red ) );

				// 死亡していたら、死亡タスクを追加
				if( ctrl.unit.isDead() )
				{
					// isDead reads the unit's state when the tasks are built; if the HP loss has
					// already killed it, a DEATH animation with 1.0f is queued after the hit
					// effect.
					TaskSystem.Tasks deathTasks = new TaskSystem.Tasks();
					ctrl.addActTasks( deathTasks, AbstractPlayerController.FLAGED_ANIM.DEATH, 1.0f );
					queue.add( deathTasks );
				}
				props.add( queue );
			}
			tasks.Add( props );
			return true;
		}
	}

	/// <summary>
	/// 幸運アップ
	/// </summary>
	private class LuckUp : AbstractFunc
	{
		/// <summary>
		/// Luck added to a single target, from values[0].
		/// </summary>
		private uint _luckUpVal;

		public LuckUp()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			if( !base.init( scene, invoker, target, values, effectiveCardUid ) )
			{
				return false;
			}

			if( !tryParseUInt( values, 0, out _luckUpVal ) )
			{
				return false;
			}

			return true;
		}

		/// エフェクトの前追加処理
		protected override bool addPreTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}

		// データ更新
		protected override void updateData( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return;
			}

			// データ更新
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				// Requires a GameMainPlayer whose unit is a PlayerCharacter; units failing either
				// cast are skipped.
				GameMainPlayer ctrl = ISceneUnit as GameMainPlayer;
				if( ctrl == null )
				{
					continue;
				}

				PlayerCharacter player = ctrl.unit as PlayerCharacter;
				if( player == null )
				{
					continue;
				}
				// The loop stops after the first target that passes both casts, so at most one
				// character gains luck.
				player.addLuck( _luckUpVal, false, false );
				// 1枚目のカードに効果を適用するようにした
				break;
			}
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return false;
			}

			// Builds at most one queue, for the first GameMainPlayer target, and stops there.
			TaskSystem props = new TaskSystem( null, null );
			// データ更新と対象のタスク取得
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				GameMainPlayer ctrl = ISceneUnit as GameMainPlayer;
				if( ctrl == null )
				{
					continue;
				}
				TaskQueue queue = new TaskQueue( null, null );
				// this.addActTasks的な感じ
				TaskSystem.Tasks joyTasks = new TaskSystem.Tasks();
				ctrl.addActTasks( tasks, AbstractPlayerController.FLAGED_ANIM.JOY, 0.0f );
				queue.add( joyTasks );

				// ラックVFX
				queue.add( new OneShotEffectTask( PathDef.PACK_TYPE.FXM_REQ, "ef_f_target_shot/ef_f_target_shot_rack", ctrl.obj.transform, null, 0, new Color( 204.0f / 255.0f, 255.0f / 255.0f, 166.0f / 255.0f ) ) );
				props.add( queue );
				// 1枚目のカードに効果を適用するようにした
				break;
			}
			// Returns true whenever the target list was non-empty, even if no target passed the
			// cast.
			tasks.Add( props );
			return true;
		}
	}

	/// <summary>
	/// 幸運ダウン
	/// </summary>
	private class LuckDown : AbstractFunc
	{
		/// <summary>
		/// Luck removed from a single target, from values[0].
		/// </summary>
		private uint _luckDownVal;

		public LuckDown()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			if( !base.init( scene, invoker, target, values, effectiveCardUid ) )
			{
				return false;
			}

			if( !tryParseUInt( values, 0, out _luckDownVal ) )
			{
				return false;
			}

			return true;
		}

		/// エフェクトの前追加処理
		protected override bool addPreTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			return false;
		}

		// データ更新
		protected override void updateData( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return;
			}

			// データ更新
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				GameMainPlayer ctrl = ISceneUnit as GameMainPlayer;
				if( ctrl == null )
				{
					continue;
				}

				PlayerCharacter player = ctrl.unit as PlayerCharacter;
				if( player == null )
				{
					continue;
				}
				// At most one character loses luck: the first target that passes both casts.
				player.subLuck( _luckDownVal );
				// 1枚目のカードに効果を適用するようにした
				break;
			}
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return false;
			}
			// Fetched once and captured by the sound lambda below.
			SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();

			TaskSystem props = new TaskSystem( null, null );
			// データ更新と対象のタスク取得
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				GameMainPlayer ctrl = ISceneUnit as GameMainPlayer;
				if( ctrl == null )
				{
					continue;
				}
				TaskQueue queue = new TaskQueue( null, null );
				// this.addActTasks的な感じ
				TaskSystem.Tasks joyTasks = new TaskSystem.Tasks();
				ctrl.addActTasks( tasks, AbstractPlayerController.FLAGED_ANIM.DAMAGE, 0.0f );
				queue.add( joyTasks );

				queue.add( new Task( () => {
					// ラックSE
					sm.playSE( SoundDef.SE_COMMON.LUCK_RECOVERY );
				}, null, null ) );

				// 被弾VFX
				queue.add( new OneShotEffectTask( PathDef.PACK_TYPE.FXM_REQ, "ef_f_target_shot/ef_f_target_shot_e", ctrl.obj.transform, null, 0, new Color( 204.0f / 255.0f, 255.0f / 255.0f, 166.0f / 255.0f ) ) );
				props.add( queue );
				// 1枚目のカードに効果を適用するようにした
				break;
			}
			// props holds at most one queue, since the loop stops after the first GameMainPlayer.
			tasks.Add( props );
			return true;
		}
	}

	/// <summary>
	/// 消費リロード解消
	/// </summary>
	private class ReloadRecover : AbstractFunc
	{
		public ReloadRecover()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			// No parameters of its own; success depends only on the base setup.
			return base.init( scene, invoker, target, values, effectiveCardUid );
		}

		/// エフェクトの前追加処理
		protected override bool addPreTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			return false;
		}

		// データ更新
		protected override void updateData( GameSceneRoot scene, ISceneUnit invoker, Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targets = target.units;
			// With no targets there is no deck to clear.
			if( targets == null || targets.Count <= 0 )
			{
				return;
			}
			// データ更新
			foreach( ISceneUnit main in targets )
			{
				GameMainPlayer playerAndCtrl = main as GameMainPlayer;
				if( playerAndCtrl == null )
				{
					continue;
				}

				PlayerCharacter player = playerAndCtrl.unit as PlayerCharacter;
				if( player == null )
				{
					continue;
				}
				// Wraps the single effectiveCardUid given to init in a list, because clearReload
				// takes a list of card uids.
				List<uint> effectiveCardUidList = new List<uint>();
				effectiveCardUidList.Add( effectiveCardUid );
				// Clears reload on the current deck of the first PlayerCharacter target only.
				player.curDeck.clearReload( effectiveCardUidList );
				// 1枚目のカードに効果を適用するようにした
				break;
			}
		}

		/// エフェクトの後追加処理
		protected override bool addPostTasks( TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target )
		{
			// 対象がいない場合は何もしない
			List<ISceneUnit> targetUnits = target.units;
			if( targetUnits == null || targetUnits.Count <= 0 )
			{
				return false;
			}

			// Locale master data supplies the dialog title, body and button text.
			MasterLocaleDriver ld = SingletonBase<DataManager>.getInstance().masterLocale;
			// データ更新と対象のタスク取得
			foreach( ISceneUnit ISceneUnit in targetUnits )
			{
				GameMainPlayer ctrl = ISceneUnit as GameMainPlayer;
				if( ctrl == null )
				{
					continue;
				}
				PlayerCharacter player = ctrl.unit as PlayerCharacter;
				if( player == null )
				{
					continue;
				}

				// Title, message and close label are looked up in the locale data; the dialog task
				// is queued for the first PlayerCharacter target only.
				CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
				param.titleLabel		= ld.get(LocaleDef.COMMON.NS9999_DIALOG_TITLE_EFFECT ).msg;
				param.contentLabel		= ld.get(LocaleDef.COMMON.NS9999_CARD_USE_EFFECT_RELOAD).msg;	// カードのリロードを行いました
				param.button.label		= ld.get(LocaleDef.COMMON.NS9999_BUTTON_CLOSE).msg;

				// ダイアログ表示
				tasks.Add( new GameMainWaitDialogTask( param ) );

				// 1枚目のカードに効果を適用するようにした
				break;
			}
			// Returns true when the target list was non-empty, even if no dialog was queued
			// because every cast failed.
			return true;
		}
	}

	/// <summary>
	/// デッキ全、リロード
	/// </summary>
	private partial class DiscardAll : AbstractFunc
	{
		public DiscardAll()
		{
		}

		// 初期化(消費リロード、チャージ、文字列解析)
		public override bool init( GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid )
		{
			// Adds no parameter parsing; setup is only the base AbstractFunc.init.
			return base.init( scene, invoker, target, values, effectiveCardUid );
		}
	}
	#endregion // その他
}
