/*
 * Runs a chain of loading steps through an FSMSystem, with the states and their order chosen by
 * MODE. Each step's entry method puts work into one shared TaskQueue, and execTaskQ drains that
 * queue every frame; the step advances only once the queue is empty. Loader callbacks report
 * failure only by raising _isFailed, which is checked when the queue drains and diverts the run to
 * FAILED, then END_TRIGGER and END. Progress flows from the loaders into _progress, is eased into
 * _dispProgress by update and reported with the step counters. Voice and BGM saves start early,
 * are tracked in _voiceSaved and _bgmSaved, and are awaited by the later WAIT states.
 */
using System.Collections.Generic;

/// <summary>
/// トップ画面の移動後に読むべきものを全て読む
/// </summary>
public class TitleStartTask : Task
{
	/// <summary>
	/// Chooses which chain initFSM builds. FIRST has sixteen steps, MINIMUM thirteen and TAKE_OVER
	/// twelve, starting after the token and session steps. ONLY_PRE_LOGIN runs just those two
	/// steps.
	/// </summary>
	public enum MODE
	{
		FIRST,
		MINIMUM,
		TAKE_OVER,
		ONLY_PRE_LOGIN
	}

	/// <summary>
	/// State keys of the FSM. Enum order is not run order: the links set in initFSM decide it, and
	/// in FIRST mode BSAVE_ALL_VOICE runs before BDL_ALL_UI_PREFABS. FAILED, END_TRIGGER and END
	/// are added for every mode.
	/// </summary>
	public enum SEQ
	{
		INIT,
		CREATE_NATIVE_TOKEN,
		CREATE_BRIDGE_SESSION,
		LOAD_RESOURCE_INFO,
		LOAD_SOUND_MASTER,
		ST_SAVE_TUTORIAL_VOICE,
		ST_SAVE_ALL_VOICE,
		ST_SAVE_REGISTERED_BGM,
		LOAD_COMMON_SE,
		LOAD_MASTER_DATA,
		LOAD_COMMON_UI,
		LOAD_COMMON_ANIM,
		BLOAD_DUN_COMMON,
		BDL_ALL_UI_PREFABS,
		BSAVE_ALL_VOICE,
		WAIT_BGM,
		WAIT_VOICE,
		DL_CHARA_MAKE,
		FAILED,
		END_TRIGGER,
		END
	};

	/// <summary>
	/// Every voice pack key. It is saved up front by ST_SAVE_ALL_VOICE and requested again in the
	/// background by BSAVE_ALL_VOICE.
	/// </summary>
	public static readonly string[] VOICE_PACKS_ALL = new string[]
	{
		"barc",
		"boss",
		"eliz",
		"flor",
		"will"
	};

	/// <summary>
	/// Subset of VOICE_PACKS_ALL saved up front in FIRST mode. In that mode these are the only keys
	/// WAIT_VOICE waits on, because the background pass records nothing in _voiceSaved.
	/// </summary>
	static readonly string[] VOICE_PACKS_TU = new string[]
	{
		"barc",
		"eliz"
	};

	/// <summary>
	/// Master tables pulled together in one DataManager request by LOAD_MASTER_DATA. MASTER_SOUND
	/// is not listed because LOAD_SOUND_MASTER pulls it earlier on its own.
	/// </summary>
	static readonly DataManager.TYPE[] LOAD_MASTER_DATAS = new DataManager.TYPE[]
	{
		DataManager.TYPE.MASTER_CONDITION,
		DataManager.TYPE.MASTER_CONDITION_SPEC,
		DataManager.TYPE.MASTER_CARD,
		DataManager.TYPE.MASTER_ITEM,
		DataManager.TYPE.MASTER_ENEMY_FLOOR_SKILL,
		DataManager.TYPE.MASTER_ENEMY,
		DataManager.TYPE.MASTER_LOST,
		DataManager.TYPE.MASTER_DUNGEON_EVENT,
		DataManager.TYPE.MASTER_DUNGEON,
		DataManager.TYPE.MASTER_DUNGEON_REQUIRE,
		DataManager.TYPE.MASTER_DUNGEON_FLOOR_REQUIRE,
		DataManager.TYPE.MASTER_LOCALE,
		DataManager.TYPE.MASTER_AVATAR,
		DataManager.TYPE.MASTER_RANKING,
		DataManager.TYPE.MASTER_PLAYER,
		DataManager.TYPE.MASTER_TREASURE_BOX,
		DataManager.TYPE.MASTER_EX_RANKER,
		DataManager.TYPE.MASTER_SHOP,
		DataManager.TYPE.MASTER_MISSION,
		DataManager.TYPE.MASTER_HELP,
		DataManager.TYPE.MASTER_WORMD_MAP_CONTINENT,
		DataManager.TYPE.MASTER_WORMD_MAP_FOG,
		DataManager.TYPE.MASTER_PRODUCT,
		DataManager.TYPE.MASTER_DECK_RECOMMEND,
		DataManager.TYPE.MASTER_QUESTION,
		DataManager.TYPE.MASTER_UI_CONTROLL,
		DataManager.TYPE.MASTER_TUTORIAL_BASE,
		DataManager.TYPE.MASTER_TUTORIAL_MESSAGE,
		DataManager.TYPE.MASTER_TUTORIAL_REALPLAYER,
		DataManager.TYPE.MASTER_TUTORIAL,
		DataManager.TYPE.MASTER_STORY,
		DataManager.TYPE.MASTER_STORY_MESSAGE,
		DataManager.TYPE.MASTER_CHECK_WORD,
		DataManager.TYPE.MASTER_MESSAGE
	};

	/// <summary>
	/// Frame rate applied by init while loading runs; end sets it back to 30.
	/// </summary>
	private const int LOAD_FPS = 120;

	/// <summary>
	/// Written to NetworkApiResourceDownload.timeout by init; end restores DEFAULT_TIMEOUT.
	/// </summary>
	private const int LOAD_TIMEOUT = 180;

	/// <summary>
	/// Receives the current step number, the step total from initFSM and the eased progress of the
	/// current step, from 0 to 1, on every update.
	/// </summary>
	public delegate void ProgressNotification(int cur, int max, float progress);

	/// <summary>
	/// 進捗通知.
	/// </summary>
	private TitleStartTask.ProgressNotification _progressNotification;

	/// <summary>
	/// 読み込み失敗時の通知.
	/// </summary>
	private System.Action _failedCB;

	/// <summary>
	/// カスタム終了時通知.
	/// </summary>
	private System.Action<TitleStartTask.SEQ> _onEndSeq;

	/// <summary>
	/// 現在のシーケンス番号.
	/// </summary>
	private int _curStep;

	/// <summary>
	/// 最大シーケンス番号.
	/// </summary>
	private int _maxStep;

	/// <summary>
	/// 現在のシーケンス進捗.
	/// </summary>
	private float _progress;

	/// <summary>
	/// 表示進捗.
	/// </summary>
	private float _dispProgress;

	/// <summary>
	/// 途中で読み込みが失敗したかどうか.
	/// </summary>
	private bool _isFailed;

	/// <summary>
	/// Largest rise of _dispProgress per update. If _progress jumps from 0 to 0.5, the shown value
	/// needs 50 updates to catch up.
	/// </summary>
	private const float PROGRESS_DELTA_MAX = 0.01f;

	/// <summary>
	/// 制御用ステートマシン.
	/// </summary>
	private FSMSystem _fsm = new FSMSystem();

	/// <summary>
	/// fsmタスク制御用キュー.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue(null, null);

	/// <summary>
	/// tmp.
	/// </summary>
	private TaskSystem.Tasks _tmpTasks = new TaskSystem.Tasks();

	/// <summary>
	/// bgm保存済みかどうか.
	/// </summary>
	private System.Collections.Hashtable _bgmSaved = new System.Collections.Hashtable();

	/// <summary>
	/// voice保存済みかどうか.
	/// </summary>
	private System.Collections.Hashtable _voiceSaved = new System.Collections.Hashtable();

	/// <summary>
	/// Builds the whole state graph here, so the mode is fixed for the life of the task. A missing
	/// progress callback is replaced by dummyReceiveProgress, so update can call
	/// _progressNotification without a null check.
	/// </summary>
	public TitleStartTask(Task.TaskInit onInit, Task.TaskEnd onEnd, TitleStartTask.MODE mode, TitleStartTask.ProgressNotification progressNotification = null, System.Action onFailed = null, System.Action<TitleStartTask.SEQ> onEndSeq = null) : base(onInit, null, onEnd)
	{
		this._progressNotification = ((progressNotification != null) ? progressNotification : new TitleStartTask.ProgressNotification(this.dummyReceiveProgress));
		this._failedCB = onFailed;
		this._onEndSeq = onEndSeq;
		// _maxStep is the number of mode-specific states, and each calls incStep once on entry. A
		// run started from zero without failure therefore ends with _curStep equal to _maxStep,
		// which is 16 in FIRST mode.
		this._maxStep = this.initFSM(mode);
	}

	public override void init()
	{
		UnityEngine.Application.targetFrameRate = TitleStartTask.LOAD_FPS;
		NetworkApiResourceDownload.timeout = TitleStartTask.LOAD_TIMEOUT;
		base.init();
		// Clearing the flag and both saved tables starts the run fresh; leftover entries in
		// _voiceSaved or _bgmSaved would otherwise be polled by WAIT_VOICE and WAIT_BGM.
		this._isFailed = false;
		this._voiceSaved.Clear();
		this._bgmSaved.Clear();
		// INIT carries no FSMState, only a link, so this moves straight to the mode's first
		// loading step.
		this._fsm.next();
	}

	/// <summary>
	/// Advances the state machine once per call, eases the shown progress and reports it. The task
	/// completes only in END, which a failed run also reaches through FAILED and END_TRIGGER.
	/// </summary>
	public override TaskSystem.RESULT update()
	{
		this._fsm.execute();
		// The shown value only moves upward here. If _progress drops within a step, the display
		// holds until incStep or setProgressMax sets both values.
		if (this._progress > this._dispProgress)
		{
			// Never overshoots: with _dispProgress 0.30 and _progress 0.305, min(0.31, 0.305)
			// gives 0.305.
			this._dispProgress = UnityEngine.Mathf.Min(this._dispProgress + TitleStartTask.PROGRESS_DELTA_MAX, this._progress);
		}
		this._progressNotification(this._curStep, this._maxStep, this._dispProgress);
		// The state is read after execute, so the tick that enters END already returns SUCCEED.
		TitleStartTask.SEQ seq = this._fsm.getCurState<TitleStartTask.SEQ>();
		TaskSystem.RESULT result;
		if (seq == TitleStartTask.SEQ.END)
		{
			result = TaskSystem.RESULT.SUCCEED;
		}
		else
		{
			result = TaskSystem.RESULT.CONTINUE;
		}
		return result;
	}

	/// <summary>
	/// Stops anything still queued, for example when the task ends before END, and undoes the frame
	/// rate and timeout changes made in init.
	/// </summary>
	public override void end()
	{
		this._taskQ.forceEnd();
		NetworkApiResourceDownload.timeout = NetworkApiResourceDownload.DEFAULT_TIMEOUT;
		UnityEngine.Application.targetFrameRate = 30;
		base.end();
	}

	/// <summary>
	/// Fills states with the INIT link, the mode chain held in modeStates, then FAILED, END_TRIGGER
	/// and END, and returns the chain length as the step total. Every loading step uses its own
	/// entry method, execTaskQ as its execute and the shared exit.
	/// </summary>
	private int initFSM(TitleStartTask.MODE m)
	{
		// Shared exit: it snaps progress to full so a step always reads as finished when left. It
		// then passes the FSM's current state to _onEndSeq if one was given.
		FSMState.FSMExit exit = delegate(FSMSystem f)
		{
			this.setProgressMax();
			if (this._onEndSeq != null)
			{
				this._onEndSeq(f.getCurState<TitleStartTask.SEQ>());
			}
		};
		Dictionary<TitleStartTask.SEQ, FSMSystem.LinkedState<TitleStartTask.SEQ>> states = new Dictionary<TitleStartTask.SEQ, FSMSystem.LinkedState<TitleStartTask.SEQ>>();
		// Kept apart from states so that its Count is the number of loading steps, leaving out
		// INIT, FAILED, END_TRIGGER and END.
		Dictionary<TitleStartTask.SEQ, FSMSystem.LinkedState<TitleStartTask.SEQ>> modeStates = new Dictionary<TitleStartTask.SEQ, FSMSystem.LinkedState<TitleStartTask.SEQ>>();
		switch (m)
		{
		// Longest chain. Only the tutorial voices are saved up front; background loads and the
		// CharaMake download follow before END_TRIGGER.
		case TitleStartTask.MODE.FIRST:
		{
			states.Add(TitleStartTask.SEQ.INIT, new FSMSystem.LinkedState<TitleStartTask.SEQ>(null, TitleStartTask.SEQ.CREATE_NATIVE_TOKEN));
			modeStates.Add(TitleStartTask.SEQ.CREATE_NATIVE_TOKEN, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryCreateNativeToken), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.CREATE_BRIDGE_SESSION));
			modeStates.Add(TitleStartTask.SEQ.CREATE_BRIDGE_SESSION, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryCreateBridgeSesion), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_RESOURCE_INFO));
			modeStates.Add(TitleStartTask.SEQ.LOAD_RESOURCE_INFO, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadResInfo), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_SOUND_MASTER));
			modeStates.Add(TitleStartTask.SEQ.LOAD_SOUND_MASTER, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadSoundMaster), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.ST_SAVE_TUTORIAL_VOICE));
			modeStates.Add(TitleStartTask.SEQ.ST_SAVE_TUTORIAL_VOICE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryStartSaveTutorialVoice), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.ST_SAVE_REGISTERED_BGM));
			modeStates.Add(TitleStartTask.SEQ.ST_SAVE_REGISTERED_BGM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryStartSaveRegisteredBgm), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_SE));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_SE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonSe), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_MASTER_DATA));
			modeStates.Add(TitleStartTask.SEQ.LOAD_MASTER_DATA, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadMasterData), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_UI));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_UI, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonUi), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_ANIM));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_ANIM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonAnim), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.BLOAD_DUN_COMMON));
			modeStates.Add(TitleStartTask.SEQ.BLOAD_DUN_COMMON, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryBackLoadDungeonCommon), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.BSAVE_ALL_VOICE));
			modeStates.Add(TitleStartTask.SEQ.BSAVE_ALL_VOICE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryBackSaveAllVoices), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.BDL_ALL_UI_PREFABS));
			modeStates.Add(TitleStartTask.SEQ.BDL_ALL_UI_PREFABS, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryBackDownloadAllUiPrefabs), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.WAIT_BGM));
			modeStates.Add(TitleStartTask.SEQ.WAIT_BGM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryWaitBgm), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.WAIT_VOICE));
			modeStates.Add(TitleStartTask.SEQ.WAIT_VOICE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryWaitVoice), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.DL_CHARA_MAKE));
			modeStates.Add(TitleStartTask.SEQ.DL_CHARA_MAKE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryDownloadCharaMake), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.END_TRIGGER));
			break;
		}
		// Like FIRST, but saves every voice pack up front and has no BSAVE_ALL_VOICE,
		// BDL_ALL_UI_PREFABS or DL_CHARA_MAKE step.
		case TitleStartTask.MODE.MINIMUM:
		{
			states.Add(TitleStartTask.SEQ.INIT, new FSMSystem.LinkedState<TitleStartTask.SEQ>(null, TitleStartTask.SEQ.CREATE_NATIVE_TOKEN));
			modeStates.Add(TitleStartTask.SEQ.CREATE_NATIVE_TOKEN, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryCreateNativeToken), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.CREATE_BRIDGE_SESSION));
			modeStates.Add(TitleStartTask.SEQ.CREATE_BRIDGE_SESSION, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryCreateBridgeSesion), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_RESOURCE_INFO));
			modeStates.Add(TitleStartTask.SEQ.LOAD_RESOURCE_INFO, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadResInfo), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_SOUND_MASTER));
			modeStates.Add(TitleStartTask.SEQ.LOAD_SOUND_MASTER, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadSoundMaster), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.ST_SAVE_ALL_VOICE));
			modeStates.Add(TitleStartTask.SEQ.ST_SAVE_ALL_VOICE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryStartSaveAllVoice), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.ST_SAVE_REGISTERED_BGM));
			modeStates.Add(TitleStartTask.SEQ.ST_SAVE_REGISTERED_BGM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryStartSaveRegisteredBgm), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_SE));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_SE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonSe), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_MASTER_DATA));
			modeStates.Add(TitleStartTask.SEQ.LOAD_MASTER_DATA, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadMasterData), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_UI));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_UI, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonUi), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_ANIM));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_ANIM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonAnim), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.BLOAD_DUN_COMMON));
			modeStates.Add(TitleStartTask.SEQ.BLOAD_DUN_COMMON, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryBackLoadDungeonCommon), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.WAIT_BGM));
			modeStates.Add(TitleStartTask.SEQ.WAIT_BGM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryWaitBgm), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.WAIT_VOICE));
			modeStates.Add(TitleStartTask.SEQ.WAIT_VOICE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryWaitVoice), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.END_TRIGGER));
			break;
		}
		// INIT links straight to LOAD_RESOURCE_INFO, skipping token and session creation. The rest
		// follows MINIMUM with BDL_ALL_UI_PREFABS added after BLOAD_DUN_COMMON.
		case TitleStartTask.MODE.TAKE_OVER:
		{
			states.Add(TitleStartTask.SEQ.INIT, new FSMSystem.LinkedState<TitleStartTask.SEQ>(null, TitleStartTask.SEQ.LOAD_RESOURCE_INFO));
			modeStates.Add(TitleStartTask.SEQ.LOAD_RESOURCE_INFO, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadResInfo), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_SOUND_MASTER));
			modeStates.Add(TitleStartTask.SEQ.LOAD_SOUND_MASTER, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadSoundMaster), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.ST_SAVE_ALL_VOICE));
			modeStates.Add(TitleStartTask.SEQ.ST_SAVE_ALL_VOICE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryStartSaveAllVoice), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.ST_SAVE_REGISTERED_BGM));
			modeStates.Add(TitleStartTask.SEQ.ST_SAVE_REGISTERED_BGM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryStartSaveRegisteredBgm), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_SE));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_SE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonSe), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_MASTER_DATA));
			modeStates.Add(TitleStartTask.SEQ.LOAD_MASTER_DATA, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadMasterData), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_UI));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_UI, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonUi), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.LOAD_COMMON_ANIM));
			modeStates.Add(TitleStartTask.SEQ.LOAD_COMMON_ANIM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryLoadCommonAnim), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.BLOAD_DUN_COMMON));
			modeStates.Add(TitleStartTask.SEQ.BLOAD_DUN_COMMON, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryBackLoadDungeonCommon), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.BDL_ALL_UI_PREFABS));
			modeStates.Add(TitleStartTask.SEQ.BDL_ALL_UI_PREFABS, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryBackDownloadAllUiPrefabs), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.WAIT_BGM));
			modeStates.Add(TitleStartTask.SEQ.WAIT_BGM, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryWaitBgm), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.WAIT_VOICE));
			modeStates.Add(TitleStartTask.SEQ.WAIT_VOICE, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryWaitVoice), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.END_TRIGGER));
			break;
		}
		// Runs only token and session creation, then ends.
		case TitleStartTask.MODE.ONLY_PRE_LOGIN:
		{
			states.Add(TitleStartTask.SEQ.INIT, new FSMSystem.LinkedState<TitleStartTask.SEQ>(null, TitleStartTask.SEQ.CREATE_NATIVE_TOKEN));
			modeStates.Add(TitleStartTask.SEQ.CREATE_NATIVE_TOKEN, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryCreateNativeToken), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.CREATE_BRIDGE_SESSION));
			modeStates.Add(TitleStartTask.SEQ.CREATE_BRIDGE_SESSION, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryCreateBridgeSesion), new FSMState.FSMExecute(this.execTaskQ), exit), TitleStartTask.SEQ.END_TRIGGER));
			break;
		}
		}
		// Merged after the switch so the terminal states below are added once for any mode;
		// Dictionary.Add throws on a repeated key.
		foreach (KeyValuePair<TitleStartTask.SEQ, FSMSystem.LinkedState<TitleStartTask.SEQ>> keyValuePair in modeStates)
		{
			states.Add(keyValuePair.Key, keyValuePair.Value);
		}
		// FAILED has no execute or exit, because entryFailed moves on by itself. Leaving FAILED
		// therefore does not run the shared exit.
		states.Add(TitleStartTask.SEQ.FAILED, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(this.entryFailed), null, null), TitleStartTask.SEQ.END_TRIGGER));
		// END_TRIGGER passes through to END as soon as it is entered, and its exit still runs the
		// shared exit delegate.
		states.Add(TitleStartTask.SEQ.END_TRIGGER, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(new FSMState.FSMEntry(delegate(FSMSystem f)
		{
			f.next();
		}), null, exit), TitleStartTask.SEQ.END));
		// END links back to INIT, and update returns SUCCEED while the FSM sits here.
		states.Add(TitleStartTask.SEQ.END, new FSMSystem.LinkedState<TitleStartTask.SEQ>(new FSMState(null, null, exit), TitleStartTask.SEQ.INIT));
		this._fsm.init<TitleStartTask.SEQ>(states);
		// Step totals by mode: FIRST 16, MINIMUM 13, TAKE_OVER 12, ONLY_PRE_LOGIN 2.
		return modeStates.Count;
	}

	/// <summary>
	/// Default receiver when no progress callback is given; it ignores every report.
	/// </summary>
	private void dummyReceiveProgress(int cur, int max, float progress)
	{
	}

	/// <summary>
	/// Called first in every loading entry method. It counts the step and restarts both progress
	/// values at zero for the new step.
	/// </summary>
	private void incStep()
	{
		this._curStep++;
		this._progress = 0f;
		this._dispProgress = 0f;
	}

	/// <summary>
	/// Used by the shared exit, so a step shows as complete when it is left even if its loaders
	/// reported less.
	/// </summary>
	private void setProgressMax()
	{
		this._progress = 1f;
		this._dispProgress = 1f;
	}

	/// <summary>
	/// Shaped like NetworkRequest.FailConnectCallback so network requests can call it directly;
	/// other loaders pass nulls. It only raises the flag, which stays set until init. execTaskQ
	/// acts on it once the current queue is empty.
	/// </summary>
	private void setFailed(NetworkRequest request, NetworkResponse responce)
	{
		this._isFailed = true;
	}

	/// <summary>
	/// Execute handler of every loading step. It runs the queue once per frame, and only when the
	/// queue has drained does it divert to FAILED or follow the step's link. A failure early in a
	/// step still lets the step's remaining tasks run.
	/// </summary>
	private FSMSystem.ACTION execTaskQ(FSMSystem fsm)
	{
		this._taskQ.execute();
		if (this._taskQ.isEmpty)
		{
			if (this._isFailed)
			{
				fsm.setState<TitleStartTask.SEQ>(TitleStartTask.SEQ.FAILED);
			}
			else
			{
				fsm.next();
			}
		}
		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Queues two tasks. The first pulls the stored uuid and, as it ends, generates a GUID if the
	/// pulled one is not valid; the second calls the native-token API. The uuid task comes first,
	/// so the uuid exists before the bridge session step reads it.
	/// </summary>
	private void entryCreateNativeToken(FSMSystem fsm)
	{
		this.incStep();
		DataManager dm = SingletonBase<DataManager>.getInstance();
		bool isEnd = false;
		// isEnd is shared by the delegates: pullUuid's completion sets it, and onUpdate keeps the
		// task running until then.
		Task.TaskInit onInit = delegate()
		{
			dm.pullUuid(delegate
			{
				isEnd = true;
			});
		};
		Task.TaskUpdate onUpdate = delegate()
		{
			TaskSystem.RESULT result;
			if (isEnd)
			{
				result = TaskSystem.RESULT.SUCCEED;
			}
			else
			{
				result = TaskSystem.RESULT.CONTINUE;
			}
			return result;
		};
		Task.TaskEnd onEnd = delegate()
		{
			// Runs however the pull ended; an invalid uuid is filled in locally with a new GUID.
			Uuid uuid = dm.uuid.uuid;
			if (!uuid.isValid)
			{
				uuid.generateGuid();
			}
		};
		ITask[] array = new ITask[]
		{
			new Task(onInit, onUpdate, onEnd)
		};
		this._taskQ.add(array);
		NetworkApiAuthCreateNativeToken networkApiAuthCreateNativeToken = new NetworkApiAuthCreateNativeToken();
		// A connection failure only sets _isFailed, so the step still drains its queue before
		// execTaskQ routes to FAILED.
		networkApiAuthCreateNativeToken.failConnectCallback = new NetworkRequest.FailConnectCallback(this.setFailed);
		this._taskQ.add(new ITask[]
		{
			new NetworkApiTask(networkApiAuthCreateNativeToken, new ITask[0])
		});
	}

	/// <summary>
	/// The uuid GUID and native token are read on entry, after CREATE_NATIVE_TOKEN has drained its
	/// queue, not when the graph is built.
	/// </summary>
	private void entryCreateBridgeSesion(FSMSystem fsm)
	{
		this.incStep();
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		Auth auth = dataManager.auth.get();
		Uuid uuid = dataManager.uuid.uuid;
		NetworkApiBridgeCreateNativeSession networkApiBridgeCreateNativeSession = new NetworkApiBridgeCreateNativeSession();
		networkApiBridgeCreateNativeSession.uuid = uuid.guid;
		networkApiBridgeCreateNativeSession.nativeToken = auth.nativeToken;
		networkApiBridgeCreateNativeSession.failConnectCallback = new NetworkRequest.FailConnectCallback(this.setFailed);
		this._taskQ.add(new ITask[]
		{
			new NetworkApiTask(networkApiBridgeCreateNativeSession, new ITask[0])
		});
	}

	/// <summary>
	/// A single task asks ResourceManager for resource info using the server resource version and
	/// CRC from system data. A false result marks the run failed, and the task ends once the
	/// callback has run either way.
	/// </summary>
	private void entryLoadResInfo(FSMSystem fsm)
	{
		this.incStep();
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		SystemData system = dataManager.system.getData();
		bool isEnd = false;
		Task.TaskInit onInit = delegate()
		{
			// Reset in onInit so the flag reflects this load only.
			isEnd = false;
			ResourceManager instance = SingletonBaseWithGameObject<ResourceManager>.getInstance();
			instance.loadResInfo(system.svrResVer, system.svrResCrc, true, delegate(bool succeed)
			{
				if (!succeed)
				{
					this.setFailed(null, null);
				}
				isEnd = true;
			});
		};
		Task.TaskUpdate onUpdate = delegate()
		{
			TaskSystem.RESULT result;
			if (isEnd)
			{
				result = TaskSystem.RESULT.SUCCEED;
			}
			else
			{
				result = TaskSystem.RESULT.CONTINUE;
			}
			return result;
		};
		Task.TaskEnd onEnd = null;
		ITask[] array = new ITask[]
		{
			new Task(onInit, onUpdate, onEnd)
		};
		this._taskQ.add(array);
	}

	/// <summary>
	/// Pulls only MASTER_SOUND. It runs ahead of every voice and BGM save step in each mode that
	/// has them.
	/// </summary>
	private void entryLoadSoundMaster(FSMSystem fsm)
	{
		this.incStep();
		if (this.addLoadMasterDataTasks(this._tmpTasks, new DataManager.TYPE[]
		{
			DataManager.TYPE.MASTER_SOUND
		}))
		{
			// _tmpTasks is a reused buffer: a helper fills it, it is handed to the queue, then
			// cleared so the next entry starts empty.
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Starts saving the two tutorial voice packs. The queued task ends once they are loaded, while
	/// their save flags in _voiceSaved are awaited later by WAIT_VOICE.
	/// </summary>
	private void entryStartSaveTutorialVoice(FSMSystem fsm)
	{
		this.incStep();
		if (this.addStartSaveVoiceTasks(this._tmpTasks, TitleStartTask.VOICE_PACKS_TU, this._voiceSaved))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Same as the tutorial variant but over every voice pack; used by MINIMUM and TAKE_OVER.
	/// </summary>
	private void entryStartSaveAllVoice(FSMSystem fsm)
	{
		this.incStep();
		if (this.addStartSaveVoiceTasks(this._tmpTasks, TitleStartTask.VOICE_PACKS_ALL, this._voiceSaved))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Starts a load and save for every value of SoundDef.BGM, recording each save's completion in
	/// _bgmSaved for WAIT_BGM.
	/// </summary>
	private void entryStartSaveRegisteredBgm(FSMSystem fsm)
	{
		this.incStep();
		SoundDef.BGM[] bgmKeys = EnumExtension.Values<SoundDef.BGM>();
		if (this.addSaveBgmTasks(this._tmpTasks, bgmKeys, this._bgmSaved))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Loads and registers the common sound-effect pack, and waits for its completion callback.
	/// </summary>
	private void entryLoadCommonSe(FSMSystem fsm)
	{
		this.incStep();
		if (this.addLoadSeTasks(this._tmpTasks, PathDef.PACK_TYPE.SE_COMMON))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Pulls every table in LOAD_MASTER_DATAS in one request; the request's progress callback
	/// drives the bar.
	/// </summary>
	private void entryLoadMasterData(FSMSystem fsm)
	{
		this.incStep();
		if (this.addLoadMasterDataTasks(this._tmpTasks, TitleStartTask.LOAD_MASTER_DATAS))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Loads the listed UI packs one after another, each pack getting its own task on _taskQ.
	/// </summary>
	private void entryLoadCommonUi(FSMSystem fsm)
	{
		this.incStep();
		PathDef.PACK_TYPE[] packTypes = new PathDef.PACK_TYPE[]
		{
			PathDef.PACK_TYPE.UI_COMMON,
			PathDef.PACK_TYPE.UI_COMMON_FONT,
			PathDef.PACK_TYPE.UI_COMMON_EFFECT,
			PathDef.PACK_TYPE.UI_SELECT_SERVER,
			PathDef.PACK_TYPE.UI_TITLE_ANDROID,
			PathDef.PACK_TYPE.UI_MY_PAGE,
			PathDef.PACK_TYPE.UI_DUNGEON,
			PathDef.PACK_TYPE.UI_RANKING,
			PathDef.PACK_TYPE.UI_OGRE,
			PathDef.PACK_TYPE.UI_GIFT,
			PathDef.PACK_TYPE.UI_HELP,
			PathDef.PACK_TYPE.UI_STATUS,
			PathDef.PACK_TYPE.UI_SETTING,
			PathDef.PACK_TYPE.UI_CARD_LIST,
			PathDef.PACK_TYPE.UI_DECK_EDIT,
			PathDef.PACK_TYPE.UI_DECK_EDIT_ASSIST_SELECT,
			PathDef.PACK_TYPE.UI_SHOP,
			PathDef.PACK_TYPE.UI_INFO_UPDATE,
			PathDef.PACK_TYPE.UI_ADVERTISEMENT,
			PathDef.PACK_TYPE.UI_MISSION
		};
		// addLoadPackTasks queues its tasks on _taskQ itself and does not fill _tmpTasks, so this
		// add passes whatever _tmpTasks holds, which is empty after the previous clear.
		if (this.addLoadPackTasks(this._tmpTasks, packTypes))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Loads the common player and enemy animation packs together in one task.
	/// </summary>
	private void entryLoadCommonAnim(FSMSystem fsm)
	{
		this.incStep();
		if (this.addLoadCommonAnimTasks(this._tmpTasks))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Starts loading the dungeon and battle sound, effect and model packs at low importance. None
	/// of the three tasks has an update delegate that checks whether these loads finished.
	/// </summary>
	private void entryBackLoadDungeonCommon(FSMSystem fsm)
	{
		this.incStep();
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();
		// Importance is LOW for both sets; dungeon requests get LOW0 and battle requests LOW2, so
		// the two differ only in request priority.
		NetworkRequest.PRIORITY priorityDungeon = NetworkRequest.PRIORITY.LOW0;
		NetworkRequest.PRIORITY priorityBattle = NetworkRequest.PRIORITY.LOW2;
		ResourceManager.IMPORTANCE importanceDungeon = ResourceManager.IMPORTANCE.LOW;
		ResourceManager.IMPORTANCE importanceBattle = ResourceManager.IMPORTANCE.LOW;
		Task.TaskInit onInit = delegate()
		{
			sm.loadAndRegisterPack(PathDef.PACK_TYPE.SE_INGAME_DUNGEON, null, null, importanceDungeon, priorityDungeon);
			sm.loadAndRegisterPack(PathDef.PACK_TYPE.SE_INGAME_BATTLE, null, null, importanceBattle, priorityBattle);
		};
		this._taskQ.add(new ITask[]
		{
			new Task(onInit, null, null)
		});
		Task.TaskInit onInit2 = delegate()
		{
			em.loadInDungeonPacks(importanceDungeon, priorityDungeon, false);
			em.loadBattlePacks(importanceBattle, priorityBattle, false);
		};
		this._taskQ.add(new ITask[]
		{
			new Task(onInit2, null, null)
		});
		// The model pack list is built at entry, while the load itself starts when the third task
		// inits.
		ResourceManagerExtension.PackTypeWithPostfix[] modelPacks = rm.createInDungeonStaticPacks();
		Task.TaskInit onInit3 = delegate()
		{
			rm.loadPacks(modelPacks, importanceDungeon, priorityDungeon, false);
		};
		this._taskQ.add(new ITask[]
		{
			new Task(onInit3, null, null)
		});
	}

	/// <summary>
	/// Requests every voice pack again at low priority with no callbacks. These loads never touch
	/// _voiceSaved, so WAIT_VOICE does not wait for them.
	/// </summary>
	private void entryBackSaveAllVoices(FSMSystem fsm)
	{
		this.incStep();
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		string[] voiceKeys = TitleStartTask.VOICE_PACKS_ALL;
		Task.TaskInit onInit = delegate()
		{
			foreach (string key in voiceKeys)
			{
				sm.loadAndSaveVoicePack(key, null, null, null, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.LOW0);
			}
		};
		this._taskQ.add(new ITask[]
		{
			new Task(onInit, null, null)
		});
	}

	/// <summary>
	/// For each scene in SectionManager.SCENE_PACKS that is not in IN_APP_SCENES, requests each of
	/// its packs at low priority. The pack is unloaded from the load's completion callback, so it
	/// is not kept loaded afterwards.
	/// </summary>
	private void entryBackDownloadAllUiPrefabs(FSMSystem fsm)
	{
		this.incStep();
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		System.Collections.Hashtable scenes = SectionManager.SCENE_PACKS;
		System.Collections.Hashtable inApps = SectionManager.IN_APP_SCENES;
		Task.TaskInit onInit = delegate()
		{
			foreach (object obj in scenes)
			{
				System.Collections.DictionaryEntry dictionaryEntry = (System.Collections.DictionaryEntry)obj;
				string key = dictionaryEntry.Key as string;
				if (!inApps.ContainsKey(key))
				{
					PathDef.PACK_TYPE[] array = dictionaryEntry.Value as PathDef.PACK_TYPE[];
					for (int j = 0; j < array.Length; j++)
					{
						PathDef.PACK_TYPE pack = array[j];
						IHandle h = null;
						// h is captured by the callback, so the callback unloads the very handle
						// this call returned.
						h = rm.loadPackAsync<UnityEngine.Object>(pack, delegate
						{
							if (rm == null)
							{
								return;
							}
							rm.unloadPack(h);
						}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.LOW0, false);
					}
				}
			}
		};
		this._taskQ.add(new ITask[]
		{
			new Task(onInit, null, null)
		});
	}

	/// <summary>
	/// Polls _voiceSaved until every entry is true. Only keys recorded by a save step take part.
	/// </summary>
	private void entryWaitVoice(FSMSystem fsm)
	{
		this.incStep();
		if (this.addWaitAllTrueTasks(this._tmpTasks, this._voiceSaved))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Same wait over _bgmSaved. In every mode that has it, it runs just before WAIT_VOICE.
	/// </summary>
	private void entryWaitBgm(FSMSystem fsm)
	{
		this.incStep();
		if (this.addWaitAllTrueTasks(this._tmpTasks, this._bgmSaved))
		{
			this._taskQ.add(this._tmpTasks);
			this._tmpTasks.Clear();
		}
	}

	/// <summary>
	/// Downloads the packs of the CharaMake scene one at a time at MIDDLE0 priority, each task
	/// waiting for isLoaded. A last task then unloads every handle collected.
	/// </summary>
	private void entryDownloadCharaMake(FSMSystem fsm)
	{
		this.incStep();
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		PathDef.PACK_TYPE[] packs = SectionManager.SCENE_PACKS["CharaMake"] as PathDef.PACK_TYPE[];
		// Handles are added as each pack task inits, so the closing task sees all of them.
		List<IHandle> hdls = new List<IHandle>();
		for (int i = 0; i < packs.Length; i++)
		{
			PathDef.PACK_TYPE pack = packs[i];
			// A fresh h and pack in each iteration keep each closure bound to its own pack and
			// handle.
			IHandle h = null;
			ITask[] tasks = new ITask[1];
			Task.TaskInit onInit = delegate()
			{
				h = rm.loadPackAsync<UnityEngine.Object>(pack, null, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.MIDDLE0, false);
				hdls.Add(h);
			};
			Task.TaskUpdate onUpdate = delegate()
			{
				TaskSystem.RESULT result;
				if (rm.isLoaded(h))
				{
					result = TaskSystem.RESULT.SUCCEED;
				}
				else
				{
					result = TaskSystem.RESULT.CONTINUE;
				}
				return result;
			};
			int num = 0;
			tasks[num] = new Task(onInit, onUpdate, null);
			this._taskQ.add(tasks);
		}
		// Queued after all pack tasks. Clearing hdls after unloading leaves no handle behind to be
		// unloaded again.
		Task.TaskInit onInit2 = delegate()
		{
			foreach (IHandle hdl in hdls)
			{
				rm.unloadPack(hdl);
			}
			hdls.Clear();
		};
		this._taskQ.add(new ITask[]
		{
			new Task(onInit2, null, null)
		});
	}

	/// <summary>
	/// Stops what is left in the queue, tells the caller through _failedCB, raises a generic
	/// ErrorManager error and moves on to END_TRIGGER. update then still reaches END and returns
	/// SUCCEED, so the result alone does not show the failure.
	/// </summary>
	private void entryFailed(FSMSystem fsm)
	{
		this._taskQ.forceEnd();
		if (this._failedCB != null)
		{
			this._failedCB();
		}
		ErrorManager instance = SingletonBase<ErrorManager>.getInstance();
		instance.error(ErrorManager.ERROR.OTHER, null);
		fsm.next();
	}

	/// <summary>
	/// Adds one task whose init builds one PullParam per requested type and pulls them all in a
	/// single DataManager call. The pull's progress goes straight to _progress, and the task ends
	/// once the completion callback has run. It always returns true.
	/// </summary>
	private bool addLoadMasterDataTasks(TaskSystem.Tasks tasks, params DataManager.TYPE[] datas)
	{
		bool isEnd = false;
		tasks.Add(new Task(delegate()
		{
			isEnd = false;
			List<DataManager.PullParam> list = new List<DataManager.PullParam>();
			foreach (DataManager.TYPE type in datas)
			{
				DataManager.PullParam pullParam = new DataManager.PullParam();
				pullParam.pullType = type;
				list.Add(pullParam);
			}
			SingletonBase<DataManager>.getInstance().pull(delegate(bool isSuccessed)
			{
				if (!isSuccessed)
				{
					this.setFailed(null, null);
				}
				isEnd = true;
			}, delegate(float v)
			{
				this._progress = v;
			}, list.ToArray());
		}, delegate()
		{
			TaskSystem.RESULT result;
			if (isEnd)
			{
				result = TaskSystem.RESULT.SUCCEED;
			}
			else
			{
				result = TaskSystem.RESULT.CONTINUE;
			}
			return result;
		}, null));
		return true;
	}

	/// <summary>
	/// Adds a polling task that counts the true values in flgs on each update and succeeds when all
	/// are true. A null table adds nothing and returns false, so the step passes as soon as
	/// execTaskQ finds the queue empty.
	/// </summary>
	private bool addWaitAllTrueTasks(TaskSystem.Tasks tasks, System.Collections.Hashtable flgs)
	{
		if (flgs == null)
		{
			return false;
		}
		tasks.Add(new Task(null, delegate()
		{
			int count = flgs.Count;
			// An empty table counts as done.
			if (count <= 0)
			{
				return TaskSystem.RESULT.SUCCEED;
			}
			int num = 0;
			foreach (object obj in flgs)
			{
				System.Collections.DictionaryEntry dictionaryEntry = (System.Collections.DictionaryEntry)obj;
				bool f = (bool)dictionaryEntry.Value;
				if (f)
				{
					num++;
				}
			}
			// Example: 3 of 4 flags true gives 0.75, and the task continues.
			this._progress = (float)num / (float)count;
			TaskSystem.RESULT result;
			if (num == count)
			{
				result = TaskSystem.RESULT.SUCCEED;
			}
			else
			{
				result = TaskSystem.RESULT.CONTINUE;
			}
			return result;
		}, null));
		return true;
	}

	/// <summary>
	/// One task starts a load and save for every key. isLoaded and loadProgs are local to this
	/// call, while isSaved is shared with the later wait step. The task succeeds once every pack
	/// has loaded; saving may still be running and shows only in isSaved. Either callback reporting
	/// failure marks the run failed.
	/// </summary>
	private bool addStartSaveVoiceTasks(TaskSystem.Tasks tasks, string[] voiceKeys, System.Collections.Hashtable isSaved)
	{
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		System.Collections.Hashtable isLoaded = new System.Collections.Hashtable();
		System.Collections.Hashtable loadProgs = new System.Collections.Hashtable();
		tasks.Add(new Task(delegate()
		{
			foreach (string text in voiceKeys)
			{
				// Each callback writes under its own key through this per-iteration copy.
				string tmp = text;
				loadProgs[tmp] = 0f;
				isLoaded[tmp] = false;
				// Set to false before the request so the wait step treats the key as pending until
				// its save callback fires.
				isSaved[tmp] = false;
				sm.loadAndSaveVoicePack(tmp, delegate(bool successed)
				{
					isLoaded[tmp] = true;
					if (!successed)
					{
						this.setFailed(null, null);
					}
				}, delegate(bool successed)
				{
					isSaved[tmp] = true;
					if (!successed)
					{
						this.setFailed(null, null);
					}
				}, delegate(float p)
				{
					loadProgs[tmp] = p;
				}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.HIGH);
			}
		}, delegate()
		{
			// Progress is the mean of the per-pack load progress: two packs at 0.5 and 1.0 give
			// 0.75.
			this._progress = 0f;
			foreach (object obj in loadProgs)
			{
				System.Collections.DictionaryEntry dictionaryEntry = (System.Collections.DictionaryEntry)obj;
				this._progress += (float)dictionaryEntry.Value;
			}
			this._progress /= (float)loadProgs.Count;
			// Success depends only on the load callbacks; a load that reported failure still
			// counts as loaded here.
			foreach (object obj2 in isLoaded)
			{
				System.Collections.DictionaryEntry dictionaryEntry2 = (System.Collections.DictionaryEntry)obj2;
				bool f = (bool)dictionaryEntry2.Value;
				if (!f)
				{
					return TaskSystem.RESULT.CONTINUE;
				}
			}
			return TaskSystem.RESULT.SUCCEED;
		}, null));
		return true;
	}

	/// <summary>
	/// Same shape as addStartSaveVoiceTasks, but keyed by SoundDef.BGM values and calling
	/// loadAndSaveBGM. Save completion is recorded in isSaved for WAIT_BGM.
	/// </summary>
	private bool addSaveBgmTasks(TaskSystem.Tasks tasks, SoundDef.BGM[] bgmKeys, System.Collections.Hashtable isSaved)
	{
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		System.Collections.Hashtable isLoaded = new System.Collections.Hashtable();
		System.Collections.Hashtable loadProgs = new System.Collections.Hashtable();
		tasks.Add(new Task(delegate()
		{
			foreach (SoundDef.BGM bgm in bgmKeys)
			{
				SoundDef.BGM tmp = bgm;
				loadProgs[tmp] = 0f;
				isLoaded[tmp] = false;
				isSaved[tmp] = false;
				sm.loadAndSaveBGM(tmp, delegate(bool successed)
				{
					isLoaded[tmp] = true;
					if (!successed)
					{
						this.setFailed(null, null);
					}
				}, delegate(bool successed)
				{
					isSaved[tmp] = true;
					if (!successed)
					{
						this.setFailed(null, null);
					}
				}, delegate(float p)
				{
					loadProgs[tmp] = p;
				}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.HIGH);
			}
		}, delegate()
		{
			this._progress = 0f;
			foreach (object obj in loadProgs)
			{
				System.Collections.DictionaryEntry dictionaryEntry = (System.Collections.DictionaryEntry)obj;
				this._progress += (float)dictionaryEntry.Value;
			}
			// Mean of every track's load progress; for example, ten tracks with five at 1.0 and
			// five at 0.0 give 0.5.
			this._progress /= (float)loadProgs.Count;
			foreach (object obj2 in isLoaded)
			{
				System.Collections.DictionaryEntry dictionaryEntry2 = (System.Collections.DictionaryEntry)obj2;
				bool f = (bool)dictionaryEntry2.Value;
				if (!f)
				{
					return TaskSystem.RESULT.CONTINUE;
				}
			}
			return TaskSystem.RESULT.SUCCEED;
		}, null));
		return true;
	}

	/// <summary>
	/// Adds one task that loads and registers the given sound pack at high priority. It feeds the
	/// pack's progress into _progress and finishes once the completion callback has run, whether
	/// the load failed or not.
	/// </summary>
	private bool addLoadSeTasks(TaskSystem.Tasks tasks, PathDef.PACK_TYPE se)
	{
		SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
		bool isEnd = false;
		tasks.Add(new Task(delegate()
		{
			isEnd = false;
			sm.loadAndRegisterPack(se, delegate(bool isSuccessed)
			{
				isEnd = true;
				if (!isSuccessed)
				{
					this.setFailed(null, null);
				}
			}, delegate(float p)
			{
				this._progress = p;
			}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.HIGH);
		}, delegate()
		{
			TaskSystem.RESULT result;
			if (isEnd)
			{
				result = TaskSystem.RESULT.SUCCEED;
			}
			else
			{
				result = TaskSystem.RESULT.CONTINUE;
			}
			return result;
		}, null));
		return true;
	}

	/// <summary>
	/// Queues one task per pack straight onto _taskQ rather than into tasks, so the packs load in
	/// sequence within the current step. Each task starts its load on init and polls it on update.
	/// It returns true.
	/// </summary>
	private bool addLoadPackTasks(TaskSystem.Tasks tasks, PathDef.PACK_TYPE[] packTypes)
	{
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// Reset at entry, before any of the queued tasks runs.
		this._progress = 0f;
		int pNum = packTypes.Length;
		for (int i = 0; i < pNum; i++)
		{
			IHandle h = null;
			PathDef.PACK_TYPE packType = packTypes[i];
			// index and packType are copied per iteration so each closure reports its own
			// position.
			int index = i;
			ITask[] array = new ITask[1];
			Task.TaskInit onInit = delegate()
			{
				h = rm.loadPackAsync<UnityEngine.Object>(packType, null, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.HIGH, false);
			};
			Task.TaskUpdate onUpdate = delegate()
			{
				// Progress of the whole batch: with 20 packs, the fifth (index 4) half loaded
				// gives (4 + 0.5) / 20 = 0.225.
				this._progress = ((float)index + rm.getProgress(h)) / (float)pNum;
				if (!rm.isLoaded(h))
				{
					return TaskSystem.RESULT.CONTINUE;
				}
				// Checked only after loading ends. A failed pack marks the run failed, but the
				// remaining packs are still attempted.
				if (rm.isFailed(h))
				{
					this.setFailed(null, null);
				}
				return TaskSystem.RESULT.SUCCEED;
			};
			int num = 0;
			array[num] = new Task(onInit, onUpdate, null);
			this._taskQ.add(array);
		}
		return true;
	}

	/// <summary>
	/// One task loads the player animation pack, with the "Common" argument, and the enemy
	/// animation pack side by side.
	/// </summary>
	private bool addLoadCommonAnimTasks(TaskSystem.Tasks tasks)
	{
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		IHandle hdlPlayer = null;
		IHandle hdlEnemy = null;
		tasks.Add(new Task(delegate()
		{
			hdlPlayer = rm.loadPackAsync<UnityEngine.Object>(PathDef.PACK_TYPE.ANIM_CHARA_PLAYER, "Common", null, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.HIGH, false);
			hdlEnemy = rm.loadPackAsync<UnityEngine.Object>(PathDef.PACK_TYPE.ANIM_CHARA_ENEMY, null, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.HIGH, false);
		}, delegate()
		{
			// Average of both handles: 0.4 and 0.8 give 0.6.
			this._progress = (rm.getProgress(hdlPlayer) + rm.getProgress(hdlEnemy)) * 0.5f;
			if (!rm.isLoaded(hdlPlayer) || !rm.isLoaded(hdlEnemy))
			{
				return TaskSystem.RESULT.CONTINUE;
			}
			// Failure is checked only once both packs have finished; it sets the flag rather than
			// stopping the task.
			if (rm.isFailed(hdlPlayer) || rm.isFailed(hdlEnemy))
			{
				this.setFailed(null, null);
			}
			return TaskSystem.RESULT.SUCCEED;
		}, null));
		return true;
	}
}
