/*
 * View side of the title screen. It holds the logo and loading tweeners, instantiates the title UI
 * prefab under _uiRoot, and forwards show and hide requests to that prefab's script. Every public
 * click handler goes through onClickProc, which does nothing unless the scene is idle. Dialogs go
 * to this component's own _taskQ, ticked in Update, so most presses are refused while a dialog is
 * still queued. Take-over is a chain of three confirmations. It ends in a boot request whose
 * system data chooses repayment or take-over.
 */
using System;
using UnityEngine;

public class TitleUI : MonoBehaviour {
	//----------------------------------------.
	// Inspector.
	//----------------------------------------.
	[SerializeField]
	private TweenersPlayer[] _logoPlayers = null;

	[SerializeField]
	private TweenersPlayer _loadingPlayer = null;

	[SerializeField]
	private GameObject _uiRoot = null;

	//----------------------------------------.
	private TaskQueue _taskQ = new TaskQueue();

	/// <summary>
	/// Set by init from the scene; click handlers and initLoadingBar dereference it.
	/// </summary>
	private TitleScene _scene;
	/// <summary>
	/// Null until createTitleUi's load callback runs; every forwarding method below dereferences
	/// it.
	/// </summary>
	private TitleUIObject _uiObj;

	public TitleUI() { }

	public void init(TitleScene scene) {
		_scene = scene;
	}

	/// <summary>
	/// ロゴアニメのタスク追加.
	/// </summary>
	public bool addLogoAnimTasks(ITaskHolder tasks) {
		// A false result tells the caller to skip the loading display as well.
		if(_logoPlayers == null) {
			return false;
		}
		// Each player adds its start, wait and end tween tasks in that order, and players are
		// handled in array order.
		Array.ForEach(_logoPlayers, delegate(TweenersPlayer player) {
			player.addPlayStartTweenTasks(tasks);
			player.addPlayWaitTweenTasks(tasks);
			player.addPlayEndTweenTasks(tasks);
		});
		return true;
	}

	/// <summary>
	/// ロード中のタスク追加.
	/// </summary>
	public void addDispLoadingTasks(ITaskHolder tasks, Func<bool> isEnd) {
		// The isEnd check is wrapped in a task, so it is read when the queue reaches it, not when
		// this method is called. If loading is already done, nothing is shown. Otherwise the
		// loading tween plays until isEnd turns true, then its end tween plays; that group is
		// appended to the same inner queue after the check.
		TaskQueue taskQ = new TaskQueue();
		taskQ.add(
			new Task(() => {
				// 読み込みできていないとき.
				if(!isEnd()) {	
					TaskSystem.Tasks loadingTask = new TaskSystem.Tasks();
					loadingTask.add(new Task(() => _loadingPlayer.playStartTweenerList(), () => (isEnd() ? TaskSystem.RESULT.END : TaskSystem.RESULT.UPDATING)));
					_loadingPlayer.addPlayEndTweenTasks(loadingTask);
					taskQ.add(loadingTask);
				}
			})
		);
		tasks.add(taskQ);
	}

	/// <summary>
	/// TitleUI作成.
	/// </summary>
	public void createTitleUi(Action onEnd = null) {
		ResourceManager resMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// Asynchronous: _uiObj is assigned inside this callback, and onEnd runs only after the UI
		// has been shown.
		resMng.loadAsync<GameObject>(PathDef.PACK_TYPE.PFB_UI, "TitleUIObject", prefab => {
			// UIオブジェクト作成.
			GameObject objs = Instantiate(prefab) as GameObject;
			objs.transform.SetParentKeepingLocalWithoutLayer(_uiRoot.transform);

			// UIPrefabのスクリプトに参照渡し.
			_uiObj = objs.GetComponent<TitleUIObject>();
			// Passing initLoadingBar lets the prefab's bar reach the scene and, through it, the
			// title controller's counters.
			_uiObj.init(this, initLoadingBar);

			// UIを配置.
			_uiObj.disp();

			if(onEnd != null) {
				onEnd();
			}
		});
	}

	/// <summary>
	/// タッチ画面を表示するタスク追加.
	/// </summary>
	public void addDispTouchScreenTasks(ITaskHolder tasks) {
		_uiObj.addDispTouchTasks(tasks);
	}

	/// <summary>
	/// タッチ画面を消すタスク追加.
	/// </summary>
	public void addundispTouchScreenTasks(ITaskHolder tasks) {
		_uiObj.addUndispTouchTasks(tasks);
	}

	/// <summary>
	/// ローディングバーを配置するタスク追加.
	/// </summary>
	public void addDispLoadingBarTasks(ITaskHolder tasks, Action onEnd = null) {
		_uiObj.addDispLoadingBarTasks(tasks, onEnd);
	}

	/// <summary>
	/// ローディングバーをしまうタスク追加.
	/// </summary>
	public void addUndispLoadingBarTasks(ITaskHolder tasks, Action onEnd = null) {
		_uiObj.addUndispLoadingBarTasks(tasks, onEnd);
	}

	/// <summary>
	/// 各種ボタンを表示.
	/// </summary>
	public void dispCtrlObjs() {
		_uiObj.dispCtrlObjs();
	}

	/// <summary>
	/// 各種ボタンを非表示.
	/// </summary>
	public void undispCtrlObjs() {
		_uiObj.undispCtrlObjs();
	}

	//----------------------------------------.
	// イベント.
	//----------------------------------------.
	/// <summary>
	/// 画面タッチイベント.
	/// </summary>
	public bool onClickScreen() {
		return onClickProc(startGame);
	}

	/// <summary>
	/// キャッシュクリアボタンイベント.
	/// </summary>
	public bool onClickCacheClear() {
		return onClickProc(onClickCacheClearProc);
	}
	
	/// <summary>
	/// 引き継ぎボタンイベント.
	/// </summary>
	public bool onClickTakeOver() {
		return onClickProc(dispConfirmTakeOver);
	}
	
	/// <summary>
	/// Eマーク.
	/// </summary>
	public bool onClickEMark() {
		return onClickProc(onClickEMarkProc);
	}
	
	// ----------------------------------------
	void Start() {
		Sys.assert(_logoPlayers != null, "logoPlayers is null.");
		Sys.assert(_loadingPlayer != null, "loadingPlayer is null.");
		Sys.assert(_uiRoot != null, "uiRoot is null.");
	}
	
	void Update() {
		_taskQ.execute();
	}
	
	/// <summary>
	/// ローディングバーの初期化関数.
	/// </summary>
	private void initLoadingBar(CommonLoadingBar bar) {
		_scene.initLoadingBar(bar);
	}
	
	// ----------------------------------------
	/// <summary>
	/// 共通化した処理.
	/// </summary>
	private bool onClickProc(Func<bool> proc) {
		// A null proc or a scene outside IDLE returns false without running anything.
		if(proc == null || !_scene.isIdle()) {	
			return false;
		}
		return proc();
	}

	/// <summary>
	/// 画面タッチイベント処理.
	/// </summary>
	private bool startGame() {
		return _scene.startGame();
	}

	/// <summary>
	/// キャッシュクリアボタンイベント処理.
	/// </summary>
	private bool onClickCacheClearProc() {
		// Refused while any dialog is queued, so repeated presses cannot stack dialogs.
		if(!_taskQ.isEmpty) {
			return false;
		}
		CommonDialogDoubleButtonParam dialogParam = new CommonDialogDoubleButtonParam {
			titleLabel		= _scene.getLocale("CacheClearTitle"),
			contentLabel	= _scene.getLocale("CacheClearContent"),
			leftButton		= {
				label	= _scene.getLocale("CacheClearLeftButton"),
			},
			rightButton = {
				label	= _scene.getLocale("CacheClearRightButton"),
				callback = () => {
					// シーンにいる前提なのでNullチェックをせず実行する.
					SingletonBaseWithGameObject<ResourceManager>.getInstance().clearCacheAll();
					// Only the right button has a callback: it clears all caches, stops all sound
					// and reloads the title section. The left button just closes.
					SingletonBaseWithGameObject<SoundManager>.getInstance().stopAllSound();
					SingletonBaseWithGameObject<SectionManager>.getInstance().moveToTitle();
				},
			},
		};
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// If the helper declines to add the dialog, nothing is queued and the press reports false.
		if(!BootUIUtils.addCommonDialogDoubleButtonTasks(tasks, dialogParam)) {
			return false;
		}
		_taskQ.add(tasks);
		return true;
	}

	/// <summary>
	/// 引き継ぎボタン押下確認ウィンドウ.
	/// </summary>
	private bool dispConfirmTakeOver() {
		if(!_taskQ.isEmpty) {
			return false;
		}
		CommonDialogDoubleButtonParam dialogParam = new CommonDialogDoubleButtonParam {
			titleLabel		= _scene.getLocale("TakeoverTitle"),
			contentLabel	= _scene.getLocale("TakeoverContent"),
			leftButton		= {
				label	= _scene.getLocale("TakeoverLeftButton"),
			},
			rightButton = {
				label			= _scene.getLocale("TakeoverRightButton"),
				callback		= checkDataDeleteWindow,
			},
		};
		// Only the right button continues, to checkDataDeleteWindow.
		return BootUIUtils.addCommonDialogDoubleButtonTasks(_taskQ, dialogParam);
	}
	
	/// <summary>
	/// データ上書き確認ウィンドウ.
	/// </summary>
	private void checkDataDeleteWindow() {
		// The scene state is checked again because these callbacks fire later, when the scene may
		// have left IDLE.
		if(!_scene.isIdle()) {
			return;
		}
		CommonDialogDoubleButtonParam dialogParam = new CommonDialogDoubleButtonParam {
			titleLabel		= _scene.getLocale("TakeoverCheckDeleteTitle"),
			contentLabel	= _scene.getLocale("TakeoverCheckDeleteContent"),
			leftButton		= {
				label	= _scene.getLocale("TakeoverCheckDeleteLeftButton"),
				se		= SoundDef.SE_COMMON.TAP_BUTTON_NORMAL,
				callback		= checkTakeoverFinalWindow
			},
			rightButton = {
				label			= _scene.getLocale("TakeoverCheckDeleteRightButton"),
				se				= SoundDef.SE_COMMON.TAP_BUTTON_OROLOGY
			},
			replaceButtonImageEnabled = true
		};
		BootUIUtils.addCommonDialogDoubleButtonTasks(_taskQ, dialogParam);
	}
	
	/// <summary>
	/// 引き継ぎ開始前最終確認ウィンドウ.
	/// </summary>
	private void checkTakeoverFinalWindow() {
		if(!_scene.isIdle()) {
			return;
		}
		CommonDialogDoubleButtonParam dialogParam = new CommonDialogDoubleButtonParam {
			titleLabel		= _scene.getLocale("TakeoverCheckFinalTitle"),
			contentLabel	= _scene.getLocale("TakeoverCheckFinalContent"),
			leftButton		= {
				label	= _scene.getLocale("TakeoverCheckFinalLeftButton"),
			},
			rightButton = {
				label			= _scene.getLocale("TakeoverCheckFinalRightButton"),
				callback		= checkServiceEnd
			}
		};
		BootUIUtils.addCommonDialogDoubleButtonTasks(_taskQ, dialogParam);
	}
	
	/// <summary>
	/// サービス終了チェック.
	/// </summary>
	private void checkServiceEnd() {
		if(!_scene.isIdle()) {
			return;
		}

		// サービス終了チェックV2.
		NetworkApiSystemBoot api = new NetworkApiSystemBoot(false);
		// The boot request is queued ahead of the check, so end of service is read from data the
		// request has just refreshed. startRepayment and startTakeOver return false, ignored here,
		// if the scene's queue is busy.
		_taskQ.add(new NetworkApiTask(api));
		_taskQ.add(new Task(() => {
			DataManager dataMng = SingletonBase<DataManager>.getInstance();
			SystemData systemData = dataMng.system.getData();
			if(systemData.isEndService) {
				_scene.startRepayment();
			} else {
				_scene.startTakeOver();
			}
		}));
	}

	/// <summary>
	/// eマークボタン処理.
	/// </summary>
	public bool onClickEMarkProc() {
		if(!_taskQ.isEmpty) {
			return false;
		}
		// Web view dialog for the E mark, refused while another dialog is queued.
		CommonDialogWebViewParam titleEMarkParam = new CommonDialogWebViewParam("http://bridge.example/", false, false, false);
		return BootUIUtils.addCommonDialogWebViewTasks(_taskQ, titleEMarkParam);
	}
}
