/*
 * Wraps one dungeon event's data with a scene object and a task sequence that runs the event when
 * the player reaches it. create builds a parent object and then calls the subclass hooks; disable,
 * setDisp and delete forward to matching hooks. addExecuteTasks queues an ExecEvent task that
 * steps through pre, exec and post phases. Each phase asks a delegate to fill a task list. The
 * sequence loops until the shared _isExecBreak flag is set; the default addPostTasks sets it, so
 * one pass normally ends the run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/** Event.
 */
public abstract class AbstractGameMainDungeonEvent {
	public AbstractGameMainDungeonEvent(AbstractDungeonEvent eventData) {
		_data = eventData;
	}

	public AbstractDungeonEvent data { get { return _data; } }

	/// <summary>
	/// The base version loads nothing: it marks the event as loaded and calls onLoaded at once,
	/// before returning.
	/// </summary>
	public virtual void load(Action onLoaded=null) {
		_isLoaded = true;
		if(onLoaded != null) { onLoaded(); }
	}
	public void create(DungeonPoint point, bool playStartAnim, Transform objParent) {
		// 親オブジェクトを作成します.
		GameObject obj = new GameObject("Event_" + _data.m.eventId);
		obj.transform.SetParent(objParent, false);
		// 位置を設定します.
		obj.transform.localPosition = this.getObjOffset(point);
		// The offset is set first as a local position. The object then spins in place around the
		// world up axis by getObjRot degrees, so the rotation does not move it.
		obj.transform.RotateAround(obj.transform.position, Vector3.up, this.getObjRot());
		_parent = obj.transform;

		// 作成処理を呼びます.
		this.onCreate(point, playStartAnim, _parent);

		// イベントが無効な場合は消します.
		if(!_data.isEnabled) {
			// A disabled event is still built, so onCreate always runs before onDisable.
			this.disable();
		}
	}

	/// <summary>
	/// Because _parent is cleared after destruction, a second call returns early and onDelete runs
	/// at most once.
	/// </summary>
	public void delete(bool playEndAnim) {
		// 既に削除されている場合はスキップします.
		if(_parent == null) { return; }

		// 削除処理を呼びます.
		this.onDelete(playEndAnim, _parent);

		// オブジェクトを削除.
		MonoBehaviour.Destroy(_parent.gameObject);
		// Unity's Destroy takes effect later in the frame. Clearing the reference now is what
		// makes the null guard above work.
		_parent = null;
	}
	/// <summary>
	/// _parent is null here if this runs before create or after delete. onDisable receives that
	/// null.
	/// </summary>
	public void disable() {
		// データを無効にします.
		_data.disable();

		// 無効処理を呼びます.
		this.onDisable(_parent);
	}
	public void setDisp(bool disp) {
		// 表示制御処理を呼びます.
		this.onSetDisp(disp);
	}

	/// <summary>
	/// The break flag is reset before queuing; a flag left true from an earlier run would end the
	/// new run at its first phase. The lambda reads the field live, so a break set during a later
	/// phase is seen.
	/// </summary>
	public bool addExecuteTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, bool isNetworkRequest=true) {
		// 実行フラグを解除します.
		_isExecBreak = false;

		// 実行タスクを登録します.
		tasks.Add(new ExecEvent(scene, point, isNetworkRequest, _parent,
			new AddPreTasks(this.addPreTasks),
			new OnExecute(this.onExecute),
			new AddExecTasks(this.addExecTasks),
			new AddPostTasks(this.addPostTasks),
			() => { return _isExecBreak; }
		));
		return true;
	}
	/// <summary>
	/// Calls addExecTasks directly, without the pre and post phases or any break checks.
	/// </summary>
	public bool addOnlyExecTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, bool isNetworkRequest=true) {
		this.addExecTasks(tasks, scene, point,
			() => { this.onExecute(_parent); },
		isNetworkRequest);
		return true;
	}
	/// <summary>
	/// Runs the event as a small state machine: PRE, then EXEC, then POST, then back to PRE. It
	/// reaches END only when _isBreak returns true at the start of a phase.
	/// </summary>
	private class ExecEvent : ITask {
		private enum SEQ {
			PRE,
			EXEC,
			POST,
			END,
		}
		private GameMainScene _scene = null;
		private GameMainDungeonPoint _point = null;
		private bool _isNetworkReq = true;
		private Transform _parent = null;
		private AddPreTasks		_addPreTasks = null;
		private OnExecute 		_onExecute = null;
		private AddExecTasks 	_addExecTasks = null;
		private AddPostTasks 	_addPostTasks = null;
		private Func<bool>	 	_isBreak = null;

		/// <summary>
		/// One list is cleared and refilled in each phase, and then handed to the state machine.
		/// </summary>
		private TaskSystem.Tasks _tmpTasks = new TaskSystem.Tasks();
		private TaskFSM _taskFsm = new TaskFSM();

		public ExecEvent(
			GameMainScene s, GameMainDungeonPoint p, bool isNtReq, Transform parent,
			AddPreTasks pre, OnExecute onExec, AddExecTasks exec, AddPostTasks post, Func<bool> isBreak) {

			var tbl = new Dictionary<SEQ, FSMSystem.LinkedState<SEQ>>();
			tbl.Add(SEQ.PRE,	new FSMSystem.LinkedState<SEQ>(new FSMState(null, this.execPre, null),		SEQ.EXEC));
			tbl.Add(SEQ.EXEC,	new FSMSystem.LinkedState<SEQ>(new FSMState(null, this.execExec, null),		SEQ.POST));
			// POST links back to PRE rather than to END. Without a break, the three phases repeat.
			tbl.Add(SEQ.POST,	new FSMSystem.LinkedState<SEQ>(new FSMState(null, this.execPost, null),		SEQ.PRE));
			tbl.Add(SEQ.END,	new FSMSystem.LinkedState<SEQ>(null, SEQ.END));
			_taskFsm.init<SEQ>(tbl);

			_scene = s;
			_point = p;
			_isNetworkReq = isNtReq;
			_parent = parent;
			_addPreTasks = pre;
			_onExecute = onExec;
			_addExecTasks = exec;
			_addPostTasks = post;
			_isBreak = isBreak;
		}
		public void init() { 
		}
		/// <summary>
		/// Advances the state machine once per call and reports COMPLETE only after END is reached.
		/// </summary>
		public TaskSystem.RESULT update() {
			_taskFsm.execute();
			if(_taskFsm.getCurState<SEQ>() == SEQ.END) { return TaskSystem.RESULT.COMPLETE; }
			return TaskSystem.RESULT.WAIT;
		}
		public void end() {
		}
		private FSMSystem.ACTION execPre(TaskFSM fsm) {
			// 実行中断されている場合は終了
			if(_isBreak()) {
				fsm.setNextState(SEQ.END);
				return FSMSystem.ACTION.END;
			}

			// 事前処理を行います.
			_tmpTasks.Clear();
			// Tasks are handed to the state machine only when the delegate returns true.
			if(_addPreTasks(_tmpTasks, _scene, _point)) {
				fsm.add(_tmpTasks);
			}
			fsm.next();
			return FSMSystem.ACTION.END;
		}
		private FSMSystem.ACTION execExec(TaskFSM fsm) {
			// 実行中断されている場合は終了
			if(_isBreak()) {
				fsm.setNextState(SEQ.END);
				return FSMSystem.ACTION.END;
			}

			// 実行処理を行います.
			_tmpTasks.Clear();
			// The subclass receives a callback that runs onExecute on the event object. The
			// subclass decides where in its tasks that happens.
			if(_addExecTasks(_tmpTasks, _scene, _point, () => _onExecute(_parent), _isNetworkReq)) {
				fsm.add(_tmpTasks);
			}
			fsm.next();
			return FSMSystem.ACTION.END;
		}
		private FSMSystem.ACTION execPost(TaskFSM fsm) {
			// 実行中断されている場合は終了
			if(_isBreak()) {
				fsm.setNextState(SEQ.END);
				return FSMSystem.ACTION.END;
			}

			// 事後処理を行います.
			_tmpTasks.Clear();
			if(_addPostTasks(_tmpTasks, _scene, _point)) {
				fsm.add(_tmpTasks);
			}
			fsm.next();
			return FSMSystem.ACTION.END;
		}
	}


	/** 実行タスク.
	 */
	protected abstract class AbstractEventTask : ITask {
		/// <summary>
		/// execBreak is optional and may be null.
		/// </summary>
		public AbstractEventTask(GameMainScene scene, GameMainDungeonPoint point, Action execBreak) {
			_scene = scene;
			_point = point;
			_execBreak = execBreak;
		}
		protected GameMainScene			scene { get { return _scene; } }
		protected GameMainDungeonPoint	point { get { return _point; } }
		public void init() { }
		public abstract TaskSystem.RESULT update();
		public void end() { }

		/// <summary>
		/// Runs the break callback, if one was given, and then moves this task's own state machine
		/// to its next state.
		/// </summary>
		protected void entryBreak(TaskFSM fsm) {
			if(_execBreak != null) { _execBreak(); }
			fsm.next();
		}


		private GameMainScene			_scene = null;
		private GameMainDungeonPoint	_point = null;
		protected TaskFSM	_taskFsm = new TaskFSM();
		protected Action	_execBreak = null;
	}





	#region Delegate definitions.
	protected delegate bool AddPreTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point);
	protected delegate void OnExecute(Transform parent);
	protected delegate bool AddExecTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest);
	protected delegate bool AddPostTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point);
	#endregion

	/// <summary>
	/// Always returns true, so callers always treat the cut-in tasks as added.
	/// </summary>
	protected bool addCutInTasks(TaskSystem.Tasks tasks, GameMainScene scene, Action<EventCutIn> preEmit, TaskSystem.Tasks amongTasks) {
		GameMainSceneUtils.addCutInTasks<EventCutIn>(tasks, scene, "TrapComment", preEmit, amongTasks);
		return true;
	}

	#region Abstract Methods.
	/** 生成時の処理を行います.
	 */
	protected abstract void onCreate(DungeonPoint point, bool playStartAnim, Transform parent);
	/** 削除時の処理を行います.
	 */
	protected abstract void onDelete(bool playEndAnim, Transform parent);
	/** イベントを実行します.
	 */
	protected abstract void onExecute(Transform parent);
	/** イベントを無効にします.
	 */
	protected abstract void onDisable(Transform parent);
	/** 表示切り替えします.
	 */
	protected abstract void onSetDisp(bool disp);
	#endregion

	#region Virtual Methods.
	/** 実行イベントタスクを追加する.
	 * NOTE: イベント実行時の動作として追加で必要なものがあれば実装する.
	 */
	protected abstract bool addExecTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest);
	/** 実行前タスクを追加します.
	 */
	protected virtual bool addPreTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point) {
		var player = scene.unitCtrl.playerCtrl;
		var cam = scene.cameraCtrl;
		Sys.assert(player != null, "player contraller is null.");
		Sys.assert(cam != null, "camera contraller is null.");
		
		// Only the RANDOM, SURVEY and EXIT events queue tutorial tasks, and all three use the
		// EVENT_RANDOM location. Other event ids go straight to the camera steps.
		if(point.eve.data.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.RANDOM) {
			scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.EVENT_RANDOM, TutorialDef.TIMING.ON_OPEN_EVENT_WINDOW_RANDOM);
		}
		else if(point.eve.data.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.SURVEY) {
			scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.EVENT_RANDOM, TutorialDef.TIMING.ON_OPEN_EVENT_WINDOW_MAP);
		}
		else if(point.eve.data.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.EXIT) {
			scene.tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.EVENT_RANDOM, TutorialDef.TIMING.ON_OPEN_EVENT_WINDOW_EXIT);
		}

		// カメラのターゲットをプレイヤーにします.
		tasks.Add(new Task(
			() => {
				GameMainSceneUtils.setCameraTargetPlayer(scene, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR);
			}
		));
		// カメラ位置変更完了まで待ちます.
		tasks.Add(cam.createWaitCameraFixTask());

		// カメラの自動追従を再開します.
		tasks.Add(new Task(
			() => {
				// カメラ位置を少し近くします.
				GameMainSceneUtils.followCameraPlayer(scene, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR);
			}
		));
		// Returns true even when no tutorial task was added, because the three camera tasks are
		// always queued.
		return true;
	}
	/** 実行後タスクを追加します.
	 */
	protected virtual bool addPostTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point) {
		var player = scene.unitCtrl.playerCtrl;
		var cam = scene.cameraCtrl;
		Sys.assert(player != null, "player contraller is null.");
		Sys.assert(cam != null, "camera contraller is null.");

		// イベントを消去し, カメラ越しに見えないようにします.
		tasks.Add(new Task(
			() => { this.disable(); }
		));
		// カメラのターゲット指定を解除します.
		tasks.Add(new Task(
			() => { cam.clearTarget(); }
		));
		// プレイヤー中心に戻します.
		tasks.Add(new Task(
			() => {
				// カメラ位置を戻します.
				GameMainSceneUtils.setCameraTargetPlayer(scene, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE);
			}
		));

		// 実行中断.
		this.executeBreak();
		// executeBreak runs while the tasks are being built, not as a queued task. The flag is
		// therefore already set when the queued tasks run. The next PRE phase then ends the
		// sequence.
		return true;
	}
	/** オブジェクト位置を取得するための位置調整値を取得します.
	 */
	protected virtual Vector3 getObjOffset(DungeonPoint point) { return Vector3.zero; }
	/** オブジェクト向きを取得するための角度調整値を取得します.
	 */
	protected virtual float getObjRot() { return 0.0f; }
	#endregion

	/** イベントデータ.
	 */
	private AbstractDungeonEvent _data = null;
	/** オブジェクトキャッシュ.
	 */
	private Transform _parent = null;
	/** イベント実行を中断するか.
	 */
	private bool _isExecBreak = false;
	/** 全リソースがロードされているか.
	 */
	protected bool _isLoaded = false;

	/// <summary>
	/// Subclasses and the default post phase call this to stop the loop in ExecEvent. The flag is
	/// cleared again by addExecuteTasks.
	/// </summary>
	protected void executeBreak() { _isExecBreak = true; }
}
