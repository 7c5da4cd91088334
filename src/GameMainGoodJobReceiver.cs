/*
 * Shows a model at a dungeon point and creates a cockpit icon for it. The constructor sets up a
 * task state machine and queues ENTRY; each update call advances it. execEntry waits until the
 * asynchronous load from initModel has finished, so the owner must call initModel or entry never
 * proceeds. It then moves to END and queues one task that creates the icon hidden. setDisp toggles
 * the icon and the model together, and destroy releases the model and its load handle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMainGoodJobReceiver {
	//============================================================
	// 定数
	//============================================================
	private const string MODEL_PATH = "sto_000_04_00";

	/// <summary>
	/// Indexed by (int)modelParam.type; only types 0 to 2 are covered.
	/// </summary>
	private static readonly Vector3[] OBJ_POS_OFFSETS = new Vector3[] {
		new Vector3(-50.0f,0.0f,50.0f),
		new Vector3(-150.0f,0.0f,150.0f),
		new Vector3(-450.0f,0.0f,450.0f),
	};
	private const float OBJ_ROT = 140.0f;

	//============================================================
	// 変数
	//============================================================
	private GameMainDungeonPoint _point;
	private GameObject _obj = null;
	private GameMainScene _game = null;
	private CockpitIconGoodJobReceiver _icon = null;
	private IHandle _hdl;

	//============================================================
	// プロパティ
	//============================================================
	public GameMainDungeonPoint point { get {return _point;} }
	public GameObject obj { get {return _obj;} }

	//----------------------------------------
	// リソース
	//----------------------------------------
	private bool _isLoaded = false;
	public bool isLoaded { get {return _isLoaded;} }

	//============================================================
	// タスクシステム
	//============================================================
	private enum STATE {
		IDLE,
		ENTRY,
		END
	};

	/// <summary>
	/// Only ENTRY has an execute handler; IDLE and END do nothing.
	/// </summary>
	private TaskFSM _taskFsm = new TaskFSM();

	//============================================================
	// メソッド
	//============================================================
	public GameMainGoodJobReceiver(GameMainDungeonPoint setPoint, GameMainScene game) {
		Sys.assert(setPoint != null, "setPoint is null.");
		TaskFSM taskFsm = _taskFsm;
		taskFsm.init<STATE>(new Dictionary<GameMainGoodJobReceiver.STATE, FSMState>() {
			{STATE.IDLE, null},
			{STATE.ENTRY, new FSMState(
				null, execEntry, null)},
			{STATE.END, null},
		});
		_point = setPoint;
		_game = game;

		// The state only starts running on the first update.
		start(STATE.ENTRY);
	}

	// モデル表示.
	public void setDisp(bool active) {
		setIconDisp(active);
		if (_obj != null) {
			_obj.SetActive(active);
		}
	}

	// アイコン表示.
	public void setIconDisp(bool active) {
		if (_icon == null) {
			return;
		}

		if (active) {
			_icon.disp();
		} else {
			_icon.undisp();
		}
	}

	// ダイアログセット.
	public void setIconDialogParam(RankersActionResultScrollviewDialogParam param) {
		if (_icon == null) {
			return;
		}

		_icon.setDialogParam(param);
	}

	public void initModel() {
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		_hdl = resMgr.loadAsync<GameObject>(
			PathDef.TYPE.FIELD_EFFECT, MODEL_PATH,
			(GameObject prefab) => {
				// Returning here leaves _isLoaded false, so execEntry keeps waiting.
				if (_game == null) {
					return;
				}
				_obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
				Sys.assert(_obj != null, "Object.Instantiate failed.");

				// 親オブジェクト、位置指定.
				_obj.transform.SetParent(_game.dungeonObjRoot.transform, false);
				_obj.transform.localPosition = _point.data.data.pos + getObjOffset(_point.data.data);

				// オブジェクトをY軸で回転させる.
				_obj.transform.RotateAround(_obj.transform.position, Vector3.up, OBJ_ROT);

				// 諸々設定.
				_obj.SetLayerRecursively(GameDefine.LAYER_INGAME_FIELD);
				
				_isLoaded = true;
			},ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.HIGH
		);
	}

	public void destroy() {
		if (_obj != null) {
			GameObject.Destroy(_obj);
			_obj = null;
		}

		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (resMgr != null && _hdl != null) {
			resMgr.unload(_hdl);
			_hdl = null;
		}
	}

	public void update() {
		_taskFsm.execute();
	}

	private Vector3 getObjOffset(DungeonPoint point) {
		return OBJ_POS_OFFSETS[(int)point.modelParam.type];
	}

	private void start(STATE s) {
		_taskFsm.setNextState(s);
	}

	// 演出開始待ち.
	private FSMSystem.ACTION execEntry(TaskFSM fsm) {
		// Keeps stepping on each update until the model has loaded.
		if (!_isLoaded)	return FSMSystem.ACTION.STEP;

		// END is set before queuing, so the entry tasks are added only once.
		fsm.setNextState(STATE.END);
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if (addEntryTasks(tasks)) {
			fsm.add(tasks);
		}

		return FSMSystem.ACTION.STEP;
	}

	// すれ違い通信演出.
	private bool addEntryTasks(TaskSystem.Tasks dstTasks) {
		// If the icon already exists, no tasks are queued and false is returned.
		if (_icon != null)	return false;

		bool iconCreated = false;
		dstTasks.Add(new Task(() => {
			// 表示時はIcon作る.
			_game.cockpitCtrl.cockpitIconCreate(
				GameMainCockpit.ICON_TYPE.GOODJOB_RECEIVER, (GameObject icon) => {
					_icon = icon.GetComponent<CockpitIconGoodJobReceiver>();
					_icon.init(_obj, _game);
					setIconDisp(false);
					iconCreated = true;
				}
			);
		},
		() => {
			// The task stays active until the icon callback has run; the icon is created hidden
			// and waits for setDisp.
			if (!iconCreated)	return TaskSystem.RESULT.ACTIVE;
			return TaskSystem.RESULT.FINISHED;
		}));

		return true;
	}
}
