/*
 * Runs one battle as a state machine. onSceneStartAfterUiLoaded builds six controllers, the
 * background and the BGM, then enters LOADING_1ST, which waits for sound, effect and motion packs.
 * LOADING_2ND waits for cut data and the saved battle, then either plays the appear cut-in or
 * resumes a saved battle. The turn loop goes: player pre-process, idle (waiting for cockpit
 * input), player process, player post-process, optional real-assist attacks and formation, then
 * enemy pre-process, process and post-process. It repeats until enemy death, game over or escape.
 * State entries queue logic on _gameTaskQ and presentation cuts on _cutTaskQ; execute handlers
 * pump these queues every frame, and callbacks at the end of cuts call setSceneState to move on.
 * Progress is serialized into _battle through the battle log and saved at several points, so a
 * restarted battle can continue where it stopped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleScene : GameSceneRoot
{
	/// <summary>
	/// Same signature as the four add*ConditionCutInTasks methods below. Each of them appends one
	/// task that emits a screen prefab only if conditionDelegate returns true at the time the task
	/// runs, not when it is added.
	/// </summary>
	public delegate bool AddConditionCutInTasks( TaskSystem.Tasks tasks, Func<bool> conditionDelegate, Action<AbstractEffect> preEmit, Action onFinished = null );

	/// <summary>
	/// Keys of _cuts. createCuts fills the enemy-specific entries from the loaded EnemyBattleDatas
	/// and every other entry from FIXED_BATTLE_CUT_PATHS; a key with no loaded data makes
	/// addCutTasks(cutNo) queue nothing.
	/// </summary>
	public enum BATTLE_CUT_NO
	{
		ENEMY_APPEAR,
		ENEMY_IDLE,
		ENEMY_RECEIVE_PLAYER,
		ENEMY_MISS_PLAYER,
		ENEMY_RECEIVE_HEAL_PLAYER,
		FORMATION_SUMMON,
		ATTACK_FORMATION_APPEAR,
		SUPPORT_FORMATION_APPEAR,
		HIGH_SUPPORT_FORMATION_APPEAR,
		FORMATION_APPLY,
		ENEMY_RECEIVE_ASSIST,
		ENEMY_MISS_FORMATION,
		ENEMY_ATTACK,
		ENEMY_DEAD,
		RESULT,
		/// <summary>
		/// Filled from the enemy data's win cut in createCuts, not from a fixed path.
		/// </summary>
		GAME_OVER,
		ENEMY_SPECIAL_ATTACK,
		PLAYER_BURST01,
		PLAYER_BURST02,
		PLAYER_BURST03,
		REALASSIST_PROTECT,
		PLAYER_POISON_DAMAGE,
		PLAYER_CALAMITY_DAMAGE,
		PLAYER_CONFUSION_DAMAGE,
		PLAYER_CONFUSION_BEHAVIOR_INCAPACITY,
		PLAYER_BEHAVIOR_INCAPACITY,
		PLAYER_DEAD,
		PLAYER_ESCAPE_SUCCEED,
		ASSIST_KO,
		PLAYER_ESCAPE_FAILED,
		ENEMY_COUNTER,
		PLAYER_GUARD,
		ENEMY_POISON_DAMAGE,
		ENEMY_CONFUSION_DAMAGE,
		ENEMY_CONFUSION_BEHAVIOR_INCAPACITY,
		ENEMY_BEHAVIOR_INCAPACITY,
		ENEMY_BURST,
		PLAYER_RISK,
		PLAYER_COUNTER,
		REALASSIST_APPEAR,
	}

	/// <summary>
	/// Index into _controllers for the typed accessors below. It must stay in the same order as the
	/// array built in initControllers; the assert there checks only the count.
	/// </summary>
	private enum CONTROLLER
	{
		PLAYER,
		CAMERA,
		ENEMY,
		ASSIST,
		SUPPORT,
		COCKPIT,
	}

	/// <summary>
	/// entryLoading1st, executeTurnStart and executeIdlePreProcess leave their state with
	/// fsm.next() instead of naming a target state. Every other transition goes through
	/// setSceneState, and Awake registers the handlers for each value except INIT.
	/// </summary>
	public enum SCENE_STATE
	{
		INIT,

		LOADING_1ST,
		LOADING_2ND,

		APPEAR_CUT_IN,

		REALASSIST_APPEAR,

		TURN_START,

		PLAYER_PRE_PROCESS,

		IDLE_PRE_PROCESS,

		IDLE,

		PLAYER_INTERRUPT,

		PLAYER_PROCESS,

		PLAYER_POST_PROCESS,

		REALASSIST_ATTACK,

		FORMATION,

		ENEMY_PRE_PROCESS,

		ENEMY_PROCESS,

		ENEMY_POST_PROCESS,

		TURN_END,

		PLAYER_ESCAPE_SUCCEED,

		PLAYER_ESCAPE_FAILED,

		USE_ITEM_EFFECT,

		ENEMY_ESCAPE,

		GAME_OVER,
		ENEMY_DEAD,
		RESULT,
	}

	/// <summary>
	/// Passed in matched pairs to cockpitCtrl.onEntryEventCutState and onExitEventCutState around
	/// each event cut, so the cockpit can tell which event is on screen.
	/// </summary>
	public enum SCENE_STATE_EVENT
	{
		PLAYER_CONFUSION_DAMAGE,
		PLAYER_CONFUSION_BEHAVIOR_INCAPACITY,
		PLAYER_BEHAVIOR_INCAPACITY,

		PLAYER_BURST,
		PLAYER_EFFECT,
		PLAYER_BONUS_ACTION,
		ENEMY_RECEIVE,
		PLAYER_SUBSKILL,

		ENEMY_MISS,
		ENEMY_COUNTER,
		ENEMY_CONFUSION_DAMAGE,
		ENEMY_CONFUSION_BEHAVIOR_INCAPACITY,
		ENEMY_BEHAVIOR_INCAPACITY,
		ENEMY_BURST,
		ENEMY_EFFECT,

		REALASSIST_PROTECT,
		PLAYER_COUNTER,
		ENEMY_COUNTER_RECEIVE,
		REALASSIST_KO,
		ENEMY_POISON_DAMAGE,
		PLAYER_POISON_DAMAGE,
		PLAYER_CALAMITY_DAMAGE,
	}

	/// <summary>
	/// Written to _cutSpeed by the bonus-action cut-in: it holds for a 0.1 s wait, the screen
	/// effect and a 0.7 s wait, and then the speed is set back to 1.
	/// </summary>
	public const float SLOW_CUT_SPEED = 0.05f;
	/// <summary>
	/// A card select result whose cutName equals this has no cut to load. executeCardEffect then
	/// counts the cut data as present and calls onCutLoaded at once with null, so createBattleCut
	/// yields no cut.
	/// </summary>
	public const string BATTLE_CUT_NONE = "NONE";

	private const int SOLO_FORMATION_MEMBER_NUM = 1;
	/// <summary>
	/// Rolled once at each turn start into _battle.fixedEscape, so the escape dialog's outcome for
	/// that turn is already decided before the player presses escape.
	/// </summary>
	private const uint ESCAPE_RATE = 50;

	//==============================
	// 定型カットパス
	//==============================
	private static readonly Hashtable FIXED_BATTLE_CUT_PATHS = new Hashtable()
	{
		{ BATTLE_CUT_NO.FORMATION_SUMMON,				"p_battle/Common/p_c05_call_cut" },
		{ BATTLE_CUT_NO.ATTACK_FORMATION_APPEAR,		"p_battle/Common/p_c05_appear-A_all_cut" },
		{ BATTLE_CUT_NO.SUPPORT_FORMATION_APPEAR,		"p_battle/Common/p_c05_appear-S_shot_all_cut" },
		{ BATTLE_CUT_NO.HIGH_SUPPORT_FORMATION_APPEAR,	"p_battle/Common/p_c05_appear-S_stay_all_cut" },
		{ BATTLE_CUT_NO.FORMATION_APPLY,				"p_battle/Common/p_c05_apply_cut" },
		{ BATTLE_CUT_NO.RESULT,							"p_battle/Common/p_c08_cut" },

		{ BATTLE_CUT_NO.PLAYER_BURST01,					"p_battle/Common/p_c13_01_cut" },
		{ BATTLE_CUT_NO.PLAYER_BURST02,					"p_battle/Common/p_c13_02_cut" },
		{ BATTLE_CUT_NO.PLAYER_BURST03,					"p_battle/Common/p_c13_03_cut" },
		{ BATTLE_CUT_NO.REALASSIST_PROTECT,				"p_battle/Common/p_c15_cut" },
		{ BATTLE_CUT_NO.PLAYER_POISON_DAMAGE,			"p_battle/Common/p_c16_cut" },
		{ BATTLE_CUT_NO.PLAYER_CALAMITY_DAMAGE,			"p_battle/Common/p_c16_02_cut" },
		{ BATTLE_CUT_NO.PLAYER_CONFUSION_DAMAGE,		"p_battle/Common/p_c17_01_cut" },
		{ BATTLE_CUT_NO.PLAYER_CONFUSION_BEHAVIOR_INCAPACITY,		"p_battle/Common/p_c17_02_cut" },
		{ BATTLE_CUT_NO.PLAYER_BEHAVIOR_INCAPACITY,		"p_battle/Common/p_c18_cut" },
		{ BATTLE_CUT_NO.PLAYER_DEAD,					"p_battle/Common/p_c19_cut" },
		{ BATTLE_CUT_NO.PLAYER_ESCAPE_SUCCEED,			"p_battle/Common/p_c22_01_cut" },
		{ BATTLE_CUT_NO.ASSIST_KO,						"p_battle/Common/p_c22_02_cut" },
		{ BATTLE_CUT_NO.PLAYER_ESCAPE_FAILED,			"p_battle/Common/p_c22_03_cut" },
		{ BATTLE_CUT_NO.PLAYER_GUARD,					"p_battle/Common/p_c24_cut" },
		{ BATTLE_CUT_NO.PLAYER_RISK,					"p_battle/Common/p_c31_cut" },
		{ BATTLE_CUT_NO.PLAYER_COUNTER,					"p_battle/Common/p_c32_cut" },
		{ BATTLE_CUT_NO.REALASSIST_APPEAR,				"p_battle/Common/p_c33_cut" },
	};

	/// <summary>
	/// Conditions removed from the player unit when the battle ends by victory (onEnd), by a player
	/// escape or by an enemy escape, so they do not carry over into the dungeon.
	/// </summary>
	public static readonly List<AbstractUnit.CONDITION> BATTLE_ONLY_CONDITION_TABLE = new List<AbstractUnit.CONDITION>()
	{
		AbstractUnit.CONDITION.DOWN_DAMAGE
	};

	public override CameraManager.LAYER listenLayer
	{
		get { return CameraManager.LAYER.FAR_3D; }
	}

	/// <summary>
	/// Each typed accessor casts the slot at its CONTROLLER index with as. A mismatch between the
	/// enum and the array order yields null here instead of an exception.
	/// </summary>
	public BattlePlayer playerCtrl
	{
		get { return _controllers[ ( int )CONTROLLER.PLAYER ] as BattlePlayer; }
	}

	public BattleCamera cameraCtrl
	{
		get { return _controllers[ ( int )CONTROLLER.CAMERA ] as BattleCamera; }
	}

	public BattleEnemy enemyCtrl
	{
		get { return _controllers[ ( int )CONTROLLER.ENEMY ] as BattleEnemy; }
	}

	public BattleAssist assistCtrl
	{
		get { return _controllers[ ( int )CONTROLLER.ASSIST ] as BattleAssist; }
	}

	public BattleSupport supportCtrl
	{
		get { return _controllers[ ( int )CONTROLLER.SUPPORT ] as BattleSupport; }
	}

	public BattleCockpit cockpitCtrl
	{
		get { return _controllers[ ( int )CONTROLLER.COCKPIT ] as BattleCockpit; }
	}

	/// <summary>
	/// Taken from the current character's dungeon play in Awake. Other code in this class also
	/// reads the same object through playerDungeon.enemyBattle.
	/// </summary>
	public EnemyBattle enemyBattle
	{
		get { return _enemyBattle; }
	}

	public BattleLog battleLog
	{
		get { return _battleLog; }
	}

	/// <summary>
	/// True while any cut task is still queued or playing on _cutTaskQ.
	/// </summary>
	public bool isPlayingCut
	{
		get { return !_cutTaskQ.isEmpty; }
	}

	/// <summary>
	/// True only while the FSM is in IDLE, the state that waits for cockpit input.
	/// </summary>
	public bool isIdle
	{
		get { return _sceneStateSeq.getCurState< SCENE_STATE >() == SCENE_STATE.IDLE; }
	}

	/// <summary>
	/// Set when a bonus action starts and cleared in that action's finish callback, after onEnd has
	/// run.
	/// </summary>
	public bool isBonusAction
	{
		get { return _isBonusAction; }
	}

	/// <summary>
	/// Instantiated background. It stays null until the async prefab load finishes, and
	/// executeLoading1st waits on it.
	/// </summary>
	private GameObject _normalBg = null;
	/// <summary>
	/// Item application deferred by onUseItem when the item has a cut; entryUseItemEffect queues it
	/// after that cut.
	/// </summary>
	private ITask _useItemTask = null;
	/// <summary>
	/// Built by initControllers in CONTROLLER order. The last slot is the inspector-assigned
	/// cockpit rather than a new instance.
	/// </summary>
	private IBattleController[] _controllers = null;
	/// <summary>
	/// Set at the end of onSceneStartAfterUiLoaded. onSceneEnd returns at once while it is false,
	/// and executeAllState skips the controller updates.
	/// </summary>
	private bool _isInit = false;
	/// <summary>
	/// Set by moveToGameMain and moveToWorldMap. Once true, Update stops executing FSM states.
	/// </summary>
	private bool _isMovedNextScene = false;
	private EnemyBattle _enemyBattle = null;
	/// <summary>
	/// Cut for the current enemy action or item use. It is set to null when a card cut has to be
	/// loaded, and checkSelectCutLoad polls until it is set again.
	/// </summary>
	private BattleCut _selectCut = null;
	/// <summary>
	/// Public through calcCutSpeedFlg and cutSpeed; in this class only the bonus-action cut-in
	/// writes them.
	/// </summary>
	private bool _calcCutSpeedFlg = false;
	private float _cutSpeed = 0f;
	/// <summary>
	/// Set when a formation attack leaves the enemy just before death; the formation queue's
	/// closing branch then goes straight to ENEMY_DEAD.
	/// </summary>
	private bool _enemyDeadFromFormation = false;
	private IHandle _enemyDataHdl = null;
	private BattleLog _battleLog = null;
	/// <summary>
	/// Set by the DataManager pull callback started in entryLoading2nd; executeLoading2nd waits for
	/// it.
	/// </summary>
	private bool _isBattleLoaded = false;
	/// <summary>
	/// Persistent battle record. It holds the serialized log and the pending skill card id, and
	/// DataManager.saveBattle writes it out.
	/// </summary>
	private Battle _battle = null;
	private bool _isBonusAction = false;
	/// <summary>
	/// Set by setSceneState. executeCutState turns it into one FORCE_NEXT return and clears it;
	/// executeTurnStart and executeTurnEnd also clear it.
	/// </summary>
	private bool _changeCutStateFlg = false;
	/// <summary>
	/// Set by updateContinue during a state's execute so that Update runs the FSM again in the same
	/// frame.
	/// </summary>
	private bool _updateContinueFlg = false;

	/// <summary>
	/// Holds handlers for every SCENE_STATE; it is registered in Awake and advanced from Update.
	/// </summary>
	private FSMSystem _sceneStateSeq = new FSMSystem();
	/// <summary>
	/// Logic queue: state entries push their turn processing here, and executeAllState pumps it in
	/// every state that calls it.
	/// </summary>
	private TaskQueue _gameTaskQ = new TaskQueue( null );
	/// <summary>
	/// Shared scratch list. Each add*Tasks helper fills it, the caller hands it to a queue's add,
	/// and then clears it so the next helper starts empty.
	/// </summary>
	private TaskSystem.Tasks _tmpTasks = new TaskSystem.Tasks();
	/// <summary>
	/// Presentation queue for cuts. Only executeCutState pumps it, so cuts advance only in states
	/// that use that execute handler.
	/// </summary>
	private TaskQueue _cutTaskQ = new TaskQueue( null );
	/// <summary>
	/// Added to and removed from by onEnableAssist and onDisableAssist; cleared at every turn
	/// start.
	/// </summary>
	private List< AbstractCharacter > _assistCharacters = new List< AbstractCharacter >();
	/// <summary>
	/// Cut data keyed by BATTLE_CUT_NO, built once by createCuts when LOADING_2ND completes.
	/// </summary>
	private Hashtable _cuts = new Hashtable();
	/// <summary>
	/// Sub-skill tasks queued by executeCardEffect for battle cards. addPlayerSubSkillTasks drains
	/// it in one go.
	/// </summary>
	private TaskQueue _subSkillTaskQ = new TaskQueue( null );
	private string _selectSubSkillName = string.Empty;
	private List< IHandle > _effectHandles = new List< IHandle >();
	/// <summary>
	/// Handles stopped and cleared at every turn start and in removeEffects. The list is exposed so
	/// that other code can register handles in it.
	/// </summary>
	private List< IHandle > _simbolEffectHandles = new List< IHandle >();
	private List< IHandle > _motionPackHdls = new List< IHandle >();
	private List< IHandle > _itemCutHdls = new List< IHandle >();
	private List< IHandle > _cardEffHdls = new List< IHandle >();
	/// <summary>
	/// Load handles for FIXED_BATTLE_CUT_PATHS, keyed by BATTLE_CUT_NO. createCuts reads them and
	/// unloadCuts releases them.
	/// </summary>
	private Hashtable _fixedCutHdls = new Hashtable();
	/// <summary>
	/// Uids of burst cards used this turn, including those re-applied by restoreBurst. Cleared when
	/// the player burst cut ends.
	/// </summary>
	private List< uint > _usingBurstCard = new List< uint >();
	private List< IHandle > _enemyEffHdls = new List< IHandle >();
	/// <summary>
	/// Cache of card cut data by cut name, filled by the load callbacks in executeCardEffect so the
	/// same cut is loaded only once.
	/// </summary>
	private Hashtable _loadCuts = new Hashtable();
	/// <summary>
	/// Starts true so the first checkUpdateContinue in each frame returns true and the FSM runs at
	/// least once per frame.
	/// </summary>
	private bool _requireUpdateFlg = true;
	private TutorialEventTask _tutorial = new TutorialEventTask();
	/// <summary>
	/// One entry per unit of each item used after the battle; sent with the kill report in onEnd.
	/// </summary>
	private List< uint > _useItemIdsAfterBattle = new List< uint >();

	/// <summary>
	/// Scene roots assigned in the inspector. Awake asserts every one of them except
	/// _supportObjRoot.
	/// </summary>
	[ SerializeField ]
	private GameObject _playerObjRoot = null;

	[ SerializeField ]
	private GameObject _enemyObjRoot = null;

	[ SerializeField ]
	private GameObject _assistObjRoot = null;

	[ SerializeField ]
	private GameObject _supportObjRoot = null;

	[ SerializeField ]
	private GameObject _envObjRoot = null;

	[ SerializeField ]
	private GameObject _effectObjRoot = null;

	[ SerializeField ]
	private BattleCockpit _cockpitCtrl = null;

	public GameObject playerObjRoot
	{
		get { return _playerObjRoot; }
	}

	public GameObject enemyObjRoot
	{
		get { return _enemyObjRoot; }
	}

	public GameObject assistObjRoot
	{
		get { return _assistObjRoot; }
	}

	public GameObject supportObjRoot
	{
		get { return _supportObjRoot; }
	}

	public GameObject envObjRoot
	{
		get { return _envObjRoot; }
	}

	public GameObject effectObjRoot
	{
		get { return _effectObjRoot; }
	}

	/// <summary>
	/// Exposed so that other code can register effect handles; this class stops them at turn start
	/// and in removeEffects.
	/// </summary>
	public List< IHandle > simbolEffectHandles
	{
		get { return _simbolEffectHandles; }
	}

	public bool calcCutSpeedFlg
	{
		get { return _calcCutSpeedFlg; }
		set { _calcCutSpeedFlg = value; }
	}

	public float cutSpeed
	{
		get { return _cutSpeed; }
		set { _cutSpeed = value; }
	}

	public List< uint > usingBurstCard
	{
		get { return _usingBurstCard; }
	}

	public TutorialEventTask tutorial
	{
		get { return _tutorial; }
		set { _tutorial = value; }
	}

	public Battle battle
	{
		get { return _battle; }
	}

	/// <summary>
	/// Builds the battle. The order matters: controllers must exist before playBgm reads
	/// enemyCtrl.enemy, and the FSM enters LOADING_1ST only after everything else is set up.
	/// </summary>
	public override void onSceneStartAfterUiLoaded( AbstractSceneParam param )
	{
		base.onSceneStartAfterUiLoaded( param );

		DataManager dataMgr = SingletonBase< DataManager >.getInstance();
		Player player = dataMgr.player.getMine();
		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();
		PlayerDungeonPlay playerDungeon = playerChara.playerDungeon;

		_battleLog = new BattleLog( this );
		// After the tutorial the saved battle from DataManager is reused, which allows a resume.
		// During the tutorial a fresh Battle is used, so no saved log or card id is restored.
		_battle = player.playerTutorialState.isTutorialEnd ? dataMgr.battle.getData() : new Battle();
		_battle.scene = this;

		// Marks in the tutorial save data that this dungeon play has reached a battle.
		playerDungeon.tutorialSaveData.whetherBattle = true;

		_tutorial.init( this, _cockpitCtrl, _gameTaskQ, true, null, null );
		NewTutorialManager.getInstance().init( this, onTutorialInterrupt, null, null );

		// The loading states wait on the controllers, the background and the BGM created here.
		initControllers();
		initBg();

		// BGM再生
		playBgm();

		// チュートリアルイベントチェック
		_tutorial.addTiming( TutorialDef.LOCATION.BATTLE, TutorialDef.TIMING.BATTLE_START );

		// 手札の含めた空プレイングカードを再ロード
		// ※デッキのゴーストデータ更新を行うため
		playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE );
		playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.CLASS, MasterCard.TYPE.BATTLE );
		playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.PRIZE, MasterCard.TYPE.BATTLE );

		// From here on onSceneEnd performs full teardown and executeAllState updates the
		// controllers.
		_isInit = true;

		// Calls setState directly instead of setSceneState, so _changeCutStateFlg is not raised
		// for this first transition.
		_sceneStateSeq.setState( SCENE_STATE.LOADING_1ST );
	}

	/// <summary>
	/// Teardown order: cockpit end, controller destroy, effect packs, sound packs and BGM, running
	/// effects, resource handles, and finally the cut data.
	/// </summary>
	public override void onSceneEnd()
	{
		base.onSceneEnd();

		// Without a completed start there are no controllers or loaded packs, so nothing is torn
		// down.
		if( !_isInit )
		{
			return;
		}

		cockpitCtrl.end();

		foreach( IBattleController controller in _controllers )
		{
			controller.destroy();
		}

		EffectManager effectManager = SingletonBaseWithGameObject< EffectManager >.getInstance();
		if( effectManager != null )
		{
			effectManager.unloadBattlePacks();
		}

		SoundManager soundManager = SingletonBaseWithGameObject< SoundManager >.getInstance();
		if( soundManager != null )
		{
			string postfix = enemyCtrl.enemy.m.bSndPostfixSub;
			if( !string.IsNullOrEmpty( postfix ) )
			{
				soundManager.unregisterPack( PathDef.PACK_TYPE.SE_BATTLE_ENEMY, postfix );
			}

			postfix = enemyCtrl.enemy.m.bSndPostfixMain;
			if( !string.IsNullOrEmpty( postfix ) )
			{
				soundManager.unregisterPack( PathDef.PACK_TYPE.SE_BATTLE_ENEMY, postfix );
			}

			// Unregisters the common battle SE pack with an empty postfix, matching the
			// postfix-less load in entryLoading1st.
			soundManager.unregisterPack( PathDef.PACK_TYPE.SE_BATTLE_COMMON, string.Empty );

			// BGM
			soundManager.popBGM();
		}

		// エフェクト
		removeEffects();

		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
		if( resMgr != null )
		{
			// アイテム演出
			foreach( IHandle hdl in _itemCutHdls )
			{
				resMgr.unload( hdl );
			}
			_itemCutHdls.Clear();

			// カード演出
			foreach( IHandle hdl in _cardEffHdls )
			{
				resMgr.unload( hdl );
			}
			_cardEffHdls.Clear();

			// モーション
			_motionPackHdls.Reverse();

			// The list was reversed just above, so motion packs are unloaded in the opposite order
			// to their loading in entryLoading1st.
			foreach( IHandle hdl in _motionPackHdls )
			{
				resMgr.unloadPack( hdl );
			}
			_motionPackHdls.Clear();

			// エネミーエフェクト
			_enemyEffHdls.Reverse();

			// Enemy effect packs are released in reverse order in the same way.
			foreach( IHandle hdl in _enemyEffHdls )
			{
				resMgr.unloadPack( hdl );
			}
			_enemyEffHdls.Clear();
		}

		// 演出ロード
		unloadCuts();
	}

	/// <summary>
	/// Clears the battle cameras when another scene is pushed on top of this one.
	/// </summary>
	public override void onScenePush()
	{
		base.onScenePush();

		cameraCtrl.clearCameras();
	}

	/// <summary>
	/// Cockpit entry point when a skill card is chosen; executeLoading2nd also calls it to replay a
	/// saved choice. The card id is saved before the state change, so an interruption from here on
	/// resumes into this same card.
	/// </summary>
	public void onStartProcess( PossessionCard card )
	{
		// Cockpitからのコール

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();

		// Stored on the shared EnemyBattle; addPlayerEffectTasks reads the card from there and
		// exitPlayerProcess discards it.
		player.getCurrentPlayerCharacter().playerDungeon.enemyBattle.selectedSkillCard = card;

		// The log is serialized with the card id, so a resume can rebuild state up to this choice.
		_battle.battleLog = _battleLog.serialize();
		_battle.useSkillCardId = card.data.uid;
		SingletonBase< DataManager >.getInstance().saveBattle();

		// Stops the idle cut still playing on _cutTaskQ before PLAYER_PROCESS starts queuing its
		// own cuts.
		forceCutEnd();
		setSceneState( SCENE_STATE.PLAYER_PROCESS );
	}

	/// <summary>
	/// Applies a burst card immediately, with no cut, logs the change in risk bet, discards the
	/// card and refills its hand slot.
	/// </summary>
	public void onUseBurstCard( PossessionCard possessionCard, PossessionCard.TYPE posType )
	{
		BattleCard usedCard = possessionCard.data as BattleCard;

		PlayerCharacter chara = playerCtrl.chara;
		chara.playerDungeon.enemyBattle.selectedBurstCards.Add( possessionCard );
		// Sampled before and after the effect. For example, a risk bet of 2 before and 5 after
		// logs UseBurstCard with a difference of 3.
		uint beforeRiskBet = playerCtrl.unit.getRiskBet();

		_usingBurstCard.Add( usedCard.uid );

		// プレイヤー行動回数加算
		playerCtrl.incrementUseCardCount();

		ISceneUnit attackUnit = playerCtrl;

		executeCardEffect( usedCard, attackUnit, null );

		// The hand slot is looked up before throwCard discards the card. A value of -1 means the
		// card was not in the hand, and then no refill or tutorial timing follows.
		int idx = chara.playerDungeon.getHandCardIndex( usedCard );

		uint riskBet = playerCtrl.unit.getRiskBet();

		// 捨て札へ
		chara.throwCard( possessionCard, true, false );
		_battleLog.addLog( new BattleLog.UseBurstCard( usedCard, riskBet - beforeRiskBet ) );

		if( idx == -1 )
		{
			return;
		}

		// Refills the exact slot the burst card left, with the struggle-card check.
		chara.playerDungeon.reloadHandCardWithStruggleCardCheck( this, posType, usedCard.m.type, idx );

		_tutorial.addTiming( TutorialDef.LOCATION.BATTLE, TutorialDef.TIMING.USE_BURSTCARD );
	}

	/// <summary>
	/// Re-applies burst cards from saved ids on resume. Ids are looked up in owned cards first,
	/// then in temp cards. An id found in neither is still recorded, but no effect runs for it.
	/// </summary>
	public void restoreBurst( List< uint > restoreBurstCardIds )
	{
		Player player = playerCtrl.player;
		PlayerCharacter chara = player.getCurrentPlayerCharacter();

		foreach( uint uid in restoreBurstCardIds )
		{
			BattleCard card = null;

			if( player.isExistCard( uid ) )
			{
				card = player.getCard( uid ) as BattleCard;
			}
			else if( chara.isExistTempCard( uid ) )
			{
				card = chara.getTempCard( uid ) as BattleCard;
			}

			// Recorded even when the card cannot be found, so _usingBurstCard matches the saved id
			// list.
			_usingBurstCard.Add( uid );

			if( card == null )
			{
				continue;
			}

			// 再エフェクト発動
			ISceneUnit attackUnit = playerCtrl;

			// Runs the effect again with no cut, the same way onUseBurstCard applies it.
			executeCardEffect( card, attackUnit, null );
		}

		// Refreshes the risk display once, after all restored effects have been applied.
		cockpitCtrl.updateRiskBet();
	}

	/// <summary>
	/// Handles a battle item in one of three ways. With no cut name, the item applies now and the
	/// state returns to IDLE. If the cut fails to load, the item applies without a pre-save and the
	/// state returns to IDLE. If the cut loads, the state moves to USE_ITEM_EFFECT and the item
	/// applies after the cut.
	/// </summary>
	public void onUseItem( AbstractItem item, uint count, Action<AbstractData, uint, Action> callback )
	{
		string cutName = item.m.battleCutName;

		// アイテムを使用する処理
		Action< Action > useItem =
			( preSave ) =>
			{
				// The caller's callback applies the item to the player unit. It is given a
				// completion action that logs the use, serializes, runs preSave and saves the
				// battle.
				callback( playerCtrl.unit,
					count,
					() =>
				{
					_battleLog.addLog( new BattleLog.UseItem( item, count ) );
					_battle.battleLog = _battleLog.serialize();

					if( preSave != null )
					{
						preSave();
					}

					SingletonBase< DataManager >.getInstance().saveBattle();
				} );
			};

		// バトルのアイテムカットは必須にしない
		if( string.IsNullOrEmpty( cutName ) )
		{
			// preSave clears useSkillCardId before saving, so a resume after this item does not
			// replay a previously chosen skill card.
			useItem( () => { _battle.useSkillCardId = 0; } );
			setSceneState( SCENE_STATE.IDLE );
			return;
		}

		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();

		// The handle is kept in _itemCutHdls and unloaded in onSceneEnd, whichever path the
		// callback takes.
		IHandle itemCutHdl = resMgr.loadAsync< BattleCutData >( PathDef.TYPE.BATTLE_CUT, cutName,
			( cut ) =>
			{
				// A failed load still uses the item, just without the cut and without clearing
				// useSkillCardId.
				if( cut == null )
				{
					useItem( null );
					setSceneState( SCENE_STATE.IDLE );
				}
				else
				{
					_selectCut = createBattleCut( cut );
					setSceneState( SCENE_STATE.USE_ITEM_EFFECT );
					// Item use is deferred: entryUseItemEffect queues this task behind the item
					// cut on _cutTaskQ.
					_useItemTask = new Task( () =>
					{
						useItem( null );
					} );
				}

			} );

		_itemCutHdls.Add( itemCutHdl );
	}

	/// <summary>
	/// After the battle, items are neither logged nor saved here. Their ids are only collected for
	/// the kill report sent from onEnd.
	/// </summary>
	public void onUseItemAfterBattle( AbstractItem item, uint count, Action< AbstractData, uint, Action > callback )
	{
		callback( playerCtrl.unit,
			count,
			() =>
			{
				uint itemId = item.m.itemId;
				// One id per unit. For example, count 3 appends the same item id three times.
				for( uint i=0; i<count; i++ )
				{
					_useItemIdsAfterBattle.Add( itemId );
				}
			} );
	}

	/// <summary>
	/// Reshuffles a hand. Deck and class cards are logged as reloaded and discarded; prize cards
	/// are not discarded but are reloaded with the prize flag.
	/// </summary>
	public void onShuffle( PossessionCard.TYPE posType )
	{
		PlayerCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		PlayerDungeonPlay playerDungeon = chara.playerDungeon;

		bool isPrize = ( posType == PossessionCard.TYPE.PRIZE );

		// 除外以外は、プレイングカードをゴーストの取得したデータで入れ替える
		if( !isPrize )
		{
			PossessionCard[] certainCards = playerDungeon.getHandCards( posType, MasterCard.TYPE.BATTLE );
			foreach( PossessionCard card in certainCards )
			{
				// Empty hand slots are skipped.
				if( card == null )
				{
					continue;
				}

				_battleLog.addLog( new BattleLog.ReloadCard( card.data.uid ) );

				chara.throwCard( card, true, true );
			}
		}

		// 一旦手札からマスタデータを削除
		playerDungeon.reloadHandCards( this, posType, MasterCard.TYPE.BATTLE, isPrize );
	}

	public void onChangePosType( PossessionCard.TYPE posType )
	{
	}

	/// <summary>
	/// Assist characters enabled this turn; turnStartProc clears the list.
	/// </summary>
	public void onEnableAssist( AbstractCharacter character )
	{
		_assistCharacters.Add( character );
	}

	public void onDisableAssist( AbstractCharacter character )
	{
		_assistCharacters.Remove( character );
	}

	/// <summary>
	/// Ends a won battle. It clears risk and battle-only conditions, snapshots temp card ids, then
	/// queues on _gameTaskQ in this order: the kill report, the treasure dialogs, the training
	/// tutorial if any, and the return to the dungeon.
	/// </summary>
	public void onEnd( TreasureBoxDialog.SELECTED_TYPE type, Treasure treasure )
	{
		// バーストリスクをクリア
		playerCtrl.clearRisk();
		playerCtrl.unit.clearRiskBet();

		// バトル中のみの条件をクリア
		foreach( AbstractUnit.CONDITION battleOnlyCondition in BATTLE_ONLY_CONDITION_TABLE )
		{
			// Each condition listed in BATTLE_ONLY_CONDITION_TABLE is removed so it does not
			// outlive the battle.
			playerCtrl.unit.removeCondition( battleOnlyCondition );
		}

		List< IFoundTreasureContent > treasureList = new List< IFoundTreasureContent >();

		Player player = playerCtrl.player;
		PlayerCharacter character = player.getCurrentPlayerCharacter();
		// Temp card uids before the report. After the response, cards not in this list are the
		// prize. For example, before {10, 11} and after {10, 11, 14} shows card 14.
		List< uint > preUidList = new List< uint >();

		foreach( Card card in character.getTempCards() )
		{
			preUidList.Add( card.uid );
		}

		// 敵を倒した報告
		NetworkApiDungeonKillEnemy api = new NetworkApiDungeonKillEnemy( _enemyBattle.enemy.appearId, battleLog.serializeToJson() );
		{
			api.selected = type;
			api.useItemIds = _useItemIdsAfterBattle;

			api.successConnectCallback = ( request, responce ) =>
			{
				character.initBattle();
			};
		}

		// The report carries the appear id, the JSON log, the chosen treasure type and the
		// after-battle item ids; initBattle runs only when the request succeeds.
		_gameTaskQ.add( new NetworkApiTask( api ) );

		// 宝箱
		TaskQueue taskQ = new TaskQueue( null );
		{
			// Queued after the network task, so the temp cards, items and losts read inside it are
			// those present once the report task has finished.
			taskQ.add( new Task( () =>
			{
				// With no treasure no dialog is added, and the queue moves straight on.
				if( treasure == null )
				{
					return;
				}

				switch( treasure.item.treasureType )
				{
				case Treasure.TYPE.CARD:
				{
					List< uint > afterUidList = new List< uint >();

					foreach( Card card in character.getTempCards() )
					{
						afterUidList.Add( card.uid );
					}

					// Removes uids that existed before and still exist, leaving only newly gained
					// card uids in afterUidList.
					foreach( uint preUid in preUidList )
					{
						if( !character.isExistTempCard( preUid ) )
						{
							continue;
						}

						afterUidList.Remove( preUid );
					}

					foreach( uint afterUid in afterUidList )
					{
						Card card = character.getTempCard( afterUid );
						// Each new card is wrapped as a PRIZE possession card for the dialog.
						PossessionCard posCard = new PossessionCard( card, PossessionCard.TYPE.PRIZE );
						treasureList.Add( posCard );
					}
				}
				break;

				case Treasure.TYPE.ITEM:
				{
					AbstractItem foundItem = character.getTempItem( ( treasure.item as MasterItem ).itemId );
					treasureList.Add( foundItem );
				}
				break;

				// Both lost kinds are looked up by lostId through IMasterLost.
				case Treasure.TYPE.LOST_SERIES:
				case Treasure.TYPE.LOST_ENEMY:
				{
					Lost foundLost = character.getTempLost( ( treasure.item as IMasterLost ).lostId );
					treasureList.Add( foundLost );
				}
				break;

				case Treasure.TYPE.MONEY:
				{
					Money money = new Money( treasure.count );
					FoundMoney foundMoney = new FoundMoney( money );
					treasureList.Add( foundMoney );
				}
				break;

				case Treasure.TYPE.STONE:
				{
					Stone stone = new Stone( treasure.count );
					FoundStone foundStone = new FoundStone( stone );
					treasureList.Add( foundStone );
				}
				break;
				}

				MasterLocaleDriver locale = SingletonBase< DataManager >.getInstance().masterLocale;
				foreach( IFoundTreasureContent treasureContent in treasureList )
				{
					FoundTreasureGetDialogParam param = new FoundTreasureGetDialogParam();

					param.titleLabel = locale.get( LocaleDef.TREASURE.FOUND_TREASURE_GET_TITLE ).msg;
					param.contentLabel = UIFormat.replaceItemName( locale.get( LocaleDef.TREASURE.FOUND_TREASURE_GET_MESSAGE ).msg, treasure.item.name );

					// For money and stone, the content's price value is put in front of the
					// message text.
					if( treasureContent.treasureType == Treasure.TYPE.MONEY || treasureContent.treasureType == Treasure.TYPE.STONE )
					{
						param.contentLabel = treasureContent.treasure.price + param.contentLabel;
					}

					param.button.label = locale.get( LocaleDef.COMMON.OK ).msg;
					param.foundTreasure = treasureContent;

					// Added to the same taskQ that is running this task, so the dialogs run after
					// it, one per found item, in list order.
					taskQ.add( new GameMainWaitDialogTask( param ) );

					// Set after the add, but on the same param object, before the dialog task
					// runs.
					param.onClose = () =>
					{
						NewTutorialManager.getInstance().setEndWaitButton();
					};
				}
			} ) );
		}

		_gameTaskQ.add( taskQ );

		// 訓練ダンジョンのチュートリアル
		if( character.dungeon.dungeonId == TutorialEventTask.TRAINING_DUNGEON_ID )
		{
			TaskSystem.Tasks tutorialTasks = new TaskSystem.Tasks();
			_tutorial.addTutorialEventTasks( tutorialTasks, TutorialDef.LOCATION.TRAINING_DUNGEON, TutorialDef.TIMING.TRAINING_ENEMY_KILLED );
			_gameTaskQ.add( tutorialTasks );
		}

		// ワールド画面に戻す処理
		{
			// Queued last, so the scene change happens only after the report, the dialogs and the
			// tutorial have finished.
			_gameTaskQ.add( new Task( () =>
			{
				moveToGameMain();
			} ) );
		}
	}

	/// <summary>
	/// Shows the escape confirmation dialog. Only the right button has a callback; it masks the
	/// screen and plays the outcome already rolled into _battle.fixedEscape at turn start.
	/// </summary>
	public void onEscape()
	{
		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		{
			MasterLocaleDriver locale = SingletonBase< DataManager >.getInstance().masterLocale;

			param.contentLabel = locale.get( LocaleDef.BATTLE.COCKPIT_ESCAPE_DIALOG_CONTENT ).msg;
			// A pending risk bet adds a warning paragraph to the dialog text.
			if( _enemyBattle.totalRiskBet > 0 )
			{
				param.contentLabel += "\n\n" + locale.get( LocaleDef.BATTLE.COCKPIT_ESCAPE_DIALOG_RISK ).msg;
			}
			param.titleLabel = locale.get( LocaleDef.BATTLE.COCKPIT_ESCAPE_DIALOG_TITLE ).msg;
			param.leftButton.label = locale.get( LocaleDef.BATTLE.COCKPIT_ESCAPE_DIALOG_NOT_ESCAPE ).msg;
			param.rightButton.label = locale.get( LocaleDef.BATTLE.COCKPIT_ESCAPE_DIALOG_ESCAPE ).msg;
			param.rightButton.callback = () =>
			{
				cockpitCtrl.setScreenMask( true );

				if( _battle.fixedEscape )
				{
					setSceneState( SCENE_STATE.PLAYER_ESCAPE_SUCCEED );
				}
				else
				{
					setSceneState( SCENE_STATE.PLAYER_ESCAPE_FAILED );
				}
			};
		}

		_gameTaskQ.add( new GameMainWaitDialogTask( param ) );
	}

	/// <summary>
	/// Unlike the condition variants, this emits the sub-skill prefab with no condition check. It
	/// returns true in every case.
	/// </summary>
	public bool addSubSkillCutInTasks( TaskSystem.Tasks tasks, Action<AbstractEffect> preEmit, Action onFinished = null )
	{
		tasks.Add( new Task( () =>
		{
			EffectManager em = SingletonBaseWithGameObject< EffectManager >.getInstance();
			em.emitScreen( PathDef.PACK_TYPE.UI_BATTLE, "BattleSubSkill", _effectObjRoot.transform, preEmit, onFinished );
		} ) );

		return true;
	}

	/// <summary>
	/// The four condition wrappers differ only in the prefab name passed to
	/// addCutInTasksWithPrefabName.
	/// </summary>
	public bool addDebuffConditionCutInTasks( TaskSystem.Tasks tasks, Func<bool> conditionDelegate, Action<AbstractEffect> preEmit, Action onFinished = null )
	{
		return addCutInTasksWithPrefabName( tasks, conditionDelegate, preEmit, "ConditionCutInDebuff", onFinished );
	}

	public bool addBuffConditionCutInTasks( TaskSystem.Tasks tasks, Func<bool> conditionDelegate, Action<AbstractEffect> preEmit, Action onFinished = null )
	{
		return addCutInTasksWithPrefabName( tasks, conditionDelegate, preEmit, "ConditionCutInBuff", onFinished );
	}

	public bool addEnemyConditionCutInTasks( TaskSystem.Tasks tasks, Func<bool> conditionDelegate, Action<AbstractEffect> preEmit, Action onFinished = null )
	{
		return addCutInTasksWithPrefabName( tasks, conditionDelegate, preEmit, "ConditionCutInEnemy", onFinished );
	}

	public bool addConditionCureCutInTasks( TaskSystem.Tasks tasks, Func<bool> conditionDelegate, Action<AbstractEffect> preEmit, Action onFinished = null )
	{
		return addCutInTasksWithPrefabName( tasks, conditionDelegate, preEmit, "ConditionDecreaseCutIn", onFinished );
	}

	/// <summary>
	/// Ends the appear cut-in, which has no end callback of its own. If real assists are already
	/// present their line-up plays first; otherwise the turn starts.
	/// </summary>
	public void endAppear()
	{
		// ※念のためキャラ整列が終わったら強制終了しておく
		forceCutEnd();

		// Real assist units that are present at the start of the battle get their own appear cut
		// before the first turn.
		if( assistCtrl.realAssistUnits.Count > 0 )
		{
			// ターン開始時にリアルアシストが存在すればリアルアシストの整列演出
			setSceneState( SCENE_STATE.REALASSIST_APPEAR );
		}
		else
		{
			// ターン開始
			setSceneState( SCENE_STATE.TURN_START );
		}
	}

	/// <summary>
	/// Ends every cut queued on _cutTaskQ, including the one playing.
	/// </summary>
	public void forceCutEnd()
	{
		_cutTaskQ.forceEnd();
	}

	/// <summary>
	/// Running effect handles are stopped only if the EffectManager still exists. The four unit
	/// controllers are asked to remove their own effects in every case.
	/// </summary>
	public void removeEffects()
	{
		EffectManager eMgr = SingletonBaseWithGameObject< EffectManager >.getInstance();

		if( eMgr != null )
		{
			foreach( IHandle hdl in _simbolEffectHandles )
			{
				eMgr.stop( hdl );
			}

			_simbolEffectHandles.Clear();

			foreach( IHandle hdl in _effectHandles )
			{
				eMgr.stop( hdl );
			}

			_effectHandles.Clear();
		}

		// The cockpit and camera controllers are not included here.
		playerCtrl.removeEffects();
		enemyCtrl.removeEffects();
		assistCtrl.removeEffects();
		supportCtrl.removeEffects();
	}

	/// <summary>
	/// Checks the serialized roots, registers the state table and captures the shared EnemyBattle.
	/// All of this must happen before onSceneStartAfterUiLoaded calls setState.
	/// </summary>
	private void Awake()
	{
		Sys.assert( _playerObjRoot != null, "playerObjRoot is null." );
		Sys.assert( _enemyObjRoot != null, "enemyObjRoot is null." );
		Sys.assert( _assistObjRoot != null, "assistObjRoot is null." );
		Sys.assert( _envObjRoot != null, "envObjRoot is null." );
		Sys.assert( _effectObjRoot != null, "effectObjRoot is null." );
		Sys.assert( _cockpitCtrl != null, "cockpitCtrl is null." );

		// ステートシーケンス初期化
		{
			// Most battle states use executeCutState so that cuts advance. TURN_START, TURN_END,
			// both loading states and IDLE_PRE_PROCESS use their own execute handlers.
			// REALASSIST_ATTACK and ENEMY_DEAD exit through exitEnemyReceive to end the enemy's
			// receive pose.
			_sceneStateSeq.init( new Dictionary< SCENE_STATE, FSMState >()
			{
				{ SCENE_STATE.INIT, null },
				{ SCENE_STATE.LOADING_1ST, new FSMState(
					new FSMState.FSMEntry( entryLoading1st ),
					new FSMState.FSMExecute( executeLoading1st ),
					new FSMState.FSMExit( exitAllState ) ) },
				{ SCENE_STATE.LOADING_2ND, new FSMState(
					new FSMState.FSMEntry( entryLoading2nd ),
					new FSMState.FSMExecute( executeLoading2nd ),
					new FSMState.FSMExit( exitAllState ) ) },
				{ SCENE_STATE.APPEAR_CUT_IN, new FSMState(
					new FSMState.FSMEntry( entryAppearCutIn ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },

				{ SCENE_STATE.REALASSIST_APPEAR, new FSMState(
					new FSMState.FSMEntry( entryRealAssistAppear ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },
				{ SCENE_STATE.TURN_START, new FSMState(
					new FSMState.FSMEntry( entryTurnStart ),
					new FSMState.FSMExecute( executeTurnStart ),
					new FSMState.FSMExit( exitAllState ) ) },

				{ SCENE_STATE.PLAYER_PRE_PROCESS, new FSMState(
					new FSMState.FSMEntry( entryPlayerPreProcess ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },
				{ SCENE_STATE.IDLE_PRE_PROCESS, new FSMState(
					new FSMState.FSMEntry( entryAllState ),
					new FSMState.FSMExecute( executeIdlePreProcess ),
					new FSMState.FSMExit( exitAllState ) ) },
				{ SCENE_STATE.IDLE, new FSMState(
					new FSMState.FSMEntry( entryIdle ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitIdle ) ) },

				{ SCENE_STATE.PLAYER_INTERRUPT, new FSMState(
					new FSMState.FSMEntry( entryPlayerInterrupt ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },
				{ SCENE_STATE.PLAYER_PROCESS, new FSMState(
					new FSMState.FSMEntry( entryPlayerProcess ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitPlayerProcess ) ) },
				{ SCENE_STATE.PLAYER_POST_PROCESS, new FSMState(
					new FSMState.FSMEntry( entryPlayerPostProcess ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitPlayerPostProcess ) ) },

				{ SCENE_STATE.REALASSIST_ATTACK, new FSMState(
					new FSMState.FSMEntry( entryRealAssistAttack ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitEnemyReceive ) ) },
				{ SCENE_STATE.FORMATION, new FSMState(
					new FSMState.FSMEntry( entryFormation ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },

				{ SCENE_STATE.ENEMY_PRE_PROCESS, new FSMState(
					new FSMState.FSMEntry( entryEnemyPreProcess ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitEnemyPreProcess ) ) },
				{ SCENE_STATE.ENEMY_PROCESS, new FSMState(
					new FSMState.FSMEntry( entryEnemyProcess ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },
				{ SCENE_STATE.ENEMY_POST_PROCESS, new FSMState(
					new FSMState.FSMEntry( entryEnemyPostProcess ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitEnemyPostProcess ) ) },

				{ SCENE_STATE.TURN_END, new FSMState(
					new FSMState.FSMEntry( entryTurnEnd ),
					new FSMState.FSMExecute( executeTurnEnd ),
					new FSMState.FSMExit( exitAllState ) ) },

				{ SCENE_STATE.PLAYER_ESCAPE_SUCCEED, new FSMState(
					new FSMState.FSMEntry( entryPlayerEscapeSucceed ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitAllState ) ) },

				{ SCENE_STATE.PLAYER_ESCAPE_FAILED, new FSMState(
					new FSMState.FSMEntry( entryPlayerEscapeFailed ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitAllState ) ) },

				{ SCENE_STATE.ENEMY_ESCAPE, new FSMState(
					new FSMState.FSMEntry( entryEnemyEscape ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitAllState ) ) },

				{ SCENE_STATE.USE_ITEM_EFFECT, new FSMState(
					new FSMState.FSMEntry( entryUseItemEffect ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },

				{ SCENE_STATE.GAME_OVER, new FSMState(
					new FSMState.FSMEntry( entryGameOver ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },
				{ SCENE_STATE.ENEMY_DEAD, new FSMState(
					new FSMState.FSMEntry( entryEnemyDead ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitEnemyReceive ) ) },
				{ SCENE_STATE.RESULT, new FSMState(
					new FSMState.FSMEntry( entryResult ),
					new FSMState.FSMExecute( executeCutState ),
					new FSMState.FSMExit( exitCutState ) ) },
			} );
		}

		// The asserts below stop early if there is no current player or character, before
		// enemyBattle is read.
		Player player = SingletonBase< DataManager >.getInstance().player.getMine();

		Sys.assert( player != null, "playerMine is null." );

		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();

		Sys.assert( playerChara != null, "curPlayerCharacter is null." );

		// The same object that turnStartProc, endRealAssistTurn and entryResult reach again
		// through playerDungeon.enemyBattle.
		_enemyBattle = playerChara.playerDungeon.enemyBattle;
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Runs the FSM several times in one frame when a step asks to continue. checkUpdateContinue
	/// returns true once per frame, and again only after updateContinue has been called.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// 継続判断が返されるまで、ステートを実行
		while( checkUpdateContinue() )
		{
			// After a scene move the loop can still spin once, but no further state executes.
			if( !_isMovedNextScene )
			{
				_sceneStateSeq.execute();
			}
		}
	}

	/// <summary>
	/// Creates the five non-cockpit controllers, gives the far and near 3D cameras to the camera
	/// controller, and only then calls init on every controller with this scene.
	/// </summary>
	private void initControllers()
	{
		// 生成
		{
			_controllers = new IBattleController[]
			{
				new BattlePlayer(),
				new BattleCamera(),
				new BattleEnemy(),
				new BattleAssist(),
				new BattleSupport(),
				_cockpitCtrl,
			};
			// Only the count is checked; the slot order must still match CONTROLLER for the typed
			// accessors to work.
			Sys.assert( _controllers.Length == EnumExtension.Length< CONTROLLER >(), "Controllers length is invalid." );
		}

		// カメラ
		{
			CameraManager camManager = SingletonBaseWithGameObject< CameraManager >.getInstance();
			Camera camFar = camManager.getCamera( CameraManager.LAYER.FAR_3D );
			Camera camNear = camManager.getCamera( CameraManager.LAYER.NEAR_3D );

			Sys.assert( camFar != null, "far 3d camera is null." );
			Sys.assert( camNear != null, "near 3d camera is null." );

			// Set before the init loop below, so the camera controller has its camera objects when
			// init runs.
			cameraCtrl.setCameraObj( camFar.gameObject, camNear.gameObject );
		}

		// 初期化
		{
			// The cockpit is initialised here as well, through the same interface.
			foreach( IBattleController controller in _controllers )
			{
				controller.init( this );
			}
		}
	}

	/// <summary>
	/// Loads the background prefab for the current dungeon point and places it under the
	/// environment root. executeLoading1st waits until _normalBg is set.
	/// </summary>
	private void initBg()
	{
		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		DungeonPlay dungeon = chara.dungeon;
		uint mDungeonId = dungeon.dungeonId;
		uint mFloorId = dungeon.floorId;
		DungeonFloor floor = SingletonBase< DataManager >.getInstance().dungeon.getFloor( mDungeonId, mFloorId );
		uint mPointId = dungeon.pointId;
		DungeonPoint point = floor.getPoint( mPointId );
		string prefabPath = point.battleModelResourcePath;
		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
		IHandle hdl = null;

		// A point with no battle model path falls back to a fixed default prefab.
		if( string.IsNullOrEmpty( prefabPath ) )
		{
			prefabPath = "ste_001/prefab/ste_001_battle_00";
		}

		// The loaded prefab is instantiated at the origin and put on the 3D layers recursively.
		hdl = resMgr.loadAsync< GameObject >( PathDef.TYPE.STE_BATTLE_MODEL, prefabPath,
			( prefab ) =>
			{
				_normalBg = Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;

				Sys.assert( _normalBg != null, "_normalBg Instantiate failed." );
				
				_normalBg.transform.parent = _envObjRoot.transform;
				_normalBg.SetLayerRecursively( Layer.ALL_3D );

				// The unload is queued on _gameTaskQ and runs on a later queue pump, after the
				// instance has been created.
				_gameTaskQ.add( new Task( () =>
				{
					resMgr.unload( hdl );
				} ) );
			} );
	}

	/// <summary>
	/// Pushes the battle BGM. onSceneEnd pops it again.
	/// </summary>
	private void playBgm()
	{
		SoundManager soundMgr = SingletonBaseWithGameObject< SoundManager >.getInstance();
		string bgm = enemyCtrl.enemy.m.battleBgmName;

		// The enemy's own BGM name is used only when the sound manager reports it as saved;
		// otherwise the floor's battle BGM from the dungeon master is used.
		if( !soundMgr.isSavedBGM( bgm ) )
		{
			Player player = SingletonBase< DataManager >.getInstance().player.getMine();
			PlayerCharacter chara = player.getCurrentPlayerCharacter();
			DungeonPlay dungeon = chara.dungeon;
			uint mDungeonId = dungeon.dungeonId;
			uint mFloorId = dungeon.floorId;
			DataManager dataMgr = SingletonBase< DataManager >.getInstance();
			MasterDungeon mDungeon = dataMgr.masterDungeon.get( mDungeonId );
			bgm = mDungeon.getBattleBgmName( mFloorId );
		}

		soundMgr.pushBGMByName( bgm, true );
	}

	/// <summary>
	/// Starts the async loads for the enemy cut data and for every fixed cut path. isLoadedCuts
	/// polls them and createCuts reads them.
	/// </summary>
	private void loadCuts( MasterEnemy enemy )
	{
		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();

		// 敵演出データロード
		_enemyDataHdl = resMgr.loadAsync< EnemyBattleDatas >( PathDef.TYPE.BATTLE_CUT_ENEMY, enemy.battleResPath );

		// 定型カットロード
		foreach( DictionaryEntry entry in FIXED_BATTLE_CUT_PATHS )
		{
			// Each handle is stored under its BATTLE_CUT_NO key, so createCuts can put the loaded
			// data under the same key.
			IHandle hdl = resMgr.loadAsync< BattleCutData >( PathDef.TYPE.BATTLE_CUT, entry.Value as string );
			_fixedCutHdls.Add( entry.Key, hdl );
		}
	}

	/// <summary>
	/// Returns true only when the enemy data and every fixed cut handle have finished loading.
	/// </summary>
	private bool isLoadedCuts()
	{
		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();

		// 敵演出
		if( !resMgr.isLoaded( _enemyDataHdl ) )
		{
			return false;
		}

		// 定型カット
		foreach( DictionaryEntry entry in _fixedCutHdls )
		{
			if( !resMgr.isLoaded( entry.Value as IHandle ) )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Builds the cut table from loaded data. If the enemy data is missing, none of the enemy keys
	/// are added; a fixed cut that resolved to null is left out too.
	/// </summary>
	private Hashtable createCuts()
	{
		Hashtable cuts = new Hashtable();
		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();

		// 敵演出
		{
			EnemyBattleDatas enemyCutDatas = resMgr.getResource< EnemyBattleDatas >( _enemyDataHdl );

			// Enemy cuts are copied field by field; note that GAME_OVER takes the enemy's win cut
			// and ENEMY_MISS_FORMATION takes missAssist.
			if( enemyCutDatas != null )
			{
				cuts.Add( BATTLE_CUT_NO.ENEMY_APPEAR, enemyCutDatas.appear );
				cuts.Add( BATTLE_CUT_NO.ENEMY_IDLE, enemyCutDatas.idle );
				cuts.Add( BATTLE_CUT_NO.ENEMY_RECEIVE_PLAYER, enemyCutDatas.receivePlayer );
				cuts.Add( BATTLE_CUT_NO.ENEMY_MISS_PLAYER, enemyCutDatas.missPlayer );
				cuts.Add( BATTLE_CUT_NO.ENEMY_RECEIVE_HEAL_PLAYER, enemyCutDatas.receiveHealPlayer );
				cuts.Add( BATTLE_CUT_NO.ENEMY_RECEIVE_ASSIST, enemyCutDatas.receiveAssist );
				cuts.Add( BATTLE_CUT_NO.ENEMY_MISS_FORMATION, enemyCutDatas.missAssist );
				cuts.Add( BATTLE_CUT_NO.ENEMY_ATTACK, enemyCutDatas.attack );
				cuts.Add( BATTLE_CUT_NO.ENEMY_DEAD, enemyCutDatas.dead );
				cuts.Add( BATTLE_CUT_NO.GAME_OVER, enemyCutDatas.win );
				cuts.Add( BATTLE_CUT_NO.ENEMY_SPECIAL_ATTACK, enemyCutDatas.specialAttack );
				cuts.Add( BATTLE_CUT_NO.ENEMY_COUNTER, enemyCutDatas.counter );
				cuts.Add( BATTLE_CUT_NO.ENEMY_BURST, enemyCutDatas.burst );
				cuts.Add( BATTLE_CUT_NO.ENEMY_POISON_DAMAGE, enemyCutDatas.poison );
				cuts.Add( BATTLE_CUT_NO.ENEMY_CONFUSION_DAMAGE, enemyCutDatas.confusionDamage );
				cuts.Add( BATTLE_CUT_NO.ENEMY_CONFUSION_BEHAVIOR_INCAPACITY, enemyCutDatas.confusionBehaviorIncapacity );
				cuts.Add( BATTLE_CUT_NO.ENEMY_BEHAVIOR_INCAPACITY, enemyCutDatas.behaviorIncapacity );
			}
		}

		// 定型カット
		foreach( DictionaryEntry entry in _fixedCutHdls )
		{
			IHandle hdl = entry.Value as IHandle;
			BattleCutData cutData = resMgr.getResource< BattleCutData >( hdl );

			// Leaving out null data means addCutTasks(cutNo) returns false for that key instead of
			// building a cut with no data.
			if( cutData != null )
			{
				cuts.Add( entry.Key, cutData );
			}
		}

		return cuts;
	}

	/// <summary>
	/// Releases the enemy data and the fixed cut handles. It does nothing if the ResourceManager is
	/// gone.
	/// </summary>
	private void unloadCuts()
	{
		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();

		if( resMgr != null )
		{
			// 敵演出
			if( _enemyDataHdl != null )
			{
				resMgr.unload( _enemyDataHdl );
				_enemyDataHdl = null;
			}

			// 定型カット
			foreach( DictionaryEntry entry in _fixedCutHdls )
			{
				IHandle hdl = entry.Value as IHandle;
				resMgr.unload( hdl );
			}

			// Cleared so a second call does not unload the same handles again.
			_fixedCutHdls.Clear();
		}
	}

	/// <summary>
	/// Appends one task that emits the named screen prefab under effectObjRoot, with preEmit and
	/// onFinished passed through. Returns true in every case.
	/// </summary>
	private bool addCutInTasksWithPrefabName( TaskSystem.Tasks tasks, Func<bool> conditionDelegate, Action<AbstractEffect> preEmit, string prefabName, Action onFinished )
	{
		tasks.Add( new Task( () =>
		{
			// The condition is checked when the task runs. If it is false, nothing is emitted and
			// onFinished is never called.
			if( !conditionDelegate() )
			{
				return;
			}

			EffectManager em = SingletonBaseWithGameObject< EffectManager >.getInstance();
			em.emitScreen( PathDef.PACK_TYPE.UI_BATTLE, prefabName, _effectObjRoot.transform, preEmit, onFinished );
		} ) );

		return true;
	}

	//==============================
	// private method
	//==============================
	private bool executeCardEffect( BattleCard card, ISceneUnit invoker, List< ISceneUnit > targets, Action< BattleCutData > onCutLoaded = null )
	{
		// Applies a battle card. It selects results, runs their effects to completion, resolves
		// the cut (cached, loading or none), counts the use or runs the enemy risk task, and
		// queues sub-skill tasks. It returns false, with nothing applied, if selection yields
		// nothing.
		List< BattleCard.SelectResult > selectResults = card.select( this );

		// 選択結果がない場合は処理しない
		if( selectResults == null )
		{
			return false;
		}

		// 選択結果が0をはじく
		if( selectResults.Count == 0 )
		{
			return false;
		}

		TaskQueue effectTaskQ = new TaskQueue( null );

		// エフェクト処理
		{
			// The exact runtime type decides whether the invoker is the player. Other invokers,
			// such as the enemy or assist units, take the non-player branches.
			bool isPlayer = ( invoker.GetType() == typeof( BattlePlayer ) );

			if( !isPlayer )
			{
				// エネミーの場合は最初のエフェクトを参考に、先攻・後攻、ガード・反撃可を決定
				Sys.assert( selectResults[ 0 ].effects.Count > 0, "attack effect is zero" );
				// The cockpit keeps the enemy's first select result; entryEnemyProcess later reads
				// its isNeedHitCheck.
				cockpitCtrl.enemySelectResult = selectResults[ 0 ];
			}

			// 重複カードはエフェクトのタスクを複数積む
			foreach( BattleCard.SelectResult selectResult in selectResults )
			{
				// One task set per select result, so a card selected twice applies its effects
				// twice.
				TaskSystem.Tasks tasks = new TaskSystem.Tasks();

				card.addEffectTasks( tasks, this, invoker, targets, selectResult, card.uid );
				effectTaskQ.add( tasks );
			}

			// Effects are drained right away. Damage and condition values are already applied when
			// this method returns, before any cut plays.
			while( !effectTaskQ.isEmpty )
			{
				effectTaskQ.execute();
			}
		}

		// 演出データが存在するか
		string cutName = selectResults[ 0 ].cutName;
		// Stays false only while a cut has to be loaded. In that case onCutLoaded runs later from
		// the load callback instead of at the end of this method.
		bool isExistCutData = false;
		BattleCutData cutData = null;

		// With the BATTLE_CUT_NONE marker no load happens, and onCutLoaded runs with null cut
		// data.
		if( cutName != BATTLE_CUT_NONE )
		{
			if( _loadCuts.ContainsKey( cutName ) )
			{
				isExistCutData = true;
				cutData = _loadCuts[ cutName ] as BattleCutData;
			}
			else
			{
				ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
				// Cleared so that checkSelectCutLoad and addEnemyEffectTasks wait until the
				// caller's callback sets a new cut.
				_selectCut = null;
				// The callback caches the cut under its name and then calls onCutLoaded. Both
				// happen whenever the load finishes.
				IHandle cardEffectCutHdl = resMgr.loadAsync< BattleCutData >( PathDef.TYPE.BATTLE_CUT, cutName,
					( cut ) =>
					{
						// ロードしたカットはリストで管理するためロード済みに入れる
						if( !_loadCuts.ContainsKey( cutName ) )
						{
							_loadCuts.Add( cutName, cut );
						}

						if( onCutLoaded != null )
						{
							onCutLoaded( cut );
						}
					} );

				Sys.assert( cardEffectCutHdl != null, cutName + " is Nothing." );
				// The handle is unloaded in onSceneEnd.
				_cardEffHdls.Add( cardEffectCutHdl );
			}
		}
		else
		{
			// The marker counts as "cut data present" so that onCutLoaded still runs at the end,
			// with null.
			isExistCutData = true;
		}

		// カード使用回数
		if( invoker.GetType() == typeof( BattlePlayer ) )
		{
			// Only the player's card uses are counted, both for this battle and for the whole
			// dungeon.
			PlayerDungeonPlay playerDungeon = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;

			playerDungeon.cardUseCounterInBattle.countUp( card.cm );
			playerDungeon.cardUseCounterInDungeon.countUp( card.cm );
		}
		else
		{
			// For non-player invokers the enemy's risk task runs; entryEnemyProcess compares the
			// risk bet before and after this call to decide whether to show a burst cut.
			enemyCtrl.executeRiskTask();
		}

		// サブスキル登録
		TaskSystem.Tasks subSkillTasks = new TaskSystem.Tasks();

		// Sub-skills are only queued here; addPlayerSubSkillTasks runs them later, during the
		// player's attack reaction.
		card.addSubSkillTasks( subSkillTasks, this, invoker, targets, card.uid );

		if( card.subSkill != null )
		{
			_selectSubSkillName = card.subSkill.funcName;
		}

		_subSkillTaskQ.add( subSkillTasks );

		// A cached or absent cut calls onCutLoaded synchronously, before this method returns true.
		if( isExistCutData && onCutLoaded != null )
		{
			onCutLoaded( cutData );
		}

		return true;
	}

	private void executeCardEffect( FormationCard card, ISceneUnit invoker, List< ISceneUnit > targets, Action< BattleCutData > onCutLoaded = null )
	{
		// Applies a formation card. Use is counted before the null check, so a formation with no
		// select results still counts as used.
		List< FormationCard.SelectResult > selectResults = card.select( this );

		// 使用回数計算は先にやっとく
		bool isPlayer = ( invoker.GetType() == typeof( BattlePlayer ) );
		PlayerDungeonPlay playerDungeon = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;

		if( isPlayer )
		{
			playerDungeon.cardUseCounterInBattle.countUp( card.cm );
			playerDungeon.cardUseCounterInDungeon.countUp( card.cm );
		}

		// 選択結果がない場合は処理しない
		if( selectResults == null )
		{
			return;
		}

		TaskQueue effectTaskQ = new TaskQueue( null );

		// エフェクト
		{
			// 重複カードはエフェクトのタスクを複数積む
			foreach( FormationCard.SelectResult selectResult in selectResults )
			{
				TaskSystem.Tasks tasks = new TaskSystem.Tasks();

				card.addEffectTasks( tasks, this, invoker, targets, selectResult, card.uid );
				effectTaskQ.add( tasks );
			}

			// As for battle cards, all selected effects are applied immediately by draining the
			// local queue.
			while( !effectTaskQ.isEmpty )
			{
				effectTaskQ.execute();
			}
		}

		// 演出データが存在するか
		string cutName = selectResults[ 0 ].cutName;
		bool isExistCutData = false;
		BattleCutData cutData = null;

		// The cut is resolved the same way as in the battle-card overload; here _selectCut is also
		// cleared when a load is needed.
		if( cutName != BATTLE_CUT_NONE )
		{
			if( _loadCuts.ContainsKey( cutName ) )
			{
				isExistCutData = true;
				cutData = _loadCuts[ cutName ] as BattleCutData;
			}
			else
			{
				ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
				_selectCut = null;
				IHandle cardEffectCutHdl = resMgr.loadAsync< BattleCutData >( PathDef.TYPE.BATTLE_CUT, cutName,
					( cut ) =>
					{
						// ロードしたカットはリストで管理するためロード済みに入れる
						_loadCuts.Add( cutName, cut );

						if( onCutLoaded != null )
						{
							onCutLoaded( cut );
						}
					} );

				Sys.assert( cardEffectCutHdl != null, cutName + " is Nothing." );
				_cardEffHdls.Add( cardEffectCutHdl );
			}
		}
		else
		{
			isExistCutData = true;
		}

		// 編成発動でカウンタアップ
		for( int i=0; i<card.cm.classTypes.Length; i++ )
		{
			// One assist action per class type on the card. For example, three class types count
			// ASSIST three times.
			playerDungeon.actionCounterInDungeon.countUp( ActionCounter.TYPE.ASSIST );
		}

		// As in the battle-card overload, a cached or absent cut calls onCutLoaded synchronously.
		if( isExistCutData && onCutLoaded != null )
		{
			onCutLoaded( cutData );
		}
	}

	/// <summary>
	/// Shared entry step. A player who is dead or about to die triggers a save with no pending
	/// skill card, so a resume goes to GAME_OVER instead of replaying a card. The cockpit is then
	/// told which state was entered.
	/// </summary>
	private void entryAllState( FSMSystem fsm )
	{
		if (playerCtrl.unit.isDead() || playerCtrl.isJustBeforeDead())
		{
			_battle.battleLog = _battleLog.serialize();
			_battle.useSkillCardId = 0;
			SingletonBase<DataManager>.getInstance().saveBattle();
		}

		SCENE_STATE state = fsm.getCurState< SCENE_STATE >();

		_cockpitCtrl.onEntrySceneState( state );
	}

	/// <summary>
	/// Shared execute step: _gameTaskQ is pumped even before start-up has finished, but the
	/// controllers are updated only once _isInit is set.
	/// </summary>
	private FSMSystem.ACTION executeAllState( FSMSystem fsm )
	{
		_gameTaskQ.execute();

		if( !_isInit )
		{
			return FSMSystem.ACTION.NONE;
		}

		foreach( IBattleController controller in _controllers )
		{
			controller.update();
		}

		return FSMSystem.ACTION.NONE;
	}

	private void exitAllState( FSMSystem fsm )
	{
		SCENE_STATE state = fsm.getCurState< SCENE_STATE >();

		_cockpitCtrl.onExitSceneState( state );
	}

	/// <summary>
	/// Pumps the logic queue, the controllers and then the cut queue. After a setSceneState call it
	/// returns FORCE_NEXT exactly once.
	/// </summary>
	private FSMSystem.ACTION executeCutState( FSMSystem fsm )
	{
		executeAllState( fsm );

		_cutTaskQ.execute();

		// The flag is cleared here, so only the first execute after a state change sees it.
		if( _changeCutStateFlg )
		{
			_changeCutStateFlg = false;

			return FSMSystem.ACTION.FORCE_NEXT;
		}

		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Besides notifying the cockpit, it destroys every object left under effectObjRoot, so screen
	/// effects do not carry over into the next state.
	/// </summary>
	private void exitCutState( FSMSystem fsm )
	{
		exitAllState( fsm );

		foreach( Transform effect in effectObjRoot.transform )
		{
			Destroy( effect.gameObject );
		}
	}

	/// <summary>
	/// Starts every asynchronous load that executeLoading1st waits on: the battle SE packs, the
	/// battle and enemy effect packs, and the motion packs.
	/// </summary>
	private void entryLoading1st( FSMSystem fsm )
	{
		entryAllState( fsm );

		SoundManager soundMgr = SingletonBaseWithGameObject< SoundManager >.getInstance();

		// The common SE pack is loaded with no postfix; the enemy packs below are loaded only for
		// postfixes that are not empty.
		soundMgr.loadAndRegisterPack( PathDef.PACK_TYPE.SE_BATTLE_COMMON );

		string postfixMain = enemyCtrl.enemy.m.bSndPostfixMain;

		if( !string.IsNullOrEmpty( postfixMain ) )
		{
			soundMgr.loadAndRegisterPack( PathDef.PACK_TYPE.SE_BATTLE_ENEMY, postfixMain );
		}

		string postfixSub = enemyCtrl.enemy.m.bSndPostfixSub;

		if( !string.IsNullOrEmpty( postfixSub ) )
		{
			soundMgr.loadAndRegisterPack( PathDef.PACK_TYPE.SE_BATTLE_ENEMY, postfixSub );
		}

		EffectManager effectMgr = SingletonBaseWithGameObject< EffectManager >.getInstance();

		effectMgr.loadBattlePacks();

		string mainEffPostfix = enemyCtrl.enemy.m.effPostfixMain;

		if( !string.IsNullOrEmpty( mainEffPostfix ) )
		{
			// The enemy effect handles are kept so onSceneEnd can unload them in reverse order.
			List< IHandle > enemyEffHdls = effectMgr.loadEnemyPacks( mainEffPostfix );

			_enemyEffHdls.AddRange( enemyEffHdls );
		}

		string subEffPostfix = enemyCtrl.enemy.m.effPostfixSub;

		if( !string.IsNullOrEmpty( subEffPostfix ) )
		{
			List< IHandle > enemyEffHdls = effectMgr.loadEnemyPacks( subEffPostfix );

			_enemyEffHdls.AddRange( enemyEffHdls );
		}

		// Used as a set of motion postfixes. Duplicates are skipped, so each pack is requested
		// once.
		Hashtable postfixs = new Hashtable();
		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();

		// "Common" and the player's class postfix are always loaded; the player postfix is added
		// without an empty or duplicate check.
		postfixs.Add( "Common", null );

		MasterClass playerClass = playerCtrl.chara.avatar.classInfo;
		postfixs.Add( playerClass.motionPostfix, null );

		List< FormationCard.Formation > attackFormations;
		List< FormationCard.Formation > supportFormations;

		// Collects the classes of assists that could take part in either formation type, so their
		// motion packs are ready before a formation can be played.
		FormationCard.selectFormations( MasterFormationCard.FORMATION_TYPE.ASSIST, out attackFormations, out supportFormations );

		attackFormations.ForEach( ( formation ) =>
		{
			formation.assists.ForEach( ( assist ) =>
			{
				string postfix = assist.avatar.classInfo.motionPostfix;

				// The same check is repeated in each of the four loops. For example, assists with
				// postfixes a, a and b add only a and b.
				if( string.IsNullOrEmpty( postfix ) || postfixs.ContainsKey( postfix ) )
				{
					return;
				}

				postfixs.Add( postfix, null );
			} );
		} );

		supportFormations.ForEach( ( formation ) =>
		{
			formation.assists.ForEach( ( assist ) =>
			{
				string postfix = assist.avatar.classInfo.motionPostfix;

				if( string.IsNullOrEmpty( postfix ) || postfixs.ContainsKey( postfix ) )
				{
					return;
				}

				postfixs.Add( postfix, null );
			} );
		} );

		// Party formations are scanned the same way as assist formations.
		FormationCard.selectFormations( MasterFormationCard.FORMATION_TYPE.PARTY, out attackFormations, out supportFormations );

		attackFormations.ForEach( ( formation ) =>
		{
			formation.assists.ForEach( ( assist ) =>
			{
				string postfix = assist.avatar.classInfo.motionPostfix;

				if( string.IsNullOrEmpty( postfix ) || postfixs.ContainsKey( postfix ) )
				{
					return;
				}

				postfixs.Add( postfix, null );
			} );
		} );

		supportFormations.ForEach( ( formation ) =>
		{
			formation.assists.ForEach( ( assist ) =>
			{
				string postfix = assist.avatar.classInfo.motionPostfix;

				if( string.IsNullOrEmpty( postfix ) || postfixs.ContainsKey( postfix ) )
				{
					return;
				}

				postfixs.Add( postfix, null );
			} );
		} );

		// One motion pack load per distinct postfix; executeLoading1st waits for every handle in
		// _motionPackHdls.
		foreach( DictionaryEntry entry in postfixs )
		{
			IHandle hdl = resMgr.loadPackAsync< UnityEngine.Object >( PathDef.PACK_TYPE.MOTION, entry.Key as string );
			_motionPackHdls.Add( hdl );
		}

		string motionMainPostfix = enemyCtrl.enemy.m.motionPostfixMain;

		// Every enemy must have a main motion postfix; the sub postfix is optional.
		Sys.assert( !string.IsNullOrEmpty( motionMainPostfix ), "enemy motion postfix main is null." );

		_motionPackHdls.Add( resMgr.loadPackAsync< UnityEngine.Object >( PathDef.PACK_TYPE.MOTION_ENEMY, motionMainPostfix ) );

		string motionSubPostfix = enemyCtrl.enemy.m.motionPostfixSub;

		if( !string.IsNullOrEmpty( motionSubPostfix ) )
		{
			_motionPackHdls.Add( resMgr.loadPackAsync< UnityEngine.Object >( PathDef.PACK_TYPE.MOTION_ENEMY, motionSubPostfix ) );
		}
	}

	/// <summary>
	/// Returns NONE, and so retries next frame, until every load is done: sounds, effect packs,
	/// both unit models, the cockpit, the background and all motion packs. Then it advances.
	/// </summary>
	private FSMSystem.ACTION executeLoading1st( FSMSystem fsm )
	{
		executeAllState( fsm );

		// Each check returns early, so the checks below run only once the ones above have passed.
		if( !SingletonBaseWithGameObject< SoundManager >.getInstance().isLoadedPack( PathDef.PACK_TYPE.SE_BATTLE_COMMON ) )
		{
			return FSMSystem.ACTION.NONE;
		}

		SoundManager soundMgr = SingletonBaseWithGameObject< SoundManager >.getInstance();
		string postfixMain = enemyCtrl.enemy.m.bSndPostfixMain;

		if( !string.IsNullOrEmpty( postfixMain ) && !soundMgr.isLoadedPack( PathDef.PACK_TYPE.SE_BATTLE_ENEMY, postfixMain ) )
		{
			return FSMSystem.ACTION.NONE;
		}

		string postfixSub = enemyCtrl.enemy.m.bSndPostfixSub;

		if( !string.IsNullOrEmpty( postfixSub ) && !soundMgr.isLoadedPack( PathDef.PACK_TYPE.SE_BATTLE_ENEMY, postfixSub ) )
		{
			return FSMSystem.ACTION.NONE;
		}

		EffectManager effectManager = SingletonBaseWithGameObject< EffectManager >.getInstance();

		if( !effectManager.isLoadedBattlePacks() )
		{
			return FSMSystem.ACTION.NONE;
		}

		string mainEffPostfix = enemyCtrl.enemy.m.effPostfixMain;

		if( !string.IsNullOrEmpty( mainEffPostfix ) && !effectManager.isLoadedEnemyPacks( mainEffPostfix ) )
		{
			return FSMSystem.ACTION.NONE;
		}

		string subEffPostfix = enemyCtrl.enemy.m.effPostfixSub;

		if( !string.IsNullOrEmpty( subEffPostfix ) && !effectManager.isLoadedEnemyPacks( subEffPostfix ) )
		{
			return FSMSystem.ACTION.NONE;
		}

		if( !playerCtrl.isLoaded )
		{
			return FSMSystem.ACTION.NONE;
		}

		if( !enemyCtrl.isLoaded )
		{
			return FSMSystem.ACTION.NONE;
		}

		if( !cockpitCtrl.isFinishedLoading() )
		{
			return FSMSystem.ACTION.NONE;
		}

		if( _normalBg == null )
		{
			return FSMSystem.ACTION.NONE;
		}

		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
		foreach ( IHandle hdl in _motionPackHdls )
		{
			if ( !resMgr.isLoaded( hdl ) )
			{
				return FSMSystem.ACTION.NONE;
			}
		}
		
		// Advances with fsm.next(), which does not raise _changeCutStateFlg.
		fsm.next();

		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Does not call entryAllState. It starts the cut loads and a battle data pull; the pull
	/// callback marks the battle as loaded and restores a saved log if there is one.
	/// </summary>
	private void entryLoading2nd( FSMSystem fsm )
	{
		// The enemy's cut data path comes from its master record.
		loadCuts( enemyCtrl.enemy.m );
		DataManager.PullParam pullParam = new DataManager.PullParam();
		pullParam.pullType = DataManager.TYPE.BATTLE;
		var dm = SingletonBase< DataManager >.getInstance();
		dm.pull( () => 
		{
			_isBattleLoaded = true;
			_battle.enemyAppearId = _enemyBattle.enemy.appearId;

			// A non-null saved log means this battle is being resumed. It is loaded into
			// _battleLog and turned back into data before the battle continues.
			if( _battle.battleLog != null )
			{
				_battleLog.setLog( _battle.battleLog );
				_battleLog.deserializeToData();
			}
		}, null, pullParam );
	}

	/// <summary>
	/// Waits for the cuts and the battle data, then finishes setup. It then chooses between a fresh
	/// start, which plays the appear cut-in, and a resume.
	/// </summary>
	private FSMSystem.ACTION executeLoading2nd( FSMSystem fsm )
	{
		// This handler does not call executeAllState, so _gameTaskQ and the controllers are not
		// pumped during this state.
		if( !isLoadedCuts() )
		{
			return FSMSystem.ACTION.NONE;
		}

		if( !_isBattleLoaded )
		{
			return FSMSystem.ACTION.NONE;
		}

		// Each controller is told that loading has finished before _cuts is built.
		foreach( IBattleController controller in _controllers )
		{
			controller.onLoaded();
		}

		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();

		// From here on addCutTasks(cutNo) can find the cuts.
		_cuts = createCuts();

		// A refresh marker is appended to the log, including on resume, after the restored
		// entries.
		_battleLog.addLog( new BattleLog.Reflesh() );

		if( _battle.battleLog != null )
		{
			// A player saved as dead resumes straight into GAME_OVER.
			if( playerCtrl.unit.isDead() )
			{
				setSceneState( SCENE_STATE.GAME_OVER );

				return FSMSystem.ACTION.NONE;
			}

			// A non-zero id is a skill card that was chosen but whose turn did not finish; it is
			// looked for among the struggle card, the current deck and the temp cards, in that
			// order.
			uint cardId = _battle.useSkillCardId;
			if ( cardId != 0 )
			{
				var playerChara = playerCtrl.chara;
				var deck = playerChara.curDeck;
				var playerDungeon = playerChara.playerDungeon;
				PossessionCard cardData = null;

				var struggleCard = playerDungeon.getHandStruggleCard(MasterCard.TYPE.BATTLE);
				if ( struggleCard != null && struggleCard.data.uid == cardId )
				{
					cardData = struggleCard;
				}
				else if ( deck.isExistCard( cardId ) )
				{
					cardData = deck.getCard( cardId );
				}
				else if ( playerChara.isExistTempCard( cardId ) )
				{
					// Temp cards are wrapped through getTempPosCard so onStartProcess receives a
					// possession card like the other sources.
					cardData = playerChara.getTempPosCard( playerChara.getTempCard( cardId ) );
				}

				// A found card replays its turn through onStartProcess, which saves again and
				// moves to PLAYER_PROCESS.
				if ( cardData != null )
				{
					onStartProcess( cardData );

					return FSMSystem.ACTION.NONE;
				}

				// A card id that cannot be found is reported as an error, and execution falls
				// through to a normal player pre-process.
				SingletonBase<ErrorManager>.getInstance().error( ErrorManager.ERROR.ILLEGAL_PENDING_OPERATION );
			}

			// With no pending card, the resume starts at the player's pre-process and skips the
			// appear cut-in.
			setSceneState( SCENE_STATE.PLAYER_PRE_PROCESS );

			return FSMSystem.ACTION.NONE;
		}

		// A fresh battle plays the appear cut-in.
		setSceneState( SCENE_STATE.APPEAR_CUT_IN );

		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Queues the enemy's appear and idle cuts. The state has no end callback; endAppear leaves it.
	/// </summary>
	private void entryAppearCutIn( FSMSystem fsm )
	{
		entryAllState( fsm );

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_APPEAR );
		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_IDLE );
	}

	private void entryRealAssistAppear( FSMSystem fsm )
	{
		entryAllState( fsm );

		// Real assists are set up for their appear cut; the turn starts when that cut ends.
		assistCtrl.initRealAssistAppear();
		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.REALASSIST_APPEAR, null, null,
			() =>
			{
				setSceneState( SCENE_STATE.TURN_START );
			} );
	}

	private void entryTurnStart( FSMSystem fsm )
	{
		entryAllState( fsm );

		turnStartProc();
	}

	/// <summary>
	/// Start-of-turn bookkeeping. It is also called from the continue path in entryGameOver,
	/// outside the FSM.
	/// </summary>
	private void turnStartProc()
	{
		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();
		EnemyBattle enemyBattle = playerChara.playerDungeon.enemyBattle;

		// 戦闘情報クリア
		enemyBattle.clearTurnData();

		// アシストキャラクタークリア
		_assistCharacters.Clear();

		// 瞬き情報クリア
		playerCtrl.model.resetEyeBlink();

		// プレイヤーのリロード数回復
		if ( !playerChara.isCondition( AbstractUnit.CONDITION.CURSE ) )
		{
			// Reload counts of the current and class decks are restored unless the player is
			// cursed.
			playerChara.curDeck.recoverReload( MasterCard.TYPE.BATTLE );
			playerChara.classDeck.recoverReload( MasterCard.TYPE.BATTLE );
		}

		// 手札の空プレイングカードをロード（ゴーストデータ取得）
		playerChara.playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE );
		playerChara.playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.CLASS, MasterCard.TYPE.BATTLE );
		playerChara.playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.PRIZE, MasterCard.TYPE.BATTLE );

		// Symbol effects from the previous turn are stopped here, at the start of the new turn.
		foreach( IHandle hdl in _simbolEffectHandles )
		{
			SingletonBaseWithGameObject<EffectManager>.getInstance().stop( hdl );
		}

		_simbolEffectHandles.Clear();

		// 被ダメ計算をリセット
		playerChara.resetCalcDefenced();

		// 固定逃走
		_battle.fixedEscape = MathExtension.simulateProbability( ESCAPE_RATE );

		// 固定アイテムドロップ
		_battle.fixedItemDrop = MathExtension.simulateProbability( enemyBattle.enemy.drop.rate );

		_battleLog.addLog( new BattleLog.TurnStart() );
	}

	/// <summary>
	/// Turn-start entry has already done the work, so this execute just advances.
	/// </summary>
	private FSMSystem.ACTION executeTurnStart( FSMSystem fsm )
	{
		executeAllState( fsm );

		// fsm.next() leaves TURN_START without setSceneState.
		fsm.next();

		// Clears the flag raised by TURN_END's setSceneState(TURN_START), so the next
		// executeCutState does not return FORCE_NEXT for a change it did not make.
		_changeCutStateFlg = false;

		return FSMSystem.ACTION.FORCE_NEXT;
	}

	/// <summary>
	/// Checks faint before the player acts. A fainted player plays the incapacity cut and goes
	/// straight to PLAYER_POST_PROCESS; otherwise the queue's closing callback moves to
	/// IDLE_PRE_PROCESS.
	/// </summary>
	private void entryPlayerPreProcess( FSMSystem fsm )
	{
		entryAllState( fsm );

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();
		bool forceSetState = false;
		// The closing callback always runs startPlayerTurn. The forceSetState flag, shared with
		// the faint branch, stops it overriding the state the faint branch already chose.
		TaskQueue processTaskQ = new TaskQueue( null,
			() =>
			{
				startPlayerTurn();

				if ( forceSetState )
				{
					return;
				}

				setSceneState( SCENE_STATE.IDLE_PRE_PROCESS );
			} );

		// 気絶
		if( playerChara.isCondition( AbstractUnit.CONDITION.FAINT ) )
		{
			TaskQueue faintTaskQ = new TaskQueue( null, null );

			// Faint handling is wrapped in a task, so it runs when the logic queue reaches it, not
			// during this entry.
			faintTaskQ.add( new Task( () =>
			{
				playerCtrl.initFaint();

				// The waiter task is added straight into faintTaskQ, which is why this helper
				// takes an ITaskHolder.
				addPlayerBehaviorIncapacityTasks( faintTaskQ,
					() =>
					{
						// Clears the turn's risk bookkeeping here, because a fainted player never
						// reaches entryIdle, which normally does this.
						initEntryPlayerTurn();
						setSceneState( SCENE_STATE.PLAYER_POST_PROCESS );
						forceSetState = true;
					} );

			} ) );

			processTaskQ.add( faintTaskQ );
		}

		_gameTaskQ.add( processTaskQ );
	}

	/// <summary>
	/// Applies start-of-turn condition changes to the player, clears the values received last turn
	/// and logs the start of the player's turn.
	/// </summary>
	private void startPlayerTurn()
	{
		// 開始アクション前に解除判定
		playerCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.START_ACTION );

		// 開始アクション前に発動する効果
		playerCtrl.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.TURN_START );

		// Clears values the player received in the previous turn before new damage can be added.
		playerCtrl.clearReceiveValues();

		_battleLog.addLog( new BattleLog.PlayerTurnStart() );
	}

	/// <summary>
	/// Passes straight through. Without executeAllState here, queues and controllers are not pumped
	/// for this state.
	/// </summary>
	private FSMSystem.ACTION executeIdlePreProcess( FSMSystem fsm )
	{
		fsm.next();

		return FSMSystem.ACTION.FORCE_NEXT;
	}

	/// <summary>
	/// Prepares input: it restores the cockpit buttons, loops the enemy idle cut, saves with no
	/// pending card, schedules the tutorials and clears the turn's risk bookkeeping. The state then
	/// waits for onStartProcess, onUseItem or onEscape.
	/// </summary>
	private void entryIdle( FSMSystem fsm )
	{
		entryAllState( fsm );

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		// The cockpit's last UI state for its UI type is reapplied.
		uint preUiState = player.playerUIState.getUIState( _cockpitCtrl.uiType );

		_cockpitCtrl.setButtonState( preUiState );

		// ターン演出
		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_IDLE, null,
			() =>
			{
				assistCtrl.destroyModels();
			} );

		// This save is the checkpoint that a resume without a pending card starts from.
		_battle.battleLog = _battleLog.serialize();
		_battle.useSkillCardId = 0;
		SingletonBase< DataManager >.getInstance().saveBattle();

		// チュートリアルイベント
		_tutorial.addTiming( TutorialDef.LOCATION.BATTLE, TutorialDef.TIMING.PLAYER_IDLE_START ); // プレイヤーIdle開始時
		// The burst card announcement tutorial is queued only while a burst card is in the hand.
		if( player.getCurrentPlayerCharacter().playerDungeon.isExistBurstCardInHandCard() )
		{
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			_tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.BATTLE, TutorialDef.TIMING.JUDGE_ANNOUNCE_BURSTCARD );
			_gameTaskQ.add( tasks );
		}

		initEntryPlayerTurn();

		NewTutorialManager.getInstance().execTutorial( NewTutorialDef.TIMING.PLAYER_IDLE_STARTED, null );
	}

	private void exitIdle( FSMSystem fsm )
	{
		exitCutState( fsm );
	}

	/// <summary>
	/// Only the shared entry step runs; PLAYER_INTERRUPT queues no work of its own.
	/// </summary>
	protected void entryPlayerInterrupt( FSMSystem fsm )
	{
		entryAllState( fsm );
	}

	/// <summary>
	/// Runs the player's action as sub-queues in order: confusion, paralysis, burst, card effect
	/// and bonus action. Any sub-queue that chooses a state sets forceSetState, the sub-queues
	/// after it check the flag and skip, and the closing callback goes to PLAYER_POST_PROCESS only
	/// if no state was chosen.
	/// </summary>
	protected void entryPlayerProcess( FSMSystem fsm )
	{
		entryAllState( fsm );

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		bool forceSetState = false;
		// The first constructor callback updates conditions at the start of the action. The second
		// is the closing transition.
		TaskQueue processTaskQ = new TaskQueue( () =>
		{
			// 開始アクション前に解除判定
			playerCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.START_ACTION );

			// 開始
			playerCtrl.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.START_ACTION );
		},
		() =>
		{
			if ( forceSetState )
			{
				return;
			}

			setSceneState( SCENE_STATE.PLAYER_POST_PROCESS );
		} );

		// 混乱
		if( chara.isCondition( AbstractUnit.CONDITION.CONFUSION ) )
		{
			// Confusion is rolled as the queue runs, with weights 80, 10 and 10: act normally,
			// lose the action, or take confusion damage.
			TaskQueue confusionTaskQ = new TaskQueue( null, null );

			confusionTaskQ.add( new Task( () =>
			{
				playerCtrl.initConfusion();

				RandomWeight.WeightAction[] actions =
				{
					new RandomWeight.WeightAction( () => { }, 80 ),
					new RandomWeight.WeightAction( () =>
					{
						addPlayerConfusionBehaviorIncapacityTasks( _tmpTasks,
							() =>
							{
								chara.playerDungeon.enemyBattle.selectedSkillCard = null;
								setSceneState( SCENE_STATE.PLAYER_POST_PROCESS );
								forceSetState = true;
							} );

						// The filled scratch list is appended to the running confusion queue, so
						// its waiter blocks the queue until the cut ends.
						confusionTaskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}, 10 ),
					new RandomWeight.WeightAction( () =>
					{
						addPlayerConfusionDamageTasks( _tmpTasks,
							() =>
							{
								chara.playerDungeon.enemyBattle.selectedSkillCard = null;

								// Confusion damage can kill, and then the state is GAME_OVER
								// instead of the post-process.
								if( chara.isDead() )
								{
									setSceneState( SCENE_STATE.GAME_OVER );
								}
								else
								{
									setSceneState( SCENE_STATE.PLAYER_POST_PROCESS );
								}

								forceSetState = true;
							} );

						confusionTaskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}, 10 ),
				};

				RandomWeight.exec( actions );

			} ) );

			processTaskQ.add( confusionTaskQ );
		}

		// 麻痺
		if( chara.isCondition( AbstractUnit.CONDITION.PARALYSIS ) )
		{
			// Paralysis has weights 80 and 20: act normally, or lose the action. It is skipped if
			// the player is already dead or a state was already chosen.
			TaskQueue paralysisTaskQ = new TaskQueue( null, null );

			paralysisTaskQ.add( new Task( () =>
			{
				if ( chara.isDead() )
				{
					return;
				}

				if ( forceSetState )
				{
					return;
				}

				playerCtrl.initParalysis();

				RandomWeight.WeightAction[] actions =
				{
					new RandomWeight.WeightAction( () => { }, 80 ),
					new RandomWeight.WeightAction( () =>
					{
						addPlayerBehaviorIncapacityTasks( _tmpTasks,
							() =>
							{
								chara.playerDungeon.enemyBattle.selectedSkillCard = null;
								setSceneState( SCENE_STATE.PLAYER_POST_PROCESS );
								forceSetState = true;
							} );

						paralysisTaskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}, 20 ),
				};

				RandomWeight.exec( actions );

			} ) );

			processTaskQ.add( paralysisTaskQ );
		}

		// 自傷
		if( chara.playerDungeon.enemyBattle.totalRiskBet > 0 )
		{
			// A pending risk bet plays the player's burst cut before the card effect.
			TaskQueue burstTaskQ = new TaskQueue( null, null );

			burstTaskQ.add( new Task( () =>
			{
				if( forceSetState )
				{
					return;
				}

				addPlayerBurstTasks( _tmpTasks );
				burstTaskQ.add( _tmpTasks );
				_tmpTasks.Clear();
			} ) );

			processTaskQ.add( burstTaskQ );
		}

		// Shared reaction to an attack. An enemy about to die goes to ENEMY_DEAD at once.
		// Otherwise a miss, damage, heal or idle cut plays, queued sub-skills run, and the enemy
		// may counter if counters are enabled.
		Action< TaskQueue, bool > onAttack =
			( taskQ, counterEnable ) =>
			{
				// Lethal damage skips every reaction cut, the sub-skills and the counter.
				if ( enemyCtrl.isJustBeforeDead() )
				{
					setSceneState( SCENE_STATE.ENEMY_DEAD );
					forceSetState = true;
					return;
				}

				// A complete miss plays the miss cut and returns, so neither sub-skills nor the
				// counter follow it.
				if ( !enemyCtrl.isHitReceivedAttacks() )
				{
					addEnemyMissTasks( _tmpTasks );
					taskQ.add( _tmpTasks );
					_tmpTasks.Clear();
					return;
				}
				else if( enemyCtrl.getReceiveAttackCnt() > 0 )
				{
					// Damage takes precedence over healing; only one of these branches runs per
					// attack.
					addEnemyReceiveTasks( _tmpTasks );
					taskQ.add( _tmpTasks );
					_tmpTasks.Clear();
				}
				else if( enemyCtrl.getReceiveHealAttackCnt() > 0 )
				{
					addEnemyReceiveHealAtackTasks( _tmpTasks );
					taskQ.add( _tmpTasks );
					_tmpTasks.Clear();
				}
				else if( enemyCtrl.effectViewInfos.Count > 0 )
				{
					// ダメージ回復がないが攻撃を受けている場合、アイドルカットを再生
					bool isEndIdleCut = false;

					// Effects with no damage or heal still play one enemy idle cut; the waiter
					// below holds the queue until that cut ends.
					addCutTasks( taskQ, BATTLE_CUT_NO.ENEMY_IDLE, null, null,
						() =>
						{
							isEndIdleCut = true;
						} );

					// The waiter reports RUNNING until the idle cut's end callback sets the flag.
					taskQ.add( new Task( null, () =>
					{
						return checkEventTaskEndFlg( isEndIdleCut );
					} ) );
				}

				// Sub-skills queued by executeCardEffect run after the enemy's reaction cut has
				// been added.
				if( !_subSkillTaskQ.isEmpty )
				{
					addPlayerSubSkillTasks( _tmpTasks );
					taskQ.add( _tmpTasks );
					_tmpTasks.Clear();
				}

				// Counters are allowed after the main card effect but not after the bonus action.
				if( counterEnable )
				{
					// Checks whether the enemy's counter-enabling condition should end before it
					// is asked whether it can counter.
					enemyCtrl.unit.checkRemoveOfCounterable();	// 怯み解除しうるかチェック
					if( enemyCtrl.unit.isCounterable() )
					{
						addEnemyCounterTasks( _tmpTasks,
							() =>
							{
								if ( chara.isDead() )
								{
									setSceneState( SCENE_STATE.GAME_OVER );
									forceSetState = true;
								}
							} );
						taskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}
				}
			};

		// エフェクト
		{
			// The player's card effect. It skips itself if a state was already chosen, and runs
			// onAttack with counters enabled when the card's cut ends.
			TaskQueue effectTaskQ = new TaskQueue( null, null );

			effectTaskQ.add( new Task( () =>
			{
				if ( forceSetState )
				{
					return;
				}

				// The chosen skill card is read inside the helper from
				// EnemyBattle.selectedSkillCard.
				addPlayerEffectTasks( _tmpTasks,
					() =>
					{
						if ( forceSetState )
						{
							return;
						}

						onAttack( effectTaskQ, true );
					} );

				effectTaskQ.add( _tmpTasks );
				_tmpTasks.Clear();
			} ) );

			processTaskQ.add( effectTaskQ );
		}

		// Bonus Action
		if( playerCtrl.enableExecuteBonusAttack() )
		{
			// Whether a bonus action is possible is decided now, at entry, before the card effect
			// has been applied.
			TaskQueue bonusActionTaskQ = new TaskQueue( null, null );

			bonusActionTaskQ.add( new Task( () =>
			{
				if ( forceSetState )
				{
					return;
				}

				// The previous risk bet is cleared before the bonus action's card effect.
				chara.clearPrevRiskBet();

				addPlayerBonusActionTasks( _tmpTasks,
					() =>
					{
						// Counters are disabled for the bonus attack's reaction.
						onAttack( bonusActionTaskQ, false );
					} );

				bonusActionTaskQ.add( _tmpTasks );
				_tmpTasks.Clear();
			} ) );

			processTaskQ.add( bonusActionTaskQ );
		}

		_gameTaskQ.add( processTaskQ );
	}

	/// <summary>
	/// Discards the played skill card, if any, and refills empty hand slots of all three kinds.
	/// </summary>
	private void exitPlayerProcess( FSMSystem fsm )
	{
		exitCutState( fsm );

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();

		// プレイング移動
		if( enemyBattle.selectedSkillCard != null )
		{
			// A card cleared by confusion or paralysis (selectedSkillCard set to null) is not
			// discarded.
			playerChara.throwCard( enemyBattle.selectedSkillCard, true, false );
		}

		// リロード
		playerChara.playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE );
		playerChara.playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.CLASS, MasterCard.TYPE.BATTLE );
		playerChara.playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.PRIZE, MasterCard.TYPE.BATTLE );
	}

	/// <summary>
	/// End-of-action processing: HP regeneration, calamity and poison. The closing callback updates
	/// conditions, ends the turn and builds the real-assist turns, then goes to real assists,
	/// formation or the enemy pre-process, in that order of priority.
	/// </summary>
	protected void entryPlayerPostProcess( FSMSystem fsm )
	{
		entryAllState( fsm );

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		bool forceSetState = false;
		// Condition updates, endTurn and createAssistTurns run even when poison has already set
		// GAME_OVER; only the branch below is skipped.
		TaskQueue processTaskQ = new TaskQueue( null, () =>
		{
			// 終了アクション中の解除判定
			playerCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.END_ACTION );
			// PostAction、開始時解除されなかったConditionの消費
			playerCtrl.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.TURN_END );

			playerCtrl.endTurn();

			// リアルアシスト行動リストを作成
			assistCtrl.createAssistTurns();

			if ( forceSetState )
			{
				return;
			}

			// 分岐（リアルアシストが存在する or 編成発動中 or エネミーターン）
			if( _enemyBattle.realAssistTurns.Count > 0 )
			{
				// リアルアシストが存在すればアシストのターンへ
				setSceneState( SCENE_STATE.REALASSIST_ATTACK );
			}
			else if( cockpitCtrl.useFormationCard != null )
			{
				// A formation card chosen in the cockpit is played when there are no real-assist
				// turns.
				setSceneState( SCENE_STATE.FORMATION );
			}
			else
			{
				// エネミーへ
				setSceneState( SCENE_STATE.ENEMY_PRE_PROCESS );
			}
		} );

		// 解釈中HP回復
		if( chara.isCondition( AbstractUnit.CONDITION.HEAL_HP_TURN ) && ( !chara.isCondition( AbstractUnit.CONDITION.DISEASE ) ) )
		{
			// Regeneration is skipped while the character has DISEASE.
			TaskQueue healHpTurnTaskQ = new TaskQueue( null, null );

			healHpTurnTaskQ.add( new Task( () =>
			{
				// The HP gain is queued as a further task in the same queue, so the value and log
				// entries are recorded before the HP actually changes.
				healHpTurnTaskQ.add( new Task( () =>
				{
					chara.addHp( chara.getConditionParam( AbstractUnit.CONDITION.HEAL_HP_TURN ).healHpTurnValue );
				} ) );

				playerCtrl.addLogOnlyValueInfo( new Battle2DEffectTask.ValueInfo( chara.getConditionParam( AbstractUnit.CONDITION.HEAL_HP_TURN ).healHpTurnValue, Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL ) );
				_battleLog.addLog( new BattleLog.PlayerConditionHeal( AbstractUnit.CONDITION.HEAL_HP_TURN ) );
			} ) );

			processTaskQ.add( healHpTurnTaskQ );
		}

		// 預言の書中ダメージ
		if( chara.isCondition( AbstractUnit.CONDITION.CALAMITY ) )
		{
			// Calamity damage never ends the battle here; only poison checks for death.
			TaskQueue calamityTaskQ = new TaskQueue( null, null );

			calamityTaskQ.add( new Task( () =>
			{
				addPlayerCalamityDamageTasks( _tmpTasks );
				calamityTaskQ.add( _tmpTasks );
				_tmpTasks.Clear();
			} ) );

			processTaskQ.add( calamityTaskQ );
		}

		// 毒中ダメージ
		if( chara.isCondition( AbstractUnit.CONDITION.POISON ) )
		{
			TaskQueue poisonTaskQ = new TaskQueue( null, null );

			poisonTaskQ.add( new Task( () =>
			{
				addPlayerPoisonDamageTasks( _tmpTasks,
					() =>
					{
						// Only poison damage can set GAME_OVER in this state.
						if( chara.isDead() )
						{
							setSceneState( SCENE_STATE.GAME_OVER );
							forceSetState = true;
						}
					} );

				poisonTaskQ.add( _tmpTasks );
				_tmpTasks.Clear();
			} ) );

			processTaskQ.add( poisonTaskQ );
		}

		_gameTaskQ.add( processTaskQ );
	}

	/// <summary>
	/// The player-turn-end log entry is written on exit, after the post-process cuts.
	/// </summary>
	private void exitPlayerPostProcess( FSMSystem fsm )
	{
		exitCutState( fsm );

		_battleLog.addLog( new BattleLog.PlayerTurnEnd() );
	}

	/// <summary>
	/// Plays a formation. The assists are removed from the real-assist lists, the summon cut is
	/// queued, then support and attack sub-sequences run. The closing callback picks ENEMY_DEAD or
	/// ENEMY_PRE_PROCESS.
	/// </summary>
	private void entryFormation( FSMSystem fsm )
	{
		entryAllState( fsm );

		setEnableSpecialBg( false );
		playerCtrl.initFormation();
		assistCtrl.destroyModels();

		// The formation data and card chosen in the cockpit drive everything in this state.
		FormationCard.Formation formation = cockpitCtrl.useFormationData;
		List< AbstractCharacter > assists = formation.assists;

		// 編成にリアルアシストがあれば削除
		foreach( AbstractCharacter character in assists )
		{
			// An assist used in the formation is removed from both the assist and party
			// real-assist lists.
			playerCtrl.chara.playerDungeon.removeAssistPlayer( character );
			playerCtrl.chara.playerDungeon.removeAssistPartyPlayer( character );
		}

		// The closing callback runs after all formation cuts. It checks three death cases (a flag
		// set by a formation attack, damage with the enemy about to die, or the enemy already
		// dead) before handing the turn to the enemy.
		TaskQueue formationTaskQ = new TaskQueue( null, () =>
		{
			// 編成のコンディション条件が満たされているかを強制更新
			enemyCtrl.forceUpdateTurnContinueEffect();

			// 編成モデル破棄
			playerCtrl.destroyFormation();
			setEnableSpecialBg( false );

			// 分岐
			// 与ダメで死んだ
			if (_enemyDeadFromFormation)
			{
				// Set by a solo or multi attack formation whose damage leaves the enemy about to
				// die.
				setSceneState(SCENE_STATE.ENEMY_DEAD);
				return;
			}
			else if (enemyCtrl.getDamages().Count > 0 && enemyCtrl.isJustBeforeDead())
			{
				// バーストによる死亡と、HPに加算される
				setSceneState(SCENE_STATE.ENEMY_DEAD);
				return;
			}
			else if (enemyCtrl.enemy.isDead())
			{
				// ダメージ加算のない編成の与ダメで死んだ
				// サブスキルによる死亡
				// Enemyのエフェクトが編成の発動出来ているかわからないので
				// 編成をやめ、Enemyのエフェクトターンへ
				setSceneState(SCENE_STATE.ENEMY_DEAD);
				return;
			}

			// The enemy survived the formation, so the enemy turn begins.
			setSceneState( SCENE_STATE.ENEMY_PRE_PROCESS );
		} );

		// 編成前カットタスク
		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.FORMATION_SUMMON );

		// Filled by splitFormation, which keeps the cards index-aligned with their assists.
		List< AbstractCharacter > attacks = null;
		List< AbstractCharacter > supports = null;
		List< BattleCard > attackCards = null;
		List< BattleCard > supportCards = null;

		// 攻撃アシストと、サポートアシストに分離
		splitFormation( formation, out attacks, out supports, out attackCards, out supportCards );

		// サポートアシスト数ごとの演出タスク
		if( supports.Count > 0 )
		{
			// One supporter uses the solo sequence; two or more use the multi sequence. Supports
			// are queued before attacks, so support cards apply first.
			if( supports.Count == 1 )
			{
				// 1人ならサポートシロバージョン
				addSoloSupportFormationTasks( formationTaskQ, supports[ 0 ], supportCards[ 0 ] );
			}
			else
			{
				// 2人以上（通常アシストなし）はサポート3人のバージョン
				addMultiSupportFormationTasks( formationTaskQ, supports, supportCards );
			}
		}

		// 攻撃アシスト数ごとの演出タスク
		if( attacks.Count > 0 )
		{
			// The same solo or multi split is made for attackers.
			if( attacks.Count == 1 )
			{
				// 1人ならサポートシロバージョン
				addSoloAttackFormationTasks( formationTaskQ, attacks[ 0 ], attackCards[ 0 ] );
			}
			else
			{
				// 2人以上（通常アシストなし）はサポート3人のバージョン
				addMultiAttackFormationTasks( formationTaskQ, attacks, attackCards );
			}
		}

		// The whole formation sequence plays on the cut queue after the summon cut.
		_cutTaskQ.add( formationTaskQ );
	}

	/// <summary>
	/// Splits the assists by class role. formation.battleCards is indexed like formation.assists,
	/// so each card follows its assist. For example, assists [attack, support, attack] give two
	/// attackers with cards 0 and 2 and one supporter with card 1.
	/// </summary>
	private void splitFormation( FormationCard.Formation formation, out List< AbstractCharacter > attacks, out List< AbstractCharacter > supports, out List< BattleCard > attackCards, out List< BattleCard > supportCards )
	{
		attacks = new List< AbstractCharacter >();
		supports = new List< AbstractCharacter >();
		attackCards = new List< BattleCard >();
		supportCards = new List< BattleCard >();

		List< AbstractCharacter > formationAssists = formation.assists;

		for( int i=0; i<formationAssists.Count; i++  )
		{
			AbstractCharacter character = formationAssists[ i ];

			switch( character.avatar.classInfo.roleType )
			{
			case MasterClass.ROLE_TYPE.ATTACK:
				attacks.Add( character );
				attackCards.Add( formation.battleCards[ i ] );
				break;
			case MasterClass.ROLE_TYPE.SUPPORT:
				supports.Add( character );
				supportCards.Add( formation.battleCards[ i ] );
				break;
			default:
				// A role other than attack or support fails the assert.
				Sys.assert( false, "invalid role type." );
				break;
			}
		}
	}

	/// <summary>
	/// Solo support formation: an appear cut that reuses the attack-appear data with the assist's
	/// solo motion and camera, then an apply cut that applies the support card and the formation
	/// card to the player.
	/// </summary>
	private void addSoloSupportFormationTasks( TaskQueue taskQ, AbstractCharacter assist, BattleCard supportCard )
	{
		TaskQueue exTaskQ = new TaskQueue( null );

		// 出現カット
		{
			string[] motions = new string[]{ assist.avatar.classInfo.formationSoloAppearMotion };
			string camera = assist.avatar.classInfo.formationSoloAppearCamera;

			// There is no separate solo support appear cut; the attack-formation appear data is
			// customised instead.
			BattleCutData defaultAppearCut = _cuts[ BATTLE_CUT_NO.ATTACK_FORMATION_APPEAR ] as BattleCutData;

			Sys.assert( defaultAppearCut != null, "defaultAppearCut is null." );

			BattleCut appearCut = createBattleCut( defaultAppearCut );

			appearCut.addPlayCustomCutTask( exTaskQ, this,
				( cutTask ) =>
				{
					assistCtrl.initFormation( new List< AbstractCharacter >(){ assist } );
				},
				() =>
				{
					setEnableSpecialBg( assist.avatar.classInfo.grade == MasterClass.GRADE.GRADE_7 );
				},
				null,
				new BattleCut.CustomCutParam( "", "", "", "", motions, camera ) );
		}

		// 適用カット
		{
			string motion = assist.avatar.classInfo.formationSoloApplyMotion;

			BattleCutData defaultApplyCut = _cuts[ BATTLE_CUT_NO.FORMATION_APPLY ] as BattleCutData;

			Sys.assert( defaultApplyCut != null, "defaultApplyCut is null." );

			BattleCut applyCut = createBattleCut( defaultApplyCut );

			applyCut.addPlayCustomCutTask( exTaskQ, this,
				( cutTask ) =>
				{
					assistCtrl.destroyModels();
				},
				() =>
				{
					setEnableSpecialBg( false );

					// Only battle cards are collected for the log; the formation card is logged
					// through its own master record.
					List< MasterBattleCard > masterBattleCards = new List< MasterBattleCard >();

					// サポート効果発動
					executeCardEffect( supportCard, playerCtrl, new List< ISceneUnit >(){ playerCtrl } );
					masterBattleCards.Add( supportCard.m as MasterBattleCard );

					// 編成効果発動
					executeCardEffect( cockpitCtrl.useFormationCard, playerCtrl, new List< ISceneUnit >(){ playerCtrl } );

					_battleLog.addLog( new BattleLog.UseFormationCard( cockpitCtrl.useFormationCard.m as MasterFormationCard, masterBattleCards ) );
					// The support and formation effects may have woken the enemy from faint
					// through damage.
					checkHealFaintByDamage( enemyCtrl );
				},
				createConditionDelegate( exTaskQ, enemyCtrl, () =>
				{
					enemyCtrl.clearEffectParams();
					playerCtrl.clearEffectParams();
				} ),
				new BattleCut.CustomCutParam( motion, "", "", "", null, "" ) );
		}

		taskQ.add( exTaskQ );
	}

	/// <summary>
	/// Solo attack formation: the appear cut, then an enemy-receive cut in which the assist's
	/// attack card and the formation card both hit the enemy.
	/// </summary>
	private void addSoloAttackFormationTasks( TaskQueue taskQ, AbstractCharacter assist, BattleCard attackCard )
	{
		TaskQueue exTaskQ = new TaskQueue( null );

		// 出現カット
		{
			string[] motions = new string[]{ assist.avatar.classInfo.formationSoloAppearMotion };
			string camera = assist.avatar.classInfo.formationSoloAppearCamera;

			BattleCutData defaultReceiveCut = _cuts[ BATTLE_CUT_NO.ATTACK_FORMATION_APPEAR ] as BattleCutData;
			Sys.assert( defaultReceiveCut != null, "defaultReceiveCut is null." );

			BattleCut appearCut = createBattleCut( defaultReceiveCut );
			appearCut.addPlayCustomCutTask( exTaskQ, this,
				( cutTask ) =>
				{
					assistCtrl.initFormation( new List< AbstractCharacter >(){ assist } );
				},
				() =>
				{
					setEnableSpecialBg( assist.avatar.classInfo.grade == MasterClass.GRADE.GRADE_7 );
				},
				null,
				new BattleCut.CustomCutParam( "", "", "", "", motions, camera ) );
		}

		// 攻撃
		{
			// The solo attacker uses its right-side attack motion.
			string[] motions = new string[]{ assist.avatar.classInfo.formationRightAttack };

			BattleCutData defaultReceiveCut = _cuts[ BATTLE_CUT_NO.ENEMY_RECEIVE_ASSIST ] as BattleCutData;
			Sys.assert( defaultReceiveCut != null, "defaultReceiveCut is null." );

			// The receive cut reuses the enemy's ENEMY_RECEIVE_ASSIST data with the attacker's
			// motion.
			BattleCut receiveCut = createBattleCut( defaultReceiveCut );

			receiveCut.addPlayCustomCutTask( exTaskQ, this,
				( cutTask ) =>
				{
					// The assist is placed again at attack positions before its card applies. The
					// card's invoker is formation unit 0, the only unit here.
					assistCtrl.initFormation( new List< AbstractCharacter >(){ assist }, FormationData.ATTACK_POSITIONS, FormationData.ATTACK_ROTATIONS );

					List< MasterBattleCard > masterBattleCards = new List< MasterBattleCard >();

					// アシストカード攻撃処理
					executeCardEffect( attackCard, assistCtrl.formationUnits[ 0 ], new List< ISceneUnit >(){ enemyCtrl } );
					masterBattleCards.Add( attackCard.m as MasterBattleCard );

					// 編成効果発動
					executeCardEffect( cockpitCtrl.useFormationCard, playerCtrl, new List< ISceneUnit >(){ enemyCtrl } );

					_battleLog.addLog( new BattleLog.UseFormationCard( cockpitCtrl.useFormationCard.m as MasterFormationCard, masterBattleCards ) );

					// 攻撃対象がプレイヤーからンスター全体に変更
					enemyCtrl.startReceive( BattleEnemy.RECEIVE_TYPE.MULTI );

					// Any damage from the formation marks the enemy as damaged by a formation
					// attack.
					uint damage = enemyCtrl.getAllDamage();
					if (0 < damage)
					{
						// とどめフラグ設定
						enemyBattle.isEnemyHpDamagedByFormationAttack = true;
					}

					// Lethal damage: the cut may end early, the enemy's end condition is turned
					// off, and the formation queue's closing callback is sent to ENEMY_DEAD.
					if( enemyCtrl.isJustBeforeDead() )
					{
						cutTask.isEnableForceEndPoint = true;
						_enemyDeadFromFormation = true;
						receiveCut.param.enemyParam.endCondition = false;
					}

					// Checked after all effects, so faint recovery reflects the total formation
					// damage.
					checkHealFaintByDamage( enemyCtrl );
				},
				null,
				createConditionDelegate( exTaskQ, enemyCtrl, () =>
				{
					enemyCtrl.endReceive();
					enemyCtrl.clearEffectParams();
					playerCtrl.clearEffectParams();
				} ),
				new BattleCut.CustomCutParam( "", "", "", "", motions, "" ) );
		}

		taskQ.add( exTaskQ );
	}

	/// <summary>
	/// Multi support formation: one shared appear sequence with normal and high-grade support
	/// positions, then one apply cut that applies every support card and the formation card to the
	/// player.
	/// </summary>
	private void addMultiSupportFormationTasks( TaskQueue taskQ, List< AbstractCharacter > assists, List< BattleCard > supportCards )
	{
		TaskQueue exTaskQ = new TaskQueue( null );

		// The support appear cut is used for normal assists; the high-grade cut is chosen when a
		// grade 7 assist is present.
		addMultiFormationTasks( exTaskQ,
			_cuts[ BATTLE_CUT_NO.SUPPORT_FORMATION_APPEAR ] as BattleCutData, _cuts[ BATTLE_CUT_NO.HIGH_SUPPORT_FORMATION_APPEAR ] as BattleCutData, assists,
			FormationData.SUPPORT_POSITIONS, FormationData.HIGH_SUPPORT_POSITIONS );

		// 適用モーションを代入
		string[] motions = new string[ assists.Count ];
		// One apply motion per assist is collected, but only motions[0] is passed to the cut
		// parameter.
		for( int i=0; i<motions.Length; i++ )
		{
			motions[ i ] = assists[ i ].avatar.classInfo.formationSoloApplyMotion;
		}

		BattleCutData defaultApplyCut = _cuts[ BATTLE_CUT_NO.FORMATION_APPLY ] as BattleCutData;

		Sys.assert( defaultApplyCut != null, "defaultApplyCut is null." );

		BattleCut applyCut = createBattleCut( defaultApplyCut );

		// All support cards apply inside the apply cut, after the assist models are removed.
		applyCut.addPlayCustomCutTask( exTaskQ, this,
			( cutTask ) =>
			{
				assistCtrl.destroyModels();
			},
			() =>
			{
				setEnableSpecialBg( false );

				List< MasterBattleCard > masterBattleCards = new List< MasterBattleCard >();

				// サポート効果発動
				foreach( BattleCard effectCard in supportCards )
				{
					executeCardEffect( effectCard, playerCtrl, new List< ISceneUnit >(){ playerCtrl } );
					masterBattleCards.Add( effectCard.m as MasterBattleCard );
				}

				// 編成効果発動
				executeCardEffect( cockpitCtrl.useFormationCard, playerCtrl, new List< ISceneUnit >(){ playerCtrl } );

				_battleLog.addLog( new BattleLog.UseFormationCard( cockpitCtrl.useFormationCard.m as MasterFormationCard, masterBattleCards ) );
				checkHealFaintByDamage( enemyCtrl );
			},
			createConditionDelegate( exTaskQ, enemyCtrl, () =>
			{
				enemyCtrl.clearEffectParams();
				playerCtrl.clearEffectParams();
			} ),
			new BattleCut.CustomCutParam( motions[ 0 ], "", "", "", null, "" ) );

		taskQ.add( exTaskQ );
	}

	/// <summary>
	/// Multi attack formation: the shared appear sequence, using the attack appear cut for both
	/// grades, then one receive cut in which every attacker strikes with a staggered delay.
	/// </summary>
	private void addMultiAttackFormationTasks( TaskQueue taskQ, List< AbstractCharacter > assists, List< BattleCard > attackCards )
	{
		TaskQueue exTaskQ = new TaskQueue( null );

		addMultiFormationTasks( exTaskQ,
			_cuts[ BATTLE_CUT_NO.ATTACK_FORMATION_APPEAR ] as BattleCutData, _cuts[ BATTLE_CUT_NO.ATTACK_FORMATION_APPEAR ] as BattleCutData, assists,
			FormationData.ATTACK_APPEAR_POSITIONS, FormationData.HIGH_ATTACK_APPEAR_POSITIONS );

		// 攻撃モーションをセット
		int assistCount = assists.Count;
		// The delays line up with assists by index and are written into the cut's assist
		// parameters when the cut starts.
		string[] motions = new string[ assistCount ];
		float[] attackDelayTimes = new float[ assistCount ];
		for( int i=0; i<motions.Length; i++ )
		{
			// The first attacker starts at once; the others wait a random time between 0 and 0.7
			// s.
			if( i == 0 )
			{
				attackDelayTimes[ i ] = 0f;
			}
			else
			{
				attackDelayTimes[ i ] = UnityEngine.Random.Range( 0f, 0.7f );
			}

			// The slot index picks the left or right attack motion from
			// FormationData.LEFT_FLAG_TABLE.
			if( !FormationData.LEFT_FLAG_TABLE[ i ] )
			{
				motions[ i ] = assists[ i ].avatar.classInfo.formationRightAttack;
			}
			else
			{
				motions[ i ] = assists[ i ].avatar.classInfo.formationLeftAttack;
			}
		}

		BattleCutData defaultReceiveCut = _cuts[ BATTLE_CUT_NO.ENEMY_RECEIVE_ASSIST ] as BattleCutData;
		Sys.assert( defaultReceiveCut != null, "defaultReceiveCut is null." );
		BattleCut receiveCut = createBattleCut( defaultReceiveCut );

		receiveCut.addPlayCustomCutTask( exTaskQ, this,
			( cutTask ) =>
			{
				// The cut's assist parameters receive the delays before the models are placed.
				BattleCut.UnitParam[] assistParams = receiveCut.param.assistParams;
				for( int i=0; i<assistCount; i++ )
				{
					assistParams[ i ].delay = attackDelayTimes[ i ];
				}

				assistCtrl.initFormation( assists, FormationData.ATTACK_POSITIONS, FormationData.ATTACK_ROTATIONS );

				setEnableSpecialBg( false );

				List< MasterBattleCard > masterBattleCards = new List< MasterBattleCard >();
				int count = attackCards.Count;

				for( int i=0; i<count; i++ )
				{
					// アシストカード攻撃処理
					BattleCard attackCard = attackCards[ i ];
					// Attacker i's card is applied with assist unit i as invoker, so the card
					// order must match the order of the assists.
					executeCardEffect( attackCard, assistCtrl.assistUnits[ i ], new List< ISceneUnit >(){ enemyCtrl } );
					masterBattleCards.Add( attackCard.m as MasterBattleCard );
				}

				// 編成効果発動
				executeCardEffect( cockpitCtrl.useFormationCard, playerCtrl, new List< ISceneUnit >(){ enemyCtrl } );

				_battleLog.addLog( new BattleLog.UseFormationCard( cockpitCtrl.useFormationCard.m as MasterFormationCard, masterBattleCards ) );

				// 攻撃対象がプレイヤーからンスター全体に変更
				enemyCtrl.startReceive( BattleEnemy.RECEIVE_TYPE.MULTI );

				uint damage = enemyCtrl.getAllDamage();
				if (0 < damage)
				{
					// とどめフラグ設定
					enemyBattle.isEnemyHpDamagedByFormationAttack = true;
				}

				// Lethal damage is handled the same way as in the solo attack.
				if( enemyCtrl.isJustBeforeDead() )
				{
					cutTask.isEnableForceEndPoint = true;
					_enemyDeadFromFormation = true;
					receiveCut.param.enemyParam.endCondition = false;
				}

				checkHealFaintByDamage( enemyCtrl );
			},
			null,
			createConditionDelegate( exTaskQ, enemyCtrl, () =>
			{
				enemyCtrl.endReceive();
				enemyCtrl.clearEffectParams();
				playerCtrl.clearEffectParams();
			} ),
			new BattleCut.CustomCutParam( "", "", "", "", motions, "" ) );

		taskQ.add( exTaskQ );
	}

	/// <summary>
	/// Shared appear sequence for multi formations. If no assist is grade 7, one appear cut plays
	/// with random per-assist delays. If there is one, the others appear first with their high
	/// appear motions, then a second cut puts the grade 7 assist at index 0 and ends on its motion.
	/// </summary>
	private void addMultiFormationTasks( TaskQueue taskQ, BattleCutData appearCut, BattleCutData highAppearCut, List< AbstractCharacter > assists, Vector3[] appearPositions, Vector3[] highAppearPositions )
	{
		TaskQueue exTaskQ = new TaskQueue( null );

		// 出現モーションをセット
		List< AbstractCharacter > appearAssists = new List< AbstractCharacter >( assists );
		AbstractCharacter highAssist = null;

		// Only the first grade 7 assist found becomes highAssist; any later one stays among the
		// normal appearers.
		for( int i=0; i<assists.Count; i++ )
		{
			if( assists[ i ].avatar.classInfo.grade != MasterClass.GRADE.GRADE_7 )
			{
				continue;
			}

			highAssist = assists[ i ];
			appearAssists.Remove( highAssist );
			break;
		}

		// For example, assists [A, B, C] with only B at grade 7 give appearAssists [A, C] and
		// highAssist B.
		int appearAssistCount = appearAssists.Count;
		string[] motions = new string[ appearAssistCount ];
		float[] appearDelayTimes = new float[ appearAssistCount ];
		BattleCutData usingAppearCut = null;

		// Each appearing assist gets a random delay between 0 and 0.7 s, with the normal motion
		// when there is no high assist and the high appear motion when there is.
		if( highAssist == null )
		{
			usingAppearCut = appearCut;

			for( int i=0; i<appearAssistCount; i++ )
			{
				appearDelayTimes[ i ] = UnityEngine.Random.Range( 0f, 0.7f );
				motions[ i ] = appearAssists[ i ].avatar.classInfo.formationAppearMotion;
			}
		}
		else
		{
			usingAppearCut = highAppearCut;

			for ( int i=0; i<appearAssistCount; i++ )
			{
				appearDelayTimes[ i ] = UnityEngine.Random.Range( 0f, 0.7f );
				motions[ i ] = appearAssists[ i ].avatar.classInfo.formationHighAppearMotion;
			}
		}

		Sys.assert( usingAppearCut != null, "defaultAppearCut is null." );

		// This first cut places only the non-high assists at appearPositions.
		BattleCut defaultAppearCut = createBattleCut( usingAppearCut );

		defaultAppearCut.addPlayCustomCutTask( exTaskQ, this,
			( cutTask ) =>
			{
				// The random delays are written into the cut parameters when the cut starts.
				BattleCut.UnitParam[] assistParams = defaultAppearCut.param.assistParams;
				for( int i=0; i<appearAssistCount; i++ )
				{
					assistParams[ i ].delay = appearDelayTimes[ i ];
				}

				assistCtrl.initFormation( appearAssists, appearPositions );

				// コメント付きの場合は強制終了ポイントセット
				if( highAssist != null )
				{
					// When a high assist follows, this first cut may end early.
					cutTask.isEnableForceEndPoint = true;
				}
			},
			() =>
			{
				setEnableSpecialBg( highAssist != null );
			},
			() =>
			{
				enemyCtrl.clearEffectParams();
				playerCtrl.clearEffectParams();
			},
			new BattleCut.CustomCutParam( "", "", "", "", motions, "" ) );

		// Second cut: the high assist goes first, followed by the same others. For [A, C] and B,
		// the order is [B, A, C].
		if( highAssist != null )
		{
			List< AbstractCharacter > topGradeAppearAssists = new List< AbstractCharacter >( appearAssists );
			topGradeAppearAssists.Insert( 0, highAssist );

			int topGradeAppearAssistCount = topGradeAppearAssists.Count;
			motions = new string[ topGradeAppearAssistCount ];
			bool[] highAppearEndConditions = new bool[ topGradeAppearAssistCount ];
			// Only the high assist's end condition is true, and only it plays its appear motion;
			// the others play their action motion. In the example the end conditions are [true,
			// false, false].
			for( int i=0; i<highAppearEndConditions.Length; i++ )
			{
				if( topGradeAppearAssists[ i ] == highAssist )
				{
					highAppearEndConditions[ i ] = true;
					motions[ i ] = topGradeAppearAssists[ i ].avatar.classInfo.formationAppearMotion;
				}
				else
				{
					highAppearEndConditions[ i ] = false;
					motions[ i ] = topGradeAppearAssists[ i ].avatar.classInfo.formationActionMotion;
				}
			}

			// Built from the same data as the first cut, but with high-grade positions and the
			// high assist's camera.
			BattleCut defaultAppearCutHigh = createBattleCut( usingAppearCut );
			defaultAppearCutHigh.addPlayCustomCutTask( exTaskQ, this,
				( cutTask ) =>
				{
					// Time counting is turned on for this second cut only.
					cutTask.isEnableTimeCount = true;

					BattleCut.UnitParam[] assistParams = defaultAppearCutHigh.param.assistParams;
					for( int i=0; i<topGradeAppearAssistCount; i++ )
					{
						assistParams[ i ].endCondition = highAppearEndConditions[ i ];
					}

					assistCtrl.initFormation( topGradeAppearAssists, highAppearPositions );
				},
				null,
				() =>
				{
					enemyCtrl.clearEffectParams();
					playerCtrl.clearEffectParams();
				},
				new BattleCut.CustomCutParam( "", "", "", "", motions, highAssist.avatar.classInfo.formationHighAppearCamera ) );
		}

		taskQ.add( exTaskQ );
	}

	/// <summary>
	/// Switches the enemy to receiving from several attackers and starts the first real-assist
	/// turn. Later turns chain from the end callback without leaving this state.
	/// </summary>
	private void entryRealAssistAttack( FSMSystem fsm )
	{
		entryAllState( fsm );

		setEnableSpecialBg( false );

		// 攻撃対象がプレイヤーからンスター全体に変更
		enemyCtrl.startReceive( BattleEnemy.RECEIVE_TYPE.MULTI );

		// アシスト行動開始
		startRealAssistTurn();
	}

	/// <summary>
	/// Plays one real-assist turn. Each unit attacks with its class attack power, a receive or miss
	/// cut plays, and the end callback removes the turn and picks what comes next.
	/// </summary>
	private void startRealAssistTurn()
	{
		// Always the head of the list; endRealAssistTurn removes the same entry.
		EnemyBattle.RealAssistTurn assistTurn = _enemyBattle.realAssistTurns.First();

		assistCtrl.initRealAssistAttack( assistTurn );

		foreach( BattleAssist.RealPlayerUnit unit in assistTurn.units )
		{
			// Damage is applied now, before the cut, so the getAllDamage and isJustBeforeDead
			// checks below see it.
			CardFunc.attackProc( unit, enemyCtrl, unit.character.avatar.classInfo.attackPower, BattleAttr.ATTR.NONE, 0, false, false, false, true, true );
		}

		_battleLog.addLog( new BattleLog.RealAssistAttack() );

		// Runs when the cut ends. Enemy death comes first, then more assist turns, then a
		// formation, then the enemy pre-process.
		Action endCallback = () =>
		{
			// The turn is removed before the Count check below, so a list with one turn left goes
			// on to the formation or enemy branch.
			endRealAssistTurn();

			Enemy enemy = _enemyBattle.enemy;
			// Real-assist damage can kill; the death cut is played next.
			if (enemy.isDead() || enemyCtrl.isJustBeforeDead())
			{
				setSceneState(SCENE_STATE.ENEMY_DEAD);
			}
			else if ( _enemyBattle.realAssistTurns.Count > 0 )
			{
				// まだ残っていればリアルアシストの攻撃中へ
				startRealAssistTurn();
			}
			else if( cockpitCtrl.useFormationCard != null )
			{
				// 編成処理へ
				setSceneState( SCENE_STATE.FORMATION );
			}
			else
			{
				// エネミーへ
				setSceneState( SCENE_STATE.ENEMY_PRE_PROCESS );
			}
		};

		// 与ダメ演出
		if( enemyCtrl.getAllDamage() > 0 )
		{
			// Sampled before the cut is queued, so the cut's init callbacks use the value from
			// this moment.
			bool isJustBeforeDead = enemyCtrl.isJustBeforeDead();

			// The receive cut ends through the enemy's condition tasks and then endCallback. On
			// the lethal path the enemy end condition is off and the cut may end early.
			addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_RECEIVE_ASSIST, null, null, createConditionDelegate( _cutTaskQ, enemyCtrl, endCallback ),
				null,
				null,
				( cut ) =>
				{
					if( !isJustBeforeDead )
					{
						return;
					}
					
					cut.param.enemyParam.endCondition = false;
				},
				( cutTask ) =>
				{
					cutTask.isEnableForceEndPoint = isJustBeforeDead;
				} );
		}
		else
		{
			// ミス演出
			addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_MISS_FORMATION, null, null, endCallback );
		}

		// Checked after all units have attacked, so faint recovery uses the total damage.
		checkHealFaintByDamage( enemyCtrl );

		// The cockpit is told that an assist action has started, after the cut is queued.
		_cockpitCtrl.onStartAssist();
	}

	/// <summary>
	/// Removes the turn that startRealAssistTurn just played.
	/// </summary>
	private void endRealAssistTurn()
	{
		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		EnemyBattle enemyBattle = chara.playerDungeon.enemyBattle;

		enemyBattle.realAssistTurns.RemoveAt( 0 );
	}

	/// <summary>
	/// Coroutine that waits for _selectCut to be set by a pending cut load, then calls onLoaded in
	/// the same frame. If _selectCut is never set, it keeps waiting.
	/// </summary>
	private IEnumerator checkSelectCutLoad( Action onLoaded )
	{
		// Polls once per frame.
		while( _selectCut == null )
		{
			yield return null;
		}

		if ( onLoaded != null )
		{
			onLoaded();
		}
	}

	/// <summary>
	/// Enemy counterpart of the player pre-process. A fainted enemy plays the incapacity cut and
	/// goes to ENEMY_POST_PROCESS; otherwise the closing callback goes to ENEMY_PROCESS.
	/// </summary>
	private void entryEnemyPreProcess( FSMSystem fsm )
	{
		entryAllState( fsm );

		Enemy enemy = enemyCtrl.enemy;
		bool forceSetState = false;
		// Condition updates and clearing received values happen in the closing callback on both
		// paths, before the forceSetState check.
		TaskQueue processTaskQ = new TaskQueue( null, () =>
		{
			enemyCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.START_ACTION );
			enemyCtrl.unit.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.TURN_START );
			enemyCtrl.clearReceiveValues();

			if ( forceSetState )
			{
				return;
			}

			setSceneState( SCENE_STATE.ENEMY_PROCESS );
		} );

		// 気絶
		if( enemy.isCondition( AbstractUnit.CONDITION.FAINT ) )
		{
			TaskQueue faintTaskQ = new TaskQueue( null, null );

			faintTaskQ.add( new Task( () =>
			{
				enemyCtrl.initFaint();

				// The waiter is appended to faintTaskQ, so the queue holds until the cut ends.
				addEnemyBehaviorIncapacityTasks( _tmpTasks,
					() =>
					{
						setSceneState( SCENE_STATE.ENEMY_POST_PROCESS );
						forceSetState = true;
					} );

				faintTaskQ.add( _tmpTasks );
				_tmpTasks.Clear();

			} ) );

			processTaskQ.add( faintTaskQ );
		}

		_gameTaskQ.add( processTaskQ );
	}

	/// <summary>
	/// Logs the enemy's turn start on exit from the pre-process state.
	/// </summary>
	private void exitEnemyPreProcess( FSMSystem fsm )
	{
		exitCutState( fsm );

		_battleLog.addLog( new BattleLog.EnemyTurnStart() );
	}

	/// <summary>
	/// Runs the enemy's action. Confusion and paralysis rolls come first, then the card is executed
	/// against the player or a protecting assist, then one task queues the escape, burst and effect
	/// follow-ups based on flags set by the card's cut callback.
	/// </summary>
	private void entryEnemyProcess( FSMSystem fsm )
	{
		entryAllState( fsm );

		DataManager dataMgr = SingletonBase< DataManager >.getInstance();
		Player player = dataMgr.player.getMine();
		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();
		Enemy enemy = enemyCtrl.enemy;
		bool forceSetState = false;
		// The closing callback updates the enemy's start-of-action conditions, then goes to
		// ENEMY_POST_PROCESS unless a state was already chosen.
		TaskQueue processTaskQ = new TaskQueue( null,
			() =>
			{
				// 開始アクション前に解除判定
				enemyCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.START_ACTION );

				// 開始
				enemyCtrl.unit.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.START_ACTION );

				if ( forceSetState )
				{
					return;
				}

				setSceneState( SCENE_STATE.ENEMY_POST_PROCESS );
			} );

		// 混乱
		if( enemy.isCondition( AbstractUnit.CONDITION.CONFUSION ) )
		{
			// Enemy confusion weights are 60, 20 and 20: act normally, lose the action, or take
			// confusion damage.
			TaskQueue confusionTaskQ = new TaskQueue( null, null );

			confusionTaskQ.add( new Task( () =>
			{
				enemyCtrl.initConfusion();

				// If confusion damage kills the enemy, the state is ENEMY_DEAD instead of the
				// post-process.
				RandomWeight.WeightAction[] actions =
				{
					new RandomWeight.WeightAction( () => { }, 60 ),
					new RandomWeight.WeightAction( () =>
					{
						addEnemyConfusionBehaviorIncapacityTasks( _tmpTasks,
							() =>
							{
								setSceneState( SCENE_STATE.ENEMY_POST_PROCESS );
								forceSetState = true;
							} );

						confusionTaskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}, 20 ),
					new RandomWeight.WeightAction( () =>
					{
						addEnemyConfusionDamageTasks( _tmpTasks,
							() =>
							{
								if( enemy.isDead() )
								{
									setSceneState( SCENE_STATE.ENEMY_DEAD );
								}
								else
								{
									setSceneState( SCENE_STATE.ENEMY_POST_PROCESS );
								}

								forceSetState = true;
							} );

						confusionTaskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}, 20 ),
				};

				RandomWeight.exec( actions );

			} ) );

			processTaskQ.add( confusionTaskQ );
		}

		// 麻痺
		if( enemy.isCondition( AbstractUnit.CONDITION.PARALYSIS ) )
		{
			// Enemy paralysis weights are 70 and 30: act normally, or lose the action.
			TaskQueue paralysisTaskQ = new TaskQueue( null, null );

			paralysisTaskQ.add( new Task( () =>
			{
				if ( enemy.isDead() || forceSetState )
				{
					return;
				}

				enemyCtrl.initParalysis();

				RandomWeight.WeightAction[] actions =
				{
					new RandomWeight.WeightAction( () => { }, 70 ),
					new RandomWeight.WeightAction( () =>
					{
						addEnemyBehaviorIncapacityTasks( _tmpTasks,
							() =>
							{
								setSceneState( SCENE_STATE.ENEMY_POST_PROCESS );
								forceSetState = true;
							} );

						paralysisTaskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}, 30 ),
				};

				RandomWeight.exec( actions );

			} ) );

			processTaskQ.add( paralysisTaskQ );
		}

		// Set by the cut-loaded callback below and read by the follow-up task queued after
		// executeCardTaskQ.
		bool isEscapeEnemy = false;
		bool isBurstEnemy = false;
		bool isEffectEnemy = false;
		TaskQueue executeCardTaskQ = null;

		// Decides the target and runs the enemy card. It then waits for the card's cut to load,
		// because the follow-up task depends on the flags set in the load callback.
		executeCardTaskQ = new TaskQueue( () =>
		{
			if ( forceSetState )
			{
				return;
			}

			// Compared with the risk bet after the card to detect an enemy burst.
			uint beforeRiskBet = enemy.getRiskBet();

			ISceneUnit damageUnit = null;

			// リアルアシスト攻撃者が生存していた時、ガード状態にして、リアルアシスト攻撃者を攻撃
			assistCtrl.judgeProtect();
			// A protecting real assist takes the hit instead of the player.
			if( assistCtrl.isProtect )
			{
				// When the guard triggers, the playing cut is cut short and all sound effects
				// stop.
				enemyCtrl.setProtectStateDelegate( () =>
				{
					// ガードしたら演出を打ち切り
					forceCutEnd();
					SingletonBaseWithGameObject<SoundManager>.getInstance().stopAllSE();
				} );
				assistCtrl.startEnemyRealAssistAttack();
				// The first damage unit of the assist controller is the target.
				damageUnit = assistCtrl.damageUnits[ 0 ];
			}
			else
			{
				enemyCtrl.setProtectStateDelegate( null );
				damageUnit = playerCtrl;
			}

			bool isCardLoadEnd = false;
			// A card with no selection sends the enemy straight to post-process.
			if( !executeCardEffect( enemy.card, enemyCtrl, new List< ISceneUnit >(){ damageUnit },
				( battleCut ) =>
				{
					// A null cut (BATTLE_CUT_NONE) leaves _selectCut null, so isEffectEnemy stays
					// false and no effect cut plays.
					_selectCut = createBattleCut( battleCut );

					if ( enemyBattle.enemy.isEscape )
					{
						isEscapeEnemy = true;
					}
					else
					{
						// For example, a risk bet of 0 before and 2 after the card marks a burst,
						// which is shown before the effect.
						isBurstEnemy = ( beforeRiskBet != enemy.getRiskBet() );
						isEffectEnemy = ( _selectCut != null );
					}

					isCardLoadEnd = true;
				} ) )
			{
				setSceneState(SCENE_STATE.ENEMY_POST_PROCESS);
				forceSetState = true;
				return;
			}

			// A cached or absent cut already ran the callback, so no waiter is needed.
			if ( isCardLoadEnd )
			{
				return;
			}

			// The waiter is appended to the running executeCardTaskQ and finishes, calling
			// updateContinue, once the load callback sets isCardLoadEnd.
			executeCardTaskQ.add(new Task(null, () => { return checkEventTaskEndFlg( isCardLoadEnd ); }));
		});

		processTaskQ.add( executeCardTaskQ );

		// Runs after the card step. It appends burst and effect sub-queues to the running
		// processTaskQ, so they play before the closing callback.
		processTaskQ.add( new Task( () =>
		{
			// An escaping enemy drops the protect hook and goes to ENEMY_ESCAPE.
			if( isEscapeEnemy )
			{
				enemyCtrl.setProtectStateDelegate( null );
				setSceneState( SCENE_STATE.ENEMY_ESCAPE );
				forceSetState = true;
			}

			if (isBurstEnemy)
			{
				// The burst sub-queue is appended before the effect sub-queue, so the burst cut
				// plays first.
				TaskQueue burstTaskQ = new TaskQueue(null, null);

				burstTaskQ.add(new Task(() =>
					{
						addEnemyBurstTasks(_tmpTasks);
						burstTaskQ.add( _tmpTasks );
						_tmpTasks.Clear();
					}
				));

				processTaskQ.add( burstTaskQ );
			}

			// The effect cut's end chain decides the outcome. It handles an assist protection
			// (with any KO cuts), player death, enemy death, or a player counter that may itself
			// kill the enemy or play the enemy's receive cut.
			if (isEffectEnemy)
			{
				TaskQueue effectTaskQ = new TaskQueue(null, null);

				effectTaskQ.add(new Task(
					() =>
					{
						addEnemyEffectTasks(_tmpTasks, () =>
						{
							// The protect cut plays only when the enemy's first select result
							// needs a hit check and an assist is protecting.
							if (cockpitCtrl.enemySelectResult.isNeedHitCheck && assistCtrl.isProtect)
							{
								addRealAssistProtectTasks(_tmpTasks,
									() =>
									{
										// Each downed real assist plays a KO cut; an enemy killed
										// along the way goes to ENEMY_DEAD.
										if (assistCtrl.realAssistIsDead())
										{
											// リアルアシストダウン
											addRealAssistKOTasks(_tmpTasks,
												() =>
												{
													if (enemyCtrl.enemy.isDead())
													{
														setSceneState(SCENE_STATE.ENEMY_DEAD);
														forceSetState = true;
													}
												});
											effectTaskQ.add(_tmpTasks);
											_tmpTasks.Clear();
										}
										else if (enemyCtrl.enemy.isDead())
										{
											setSceneState(SCENE_STATE.ENEMY_DEAD);
											forceSetState = true;
										}
									});
								effectTaskQ.add(_tmpTasks);
								_tmpTasks.Clear();
							}
							else if (playerChara.isDead())
							{
								// プレイヤーダウン
								setSceneState(SCENE_STATE.GAME_OVER);
								forceSetState = true;
							}
							else if (enemyCtrl.enemy.isDead())
							{
								// 敵ダウン
								setSceneState(SCENE_STATE.ENEMY_DEAD);
								forceSetState = true;
							}
							else
							{
								// Checks whether the player's counter-enabling condition ends
								// before the counter check.
								playerCtrl.unit.checkRemoveOfCounterable();	// 怯み解除しうるかチェック
								if (playerCtrl.unit.isCounterable())
								{
									// プレイヤー反撃
									addPlayerCounterTasks(_tmpTasks, () =>
									{
										// A counter that leaves the enemy about to die goes to
										// ENEMY_DEAD instead of playing the receive cut.
										if (enemyCtrl.isJustBeforeDead())
										{
											setSceneState(SCENE_STATE.ENEMY_DEAD);
											forceSetState = true;
										}
										else
										{
											addEnemyReceiveTasks(_tmpTasks);
											effectTaskQ.add(_tmpTasks);
											_tmpTasks.Clear();
										}
									});
									effectTaskQ.add(_tmpTasks);
									_tmpTasks.Clear();
								}
							}
						});

						effectTaskQ.add(_tmpTasks);
						_tmpTasks.Clear();
					}
				));
				
				processTaskQ.add( effectTaskQ );
			}

			// あと続けてよし
			updateContinue();
		} ) );

		// The entire enemy action runs on the logic queue.
		_gameTaskQ.add( processTaskQ );
	}

	/// <summary>
	/// Enemy end-of-action processing: HP regeneration (skipped under DISEASE) and poison. The
	/// closing callback updates conditions, ends the turn and goes to TURN_END unless poison has
	/// killed the enemy.
	/// </summary>
	protected void entryEnemyPostProcess( FSMSystem fsm )
	{
		entryAllState( fsm );

		Enemy enemy = enemyCtrl.enemy;
		bool forceSetState = false;
		// Condition updates and endTurn run even when poison has already chosen ENEMY_DEAD.
		TaskQueue processTaskQ = new TaskQueue( null, () =>
		{
			enemyCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.END_ACTION );
			enemyCtrl.unit.updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER.TURN_END );

			// 相互作用を解除判定
			enemyCtrl.endTurn();

			if ( forceSetState )
			{
				return;
			}

			setSceneState( SCENE_STATE.TURN_END );
		} );

		// 解釈中HP回復
		if( enemy.isCondition( AbstractUnit.CONDITION.HEAL_HP_TURN ) && ( !enemy.isCondition( AbstractUnit.CONDITION.DISEASE ) ) )
		{
			TaskQueue healHpTurnTaskQ = new TaskQueue( null, null );

			healHpTurnTaskQ.add( new Task( () =>
			{
				// As on the player side, the HP gain is queued after the value and log entries.
				healHpTurnTaskQ.add( new Task( () =>
				{
					enemy.addHp( enemy.getConditionParam( AbstractUnit.CONDITION.HEAL_HP_TURN ).healHpTurnValue );
				} ) );

				enemyCtrl.addLogOnlyValueInfo( new Battle2DEffectTask.ValueInfo( enemy.getConditionParam( AbstractUnit.CONDITION.HEAL_HP_TURN ).healHpTurnValue, Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL ) );
				_battleLog.addLog( new BattleLog.EnemyConditionHeal( AbstractUnit.CONDITION.HEAL_HP_TURN ) );
			} ) );

			processTaskQ.add( healHpTurnTaskQ );
		}

		// 毒中ダメージ
		if( enemy.isCondition( AbstractUnit.CONDITION.POISON ) )
		{
			TaskQueue poisonTaskQ = new TaskQueue( null, null );

			poisonTaskQ.add( new Task( () =>
			{
				addEnemyPoisonDamageTasks( _tmpTasks,
					() =>
					{
						if( enemy.isDead() )
						{
							setSceneState( SCENE_STATE.ENEMY_DEAD );
							forceSetState = true;
						}
					} );

				poisonTaskQ.add( _tmpTasks );
				_tmpTasks.Clear();
			} ) );

			processTaskQ.add( poisonTaskQ );
		}

		_gameTaskQ.add( processTaskQ );
	}

	/// <summary>
	/// Logs the enemy's turn end on exit.
	/// </summary>
	private void exitEnemyPostProcess( FSMSystem fsm )
	{
		exitCutState( fsm );

		_battleLog.addLog( new BattleLog.EnemyTurnEnd() );
	}

	private void entryTurnEnd( FSMSystem fsm )
	{
		entryAllState( fsm );

		turnEndProc();
	}

	/// <summary>
	/// Refills empty hand slots and logs the end of the turn. It is also called from the continue
	/// path in entryGameOver.
	/// </summary>
	private void turnEndProc()
	{
		DataManager dataMgr = SingletonBase< DataManager >.getInstance();
		Player player = dataMgr.player.getMine();
		PlayerCharacter playerChara = player.getCurrentPlayerCharacter();
		PlayerDungeonPlay playerDungeon = playerChara.playerDungeon;

		// 再ロード
		playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE );
		playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.CLASS, MasterCard.TYPE.BATTLE );
		playerDungeon.reloadEmptyHandCard( this, PossessionCard.TYPE.PRIZE, MasterCard.TYPE.BATTLE );

		battleLog.addLog( new BattleLog.TurnEnd() );
	}

	/// <summary>
	/// Advances the turn counter, clears the per-turn enemy burst and the player's defence risk,
	/// and then starts the next turn.
	/// </summary>
	private FSMSystem.ACTION executeTurnEnd( FSMSystem fsm )
	{
		executeAllState( fsm );

		enemyBattle.turn++;

		// The enemy's burst condition is removed at turn end only when EnemyBattle says so.
		if( enemyBattle.isRemoveEnemyBurst )
		{
			enemyBattle.enemy.removeCondition( AbstractUnit.CONDITION.ENEMY_BURST );
		}

		// 被ダメリスクが計算されていれば減算
		PlayerCharacter chara = playerCtrl.chara;
		// Defence risk is cleared only if it was calculated this turn.
		if( chara.isCalcDefence )
		{
			chara.clearDefenceRiskBet();
		}

		// setSceneState below raises the flag again; executeTurnStart clears it.
		_changeCutStateFlg = false;

		setSceneState( SCENE_STATE.TURN_START );

		return FSMSystem.ACTION.FORCE_NEXT;
	}

	/// <summary>
	/// Game over. It counts the loss, queues debuff removal, plays a cut, then offers continue,
	/// give up or an item. The item path replays the end and start of a turn outside the FSM and
	/// then uses the item.
	/// </summary>
	private void entryGameOver( FSMSystem fsm )
	{
		entryAllState( fsm );

		// The total game-over count is raised once, on entry.
		SingletonBase< DataManager >.getInstance().player.getMine().countUpTotalGameOver();

		// Debuffs are removed from the player through the logic queue before the continue dialog.
		_gameTaskQ.add( new Task( () =>
		{
			playerCtrl.unit.removeAllDebuffs();
		} ) );

		// 演出
		if ( enemyCtrl.enemy.isDead() )
		{
			// 敵に殺された
			addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_DEAD );
			// When the enemy is also dead, the PLAYER_DEAD cut plays and the logic queue waits 4
			// s; otherwise the enemy's win cut plays with no wait.
			_gameTaskQ.add( new WaitTimeTask( 4f ) );
		}
		else
		{
			// 自滅
			addCutTasks( _cutTaskQ, BATTLE_CUT_NO.GAME_OVER );
		}

		// The first action is empty and the second gives up. callUse revives the player by using
		// an item in place of the normal turn flow.
		_gameTaskQ.add( new ContinueDialogTask( () => { }, () => { giveUp(); }, callUse: ( item, callback ) =>
		{
			// The cockpit is told before the item is used; postUseItem is called from the wrapped
			// callback below.
			_cockpitCtrl.preUseItem( item );
			// The turn counter and enemy burst steps are repeated here, as executeTurnEnd does,
			// before the new turn starts.
			turnEndProc();
			enemyBattle.turn++;

			if( enemyBattle.isRemoveEnemyBurst )
			{
				enemyBattle.enemy.removeCondition( AbstractUnit.CONDITION.ENEMY_BURST );
			}

			turnStartProc();
			startPlayerTurn();
			// onUseItem then moves to IDLE, or plays the item cut first.
			onUseItem( item, 1, ( data, count, onEnd ) =>
			{
				_cockpitCtrl.postUseItem( item );

				if( callback != null )
				{
					callback( data, count, onEnd );
				}
			} );
		} ) );
	}

	/// <summary>
	/// Gives up the battle. It warns if temp rewards will be lost, then clears the battle state and
	/// returns to the world map with the give-up report.
	/// </summary>
	private void giveUp()
	{
		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		List< PossessionCard > tempCards = chara.getTempPosCards();
		Dictionary< uint, Lost >.ValueCollection tempLosts = chara.getTempLosts().Values;
		Dictionary< uint, AbstractItem >.ValueCollection tempItems = chara.getTempItems().Values;
		// Counts temp cards, items and losts. Any non-zero total shows the warning dialog before
		// the move.
		int sum = tempCards.Count + tempItems.Count + tempLosts.Count;
		// initBattle and initPlayerDungeon run only when the report succeeds.
		NetworkApiDungeonGiveUpBattle api = new NetworkApiDungeonGiveUpBattle( enemyBattle.enemy.appearId, battleLog.serializeToJson() );

		api.successConnectCallback = ( request, responce ) =>
		{
			chara.initBattle();
			chara.initPlayerDungeon();
		};

		if( sum > 0 )
		{
			MasterLocaleDriver locale = SingletonBase< DataManager >.getInstance().masterLocale;
			CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();

			param.titleLabel = locale.get( LocaleDef.DUNGEON.GIVE_UP_BATTLE_TITLE ).msg;
			param.contentLabel = locale.get( LocaleDef.DUNGEON.GIVE_UP_BATTLE_CONTENT ).msg;
			param.button.label = locale.get( LocaleDef.COMMON.OK ).msg;

			_gameTaskQ.add( new GameMainWaitDialogTask( param ) );
		}

		// Queued after the dialog, if there is one, so the move waits for the player to close it.
		_gameTaskQ.add( new Task( () =>
		{
			SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon.enemyBattle.clear();
			playerCtrl.chara.damageAttr.clear();
			enemyCtrl.enemy.damageAttr.clear();
			playerCtrl.exitDungeon();
			moveToWorldMap( api );
		} ) );
	}

	/// <summary>
	/// Plays an item cut once _selectCut is loaded. A touch can skip the cut. The state then
	/// returns to IDLE, or goes to RESULT if the item killed the enemy, and the deferred item use
	/// runs after the cut.
	/// </summary>
	private void entryUseItemEffect( FSMSystem fsm )
	{
		entryAllState( fsm );

		StartCoroutine( checkSelectCutLoad( () =>
		{
			// The skip tasks wait for a touch on the cockpit mask, then end the cut early.
			TaskSystem.Tasks skipTasks = new TaskSystem.Tasks();

			// カットスキップ
			_cockpitCtrl.addWaitTouchMaskTasks( skipTasks );
			skipTasks.Add( new Task( () =>
			{
				_selectCut.forceEnd();
			} ) );

			TaskQueue effectTaskQ = new TaskQueue( null );

			// The end callback checks enemy death after the item cut, and the state is RESULT
			// instead of IDLE.
			addCutTasks( effectTaskQ, _selectCut, null, null, () =>
			{
				if( enemyCtrl.enemy.isDead() )
				{
					setSceneState( SCENE_STATE.RESULT );
				}
				else
				{
					setSceneState( SCENE_STATE.IDLE );
				}
			}, skipTasks );

			_cutTaskQ.add( effectTaskQ );
			// Queued behind the cut, so the item's completion action and save run only after the
			// cut has played.
			_cutTaskQ.add( _useItemTask );
		} ) );
	}

	/// <summary>
	/// Puts the enemy in its death receive pose, removes assist models and plays the death cut.
	/// When the cut ends, pending damage is applied and the state goes to RESULT.
	/// </summary>
	private void entryEnemyDead( FSMSystem fsm )
	{
		entryAllState( fsm );

		enemyCtrl.startReceive( BattleEnemy.RECEIVE_TYPE.DEAD );

		assistCtrl.destroyModels();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_DEAD, null, null,
			() =>
			{
				// Pending damage is applied before the result, so the enemy's HP reflects the
				// final blow.
				enemyCtrl.forceDamage();
				setSceneState( SCENE_STATE.RESULT );
			} );
	}

	/// <summary>
	/// Shows the result: the special background is turned off, assists are set up for the result,
	/// the result SE and cut play, and the per-battle card counter resets. The enemy's event is
	/// removed from the floor.
	/// </summary>
	private void entryResult( FSMSystem fsm )
	{
		entryAllState( fsm );

		setEnableSpecialBg( false );

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		EnemyBattle enemyBattle = chara.playerDungeon.enemyBattle;

		assistCtrl.initResult();

		SoundManagerExtension.playSE( SingletonBaseWithGameObject< SoundManager >.getInstance(), SoundDef.SE_COMMON.BTL_RESULT );

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.RESULT );

		chara.playerDungeon.cardUseCounterInBattle.init();

		// 倒した敵がダンジョン内に残留しないように補正
		foreach( CharacterDungeonPoint point in chara.getPlayingDungeonFloor().getAllPoints() )
		{
			// Only enemy events are checked, and the enemy is matched by reference, so only the
			// event holding this exact enemy object is cleared.
			if( point.isExistsEvent && ( point.eve.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.ENEMY ) )
			{
				DungeonEventEnemy eventEnemy = ( DungeonEventEnemy )point.eve;

				if( enemyBattle.enemy == eventEnemy.enemy )
				{
					point.clearEvent();
				}
			}
		}
	}

	/// <summary>
	/// Successful escape: risk is cleared on entry. When the cut ends, battle-only conditions are
	/// removed, the dungeon is marked as escaping, the escape is reported and the scene returns to
	/// the dungeon.
	/// </summary>
	private void entryPlayerEscapeSucceed( FSMSystem fsm )
	{
		entryAllState( fsm );

		// バーストリスクをクリア
		playerCtrl.clearRisk();
		playerCtrl.unit.clearRiskBet();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_ESCAPE_SUCCEED, null, null,
			() =>
			{
				// バトル中のみの条件をクリア
				foreach( AbstractUnit.CONDITION battleOnlyCondition in BATTLE_ONLY_CONDITION_TABLE )
				{
					playerCtrl.unit.removeCondition( battleOnlyCondition );
				}

				// Marks the dungeon play as escaping from battle, before the escape report is
				// sent.
				playerCtrl.chara.playerDungeon.isBattleEscaping = true;

				Player player = playerCtrl.player;
				PlayerCharacter character = player.getCurrentPlayerCharacter();
				character.playerDungeon.cardUseCounterInBattle.init();

				// 逃走報告
				NetworkApiDungeonEscapeBattle api = new NetworkApiDungeonEscapeBattle( enemyBattle.enemy.appearId, battleLog.serializeToJson() );

				api.successConnectCallback = ( request, responce ) =>
				{
					character.initBattle();
				};

				// The report goes with the scene move; initBattle runs only on success.
				moveToGameMain( api );
			} );
	}

	/// <summary>
	/// A failed escape uses up the player's action: after the cut, the turn continues at the
	/// player's post-process and then the enemy acts.
	/// </summary>
	private void entryPlayerEscapeFailed( FSMSystem fsm )
	{
		entryAllState( fsm );

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_ESCAPE_FAILED, null, null,
			() =>
			{
				setSceneState( SCENE_STATE.PLAYER_POST_PROCESS );
			} );
	}

	/// <summary>
	/// Enemy escape: it plays the enemy card's cut that was loaded into _selectCut. Then it clears
	/// battle-only conditions, removes the enemy's floor event, sets its HP to 0, logs and reports
	/// the escape, and returns to the dungeon.
	/// </summary>
	private void entryEnemyEscape( FSMSystem fsm )
	{
		entryAllState( fsm );

		// バーストリスクをクリア
		playerCtrl.clearRisk();
		playerCtrl.unit.clearRiskBet();

		// Waits for the enemy card's cut, which the card step may still be loading.
		StartCoroutine( checkSelectCutLoad( () =>
		{
			addCutTasks( _cutTaskQ, _selectCut, null, null,
				() =>
				{
					// バトル中のみの条件をクリア
					foreach( AbstractUnit.CONDITION battleOnlyCondition in BATTLE_ONLY_CONDITION_TABLE )
					{
						playerCtrl.unit.removeCondition( battleOnlyCondition );
					}

					Player player = SingletonBase< DataManager >.getInstance().player.getMine();
					PlayerCharacter character = player.getCurrentPlayerCharacter();
					character.playerDungeon.cardUseCounterInBattle.init();

					// 倒した敵がダンジョン内に残留しないように補正
					foreach( CharacterDungeonPoint point in character.getPlayingDungeonFloor().getAllPoints() )
					{
						if( point.isExistsEvent && ( point.eve.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.ENEMY ) )
						{
							DungeonEventEnemy eventEnemy = ( DungeonEventEnemy )point.eve;

							if( enemyBattle.enemy == eventEnemy.enemy )
							{
								point.clearEvent();
							}
						}
					}

					// HP is set to 0 before the report; the enemy's floor event has already been
					// cleared above.
					_enemyBattle.enemy.setHp( 0 );
					_battleLog.addLog( new BattleLog.EnemyEscape() );

					// 逃走報告
					NetworkApiDungeonEscapeBattle api = new NetworkApiDungeonEscapeBattle( enemyBattle.enemy.appearId, battleLog.serializeToJson() );

					api.successConnectCallback = ( request, responce ) =>
					{
						character.initBattle();
					};

					moveToGameMain( api );
				} );
		} ) );
	}

	/// <summary>
	/// Exit for REALASSIST_ATTACK and ENEMY_DEAD: ends the enemy's receive pose and clears its
	/// effect parameters before the shared effect cleanup.
	/// </summary>
	private void exitEnemyReceive( FSMSystem fsm )
	{
		enemyCtrl.endReceive();
		enemyCtrl.clearEffectParams();
		exitCutState( fsm );
	}

	/// <summary>
	/// The single path for named transitions; the flag makes the next executeCutState return
	/// FORCE_NEXT.
	/// </summary>
	private void setSceneState( SCENE_STATE state )
	{
		// Raised before setState so it is already set by the time the new state's handlers run.
		_changeCutStateFlg = true;
		_sceneStateSeq.setState( state );
	}

	private void setEnableSpecialBg( bool enable )
	{
	}

	/// <summary>
	/// Asks Update to run the FSM again within the current frame.
	/// </summary>
	private void updateContinue()
	{
		_updateContinueFlg = true;
	}

	/// <summary>
	/// Loop control for Update. In a frame with no continue request the trace is: the first call
	/// returns true and clears _requireUpdateFlg, and the second call re-arms that flag and returns
	/// false. Each updateContinue adds one more true.
	/// </summary>
	private bool checkUpdateContinue()
	{
		if( _requireUpdateFlg )
		{
			// 必ず一回は実行
			_requireUpdateFlg = false;
			return true;
		}

		// With no pending request, this frame's loop ends and the next frame runs at least once
		// more.
		if( !_updateContinueFlg )
		{
			// 次フレームでも実行
			_requireUpdateFlg = true;
			return false;
		}

		_updateContinueFlg = false;
		return true;
	}

	/// <summary>
	/// Polled waiter result. It reports RUNNING until the flag is true, then FINISHED, and also
	/// requests a same-frame continue so the next step is not delayed by a frame.
	/// </summary>
	private TaskSystem.RESULT checkEventTaskEndFlg( bool isEnd )
	{
		if( !isEnd )
		{
			return TaskSystem.RESULT.RUNNING;
		}

		updateContinue();

		return TaskSystem.RESULT.FINISHED;
	}

	/// <summary>
	/// Clears the previous and current turn risk bets and stores the conditions at turn start. It
	/// is called from entryIdle and from the faint path.
	/// </summary>
	private void initEntryPlayerTurn()
	{
		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();

		// ダメージリスクカウントアップ
		chara.clearPrevRiskBet();

		// 今ターンのリスクベットをクリア
		chara.clearTurnRiskBet();

		// 固定値の条件を保存
		playerCtrl.saveConditionAtTurnStart();
	}

	/// <summary>
	/// Null cut data gives a null cut, which addCutTasks turns into a false return with nothing
	/// queued.
	/// </summary>
	private BattleCut createBattleCut( BattleCutData cutData )
	{
		if( cutData == null )
		{
			return null;
		}

		return new BattleCut( this, cutData );
	}

	/// <summary>
	/// Wraps a cut in a PlayCutTask and adds it to dst. A null cut returns false, and then none of
	/// the callbacks passed in will ever run.
	/// </summary>
	private bool addCutTasks( ITaskExecuter dst, BattleCut cut, Action playInit = null, Action init = null, Action end = null, TaskSystem.Tasks tasks = null, Action<PlayCutTask> initCutTask = null )
	{
		if( cut == null )
		{
			return false;
		}

		PlayCutTask cutTask = new PlayCutTask( cut, playInit, init, end );

		// initCutTask can configure the task, for example its force-end point, before any extra
		// tasks are attached and before it is queued.
		if( initCutTask != null )
		{
			initCutTask( cutTask );
		}

		cutTask.addTasks( tasks );

		dst.add( cutTask );

		return true;
	}

	/// <summary>
	/// Looks up a cut by number and builds it with an optional param. A missing key or null data
	/// returns false and queues nothing. The tasks argument is not forwarded; null is passed
	/// instead.
	/// </summary>
	private bool addCutTasks( ITaskExecuter dst, BATTLE_CUT_NO cutNo, Action playInit = null, Action init = null, Action end = null, BattleCut.Param param = null, TaskSystem.Tasks tasks = null, Action<BattleCut> initCut = null, Action<PlayCutTask> initCutTask = null )
	{
		if( !_cuts.ContainsKey( cutNo ) )
		{
			return false;
		}

		BattleCutData cutData = _cuts[ cutNo ] as BattleCutData;

		if( cutData == null )
		{
			return false;
		}

		// initCut can change the cut's parameters, for example an end condition, before it is
		// wrapped.
		BattleCut cut = new BattleCut( this, cutData, param );

		if( initCut != null )
		{
			initCut( cut );
		}

		return addCutTasks( dst, cut, playInit, init, end, null, initCutTask );
	}

	/// <summary>
	/// Tutorial interruptions run on the logic queue, in turn with the other logic tasks.
	/// </summary>
	private void onTutorialInterrupt( TaskSystem.Tasks tasks )
	{
		_gameTaskQ.add( tasks );
	}

	/// <summary>
	/// Stops the FSM and returns to the dungeon at the current floor, passing any report api to be
	/// sent during the move.
	/// </summary>
	private void moveToGameMain( AbstractNetworkGameApi api = null )
	{
		_isMovedNextScene = true;

		PlayerDungeonPlay playerDungeon = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;

		SingletonBaseWithGameObject< SectionManager >.getInstance().moveToGameMain( false, playerDungeon.dungeonId, playerDungeon.floorId, api, null, false, SectionManager.MOVE_TYPE.POP );
	}

	/// <summary>
	/// Stops the FSM and moves to the world map with a captured-screen fade.
	/// </summary>
	private void moveToWorldMap( AbstractNetworkGameApi api = null )
	{
		_isMovedNextScene = true;

		SingletonBaseWithGameObject< SectionManager >.getInstance().moveToWorldMap( api, null, null, SectionManager.FADE_TYPE.CAPTURE, true );
	}

	/// <summary>
	/// Every event helper below follows the same pattern. A local isEnd is set by the cut's end
	/// chain. If that chain already ran synchronously, the helper returns false and adds nothing;
	/// otherwise it adds a waiter to the caller's list that holds until isEnd is true. Here, the
	/// confusion self-damage cut is queued and then the damage is applied.
	/// </summary>
	private bool addPlayerConfusionDamageTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_CONFUSION_DAMAGE;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		// The cut ends through the player's condition tasks (createConditionDelegate) before the
		// cockpit exit notification.
		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_CONFUSION_DAMAGE, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, playerCtrl, () =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		PlayerCharacter chara = playerCtrl.chara;

		// Damage comes from the confusion condition's own parameter and is applied after the cut
		// is queued, so the cut shows it.
		if( chara.isCondition( AbstractUnit.CONDITION.CONFUSION ) )
		{
			AbstractUnit.ConditionParam confusionParam = chara.getConditionParam( AbstractUnit.CONDITION.CONFUSION );

			playerCtrl.receiveAttack( confusionParam.confusionDamage, Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE );
			_battleLog.addLog( new BattleLog.PlayerConditionDamage( AbstractUnit.CONDITION.CONFUSION ) );
		}

		checkHealFaintByDamage( playerCtrl );

		// If the end chain has already run, no waiter is needed and false tells the caller that
		// nothing was added.
		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// The player loses the action to confusion. No damage is dealt and the end chain has no
	/// condition tasks.
	/// </summary>
	private bool addPlayerConfusionBehaviorIncapacityTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_CONFUSION_BEHAVIOR_INCAPACITY;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_CONFUSION_BEHAVIOR_INCAPACITY, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Same as the confusion variant but for faint and paralysis. It takes an ITaskHolder so
	/// entryPlayerPreProcess can pass a TaskQueue directly.
	/// </summary>
	private bool addPlayerBehaviorIncapacityTasks( ITaskHolder tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_BEHAVIOR_INCAPACITY;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_BEHAVIOR_INCAPACITY, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Player burst: turn effects are updated and the risk task runs before the cut. The cut number
	/// comes from the player controller. When the cut ends, the burst cards and risk are cleared
	/// and the pending damage is applied.
	/// </summary>
	private bool addPlayerBurstTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_BURST;

		playerCtrl.forceUpdateTurnContinueEffect();
		playerCtrl.executeRiskTask();

		_battleLog.addLog( new BattleLog.Risk( playerCtrl ) );

		// The player controller picks one of the burst cut numbers for the current risk.
		BATTLE_CUT_NO burstCutNo = playerCtrl.getBurstBattleCutNo();

		addCutTasks( _cutTaskQ, burstCutNo, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				// Clears the used burst cards recorded by onUseBurstCard and restoreBurst.
				_usingBurstCard.Clear();
				playerCtrl.clearRisk();
				playerCtrl.forceDamage();
				playerCtrl.forceUpdateTurnContinueEffect();

				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Plays the chosen skill card: its effects apply now through startPlayerEffect, and the waiter
	/// holds until the card's cut ends.
	/// </summary>
	private bool addPlayerEffectTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_EFFECT;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		EnemyBattle selectedBattle = chara.playerDungeon.enemyBattle;
		// Reads the card that onStartProcess stored; a resumed card arrives the same way.
		BattleCard card = selectedBattle.selectedSkillCard.data as BattleCard;

		Action onFinished = () =>
		{
			cockpitCtrl.onExitEventCutState( state );
			isEnd = true;

			if( onEnd != null )
			{
				onEnd();
			}
		};

		startPlayerEffect( chara, card,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			onFinished );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Bonus action: plays the class battle card. When the cut starts, a slow-motion cut-in is
	/// inserted: speed 0.05, 0.1 s, screen effect and SE, 0.7 s, then speed 1.
	/// </summary>
	private bool addPlayerBonusActionTasks( List< ITask > tasks, Action onEnd = null )
	{
		// Set by the cut's init callback. If it is still false after startPlayerEffect, the cut
		// has not started yet and a placeholder task holds bonusActionTaskQ until it does.
		bool isPushedCutIn = false;
		bool isEnd = false;
		TaskQueue bonusActionTaskQ = new TaskQueue( null );
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_BONUS_ACTION;

		// Raised for the duration of the bonus action; reset at the end of onFinished.
		_isBonusAction = true;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		Player player = SingletonBase< DataManager >.getInstance().player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();

		// The player controller is put into bonus-action mode before the card effect.
		playerCtrl.startBonusAction();

		Action onFinished = () =>
		{
			cockpitCtrl.onExitEventCutState( state );
			isEnd = true;

			if( onEnd != null )
			{
				onEnd();
			}

			_isBonusAction = false;
		};

		startPlayerEffect( chara, playerCtrl.classBattleCard,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );

				// スロー演出とカットイン
				bonusActionTaskQ.add( new Task( () =>
				{
					// Enables cut speed calculation together with the slow speed.
					calcCutSpeedFlg = true;
					_cutSpeed = SLOW_CUT_SPEED;
				} ) );

				bonusActionTaskQ.add( new WaitTimeTask( 0.1f ) );

				bonusActionTaskQ.add( new Task( () =>
				{
					SingletonBaseWithGameObject< EffectManager >.getInstance().emitScreen( PathDef.PACK_TYPE.UI_BATTLE, "BattleBonusAction", null, null, null );
					SoundManagerExtension.playSE( SingletonBaseWithGameObject< SoundManager >.getInstance(), SoundDef.SE_BATTLE_PLAYER.BONUS_ACTION );
				} ) );

				bonusActionTaskQ.add( new WaitTimeTask( 0.7f ) );

				bonusActionTaskQ.add( new Task( () =>
				{
					_cutSpeed = 1f;
				} ) );

				// Marks the cut-in as queued, which releases the placeholder task added below.
				isPushedCutIn = true;
			},
			onFinished );

		if( !isPushedCutIn )
		{
			// The slow-motion tasks are appended after this placeholder, so they run once the cut
			// has really started.
			bonusActionTaskQ.add( new Task( () => { }, () =>
			{
				return isPushedCutIn ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.RUNNING;
			} ) );
		}

		// The cut-in queue goes ahead of the end waiter in the caller's list.
		tasks.Add( bonusActionTaskQ );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Applies the card against the enemy now. When its cut is ready, the cut is queued with init
	/// and onEnd, and the highest damage is recorded. The card is logged at once, whether the cut
	/// is cached or still loading.
	/// </summary>
	private void startPlayerEffect( PlayerCharacter character, BattleCard card, Action init = null, Action onEnd = null )
	{
		executeCardEffect( card, playerCtrl, new List< ISceneUnit >(){ enemyCtrl },
			( battleCutData ) =>
			{
				// An ultra-rare card that damaged the enemy turns on the special background.
				if( card.m.rarity.type == CardRarity.TYPE.URARE && enemyCtrl.getReceiveAttackCnt() > 0 )
				{
					setEnableSpecialBg( true );
				}

				playerCtrl.startPlayerEffect();

				addCutTasks( _cutTaskQ, createBattleCut( battleCutData ), null, init,
					() =>
					{
						playerCtrl.forceUpdateTurnContinueEffect();

						if( onEnd != null )
						{
							onEnd();
						}
					} );

				// Keeps the running maximum. For example, a stored 120 and a new highest of 90
				// keep 120.
				playerCtrl.highestAttackDamage = Math.Max( playerCtrl.highestAttackDamage, enemyCtrl.getHighestDamage() );
				playerCtrl.chara.damageAttr.clear();
			} );

		// Logged before the cut plays; the log does not wait for the cut.
		_battleLog.addLog( new BattleLog.UseSkillCard( card ) );
	}

	/// <summary>
	/// The enemy takes the player's hit. Damage is sampled before the cut, and when the cut ends
	/// the player-damage flags are set, pending damage is applied and the receive pose ends.
	/// </summary>
	private bool addEnemyReceiveTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_RECEIVE;
		// Sampled now, because forceDamage in the end chain applies the same pending damage.
		uint damage = enemyCtrl.getAllDamage();

		// Being hit by a hostile action may trigger the removal of some of the enemy's conditions.
		enemyCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.HOSTILE_INTERFERENCE );
		enemyCtrl.startReceive( BattleEnemy.RECEIVE_TYPE.SOLO );

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_RECEIVE_PLAYER, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, enemyCtrl, () =>
			{
				// Any damage marks the enemy as hit by the player; a previous risk bet above 0
				// also marks it as a burst hit.
				if( damage > 0 )
				{
					enemyBattle.isEnemyHpDamagedByPlayerAttack = true;

					if( enemyBattle.prevRiskBet > 0 )
					{
						enemyBattle.isEnemyHpDamagedByPlayerBurstAttack = true;
					}
				}

				enemyCtrl.forceDamage();
				enemyCtrl.endReceive();
				enemyCtrl.clearEffectParams();

				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		checkHealFaintByDamage( enemyCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Like addEnemyReceiveTasks, but for a player effect that heals the enemy. It sets the healed
	/// flag when the cut ends.
	/// </summary>
	private bool addEnemyReceiveHealAtackTasks( TaskSystem.Tasks tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_RECEIVE;

		enemyCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.HOSTILE_INTERFERENCE );
		enemyCtrl.startReceive( BattleEnemy.RECEIVE_TYPE.SOLO );

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_RECEIVE_HEAL_PLAYER, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, enemyCtrl, () =>
			{
				enemyCtrl.forceDamage();
				enemyBattle.isEnemyHpHealedByPlayerAttack = true;
				enemyCtrl.endReceive();
				enemyCtrl.clearEffectParams();

				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		checkHealFaintByDamage( enemyCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Runs every queued sub-skill task at once and logs the card, the sub-skill and the last
	/// stolen card index. A cut plays only if the sub-skill left a message.
	/// </summary>
	private bool addPlayerSubSkillTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_SUBSKILL;

		setEnableSpecialBg( false );

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		// Sub-skill effects are applied here, synchronously, before any cut.
		while( !_subSkillTaskQ.isEmpty )
		{
			_subSkillTaskQ.execute();
		}

		// The log stores the newest stolen card index, or -1. For example, three stolen cards log
		// index 2.
		int stealedCardIndex = -1;

		if( _enemyBattle.stealedCards.Count > 0 )
		{
			stealedCardIndex = _enemyBattle.stealedCards.Count - 1;
		}

		_battleLog.addLog( new BattleLog.SubSkill( _enemyBattle.selectedSkillCard.data.uid, _selectSubSkillName, stealedCardIndex ) );

		// 演出するメッセージがなければ終了
		if( string.IsNullOrEmpty( _enemyBattle.executedSubSkillMessage ) )
		{
			// With no message there is nothing to show. onEnd runs at once, a continue is
			// requested, and false tells the caller that no waiter was added.
			if( onEnd != null )
			{
				onEnd();
			}

			updateContinue();

			return false;
		}

		// The sub-skill tutorial is queued on the logic queue at the moment a message is shown.
		TaskSystem.Tasks tutorialTasks = new TaskSystem.Tasks();
		_tutorial.addTutorialEventTasks( tutorialTasks, TutorialDef.LOCATION.BATTLE, TutorialDef.TIMING.EXECUTE_SUBSKILL );
		_gameTaskQ.add( tutorialTasks );

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_IDLE, null,
			() =>
			{
				// The sub-skill name and message are shown as a cut-in on the player when the idle
				// cut starts.
				playerCtrl.addSubSkillCutInTasks( _enemyBattle.executedSubSkillName, _enemyBattle.executedSubSkillMessage, null );
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				// Applies the player's pending damage caused by the sub-skill.
				playerCtrl.forceDamage();

				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Enemy counter: checks again whether the enemy can counter, applies the counter attack to the
	/// player before the cut, saves if that attack will be lethal, then plays the counter cut.
	/// </summary>
	private bool addEnemyCounterTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_COUNTER;

		// If the check ends the counter-enabling condition, the counter is cancelled: onEnd runs
		// at once and false is returned.
		enemyCtrl.unit.checkRemoveOfCounterable();

		if( !enemyCtrl.unit.isCounterable() )
		{
			if( onEnd != null )
			{
				onEnd();
			}

			updateContinue();

			return false;
		}

		playerCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.HOSTILE_INTERFERENCE );

		// The counter's strength, critical chance and attribute come from the selected counter
		// condition.
		AbstractUnit.CONDITION counterCondition = enemyCtrl.unit.selectCouterableCondition();
		AbstractUnit.ConditionParam counterParam = enemyCtrl.unit.getConditionParam( counterCondition );
		BattleAttr.ATTR counterAttr = enemyCtrl.unit.getCounterAttr( counterCondition );

		CardFunc.attackProc( enemyCtrl, playerCtrl, ( int )counterParam.counterAtk, counterAttr, counterParam.counterCriticalProbability, false, false, false, true, true );

		_battleLog.addLog( new BattleLog.EnemyCounter() );

		// 死亡確定ならこの時点で保存
		if( playerCtrl.unit.isDead() || playerCtrl.unit.hp <= playerCtrl.getAllDamage() )
		{
			// Saves if the player is already dead or the pending damage reaches the current HP.
			// For example, HP 30 with 30 pending triggers the save, so a resume goes to GAME_OVER.
			_battle.battleLog = _battleLog.serialize();
			_battle.useSkillCardId = 0;
			SingletonBase< DataManager >.getInstance().saveBattle();
		}

		// The counter condition is used up once the counter fires.
		enemyCtrl.unit.clearCounterableCondition();

		// The player's pending damage is applied when the cut ends, after the condition tasks.
		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_COUNTER, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, playerCtrl, () =>
			{
				playerCtrl.forceDamage();

				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		checkHealFaintByDamage( playerCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// The player's attack missed: only the miss cut plays. There is no damage and no condition
	/// tasks.
	/// </summary>
	private bool addEnemyMissTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_MISS;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_MISS_PLAYER, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Enemy counterpart of the confusion self-damage cut; the damage comes from the enemy's
	/// confusion parameter.
	/// </summary>
	private bool addEnemyConfusionDamageTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_CONFUSION_DAMAGE;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_CONFUSION_DAMAGE, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, enemyCtrl, () =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		// The damage is applied after the cut is queued, using the enemy's current confusion
		// condition.
		if( enemyCtrl.enemy.isCondition( AbstractUnit.CONDITION.CONFUSION ) )
		{
			AbstractUnit.ConditionParam confusionParam = enemyCtrl.enemy.getConditionParam( AbstractUnit.CONDITION.CONFUSION );

			enemyCtrl.receiveAttack( confusionParam.confusionDamage, Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE );
			_battleLog.addLog( new BattleLog.EnemyConditionDamage( AbstractUnit.CONDITION.CONFUSION ) );
		}

		checkHealFaintByDamage( enemyCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// The enemy loses its action to confusion; only the cut plays.
	/// </summary>
	private bool addEnemyConfusionBehaviorIncapacityTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_CONFUSION_BEHAVIOR_INCAPACITY;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_CONFUSION_BEHAVIOR_INCAPACITY, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// The enemy loses its action to faint or paralysis; only the cut plays.
	/// </summary>
	private bool addEnemyBehaviorIncapacityTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_BEHAVIOR_INCAPACITY;

		enemyCtrl.clearEffectParams();
		playerCtrl.clearEffectParams();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_BEHAVIOR_INCAPACITY, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// The enemy burst cut. Its end chain updates the enemy's turn effects before the cockpit exit.
	/// </summary>
	private bool addEnemyBurstTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_BURST;

		setEnableSpecialBg( false );

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_BURST, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				enemyCtrl.forceUpdateTurnContinueEffect();

				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Plays the enemy card's cut, waiting for _selectCut to load if needed. When it starts, it
	/// adds the total damage, logs the attack with burst and reload-wait details, and saves if the
	/// attack is lethal.
	/// </summary>
	private bool addEnemyEffectTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;

		// Deferred until the cut exists, because it queues _selectCut.
		Action startEffect = () =>
		{
			SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_EFFECT;

			enemyCtrl.clearEffectParams();
			playerCtrl.clearEffectParams();

			// The player's pending damage is added to the account's total damage taken.
			SingletonBase< DataManager >.getInstance().player.getMine().addTotalDamage( playerCtrl.getAllDamage() );

			playerCtrl.unit.tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER.HOSTILE_INTERFERENCE );

			AbstractUnit enemyUnit = enemyCtrl.unit;
			AbstractUnit.ConditionParam burstParam = null;
			// Reload wait received by the player is logged alongside the attack.
			uint receiveReloadWait = playerCtrl.receiveReloadWait;

			if( enemyUnit.isCondition( AbstractUnit.CONDITION.ENEMY_BURST ) )
			{
				burstParam = enemyUnit.getConditionParam( AbstractUnit.CONDITION.ENEMY_BURST );
			}

			_battleLog.addLog( new BattleLog.EnemyAttack( burstParam, receiveReloadWait ) );

			// 死亡確定ならこの時点で保存
			if( playerCtrl.unit.isDead() || playerCtrl.unit.hp <= playerCtrl.getAllDamage() )
			{
				// Lethal attack check, as in addEnemyCounterTasks: HP at or below pending damage
				// saves with no pending card.
				_battle.battleLog = _battleLog.serialize();
				_battle.useSkillCardId = 0;
				SingletonBase< DataManager >.getInstance().saveBattle();
			}

			enemyCtrl.enemy.damageAttr.clear();

			// When the cut ends, the damage and turn effects are applied first, then onEnd decides
			// the next step. After onEnd returns, the effect and receive states of both units are
			// cleared.
			addCutTasks( _cutTaskQ, _selectCut, null,
				() =>
				{
					assistCtrl.destroyModels();
					cockpitCtrl.onEntryEventCutState( state );
				},
				createConditionDelegate( _cutTaskQ, playerCtrl, () =>
				{
					playerCtrl.forceDamage();
					playerCtrl.forceUpdateTurnContinueEffect();

					cockpitCtrl.onExitEventCutState( state );
					isEnd = true;

					if( onEnd != null )
					{
						onEnd();
					}

					enemyCtrl.endEnemyEffect();
					playerCtrl.endReceive();
					enemyCtrl.clearEffectParams();
					playerCtrl.clearEffectParams();
				} ) );
		};

		// 演出データのロード待ち
		if( _selectCut == null )
		{
			// If the cut is still loading, startEffect runs from the coroutine in a later frame;
			// the waiter added below holds until then.
			StartCoroutine( checkSelectCutLoad( startEffect ) );
		}
		else
		{
			startEffect();
		}

		// Runs now, before startEffect may have run when the cut is still loading.
		checkHealFaintByDamage( playerCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Real-assist protection cut. All setup happens inside a single task that also acts as its own
	/// waiter, so the cut starts only when the caller's queue reaches it. Returns true in every
	/// case.
	/// </summary>
	private bool addRealAssistProtectTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;

		tasks.Add( new Task(
			() =>
			{
				SCENE_STATE_EVENT state = SCENE_STATE_EVENT.REALASSIST_PROTECT;

				assistCtrl.initProtect();

				addCutTasks( _cutTaskQ, BATTLE_CUT_NO.REALASSIST_PROTECT, null,
					() =>
					{
						cockpitCtrl.onEntryEventCutState( state );
					},
					() =>
					{
						cockpitCtrl.onExitEventCutState( state );
						isEnd = true;

						if( onEnd != null )
						{
							onEnd();
						}
					} );
			},
			() =>
			{
				// The same task keeps polling until the protect cut's end callback has run.
				return checkEventTaskEndFlg( isEnd );
			} ) );

		return true;
	}

	/// <summary>
	/// Player counter: like the enemy counter but reversed. The counter attribute is added to the
	/// player's effect attributes before the attack is applied to the enemy.
	/// </summary>
	private bool addPlayerCounterTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_COUNTER;

		playerCtrl.unit.checkRemoveOfCounterable();

		if( !playerCtrl.unit.isCounterable() )
		{
			if( onEnd != null )
			{
				onEnd();
			}

			updateContinue();

			return false;
		}

		AbstractUnit.CONDITION counterCondition = playerCtrl.unit.selectCouterableCondition();
		AbstractUnit.ConditionParam counterParam = playerCtrl.unit.getConditionParam( counterCondition );
		BattleAttr.ATTR counterAttr = playerCtrl.unit.getCounterAttr( counterCondition );

		// The attribute is recorded on the player before the attack is applied, presumably for
		// display; the attack itself also receives it.
		playerCtrl.addEffectAttr( counterAttr );

		CardFunc.attackProc( playerCtrl, enemyCtrl, ( int )counterParam.counterAtk, counterAttr, counterParam.counterCriticalProbability, false, false, false, true, true );

		_battleLog.addLog( new BattleLog.PlayerCounter() );

		// The player's counter condition is used up once it fires.
		playerCtrl.unit.clearCounterableCondition();

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_COUNTER, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			() =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// KO cuts for downed real assists. Each time a cut ends, the next downed assist plays another
	/// one; the cockpit exit and onEnd come after the last. For example, two downed assists play
	/// two cuts.
	/// </summary>
	private bool addRealAssistKOTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.REALASSIST_KO;

		assistCtrl.initKO();

		// Declared first and assigned after, so the lambda can queue itself again.
		Action endCallback = null;

		endCallback = () =>
		{
			assistCtrl.destroyKO();

			// まだダウンしたアシストが残っていれば続けて演出
			if( assistCtrl.realAssistIsDead() )
			{
				// Each repeat sets up the next downed assist before queuing the same KO cut with
				// the same callback.
				assistCtrl.initKO();
				addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ASSIST_KO, null, null, endCallback );
				return;
			}

			cockpitCtrl.onExitEventCutState( state );
			isEnd = true;

			if( onEnd != null )
			{
				onEnd();
			}
		};

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ASSIST_KO, null,
			() =>
			{
				cockpitCtrl.onEntryEventCutState( state );
			},
			endCallback );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Enemy poison: the cut is queued first, then startPoison applies the damage; the cut ends
	/// through the enemy's condition tasks.
	/// </summary>
	private bool addEnemyPoisonDamageTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.ENEMY_POISON_DAMAGE;

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.ENEMY_POISON_DAMAGE, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, enemyCtrl, () =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		// The poison damage is applied after the cut is queued; the faint check below sees it.
		enemyCtrl.startPoison();

		checkHealFaintByDamage( enemyCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Player poison: works the same way as the enemy version, using the player's controller and
	/// cut.
	/// </summary>
	private bool addPlayerPoisonDamageTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_POISON_DAMAGE;

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_POISON_DAMAGE, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, playerCtrl, () =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		playerCtrl.startPoison();

		checkHealFaintByDamage( playerCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// Player calamity damage: the cut is queued, then startCalamity applies it and the faint check
	/// runs.
	/// </summary>
	private bool addPlayerCalamityDamageTasks( List< ITask > tasks, Action onEnd = null )
	{
		bool isEnd = false;
		SCENE_STATE_EVENT state = SCENE_STATE_EVENT.PLAYER_CALAMITY_DAMAGE;

		addCutTasks( _cutTaskQ, BATTLE_CUT_NO.PLAYER_CALAMITY_DAMAGE, null,
			() =>
			{
				assistCtrl.destroyModels();
				cockpitCtrl.onEntryEventCutState( state );
			},
			createConditionDelegate( _cutTaskQ, playerCtrl, () =>
			{
				cockpitCtrl.onExitEventCutState( state );
				isEnd = true;

				if( onEnd != null )
				{
					onEnd();
				}
			} ) );

		playerCtrl.startCalamity();

		checkHealFaintByDamage( playerCtrl );

		if( isEnd )
		{
			return false;
		}

		tasks.Add( new Task( null, () => { return checkEventTaskEndFlg( isEnd ); } ) );

		return true;
	}

	/// <summary>
	/// If damage woke the unit from faint, the rest of the faint is planned away and logged for the
	/// player or the enemy.
	/// </summary>
	private void checkHealFaintByDamage( AbstractBattleUnitController unit )
	{
		uint damage;
		AbstractUnit.ConditionParam faintParam;

		// The controller decides whether damage cures faint, and reports the damage and the faint
		// parameters.
		if( !unit.checkHealFaintByDamage( out damage, out faintParam ) )
		{
			return;
		}

		// 気絶の残りターンを消化
		AbstractUnit.ConditionDelta delta = new AbstractUnit.ConditionDelta( faintParam, -( int )faintParam.restTurn );
		// The delta is the negative of the remaining turns. For example, 2 turns left gives -2, so
		// the faint ends.
		unit.addTurnContinueEffectOfDecreasePlan( delta );

		BattleLog.AbstractHealFaintByDamage log = null;

		if( unit is BattlePlayer )
		{
			log = new BattleLog.PlayerHealFaintByDamage( damage );
		}
		else if( unit is BattleEnemy )
		{
			log = new BattleLog.EnemyHealFaintByDamage( damage );
		}

		// Only BattlePlayer and BattleEnemy produce a log entry here.
		_battleLog.addLog( log );
	}

	/// <summary>
	/// Returns an end callback that queues the unit's condition tasks into the holder first and
	/// runs onEnd after them. When there are no condition tasks, onEnd runs at once.
	/// </summary>
	private Action createConditionDelegate( ITaskHolder tasks, AbstractBattleUnitController unit, Action onEnd )
	{
		return () =>
		{
			// The tasks are added when the returned action is invoked, typically at cut end, not
			// when the delegate is created.
			if( unit.addAllConditionTasks( tasks ) )
			{
				tasks.add( new Task( () =>
				{
					if( onEnd != null )
					{
						onEnd();
					}
				} ) );
			}
			else if( onEnd != null )
			{
				// With no condition tasks, onEnd runs synchronously, inside the cut's end
				// callback.
				onEnd();
			}
		};
	}
}
