/*
 * Scene root for the first-load flow, driven each frame from Update by a four-state machine. INIT
 * queues a UUID fetch and UI setup, and once the task queue empties it advances, opening the
 * section on exit. CONFIRM shows a download prompt. Accepting jumps to LOADING, which runs a
 * TitleStartTask that records finished sequences in a bit set. The other answer jumps to END,
 * which returns to the boot title. One task queue carries work across states, and moveToNextScene
 * chooses between CharaMake and WorldMap.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * 新規製作シーンゲーム側ルート.
 */
public class FirstLoadScene: GameSceneRoot
{
	//=========================================================================
	// define
	//=========================================================================
	/**
	 * 状態.
	 */
	public enum STATE {
		/// <summary>
		/// Order here matters only through initFsm, where each state names the state that follows
		/// it.
		/// </summary>
		INIT,			//初期化
		CONFIRM,		//ダウンロード確認
		LOADING,		//ロード
		END,			//終了
	};

	//=========================================================================
	// var
	//=========================================================================
		/// Fsm
	private FSMSystem _fsm = new FSMSystem();
	/// タスクキュー
	private TaskQueue _taskQ = new TaskQueue(null, null);

	/// 終了シーケンスフラグ
	private EnumBit32<TitleStartTask.SEQ> _endSeqs = new EnumBit32<TitleStartTask.SEQ>();

	/// 初回起動か
	private bool _isStartUp;

	//=========================================================================
	// inspector
	//=========================================================================
	/// UI
	[SerializeField]
	private FirstLoadUI _ui;

	//=========================================================================
	// property
	//=========================================================================
	/**
	 * UIを受け取るカメラレイヤー定数.
	 */
	public override CameraManager.LAYER listenLayer
	{
		get{ return CameraManager.LAYER.FAR_2D; }
	}
	/**
	 * @brief アイドル中か.
	 * タスクキューが空かどうか.
	 */
	public bool isIdle
	{
		// Becomes true once every queued task has finished, including the tasks added by
		// moveToNextScene or moveToTitle.
		get{ return _taskQ.isEmpty; }
	}
	//=========================================================================
	// function
	//=========================================================================
//-----------------------------------------------------------------------------
// seaen event
//-----------------------------------------------------------------------------
	/**
	 * シーン開始時の初期化
	 * @param param	前シーンから受け取るパラメータ.
	 */
	public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
	{
		base.onSceneStartAfterUiLoaded(param);
		// The FSM is built only after the UI has loaded, because the INIT tasks call into _ui.
		initFsm();
	}

	/**
	 * シーン終了時の破棄処理.
	 */
	public override void onSceneEnd()
	{
		// Base teardown runs first, then the UI is ended.
		base.onSceneEnd();
		//UIの破棄.
		_ui.end();
	}

//-----------------------------------------------------------------------------
// function
//-----------------------------------------------------------------------------
	/// 次のシーンへ
	public void moveToNextScene()
	{
		//プロダクトリクエスト
		addProductRequestTask(_taskQ);
		//0.5秒待つ.
		_taskQ.add(new WaitTimeTask(0.5f));

		// The destination is decided when this task runs, after the product request and the
		// half-second wait, not when moveToNextScene is called.
		_taskQ.add(new Task(()=> {
			//編成までいるか.
			bool isFormation										= _isStartUp;
			SectionManager.SectionParam nextSectionParams			= new SectionManager.SectionParam();
			string nextSceneName									= "CharaMake";
			// pullParams is never filled in, so it is always set to null below.
			DataManager.PullParam[] nextSceneNetworkRequestParams	= null;

			//編成までいらないか判定する.
			if(!isFormation) {
				Player mine	= SingletonBase<DataManager>.getInstance().player.getMine();
				// CharaMake stays the target only when there is no local save data and the player
				// is either absent or has zero enabled characters. For example, no save and 0
				// characters leads to CharaMake, while a save file alone leads to WorldMap.
				isFormation	= !(SingletonBaseWithGameObject<LocalSaveDataManager>.getInstance().isExistsSaveData(DataManager.saveDataPath)
								|| (mine != null && mine.getEnableCharaCount() != 0));
			}

			//編成がいらない場合.
			if(!isFormation) {
				// Going to WorldMap also sets a world-map entry API, built from the URL scheme
				// manager.
				nextSectionParams.networkApi = NetworkApiUtils.createApiWorldMapEntry(SingletonBaseWithGameObject<URLSchemeManager>.getInstance());
				nextSceneName = "WorldMap";
			}

			nextSectionParams.pullParams = nextSceneNetworkRequestParams;
			nextSectionParams.nextSceneName = nextSceneName;
			// The CAPTURE fade type is set on the manager just before the section move.
			SingletonBaseWithGameObject<SectionManager>.getInstance().setFadeType(SectionManager.FADE_TYPE.CAPTURE);
			SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection(nextSectionParams);
		}));
	}

	/**
	 * タイトル開始処理で待機する状態のタスクを作成する.
	 */
	public ITask getWaitStateTask(TitleStartTask.SEQ state) {
		// The task has no init step. It waits until the TitleStartTask callback from entryLoading
		// has raised the given sequence's bit.
		return new Task(null, () => _endSeqs.isUp(state) ? TaskSystem.RESULT.NEXT : TaskSystem.RESULT.WAIT );
	}

	/**
	 * 初期化.
	 */
	protected override void Start() {
		base.Start();
		Sys.assert(_ui != null, "ui is null.");
	}

	/**
	 * 更新処理.
	 */
	protected override void Update() {
		base.Update();

		// Runs the current state's execute every frame. States that run tasks advance through
		// executeTaskQ.
		_fsm.execute();
	}

	/**
	 * FSM初期化.
	 */
	private void initFsm() {
		// Each LinkedState names the state that fsm.next() moves to. END links to itself, so the
		// machine stays there.
		_fsm.init(
			new Dictionary<STATE, FSMSystem.LinkedState<STATE>>() {
				{	STATE.INIT,
					new FSMSystem.LinkedState<STATE>(
						new FSMState( entryInit, executeInit, exitInit ),
						STATE.CONFIRM)
				},
				{	STATE.CONFIRM,
					new FSMSystem.LinkedState<STATE>(
						new FSMState( entryConfirm, executeConfirm, exitConfirm ),
						STATE.LOADING)
				},
				{	STATE.LOADING,
					new FSMSystem.LinkedState<STATE>(
						new FSMState( entryLoading, executeLoading, exitLoading ),
						STATE.END)
				},
				{	STATE.END,
					new FSMSystem.LinkedState<STATE>(
						new FSMState( entryEnd, executeEnd, exitEnd ),
						STATE.END)
				},
			});
	}

	/// 状態の初期化の開始
	private void entryInit(FSMSystem fsm) {
		//uuidの取得
		DataManager dm = SingletonBase<DataManager>.getInstance();

		//uuid取得完了までUIを破棄しないようにする.
		{
			// Both lambdas capture isEnd. The init lambda starts the fetch, and the check lambda
			// waits until its callback sets the flag.
			bool isEnd = false;
			_taskQ.add(new Task(
				()=>{
					isEnd = false;
					//UUID取得.
					dm.pullUuid(()=> {
						isEnd = true;
					});
				},
				()=> {
					return isEnd ? TaskSystem.RESULT.NEXT : TaskSystem.RESULT.WAIT;
				}
			));
		}

		//UIの初期化
		_taskQ.add(new Task(
			()=>{
				//uuid取得.
				Uuid uuid = dm.uuid.uuid;
				// An invalid UUID marks a first start-up, which later makes moveToNextScene go to
				// CharaMake regardless of save data.
				_isStartUp = !uuid.isValid;
				
				//UUIDの情報を破棄する.
				_ui.init(this, _isStartUp);
				// The GUID is cleared only after the UI has been initialized with the start-up
				// flag.
				uuid.clearGuid();
			},
			()=> {
				// INIT cannot finish until the UI reports it has loaded, so the fade-in in
				// exitInit starts only after that.
				return _ui.isLoaded() ? TaskSystem.RESULT.NEXT : TaskSystem.RESULT.WAIT;
			}
		));
	}
	
	/// 状態の初期化の実行
	private FSMSystem.ACTION executeInit(FSMSystem fsm) {
		return executeTaskQ(fsm);
	}

	/// 状態の初期化の終了
	private void exitInit(FSMSystem fsm) {
		//フェードイン開始.
		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
	}

	/// ダウンロード確認の開始
	private void entryConfirm(FSMSystem fsm) {
		// CONFIRM waits on the user. executeConfirm always returns NONE, so only these two
		// callbacks change the state.
		_ui.confirmDownload(startLoading, moveToTitle);
	}

	/// ダウンロード確認の実行
	private FSMSystem.ACTION executeConfirm(FSMSystem fsm) {
		return FSMSystem.ACTION.NONE;
	}

	/// ダウンロード確認の終了
	private void exitConfirm(FSMSystem fsm) {
	}

	/// ロードの初期化の開始
	private void entryLoading(FSMSystem fsm) {
			// Each finished sequence is raised in _endSeqs, which getWaitStateTask polls. Progress
			// is forwarded to the UI.
			_taskQ.add(new TitleStartTask(
									initLoading, 
									endLoading, 
									TitleStartTask.MODE.FIRST,
									_ui.receiveProgress, null, 
									(TitleStartTask.SEQ s) => _endSeqs.up(s) ));
	}

	/// ロードの初期化の実行
	private FSMSystem.ACTION executeLoading(FSMSystem fsm) {
		return executeTaskQ(fsm);		
	}

	/// ロードの初期化の終了
	private void exitLoading(FSMSystem fsm) {
	}

	/// 状態の終了処理の開始
	private void entryEnd(FSMSystem fsm) {
	}

	/// 状態の終了処理の実行
	private FSMSystem.ACTION executeEnd(FSMSystem fsm) {
		// END never advances, but it keeps running the queue so that tasks added by moveToTitle or
		// moveToNextScene still execute.
		_taskQ.execute();
		return FSMSystem.ACTION.NONE;
	}

	/// 状態の終了処理
	private void exitEnd(FSMSystem fsm) {
	}

	/// タスクキューを実行して執行中なら次に進む
	private FSMSystem.ACTION executeTaskQ(FSMSystem fsm) {
		// The state is held while any task remains. On the first frame the queue is empty,
		// fsm.next() moves to the linked state.
		_taskQ.execute();
		if(_taskQ.isEmpty) {
			fsm.next();
			return FSMSystem.ACTION.NEXT;
		}
		return FSMSystem.ACTION.NONE;
	}
	
	/// ロードの初期化
	private void initLoading() {
		_ui.onStartLoading();
	}

	/// ロード終了
	private void endLoading() {
		_ui.onEndLoading();
	}

	//課金関係
	private void addProductRequestTask(TaskQueue taskQ) {
		// Products are registered only when buying is enabled. This runs when the queue reaches
		// the task, ahead of the half-second wait in moveToNextScene.
		var initFunc = new Task.TaskInit(
			()=> {
				//課金処理の取得
				BillingManager billingMgr = SingletonBaseWithGameObject<BillingManager>.getInstance();
				//課金を行えない環境での動作の場合は処理を行わない
				if( !billingMgr.enabledBuy )
				{
					return;
				}
				//呼び出し用プレイヤー情報の取得
				Player player = SingletonBase<DataManager>.getInstance().player.getMine();
				//マスタの情報を作成
				DataManager dm = SingletonBase<DataManager>.getInstance();
				List<AbstractData> masterDatas = dm.masterProduct.getDatas();
				// The master product list is copied into a typed array for the billing manager.
				MasterProduct[] masterProducts = new MasterProduct[ masterDatas.Count ];
				for( int i = 0; i < masterDatas.Count; i++ )
				{
					masterProducts[ i ] = masterDatas[ i ] as MasterProduct;
				}
				//コールバックの設定
				billingMgr.setCallback(BillingReceiver.Response.FINISH_RESTORE, null );
				//処理未完了商品リストの取得がストアの処理より後に実装されている環境の場合
				//処理が終了した時に処理未完了商品を完了させる処理をする様にする
				billingMgr.setCallback(BillingReceiver.Response.FAILED_INIT,()=>{
					// Buying is rechecked when the callback fires. If it is still enabled,
					// finishBuy is called for every master product id.
					if( !billingMgr.enabledBuy )
					{
						return;
					}
					foreach( MasterProduct product in masterProducts )
					{
						billingMgr.finishBuy(product.productId);
					}
				});
				//商品情報の初期化
				billingMgr.initProducts( masterProducts, player.publicKey );
			});
		taskQ.add( new Task( initFunc, null, null ) );
	}

	/// ロードへ
	private void startLoading() {
		// Called from the download prompt's accept path. setState jumps straight to LOADING rather
		// than going through fsm.next().
		_fsm.setState<STATE>(STATE.LOADING);
	}

	/// 終了
	private void moveToTitle() {
		// Switching to END first keeps the queue running through executeEnd. The two tasks below
		// then run in order: wait for the section fade to finish, then move to BootTitle without
		// saving.
		_fsm.setState<STATE>(STATE.END);

		SectionManager sMgr = SingletonBaseWithGameObject<SectionManager>.getInstance();
		//フェードが終わるまで待つ.
		_taskQ.add(new Task(null,
			()=> {
				return sMgr.isExecuting ? TaskSystem.RESULT.WAIT : TaskSystem.RESULT.NEXT;
			}));
			
		//タイトルへ移動する.
		_taskQ.add(new Task(()=>{
			SectionManager.SectionParam param	= new SectionManager.SectionParam();
			param.isSave						= false;
			param.nextSceneName					= "BootTitle";
			SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection(param);
		}));

	}
}
