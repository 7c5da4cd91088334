/*
 * Dungeon treasure point that grants the player a buff condition, preferring conditions the player
 * has gained over the local event data. addExecTasks queues one Exec task, a state machine that
 * steps CONNECT, EXEC, END and reports SUCCESS once it reaches END. CONNECT queues a condition
 * snapshot and, for network requests, the event API call; EXEC then picks the condition and queues
 * either the buff cut-in or a dialog, each with the event sound.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//****************************************************
// 状態効果付与(宝箱)ダンジョンポイント本体
////****************************************************
public class GameMainDungeonEventBuff : AbstractGameMainDungeonEventEffect
{
	/// <summary>
	/// Sound per buff event id; each listed id maps to the positive sound, and an id missing here
	/// trips the assertion in execExec's sound task.
	/// </summary>
	private static readonly Hashtable SE = new Hashtable
	{
		{ AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_TURN , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_MOVE , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_LUCK , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_ATTR , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.BONUS_BURST , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.UP_CRITICAL , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.UP_GRANT_DEBUFF , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_RELOAD , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_DEBUFF , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.ENEMY_BURST , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.DOWN_DAMAGE , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
		{ AbstractMasterDungeonEvent.EVENT_ID.BUFF_RANDOM , SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE },
	};

	private class Exec : AbstractEventTask
	{
		private enum SEQ
		{
			CONNECT = 0,
			EXEC,
			END,
		}

		private DungeonEventBuff _debData;
		private bool _isNetworkRequest;
		private Color _effColor = Color.white;

		public Exec( GameMainScene s, GameMainDungeonPoint p, Action eb, DungeonEventBuff debData, Color effColor, bool isNetworkRequest ) : base( s, p, eb )
		{
			// CONNECT and EXEC have only an execute callback; END has no state at all, and update
			// treats reaching it as completion.
			_taskFsm.init< SEQ >( new Dictionary< SEQ, FSMState >
			{
				{ SEQ.CONNECT, new FSMState(
					null,
					execConnect,
					null
				) },
				{ SEQ.EXEC, new FSMState(
					null,
					execExec,
					null
				) },
				{ SEQ.END, null },
			} );

			_debData = debData;
			_effColor = effColor;
			_isNetworkRequest = isNetworkRequest;
		}

		public override TaskSystem.RESULT update()
		{
			_taskFsm.execute();

			SEQ seq = _taskFsm.getCurState< SEQ >();
			if ( seq == SEQ.END ) {
				return TaskSystem.RESULT.SUCCESS;
			}

			return TaskSystem.RESULT.DOING;
		}

		private FSMSystem.ACTION execConnect ( TaskFSM fsm )
		{
			// fsm.next() moves the machine to EXEC first; the snapshot task and optional API task
			// are then queued on fsm.
			fsm.next();

			GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
			Sys.assert( pCtrl != null, "player contraller is null." );
			fsm.add( new Task(
				() => {
					pCtrl.chara.playerDungeon.setPlayerConditionSnapShot( pCtrl.chara );
				}
			) );

			if ( _isNetworkRequest == true )
			{
				NetworkApiDungeonEventCondition apiSendEventCondition = new NetworkApiDungeonEventCondition( point.data.data );
				fsm.add( new NetworkApiTask( apiSendEventCondition ) );
			}

			return FSMSystem.ACTION.BREAK;
		}

		private FSMSystem.ACTION execExec ( TaskFSM fsm )
		{
			fsm.next();

			// ----------------

			GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
			Sys.assert( pCtrl != null, "player contraller is null." );

			ActionCounter actionCounter = pCtrl.chara.playerDungeon.actionCounterInDungeon;
			actionCounter.countUp( ActionCounter.TYPE.HIT_TRAP );
			actionCounter.countUp( ActionCounter.TYPE.HIT_BUFF_TRAP );

			AbstractUnit.ConditionParam param = null;

			AbstractMasterDungeonEvent.EVENT_ID eventId = _debData.m.eventId;
			uint eff = 0;

			// When getAddedConditions returns anything, its first condition wins over the local
			// event data, and its type is matched against DungeonEventBuff.EVENT values to recover
			// the event id for the sound; if no entry matches, eventId stays the local one.
			List< AbstractUnit.ConditionParam > condition = pCtrl.chara.playerDungeon.getAddedConditions( pCtrl.chara );

			if ( condition.Count > 0 ) {
				AbstractUnit.ConditionParam paramBef = condition.First();

				// ネットワークに登録されているイベントIDを逆引き(try文イメージ)
				foreach ( DictionaryEntry iterator in DungeonEventBuff.EVENT ) {
					if ( !iterator.Value.Equals( paramBef.type ) ) {
						continue;
					}

					eventId = ( AbstractMasterDungeonEvent.EVENT_ID )iterator.Key;
					break;
				}

				param = new AbstractUnit.ConditionParam( paramBef.type, paramBef.values );
				// eff is the value at the index EFF_VALUE_INDEX_TABLE gives for the type, else 0;
				// an index of 1 with values {30, 5} gives eff 5, later shown as cut-in text "5".
				eff = AbstractUnit.ConditionParam.EFF_VALUE_INDEX_TABLE.ContainsKey( param.type ) ? param.values[ ( int )AbstractUnit.ConditionParam.EFF_VALUE_INDEX_TABLE[ param.type ] ] : 0;
			}
			else if ( _isNetworkRequest == false ) {
				// Local data is used only without a network request; a network request that yields
				// no added condition leaves param null.
				param = new AbstractUnit.ConditionParam( _debData.condition, _debData.values );
				eff = AbstractUnit.ConditionParam.EFF_VALUE_INDEX_TABLE.ContainsKey( param.type ) ? param.values[ ( int )AbstractUnit.ConditionParam.EFF_VALUE_INDEX_TABLE[ param.type ] ] : 0;
			}

			Task seTask = new Task(
				() => {
					Sys.assert( SE.ContainsKey( eventId ), "Unknown SE" );
					SoundManagerExtension.playSE( SingletonBaseWithGameObject< SoundManager >.getInstance(), ( SoundDef.SE_DUNGEON )SE[ eventId ] );
					// The sound task also calls _execBreak, and it is queued in both branches
					// below.
					_execBreak();
				}
			);

			// ----------------

			if ( param == null ) {
				// With no condition to apply, only the sound task and a dialog built from
				// BUFF_AILMENT_INVALID are queued.
				fsm.add( seTask );
				MasterLocaleDriver ml = SingletonBase< DataManager >.getInstance().masterLocale;
				CommonDialogSingleButtonParam dialog = new CommonDialogSingleButtonParam();
				dialog.titleLabel = ml.get( LocaleDef.COMMON.RESULT_TITLE ).msg;
				dialog.contentLabel = ml.get( LocaleDef.DUNGEON.BUFF_AILMENT_INVALID ).msg;
				dialog.button.label = ml.get( LocaleDef.COMMON.OK ).msg;

				fsm.add( new GameMainWaitDialogTask( dialog ) );
			}
			else {
				TaskSystem.Tasks condTasks = new TaskSystem.Tasks();
				condTasks.Add( seTask );
				condTasks.Add( new Task(
					() => {
						// param is captured by the lambda, so the condition is added only when
						// this task runs, after the sound task.
						pCtrl.chara.addTurnContinueEffect( param );
					}
				) );

				pCtrl.addActTasks(
					condTasks,
					AbstractPlayerController.FLAGED_ANIM.JOY
				);

				condTasks.Add( new OneShotEffectTask( PathDef.PACK_TYPE.OUTGAME, "ef_f_target_shot/ef_f_target_shot_bufu", pCtrl.obj.transform, null, 0f, Color.white ) );


				TaskSystem.Tasks cutInTasks = new TaskSystem.Tasks();

				// condTasks, holding the sound, the condition, the JOY action tasks and the hit
				// effect, go to the cut-in builder with eff as text; only cutInTasks is added to
				// fsm.
				pCtrl.addConditionBuffCutInTasks(
					cutInTasks,
					param,
					eff.ToString(),
					_effColor,
					condTasks
				);

				fsm.add( cutInTasks );
			}

			return FSMSystem.ACTION.BREAK;
		}
	}

	public GameMainDungeonEventBuff ( DungeonEventBuff eveData )
		: base( eveData )
	{
	}

	protected override string startEffName { get { return "ef_f_bafu_point/ef_f_bafu_S_loop"; } }
	protected override string loopEffName { get { return "ef_f_bafu_point/ef_f_bafu_loop"; } }
	protected override string executeEffName { get { return "ef_f_bafu_point/ef_f_bafu_start"; } }
	/// <summary>
	/// string.Empty behaves like null here: onDisable keeps the loop effect, hides the named
	/// children and applies disableColor.
	/// </summary>
	protected override string disableEffName { get { return string.Empty; } }
	protected override string[] disableObjNames { get { return new string[]{ "ef_heal_cylinder00_A", "ef_heal_cylinder00_B", "PS_under", "PS_cloud" }; } }

	protected override Color effColor { get { return new Color( 0f / 255f, 140f / 255f, 255f / 255f ); } }

	// ------------------------------------------
	// protected

	protected DungeonEventBuff buffData { get { return data as DungeonEventBuff; } }

	protected override bool addExecTasks ( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest )
	{
		tasks.Add( new Exec( scene, point, executeObj, buffData, effColor, isNetworkRequest ) );
		return true;
	}
}
