/*
 * Runs a hub scene with player and ex-ranker characters, a camera, buttons, tutorials and story
 * events. Once the UI is loaded, onSceneStartAfterUiLoaded sets up the cameras, BGM, tap input and
 * tutorial hooks, then starts a state machine in LOADING whose states advance through fsm.next().
 * The states, taps, clicks and tutorial or story notifications all add their work to the one
 * shared _taskQ. Update runs the state machine until a scene move begins, and after that it only
 * drains the queue. moveScene refuses while any task is still pending, so queued sequences finish
 * before the scene is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static AbstractUIRoot;

// RankersUnionベースシーン.
public class RankersUnionBaseScene : GameSceneRoot {
	// =============================================
	/** シーン一覧 */
	public enum SCENE {
		/// <summary>
		/// moveScene only accepts values that have an entry in SCENE_NAMES. FRIEND, USUALLY_SHOP,
		/// ACCOUNTING_SHOP, MY_RANK, RANKER_POINT_BONUS, NOTICE and HELP have no entry, so
		/// moveScene returns false for them.
		/// </summary>
		RANKERS_UNION_BASE,	// RankersUnionベース
		GAME_MAIN,			// ゲーム開始
		WORLD_MAP,			// ワールドマップ
		AVATAR,				// アバター
		DECK_EDIT,			// デッキ編集
		FRIEND,				// フレンド
		BINDER,				// バインダー
		USUALLY_SHOP,		// 通常ショップ
		ACCOUNTING_SHOP,	// 経理部ショップ
		GACHA,				// ガチャ
		MY_RANK,			// マイ階級
		RANKER_POINT_BONUS,	// ランカーポイントボーナス
		LOST_ARCHIVE,		// 失われた記録
		NOTICE,				// お知らせ
		HELP,				// ヘルプ
		STAFF_ROLL,			//スタッフロール
		RANKING_BOARD,		// ランキングボード
	};

	// シーンの状態.
	public enum SCENE_STATE {
		/// <summary>
		/// initFsm registers one FSMState for each value except STATE_MAX.
		/// </summary>
		LOADING,	// ロード中.
		APPEAR,		// 登場中.
		TUTORIAL,	// チュートリアル.
		STORY,		// ストーリー.
		IDLE,		// アイドリング.
		STATE_MAX
	}

	// 演出後フォーカス演出タイム
	private const float FOCUS_EX_RANKER_CAMERA_MOVE_TIME	= 1.5f;	// 必須:【カメラ移動時間】(現在:1.5秒)
	// =============================================
	// Inspector設定.
	[SerializeField] private PrefabCreateParam[] _prefabCreateParams = null;	// プレハブ生成パラム群.
	/// <summary>
	/// On a first visit, entryAppear starts the camera here at distance 6000, then moves it toward
	/// the player unit.
	/// </summary>
	[SerializeField] private GameObject _cameraStartTarget = null;					// 登場演出開始時のカメラターゲット.
	[SerializeField] private Transform _characterRoot = null;						// キャラクターのルート.
	[SerializeField] private Transform _iconRoot = null;							// アイコンのルート.
	[SerializeField] private RankersUnionBaseUI _ui = null;							// UI
	/// <summary>
	/// Wait in the first-visit sequence before the camera starts moving toward the player.
	/// </summary>
	[SerializeField] private float _firstCutInDelay = 1.0f;							// カットインを表示するまでの時間
	/// <summary>
	/// Sets the camera speed toward the player: |current distance − 3500| / this value. For
	/// example, from 6000 with 4 seconds the speed is 2500 / 4 = 625.
	/// </summary>
	[SerializeField] private float _firstCutInDuration = 4f;

	// =============================================
	// メンバ変数.
	private FSMSystem _sceneStateSeq = new FSMSystem();			// シーンのステートシステム.
	/// <summary>
	/// Shared by every flow in the scene. While the FSM runs it is executed through
	/// executeAllState, and once _isMovingScene is set, Update executes it directly.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();					// タスクを管理するQueue.

	/// <summary>
	/// Set only after initFsm, so executeAllState does no camera, player or task updates before
	/// setup has finished.
	/// </summary>
	private bool _isInit = false;								// 初期化したかどうか.
	/// <summary>
	/// Set only inside queued tasks, at the moment a scene move actually starts. From then on tap,
	/// onClickWorldMap and moveScene do nothing, and Update stops running the FSM.
	/// </summary>
	private bool _isMovingScene = false;						// シーンを移動しているかどうか.
	/// <summary>
	/// Assigned by the unit callback passed to _playerCtrl.init in changeCharacter. entryAppear and
	/// forcusExRanker read its object, so they rely on that callback having run.
	/// </summary>
	private RankersUnionBasePlayerUnit _playerUnit = null;		// プレイヤーのユニット管理クラス.
	private RankersUnionBasePlayer _playerCtrl = new RankersUnionBasePlayer();	// プレイヤー管理クラス.
	private RankersUnionBaseCamera _camera = null;				// カメラ.
	/// <summary>
	/// Filled in by onLoadedPrefabs when a loaded prefab carries this component, then handed to
	/// _playerCtrl.init.
	/// </summary>
	private RankersUnionBaseCharacterPlacePointRoot _characterPlaceRoot;
	/// <summary>
	/// Collider taken from the loaded base model. tap hit-tests it to open the ranking board.
	/// </summary>
	private Collider _championCardBox;
	/// <summary>
	/// Keyed by asset path, so each path keeps only its first handle. onSceneEnd unloads every
	/// handle and clears the dictionary.
	/// </summary>
	private Dictionary<string, IHandle> _prefabHdls = new Dictionary<string, IHandle>();	// プレハブのハンドル(キャッシュ用)
	/// <summary>
	/// Becomes true only when loadPrefabs reports that every load has finished. executeLoading
	/// waits for it.
	/// </summary>
	private bool _createdPrefabs = false;				        // プレハブを作成が完了したかどうか.
	private IHandle _tapCB = null;

	private TutorialEventTask _tutorial = new TutorialEventTask();
	/// <summary>
	/// Set by entryAppear on a first visit and cleared by the last task that entryTutorial queues.
	/// While it is set, the player-unit callback does not re-aim the camera, leaving the cut-in
	/// camera path alone.
	/// </summary>
	private bool _firstVisitFlg = false;

	/// <summary>
	/// Maps a voice pack name to whether its load-and-save has ended. executeLoading holds LOADING
	/// while any entry is false.
	/// </summary>
	private Hashtable _isSavedVoices = new Hashtable();
	/// <summary>
	/// Set by entryTutorial when it queues tasks. entryStory then adds no story tasks, so a
	/// tutorial and a story never both play on one entry.
	/// </summary>
	private bool _isExecTutorial;

	//シーン名
	private Dictionary<SCENE,string> SCENE_NAMES = new Dictionary<SCENE, string>(){
		{SCENE.RANKERS_UNION_BASE,		"RankersUnionBase"},
		{SCENE.GAME_MAIN,				"GameMain"},
		{SCENE.WORLD_MAP,				"WorldMap"},
		{SCENE.AVATAR,					"Avatar"},
		{SCENE.DECK_EDIT,				"DeckEdit"},
		{SCENE.BINDER,					"Binder"},
		{SCENE.GACHA,					"Gacha"},
		{SCENE.LOST_ARCHIVE,			"LostArchive"},
		{SCENE.STAFF_ROLL,				"StaffRoll"},
		{SCENE.RANKING_BOARD,			"RankingBoard"},
	};

	//プレイデータ
	public static readonly DataManager.TYPE[] PULL_DATA =
	{
		DataManager.TYPE.PLAYER,
		DataManager.TYPE.RANKING,
	};

	/// <summary>
	/// moveScene turns each type here into a PullParam for the STAFF_ROLL move.
	/// </summary>
	public static readonly DataManager.TYPE[] STAFF_ROLL_PULL_DATAS	=
	{
		DataManager.TYPE.MASTER_STAFF,
	};

	/// <summary>
	/// Position and direction applied to the OVERLAY_3D camera at scene start, independent of the
	/// scene's own FAR_3D camera.
	/// </summary>
	private static readonly Vector3 CAMERA_POS	= new Vector3( 0, 80, 700 );
	private static readonly Vector3 CAMERA_DIR	= new Vector3( 0, 0, -1 );
	/// <summary>
	/// Raises the focus point above an ex-ranker's origin when the camera closes in on it.
	/// </summary>
	private static readonly Vector3 EXRANKER_CAMERA_TARGET_OFFSET = new Vector3(0, 70, 0);

	/// <summary>
	/// Holds the parameter passed to onSceneStartAfterUiLoaded.
	/// </summary>
	protected AbstractSceneParam	_sceneParam = null;

	//============================================================
	// GameObject内で発行されるイベント
	//============================================================
	protected override void Start () {
		base.Start();
		// These Inspector references are used without null checks in the code below.
		Sys.assert( _characterRoot != null, "characterRoot is null." );
		Sys.assert( _iconRoot != null, "iconRoot is null." );
		Sys.assert( _ui != null, "ui is null." );
	}

	/// <summary>
	/// UpdateSeq.
	/// </summary>
	protected override void Update () {
		base.Update();
		// Once a move has started, the FSM is frozen and only the queue is drained, so the move
		// task and any tasks ahead of it can still finish.
		if ( !_isMovingScene ) {
			_sceneStateSeq.execute();
		} else {
			_taskQ.execute();
		}
	}

	// シーンが一時退避されるときに呼ばれる
	public override void onScenePush() {
		base.onScenePush();
		// _camera is created in onSceneStartAfterUiLoaded, so this assumes the scene has already
		// started.
		_camera.clearCameras();
	}
	
	/** intent events */
	public override CameraManager.LAYER listenLayer { get {
		// Also used in onSceneStartAfterUiLoaded to pick the camera that RankersUnionBaseCamera
		// wraps.
		return CameraManager.LAYER.FAR_3D;
	} }

	// タスク実行中かどうか.
	public bool isExecTasks { get {
		// True while any queued task remains, including the appear, tutorial and story sequences.
		return !_taskQ.isEmpty;
	} }

	// 各種シーンに遷移するタスクを積む.
	public void addClickRankingBoardTasks( TaskSystem.Tasks tasks,bool rankingFixed){
		var tutorialManager = SingletonBase<TutorialManager>.getInstance();
		// Until the ranking-fixed dialog tutorial is complete, the board is handled as not fixed,
		// whatever the caller passed.
		if (!tutorialManager.isCompleteTutorial(TutorialDef.ID.UNION_BASE_RANKING_FIXED_DIALOG)) {
			rankingFixed = false;
		}
		// Fixed: the tutorial events for this timing run first, then the move to RANKING_BOARD.
		// Not fixed: only the tutorial events and a single-button dialog are queued, and the scene
		// stays.
		if( rankingFixed ){
			_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.ON_CLICK_RANKING_BOARD_WHEN_RANKING_FIXED );
			tasks.Add( new Task( () => {
				moveScene( SCENE.RANKING_BOARD );
				return;
			} ) );
		}
		else {
			_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.ON_TOUCH_BEFORE_RANKING_FIXED_DIALOG );
			// Title, body and button text all come from the locale master.
			var master = SingletonBase<DataManager>.getInstance().masterLocale;
			var dialogParam = new CommonDialogSingleButtonParam();
            dialogParam.titleLabel = master.get(LocaleDef.RANKERS_UNION_BASE.RANKING_NOT_FIXED_DIALOG_TITLE).msg;
			dialogParam.contentLabel = master.get(LocaleDef.RANKERS_UNION_BASE.RANKING_NOT_FIXED_DIALOG_MESSAGE).msg;
			dialogParam.button.label = master.get(LocaleDef.COMMON.OK).msg;
			tasks.Add(new GameMainWaitDialogTask(dialogParam));
		}
	}

	// ワールドマップへタスクを積む
	public bool onClickWorldMap() {
		// The tutorial check uses the lost-archive timing once FIRST_LOSTARCHIVE is complete, and
		// the world-map tutorial timing before that. If that check does not allow the trigger, no
		// move happens.
		if( _isMovingScene ) {
			return false;
		}
		TutorialDef.TIMING tutorialTiming = TutorialDef.TIMING.ON_CLICK_WORLD_MAP_TUTORIAL;
		if( SingletonBase<TutorialManager>.getInstance().isCompleteTutorial(TutorialDef.ID.FIRST_LOSTARCHIVE) ) {
			tutorialTiming = TutorialDef.TIMING.ON_CLICK_WORLD_MAP_LOST_ARCHIVE;
		}
		if( !_tutorial.isTriggerCheckTiming( TutorialDef.LOCATION.RANKERS_UNION_BASE, tutorialTiming ) ) {
			return false;
		}
		return moveScene( RankersUnionBaseScene.SCENE.WORLD_MAP );
	}

	/// <summary>
	/// Only adds the after-rest tutorial events and always returns true.
	/// </summary>
	public bool addOnEndRestTasks( TaskSystem.Tasks tasks ) {
		// 回復終わる
		_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.ON_CLICK_RANKERSUNIONBASE_AFTER_REST );

		return true;
	}

	/// <summary>
	/// シーン開始の処理、呼び元はAbstractSceneManager
	/// </summary>
	public override void onSceneStartAfterUiLoaded ( AbstractSceneParam param ) {
		// Order matters here. Cameras, BGM, input and tutorial hooks are set up, then the UI, then
		// the FSM. _isInit is set last, which lets executeAllState start updating.
		base.onSceneStartAfterUiLoaded(param);
		_sceneParam = param;

		CameraManager cameraManager = SingletonBaseWithGameObject<CameraManager>.getInstance();
		var backgroundCamera = cameraManager.getCamera( CameraManager.LAYER.OVERLAY_3D );
		backgroundCamera.transform.localPosition = CAMERA_POS;
		backgroundCamera.transform.forward = CAMERA_DIR;

		SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		soundMgr.replaceBGM( SoundDef.BGM.RANKERS_UNION_BASE );

		// カメラセットアップ.
		Camera cam = cameraManager.getCamera( listenLayer );
		_camera = new RankersUnionBaseCamera( cam );
		_camera.init();
		// Camera input stays off until the appear sequence's last task turns it back on.
		_camera.isAllowedInput = false;
		_camera.update();

		// 入力設定
		_tapCB = SingletonBaseWithGameObject<InputReceiver>.getInstance().addCB( InputReceiver.TYPE.SINGLE_TAP, tap );

		// チュートリアルイベント
		_tutorial.init( this, _ui, _taskQ, true, null, receiveTutorialMessageNotification );
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().init( this, addTutorialTasks, null, receiveTutorialMessageNotification );

		// UIのセットアップ
		_ui.init();

		// initFsm also executes the state machine once straight away.
		initFsm();
		_isInit = true;
	}

	/// <summary>
	/// シーン終了の処理
	/// </summary>
	public override void onSceneEnd () {
		base.onSceneEnd();

		// ハンドル破棄
		ResourceManager resourceMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// Releases every prefab handle that loadPrefabs stored.
		foreach( IHandle hdl in _prefabHdls.Values ) {
			resourceMgr.unload( hdl );
		}
		_prefabHdls.Clear();
		_ui.end();

		// プレイヤーをクリア
		if ( _playerCtrl != null ) {
			_playerCtrl.clear();
		}

		// カメラクリア
		if ( _camera != null ) {
			_camera.destroy();
		}

		if ( _tapCB != null ) {
			SingletonBaseWithGameObject<InputReceiver>.getInstance().rmCB( _tapCB );
		}
	}

	/// <summary>
	/// Both notification receivers share the logic below and differ only in the ex-ranker TYPE
	/// given to a newly created unit.
	/// </summary>
	private void receiveTutorialMessageNotification( TaskSystem.Tasks tasks, MasterTutorialMessagePack.IMessageNotification messageNotification ){
		forcusExRankerCreateIfNothing( tasks, messageNotification, RankersUnionBaseExRankerUnit.TYPE.TUTORIAL );
	}

	private void receiveStoryMessageNotification( TaskSystem.Tasks tasks, MasterTutorialMessagePack.IMessageNotification messageNotification ){
		forcusExRankerCreateIfNothing( tasks, messageNotification, RankersUnionBaseExRankerUnit.TYPE.STORY );
	}

	/// <summary>
	/// Focuses the ex-ranker named in a message. A unit already standing at the message's point is
	/// reused, a unit at another point is destroyed, and a missing unit is created first.
	/// </summary>
	private void forcusExRankerCreateIfNothing( 
		TaskSystem.Tasks tasks,
		MasterTutorialMessagePack.IMessageNotification messageNotification,
		RankersUnionBaseExRankerUnit.TYPE type ){

		uint exRankerId = messageNotification.exRankerId;

		//対象のユニットがあるかどうか
		RankersUnionBaseExRankerUnit targetEx = null;
		// Takes the first non-null unit that is an ex-ranker with the requested id.
		foreach( IRankersUnionBasePlayerUnit unit in _playerCtrl.units ) {
			if(unit == null){ continue;	}
			RankersUnionBaseExRankerUnit exRankerUnit = unit as RankersUnionBaseExRankerUnit;
			if ( exRankerUnit == null || exRankerUnit.exRanker.id != exRankerId ) {
				continue;
			}
			targetEx = exRankerUnit;
			break;
		}

		//あったら
		if ( targetEx != null ){
			//場所も同じなら
			if(targetEx.point.subId == messageNotification.subId ){
				// Same ex-ranker at the same point: the focus tasks go straight into tasks and
				// nothing is created.
				forcusExRanker( tasks, targetEx, messageNotification.motion, messageNotification.messageId );
				return;
			}
			//場所が違ったら削除する
			else{
				// Wrong point: the unit is destroyed, and the code below creates it again at the
				// message's subId.
				targetEx.destroy();
				targetEx = null;
			}
		}

		//ExRankerがない場合作成してリストに加える
		//生成待ちがあるのでタスクを分ける
		//生成終わったらtmpにpushする
		TaskQueue taskQ = new TaskQueue();
		TaskSystem.Tasks tmp = new TaskSystem.Tasks();

		bool isCreated = false;
		_playerCtrl.createExRanker( exRankerId, exRankerUnit => {
			forcusExRanker( tmp, exRankerUnit, messageNotification.motion, messageNotification.messageId );
			isCreated = true;
		},type, messageNotification.subId, messageNotification.messageId );

		taskQ.add( new Task(null, () => {
			return isCreated ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.CONTINUE;
		},() => {
			taskQ.add(tmp);
		}));

		tasks.Add(taskQ);
	}

	/// <summary>
	/// Does nothing on a null unit. It queues a camera close-up at distance 2000, the motion, a
	/// look-at from the player unit, and a deferred return of the camera to the player at 3500.
	/// </summary>
	public void forcusExRanker( TaskSystem.Tasks tasks, RankersUnionBaseExRankerUnit unit, string motion, uint messageId=0 ){
		if(unit == null){ return; }
		unit.setMessageId(messageId);


		// カメラをキャラクターにフォーカスさせる.
		Vector3 pos	= unit.obj.transform.position + EXRANKER_CAMERA_TARGET_OFFSET;
		// Distance 2000 is closer than the 3500 used to frame the player.
		_camera.setTarget( pos, 2000.0f, AbstractCameraController.Target.TYPE.LERP );
		tasks.Add( _camera.createWaitCameraIdleTask() );

		// ランカーちゃんモーション再生
		tasks.Add( new Task( () => {
			unit.playAnim( motion );
		}) );

		// キャラを見る.
		_playerUnit.addLookAtTasks( tasks, unit.obj.transform.position );

		// ランカーちゃん判定Collider更新.
		_taskQ.add( new Task( () => {
			_ui.updateIocnDisp();
		} ) );

		// カメラもとに戻す.
		tasks.Add( new Task( () => {
			TaskSystem.Tasks tasks2 = new TaskSystem.Tasks();
			tasks2.Add( new Task( () => {
				_camera.setTarget( _playerUnit.obj.transform.position, 3500.0f, AbstractCameraController.Target.TYPE.LERP );
			} ) );
			_playerUnit.addResetRotateTasks( tasks2 );
			tasks2.Add( _camera.createWaitCameraIdleTask() );
			_taskQ.add( tasks2 );
		} ) );
	}

	// ショップ
	public bool addOpenShopTasks( TaskSystem.Tasks tasks ) {
		// ショップオープン
		_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.ON_CLICK_OPEN_SHOP );
		return true;
	}
	/// <summary>
	/// Only records the shop-closed timing. Unlike opening, it queues no tasks here.
	/// </summary>
	public void closeShop() {
		// ショップ閉じた
		_tutorial.addTiming( TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.ON_CLOSE_SHOP );
	}

	// チュートリアルのタイミングを追加.
	public void addTiming( TutorialDef.TIMING timing ) {
		_tutorial.addTiming( TutorialDef.LOCATION.RANKERS_UNION_BASE, timing );
	}

	/// シーン移動
	public bool moveScene( SCENE scene ) {
		if( SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting ) {
			return false;
		}

		if ( !SCENE_NAMES.ContainsKey( scene ) ) {
			return false;
		}

		if ( _isMovingScene ) {
			return false;	// すでにシーン移動中.
		}

		if ( !_taskQ.isEmpty ) {
			return false;	// タスク実行中.
		}

		NewTutorialManager tm = SingletonBaseWithGameObject<NewTutorialManager>.getInstance();
		// Called only after every guard has passed, just before the move is set up.
		tm.setEndWaitButton();
		
		var playerMine = SingletonBase<DataManager>.getInstance().player.getMine();
		var currentPlayerChar = playerMine.getCurrentPlayerCharacter();

		string nextSceneName = SCENE_NAMES[scene];
		AbstractNetworkApi networkApi = null;
		DataManager.PullParam[] pullParams = null;
		AbstractSceneParam sceneParam = null;
		switch( scene ) {
			case SCENE.RANKERS_UNION_BASE: networkApi = new NetworkApiRankersUnionBaseEntry(); break;
			case SCENE.WORLD_MAP:
				networkApi = NetworkApiUtils.createApiWorldMapEntry( SingletonBaseWithGameObject<URLSchemeManager>.getInstance() );
				sceneParam = new CheckMasterMedal( playerMine );
				break;
			// GAME_MAIN makes no network call. It queues its own move using the current
			// character's dungeon, floor and appear ids, and skips the common move task below.
			case SCENE.GAME_MAIN:
				// ゲームメインへ直接行く場合は、クエストスキップみたいなのができないので、
				// ここで通信は行わない.
				_taskQ.add( new Task( () => {
					_isMovingScene = true;
					SingletonBaseWithGameObject<SectionManager>.getInstance().moveToGameMain( true, currentPlayerChar.dungeon.dungeonId, currentPlayerChar.dungeon.floorId, currentPlayerChar.dungeon.appearId, false, false );
				} ) );
				return true;
			case SCENE.RANKING_BOARD: networkApi = new NetworkApiRankersUnionBaseEntryRankingBoard(); break;
			// STAFF_ROLL pulls master data instead of calling an API, building one PullParam for
			// each type in STAFF_ROLL_PULL_DATAS.
			case SCENE.STAFF_ROLL:	
			{
				List<DataManager.PullParam> pullParamList = new List<DataManager.PullParam>();;
				foreach( DataManager.TYPE type in STAFF_ROLL_PULL_DATAS ){
					DataManager.PullParam pullParam = new DataManager.PullParam();
					pullParam.pullType = type;
					pullParamList.Add( pullParam );
				}
				pullParams = pullParamList.ToArray();
				break;
			}
			case SCENE.LOST_ARCHIVE: networkApi = new NetworkApiLostUpdateCompleted(); break;
			case SCENE.GACHA: networkApi = new NetworkApiGachaEntry(); break;
			// AVATAR, DECK_EDIT and BINDER reach here and move with no API, no pull params and no
			// scene param.
			default: break;
		}

		// シーン移動.
		_taskQ.add( new Task(
			() => {
				// The flag is raised inside the task, so the move starts only when the queue
				// reaches it.
				_isMovingScene = true;

				SectionManager.SectionParam param = new SectionManager.SectionParam();
				param.networkApi = networkApi;
				param.pullParams = pullParams;
				param.nextSceneName = nextSceneName;
				param.sceneParam = sceneParam;
				SingletonBaseWithGameObject<SectionManager>.getInstance().setFadeType( SectionManager.FADE_TYPE.CAPTURE );
				SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection( param );
			}
		) );

		return true;
	}

	// キャラクターセルを選択したときの処理.
	public bool onSelectedCharacterCell( PlayerCharacter character ) {
		var playerMine = SingletonBase<DataManager>.getInstance().player.getMine();
		if( playerMine.getCurrentPlayerCharacter().characterId == character.characterId ) {
			return false;
		}
		return changeCharacter( character );
	}

	// キャラクター切り替え.
	public bool changeCharacter( PlayerCharacter character, List<RankersUnionBasePlayer.ExRankerParam> createExRankerParams=null ) {

		// ロード中か.
		foreach( IRankersUnionBasePlayerUnit unit in _playerCtrl.units ) {
			if ( !unit.isLoaded ) {
				return false;
			}
		}

		var playerMine = SingletonBase<DataManager>.getInstance().player.getMine();
		if ( character.dungeon.dungeonId != 0 ) {
			_ui.dispMoveDungeonDialog( playerMine, character );
			return true;
		}

		// The current character id changes at once, before any of the queued exit or creation
		// tasks run.
		playerMine.setCurrentCharacterId( character.characterId );
		
		// ユニットを生成できるか.
		if ( _playerCtrl.units.Count > 0 ) {
			TaskSystem.Tasks removeTasks = new TaskSystem.Tasks();

			// ランカー演出リリース
			_iconRoot.DestroyChildrenWithDetach();

			// 現在のユニットが退場する演出を追加.
			List<IRankersUnionBasePlayerUnit> units = new List<IRankersUnionBasePlayerUnit>( _playerCtrl.units );
			// Units are hidden in reverse order from a copy, so _playerCtrl.clear() in the last
			// task cannot change the list being walked. MINE units skip the 0.15 hide animation
			// and are removed only by clear().
			units.Reverse();
			foreach( IRankersUnionBasePlayerUnit unit in units ) {
				if( unit.point.type == RankersUnionBaseCharacterPlacePoint.TYPE.MINE ){ continue; }
				unit.addUndispTasks( removeTasks, 0.15f );
			}
			removeTasks.Add( new Task( () => {
				_playerCtrl.clear();
			} ) );

			// 入力を外す
			_taskQ.add( new Task( () => {
				_camera.isAllowedInput = false;
				_ui.setClickable( false );
			} ) );
			// 退場演出実行.
			_taskQ.add( removeTasks );

			//入力復活
			_taskQ.add( new Task( () => {
				_camera.isAllowedInput = true;
				_ui.setClickable( true );
			} ) );
		}

		// キャラクター生成
		// @memo 全体のタスクキューに追加して、内部実行中にcamera.isAllowedInput=trueにならないように.
		_taskQ.add( new Task( () => {
			List<RankersUnionBaseCharacterPlacePoint> regist = _playerCtrl.init( 
				_ui,
				_camera,
				_characterRoot,
				_iconRoot,
				_characterPlaceRoot,
				(IRankersUnionBasePlayerUnit unit) => {
					var playerUnit = unit as RankersUnionBasePlayerUnit;
					if ( playerUnit == null ) {
						return;
					}
					_playerUnit = playerUnit;
					// The camera moves to the loaded model unless the first-visit sequence owns
					// it.
					if( !_firstVisitFlg ) {
						_camera.setTarget( _playerUnit.obj.transform.position, 3500.0f, AbstractCameraController.Target.TYPE.LERP );
					}
				},
				createExRankerParams );
			// The camera is aimed at the MINE point right after registration, before that unit
			// finishes loading; the callback above re-aims it at the loaded model.
			foreach( RankersUnionBaseCharacterPlacePoint point in regist ) {
				if( point.type == RankersUnionBaseCharacterPlacePoint.TYPE.MINE ) {
					_camera.setTarget( point.gameObject.transform.position, 3500.0f, AbstractCameraController.Target.TYPE.LERP );
					break;
				}
			}
			// The status frame is set up right after registration in the same task, without
			// waiting for unit loads.
			_ui.initStatusFrameCtrl();
		}));
		return true;
	}

	// =============================================
	// ステート関連

	/// <summary>
	/// FSM初期化とセットアップ.
	/// </summary>
	private void initFsm() {
		// Every state has an entry and an execute handler and no exit handler. APPEAR, TUTORIAL
		// and STORY all move on once _taskQ is empty.
		_sceneStateSeq.init( new Dictionary<SCENE_STATE, FSMState>() {
			{ SCENE_STATE.LOADING, new FSMState(
				entryLoading,
				executeLoading,
				null ) },
			{ SCENE_STATE.APPEAR, new FSMState(
				entryAppear,
				executeWaitTasks,
				null ) },
			{ SCENE_STATE.TUTORIAL, new FSMState(
				entryTutorial,
				executeWaitTasks,
				null ) },
			{ SCENE_STATE.STORY, new FSMState(
				entryStory,
				executeWaitTasks,
				null ) },
			{ SCENE_STATE.IDLE, new FSMState(
				entryIdle,
				executeAllState,
				null ) },
		} );
		_sceneStateSeq.setState( SCENE_STATE.LOADING );
		_sceneStateSeq.execute();
	}

	// ロード開始.
	private void entryLoading( FSMSystem fsm ) {
		// Picks the ex-rankers to place, taking the first source that yields any: the tutorial
		// message pack for this scene while the tutorial is unfinished, then lost stories, then
		// one ex-ranker's tips.
		var dm = SingletonBase<DataManager>.getInstance();

		List<RankersUnionBasePlayer.ExRankerParam> exRankerList = new List<RankersUnionBasePlayer.ExRankerParam>();

		// ★チュートリアル
		bool isTutorialEnd = dm.player.getMine().playerTutorialState.isTutorialEnd;
		if( !isTutorialEnd ) {
			// ユニオンベース向けtutorialメッセージがあるか.
			var playerTutorialState = dm.player.getMine().playerTutorialState;
			MasterTutorial tutorial	= dm.masterTutorial.getNextMessageTutorial( playerTutorialState.nextTutorialId,NewTutorialDef.TIMING.ON_RANKERS_UNION_START );
			MasterTutorialMessageDriver tutorialMessageDriver = dm.masterTutorialMessage;
			if( tutorial != null ) {
				uint messageId = 0;
				// Only the first actValue is read as the message pack id. If it does not parse, no
				// tutorial ex-ranker is added.
				if( uint.TryParse( tutorial.actValues[0], out messageId ) ) {
					MasterTutorialMessagePack pack = tutorialMessageDriver.getTutorialMessagePack( messageId );
					List<MasterTutorialMessagePack.Message> messages = pack.getMessages();
					foreach( MasterTutorialMessagePack.Message msg in messages ){
						// Entries with the same ex-ranker, place point and type are added only
						// once.
						if( exRankerList.Find( tmp => tmp.exRankerId == msg.exRankerId && tmp.placePointId == msg.subId && tmp.type == RankersUnionBaseExRankerUnit.TYPE.TUTORIAL ) != null ){ continue; }
						exRankerList.Add( new RankersUnionBasePlayer.ExRankerParam( msg.exRankerId, msg.subId, RankersUnionBaseExRankerUnit.TYPE.TUTORIAL, messageId ) );
					}
				}
			}
		}

		// Story and tips ex-rankers are placed only when the tutorial gave none and the previous
		// scene was WORLD_MAP or LOST_ARCHIVE.
		if( exRankerList.Count <= 0 && isDispStoryExRanker() ){
			var storyMessageDriver = dm.masterStoryMessage;
			StoryManager storyMgr = SingletonBase<StoryManager>.getInstance();

			var occurLostStories = storyMgr.getOccurLostStorys();
			foreach( MasterLostStory story in occurLostStories ){
				uint storyMessageId = story.messageId;
				MasterTutorialMessagePack pack = storyMessageDriver.getStoryMessagePack( storyMessageId );
				
				foreach( MasterTutorialMessagePack.Message msg in pack.getMessages() ){
					if( exRankerList.Find( tmp => tmp.exRankerId == msg.exRankerId && tmp.placePointId == msg.subId && tmp.type == RankersUnionBaseExRankerUnit.TYPE.STORY ) != null ){ continue; }
					exRankerList.Add( new RankersUnionBasePlayer.ExRankerParam( msg.exRankerId, msg.subId, RankersUnionBaseExRankerUnit.TYPE.STORY, storyMessageId ) );
				}
			}
			
			//ロストストーリーがなかった場合はTIPS
			if( exRankerList.Count <= 0 ){
				var data = dm.masterExRanker.getAll();
				foreach( MasterExRanker era in data.Values ){
					MasterExRankerStory Tips = storyMgr.getTips( era.id );
					if( Tips == null ) { continue; }
					
					uint storyMessageId = Tips.messageId;
					MasterTutorialMessagePack pack = storyMessageDriver.getStoryMessagePack( storyMessageId );
					var messages = pack.getMessages();
					foreach( MasterTutorialMessagePack.Message msg in messages ){
						if( exRankerList.Find( tmp => tmp.exRankerId == msg.exRankerId && tmp.placePointId == msg.subId && tmp.type == RankersUnionBaseExRankerUnit.TYPE.TIPS ) != null ){ continue; }
						exRankerList.Add( new RankersUnionBasePlayer.ExRankerParam( msg.exRankerId, msg.subId, RankersUnionBaseExRankerUnit.TYPE.TIPS, storyMessageId ) );
					}
					if( exRankerList.Count > 0 ){ break; }
				}
			}
		}

		// キャラクター、UIリソースロード開始
		loadPrefabs( () => {
			_createdPrefabs = true;
			changeCharacter( SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter(), exRankerList );
		} );

		// 音声データロード
		_isSavedVoices.Clear();
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		// Packs already saved are skipped. Each missing pack is tracked as false until its load
		// and save end, failed or not; a failed pack is loaded again on the next entry.
		foreach( string voicePack in TitleStartTask.VOICE_PACKS_ALL ) {
			if ( sm.isSavedVoicePack(voicePack) ) {
				continue;
			}
			// Each loop turn gets its own local copy, so every callback marks its own pack.
			string v = voicePack;
			_isSavedVoices[v] = false;
			sm.loadAndSaveVoicePack( v, null, (bool succeed) => { _isSavedVoices[v] = true; }, null, ResourceManager.IMPORTANCE.MIDDLE, NetworkRequest.PRIORITY.LOW0 );
		}
	}

	// ロードを待つ.
	protected virtual FSMSystem.ACTION executeLoading( FSMSystem fsm ) {
		executeAllState( fsm );

		// ベースリソースは読み込み終わったか.
		if ( !_createdPrefabs ) {
			return FSMSystem.ACTION.WAIT;
		}

		// 3Dモデルは生成されたか.
		if ( !_ui.isLoaded() ) {
			return FSMSystem.ACTION.WAIT;
		}

		// プレイヤーキャラは読み込まれたか.
		foreach( IRankersUnionBasePlayerUnit unit in _playerCtrl.units ) {
			// Units not flagged isWaitLoading do not hold LOADING.
			if( !unit.isWaitLoading ){ continue; }
			if ( !unit.isLoaded ) {
				return FSMSystem.ACTION.WAIT;
			}
		}

		// 画面を中央にキャラに向ける
		List <IRankersUnionBasePlayerUnit> units = _playerCtrl.getUnit( new EnumBit32<RankersUnionBaseCharacterPlacePoint.TYPE>( new RankersUnionBaseCharacterPlacePoint.TYPE[]{ RankersUnionBaseCharacterPlacePoint.TYPE.MINE } ) );
		// Requires at least one MINE unit, which changeCharacter placed once the prefabs
		// finished loading.
		Sys.assert( units.Count > 0, "units count is zero." );
		_camera.setTarget( units[0].obj.transform.position, 3500.0f, AbstractCameraController.Target.TYPE.LERP );
		
		
		DataManager dm = SingletonBase<DataManager>.getInstance();
		Player player = dm.player.getMine();
		//場景状態より高開きしてる場所を開く
		uint state = player.playerUIState.getUIState( _ui.uiType );
		_ui.setButtonState(state);


		// 音声データ保存
		foreach (DictionaryEntry item in _isSavedVoices)
		{
			bool isSaved = (bool)item.Value;
			if (!isSaved) {
				return FSMSystem.ACTION.WAIT;
			}
		}

		// シーン開始.
		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
		fsm.next();
		
		return FSMSystem.ACTION.END;
	}

	// 登場開始.
	private void entryAppear( FSMSystem fsm ) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		//初回アクセスの場合演出
		DataManager dm = SingletonBase<DataManager>.getInstance();
		Player player = dm.player.getMine();
		bool isVisitedUnionBase = player.playerTutorialState.isVisitedUnionBase;
		if( !isVisitedUnionBase ) {
			_firstVisitFlg = true;
			player.playerTutorialState.isVisitedUnionBase = true;

			_ui.undispButtons();
			_ui.setClickable( false );

			// The camera starts aimed at _cameraStartTarget, and input is off until the final
			// task.
			_camera.setTarget( _cameraStartTarget.transform.position, 6000, AbstractCameraController.Target.TYPE.CONSTANT, float.MaxValue );
			_camera.isAllowedInput = false;

			tasks.Add( new WaitTimeTask( _firstCutInDelay ) );
			tasks.Add( new Task( () => {
				GameObject targetObj = _playerUnit.obj;
				int camDist = 3500;
				// Uses the camera distance at the moment this task runs. For example, from 6000
				// with _firstCutInDuration 4 the speed is (6000 − 3500) / 4 = 625.
				var downing = Mathf.Abs(_camera.distance - camDist) / _firstCutInDuration;
				_camera.setTarget( targetObj.transform.position, camDist, AbstractCameraController.Target.TYPE.CONSTANT, downing );
			} ) );

			RankersUnionBaseStartCutIn cutIn = null;
			// Both values are filled in by the preEmit callback when the cut-in effect is emitted.
			// The task below counts endWaitTime down by frame time.
			float endWaitTime = 0f;

			// カットイン演出の生成もしくは生成開始.
			addBaseStartCutInTasks( tasks, (AbstractEffect obj) => { 
				cutIn = obj.GetComponent<RankersUnionBaseStartCutIn>();
				Sys.assert( cutIn != null, "cutIn is null." );
				endWaitTime = cutIn.endWaitTime;
			}  );
			// カットイン演出終了待つ
			tasks.Add( new Task( null,
								 () => {
									 endWaitTime -= Time.deltaTime;
									 return endWaitTime <= 0.0f ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.CONTINUE; 
								 }, null ) );

			tasks.Add( new Task( () => {
				// Uses the cut-in component that preEmit captured.
				cutIn.cutOut();
			} ) );


			// カメラが動き終わるまで待つ
			tasks.Add( _camera.createWaitCameraIdleTask() );
		}
		
		// ボタンの数値アニメーションを追加
		tasks.Add( new Task( () => {

			// Runs on every visit, which brings the buttons hidden on a first visit back into
			// view.
			_ui.frameInButtons();
		} ) );

		// カメラの入力を再度有効化.
		tasks.Add( new Task( () => {
			_camera.isAllowedInput = true;
			
		} ) );

		_taskQ.add( tasks );
	}

	// タスク待ち
	private FSMSystem.ACTION executeWaitTasks( FSMSystem fsm ) {
		executeAllState(fsm);
		if ( _taskQ.isEmpty ) {
			fsm.next();
			return FSMSystem.ACTION.WAIT;
		}
		return FSMSystem.ACTION.WAIT;
	}

	// チュートリアル.
	private void entryTutorial( FSMSystem fsm ) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// シーン初回のイベント
		_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.FIRST_IN_RANKERS_UNION_BASE );

		// ランキング初回遷移
		RankingDriver ranking = SingletonBase<DataManager>.getInstance().ranking;
		if( ranking.isExistCurrentSeason() ){
			_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.RANKING_BOARD_FIRST_TIME );
		}
		else{
			_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.RANKING_BOARD_DISP_EVENT_FIRST_TIME );
		}
		// ランキング集計終了通知
		if( !ranking.isExistLastSeason() || !ranking.getLastSeason().isFixed ){
			_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.BEFORE_RANKING_FIXED_NOTIFY );
		}
		else {
			_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.RANKERS_UNION_BASE, TutorialDef.TIMING.AFTER_RANKING_FIXED_NOTIFY );
		}

		if( _firstVisitFlg ) {
			// This is the task that clears _firstVisitFlg and turns clicks back on, once the
			// tutorials ahead of it have run.
			tasks.Add( new Task( () => {
				_firstVisitFlg = false;
				_ui.setClickable( true );
			} ) );
		}

		// A first visit always adds the task above, so for example a first visit with no tutorial
		// events still gives Count 1 and sets this to true.
		_isExecTutorial = tasks.Count > 0;
		if( _isExecTutorial ){
			_taskQ.add( tasks );
		}
		// The newer tutorial system is run on every entry, whether or not tasks were queued.
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial( NewTutorialDef.TIMING.ON_RANKERS_UNION_START, null );
	}

	// ストーリー.
	private void entryStory( FSMSystem fsm ) {
		if ( _isExecTutorial ) {
			return;
		}
		
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// Story tasks are added only when the previous scene qualifies. addStoryTasks is not
		// called otherwise.
		if( isDispStoryExRanker() && addStoryTasks( tasks ) ) {
			_taskQ.add( tasks );
		}
	}

	// 待機.
	private void entryIdle( FSMSystem fsm ) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// 勲章の状態をチェック
		if( checkMasterMedal( tasks, SingletonBase<DataManager>.getInstance().player.getMine() ) ) {
			_taskQ.add( tasks );
		}
	}

	// 全ステート化の処理を更新.
	private FSMSystem.ACTION executeAllState( FSMSystem fsm ) {
		if ( !_isInit ) {
			return FSMSystem.ACTION.WAIT;
		}

		// カメラを更新.
		if ( _camera != null ) {
			_camera.update();
		}

		//プレイヤー更新.
		_playerCtrl.update();

		// タスク処理.
		_taskQ.execute();
		return FSMSystem.ACTION.WAIT;
	}

	// =============================================
	// 当たり判定.

	// ユニットを選択しているかどうか.
	private bool hitTest(IRankersUnionBasePlayerUnit player, InputReceiver.TouchArg touch, Camera camera) {
		// A unit with no collider can never be hit.
		if ( player.col == null ) {
			return false;
		}
		return InputReceiver.isHit( touch.touch, player.col, camera );
	}

	// =============================================
	// ユーティリティ.

	// ベースシーンを始める演出を生成する.
	protected bool addBaseStartCutInTasks( TaskSystem.Tasks tasks, System.Action<AbstractEffect> preEmit ) {
		// The emit happens when the task runs. preEmit is handed to the effect manager and
		// receives the created effect.
		tasks.Add( new Task( () => {
			SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen( PathDef.PACK_TYPE.COMMON_SCREEN, "RankersUnionBaseComment", transform, preEmit );
		} ) );
		return true;
	}

	///プレハブを準備
	private void loadPrefabs( System.Action onEnd ) {
		// バインドする3Dアセットのインスタンスを生成する.
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		MultipleAction action = new MultipleAction();

		List<System.Action<System.Action>> creates = new List<System.Action<System.Action>>();
		foreach( PrefabCreateParam param in _prefabCreateParams ) {

			PrefabCreateParam p = param;
			string path = p.path;
			creates.Add( ( System.Action onFinishedOne ) => {
				IHandle hdl = null;
				hdl = rm.loadAsync<GameObject>( path, (GameObject prefab) => {
					// A failed load reports an error and returns without calling onFinishedOne for
					// that entry.
					if ( rm.isFailed( hdl ) ) {
						ErrorManager.ERROR err = ErrorManager.ERROR.BATTLE_EXIT_AND_RELOAD;
						ErrorManager on = SingletonBase<ErrorManager>.getInstance();
						on.error( err, null );
						return;
					}
					// Only the first handle for a path is kept for unloading.
					if ( !_prefabHdls.ContainsKey(path) ) {
						_prefabHdls.Add( path, hdl );
					}
					onLoadedPrefabs( p, prefab );
					onFinishedOne();
				}, ResourceManager.IMPORTANCE.MIDDLE );
			} );
		}
		action.execute( creates, onEnd );
	}
	// プレハブ生成.
	private void onLoadedPrefabs( PrefabCreateParam param, GameObject prefab ) {
		string assetName = param.path;

		//プレハブの存在が無い場合
		if ( prefab == null ) {
			return;
		}

		GameObject attachGo = param.attachGo;
		if ( attachGo == null ) {
			return;
		}

		// インスタンス生成.
		GameObject obj = Instantiate( prefab ) as GameObject;
		if ( obj == null ) {
			return;
		}

		// Parenting keeps the local transform and leaves the layer unchanged.
		obj.transform.SetParentKeepingLocalWithoutLayer(attachGo.transform);

		AbstractPrefab pr = obj.GetComponent<AbstractPrefab>();
		if ( pr == null ) {
			return;
		}

		// パンくずリストのパラメータ.
		pr.setParam( param.prefabParam );

		{
			// クエストポイントの当たり判定を取得しておく.
			RankersUnionBaseModel model = pr as RankersUnionBaseModel;
			if( model != null ) {
				_championCardBox = model.jukeBox;
			}
		}
		RankersUnionBaseCharacterPlacePointRoot point = pr as RankersUnionBaseCharacterPlacePointRoot;
		if ( point != null ) {
			_characterPlaceRoot = point;
		}
	}

	///ストーリーを見るタイミング
	private bool isDispStoryExRanker(){
		// Story content appears only when the player arrives from WORLD_MAP or LOST_ARCHIVE,
		// judged by the name of the previous scene.
		string prevScene = SingletonBaseWithGameObject<SectionManager>.getInstance().prevSceneName;
		return ( prevScene == SCENE_NAMES[SCENE.WORLD_MAP] || prevScene == SCENE_NAMES[SCENE.LOST_ARCHIVE] );
	}

	///ストーリー
	private bool addStoryTasks( TaskSystem.Tasks tasks ){
		// A lost-story event takes priority. Ex-ranker story tasks are tried only when it adds
		// none.
		StoryManager storyMgr = SingletonBase<StoryManager>.getInstance();
		if( storyMgr.addLostStoryTask(tasks, receiveStoryMessageNotification ) ){ return true; }
		if( storyMgr.addExRankerStoryTasks( tasks, receiveStoryMessageNotification ) ){ return true; }

		return false;
	}

	//============================================================
	// 入力処理.
	//============================================================
	private void tap( object obj ) {
		if( _isMovingScene ) {
			return;
		}

		var touch = obj as InputReceiver.TouchArg;
		if ( touch == null ) {
			return;
		}

		var camera = _camera.camera;

		// クエストポイントをタップしたか.
		foreach( IRankersUnionBasePlayerUnit player in _playerCtrl.units ) {
			if ( hitTest( player, touch, camera ) ) {
				player.onClick();
				return;
			}
		}

		//ランキングボードをタップしたかどうか
		if( InputReceiver.isHit( touch.touch, _championCardBox, camera ) ) {
			// The board click goes through the shared decide-button handler.
			UIInteractionUtils.clickDecideButtonProc(() => {
				return _ui.onClickRankingBoard();
			});
			return;
		}
	}

	/// チュートリアルメッセージの通知.
	private void addTutorialTasks( TaskSystem.Tasks tasks ) {
		// Empty task lists are dropped, so they never keep _taskQ non-empty.
		if( tasks.Count <= 0 ) { return; }
		_taskQ.add( tasks );
	}
}
