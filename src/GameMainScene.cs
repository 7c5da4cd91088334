using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The dungeon (GameMain) scene: holds the controllers of the dungeon game and runs its turns.
/// A turn runs TURN_START (turn_start, the hand dealt), the others' turns (heritages, enemies,
/// replies and actions of the other players, eliminators), then waits in IDLE for the player: a
/// focused card goes through PLAYER_INPUT (choosing its targets) to PLAYER_PROCESS, after which the
/// turn ends (TURN_END, turn_end); "standby OK" sends the replies (REPLY_PROCESS) and ends it too.
/// A turn ended on the floor's goal asks whether to go on (CHECK_GOAL). A dead player is offered to
/// continue; a reserved encounter pushes the Battle scene and waits for it to pop.
/// </summary>
public class GameMainScene : GameSceneRoot
{
	/// <summary>
	/// The controllers, in the order createControllers returns them.
	/// </summary>
	public enum CONTROLLER
	{
		UNIT,
		DUNGEON,
		HERITAGE,
		CAMERA,
		COCKPIT,
		SHADOW,
	}

	/// <summary>
	/// The scene states, in turn order: fsm.next() goes to the following one.
	/// </summary>
	public enum SCENE_STATE
	{
		LOADING,
		LOADING2,
		APPEAR,
		TURN_START,
		HERITAGE_PROCESS,
		ENEMY_PROCESS,
		REAL_REPLY,
		REAL_PROCESS,
		ELI_PROCESS,
		QUESTION_PROCESS,
		PLAYER_PRE_PROCESS,
		IDLE,
		PLAYER_INPUT,
		PLAYER_PROCESS,
		TURN_END,
		CHECK_GOAL,
		CONTINUE,
		BATTLE,
		REPLY_PROCESS,
	}

	/// <summary>
	/// The states others can hook through entryStateActionList and exitStateActionList.
	/// </summary>
	public enum STATE
	{
		LOADING,
		IDLE,
		PLAYER_PROCESS,
		REAL_PROCESS,
		REPLY_PROCESS,
		DUNGEON_EVENT,	// 敵・遺産・消滅者の処理.
		BATTLE,
	}

	private static readonly Dictionary<SCENE_STATE, STATE> HOOK_STATES = new Dictionary<SCENE_STATE, STATE>()
	{
		{ SCENE_STATE.LOADING,			STATE.LOADING },
		{ SCENE_STATE.IDLE,				STATE.IDLE },
		{ SCENE_STATE.PLAYER_PROCESS,	STATE.PLAYER_PROCESS },
		{ SCENE_STATE.REAL_PROCESS,		STATE.REAL_PROCESS },
		{ SCENE_STATE.REPLY_PROCESS,	STATE.REPLY_PROCESS },
		{ SCENE_STATE.HERITAGE_PROCESS,	STATE.DUNGEON_EVENT },
		{ SCENE_STATE.ENEMY_PROCESS,	STATE.DUNGEON_EVENT },
		{ SCENE_STATE.ELI_PROCESS,		STATE.DUNGEON_EVENT },
		{ SCENE_STATE.BATTLE,			STATE.BATTLE },
	};

	/// <summary>
	/// The action log a card's process writes, by card type; other types write a plain MOVE log.
	/// </summary>
	private static readonly Dictionary<MasterCard.TYPE, DungeonActionLog.DeltaData.TYPE> ACTION_LOG_TYPES = new Dictionary<MasterCard.TYPE, DungeonActionLog.DeltaData.TYPE>()
	{
		{ MasterCard.TYPE.MOVE,	DungeonActionLog.DeltaData.TYPE.USE_MOVE },
		{ MasterCard.TYPE.COOP,	DungeonActionLog.DeltaData.TYPE.USE_COOP },
	};

	/// <summary>
	/// The kinds of card the hand holds in the dungeon (the battle's are dealt in the battle).
	/// </summary>
	private static readonly MasterCard.TYPE[] DUNGEON_CARD_TYPES = new MasterCard.TYPE[] { MasterCard.TYPE.MOVE, MasterCard.TYPE.SOLO, MasterCard.TYPE.COOP };

	private const float KEEP_ALIVE_INTERVAL = 60.0f;		// 待機中の生存通知間隔(秒).
	private const float LANDING_WAIT_TIME = 0.5f;			// 着弾演出の待ち時間(秒).

	[SerializeField]
	private GameObject _dungeonObjRoot = null;
	[SerializeField]
	private GameObject _playerObjRoot = null;
	[SerializeField]
	private GameObject _enemyObjRoot = null;
	[SerializeField]
	private GameObject _eliObjRoot = null;

	protected string _className = string.Empty;
	protected IGameMainController[] _controllers = null;
	protected GameMainCockpit _cockpitCtrl = null;
	protected FSMSystem _sceneStateSeq = new FSMSystem();
	protected TaskQueue _gameTaskQ = new TaskQueue();
	protected bool _isInit = false;
	protected bool _isMovingScene = false;

	private Action[] _entryStateActionList = new Action[ EnumExtension.Length<STATE>() ];
	private Action[] _exitStateActionList = new Action[ EnumExtension.Length<STATE>() ];
	private TutorialEventTask _tutorial = new TutorialEventTask();
	private GameMainGoodJobReceiver _gjReceiver = null;
	private TaskQueue _inputTaskQ = new TaskQueue();
	private Card _focusCard = null;
	private bool _isCancelInput = false;
	private Card _processCard = null;
	private List<uint> _processRoute = new List<uint>();
	private bool _isBattleReturned = false;
	private bool _isCardBattle = false;
	private bool _isShuffleApiSuccess = true;
	private float _keepAliveTime = 0f;

	public override CameraManager.LAYER listenLayer { get { return CameraManager.LAYER.FAR_3D; } }

	public GameMainUnit unitCtrl { get { return _controllers[ (int)CONTROLLER.UNIT ] as GameMainUnit; } }
	public GameMainDungeon dungeonCtrl { get { return _controllers[ (int)CONTROLLER.DUNGEON ] as GameMainDungeon; } }
	public GameMainHeritage heritageCtrl { get { return _controllers[ (int)CONTROLLER.HERITAGE ] as GameMainHeritage; } }
	public GameMainCamera cameraCtrl { get { return _controllers[ (int)CONTROLLER.CAMERA ] as GameMainCamera; } }
	public GameMainCockpit cockpitCtrl { get { return _controllers[ (int)CONTROLLER.COCKPIT ] as GameMainCockpit; } }
	public GameMainShadow shadowCtrl { get { return _controllers[ (int)CONTROLLER.SHADOW ] as GameMainShadow; } }

	public GameObject dungeonObjRoot { get { return _dungeonObjRoot; } }
	public GameObject playerObjRoot { get { return _playerObjRoot; } }
	public GameObject enemyObjRoot { get { return _enemyObjRoot; } }
	public GameObject eliObjRoot { get { return _eliObjRoot; } }

	public TutorialEventTask tutorial { get { return _tutorial; } }
	public GameMainGoodJobReceiver gjReceiver { get { return _gjReceiver; } }

	/// <summary>Called with no argument when the state is entered or left; indexed by STATE.</summary>
	public Action[] entryStateActionList { get { return _entryStateActionList; } }
	public Action[] exitStateActionList { get { return _exitStateActionList; } }

	public bool isIdle { get { return _isInit && _sceneStateSeq.getCurState<SCENE_STATE>() == SCENE_STATE.IDLE; } }
	public bool isShuffleApiSuccess { get { return _isShuffleApiSuccess; } }

	//============================================================
	// scene
	//============================================================
	protected virtual void Awake()
	{
		_className = GetType().Name;
		_controllers = createControllers();
	}

	public override void onSceneStartAfterUiLoaded( AbstractSceneParam param )
	{
		base.onSceneStartAfterUiLoaded( param );
		initCameras();
		foreach( IGameMainController controller in _controllers )
		{
			controller.init( this );
		}
		_tutorial.init( this, _cockpitCtrl, _gameTaskQ, true, null, null );
		NewTutorialManager.getInstance().init( this, onTutorialInterrupt, null, null );
		initFsm();
		playBgm();
		_isInit = true;
	}

	public override void onSceneEnd()
	{
		base.onSceneEnd();
		if( !_isInit )
		{
			return;
		}
		_inputTaskQ.forceEnd();
		_gameTaskQ.forceEnd();
		if( _gjReceiver != null )
		{
			_gjReceiver.destroy();
			_gjReceiver = null;
		}
		foreach( IGameMainController controller in _controllers )
		{
			controller.destroy();
		}
		SoundManager soundManager = SingletonBaseWithGameObject<SoundManager>.getInstance();
		if( soundManager != null )
		{
			soundManager.popBGM();
		}
	}

	/// <summary>
	/// The battle comes over the dungeon: its cameras go, and with them the cockpit's icons, which
	/// follow the dungeon through them.
	/// </summary>
	public override void onScenePush()
	{
		base.onScenePush();
		dungeonCtrl.onScenePush();
		cockpitCtrl.iconRoot.SetActive( false );
	}

	/// <summary>
	/// Back from the battle: the cameras are made again and the BATTLE state goes on.
	/// </summary>
	public override void onScenePop()
	{
		base.onScenePop();
		initCameras();
		dungeonCtrl.onScenePop();
		cockpitCtrl.iconRoot.SetActive( true );
		cockpitCtrl.initStatusFrameCtrl();
		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
		if( _sceneStateSeq.getCurState<SCENE_STATE>() == SCENE_STATE.BATTLE )
		{
			_isBattleReturned = true;
		}
	}

	protected override void Update()
	{
		base.Update();
		if( !_isInit )
		{
			return;
		}
		_sceneStateSeq.execute();
	}

	//============================================================
	// called by the controllers and the cockpit
	//============================================================
	/// <summary>
	/// A card was focused in the hand: while idle, its targets are chosen (PLAYER_INPUT).
	/// </summary>
	public void onFocusInCard( Card card, MasterCard.TYPE type )
	{
		if( !isIdle )
		{
			return;
		}
		_focusCard = card;
		setSceneState( SCENE_STATE.PLAYER_INPUT );
	}

	public void onFocusOutCard()
	{
		cancelPlayerInputTask();
	}

	/// <summary>
	/// Drops the target choice of the focused card; the scene goes back to IDLE.
	/// </summary>
	public void cancelPlayerInputTask()
	{
		if( _sceneStateSeq.getCurState<SCENE_STATE>() != SCENE_STATE.PLAYER_INPUT )
		{
			return;
		}
		_isCancelInput = true;
	}

	/// <summary>
	/// "Standby OK": the player ends the turn.
	/// </summary>
	public void onEndReplyCharge()
	{
		if( !isIdle )
		{
			return;
		}
		setSceneState( SCENE_STATE.REPLY_PROCESS );
	}

	/// <summary>
	/// Shows another player in the dungeon; false when the scene is busy or the player is not on
	/// this floor.
	/// </summary>
	public virtual bool onClickRealPCCell( RealPlayerCharacter chara )
	{
		if( !isIdle )
		{
			return false;
		}
		GameMainRealPlayerUnit unit = unitCtrl.realCtrl.getRealPlayer( chara.characterCode );
		if( unit == null || unit.obj == null )
		{
			return false;
		}
		cameraCtrl.setTarget( unit.obj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE, AbstractCameraController.Target.TYPE.LERP );
		return true;
	}

	/// <summary>
	/// An item is used on the player; the result is saved.
	/// </summary>
	public void onUseItem( AbstractItem item, Action<AbstractData, uint, Action> callback )
	{
		callback( unitCtrl.playerCtrl.unit, 1u, () => {
			_gameTaskQ.add( new LocalSaveTask() );
		} );
	}

	/// <summary>
	/// Another character is chosen: it becomes the current one, and the scene goes to its dungeon,
	/// or to the world map when it is in none.
	/// </summary>
	public void characterChange( uint characterId )
	{
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		if( characterId == player.currentCharacterId || _isMovingScene )
		{
			return;
		}
		PlayerCharacter character = player.getPlayerCharacter( characterId );
		player.setCurrentCharacterId( characterId );
		_isMovingScene = true;
		_gameTaskQ.add( new LocalSaveTask() );
		_gameTaskQ.add( new Task( () => {
			DungeonPlay dungeon = character.dungeon;
			SectionManager sectionMgr = SingletonBaseWithGameObject<SectionManager>.getInstance();
			if( dungeon.dungeonId != 0 )
			{
				sectionMgr.moveToDungeon( this, dungeon.dungeonId, dungeon.floorId, dungeon.appearId, dungeon.isInvite, false, false, false );
			}
			else
			{
				sectionMgr.moveToWorldMap( new NetworkApiWorldMapEntry(), null, null, SectionManager.FADE_TYPE.CAPTURE, true );
			}
		} ) );
	}

	/// <summary>
	/// Throws the hand cards of one kind away and deals new ones once card/shuffle succeeds;
	/// isShuffleApiSuccess stays false until then.
	/// </summary>
	public void shuffleHandCard( MasterCard.TYPE type, PossessionCard.TYPE posType )
	{
		PlayerCharacter chara = unitCtrl.playerCtrl.chara;
		PlayerDungeonPlay playerDungeon = chara.playerDungeon;
		NetworkApiCardShuffle api = new NetworkApiCardShuffle();
		foreach( PossessionCard card in playerDungeon.getHandCards( posType, type ) )
		{
			if( card != null )
			{
				api.cards.Add( card.data );
			}
		}
		if( api.cards.Count <= 0 )
		{
			return;
		}
		_isShuffleApiSuccess = false;
		api.successConnectCallback = ( request, response ) => {
			// Prize cards stay where they are; the others go to the discard pile first.
			if( posType != PossessionCard.TYPE.PRIZE )
			{
				foreach( PossessionCard card in playerDungeon.getHandCards( posType, type ) )
				{
					if( card != null )
					{
						chara.throwCard( card, true, true );
					}
				}
			}
			playerDungeon.reloadHandCards( this, posType, type, posType == PossessionCard.TYPE.PRIZE );
			_isShuffleApiSuccess = true;
		};
		_gameTaskQ.add( new NetworkApiTask( api ) );
		_gameTaskQ.add( new LocalSaveTask() );
	}

	/// <summary>
	/// The landing of a card's effect: its land effect and sound on every target point and unit.
	/// </summary>
	public virtual bool addCardEffectLandingTasks( ITaskHolder tasks, CardFunc.Target target, MasterCard card )
	{
		MasterDungeonCard dCard = card as MasterDungeonCard;
		if( dCard == null || target == null )
		{
			return false;
		}
		List<Transform> parents = new List<Transform>();
		if( target.points != null )
		{
			target.points.ForEach( ( point ) => { if( point.pointObj != null ) { parents.Add( point.pointObj.transform ); } } );
		}
		if( target.units != null )
		{
			target.units.ForEach( ( unit ) => { if( unit.obj != null ) { parents.Add( unit.obj.transform ); } } );
		}
		if( parents.Count <= 0 )
		{
			return false;
		}
		tasks.add( new Task( () => {
			EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();
			parents.ForEach( ( parent ) => {
				em.emitByName( PathDef.PACK_TYPE.CMN, dCard.landEffectPath, parent, (AbstractEffect eff) => {
					if( dCard.isLandColorChange )
					{
						eff.setColor( card.effectColor );
					}
				} );
			} );
			SingletonBaseWithGameObject<SoundManager>.getInstance().playSEByKey( dCard.landSEKey );
		} ) );
		tasks.add( new WaitTimeTask( LANDING_WAIT_TIME ) );
		return true;
	}

	/// <summary>
	/// The next floor: entry_next_floor and the move through the dungeon loading.
	/// </summary>
	public void moveNextFloor( uint nextFloorId )
	{
		PlayerCharacter chara = unitCtrl.playerCtrl.chara;
		_isMovingScene = true;
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToGameMain( true, chara.dungeon.dungeonId, nextFloorId, new NetworkApiDungeonEntryNextFloor(), null, true );
	}

	/// <summary>The dungeon is cleared: finish, taking the found treasures out.</summary>
	public void addClearDungeonTasks( TaskSystem.Tasks tasks )
	{
		addExitDungeonTasks( tasks, new NetworkApiDungeonFinish(), true );
	}

	/// <summary>The player got out: escape, taking the found treasures out.</summary>
	public void addEscapeDungeonTasks( TaskSystem.Tasks tasks )
	{
		addExitDungeonTasks( tasks, new NetworkApiDungeonEscape(), true );
	}

	/// <summary>The player gives up: give_up, leaving the found treasures behind.</summary>
	public void addGiveUpTasks( ITaskHolder tasks )
	{
		addExitDungeonTasks( tasks, new NetworkApiDungeonGiveUp(), false );
	}

	/// <summary>
	/// The field music, or the battle music while an eliminator threatens the floor.
	/// </summary>
	public void playBgmByEliminator()
	{
		SoundManager soundManager = SingletonBaseWithGameObject<SoundManager>.getInstance();
		string bgm = getBgmName();
		if( soundManager.isSameCurBGM( bgm ) )
		{
			return;
		}
		soundManager.popBGM();
		soundManager.pushBGMByName( bgm, false );
	}

	//============================================================
	// for the subclasses
	//============================================================
	protected virtual IGameMainController[] createControllers()
	{
		if( _cockpitCtrl == null )
		{
			_cockpitCtrl = GameObject.FindObjectOfType<GameMainCockpit>();
			Sys.assert( _cockpitCtrl != null, "Cockpit controller is not found in " + _className + "." );
		}
		IGameMainController[] result = new IGameMainController[] {
			new GameMainUnit(),
			new GameMainDungeon(),
			new GameMainHeritage(),
			new GameMainCamera(),
			_cockpitCtrl,
			new GameMainShadow()
		};
		Sys.assert( result.Length == EnumExtension.Length<CONTROLLER>(), "Controllers length is invalid in " + _className + "." );
		return result;
	}

	protected void initCameras()
	{
		CameraManager cm = CameraManager.getInstance();
		Camera farCamera = cm.getCamera( CameraManager.LAYER.FAR_3D );
		Camera nearCamera = cm.getCamera( CameraManager.LAYER.NEAR_3D );
		Sys.assert( farCamera != null, "far 3d camera is null." );
		Sys.assert( nearCamera != null, "near 3d camera is null." );
		cameraCtrl.setCameraObj( farCamera.gameObject, nearCamera.gameObject );
	}

	protected void playBgm()
	{
		SingletonBaseWithGameObject<SoundManager>.getInstance().pushBGMByName( getBgmName(), true );
	}

	protected void setSceneState( SCENE_STATE state )
	{
		_sceneStateSeq.setState( state );
	}

	/// <summary>
	/// The floor's opening messages: the first ones on the first visit, random ones later.
	/// </summary>
	protected void addVisitedFloorTasks( TaskSystem.Tasks tasks )
	{
		PlayerCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		PlayerDungeonFloor floorInfo = unitCtrl.playerCtrl.player.dungeonInfo.getFloor( chara.dungeon.dungeonId, chara.dungeon.floorId );
		DungeonFloor floor = chara.getPlayingDungeonFloor().data;
		List<AbstractDungeonMessage> messages = floorInfo.isVisited ? floor.getIntroWithRandom() : floor.firstIntro;
		if( messages != null && messages.Count > 0 )
		{
			GameMainSceneUtils.addDungeonFloorMessageTasks( tasks, messages );
		}
		tasks.Add( new Task( () => {
			floorInfo.isVisited = true;
		} ) );
		tasks.Add( new LocalSaveTask() );
	}

	/// <summary>
	/// Sends the replies the player chose; the tutorial sends none.
	/// </summary>
	protected virtual void addNetworkApiReplyTasks( TaskSystem tasks, List<ReplyTarget> targets )
	{
		NetworkApiDungeonCreateReplys api = new NetworkApiDungeonCreateReplys();
		api.targets = targets;
		tasks.add( new NetworkApiTask( api ) );
	}

	//============================================================
	// state machine
	//============================================================
	protected virtual void initFsm()
	{
		_sceneStateSeq.init<SCENE_STATE>( new Dictionary<SCENE_STATE, FSMState>() {
			{ SCENE_STATE.LOADING,				new FSMState( entryAllState,			executeLoading,			exitAllState ) },
			{ SCENE_STATE.LOADING2,				new FSMState( entryAllState,			executeLoading2,		exitAllState ) },
			{ SCENE_STATE.APPEAR,				new FSMState( entryAppear,				executeAppear,			exitAllState ) },
			{ SCENE_STATE.TURN_START,			new FSMState( entryTurnStart,			executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.HERITAGE_PROCESS,		new FSMState( entryHeritageProcess,		executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.ENEMY_PROCESS,		new FSMState( entryEnemyProcess,		executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.REAL_REPLY,			new FSMState( entryRealReply,			executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.REAL_PROCESS,			new FSMState( entryRealProcess,			executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.ELI_PROCESS,			new FSMState( entryEliProcess,			executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.QUESTION_PROCESS,		new FSMState( entryQuestionProcess,		executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.PLAYER_PRE_PROCESS,	new FSMState( entryPlayerPreProcess,	executeTaskQ,			exitAllState ) },
			{ SCENE_STATE.IDLE,					new FSMState( entryIdle,				executeIdle,			exitAllState ) },
			{ SCENE_STATE.PLAYER_INPUT,			new FSMState( entryPlayerInput,			executePlayerInput,		exitAllState ) },
			{ SCENE_STATE.PLAYER_PROCESS,		new FSMState( entryPlayerProcess,		executePlayerProcess,	exitAllState ) },
			{ SCENE_STATE.TURN_END,				new FSMState( entryTurnEnd,				executeTurnEnd,			exitAllState ) },
			{ SCENE_STATE.CHECK_GOAL,			new FSMState( entryCheckGoal,			executeCheckGoal,		exitAllState ) },
			{ SCENE_STATE.CONTINUE,				new FSMState( entryContinue,			executeTaskQSimple,		exitAllState ) },
			{ SCENE_STATE.BATTLE,				new FSMState( entryBattle,				executeBattle,			exitBattle ) },
			{ SCENE_STATE.REPLY_PROCESS,		new FSMState( entryReplyProcess,		executeReplyProcess,	exitAllState ) },
		} );
		setSceneState( SCENE_STATE.LOADING );
		_sceneStateSeq.execute();
	}

	/// <summary>Runs the hooks registered for the state entered.</summary>
	protected void entryAllState( FSMSystem fsm )
	{
		callStateAction( _entryStateActionList, fsm.getCurState<SCENE_STATE>() );
	}

	/// <summary>Runs the hooks registered for the state left.</summary>
	protected void exitAllState( FSMSystem fsm )
	{
		callStateAction( _exitStateActionList, fsm.getCurState<SCENE_STATE>() );
	}

	/// <summary>What every state does each frame: the controllers and the good-job receiver run.</summary>
	protected void executeAllState( FSMSystem fsm )
	{
		foreach( IGameMainController controller in _controllers )
		{
			controller.update();
		}
		if( _gjReceiver != null )
		{
			_gjReceiver.update();
		}
	}

	/// <summary>Runs the scene's tasks; once they are done, the next state follows (or the battle).</summary>
	protected FSMSystem.ACTION executeTaskQ( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		if( !_gameTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		if( isBattleReserved() )
		{
			setSceneState( SCENE_STATE.BATTLE );
		}
		else
		{
			fsm.next();
		}
		return FSMSystem.ACTION.END;
	}

	/// <summary>Runs the scene's tasks; the tasks themselves lead on.</summary>
	protected FSMSystem.ACTION executeTaskQSimple( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		return FSMSystem.ACTION.END;
	}

	/// <summary>Waits for every controller to load, then opens the section.</summary>
	protected virtual FSMSystem.ACTION executeLoading( FSMSystem fsm )
	{
		executeAllState( fsm );
		foreach( IGameMainController controller in _controllers )
		{
			if( !controller.isFinishedLoading() )
			{
				return FSMSystem.ACTION.END;
			}
		}
		foreach( IGameMainController controller in _controllers )
		{
			controller.onLoaded();
		}
		cockpitCtrl.initStatusFrameCtrl();
		createGoodJobReceiver();
		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
		fsm.next();
		return FSMSystem.ACTION.END;
	}

	/// <summary>Waits until the section has opened.</summary>
	protected FSMSystem.ACTION executeLoading2( FSMSystem fsm )
	{
		executeAllState( fsm );
		if( SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting )
		{
			return FSMSystem.ACTION.END;
		}
		fsm.next();
		return FSMSystem.ACTION.END;
	}

	protected virtual void entryAppear( FSMSystem fsm )
	{
		entryAllState( fsm );
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		tasks.Add( new WaitTimeTask( 0.5f ) );
		unitCtrl.playerCtrl.addAppearTasks( tasks );
		addVisitedFloorTasks( tasks );
		_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.DUNGEON_ENTER );
		_gameTaskQ.add( tasks );
	}

	/// <summary>
	/// After the appearance a card left half done (saved before the app stopped) is carried on;
	/// otherwise the first turn starts.
	/// </summary>
	protected FSMSystem.ACTION executeAppear( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		if( !_gameTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		PlayerDungeonPlay playerDungeon = unitCtrl.playerCtrl.chara.playerDungeon;
		if( playerDungeon.cardSelectResult != null || playerDungeon.effProc != null )
		{
			setSceneState( SCENE_STATE.PLAYER_PROCESS );
		}
		else
		{
			fsm.next();
		}
		return FSMSystem.ACTION.END;
	}

	protected virtual void entryTurnStart( FSMSystem fsm )
	{
		entryAllState( fsm );
		GameMainPlayer pCtrl = unitCtrl.playerCtrl;
		PlayerDungeonPlay playerDungeon = pCtrl.chara.playerDungeon;
		NetworkApiDungeonTurnStart api = new NetworkApiDungeonTurnStart();
		// Escape mode the server does not know of yet starts with this turn.
		api.isStartEscape = playerDungeon.isEscape && !playerDungeon.isEscapeFromServer;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		tasks.Add( new NetworkApiTask( api ) );
		tasks.Add( new Task( () => {
			pCtrl.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.TURN_START );
			// The hand's empty slots are dealt from the deck, the class cards and the prizes.
			foreach( MasterCard.TYPE type in DUNGEON_CARD_TYPES )
			{
				playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.DECK, type );
				playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.CLASS, type );
				playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.PRIZE, type );
			}
		} ) );
		tasks.Add( new LocalSaveTask() );
		_gameTaskQ.add( tasks );
	}

	protected void entryHeritageProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		heritageCtrl.addEventTasks( tasks );
		_gameTaskQ.add( tasks );
	}

	protected void entryEnemyProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		unitCtrl.enemyCtrl.addEventTasks( tasks );
		_gameTaskQ.add( tasks );
	}

	/// <summary>The replies the other players sent to this player.</summary>
	protected void entryRealReply( FSMSystem fsm )
	{
		entryAllState( fsm );
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		unitCtrl.realCtrl.addReplyTasks( tasks );
		_gameTaskQ.add( tasks );
	}

	/// <summary>The actions of the other players since the last turn.</summary>
	protected virtual void entryRealProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		unitCtrl.realCtrl.addProcessTasks( tasks );
		_gameTaskQ.add( tasks );
	}

	protected void entryEliProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		unitCtrl.eliCtrl.addEventTasks( tasks );
		_gameTaskQ.add( tasks );
	}

	protected virtual void entryQuestionProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
	}

	/// <summary>The camera comes back to the player before the player's turn.</summary>
	protected void entryPlayerPreProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
		_gameTaskQ.add( new Task( () => {
			GameMainSceneUtils.setCameraTargetPlayer( this, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE );
		} ) );
		_gameTaskQ.add( cameraCtrl.createWaitCameraFixTask() );
	}

	protected virtual void entryIdle( FSMSystem fsm )
	{
		entryAllState( fsm );
		_keepAliveTime = 0f;
		cameraCtrl.isAllowedInput = true;
		// the right lists show the missions and the players as they now stand, and the mission list opens
		cockpitCtrl.addRightListUpdateTasks( _gameTaskQ );
		cockpitCtrl.addSetEnableMissionListOpenTasks( _gameTaskQ );
	}

	/// <summary>
	/// Waits for the player; a dead player's turn ends, and the dungeon hears from this client
	/// every KEEP_ALIVE_INTERVAL seconds meanwhile.
	/// </summary>
	protected FSMSystem.ACTION executeIdle( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		if( !_gameTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		if( unitCtrl.playerCtrl.chara.isDead() )
		{
			setSceneState( SCENE_STATE.TURN_END );
			return FSMSystem.ACTION.END;
		}
		_keepAliveTime += Time.deltaTime;
		if( _keepAliveTime >= KEEP_ALIVE_INTERVAL )
		{
			_keepAliveTime = 0f;
			_gameTaskQ.add( new NetworkApiTask( new NetworkApiDungeonKeepAlive() ) );
		}
		return FSMSystem.ACTION.END;
	}

	/// <summary>The focused card's targets are chosen.</summary>
	protected void entryPlayerInput( FSMSystem fsm )
	{
		entryAllState( fsm );
		_isCancelInput = false;
		unitCtrl.playerCtrl.chara.playerDungeon.setCardSelectResult( null );
		DungeonCard card = _focusCard as DungeonCard;
		if( card != null )
		{
			card.addSelectTasks( _inputTaskQ, this );
		}
	}

	/// <summary>
	/// A chosen target leads to the card's process; a cancel or a card with nothing to choose
	/// leads back to IDLE.
	/// </summary>
	protected FSMSystem.ACTION executePlayerInput( FSMSystem fsm )
	{
		executeAllState( fsm );
		if( _isCancelInput )
		{
			_isCancelInput = false;
			_inputTaskQ.forceEnd();
			setSceneState( SCENE_STATE.IDLE );
			return FSMSystem.ACTION.END;
		}
		_inputTaskQ.execute();
		if( !_inputTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		_focusCard = null;
		setSceneState( unitCtrl.playerCtrl.chara.playerDungeon.cardSelectResult != null ? SCENE_STATE.PLAYER_PROCESS : SCENE_STATE.IDLE );
		return FSMSystem.ACTION.END;
	}

	/// <summary>
	/// The chosen card runs; what it changed is written to the group's action log afterwards.
	/// </summary>
	protected void entryPlayerProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
		cameraCtrl.isAllowedInput = false;
		GameMainPlayer pCtrl = unitCtrl.playerCtrl;
		PlayerCharacter chara = pCtrl.chara;
		AbstractCardSelect.Result selResult = chara.playerDungeon.cardSelectResult;
		_processCard = ( selResult != null ) ? selResult.card : null;
		_processRoute = ( selResult != null && selResult.moveRoute != null ) ? new List<uint>( selResult.moveRoute ) : new List<uint>();
		if( _processCard != null )
		{
			DungeonActionLog.DeltaData.TYPE logType = DungeonActionLog.DeltaData.TYPE.MOVE;
			ACTION_LOG_TYPES.TryGetValue( _processCard.m.type, out logType );
			chara.updateActionLogCache( logType );
			if( logType == DungeonActionLog.DeltaData.TYPE.USE_COOP )
			{
				chara.setActionLogCacheCoopCard( _processCard, new CardFunc.Target( selResult.points, selResult.units, selResult.moveRoute, selResult.routes ) );
			}
		}
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		pCtrl.addProcessTasks( tasks );
		tasks.Add( new Task( () => {
			addActionLogTasks( chara );
		} ) );
		_gameTaskQ.add( tasks );
	}

	protected FSMSystem.ACTION executePlayerProcess( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		PlayerCharacter chara = unitCtrl.playerCtrl.chara;
		// A battle ends the card's walk on the enemy's point; it comes once the rest of the card's
		// process has run.
		_isCardBattle = isBattleReserved();
		if( _isCardBattle )
		{
			chara.playerDungeon.clearSelectedCard();
		}
		if( !_gameTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		chara.playerDungeon.clearSelectedCard();
		// A used card ends the player's turn, as its confirmation says (DUNGEON_TURN_END_CONTEXT).
		setSceneState( _isCardBattle ? SCENE_STATE.BATTLE : SCENE_STATE.TURN_END );
		return FSMSystem.ACTION.END;
	}

	protected virtual void entryTurnEnd( FSMSystem fsm )
	{
		entryAllState( fsm );
		GameMainPlayer pCtrl = unitCtrl.playerCtrl;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		dungeonCtrl.addProgressTurnTasks( tasks );
		unitCtrl.eliCtrl.updateByTurnEnd();
		tasks.Add( new Task( () => {
			pCtrl.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.TURN_END );
		} ) );
		tasks.Add( new NetworkApiTask( new NetworkApiDungeonTurnEnd() ) );
		tasks.Add( new LocalSaveTask() );
		_gameTaskQ.add( tasks );
	}

	protected FSMSystem.ACTION executeTurnEnd( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		if( !_gameTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		fsm.next();
		return FSMSystem.ACTION.END;
	}

	/// <summary>
	/// A player who ends the turn on the floor's goal is asked whether to go on: to the next
	/// floor, or out of a cleared dungeon.
	/// </summary>
	protected virtual void entryCheckGoal( FSMSystem fsm )
	{
		entryAllState( fsm );
		GameMainPlayer pCtrl = unitCtrl.playerCtrl;
		GameMainDungeonPoint point = dungeonCtrl.getPoint( pCtrl.chara.dungeon.pointId );
		if( pCtrl.chara.isDead() || point == null || !point.isGoal )
		{
			return;
		}
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		GameMainSceneUtils.addGoalTasks( tasks, this, point, ( after ) => { _gameTaskQ.add( after ); } );
		_gameTaskQ.add( tasks );
	}

	/// <summary>A dead player is offered to continue; otherwise the next turn starts.</summary>
	protected FSMSystem.ACTION executeCheckGoal( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		if( !_gameTaskQ.isEmpty || _isMovingScene )
		{
			return FSMSystem.ACTION.END;
		}
		setSceneState( unitCtrl.playerCtrl.chara.isDead() ? SCENE_STATE.CONTINUE : SCENE_STATE.TURN_START );
		return FSMSystem.ACTION.END;
	}

	/// <summary>Revived with an item, the player plays on; giving up leaves the dungeon.</summary>
	protected void entryContinue( FSMSystem fsm )
	{
		entryAllState( fsm );
		_gameTaskQ.add( new ContinueDialogTask(
			() => { setSceneState( SCENE_STATE.TURN_START ); },
			() => { addGiveUpTasks( _gameTaskQ ); },
			null, null, true, onUseItem ) );
	}

	/// <summary>The reserved encounter: battle_start, and the Battle scene over this one.</summary>
	protected void entryBattle( FSMSystem fsm )
	{
		entryAllState( fsm );
		_isBattleReturned = false;
		NetworkApiDungeonBattleStart api = new NetworkApiDungeonBattleStart();
		api.appearId = unitCtrl.playerCtrl.chara.playerDungeon.enemyBattle.enemy.appearId;
		SectionManager.SectionParam param = new SectionManager.SectionParam();
		param.nextSceneName = "Battle";
		param.networkApi = api;
		param.isSave = true;
		param.moveType = SectionManager.MOVE_TYPE.PUSH;
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection( param );
	}

	/// <summary>
	/// Back from the battle: the field takes the result (beaten enemies go, an escape walks its
	/// route); a card's battle ends the turn, and one before the player's card leads to the player's turn.
	/// </summary>
	protected FSMSystem.ACTION executeBattle( FSMSystem fsm )
	{
		if( !_isBattleReturned )
		{
			return FSMSystem.ACTION.END;
		}
		executeAllState( fsm );
		GameMainPlayer pCtrl = unitCtrl.playerCtrl;
		PlayerDungeonPlay playerDungeon = pCtrl.chara.playerDungeon;
		if( playerDungeon.enemyBattle.enemy != null )
		{
			Enemy enemy = playerDungeon.enemyBattle.enemy;
			playerDungeon.setBattle( new EnemyBattle() );
			pCtrl.onEndBattle( enemy );
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			unitCtrl.enemyCtrl.addAfterBattleProcessTasks( tasks );
			tasks.Add( new Task( () => { playBgmByEliminator(); } ) );
			tasks.Add( new LocalSaveTask() );
			_gameTaskQ.add( tasks );
		}
		_gameTaskQ.execute();
		if( !_gameTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		if( pCtrl.chara.isDead() )
		{
			setSceneState( SCENE_STATE.TURN_END );
		}
		else
		{
			setSceneState( playerDungeon.cardSelectResult != null ? SCENE_STATE.PLAYER_PROCESS : ( _isCardBattle ? SCENE_STATE.TURN_END : SCENE_STATE.IDLE ) );
		}
		return FSMSystem.ACTION.END;
	}

	protected void exitBattle( FSMSystem fsm )
	{
		exitAllState( fsm );
		_isBattleReturned = false;
		_isCardBattle = false;
	}

	/// <summary>"Standby OK": the chosen replies are sent, and the turn ends.</summary>
	protected virtual void entryReplyProcess( FSMSystem fsm )
	{
		entryAllState( fsm );
		CharacterDungeonFloor floor = unitCtrl.playerCtrl.chara.getPlayingDungeonFloor();
		List<ReplyTarget> targets = new List<ReplyTarget>();
		foreach( AbstractCharacter character in floor.replySelectedCharacters.Values )
		{
			targets.AddRange( floor.getReplyTargets( character ) );
		}
		if( targets.Count > 0 )
		{
			TaskSystem replyTasks = new TaskSystem();
			addNetworkApiReplyTasks( replyTasks, targets );
			_gameTaskQ.add( replyTasks );
		}
		_gameTaskQ.add( new Task( () => {
			floor.clearReplyTargets();
			floor.clearReplySelectedCharacter();
		} ) );
		_gameTaskQ.add( new LocalSaveTask() );
	}

	protected FSMSystem.ACTION executeReplyProcess( FSMSystem fsm )
	{
		executeAllState( fsm );
		_gameTaskQ.execute();
		if( !_gameTaskQ.isEmpty )
		{
			return FSMSystem.ACTION.END;
		}
		setSceneState( SCENE_STATE.TURN_END );
		return FSMSystem.ACTION.END;
	}

	//============================================================
	// private
	//============================================================
	private static void callStateAction( Action[] actions, SCENE_STATE sceneState )
	{
		STATE state;
		if( !HOOK_STATES.TryGetValue( sceneState, out state ) )
		{
			return;
		}
		Action action = actions[ (int)state ];
		if( action != null )
		{
			action();
		}
	}

	private bool isBattleReserved()
	{
		if( !_isInit )
		{
			return false;
		}
		EnemyBattle enemyBattle = unitCtrl.playerCtrl.chara.playerDungeon.enemyBattle;
		return enemyBattle != null && enemyBattle.enemy != null && !enemyBattle.enemy.isDead();
	}

	/// <summary>
	/// The log of the card just played: a move lists the points walked up to where the player
	/// stopped.
	/// </summary>
	private void addActionLogTasks( PlayerCharacter chara )
	{
		if( _processCard == null )
		{
			return;
		}
		if( _processCard.m.type == MasterCard.TYPE.MOVE )
		{
			uint endPointId = chara.dungeon.pointId;
			if( !_processRoute.Contains( endPointId ) )
			{
				_processRoute = new List<uint>() { endPointId };
			}
			foreach( uint pointId in _processRoute )
			{
				chara.addActionLogCacheMovePoint( pointId );
				if( pointId == endPointId )
				{
					break;
				}
			}
		}
		_processCard = null;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		chara.addNetworkApiActionLogTasksFromCache( tasks );
		_gameTaskQ.add( tasks );
	}

	private void addExitDungeonTasks( ITaskHolder tasks, AbstractNetworkApiDungeonExit api, bool isTakeOut )
	{
		PlayerCharacter chara = unitCtrl.playerCtrl.chara;
		tasks.add( new Task( () => {
			if( _isMovingScene )
			{
				return;
			}
			_isMovingScene = true;
			api.dungeonId = chara.dungeon.dungeonId;
			api.floorId = chara.dungeon.floorId;
			api.pointId = chara.dungeon.pointId;
			if( isTakeOut )
			{
				api.addCard( chara.getTempCards().ToArray() );
				api.addItem( new List<AbstractItem>( chara.getTempItems().Values ).ToArray() );
				api.addLost( new List<Lost>( chara.getTempLosts().Values ).ToArray() );
			}
			// The dungeon record goes once the server has closed it; the play state is reset when
			// the world map comes.
			api.postConnectCallback = ( NetworkRequest request ) => {
				chara.removePlayingCharacterDungeon();
			};
			SingletonBaseWithGameObject<SectionManager>.getInstance().moveToWorldMap( api, () => {
				chara.initPlayerDungeon();
			}, null, SectionManager.FADE_TYPE.CAPTURE, true );
		} ) );
	}

	private string getBgmName()
	{
		PlayerCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		MasterDungeon m = SingletonBase<DataManager>.getInstance().masterDungeon.get( chara.dungeon.dungeonId );
		foreach( GameMainEliminatorUnit eliminator in unitCtrl.eliCtrl.getAllEliminators().Values )
		{
			if( !eliminator.isThreat )
			{
				continue;
			}
			string bgm = eliminator.data.m.battleBgmName;
			return string.IsNullOrEmpty( bgm ) ? m.getBattleBgmName( chara.dungeon.floorId ) : bgm;
		}
		return m.getFieldBgmName( chara.dungeon.floorId );
	}

	/// <summary>
	/// The good-job receiver stands on the floor's start point, where the thanks of the others
	/// are shown.
	/// </summary>
	private void createGoodJobReceiver()
	{
		uint startPointId = unitCtrl.playerCtrl.chara.playerDungeon.startPointId;
		if( startPointId == 0 || !dungeonCtrl.isExistPoint( startPointId ) )
		{
			return;
		}
		_gjReceiver = new GameMainGoodJobReceiver( dungeonCtrl.getPoint( startPointId ), this );
		_gjReceiver.initModel();
	}

	private void onTutorialInterrupt( TaskSystem.Tasks tasks )
	{
		_gameTaskQ.add( tasks );
	}
}
