/*
 * Runs the title screen as a state machine ticked every frame together with a task queue. It
 * resets resource info, fires a first boot request without waiting, plays the logo while resources
 * load, and fetches the uuid. It then waits at IDLE until the UI starts the game, take-over or
 * repayment. Most handlers queue work on _taskQ, and their execute step advances the machine only
 * after the queue drains. A second boot request then chooses repayment, a ready load or the
 * first-load screen. Resource-pack handles gathered during loading are released when the scene
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using SmartBeat;
using UnityEngine;


public class TitleScene : GameSceneRoot {

	/// <summary>
	/// The flow comes from the next state linked to each entry in initFSM, not from the order of
	/// this declaration.
	/// </summary>
	private enum SEQ {
		INIT,
		TRY_BOOT_API,
		LOGO, LOAD_SYSTEM, IDLE,
		POST_BOOT_API,
		FIRST_LOAD_START, READY, TAKE_OVER, GAME_START,
		REPAYMENT,
		END,
	}

	//----------------------------------------.
	// Inspector.
	//----------------------------------------.
	[SerializeField]
	private TitleUI _ui = null;

	[SerializeField]
	private TitleController _titleCtrl = null;

	//----------------------------------------.

	private bool _isEndTryBootApi;
	private bool _tryBootSucceed;

	/// <summary>
	/// Both are executed in Update, the machine before the queue.
	/// </summary>
	private FSMSystem _fsm = new FSMSystem();
	private TaskQueue _taskQ = new TaskQueue();

	/// <summary>
	/// Filled as each title resource pack finishes loading; unloadResPacks releases and clears it
	/// at scene end.
	/// </summary>
	private List<IHandle> _resPackHdls = new List<IHandle>();

	//----------------------------------------.
	// 継承.
	//----------------------------------------.
	public override CameraManager.LAYER listenLayer { get { return CameraManager.LAYER.FAR_2D; } }

	/// <summary>
	/// The UI needs its scene reference before anything can reach isIdle, getLocale or
	/// initLoadingBar through it.
	/// </summary>
	public override void onSceneStartAfterUiLoaded(AbstractSceneParam param) {
		_ui.init(this);

		// 状態遷移初期化.
		initFSM();

		// シーンの表示制御開始.
		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
	}

	public override void onSceneEnd() {
		base.onSceneEnd();

		// リソースパックの解放.
		unloadResPacks();
	}

	//----------------------------------------.
	// 公開.
	//----------------------------------------.
	public void initLoadingBar(CommonLoadingBar bar) {
		// The bar reads its current, max and percent values from the title controller through
		// these delegates; the fourth argument is left null.
		bar.init(
			new CommonLoadingBar.GetCount(_titleCtrl.getLoadingCur),
			new CommonLoadingBar.GetCount(_titleCtrl.getLoadingMax),
			new CommonLoadingBar.GetCount(_titleCtrl.getLoadingPer),
			null
		);
	}

	/** シーケンスがIdleか. */
	public bool isIdle() {
		SEQ seq = getCurSeq();
		return seq == SEQ.IDLE;
	}

	/** ゲームを開始する. */
	public bool startGame() {
		// Refused while any queued task is still running, so the caller gets false and can retry.
		// There is no IDLE check here; the UI's onClickProc does that. From IDLE, the linked next
		// state is POST_BOOT_API.
		if(!_taskQ.isEmpty) {
			return false;
		}
		_fsm.next();
		return true;
	}

	/** 引継ぎを開始する. */
	public bool startTakeOver() {
		if(!_taskQ.isEmpty) {
			return false;
		}
		// Jumps straight to TAKE_OVER, skipping the second boot request and its decision in
		// executePostBootApi.
		setState(SEQ.TAKE_OVER);
		return true;
	}

	/** 引退を開始する. */
	public bool startRepayment() {
		if(!_taskQ.isEmpty) {
			return false;
		}
		setState(SEQ.REPAYMENT);
		return true;
	}

	/** ローカライズされた文字列を取得する. */
	public string getLocale(string key) {
		return _titleCtrl.getLocale(key);
	}

	//----------------------------------------.
	// UnityEventFunction.
	//----------------------------------------.
	protected override void Start() {
		Sys.assert(_ui != null, "ui is null.");
	}
	
	/// <summary>
	/// The machine runs before the queue, so an execute handler's isEmpty check sees the queue as
	/// the previous frame left it.
	/// </summary>
	protected override void Update() {
		base.Update();
		_fsm.execute();
		_taskQ.execute();
	}

	//----------------------------------------.
	// 非公開.
	//----------------------------------------.

	/// <summary>
	/// Init State.
	/// </summary>
	private void initFSM() {
		// IDLE links to POST_BOOT_API, so startGame's next sends the second boot request.
		// POST_BOOT_API's execute always leaves through setState, never through its link back to
		// IDLE. END links to itself with an empty state, which parks the machine.
		_fsm.init(new Dictionary<SEQ, FSMSystem.LinkedState<SEQ>>() {
			{ SEQ.INIT,              new FSMSystem.LinkedState<SEQ>(new FSMState(entryInit, null, null), SEQ.TRY_BOOT_API) },
			{ SEQ.TRY_BOOT_API,      new FSMSystem.LinkedState<SEQ>(new FSMState(entryTryBooApi, null, null), SEQ.LOGO) },
			{ SEQ.LOGO,              new FSMSystem.LinkedState<SEQ>(new FSMState(entryLogo, executeLogo, null), SEQ.LOAD_SYSTEM) },	// UI作成.
			{ SEQ.LOAD_SYSTEM,       new FSMSystem.LinkedState<SEQ>(new FSMState(entryLoadSystem, executeLoadSystem, null), SEQ.IDLE) },
			{ SEQ.IDLE,              new FSMSystem.LinkedState<SEQ>(new FSMState(entryIdle, null, null), SEQ.POST_BOOT_API) },	// タイトル.

			{ SEQ.POST_BOOT_API,     new FSMSystem.LinkedState<SEQ>(new FSMState(entryPostBootApi, executePostBootApi, null), SEQ.IDLE) },
			{ SEQ.FIRST_LOAD_START,  new FSMSystem.LinkedState<SEQ>(new FSMState(entryFirstLoadStart, null, null), SEQ.END) },
			{ SEQ.READY,             new FSMSystem.LinkedState<SEQ>(new FSMState(entryReady, null, null), SEQ.GAME_START) },	// ロード中.
			{ SEQ.TAKE_OVER,         new FSMSystem.LinkedState<SEQ>(new FSMState(entryTakeOver, null, null), SEQ.GAME_START) },	// 引継ぎセーブ中.
			{ SEQ.GAME_START,        new FSMSystem.LinkedState<SEQ>(new FSMState(entryGameStart, null, null), SEQ.END) },

			{ SEQ.REPAYMENT,         new FSMSystem.LinkedState<SEQ>(new FSMState(entryRepayment, null, exitRepayment), SEQ.IDLE) },	// 引退処理.

			{ SEQ.END,               new FSMSystem.LinkedState<SEQ>(new FSMState(), SEQ.END) },
		});
	}

	private void entryInit(FSMSystem fsm) {
		ResourceManager resMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		resMng.resetResInfo();
		fsm.next();
	}

	/// <summary>
	/// Advances at once without waiting for the reply. The outcome lives only in the two flags,
	/// which waitBootConnection reads once the title UI exists.
	/// </summary>
	private void entryTryBooApi(FSMSystem fsm) {
		_tryBootSucceed = false;
		_isEndTryBootApi = false;
		// BootAPIを呼び、通信可能かチェックする.
		NetworkApiSystemBoot api = new NetworkApiSystemBoot(true) {
			successConnectCallback = (request, response) => {
				_tryBootSucceed = true;
				_isEndTryBootApi = true;
			},
			failConnectCallback = (request, response) => {
				// 失敗したら終了.
				_isEndTryBootApi = true;
			}
		};
		api.addRequest();
		fsm.next();
	}

	private void entryLogo(FSMSystem fsm) {
		// The logo queue and the resource queue are both in one TaskSystem. The logo side's
		// loading display polls isLoadedRes, which the last task of the resource queue sets.
		// executeLogo waits for the whole group to finish.
		TaskSystem initTasks = new TaskSystem();
		bool isLoadedRes = false;
		TaskQueue loadResTasks = new TaskQueue();
		addLoadResTask(loadResTasks, () => { isLoadedRes = true; });
		TaskQueue logoTasks = new TaskQueue();
		addLogoAnimTask(logoTasks, () => isLoadedRes);
		initTasks.add(logoTasks);
		initTasks.add(loadResTasks);
		_taskQ.add(initTasks);
	}

	private FSMSystem.ACTION executeLogo(FSMSystem fsm) {
		if(!_taskQ.isEmpty) {
			return FSMSystem.ACTION.NONE;
		}

		// TitleUI作成.
		_ui.createTitleUi(() => {
			_ui.undispCtrlObjs();
			StartCoroutine(waitBootConnection());
		});

		fsm.next();
		return FSMSystem.ACTION.NEED_EXECUTE;
	}

	private void entryLoadSystem(FSMSystem fsm) {
		addLoadSystemTasks(_taskQ);
	}

	private FSMSystem.ACTION executeLoadSystem(FSMSystem fsm) {
		if(!_taskQ.isEmpty) {
			return FSMSystem.ACTION.NONE;
		}
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		Uuid uuid = dataMng.uuid.uuid;
		bool isUuidValid = uuid.isValid;
		// Volumes are copied into the sound manager only when the uuid is valid and its local app
		// version matches this exact string.
		if(isUuidValid && uuid.localAppVer.Equals("1.2.3")) {
			// データ引継ぎ済みならサウンド音量を引き継ぐ.
			SoundManager soundMng = SingletonBaseWithGameObject<SoundManager>.getInstance();
			soundMng.setBGMVol(uuid.volumeBGM);
			soundMng.setSEVol(uuid.volumeSE);
			soundMng.setVoiceVol(uuid.volumeVoice);
		}

		fsm.next();
		return FSMSystem.ACTION.NEED_EXECUTE;
	}

	private void entryIdle(FSMSystem fsm) {
		// The controller is initialised before the touch-screen display is queued. While that
		// display is queued, startGame and the other start calls are refused.
		_titleCtrl.init();
		_ui.addDispTouchScreenTasks(_taskQ);
	}

	/// <summary>
	/// Start Game State.
	/// </summary>
	private void entryPostBootApi(FSMSystem fsm) {
		// BootAPIを呼び、通信確立した上で、ゲームをスタートする.
		NetworkApiSystemBoot api = new NetworkApiSystemBoot(false);
		// The request is wrapped as a queue task, so executePostBootApi holds in NONE until the
		// reply has been handled.
		_taskQ.add(new NetworkApiTask(api));
	}

	private FSMSystem.ACTION executePostBootApi(FSMSystem fsm) {
		if(!_taskQ.isEmpty) {
			return FSMSystem.ACTION.NONE;
		}
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		SystemData systemData = dataMng.system.getData();
		bool uuidValid = isUuidValid();
		LocalSaveDataManager localSaveMng = SingletonBaseWithGameObject<LocalSaveDataManager>.getInstance();
		bool isExistsSaveData = localSaveMng.isExistsSaveData(DataManager.saveDataPath);
		Player player = dataMng.player.getMine();
	
		// The SDK is switched on or off from the server's system data on each pass.
		if(systemData.isEnableSB) {
			SmartBeat.SmartBeat.enable();
		} else {
			SmartBeat.SmartBeat.disable();
		}

		// サービス終了判定.
		if(systemData.isEndService) {
			setState(SEQ.REPAYMENT);
		}
		// スタートできるか.
		else if(uuidValid && isExistsSaveData && player == null) {
			setState(SEQ.READY);
		}
		// スタートの画面へ.
		else {
			setState(SEQ.FIRST_LOAD_START);
		}

		return FSMSystem.ACTION.NEED_EXECUTE;
	}

	private void entryFirstLoadStart(FSMSystem fsm) {
		// Shared exit: finishes the controller, moves the section to first load, then advances to
		// END.
		System.Action end = () => {
			_titleCtrl.finish();
			SectionManager sectionMng = SingletonBaseWithGameObject<SectionManager>.getInstance();
			sectionMng.moveToFirstLoad();
			fsm.next();	// FIRST_LOADシーケンスへ.
		};

		// 許諾確認.
		if(!isUuidValid()) {	
			// Without a valid uuid, a three-button terms dialog is queued instead. Left returns to
			// IDLE. Center opens the terms web view as a child of this dialog task and keeps the
			// dialog open. Right runs end.
			SystemDialogTask dialogTask = null;
			CommonDialogThreeButtonParam param = new CommonDialogThreeButtonParam {
				titleLabel	= getLocale("TermsOfUsTitle"),
				contentLabel = getLocale("TermsOfUsContent"),
			
				leftButton	= {
					label	= getLocale("TermsOfUsLeftButton"),
					callback = () => {
						setState(SEQ.IDLE);	// タイトルに戻す.
					},
				},
			
				centerButton = {
					label	= getLocale("TermsOfUsCenterButton"),
					callback = () => {
						// dialogTask is assigned only after param is built, so this guard covers a
						// press that arrives before the assignment.
						if(dialogTask == null) {
							return;
						}
						CommonDialogWebViewParam paramUrl = new CommonDialogWebViewParam(NetworkConfig.URL_ROOT + "static/terms.html", false, false, false);
						dialogTask.addTask(new SystemDialogTask(paramUrl));
					},
					close	= false
				},
					
				rightButton = {
					label	= getLocale("TermsOfUsRightButton"),
					callback = end,
				},
			};
			dialogTask = new SystemDialogTask(param);
			_taskQ.add(dialogTask);
			return;
		}

		// シーンへ.
		end();
	}

	private void entryReady(FSMSystem fsm) {
		entryToNext(fsm, _titleCtrl.startLoad);
	}

	private void entryTakeOver(FSMSystem fsm) {
		entryToNext(fsm, _titleCtrl.startTakeOver);
	}

	private void entryToNext(FSMSystem fsm, Task.TaskInit toNext) {
		// Callbacks are registered before the start task is queued. Reaching FINISH or leaving
		// REPAYMENT advances this machine: READY and TAKE_OVER go to GAME_START, and REPAYMENT
		// goes to IDLE. Leaving the controller's IDLE queues the loading bar.
		_titleCtrl.setEntryCallback(TitleController.STATE.FINISH,	fsm.next);
		_titleCtrl.setExitCallback(TitleController.STATE.REPAYMENT,	fsm.next);
		_titleCtrl.setExitCallback(TitleController.STATE.IDLE,		() => _ui.addDispLoadingBarTasks(_taskQ));
		// Hiding the touch screen is queued ahead of the task that calls toNext, so it runs first.
		_ui.addundispTouchScreenTasks(_taskQ);

		_taskQ.add(new Task(toNext));
	}

	private void entryGameStart(FSMSystem fsm) {
		// Moving to END first parks the machine before the section changes. Routing after that: no
		// player goes to first load, ADD_CHARACTER items go to character make, and a nonzero
		// dungeonId resumes that dungeon. Anything else goes to the world map.
		fsm.next();

		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		SectionManager sectionMng = SingletonBaseWithGameObject<SectionManager>.getInstance();
		// プレイヤーデータがまだ作成されていない場合は、ファーストロードシーンへ.
		if(player == null) {
			sectionMng.moveToFirstLoad();
			return;
		}

		// キャラクター追加アイテム取得済みならキャラメイクシーンへ.
		Dictionary<uint, AbstractItem> items = player.getItemsCurrentCharacterByEffectType(MasterItem.EFFECT_TYPE.ADD_CHARACTER);
		if(items.Count > 0) {
			sectionMng.moveToCharaMake();
			return;
		}

		DungeonPlay dungeonPlay = player.getCurrentPlayerCharacter().dungeon;
		if(dungeonPlay.dungeonId != 0) {
			sectionMng.moveToDungeon(this, dungeonPlay.dungeonId, dungeonPlay.floorId, dungeonPlay.appearId, dungeonPlay.isInvite);
		}
		else {
			sectionMng.moveToWorldMap(NetworkApiUtils.createApiWorldMapEntry(SingletonBaseWithGameObject<URLSchemeManager>.getInstance()));
		}
	}

	private void entryRepayment(FSMSystem fsm) {
		entryToNext(fsm, _titleCtrl.startRepayment);
	}

	private void exitRepayment(FSMSystem fsm) {
		// Runs when REPAYMENT is left for IDLE and hides the loading bar that entryToNext's
		// callback showed.
		_ui.addUndispLoadingBarTasks(_taskQ);
	}

	//----------------------------------------.
	// Util.
	//----------------------------------------.
	/** 現在のシーケンスを取る. */
	private SEQ getCurSeq() {
		return _fsm.getCurState<SEQ>();
	}

	/** シーケンスをセットする. */
	private void setState(SEQ seq) {
		_fsm.setState(seq);
	}

	/// <summary>
	/// データ引継ぎ済みか.
	/// </summary>
	private bool isUuidValid() {
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		Uuid uuid = dataMng.uuid.uuid;
		return uuid.isValid;
	}

	//----------------------------------------.
	// タスク.
	//----------------------------------------.
	/* ロゴアニメ.  */
	private void addLogoAnimTask(ITaskHolder tasks, System.Func<bool> isLoadedRes) {
		// When the UI has no logo players, nothing is added, not even the loading display.
		// isLoadedRes is then never polled here.
		if(!_ui.addLogoAnimTasks(tasks)) {
			return;
		}
		_ui.addDispLoadingTasks(tasks, isLoadedRes);
	}

	// リソース読み込み.
	private void addLoadResTask(ITaskHolder tasks, System.Action onEnd) {
		// Common boot loads come first, then each pack listed for the title in SCENE_PACKS, with
		// each handle kept for unloading. The last task runs onSceneStartProcess and then onEnd.
		BootApplicationUtils.addLoadResTasks(this, tasks);

		if(SectionManager.SCENE_PACKS.ContainsKey("Title")) {
			PathDef.PACK_TYPE[] packTypes = SectionManager.SCENE_PACKS["Title"] as PathDef.PACK_TYPE[];
			foreach(PathDef.PACK_TYPE packType in packTypes) {
				BootApplicationUtils.addLoadResPackTasks(tasks, packType, hdl => _resPackHdls.Add(hdl));
			}
		}

		// シーンに必要な初期化処理.
		tasks.add(new Task(() => {
			onSceneStartProcess();
			if(onEnd != null) {
				onEnd();
			}
		}));
	}

	private void addLoadSystemTasks(ITaskHolder tasks) {
		DataManager dm = SingletonBase<DataManager>.getInstance();
		// uuid取得
		//============================================================
		bool isEnd = false;
		// The task clears the guid, starts the uuid pull, and reports UPDATING until the pull's
		// callback sets isEnd.
		tasks.add(new Task(
			() => {
				dm.uuid.uuid.clearGuid();
				dm.pullUuid(() => { 
					isEnd = true;
				});
			},
			() => {
				return (isEnd) ? TaskSystem.RESULT.END : TaskSystem.RESULT.UPDATING;
			}
		));
		//============================================================
	}

	/// <summary>
	/// BootAPIの結果を待つ. 結果によって、ダウンロードボタンを表示状態に.
	/// </summary>
	private IEnumerator waitBootConnection() {
		// Polls once per frame until the first boot request reports back. Buttons are shown only
		// after a success while not in review and not past end of service; otherwise they stay
		// hidden.
		while(!_isEndTryBootApi) {
			yield return null;
		}

		if(_tryBootSucceed) {
			SystemData systemData = SingletonBase<DataManager>.getInstance().system.getData();
			if(!systemData.inReview && !systemData.isEndService) {
				_ui.dispCtrlObjs();
			}
		}
		yield break;
	}

	private void unloadResPacks() {
		ResourceManager resMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// If the resource manager is missing, the handles are kept and not cleared.
		if(resMng == null) {
			return;
		}

		foreach(IHandle hdl in _resPackHdls) {
			resMng.unloadPack(hdl);
		}
		_resPackHdls.Clear();
	}
}
