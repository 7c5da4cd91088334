/*
 * Runs a dungeon survey event, in which the player may try a series of surveys and gets each
 * survey's treasure while tries keep succeeding. Exec is a task whose state machine loops CHECK
 * and TRY, and leaves through PENALTY, FRAGMENT_CONFIRM, BREAK or END, queuing dialog and network
 * tasks on the fsm as it goes. The number of tries is sent to the server when the surveys run out,
 * when a try fails, or when the player cancels after at least one try. Key and fragment counts
 * taken when Exec is built are compared in FRAGMENT_CONFIRM with the counts read then, to pick and
 * fill the closing dialog. addExecTasks places Exec between a task that starts a sound effect and
 * one that stops it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMainDungeonEventSurvey : AbstractGameMainDungeonEventEffect {
	enum SEQ {
		CHECK,
		TRY,
		PENALTY,
		FRAGMENT_CONFIRM,
		BREAK,
		END
	}
	
	/// <summary>
	/// Task that drives one survey session; update keeps returning PROCESSING until the state
	/// machine reaches END.
	/// </summary>
	private class Exec : AbstractGameMainDungeonEvent.AbstractEventTask {
		private DungeonEventSurvey _svyData;
		private DungeonEventSurvey.Survey _curSurvey;
		/// <summary>
		/// Counts the tries made in this session; it picks the re-try prompt, is the count sent to
		/// the server, and decides whether a cancel goes to FRAGMENT_CONFIRM or BREAK.
		/// </summary>
		private int _tryCount;

		// アイテム管理フラグメントを獲得したか
		private bool _isGetFragment = false;
		// 演出開始前のキー所持数(フラグメント獲得で変化するので、保持しておく)
		private uint _keyCount;
		/// <summary>
		/// Both counts stay 0 when the item is not held, so later differences measure the gain from
		/// nothing.
		/// </summary>
		private uint _fragCount;


		/// <summary>
		/// The counts are read from the current character here, before any treasure is granted, so
		/// FRAGMENT_CONFIRM can show the before and after values.
		/// </summary>
		public Exec(GameMainScene s, GameMainDungeonPoint p, Action eb, DungeonEventSurvey svyData) : base(s, p, eb) {
			_taskFsm.init<SEQ>(new Dictionary<SEQ,FSMState>() {
				{ SEQ.CHECK, 				new FSMState(null, execCheck, null) },
				{ SEQ.TRY, 					new FSMState(null, execTry, null) },
				{ SEQ.PENALTY, 				new FSMState(null, execPenalty, null) },
				{ SEQ.FRAGMENT_CONFIRM, 	new FSMState(null, execFragmentConfirm, null) },
				{ SEQ.BREAK, 				new FSMState(entryBreak, null, null) },
				{ SEQ.END, 					new FSMState(entryEnd, null, null) },
			});
			_svyData = svyData;
			
			// 初期値取得
			AbstractItem key = scene.unitCtrl.playerCtrl.player.getItemCurrentCharacter((uint)ItemDef.ITEM_ID.ITEM_KEY);
			if(key != null) {
				_keyCount = key.count;
			}
			AbstractItem frag = scene.unitCtrl.playerCtrl.player.getItemCurrentCharacter((uint)ItemDef.ITEM_ID.TREASURE_COMPLETION);
			if(frag != null) {
				_fragCount = frag.count;
			}
		}


		public override TaskSystem.RESULT update() {
			_taskFsm.execute();
			// Only END counts as finished; BREAK and every other state report PROCESSING.
			SEQ state = _taskFsm.getCurState<SEQ>();
			if(state == SEQ.END) {
				return TaskSystem.RESULT.SUCCEEDED;
			}
			return TaskSystem.RESULT.PROCESSING;
		}


		// 導線チェック
		private FSMSystem.ACTION execCheck(TaskFSM fsm) {
			MasterLocaleDriver md = SingletonBase<DataManager>.getInstance().masterLocale;

			// 終了判定(残り調査施設数0)
			_curSurvey = _svyData.getCurSurvey();
			// A null survey means none is left, so the try count is reported and the session goes
			// straight to END without the fragment dialog.
			if (null == _curSurvey) {
				//調査完了を通知
				fsm.add(createFinishApiTask());
				
				CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
				dialogParam.titleLabel = md.get(LocaleDef.DUNGEON.MSG_SURVEY_TITLE).msg;
				dialogParam.contentLabel = md.get(LocaleDef.DUNGEON.MSG_SURVEY_NO_FACILITY).msg;
				dialogParam.button.label = md.get(LocaleDef.COMMON.CLOSE).msg;
				fsm.add(new GameMainWaitDialogTask(dialogParam));
				
				fsm.setNextState(SEQ.END);
				return FSMSystem.ACTION.CONTINUE;
			}
			
			// メッセージ・用事セレクト
			CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
			param.titleLabel = md.get(LocaleDef.DUNGEON.MSG_SURVEY_TITLE).msg;
			// After at least one try the prompt switches to the re-survey message.
			param.contentLabel = _tryCount > 0 ? md.get(LocaleDef.DUNGEON.MSG_SURVEY_RE_INIT).msg : md.get(LocaleDef.DUNGEON.MSG_SURVEY_INIT).msg;
			
			// 調査実施
			param.rightButton.label = md.get(LocaleDef.COMMON.EXECUTE).msg;
			param.rightButton.callback = () => {
				fsm.setNextState(SEQ.TRY);
			};
			
			// 調査キャンセル
			param.leftButton.label = md.get(LocaleDef.COMMON.CANCEL).msg;
			param.leftButton.callback = () => {
				// A cancel after one or more tries reports the count and may show the fragment
				// dialog; a cancel before any try goes to BREAK with no server call.
				if (_tryCount > 0) {
					//アイテム管理フラグメント獲得導線へ
					fsm.add(createFinishApiTask());
					fsm.setNextState(SEQ.FRAGMENT_CONFIRM);
				} else {
					fsm.setNextState(SEQ.BREAK);
				}
			};
			// The next state is set only by the button callbacks, when the player closes this
			// dialog.
			fsm.add(new GameMainWaitDialogTask(param));
			
			return FSMSystem.ACTION.CONTINUE;
		}
		
		// 調査試行
		private FSMSystem.ACTION execTry(TaskFSM fsm) {
			// Incremented before the outcome check, so a failing try is counted in the value
			// reported to the server.
			_tryCount++;
			
			// The outcome is read from the survey data and is not rolled here.
			if (_curSurvey.successed) {	// 調査成功
				Treasure tre = _curSurvey.treasure;
				MasterLocaleDriver md = SingletonBase<DataManager>.getInstance().masterLocale;
				TreasureGetDialogParam param = new TreasureGetDialogParam();
				param.titleLabel = md.get(LocaleDef.DUNGEON.MSG_SURVEY_SUCCESS).msg;
				param.contentLabel = UIFormat.replaceItemName(md.get(LocaleDef.DUNGEON.MSG_SURVEY_GET).msg, tre.item.name);
				param.button.label = md.get(LocaleDef.COMMON.CLOSE).msg;
				param.treasure = tre;
				fsm.add(new GameMainWaitDialogTask(param));

				//アイテム管理フラグメント獲得判定
				_isGetFragment = tre.getItemId() == (uint)ItemDef.ITEM_ID.TREASURE_COMPLETION;
				
				fsm.setNextState(SEQ.CHECK);
				
				// Advancing after queuing the dialog means the next CHECK reads the following
				// survey through getCurSurvey.
				_svyData.nextSurvey();
			} else {	// 調査失敗
				_isGetFragment = false;
				//調査完了を通知
				fsm.add(createFinishApiTask());
				
				// A failure ends the session through PENALTY, so FRAGMENT_CONFIRM is skipped on
				// this path.
				fsm.setNextState(SEQ.PENALTY);
			}
			return FSMSystem.ACTION.CONTINUE;
		}

		//アイテム管理フラグメント獲得導線
		private FSMSystem.ACTION execFragmentConfirm(TaskFSM fsm) {
			//アイテム管理フラグメントを獲得した場合
			if (_isGetFragment) {
				TaskSystem.Tasks tasks = new TaskSystem.Tasks();
				MasterLocaleDriver md = SingletonBase<DataManager>.getInstance().masterLocale;
				GameMainPlayer player = scene.unitCtrl.playerCtrl;
				MasterItemDriver mItem = SingletonBase<DataManager>.getInstance().masterItem;
				// Its first effect parameter is used as the number of fragments that make up one
				// key.
				MasterItem compMaster = mItem.get((uint)ItemDef.ITEM_ID.TREASURE_COMPLETION);
				//一周年装備解錠でダイアログ出し分け
				if (isKeyFragmentComp()) {
					//一周年装備解錠
					//フラグメントとキーのマスタを取得
					MasterItem keyMaster = mItem.get((uint)ItemDef.ITEM_ID.ITEM_KEY);

					//所持キーカウント取得
					AbstractItem key = player.player.getItem(keyMaster.itemId);
					// The key count has to have risen for this branch to run, so a missing or
					// empty key stack fails these checks.
					Sys.assert(key != null, "can not get key. key is null.");
					Sys.assert(key.count != 0, "can not get key.");

					//所持フラグメントカウント取得
					ItemTreasureFragment frag = player.player.getItem(compMaster.itemId) as ItemTreasureFragment;
					uint tmpFragCount = 0;
					if (frag != null) {
						tmpFragCount = frag.count;
					}
				
					//ダイアログ表示
					CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
					dialogParam.titleLabel = md.get(LocaleDef.COMMON.MSG_001).msg;
					// Example: with 10 fragments per key, 1 key and 9 fragments at the start, and
					// 2 keys and 0 fragments now, the gain shown is (2*10+0)-(1*10+9) = 1.
					string msg = md.get(LocaleDef.DUNGEON.MSG_FRAGMENT_COMPLETE).msg;
					// The last argument is the gain in total fragments, counting each key as
					// numOfComplete fragments, from values captured in the constructor and read
					// now. The key and fragment counts are paired alike on each side of the
					// subtraction, so check this before changing it. If frag is null here,
					// tmpFragCount falls back to 0 and numOfComplete comes from the fragment's master.
					dialogParam.contentLabel = UIFormat.replaceFragmentCompMsg(msg, compMaster.name, compMaster.effectParams[0].ToString(), keyMaster.name, _keyCount.ToString(), key.count.ToString(), _fragCount, tmpFragCount, (key.count * (uint)compMaster.effectParams[0] + tmpFragCount) - (_keyCount * (uint)compMaster.effectParams[0] + _fragCount));
					dialogParam.button.label = md.get(LocaleDef.COMMON.CLOSE).msg;
					tasks.Add(new GameMainWaitDialogTask(dialogParam));
				} else {
					//フラグメントマスタを取得
					ItemTreasureFragment frag = player.player.getItem(compMaster.itemId) as ItemTreasureFragment;
					Sys.assert(frag != null, "can not get fragment. fragment is null.");
					Sys.assert(frag.count != 0, "can not get fragment.");
				
					//ダイアログ表示
					CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
					dialogParam.titleLabel = md.get(LocaleDef.COMMON.MSG_001).msg;
					string msg = md.get(LocaleDef.DUNGEON.MSG_FRAGMENT_GET).msg;
					// The gain shown is the fragment count now minus the count at the start, so 3
					// before and 4 now shows 1.
					dialogParam.contentLabel = UIFormat.replaceFragmentGetMsg(msg, md.get(LocaleDef.DUNGEON.MSG_FRAGMENT_DESCRIPTION).msg, compMaster.name, _fragCount.ToString(), frag.count.ToString(), frag.count - _fragCount);
					dialogParam.button.label = md.get(LocaleDef.COMMON.CLOSE).msg;
					tasks.Add(new GameMainWaitDialogTask(dialogParam));
				}
				//タスクにして登録
				fsm.add(tasks);
			}

			// END is reached whether or not a fragment dialog was queued.
			fsm.setNextState(SEQ.END);
			return FSMSystem.ACTION.CONTINUE;
		}
		
		// 失敗ペナルティ
		private FSMSystem.ACTION execPenalty(TaskFSM fsm) {
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			
			// 失敗ペナルティとしてイベント実行
			AbstractGameMainDungeonEvent ev = GameMainDungeonEventFactory.create(_svyData.penaltyEvent);
			ev.addOnlyExecTasks(tasks, scene, point, false);

			// 失敗通知
			MasterLocaleDriver md = SingletonBase<DataManager>.getInstance().masterLocale;
			CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.titleLabel = md.get(LocaleDef.DUNGEON.MSG_SURVEY_TITLE).msg;
			dialogParam.contentLabel = md.get(LocaleDef.DUNGEON.MSG_SURVEY_FAILURE).msg;
			dialogParam.button.label = md.get(LocaleDef.COMMON.CLOSE).msg;
			// Added after the penalty event's tasks, so the failure notice comes after the penalty
			// plays.
			tasks.Add(new GameMainWaitDialogTask(dialogParam));
			
			fsm.add(tasks);

			fsm.setNextState(SEQ.END);
			return FSMSystem.ACTION.CONTINUE;
		}
		
		// 調査回数をサーバーへ通知する
		private ITask createFinishApiTask() {
			// Sends the point's data with the try count, as it is when this task is created.
			NetworkApiDungeonEventSurvey api = new NetworkApiDungeonEventSurvey(point.data.data, (uint)_tryCount);
			return new NetworkApiTask(api);
		}

		// 終了
		protected void entryEnd(TaskFSM fsm) { }


		// 一周年装備解錠可能状態かどうか判定(演出開始時にキーフラグメントが揃ってるか)
		private bool isKeyFragmentComp() {
			GameMainPlayer player = scene.unitCtrl.playerCtrl;
			Sys.assert(player != null, "player controller is null.");

			// Read through the current character, the same way the constructor read the starting
			// count.
			AbstractItem key = player.player.getItemCurrentCharacter((uint)ItemDef.ITEM_ID.ITEM_KEY);
			uint endKeyCount = 0;
			//量が0の場合は所持していない
			if (key != null) {
				// The result is true only when the key count is above the starting count, for
				// example 1 at the start and 2 now.
				endKeyCount = key.count;
			}

			//演出前よりキー所持数溢れてる場合は装備解錠は可能
			return endKeyCount > _keyCount;
		}
	}
	
	
	
	
	private const float DIST_FROM_OBJ	= 120.0f;
	/// <summary>
	/// Indexed by the point's model type, so only type values 0 to 2 have an offset.
	/// </summary>
	private static readonly Vector3[] OBJ_POS_OFFSETS = {
		new Vector3(-50, 0,  50),
		new Vector3(-150, 0, 150),
		new Vector3(-450, 0, 450),
	};
	
	
	public GameMainDungeonEventSurvey(DungeonEventSurvey eveData) : base(eveData) { }
	
	protected override string startEffName { get { return "ef_f_dimension_rent/ef_D_rent_loop"; } }
	protected override string loopEffName { get { return "ef_f_dimension_rent/ef_D_rent_loop"; } }
	protected override string executeEffName { get { return "ef_f_dimension_rent/ef_D_rent_failure"; } }
	protected override string disableEffName { get { return "ef_f_dimension_rent/ef_D_rent_used_loop"; } }
	protected override string[] disableObjNames { get { return null; } }
	protected override Color effColor { get { return Color.white; } }
	
	
	/// <summary>
	/// The cast gives null if the event data is not survey data.
	/// </summary>
	protected DungeonEventSurvey svyData { get { return data as DungeonEventSurvey; } }
	
	
	protected override bool addExecTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest) {
		// Survey results come from the server, so the event has to run as a network request.
		Sys.assert(isNetworkRequest, "survey is not support offline exec.");
		// SE再生
		SoundManager sm = SoundManager.getInstance();
		IHandle hdl = null;
		// hdl is shared by the first and last tasks; the stop task relies on the play task having
		// run first to set it.
		tasks.Add(new Task(delegate {
			// SEの再生はイベント演出後ではなく前にする。
			hdl = sm.playSE(SoundDef.SE_DUNGEON.DUNGEON_EVENT_SEARCH);
		}, null, null));
		
		// executeBreak is passed as the callback that Exec receives.
		tasks.Add(new Exec(scene, point, new Action(executeBreak), svyData));
		
		tasks.Add(new Task(delegate {
			// ループSE停止
			sm.stop(hdl);
		}, null, null));

		// The tutorial timing is registered when the tasks are queued, not when they finish.
		scene.tutorial.addTiming(TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.DIMENSION_RENT);

		return true;
	}
	
	
	protected override Vector3 getObjOffset(DungeonPoint point) {
		// The model type is cast to an int and used as the array index.
		return OBJ_POS_OFFSETS[(int)point.modelParam.type];
	}
}
