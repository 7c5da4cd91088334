/*
 * Runs an escape point event. addPreTasks queues a Pre task, a state machine that confirms the
 * exit, and addExecTasks queues an Exec task that plays the exit sequence. Pre chooses between a
 * plain confirm dialog and a retry-charging dialog that lets the player spend a retry ticket or
 * open the shop, and it finishes in GOTO_EXEC on confirm or BREAK on cancel. Exec can first post
 * the dungeon result API. It then walks the player up to the exit, runs the event object's action,
 * hides the player, shows the cut-in and escape messages, and queues the cockpit and scene exit
 * tasks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static TaskSystem;

/**
 *  避難所
 */
public class GameMainDungeonEventExit : AbstractGameMainDungeonEventEffect
{
	//--------------------------------------------------------
	// Protected variables & functions & classes

	private const float DIST_FROM_OBJ = 120.0f;
	/// <summary>
	/// Holds one offset per DungeonPoint.ModelParam.TYPE value and is indexed by that type's int in
	/// getObjOffset; the constructor asserts the counts match. DIST_FROM_OBJ is the Y of each
	/// offset and also how far short of the object Exec stops the walk.
	/// </summary>
	private static readonly Vector3[] OBJ_POS_OFFSETS =
	{
		new Vector3( -50.0f, DIST_FROM_OBJ, 50.0f ),
		new Vector3( -150.0f, DIST_FROM_OBJ, 150.0f ),
		new Vector3( -450.0f, DIST_FROM_OBJ, 450.0f ),
	};

	/// <summary>
	/// Each state method only builds a dialog or task, adds it to the FSM and returns CONTINUE. The
	/// button callbacks, by setting the next state, decide where the flow goes.
	/// </summary>
	protected class Pre : AbstractGameMainDungeonEvent.AbstractEventTask
	{
		/// <summary>
		/// END and GOTO_EXEC map to no state object; reaching either makes update return SUCCEEDED.
		/// </summary>
		private enum SEQ
		{
			CHECK,
			EXIT_DIALOG,
			CHARGING_DIALOG,
			CHECK_TICKET,
			SHOP_DIALOG,
			USE_TICKET_DIALOG,
			USE_TICKET,

			BREAK,
			END,
			GOTO_EXEC,
		}

		/// <summary>
		/// Set by execCheckTicket and read by USE_TICKET_DIALOG and USE_TICKET, which both assert
		/// it is non-null.
		/// </summary>
		private AbstractItem _ticket;
		private string _exitDialogTitle = string.Empty;
		private string _exitDialogMsg = string.Empty;

		//--------------------------------------------------------

		public Pre(
				GameMainScene s, 
				Action eb,
				string exitDialogTitle,
				string exitDialogMsg,
				bool forceExit )
			: base(s, null, eb)
		{
			_taskFsm.init<SEQ>( new Dictionary<SEQ, FSMState>{
				{ SEQ.CHECK, new FSMState(null, execCheck, null)},
				{ SEQ.EXIT_DIALOG, new FSMState(null, execExitDialog, null)},
				{ SEQ.CHARGING_DIALOG, new FSMState(null, execChargingDialog, null)},
				{ SEQ.CHECK_TICKET, new FSMState(null, execCheckTicket, null)},
				{ SEQ.SHOP_DIALOG, new FSMState(null, execShopDialog, null)},
				{ SEQ.USE_TICKET_DIALOG, new FSMState(null, execUseTicketDialog, null)},
				{ SEQ.USE_TICKET, new FSMState(null, execUseTicket, null)},
				{ SEQ.BREAK, new FSMState(entryBreak, null, null)},
				{ SEQ.END, null},
				{ SEQ.GOTO_EXEC, null},
			});

			_exitDialogTitle = exitDialogTitle;
			_exitDialogMsg = exitDialogMsg;

			// Forcing EXIT_DIALOG bypasses execCheck, so the tutorial item check, the SEAL_EXIT
			// notice and the charging branch never run.
			if(forceExit)
			{
				_taskFsm.setNextState(SEQ.EXIT_DIALOG);
			}
		}

		public override TaskSystem.RESULT update()
		{
			_taskFsm.execute();

			var seq = _taskFsm.getCurState<SEQ>();
			// Cancel paths and confirm paths both end in SUCCEEDED, so the result alone cannot
			// tell them apart.
			if(seq == SEQ.END || seq == SEQ.GOTO_EXEC){
				return TaskSystem.RESULT.SUCCEEDED;
			}

			return TaskSystem.RESULT.RUNNING;
		}

		/// <summary>
		/// Checks run in this order: tutorial gate, then exit seal, then retry availability.
		/// Example: a character without SEAL_EXIT whose isEnableRetry is false goes to
		/// CHARGING_DIALOG.
		/// </summary>
		private FSMSystem.ACTION execCheck(TaskFSM fsm)
		{
			// チュートリアル判定
			var pCtrl = scene.unitCtrl.playerCtrl;
			Sys.assert( pCtrl != null, "player contraller is null." );
			var isEnableItemCheck = scene.tutorial.isItemCheckTiming(
					TutorialDef.LOCATION.DUNGEON_FLAG, TutorialDef.TIMING.FIRST_DUNGEON_CANCEL_FAIL );
			// When the tutorial reports this is not an item-check timing, the flow cancels at
			// once.
			if(!isEnableItemCheck)
			{
				fsm.setNextState(SEQ.BREAK);
				return FSMSystem.ACTION.CONTINUE;
			}

			// 行動制限判定
			if(pCtrl.chara.isCondition( AbstractUnit.CONDITION.SEAL_EXIT ))
			{
				// お知らせ
				var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
				CommonDialogSingleButtonParam p = new CommonDialogSingleButtonParam();
				p.titleLabel = masterLocale.get( LocaleDef.CONDITION.CONDITION_NOTIFY_TITLE ).msg;
				p.contentLabel = masterLocale.get( LocaleDef.CONDITION.SEAL_MOVE_MSG ).msg;
				p.button.label = masterLocale.get( LocaleDef.COMMON.INFO_CLOSE ).msg;

				// The notice has no callback, because the state is already set to BREAK.
				var ts = new GameMainWaitDialogTask( p );
				fsm.add( ts );
				fsm.setNextState(SEQ.BREAK);
				return FSMSystem.ACTION.CONTINUE;
			}

			if(pCtrl.chara.isEnableRetry)
			{
				fsm.setNextState(SEQ.EXIT_DIALOG);
			}
			else
			{
				fsm.setNextState(SEQ.CHARGING_DIALOG);
			}
			return FSMSystem.ACTION.CONTINUE;
		}

		private FSMSystem.ACTION execExitDialog(TaskFSM fsm)
		{
			// チュートリアル判定
			var isTutorialBreak = scene.tutorial.isTriggerCheckTiming(
					TutorialDef.LOCATION.DUNGEON_FLAG, TutorialDef.TIMING.FIRST_DUNGEON_CANCEL, false ) &&
					!scene.tutorial.isTriggerCheckTiming(
					TutorialDef.LOCATION.DUNGEON_FLAG, TutorialDef.TIMING.FIRST_DUNGEON_CANCEL_FAIL, true );
			// Cancels while the FIRST_DUNGEON_CANCEL trigger holds and FIRST_DUNGEON_CANCEL_FAIL
			// does not. Note that the two checks pass different third arguments.
			if(isTutorialBreak)
			{
				fsm.setNextState(SEQ.BREAK);
				return FSMSystem.ACTION.CONTINUE;
			}

			// 撤退確認
			var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			CommonDialogDoubleButtonParam p = new CommonDialogDoubleButtonParam();
			p.titleLabel = _exitDialogTitle;
			p.contentLabel = _exitDialogMsg;
			p.leftButton.label = masterLocale.get( LocaleDef.COMMON.CANCEL ).msg;
			// Cancel leads to BREAK; execute leads to GOTO_EXEC, which ends Pre with SUCCEEDED so
			// the exec tasks can follow.
			p.leftButton.callback = ()=>
			{
				fsm.setNextState(SEQ.BREAK);
			};
			p.rightButton.label = masterLocale.get( LocaleDef.COMMON.EXECUTE ).msg;
			p.rightButton.callback = ()=>
			{
				fsm.setNextState(SEQ.GOTO_EXEC);
			};
			var ts = new GameMainWaitDialogTask(p);
			fsm.add( ts );
			return FSMSystem.ACTION.CONTINUE;
		}

		private FSMSystem.ACTION execChargingDialog(TaskFSM fsm)
		{
			var pCtrl = scene.unitCtrl.playerCtrl;
			var pChara = pCtrl.chara;
			var cDungeon = pChara.getPlayingCharacterDungeon();
			var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

			// チュートリアル判定
			var isTutorialBreak = scene.tutorial.isTriggerCheckTiming(
					TutorialDef.LOCATION.DUNGEON_FLAG, TutorialDef.TIMING.FIRST_DUNGEON_CANCEL, false ) &&
					!scene.tutorial.isTriggerCheckTiming(
					TutorialDef.LOCATION.DUNGEON_FLAG, TutorialDef.TIMING.FIRST_DUNGEON_CANCEL_FAIL, true );
			// Same tutorial gate as the exit dialog, so the tutorial cancel wins whichever dialog
			// would have been shown.
			if(isTutorialBreak)
			{
				fsm.setNextState(SEQ.BREAK);
				return FSMSystem.ACTION.CONTINUE;
			}

			// 復帰可能に
			CommonDialogDungeonChargeParam p = new CommonDialogDungeonChargeParam(pChara, cDungeon);
			p.titleLabel = masterLocale.get( LocaleDef.DUNGEON.SKIP_ABSENT_TITLE ).msg;
			p.contentLabel = string.Format(
					masterLocale.get( LocaleDef.DUNGEON.SKIP_ABSENT_MSG ).msg,
					UIFormat.formatRemainingTime( pChara.enableRetryTime )
					);
			p.leftButton.label = masterLocale.get( LocaleDef.COMMON.CANCEL ).msg;
			p.leftButton.callback = ()=>
			{
				fsm.setNextState(SEQ.BREAK);
			};
			p.centerButton.label = masterLocale.get( LocaleDef.COMMON.USE_ITEM ).msg;
			// Use-item goes to the ticket check, shop to the shop state, cancel to BREAK.
			p.centerButton.callback = ()=>
			{
				fsm.setNextState(SEQ.CHECK_TICKET);
			};
			p.rightButton.label = masterLocale.get( LocaleDef.COMMON.SHOP ).msg;
			p.rightButton.callback = ()=>
			{
				fsm.setNextState(SEQ.SHOP_DIALOG);
			};
			var ts = new GameMainWaitDialogTask(p);
			fsm.add( ts );
			return FSMSystem.ACTION.CONTINUE;
		}

		private FSMSystem.ACTION execShopDialog(TaskFSM fsm)
		{
			// 行動制限判定
			var pCtrl = scene.unitCtrl.playerCtrl;
			// SEAL_ITEM blocks the shop as well, with the same notice the ticket path uses, and
			// closing it returns to the charging dialog.
			if(pCtrl.chara.isCondition( AbstractUnit.CONDITION.SEAL_ITEM ))
			{
				// お知らせ
				var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
				CommonDialogSingleButtonParam p = new CommonDialogSingleButtonParam();
				p.titleLabel = masterLocale.get( LocaleDef.COMMON.INFO ).msg;
				p.contentLabel = masterLocale.get( LocaleDef.ITEM.SEAL_USE_ITEM_MSG ).msg;
				p.button.label = masterLocale.get( LocaleDef.COMMON.INFO_CLOSE ).msg;
				p.button.callback = ()=>
				{
					fsm.setNextState(SEQ.CHARGING_DIALOG);
				};
				var ts = new GameMainWaitDialogTask(p);
				fsm.add( ts );
				return FSMSystem.ACTION.CONTINUE;
			}

			// The numeric arguments are passed as given. The shop's end callback returns to the
			// charging dialog whatever was bought, and the player then retries via the use-item
			// button.
			ShopDialogParam p2 = new ShopDialogParam(
					0,
					5, // アイテム
					6, // ONIXアイテム
					ShopDialog.TYPE.NON_BILLING );
			p2.onEnd = ()=>
			{
				fsm.setNextState(SEQ.CHARGING_DIALOG);
			};
			fsm.add( new GameMainWaitDialogTask(p2) );
			return FSMSystem.ACTION.CONTINUE;
		}

		private FSMSystem.ACTION execCheckTicket(TaskFSM fsm)
		{
			// 行動制限判定
			var pCtrl = scene.unitCtrl.playerCtrl;
			if(pCtrl.chara.isCondition( AbstractUnit.CONDITION.SEAL_ITEM ))
			{
				// お知らせ
				var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
				CommonDialogSingleButtonParam p = new CommonDialogSingleButtonParam();
				p.titleLabel = masterLocale.get( LocaleDef.COMMON.INFO ).msg;
				p.contentLabel = masterLocale.get( LocaleDef.ITEM.SEAL_USE_ITEM_MSG ).msg;
				p.button.label = masterLocale.get( LocaleDef.COMMON.INFO_CLOSE ).msg;
				p.button.callback = ()=>
				{
					fsm.setNextState(SEQ.CHARGING_DIALOG);
				};
				var ts = new GameMainWaitDialogTask(p);
				fsm.add( ts );
				return FSMSystem.ACTION.CONTINUE;
			}

			// アイテムリストを確認
			var masterItem = SingletonBase<DataManager>.getInstance().masterItem;
			// The ticket is the first master item whose effect type is DUNGEON_RETRY_TICKET; a
			// missing definition trips the assert.
			var itemP = masterItem.findFirstEffType( MasterItem.EFFECT_TYPE.DUNGEON_RETRY_TICKET );
			Sys.assert( itemP != null, "Undefined DungeonRetryTicket item." );
			
			// Read fresh on every pass, so a ticket bought in the shop is found on the next try.
			_ticket = pCtrl.player.getItemCurrentCharacter( itemP.itemId );
			// 持っている
			if(_ticket != null && _ticket.count > 0)
			{
				fsm.setNextState(SEQ.USE_TICKET_DIALOG);
				return FSMSystem.ACTION.CONTINUE;
			}

			// 持っていない
			var masterLocale2 = SingletonBase<DataManager>.getInstance().masterLocale;
			CommonDialogSingleButtonParam p2 = new CommonDialogSingleButtonParam();
			p2.titleLabel = masterLocale2.get( LocaleDef.COMMON.INFO ).msg;
			p2.contentLabel = string.Format(
					masterLocale2.get( LocaleDef.ITEM.COLLECT_NO_ITEM ).msg,
					itemP.name );
			p2.button.label = masterLocale2.get( LocaleDef.COMMON.INFO_CLOSE ).msg;
			p2.button.callback = ()=>
			{
				fsm.setNextState(SEQ.CHARGING_DIALOG);
			};
			fsm.add( new GameMainWaitDialogTask(p2) );
			return FSMSystem.ACTION.CONTINUE;
		}

		private FSMSystem.ACTION execUseTicketDialog(TaskFSM fsm)
		{
			Sys.assert( _ticket != null, "player do not have DungeonRetryTicket item." );

			var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			// The confirm text shows the count before and after using one. Example: holding 3
			// tickets shows 3 then 2.
			var beforeCount = _ticket.count;
			var afterCount = _ticket.count - 1;

			CommonDialogDoubleButtonParam p = new CommonDialogDoubleButtonParam();
			p.titleLabel = masterLocale.get( LocaleDef.COMMON.INFO ).msg;
			p.contentLabel = UIFormat.replaceUseItemConfirm(
					masterLocale.get( LocaleDef.ITEM.USE_ITEM_CONFIRM_MSG ).msg,
					_ticket.m.name,
					_ticket.m.desc,
					beforeCount,
					afterCount );
			p.leftButton.label = masterLocale.get( LocaleDef.COMMON.CANCEL ).msg;
			p.leftButton.callback = ()=>
			{
				// Declining returns to the charging dialog, not to BREAK, so the player can still
				// choose shop or cancel.
				fsm.setNextState(SEQ.CHARGING_DIALOG);
			};
			p.rightButton.label = masterLocale.get( LocaleDef.COMMON.EXECUTE ).msg;
			p.rightButton.callback = ()=>
			{
				fsm.setNextState(SEQ.USE_TICKET);
			};
			var ts = new GameMainWaitDialogTask(p);
			fsm.add( ts );
			return FSMSystem.ACTION.CONTINUE;
		}

		private FSMSystem.ACTION execUseTicket(TaskFSM fsm)
		{
			Sys.assert( _ticket != null, "player do not have DungeonRetryTicket item." );

			var pCtrl = scene.unitCtrl.playerCtrl;
			var tasks = new TaskSystem.Tasks();
			// Uses one ticket on the character. GOTO_EXEC is set only from the completion
			// callback, and no failure callback is given.
			_ticket.addUseTasks(
					tasks,
					pCtrl.chara,
					1,
					()=>
					{
						fsm.setNextState(SEQ.GOTO_EXEC);
					},
					null, // 例外は無し
					true, // 復帰可能チェック
					false // 復帰失敗しても使う
					);

			fsm.add( tasks );
			return FSMSystem.ACTION.CONTINUE;
		}
	}

	//--------------------------------------------------------

	protected class Exec : AbstractGameMainDungeonEvent.AbstractEventTask
	{
		/// <summary>
		/// EXIT_API is only present in the state map when skipApi is false.
		/// </summary>
		private enum SEQ
		{
			EXIT_API,
			EXIT_EVENT,

			END,
		}

		private Action _execObj;
		private Vector3 _eveObjPos = Vector3.zero;

		//--------------------------------------------------------

		public Exec(
				GameMainScene s,
				Action executeObj,
				Vector3 eveObjPos,
				bool skipApi )
			: base(s, null, null)
		{
			// With skipApi true, EXIT_API is left out of the map and the result API is not posted.
			var fsmHash = new Dictionary<SEQ, FSMState>();
			if(!skipApi)
			{
				fsmHash.Add( SEQ.EXIT_API, new FSMState(null, execExitApi, null));
			}
			fsmHash.Add( SEQ.EXIT_EVENT, new FSMState(null, execExitEvent, null));
			fsmHash.Add( SEQ.END, null);

			_taskFsm.init<SEQ>( fsmHash );

			_execObj = executeObj;
			_eveObjPos = eveObjPos;
		}

		public override TaskSystem.RESULT update()
		{
			_taskFsm.execute();

			var seq = _taskFsm.getCurState<SEQ>();
			if(seq == SEQ.END){
				return TaskSystem.RESULT.SUCCEEDED;
			}

			return TaskSystem.RESULT.RUNNING;
		}

		private FSMSystem.ACTION execExitApi(TaskFSM fsm)
		{
			// クリア情報を送信
			var pCtrl = scene.unitCtrl.playerCtrl;
			Sys.assert( pCtrl != null, "player contraller is null." );
			var api = new NetworkApiDungeonGetResult();
			// The FSM moves on with next() only inside the post-connect callback, after the
			// request has completed.
			api.postConnectCallback = (request)=>
			{
				// 次へ
				fsm.next();
			};

			fsm.add( new NetworkApiTask(api) );
			return FSMSystem.ACTION.CONTINUE;
		}

		private FSMSystem.ACTION execExitEvent(TaskFSM fsm)
		{
			var pCtrl = scene.unitCtrl.playerCtrl;
			Sys.assert( pCtrl != null, "player contraller is null." );
			var tasks = new TaskSystem.Tasks();

			// EVENT
			scene.tutorial.addTutorialEventTasks(
					tasks, TutorialDef.LOCATION.DUNGEON_FLAG, TutorialDef.TIMING.FIRST_DUNGEON_CANCEL_AFTER );

			// 出口前まで移動
			var pp = pCtrl.obj.transform.position;
			// The walk target lies DIST_FROM_OBJ short of the object, along the line from the
			// player. Example: player at (0,0,0) and object at (0,0,300) give a target of
			// (0,0,180). If the two points coincide, normalized gives zero and the target is the
			// object itself.
			var dir = _eveObjPos - pp;
			var ndir = dir.normalized;
			List<Vector3> path = new List<Vector3>{ pp, _eveObjPos - (ndir * DIST_FROM_OBJ) };
			pCtrl.addMoveTasks( tasks, path, GameMainPlayer.MOVE_TYPE.WALKING );

			// 出口の方を向く
			pCtrl.addLookAtTasks( tasks, _eveObjPos );

			// 少し待つ
			tasks.Add( new WaitTimeTask( 1.0f, null ) );

			// 脱出イベント実行
			tasks.Add( new Task( ()=>
					{
						// Runs the execute action passed to addExecTasks after the walk, turn and
						// one-second wait, and before the player object is hidden.
						_execObj();
					} ) );

			// プレイヤー非表示
			tasks.Add( new Task( ()=>
					{
						pCtrl.obj.SetActive( false );
					} ) );

			// 少し待つ
			tasks.Add( new WaitTimeTask( 0.5f, null ) );

			// SE
			tasks.Add( new Task( ()=>
					{
						SoundManagerExtension.playSE(
							SingletonBaseWithGameObject<SoundManager>.getInstance(),
							SoundDef.SE_COMMON.ESCAPE_FROM
						);
					} ) );

			// 帰還演出
			GameMainSceneUtils.addAdventureCutInTasks<AdventureSuccessCutIn>(
					tasks, scene, "AdventureSuccess" );

			// ダイアログ
			var chara = pCtrl.chara;
			// Messages and the escape dialog are queued only when isEscape is set; the cut-in
			// before them and the exit tasks after them run either way.
			if( chara.playerDungeon.isEscape )
			{
				var masterData = SingletonBase<DataManager>.getInstance();
				var masterLocale = masterData.masterLocale;
				var masterMessage = masterData.masterMessage;

				// サーバーからもらったメッセージキュー
				MessageWindowParam p = new MessageWindowParam();
				var queue = MessageUtils.getMessageQueue<MasterEscapeSuccessMessage>(
						masterMessage.getEscapeSuccessMessages,
						(string content)=>
						{
							return UIFormat.replaceCharacterName( content, chara.name );
						} );
				// Server-supplied escape messages come first. An empty queue falls back to a
				// single default locale message with a fixed face sprite.
				if(queue.Count > 0)
				{
					p.messageParamQueue = queue;
				}
				else
				{
					// それも無ければデフォルト
					MessageParam mv = new MessageParam();
					mv.contentString = masterLocale.get( LocaleDef.DUNGEON.ESCAPE_MSG ).msg;
					mv.faceSpriteName = "chara000_face";
					p.messageParamQueue.Enqueue( mv );
				}
				
				var ctd = new CommonDialogSingleButtonParam();
				ctd.titleLabel = masterLocale.get( LocaleDef.DUNGEON.ESCAPE_TITLE ).msg;
				ctd.contentLabel = masterLocale.get( LocaleDef.DUNGEON.ESCAPE_DIALOG ).msg;
				ctd.button.label = masterLocale.get( LocaleDef.COMMON.INFO_CLOSE ).msg;
				// Passes both the dialog and the message window, so one task shows them together.
				tasks.Add( new GameMainWaitDialogTask( ctd, p ) );
			}

			// Queued last, after every dialog, so these exit steps run only once those are closed.
			scene.cockpitCtrl.addDungeonExitTasks( tasks, pCtrl.chara );
			scene.addEscapeDungeonTasks(tasks);

			fsm.add( tasks );
			// The state moves straight to END; the tasks added to the FSM carry the rest of the
			// sequence.
			fsm.setNextState(SEQ.END);
			return FSMSystem.ACTION.CONTINUE;
		}
	}

	//--------------------------------------------------------

	public GameMainDungeonEventExit(DungeonEventExit eveData) : base( eveData )
	{
		// Checks that OBJ_POS_OFFSETS has one entry per model type, so getObjOffset can index it
		// for every type.
		Sys.assert( OBJ_POS_OFFSETS.Length == EnumExtension.Length<DungeonPoint.ModelParam.TYPE>(), "OBJ_POS_OFFSETS count is invalid." );
	}

	protected override string startEffName     { get{ return "ef_f_escape_point/ef_f_escape_S_loop"; } }
	protected override string loopEffName      { get{ return "ef_f_escape_point/ef_f_escape_loop"; } }
	protected override string executeEffName   { get{ return "ef_f_escape_point/ef_f_escpe_use"; } }
	protected override string disableEffName   { get{ return null; } }
	protected override string[] disableObjNames{ get{ return null; } }
	
	protected override Color effColor { get{ return Color.white; } }

	protected virtual DungeonEventExit exitData
	{
		// Null when data is not a DungeonEventExit, as with any as-cast.
		get{ return data as DungeonEventExit; }
	}

	// 事前実行タスク追加
	protected override bool addPreTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point )
	{
		// Base pre-tasks are added first, their return value is ignored, and this method always
		// returns true.
		base.addPreTasks(tasks, scene, point);
		
		// 撤退ダイアログ表示
		var player = scene.unitCtrl.playerCtrl;
		Sys.assert( player != null, "player contraller is null." );

		var pChara = player.chara;
		var isEscape = pChara.playerDungeon.isEscape;
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		var cancelTime = pChara.getPlayingCharacterDungeon().m.disableRetryTime;
		// A disableRetryTime of zero means the run cannot be cancelled, so the dialog is forced.
		var isCancelable = cancelTime != 0;
		var title = masterLocale.get( LocaleDef.COMMON.INFO ).msg;
		var msg = string.Empty;
		// Example: isEscape false and disableRetryTime 30 give isForce false, a message with 30
		// minutes formatted in, and Pre not forced to EXIT_DIALOG.
		var isForce = isEscape || !isCancelable;
		if(isForce)
		{
			msg = masterLocale.get( LocaleDef.DUNGEON.ESCAPE_DIALOG_MSG ).msg;
		}
		else
		{
			msg = string.Format(
					masterLocale.get( LocaleDef.DUNGEON.ESCAPE_POSSIBLE_DIALOG_MSG ).msg,
					UIFormat.formatFromMinute( cancelTime ) );
		}
		tasks.Add( new Pre( scene, executeBreak, title, msg, isForce ) );

		return true;
	}

	// 実行タスク追加
	protected override bool addExecTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest )
	{
		// The event position plus its model-type offset. Exec skips the result API when
		// isNetworkRequest is false.
		Vector3 eveObjPos = point.data.data.pos + getObjOffset( point.data.data );
		tasks.Add( new Exec( scene, executeObj, eveObjPos, !isNetworkRequest ) );

		return true;
	}

	/// <summary>
	/// Indexes by the enum's int value, relying on the count match the constructor asserts.
	/// </summary>
	protected override Vector3 getObjOffset( DungeonPoint point ){ return OBJ_POS_OFFSETS[(int)point.modelParam.type]; }
}
