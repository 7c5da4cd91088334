/*
 * Runs screen transitions between scenes as a state machine that Update advances once per frame. A
 * move request is queued by moveSection; the machine then runs the fade-out, takes the request
 * from the queue, optionally pulls data, sends the move's network request beside the scene swap,
 * loads or unloads dungeon and floor packs, and finally plays the in effect once openSection is
 * called. Requests that arrive during a transition wait in _paramQ and are picked up at
 * WAIT_PARAM, OPEN_SECTION or CHECK_PARAM without going back to IDLE. Pack handles are kept per
 * scene, with a stack for PUSH and POP moves. Dungeon and floor pack names are remembered across
 * moves so they can be unloaded when play leaves the game scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//
// セクション間の画面遷移を管理するクラス
//
public class SectionManager : SingletonBaseWithGameObject<SectionManager> {
	//==========================================================================
	// public structs
	//============================================================
	// セクション遷移時のパラメータ
	public class SectionParam {
		/// <summary>
		/// Settings of one queued move. moveTo fills every field except sceneParam, which stays
		/// null unless a caller builds the object itself and passes it to moveSection.
		/// </summary>
		private string _nextSceneName = string.Empty;
		public string nextSceneName {
			get { return _nextSceneName; }
			set { _nextSceneName = value; }
		}
		private AbstractNetworkApi _networkApi = null;
		public AbstractNetworkApi networkApi {
			get { return _networkApi; }
			set { _networkApi = value; }
		}
		/// <summary>
		/// When non-null, execPullData asks DataManager to pull these before the scene swap, and a
		/// failed pull drops the move.
		/// </summary>
		private DataManager.PullParam[] _pullParams = null;
		public DataManager.PullParam[] pullParams {
			get { return _pullParams; }
			set { _pullParams = value; }
		}
		/// <summary>
		/// Called in the first change-scene task, after the old scene is destroyed on REPLACE and
		/// POP, and before the optional save and the new scene load.
		/// </summary>
		private Action _onSwitch = null;
		public Action onSwitch {
			get { return _onSwitch;	}
			set { _onSwitch = value; }
		}
		/// <summary>
		/// When true, DataManager.save runs after onSwitch, and that task waits for the save's
		/// completion callback.
		/// </summary>
		private bool _isSave = false;
		public bool isSave {
			get { return _isSave; }
			set { _isSave = value; }
		}
		/// <summary>
		/// Passed to SceneManager.startCurScene in POST_CONNECT on every move except POP.
		/// </summary>
		private AbstractSceneParam _sceneParam = null;
		public AbstractSceneParam sceneParam {
			get { return _sceneParam; }
			set { _sceneParam = value; }
		}
		private MOVE_TYPE _moveType = MOVE_TYPE.REPLACE;
		public MOVE_TYPE moveType {
			get { return _moveType; }
			set { _moveType = value; }
		}

	}

	//==========================================================================
	// public enums
	//============================================================
	// 進行状態
	public enum STATE {
		//--------------------------------------------------------
		IDLE = 0,		// 待機中
		//--------------------------------------------------------
		FADE_OUT,		// フェードアウト
		WAIT_PARAM,		// パラメータ待ち
		PULL_DATA,		// データ取得
		CHANGE_SCENE,	// シーン切り替え
		CONNECT_RESULT,	// 通信結果後
		POST_CONNECT,	// 通信後処理
		OPEN_SECTION,	// 遷移を終了
		CHECK_PARAM,	// パラメータチェック
		//--------------------------------------------------------
	}

	// 遷移タイプ
	public enum FADE_TYPE {
		/// <summary>
		/// Cast to int, these are the keys into _outResHdls and _inResHdls, so each fade type picks
		/// its own pair of out and in effect resources.
		/// </summary>
		CAPTURE,
		BLACK_FADE,
	}

	// 呼び出し方
	public enum MOVE_TYPE {
		/// <summary>
		/// REPLACE ends all scenes and releases all held pack handles; PUSH keeps them underneath;
		/// POP ends only the top scene and returns to the one below.
		/// </summary>
		REPLACE,
		PUSH,
		POP,
	}

	//==========================================================================
	// public consts
	//============================================================
	// 強制的にIN_APPとなるシーン定義リスト
	public static readonly Hashtable IN_APP_SCENES = new Hashtable {
		{"Title", null},
		{"FirstLoad", null}
	};

	// オートロード不可なシーンの定義リスト
	// ここに含まれるシーンはAwake()タイミング以外で呼び出すことはできないので、
	// 直接手動でロードをする
	// (Awake()でのロードが必要なパック等を指定するようになっています)
	public static readonly Hashtable AUTO_LOAD_INVALID_SCENES = new Hashtable {
		{"Title", null}
	};

	// シーンごとのロードパックリスト
	public static readonly Hashtable SCENE_PACKS = new Hashtable {
		{"Title", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.FONT,
			PathDef.PACK_TYPE.ABSOLUTE
		}},

		{"FirstLoad", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.FONT,
			PathDef.PACK_TYPE.FIRST_LOAD
		}},

		{"BootTitle", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.FONT,
			PathDef.PACK_TYPE.ABSOLUTE
		}},

		{"Avatar", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.AVATAR
		}},

		{"Binder", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.BINDER
		}},

		{"CharaMake", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.CHARAMAKE_ENVIRONMENT,
			PathDef.PACK_TYPE.CHARAMAKE
		}},

		{"DeckEdit", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.DECK_EDIT
		}},

		{"LostArchive", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.LOST_ARCHIVE_ENVIRONMENT,
			PathDef.PACK_TYPE.LOST_ARCHIVE,
		}},
		
		{"GameMain", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.GAME_MAIN_ENVIRONMENT,
			PathDef.PACK_TYPE.GAME_MAIN
		}},

		{"Battle", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.GAME_MAIN_ENVIRONMENT,
			PathDef.PACK_TYPE.GAME_MAIN
		}},

		{"PublicViewing", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.GAME_MAIN_ENVIRONMENT,
			PathDef.PACK_TYPE.GAME_MAIN
		}},
		{"Tutorial", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.GAME_MAIN_ENVIRONMENT,
			PathDef.PACK_TYPE.GAME_MAIN
		}},

		{"RankersUnionBase", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.RANKERS_UNION_ENVIRONMENT,
			PathDef.PACK_TYPE.RANKERS_UNION,
		}},

		{"RankingBoard", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.RANKING_BOARD_ENVIRONMENT,
			PathDef.PACK_TYPE.RANKING_BOARD,
		}},
		{"StaffRoll", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.STAFF_ROLL
		}},

		{"WorldMap", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.WORLD_MAP_ENVIRONMENT,
			PathDef.PACK_TYPE.WORLD_MAP
		}},

		{"Gacha", new PathDef.PACK_TYPE[] {
			PathDef.PACK_TYPE.CORE,
			PathDef.PACK_TYPE.COMMON,
			PathDef.PACK_TYPE.LOGO,
			PathDef.PACK_TYPE.GACHA
		}},

	};
	//==========================================================================
	// private members
	//============================================================
	private TaskFSM _taskFsm = new TaskFSM();
	/// <summary>
	/// The move being carried out. It is taken from _paramQ in WAIT_PARAM and read by every later
	/// step until the next dequeue.
	/// </summary>
	private SectionParam _param = null;
	/// <summary>
	/// Moves queued by moveSection. A move queued during a transition makes OPEN_SECTION jump back
	/// to WAIT_PARAM, or makes CHECK_PARAM restart at FADE_OUT.
	/// </summary>
	private Queue<SectionParam> _paramQ = new Queue<SectionParam>();
	/// <summary>
	/// Pack handles loaded for the top scene, or null when none are held; they are released in
	/// reverse load order.
	/// </summary>
	private List<IHandle> _curSceneAssetHdls = null;
	/// <summary>
	/// Keyed by (int)FADE_TYPE; the first registration for a type wins.
	/// </summary>
	private Hashtable _outResHdls = new Hashtable();
	private Hashtable _inResHdls = new Hashtable();
	/// <summary>
	/// Handle of the running out effect. It is set in FADE_OUT and cleared when OPEN_SECTION stops
	/// it, and while it is set FADE_OUT emits no second effect.
	/// </summary>
	private IHandle _outEffHdl = null;
	/// <summary>
	/// The in effect instance, created when the out effect ends and cleared when its own
	/// ScreenEffect ends in OPEN_SECTION.
	/// </summary>
	private GameObject _inEffObj = null;
	/// <summary>
	/// Name of the scene being left, set in the first change-scene task only when a scene is
	/// current; addPostConnectTasks reads it to choose which packs to load or unload.
	/// </summary>
	private string _prevSceneName = string.Empty;
	/// <summary>
	/// Dungeon pack directories and floor resource name recorded for the current dungeon. An empty
	/// string means there is nothing of that kind to unload.
	/// </summary>
	private string _curDungeonEnvDir = string.Empty;
	private string _curDungeonAdditive2DDir = string.Empty;
	private string _curDungeonAdditive3DDir = string.Empty;
	private string _curFloorResourceName = string.Empty;
	/// <summary>
	/// Set by the network API's fail callback, then checked and reset in CONNECT_RESULT.
	/// </summary>
	private bool _failedConnect = false;
	/// <summary>
	/// Set by openSection, and OPEN_SECTION waits for it. WAIT_PARAM resets it, so a call made
	/// before the move is dequeued cannot open the new scene early.
	/// </summary>
	private bool _enableOpenSection = false;
	/// <summary>
	/// Read when FADE_OUT and its callbacks run, not when the move is queued. Moves that never call
	/// setFadeType, such as moveToTitle, reuse whatever type was set last.
	/// </summary>
	private FADE_TYPE _curFadeType = FADE_TYPE.CAPTURE;
	/// <summary>
	/// Packs loaded by this move's post-request tasks. The scene-start task starts the scene only
	/// once ResourceManager reports all of them as loaded successfully.
	/// </summary>
	private List<ResourceManagerExtension.PackTypeWithPostfix> 
		_curLoadResources = new List<ResourceManagerExtension.PackTypeWithPostfix>();
	/// <summary>
	/// Handle lists of scenes kept underneath by PUSH moves. POP restores the top list, and REPLACE
	/// releases every list.
	/// </summary>
	private Stack<List<IHandle>> _sceneAssetHdlsStack = new Stack<List<IHandle>>();

	//==========================================================================
	// public properties
	//============================================================
	public string prevSceneName {
		get { return _prevSceneName; }
	}

	/// <summary>
	/// True in every state but IDLE, including while the machine waits in WAIT_PARAM for a move or
	/// in OPEN_SECTION for openSection.
	/// </summary>
	public bool isExecuting {
		get {
			var state = _taskFsm.getCurState<STATE>();
			return state != STATE.IDLE;
		}
	}

	//==========================================================================
	// public methods
	//============================================================
	public void moveSection(SectionParam param) {
		// Only an idle machine is started here. A running one picks up the queued move at a later
		// step.
		_paramQ.Enqueue(param);
		
		var curState = _taskFsm.getCurState<STATE>();
		if (curState == STATE.IDLE) {
			_taskFsm.setNextState(STATE.FADE_OUT);
		}
	}

	public void openSection() {
		// Lets OPEN_SECTION finish the transition. A call made before WAIT_PARAM dequeues the move
		// is discarded there.
		_enableOpenSection = true;
	}

	//==========================================================================
	// public move methods
	//============================================================
	// タイトルへ
	public void moveToTitle() {
		// This move and the next two set no fade type, and carry no request, data pull or save.
		moveTo("Title", null, null, null, false, MOVE_TYPE.REPLACE);
	}

	// ファーストロードへ
	public void moveToFirstLoad() {
		moveTo("FirstLoad", null, null, null, false, MOVE_TYPE.REPLACE);
	}

	// ブートタイトルへ
	public void moveToBootTitle() {
		moveTo("BootTitle", null, null, null, false, MOVE_TYPE.REPLACE);
	}

	// キャラメイクへ
	public void moveToCharaMake(
		AbstractNetworkApi networkApi = null,
		Action onSwitch = null,
		FADE_TYPE fadeType = FADE_TYPE.CAPTURE,
		DataManager.PullParam[] pullParams = null
	) {
		// The fade type is shared state, and execFadeOut and its end callback read it only when
		// they run. A call made while another transition is under way can therefore change which
		// in effect that transition shows.
		setFadeType(fadeType);
		moveTo("CharaMake", networkApi, onSwitch, pullParams, false, MOVE_TYPE.REPLACE);
	}

	// ワールドマップへ
	public void moveToWorldMap(
		AbstractNetworkApi networkApi = null,
		Action onSwitch = null,
		DataManager.PullParam[] pullParams = null,
		FADE_TYPE fadeType = FADE_TYPE.CAPTURE,
		bool isSave = false
	) {
		setFadeType(fadeType);
		moveTo("WorldMap", networkApi, onSwitch, pullParams, isSave, MOVE_TYPE.REPLACE);
	}

	// ダンジョンへ(エントリー通信をしてローディング画面から)
	// connected: the entry request has already been made by the caller.
	public void moveToDungeon(
		GameSceneRoot scene,
		uint dungeonId,
		uint floorId,
		uint appearId,
		bool invite = false,
		bool connected = false,
		bool initEnabled = true,
		bool isContinue = false
	) {
		initMoveToGameMain(scene, dungeonId, isContinue, initEnabled);
		// With connected set, a null API is passed, so the move sends no request; otherwise a
		// NetworkApiDungeonEntry is built from the ids.
		if (connected) {
			moveToGameMain(true, dungeonId, floorId, null);
		} else {
			moveToGameMain(true, dungeonId, floorId, appearId, invite, isContinue);
		}
	}

	// ゲームメインへの遷移準備(エントリー通信の前に呼ぶ)
	// The move into a dungeon always goes with the capture fade; initEnabled false leaves the
	// current setting. The scene is the one the move starts from; the dungeon is the player's
	// challenged one from then on (LostArchive lists those).
	public void initMoveToGameMain(GameSceneRoot scene, uint dungeonId, bool isContinue, bool initEnabled) {
		SingletonBase<DataManager>.getInstance().player.getMine().addChallengedDungeonID(dungeonId);
		if (!initEnabled) {
			return;
		}
		setFadeType(FADE_TYPE.CAPTURE);
	}

	// ゲームメインへ(ダンジョンのエントリー通信付き)
	// isLoading: through the LoadingGameMain scene, which then moves on to the game main.
	public void moveToGameMain(
		bool isLoading,
		uint dungeonId,
		uint floorId,
		uint appearId,
		bool invite,
		bool isContinue,
		Action onSwitch = null,
		bool isSave = false
	) {
		// The request is sent during CHANGE_SCENE, and if its fail callback fires, CONNECT_RESULT
		// drops the move.
		var api = new NetworkApiDungeonEntry();
		api.dungeonId = dungeonId;
		api.floorId = floorId;
		api.appearId = appearId;
		api.invite = invite;
		api.isContinue = isContinue;
		moveToGameMain(isLoading, dungeonId, floorId, api, onSwitch, isSave);
	}

	// ゲームメインへ(通信は指定のもの)
	// The game main opens on the player's current dungeon and floor (dungeonId, floorId), which
	// the scenes read from the player's data.
	public void moveToGameMain(
		bool isLoading,
		uint dungeonId,
		uint floorId,
		AbstractNetworkApi networkApi,
		Action onSwitch = null,
		bool isSave = false,
		MOVE_TYPE moveType = MOVE_TYPE.REPLACE
	) {
		setFadeType(FADE_TYPE.CAPTURE);
		// With isLoading true the move goes to LoadingGameMain, which makes addPostConnectTasks
		// swap dungeon packs; with false it goes to GameMain, a game-start scene.
		moveTo(isLoading ? "LoadingGameMain" : "GameMain", networkApi, onSwitch, null, isSave, moveType);
	}

	// 観戦へ
	// isEntry: sends the public viewing entry request with the move.
	public void moveToPublicViewing(
		bool isLoading,
		uint dungeonId,
		uint floorId,
		uint appearId,
		Action onSwitch = null,
		bool isSave = false,
		bool isEntry = true
	) {
		// With isEntry false the API stays null and the move sends no request.
		NetworkApiHeroDungeonPublicViewingEntry api = null;
		if (isEntry) {
			api = new NetworkApiHeroDungeonPublicViewingEntry();
			api.dungeonId = dungeonId;
			api.floorId = floorId;
			api.appearId = appearId;
		}
		setFadeType(FADE_TYPE.CAPTURE);
		// Going to PublicViewing directly counts as a game start in addPostConnectTasks, so the
		// field BGM and the floor packs are set there.
		moveTo(isLoading ? "LoadingGameMain" : "PublicViewing", api, onSwitch, null, isSave, MOVE_TYPE.REPLACE);
	}

	//==========================================================================
	// public affecter
	//============================================================
	// 遷移タイプ設定
	public void setFadeType(FADE_TYPE type) {
		_curFadeType = type;
	}
	
	// 遷移リソース登録
	public void setOutResHdl(FADE_TYPE type, IHandle hdl) {
		// A second registration for the same type is ignored, so the first handle stays.
		int typeValue = (int)type;
		if (_outResHdls.ContainsKey(typeValue)) {
			return;
		}
		_outResHdls.Add(typeValue, hdl);
	}
	
	// 遷移リソース取得
	public IHandle getOutResHdl(FADE_TYPE type) {
		// Returns null for an unregistered type, and execFadeOut then skips the out effect.
		int typeValue = (int)type;
		if (!_outResHdls.ContainsKey(typeValue)) {
			return null;
		}
		return _outResHdls[typeValue] as IHandle;
	}

	// ロード画面リソース登録
	public void setInResHdl(FADE_TYPE type, IHandle hdl) {
		// Like the out handles, the first registration per type wins.
		int typeValue = (int)type;
		if (_inResHdls.ContainsKey(typeValue)) {
			return;
		}
		_inResHdls.Add(typeValue, hdl);
	}
	
	// ロード画面リソース取得
	public IHandle getInResHdl(FADE_TYPE type) {
		// The handle looked up here when the out effect ends; null when the type was never
		// registered.
		int typeValue = (int)type;
		if (!_inResHdls.ContainsKey(typeValue)) {
			return null;
		}
		return _inResHdls[typeValue] as IHandle;
	}

	//==========================================================================
	// private methods
	//============================================================
	private void moveTo(
		string sceneName,
		AbstractNetworkApi networkApi,
		Action onSwitch,
		DataManager.PullParam[] pullParams,
		bool isSave,
		MOVE_TYPE moveType
	) {
		// Every moveTo helper ends here. sceneParam is left null and the move is queued like any
		// other.
		var param = new SectionParam();
		param.nextSceneName = sceneName;
		param.networkApi = networkApi;
		param.onSwitch = onSwitch;
		param.pullParams = pullParams;
		param.isSave = isSave;
		param.moveType = moveType;
		moveSection(param);
	}

	private void Awake() {
		// Each state gets its per-frame handler as the middle FSMState delegate; IDLE has no state
		// object.
		_taskFsm.init(new Dictionary<STATE, FSMState>{
			{STATE.IDLE, null},
			{STATE.FADE_OUT, new FSMState(null, execFadeOut, null)},
			{STATE.WAIT_PARAM, new FSMState(null, execWaitParam, null)},
			{STATE.PULL_DATA, new FSMState(null, execPullData, null)},
			{STATE.CHANGE_SCENE, new FSMState(null, execChangeScene, null)},
			{STATE.CONNECT_RESULT, new FSMState(null, execConnectResult, null)},
			{STATE.POST_CONNECT, new FSMState(null, execPostConnect, null)},
			{STATE.OPEN_SECTION, new FSMState(null, execOpenSection, null)},
			{STATE.CHECK_PARAM, new FSMState(null, execCheckParam, null)}
		});
		// Starts idle, so the first moveSection call begins a transition.
		_taskFsm.setNextState(STATE.IDLE);
	}

	private void Update() {
		// Drives the machine once per frame, so no transition step runs without this.
		_taskFsm.execute();
	}

	private FSMSystem.ACTION execFadeOut(TaskFSM fsm) {
		// The machine moves on before anything else is checked. With no out resource registered,
		// or an out effect still up from an earlier move, it simply continues.
		fsm.next();
		
		if (getOutResHdl(_curFadeType) == null || _outEffHdl != null) {
			return FSMSystem.ACTION.NONE;
		}

		bool isEnd = false;
		fsm.add(new Task(
			delegate() {
				isEnd = false;

				// Emits the out effect under this object. When its ScreenEffect ends, the in
				// effect for the same fade type is instantiated, and only then does the task
				// report success.
				var outObj = SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<GameObject>(getOutResHdl(_curFadeType));
				_outEffHdl = SingletonBaseWithGameObject<EffectManager>.getInstance().emit(
					outObj,
					this.transform,
					delegate(AbstractEffect eff) {
						var se = eff.GetComponent<ScreenEffect>();
						Sys.assert(se != null, "out eff is not added ScreenEffect.");

						se.setOnEnd(delegate() {
							// _curFadeType is read again here, when the out effect ends, not when
							// it started.
							var inHdl = getInResHdl(_curFadeType);
							var inObj = SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<GameObject>(inHdl);
							_inEffObj = GameObject.Instantiate(inObj) as GameObject;
							_inEffObj.transform.parent = this.transform;

							isEnd = true;
						});
					},
					null,
					null,
					0.0f
				);
			},
			delegate() {
				return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
			},
			null
		));

		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execWaitParam(TaskFSM fsm) {
		// The machine stays here each frame until a move is queued; failed pulls and failed
		// requests also send it back here.
		if (_paramQ.Count <= 0) {
			return FSMSystem.ACTION.NONE;
		}

		_param = _paramQ.Dequeue();
		_enableOpenSection = false;
		fsm.next();

		// Title and FirstLoad are shown without the system loading overlay; every other scene
		// shows it until OPEN_SECTION ends it.
		if (!IN_APP_SCENES.ContainsKey(_param.nextSceneName)) {
			var mgr = SingletonBaseWithGameObject<OverlayManager>.getInstance();
			mgr.dispSystemLoading();
		}

		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execPullData(TaskFSM fsm) {
		fsm.next();

		// With no pull requested there is nothing to wait for.
		if (_param.pullParams == null) {
			return FSMSystem.ACTION.NONE;
		}

		bool isEnd = false;
		fsm.add(new Task(
			delegate() {
				var dataMgr = SingletonBase<DataManager>.getInstance();
				dataMgr.pull(
					delegate(bool successed) {
						if (!successed) {
							// とりあえず通信のリダイレクトでエラーにしておく
							ErrorManager.ERROR
								errCode = ErrorManager.ERROR.REDIRECT_WITH_ERROR;
							var mgr = SingletonBase<ErrorManager>.getInstance();
							mgr.error(errCode);

							// 処理を待機状態に戻す
							fsm.setNextState(STATE.WAIT_PARAM);
						}
						// Set on both outcomes so the task stops polling.
						isEnd = true;
					},
					null,
					_param.pullParams
				);
			},
			delegate() {
				return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
			},
			null
		));

		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execChangeScene(TaskFSM fsm) {
		fsm.next();

		// The network request and the scene swap each get their own TaskQueue, and both are held
		// by one TaskSystem added to the machine.
		var tasks = new TaskSystem();

		// ネットワーク関連の処理
		var netTasks = new TaskSystem.Tasks();
		// No network queue is added when the move carries no API.
		if (addNetworkTasks(netTasks)) {
			var netTaskQ = new TaskQueue();
			netTaskQ.add(netTasks);

			tasks.add(netTaskQ);
		}

		// シーン遷移の処理
		var changeSceneTasks = new TaskSystem.Tasks();
		if (addChangeSceneTasks(changeSceneTasks)) {
			var taskQ = new TaskQueue();
			taskQ.add(changeSceneTasks);

			tasks.add(taskQ);
		}

		fsm.add(tasks);

		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execConnectResult(TaskFSM fsm) {
		// A failed request drops this move. The flag is reset for the next move, and the machine
		// waits for another queued move.
		if (_failedConnect) {
			_failedConnect = false;
			fsm.setNextState(STATE.WAIT_PARAM);
			return FSMSystem.ACTION.NONE;
		}

		fsm.next();

		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execPostConnect(TaskFSM fsm) {
		fsm.next();

		// 共通通信後処理
		var tasks = new TaskSystem.Tasks();
		// _prevSceneName was set in the change-scene task, so both names describe this move.
		addPostConnectTasks(tasks, _prevSceneName, _param.nextSceneName);
		
		// 通信後のサウンドの後始末
		tasks.Add(
			new Task(
				delegate() {
					var soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
					soundMgr.stopAllSE(); // SEはここで片付ける
					soundMgr.cleanAllVoice(); // VOICEもここで片付ける
				},
				null,
				null
			)
		);

		// シーンの開始処理
		tasks.Add(
			new Task(
				delegate() {
					// 遷移パラメータがキューに残っている場合は処理を次回に持ち越す
					if (_paramQ.Count > 0) {
						return;
					}

					// 通信後にロードされるリソースを待つ
					var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
					// An empty list means the move loaded no post-request packs, so the scene can
					// start straight away.
					if (_curLoadResources.Count > 0 &&
						!resMgr.isSuccessLoadPacks(_curLoadResources.ToArray())) {
						return;
					}

					// シーンの切り替え
					var sceneMgr = SingletonBaseWithGameObject<SceneManager>.getInstance();
					// POP returns to the scene below, which a PUSH left loaded. Other moves start
					// the scene loaded in CHANGE_SCENE, passing the move's sceneParam.
					if (_param.moveType == MOVE_TYPE.POP) {
						sceneMgr.pop();
					} else {
						sceneMgr.startCurScene(_param.sceneParam);
						// シーン遷移履歴に追加
						SmartBeat.SmartBeat.leaveBreadcrumb("Start Scene : " + sceneMgr.getCurSceneName());
					}
				},
				null,
				null
			)
		);

		fsm.add(tasks);

		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execOpenSection(TaskFSM fsm) {
		// A newer queued move skips opening this section and goes straight back to WAIT_PARAM. The
		// out effect then stays up, and FADE_OUT is not run again for that move.
		if (_paramQ.Count > 0) {
			fsm.setNextState(STATE.WAIT_PARAM);
			return FSMSystem.ACTION.NONE;
		}

		// Waits each frame until openSection is called.
		if (!_enableOpenSection) {
			return FSMSystem.ACTION.NONE;
		}
		_enableOpenSection = false;

		fsm.next();

		bool isEnd = false;
		fsm.add(new Task(
			delegate() {
				if (_outEffHdl != null) {
					// Clearing the handle lets the next FADE_OUT emit a new out effect.
					SingletonBaseWithGameObject<EffectManager>.getInstance().stopEmit(_outEffHdl);
					_outEffHdl = null;
				}

				var overlayMgr = SingletonBaseWithGameObject<OverlayManager>.getInstance();
				overlayMgr.endSystemLoading();

				// With no in effect (no resources registered or it was never created) the
				// transition finishes at once.
				if (_inEffObj == null) {
					isEnd = true;
					return;
				}

				var se = _inEffObj.GetComponent<ScreenEffect>();
				Sys.assert(se != null, "se is not added ScreenEffect.");
				se.setOnEnd(delegate(){
					_inEffObj = null;
					isEnd = true;
				});
				se.emit();

			},
			delegate() {
				return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
			},
			null
		));

		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION execCheckParam(TaskFSM fsm) {
		fsm.add(new Task(
			delegate() {
				// パラメータキューにパラメータが存在していた場合は、
				// そのパラメータの処理を次タスクで行う
				if (_paramQ.Count > 0) {
					// A move queued during the in effect starts a fresh cycle, fade-out included;
					// otherwise the machine goes idle.
					fsm.setNextState(STATE.FADE_OUT);
					return;
				}

				_paramQ.Clear();
				fsm.setNextState(STATE.IDLE);
			},
			null,
			null
		));

		return FSMSystem.ACTION.NONE;
	}

	private bool addNetworkTasks(TaskSystem.Tasks dst) {
		// Returning false makes execChangeScene add no network queue.
		if (_param.networkApi == null) {
			return false;
		}

		bool isEnd = false;
		dst.Add(
			new Task(
				delegate() {
					// These assignments replace any callbacks the caller set on the API. A failure
					// only sets the flag; the task itself ends when postConnectCallback fires.
					_param.networkApi.failConnectCallback = delegate(NetworkRequest req, NetworkResponse res) {
						_failedConnect = true;
					};

					_param.networkApi.postConnectCallback = delegate(NetworkRequest reqest) {
						isEnd = true;
					};

					_param.networkApi.addRequest();
				},
				delegate() {
					return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
				},
				null
			)
		);

		return true;
	}

	private bool addChangeSceneTasks(TaskSystem.Tasks dst) {
		// --------------------------------------------------------
		bool isEnd = false;

		// --------------------------------------------------------
		var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		var sceneMgr = SingletonBaseWithGameObject<SceneManager>.getInstance();

		// --------------------------------------------------------
		// 遷移前のシーン保存
		var curSceneName = sceneMgr.getCurSceneName();

		// 遷移後のシーン名保存
		// ローカルに持たないと、_paramがElse以下で上書きされてしまう
		var nextSceneName = _param.nextSceneName;

		// Exactly one of these is true, since MOVE_TYPE has three values.
		bool isPush = _param.moveType == MOVE_TYPE.PUSH;
		bool isPop = _param.moveType == MOVE_TYPE.POP;
		bool isReplace = _param.moveType == MOVE_TYPE.REPLACE;

		// ==========================================================
		// 遷移前のシーンの削除
		dst.Add(
			new Task(
				delegate() {
					// isEnd is shared by every waiting task built here, and each one clears it
					// when it starts.
					isEnd = false;

					// 現在のシーンを破棄
					if (!string.IsNullOrEmpty(curSceneName)) {
						// Left unchanged on the first move, when no scene is current yet.
						_prevSceneName = curSceneName;

						if (!isPush) {
							if (isReplace) {
								// 現在のシーンをすべて破棄
								destroyScenes();
							} else {
								// 現在のシーンのみ破棄
								destroyCurScene();
							}
						}
					}

					// 遷移前シーンの破棄後に実行する処理
					if (_param.onSwitch != null) {
						_param.onSwitch();
					}

					// データ保存
					if (_param.isSave) {
						SingletonBase<DataManager>.getInstance().save(
							delegate() {
								isEnd = true;
							}
						);
					}
					else {
						isEnd = true;
					}
				},
				delegate() {
					return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
				},
				null
			)
		);

		// Filled as the load tasks run, then made current by pushAssetHdls. It stays empty when no
		// load was needed, as on a PUSH to a scene whose packs are all loaded.
		List<IHandle> sceneAssetHdls = new List<IHandle>();
		// Scenes in AUTO_LOAD_INVALID_SCENES and POP moves never load packs here; if any one
		// listed pack is missing, all listed packs are loaded again and their handles are owned by
		// this scene. A REPLACE releases the packs that the earlier scenes hold (below), so the new
		// scene holds its own even where they are loaded now.
		if (!AUTO_LOAD_INVALID_SCENES.ContainsKey(nextSceneName) &&
			SCENE_PACKS.ContainsKey(nextSceneName) && !isPop) {
			bool isNecessaryPackLoaded = true;
			// Example: a REPLACE to WorldMap adds five load tasks, for CORE, COMMON, LOGO,
			// WORLD_MAP_ENVIRONMENT and WORLD_MAP in that order, even if all five are already
			// loaded.
			var packs = SCENE_PACKS[nextSceneName] as PathDef.PACK_TYPE[];
			foreach (PathDef.PACK_TYPE pack in packs) {
				if (resMgr.isLoaded(pack)) {
					continue;
				}

				isNecessaryPackLoaded = false;
				break;
			}

			// パックがロードされていない場合は、今回は切り替えの度にリソースをロード、
			// 切り替えの終了後に破棄する
			if (!isNecessaryPackLoaded || isReplace) {
				foreach (PathDef.PACK_TYPE pack in packs) {
					// ローカルに持っていないとクロージャで参照され続けてしまう
					PathDef.PACK_TYPE packType = pack;
					dst.Add(
						new Task(
							delegate() {
								isEnd = false;

								// The handle is stored when its load starts, and the task waits
								// for this load's callback.
								sceneAssetHdls.Add(
									resMgr.loadPackAsync<UnityEngine.Object>(
										packType,
										delegate() {
											isEnd = true;
										}
									)
								);
							},
							delegate() {
								return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
							},
							null
						)
					);
				}
			}
		}

		// ==========================================================
		// シーンのリソースをすべて解放
		dst.Add(
			new Task(
				delegate() {
					// On REPLACE the old handles are released only after the new scene's packs
					// were loaded above.
					if (!isPush) {
						if (isReplace) {
							// 現在の画面までシーンを取得したシーンを
							// すべて破棄
							destroyCurSceneAssets();
							destroySceneAssets();
						} else {
							// シーンで取得したリソースを破棄
							destroyCurSceneAssets();
						}

					}

					// POP drops the top scene's handles and restores those of the scene below.
					// Other moves make sceneAssetHdls current, with the previous list pushed under
					// it; after a REPLACE the stack is already empty.
					if (isPop) {
						// ポップして一つ前のシーンに戻った場合は
						// そのシーンのアセットをアセットスタックからポップして保持
						popAssetHdls();
					}
					else {
						// シーンのアセットのハンドルを保持
						pushAssetHdls(sceneAssetHdls);
					}
				},
				null,
				null
			)
		);

		// ==========================================================
		// シーン切り替え
		dst.Add(
			new Task(
				delegate() {
					// No scene is loaded for POP; SceneManager.pop in POST_CONNECT returns to the
					// scene below.
					if (isPop) {
						// ポップの場合はシーンのロードを行わず
						// 上位シーンへ戻る
						isEnd = true;
					}
					else {
						isEnd = false;

						var sceneHdl = sceneMgr.loadAsync(_param.nextSceneName,
							(GameObject sceneRoot) => {
								isEnd = true;
							}
						);
						// The handle is pushed at once, while loading is still under way.
						sceneMgr.push(sceneHdl);
					}
				},
				delegate() {
					if (isEnd) {
						// Only REPLACE reaches this: unused resources are unloaded and the avatar
						// icon queue is cleared.
						if (!isPop && !isPush) {
							// 不要リソースを解放
							SingletonBaseWithGameObject<ResourceManager>.getInstance().unloadUnusedResources();

							// アバターアイコンロードキュー初期化
							var avatarIconMgr = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
							avatarIconMgr.clearQueue();
						}

						// Every move ends with the cached UIPanel work released and a full garbage
						// collection.
						UIPanel.releaseCachedWork();

						System.GC.Collect();

						return TaskSystem.RESULT.SUCCEEDED;
					}

					return TaskSystem.RESULT.DOING;
				},
				null
			)
		);

		return true;
	}

	private bool addPostConnectTasks(TaskSystem.Tasks tasks, string prevSceneName, string nextSceneName) {
		// 各マネージャへのアクセス ---------------------------
		var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// A missing manager leaves the list without any pack handling for this move.
		if (rm == null) {
			return false;
		}
		
		var dm = SingletonBase<DataManager>.getInstance();
		if (dm == null) {
			return false;
		}

		var em = SingletonBaseWithGameObject<EffectManager>.getInstance();
		if (em == null) {
			return false;
		}

		var sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		if (sm == null) {
			return false;
		}

		// ---------------------------
		_curLoadResources.Clear();
		
		// ゲーム開始中か
		bool prevCurGameStarted = prevSceneName.Equals("GameMain") ||
									prevSceneName.Equals("Tutorial") ||
									prevSceneName.Equals("PublicViewing");

		// ひとつ前のシーンがローディング	
		bool prevLoading = prevSceneName.Equals("LoadingGameMain");
		
		// ゲーム開始するか
		bool nextStartGame = nextSceneName.Equals("GameMain") ||
								nextSceneName.Equals("Tutorial") ||
								nextSceneName.Equals("PublicViewing");

		// バトルを開始するか
		bool nextStartBattle = nextSceneName.Equals("Battle");

		// There are three cases. A move to LoadingGameMain swaps the dungeon packs. A move into
		// GameMain, Tutorial or PublicViewing from anything but LoadingGameMain sets the field BGM
		// and swaps the floor packs. Leaving LoadingGameMain for a non-game scene, or leaving a
		// game scene for anything but Battle, unloads dungeon and floor packs. GameMain to Battle,
		// and LoadingGameMain to GameMain, match no case and keep the packs.
		var nextIsLoading = nextSceneName.Equals("LoadingGameMain");

		if (nextIsLoading) { // ★★★ローディング画面に行く時★★★☆
			// --------------
			var myPlayer = dm.player.getMine().getCurrentPlayerCharacter();
			var dungeonData = dm.dungeon;
			var dungeon = dungeonData.get(myPlayer.dungeon.dungeonId);
			var dFloor = dungeonData.getFloor(myPlayer.dungeon.dungeonId, myPlayer.dungeon.floorId);

			// 前回のダンジョンのパックが残っている時
			if (!string.IsNullOrEmpty(_curDungeonEnvDir) ||
				!string.IsNullOrEmpty(_curDungeonAdditive2DDir) || !string.IsNullOrEmpty(_curDungeonAdditive3DDir)) {	// ダンジョンパック
				// The fields are cleared now and copies go into the task, because the new
				// dungeon's values are written to the same fields below before the task runs.
				var tmpCurDungeonEnvDir = _curDungeonEnvDir;
				var tmpCurDungeonAdditive2DDir = _curDungeonAdditive2DDir;
				var tmpCurDungeonAdditive3DDir = _curDungeonAdditive3DDir;
				_curDungeonEnvDir = string.Empty;
				_curDungeonAdditive2DDir = string.Empty;
				_curDungeonAdditive3DDir = string.Empty;
				tasks.Add(
					new Task(
						delegate() {
							var unloadPacks = rm.createInDungeonUnloadPacks(
								tmpCurDungeonEnvDir,
								tmpCurDungeonAdditive2DDir,
								tmpCurDungeonAdditive3DDir
							);
							rm.unloadPacks(unloadPacks);

							sm.unregisterPack(PathDef.PACK_TYPE.BGM_CHARA_DUNGEON);

							em.unloadInDungeonPacks();
						},
						null,
						null
					)
				);
			}

			// The previous floor's packs are unloaded the same way, from a copy.
			if (!string.IsNullOrEmpty(_curFloorResourceName)) {
				var tmpCurFloorResourceName = _curFloorResourceName;
				_curFloorResourceName = string.Empty;

				tasks.Add(
					new Task(
						delegate() {
							var unloadPacks = rm.createInDungeonEnvironmentPacks(tmpCurFloorResourceName);
							rm.unloadPacks(unloadPacks);
						},
						null,
						null
					)
				);
			}

			// Recorded so that a later move leaving the dungeon knows what to unload.
			_curDungeonEnvDir = dungeon.m.environmentDir;
			_curDungeonAdditive2DDir = dungeon.m.additive2DDir;
			_curDungeonAdditive3DDir = dungeon.m.additive3DDir;

			_curFloorResourceName = dFloor.resource;

			ResourceManagerExtension.PackTypeWithPostfix[] additive2DPacks = null;
			tasks.Add(
				// ダンジョンの2Dパックのロード
				new Task(
					delegate() {
						// Added to _curLoadResources, so the scene-start task waits for them as
						// well.
						additive2DPacks = rm.createInDungeonAdditive2DPacks(_curDungeonAdditive2DDir);
						_curLoadResources.AddRange(additive2DPacks);
						rm.loadPacks(
							additive2DPacks,
							ResourceManager.IMPORTANCE.NORMAL,
							NetworkRequest.PRIORITY.MIDDLE1,
							ignoreTerminalUnload:false
						);
					},
					delegate() {
						// With no array created, the task counts as done.
						if (additive2DPacks == null) {
							return TaskSystem.RESULT.SUCCEEDED;
						}
						return rm.isLoadedPacks(additive2DPacks) ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
					},
					null
				)
			);
		} else {
			if (!prevLoading && nextStartGame) { // ☆☆☆ローディング以外からゲーム開始する時☆☆☆
				PlayerCharacter myPlayer = dm.player.getMine().getCurrentPlayerCharacter();
				var dungeonData = dm.dungeon;
				Dungeon dungeon = dungeonData.get(myPlayer.dungeon.dungeonId);
				DungeonFloor dFloor = dungeonData.getFloor(myPlayer.dungeon.dungeonId, myPlayer.dungeon.floorId);

				ResourceManagerExtension.PackTypeWithPostfix[] fEnvPacks = null;
				tasks.Add(
					new Task(
						// フィールド背景音の登録
						delegate() {
							// The floor's field BGM is set on every game start that does not come
							// from the loading scene, for example Battle back to GameMain.
							sm.loadAndSaveBGM(
								dungeon.m.getFieldBgmName(myPlayer.dungeon.floorId)
							);

							// フィールド専用のリソースの入れ替え
							if (!dFloor.resource.Equals(_curFloorResourceName)) {
								if (!string.IsNullOrEmpty(_curFloorResourceName)) {
									var unloadPacks =
										rm.createInDungeonEnvironmentPacks(_curFloorResourceName);
									rm.unloadPacks(unloadPacks);
								}

								_curFloorResourceName = dFloor.resource;

								fEnvPacks = rm.createInDungeonEnvironmentPacks(_curFloorResourceName);
								_curLoadResources.AddRange(fEnvPacks);
								rm.loadPacks(
									fEnvPacks,
									ResourceManager.IMPORTANCE.NORMAL,
									NetworkRequest.PRIORITY.MIDDLE1,
									ignoreTerminalUnload:false
								);
							}
						},
						delegate() {
							if (fEnvPacks == null) {
								return TaskSystem.RESULT.SUCCEEDED;
							}
							return rm.isLoadedPacks(fEnvPacks) ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.DOING;
						},
						null
					)
				);

			} else if ((prevLoading && !nextStartGame) || (prevCurGameStarted && !nextStartBattle)) { 
				// ☆☆☆ローディング画面から、ゲーム始めずに遷移する時☆☆☆
				// もしくは
				// ☆☆☆ゲーム開始中にバトルに入らず遷移する時☆☆☆

				tasks.Add(
					new Task(
						delegate() {
							// ダンジョンパックの破棄
							rm.unloadPacks(rm.createInDungeonUnloadPacks(
								_curDungeonEnvDir,
								_curDungeonAdditive2DDir,
								_curDungeonAdditive3DDir
							));

							// Cleared so that a later LoadingGameMain move does not unload these
							// packs again.
							_curDungeonEnvDir = string.Empty;
							_curDungeonAdditive2DDir = string.Empty;
							_curDungeonAdditive3DDir = string.Empty;

							sm.unregisterPack(PathDef.PACK_TYPE.BGM_CHARA_DUNGEON);

							em.unloadInDungeonPacks();
						},
						null,
						null
					)
				);

				// フィールドパックの破棄
				// ゲーム開始中ではない場合には、次の何処かのダンジョンに入ったときに登録
				tasks.Add(
					new Task(
						delegate() {
							// Emptying the name makes the next game-start move load its floor
							// packs anew.
							if (!string.IsNullOrEmpty(_curFloorResourceName)) {
								rm.unloadPacks(rm.createInDungeonEnvironmentPacks(_curFloorResourceName));

								_curFloorResourceName = string.Empty;
							}

						},
						null,
						null
					)
				);
			}
		}

		return true;
	}

	private void destroyCurScene() {
		// 現在のシーンを解放
		var sceneMgr = SingletonBaseWithGameObject<SceneManager>.getInstance();
		// The scene is ended before it is unloaded.
		sceneMgr.endCurScene();
		sceneMgr.unloadCurScene();
	}

	private void destroyScenes() {
		// すべてのシーンを解放
		var sceneMgr = SingletonBaseWithGameObject<SceneManager>.getInstance();
		// Every scene is ended first, then all of them are unloaded.
		sceneMgr.endAllScenes();
		sceneMgr.unloadAllScenes();
	}

	private void destroyCurSceneAssets() {
		// Nothing to release when no list is held.
		if (_curSceneAssetHdls == null) {
			return;  
		}

		var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		// 逆順でロードしたハンドルを破棄
		_curSceneAssetHdls.Reverse();
		foreach (IHandle hdl in _curSceneAssetHdls) {
			resMgr.unloadPack(hdl);
		}

		_curSceneAssetHdls = null;
	}

	private void destroySceneAssets() {
		var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		// Empties the whole stack, newest scene first, and releases each list in reverse load
		// order.
		while (0 < _sceneAssetHdlsStack.Count) {
			var hdls = _sceneAssetHdlsStack.Pop();

			// 逆順でロードしたハンドルを破棄
			hdls.Reverse();
			foreach (IHandle hdl in hdls) {
				resMgr.unloadPack(hdl);
			}
		}
	}

	private void pushAssetHdls(List<IHandle> hdls) {
		// A null current list is not pushed, but an empty one is, so a later POP still finds the
		// matching entry.
		if (_curSceneAssetHdls != null) {
			_sceneAssetHdlsStack.Push(_curSceneAssetHdls);
		}

		_curSceneAssetHdls = hdls;
	}

	private void popAssetHdls() {
		// Releases the top scene's packs before restoring the list below. With an empty stack,
		// nothing is current afterwards.
		destroyCurSceneAssets();

		if (0 >= _sceneAssetHdlsStack.Count) {
			return;
		}

		_curSceneAssetHdls = _sceneAssetHdlsStack.Pop();
	}

}
