/// <summary>
/// Runs a spectator view of a dungeon. It builds its own controller set and a state machine that
/// starts in LOADING, then shows an intro dialog once the camera settles on the dungeon centre.
/// During the question state it gathers live events, such as low-HP participants, into
/// `_liveEvents`. It shows them as navigator messages every `LIVE_DISP_TIME` seconds until the
/// server update interval has passed or a chosen answer is ready. At turn end it sends the update
/// (with the vote, if any) and stamps `_prevConnectTime`, which sets the next wait. If the player
/// has escaped or the dungeon is gone, it shows a closing dialog and `endPublicViewing` returns to
/// the world map.
/// </summary>
public class PublicViewingScene : GameMainScene {
	/// <summary>
	/// `addLiveTasks` walks these values from 0 up to `NUM`, so declaration order is display
	/// priority. `NUM` is only the count, and `NONE` has no entry in `LIVE_LOCALE`.
	/// </summary>
	public enum LIVE_EVENT {
		NONE = 0,
		OPEN_KEY,
		ELIMINATE,
		ENTRY,
		LOW_HP,
		BATTLE_ENEMY,
		USE_COOP,
		NUM,
	}
	/// <summary>
	/// Message template for each event kind; its `&lt;&lt;name&gt;&gt;` placeholder is replaced
	/// with one participant's name in `addLiveMessageTasks`.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<PublicViewingScene.LIVE_EVENT, LocaleDef.PUBLIC_VIEWING> LIVE_LOCALE = new System.Collections.Generic.Dictionary<PublicViewingScene.LIVE_EVENT, LocaleDef.PUBLIC_VIEWING> {
		{
			PublicViewingScene.LIVE_EVENT.OPEN_KEY,
			LocaleDef.PUBLIC_VIEWING.line_04_12
		},
		{
			PublicViewingScene.LIVE_EVENT.ELIMINATE,
			LocaleDef.PUBLIC_VIEWING.line_04_13
		},
		{
			PublicViewingScene.LIVE_EVENT.ENTRY,
			LocaleDef.PUBLIC_VIEWING.line_04_15
		},
		{
			PublicViewingScene.LIVE_EVENT.LOW_HP,
			LocaleDef.PUBLIC_VIEWING.line_04_16
		},
		{
			PublicViewingScene.LIVE_EVENT.BATTLE_ENEMY,
			LocaleDef.PUBLIC_VIEWING.line_04_14
		},
		{
			PublicViewingScene.LIVE_EVENT.USE_COOP,
			LocaleDef.PUBLIC_VIEWING.line_04_17
		}
	};
	/// <summary>
	/// Maximum number of event kinds shown on each display tick; the other kinds stay pending for
	/// later ticks.
	/// </summary>
	private int LIVE_DISP_NUM = 1;
	/// <summary>
	/// Seconds of `_elapsedTime` between display ticks in `executeQuestionProcess`.
	/// </summary>
	private float LIVE_DISP_TIME = 2f;
	/// <summary>
	/// A participant counts as low HP when hp/hpMax is at or below this, e.g. 25/100 = 0.25
	/// qualifies but 26/100 does not.
	/// </summary>
	private float LOW_HP_RATE = 0.25f;
	/// <summary>
	/// Pending participant names per event kind, with no duplicates within a kind. A kind is
	/// removed once shown, and everything is cleared on entering IDLE.
	/// </summary>
	private System.Collections.Generic.Dictionary<PublicViewingScene.LIVE_EVENT, System.Collections.Generic.List<string>> _liveEvents = new System.Collections.Generic.Dictionary<PublicViewingScene.LIVE_EVENT, System.Collections.Generic.List<string>>();
	/// <summary>
	/// Stamped by a task queued just before the turn-end update request. `entryQuestionProcess`
	/// subtracts the time since then from the server update interval.
	/// </summary>
	private System.DateTime _prevConnectTime = System.DateTime.MinValue;
	/// <summary>
	/// Nonzero while a question is being asked; `executeQuestionProcess` then waits for `_choiceNo`
	/// instead of the timer.
	/// </summary>
	private uint _questionNo;
	/// <summary>
	/// Nonzero once an answer is picked. Both numbers go to the server only when both are nonzero,
	/// and both reset to 0 after a successful update.
	/// </summary>
	private uint _choiceNo;
	/// <summary>
	/// Seconds left until the server update interval ends, computed when the question state is
	/// entered.
	/// </summary>
	private float _waitTime;
	private float _elapsedTime;
	/// <summary>
	/// `_elapsedTime` at the last live display; 0 means nothing has been shown yet in this question
	/// state.
	/// </summary>
	private float _prevLiveDispTime;
	public PublicViewingUnit pvUnitCtrl {
		get {
			// Index 0 holds the `PublicViewingUnit` because `createControllers` puts it first;
			// `as` gives null if that order changes.
			return base._controllers[0] as PublicViewingUnit;
		}
	}
	public PublicViewingCockpit pvCockpitCtrl {
		get {
			return base._cockpitCtrl as PublicViewingCockpit;
		}
	}
	public uint questionNo {
		get {
			return this._questionNo;
		}
		set {
			this._questionNo = value;
		}
	}
	public uint choiceNo {
		get {
			return this._choiceNo;
		}
		set {
			this._choiceNo = value;
		}
	}
	/// <summary>
	/// Controllers are initialised before `initFsm` because `initFsm` runs the LOADING state at
	/// once. The dungeon point id is reset to 0 before any camera or dialog work is queued.
	/// </summary>
	public override void onSceneStartAfterUiLoaded(AbstractSceneParam param) {
		base.onSceneStartProcess();
		base.initCameras();
		foreach (IGameMainController current in base._controllers) {
			current.init(this);
		}
		this.initFsm();
		base.playBgm();
		DataManager instance = SingletonBase<DataManager>.getInstance();
		instance.player.getMine().getCurrentPlayerCharacter().dungeon.pointId = 0u;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// Queued as a pair: pan toward the dungeon centre, then wait until the camera is fixed.
		// Only after that does the intro dialog queued below open.
		tasks.Add(new Task(delegate {
			this.cameraCtrl.setTarget(this.dungeonCtrl.dungeonCenter, 25000f, AbstractCameraController.Target.TYPE.LERP, default(float?));
		}, null, null));
		tasks.Add(this.cameraCtrl.createWaitCameraFixTask());
		this._gameTaskQ.add(tasks);
		this.pvUnitCtrl.pvRealCtrl.openRealPlayerMovedPoint();
		MasterDungeon m = instance.dungeon.get(this.unitCtrl.playerCtrl.chara.dungeon.dungeonId).m;
		MasterLocaleDriver masterLocale = instance.masterLocale;
		CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
		string msg = masterLocale.get(LocaleDef.PUBLIC_VIEWING.line_04_00).msg;
		// The title template's `<<dungeonName>>` is filled with the master dungeon name of the
		// dungeon the player character is in.
		msg = msg.Replace("<<dungeonName>>", m.name);
		commonDialogSingleButtonParam.titleLabel = msg;
		commonDialogSingleButtonParam.contentLabel = masterLocale.get(LocaleDef.PUBLIC_VIEWING.line_04_01).msg;
		commonDialogSingleButtonParam.button.label = masterLocale.get(LocaleDef.COMMON.line_11).msg;
		this._gameTaskQ.add(new GameMainWaitDialogTask(commonDialogSingleButtonParam, null, true, false));
		this._isInit = true;
	}
	/// <summary>
	/// Sets `_isMovingScene` and exits the dungeon locally, then has `SectionManager` send the exit
	/// request with the current dungeon and floor ids while moving to the world map. The playing
	/// dungeon is removed in the request's post-connect callback, and `initPlayerDungeon` runs in
	/// the move callback. The callbacks use the `character` captured here.
	/// </summary>
	public void endPublicViewing() {
		this._isMovingScene = true;
		DataManager instance = SingletonBase<DataManager>.getInstance();
		Player mine = instance.player.getMine();
		PlayerCharacter character = mine.getCurrentPlayerCharacter();
		this.unitCtrl.playerCtrl.exitDungeon();
		NetworkApiHeroDungeonPublicViewingExit networkApiHeroDungeonPublicViewingExit = new NetworkApiHeroDungeonPublicViewingExit();
		networkApiHeroDungeonPublicViewingExit.postConnectCallback = delegate(NetworkRequest request) {
			character.removePlayingCharacterDungeon();
		};
		networkApiHeroDungeonPublicViewingExit.dungeonId = character.dungeon.dungeonId;
		networkApiHeroDungeonPublicViewingExit.floorId = character.dungeon.floorId;
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToWorldMap(networkApiHeroDungeonPublicViewingExit, delegate {
			character.initPlayerDungeon();
		}, null, SectionManager.FADE_TYPE.CAPTURE, true);
	}
	/// <summary>
	/// Creates the name list for a kind on first use. A name already pending for that kind is
	/// ignored, so repeated LOW_HP checks add each participant once.
	/// </summary>
	public void addLiveEvent(PublicViewingScene.LIVE_EVENT eventType, string name) {
		if (!this._liveEvents.ContainsKey(eventType)) {
			this._liveEvents.Add(eventType, new System.Collections.Generic.List<string>());
		}
		if (this._liveEvents[eventType].Contains(name)) {
			return;
		}
		this._liveEvents[eventType].Add(name);
	}
	/// <summary>
	/// Maps every scene state to its entry, execute and exit delegates. Most states simply run the
	/// shared task queue. Loading, appear, question, turn end, goal check, continue, battle and
	/// reply have their own handlers. The machine is set to LOADING and executed once.
	/// </summary>
	protected override void initFsm() {
		FSMSystem sceneStateSeq = this._sceneStateSeq;
		System.Collections.Generic.Dictionary<GameMainScene.SCENE_STATE, FSMState> dictionary = new System.Collections.Generic.Dictionary<GameMainScene.SCENE_STATE, FSMState>();
		dictionary.Add(GameMainScene.SCENE_STATE.LOADING, new FSMState(new FSMState.FSMEntry(this.entryAllState), new FSMState.FSMExecute(this.executeLoading), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.LOADING2, new FSMState(new FSMState.FSMEntry(this.entryAllState), new FSMState.FSMExecute(this.executeLoading2), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.APPEAR, new FSMState(new FSMState.FSMEntry(this.entryAppear), new FSMState.FSMExecute(this.executeAppear), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.TURN_START, new FSMState(new FSMState.FSMEntry(this.entryTurnStart), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.HERITAGE_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryHeritageProcess), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.ENEMY_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryEnemyProcess), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.REAL_REPLY, new FSMState(new FSMState.FSMEntry(this.entryRealReply), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.REAL_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryRealProcess), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.ELI_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryEliProcess), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.QUESTION_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryQuestionProcess), new FSMState.FSMExecute(this.executeQuestionProcess), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.PLAYER_PRE_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryAllState), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.IDLE, new FSMState(new FSMState.FSMEntry(this.entryIdle), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.PLAYER_INPUT, new FSMState(new FSMState.FSMEntry(this.entryAllState), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.PLAYER_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryAllState), new FSMState.FSMExecute(this.executeTaskQ), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.TURN_END, new FSMState(new FSMState.FSMEntry(this.entryTurnEnd), new FSMState.FSMExecute(this.executeTurnEnd), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.CHECK_GOAL, new FSMState(new FSMState.FSMEntry(this.entryCheckGoal), new FSMState.FSMExecute(this.executeCheckGoal), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.CONTINUE, new FSMState(new FSMState.FSMEntry(this.entryContinue), new FSMState.FSMExecute(this.executeTaskQSimple), new FSMState.FSMExit(this.exitAllState)));
		dictionary.Add(GameMainScene.SCENE_STATE.BATTLE, new FSMState(new FSMState.FSMEntry(this.entryBattle), new FSMState.FSMExecute(this.executeBattle), new FSMState.FSMExit(this.exitBattle)));
		dictionary.Add(GameMainScene.SCENE_STATE.REPLY_PROCESS, new FSMState(new FSMState.FSMEntry(this.entryReplyProcess), new FSMState.FSMExecute(this.executeReplyProcess), new FSMState.FSMExit(this.exitAllState)));
		sceneStateSeq.init<GameMainScene.SCENE_STATE>(dictionary);
		this.setSceneState(GameMainScene.SCENE_STATE.LOADING);
		this._sceneStateSeq.execute();
	}
	/// <summary>
	/// The cockpit is found in the loaded scene (reused if already set); the rest are created here.
	/// The order must match the `CONTROLLER` enum, and the assert checks that the lengths match.
	/// </summary>
	protected override IGameMainController[] createControllers() {
		if (this._cockpitCtrl == null) {
			this._cockpitCtrl = (UnityEngine.Object.FindObjectOfType(typeof(PublicViewingCockpit)) as PublicViewingCockpit);
			Sys.assert(this._cockpitCtrl != null, "Cockpit controller is not found in PublicViewingScene.");
		}
		IGameMainController[] array = new IGameMainController[] {
			new PublicViewingUnit(),
			new GameMainDungeon(),
			new GameMainHeritage(),
			new GameMainCamera(),
			this._cockpitCtrl,
			new GameMainShadow()
		};
		Sys.assert((long)array.Length == (long)((ulong)EnumExtension.Length<GameMainScene.CONTROLLER>()), "Controllers length is invalid in PublicViewingScene.");
		return array;
	}
	/// <summary>
	/// Returns NONE, staying in LOADING, while any controller is still loading. Once all report
	/// finished, each gets `onLoaded`, the section opens and the machine advances.
	/// </summary>
	protected override FSMSystem.ACTION executeLoading(FSMSystem fsm) {
		this.executeAllState(fsm);
		foreach (IGameMainController current in base._controllers) {
			if (!current.isFinishedLoading()) {
				return FSMSystem.ACTION.NONE;
			}
		}
		foreach (IGameMainController controller in base._controllers) {
			controller.onLoaded();
		}
		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
		fsm.next();
		return FSMSystem.ACTION.EXECUTED;
	}
	/// <summary>
	/// A 0.5 s pause, then the visited-floor tasks, all run from the task queue.
	/// </summary>
	protected override void entryAppear(FSMSystem fsm) {
		this.entryAllState(fsm);
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		tasks.Add(new WaitTimeTask(0.5f, null));
		this.addVisitedFloorTasks(tasks);
		this._gameTaskQ.add(tasks);
	}
	/// <summary>
	/// Frees unused resources and advances at once, without queuing tasks.
	/// </summary>
	protected override void entryTurnStart(FSMSystem fsm) {
		this.entryAllState(fsm);
		SingletonBaseWithGameObject<ResourceManager>.getInstance().unloadUnusedResources(null);
		fsm.next();
	}
	/// <summary>
	/// After the base step, takes the group's finished action logs. It queues one dialog per log
	/// whose character can be found, with `&lt;&lt;charaname&gt;&gt;` filled in; `num` counts those
	/// dialogs.
	/// </summary>
	protected override void entryRealProcess(FSMSystem fsm) {
		base.entryRealProcess(fsm);
		DataManager instance = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver masterLocale = instance.masterLocale;
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		PlayerCharacter chara = this.unitCtrl.playerCtrl.chara;
		DungeonGroup group = this.dungeonCtrl.dungeon.getGroup(chara.dungeon.groupId);
		System.Collections.Generic.SortedList<uint, DungeonActionLog> sortedList = group.popFinishActionLogs(string.Empty);
		PlayerDriver player = instance.player;
		int num = 0;
		foreach (DungeonActionLog current in sortedList.Values) {
			AbstractCharacter abstractCharacter = player.get(current.characterCode).findCharacterByCode(current.characterCode);
			if (abstractCharacter != null) {
				CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
				commonDialogSingleButtonParam.titleLabel = masterLocale.get(LocaleDef.HERO.line_26).msg;
				string msg = masterLocale.get(LocaleDef.HERO.line_27).msg;
				msg = msg.Replace("<<charaname>>", abstractCharacter.name);
				commonDialogSingleButtonParam.contentLabel = msg;
				commonDialogSingleButtonParam.button.label = masterLocale.get(LocaleDef.COMMON.line_11).msg;
				tasks.Add(new GameMainWaitDialogTask(commonDialogSingleButtonParam, null, true, false));
				num++;
			}
		}
		CharacterDungeon characterDungeon = chara.getCharacterDungeon(chara.dungeon.dungeonId);
		// The reward dialog is added only if this character has voted on at least one question, at
		// least one finish dialog was queued, and the reward has not been seen. `onEnd` sets
		// `lookedReward`, so it shows only once.
		if (characterDungeon.getQuestionVotes().Count > 0 && num > 0 && !chara.heroDungeonEntry.lookedReward) {
			CommonDialogSingleButtonParam rewardDialogParam = new CommonDialogSingleButtonParam();
			rewardDialogParam.titleLabel = masterLocale.get(LocaleDef.HERO.line_34).msg;
			rewardDialogParam.contentLabel = masterLocale.get(LocaleDef.HERO.line_35).msg;
			rewardDialogParam.button.label = masterLocale.get(LocaleDef.COMMON.line_11).msg;
			rewardDialogParam.onEnd = delegate {
				chara.heroDungeonEntry.lookedReward = true;
			};
			tasks.Add(new GameMainWaitDialogTask(rewardDialogParam, null, true, false));
		}
		this._gameTaskQ.add(tasks);
	}
	/// <summary>
	/// Returns false without acting on the clicked character.
	/// </summary>
	public override bool onClickRealPCCell(RealPlayerCharacter chara) {
		return false;
	}
	/// <summary>
	/// Records low-HP live events and sets the timers for `executeQuestionProcess`. It then queues
	/// tasks in this order: camera pull-back, input enable, cockpit pre-process tasks, the base
	/// question step, and cockpit post-process tasks.
	/// </summary>
	protected override void entryQuestionProcess(FSMSystem fsm) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		System.Collections.Generic.List<ISceneUnit> units = this.unitCtrl.realCtrl.getUnits();
		foreach (ISceneUnit current in units) {
			GameMainRealPlayerUnit gameMainRealPlayerUnit = current as GameMainRealPlayerUnit;
			if (gameMainRealPlayerUnit != null) {
				// Units with hpMax 0 are skipped, which avoids dividing by zero.
				if (gameMainRealPlayerUnit.chara.hpMax != 0u) {
					float num = (float)gameMainRealPlayerUnit.chara.hp / (float)gameMainRealPlayerUnit.chara.hpMax;
					if (num <= this.LOW_HP_RATE) {
						this.addLiveEvent(PublicViewingScene.LIVE_EVENT.LOW_HP, gameMainRealPlayerUnit.chara.name);
					}
				}
			}
		}
		DataManager instance = SingletonBase<DataManager>.getInstance();
		PlayerCharacter character = instance.player.getMine().getCurrentPlayerCharacter();
		HeroDungeon heroDungeon = instance.dungeon.get(character.dungeon.dungeonId).heroDungeon;
		System.TimeSpan timeSpan = SingletonBaseWithGameObject<TimeManager>.getInstance().now() - this._prevConnectTime;
		// E.g. an updateTime of 30 with 12 s since the last update request gives a wait of 18 s.
		// The wait can be 0 or negative if the request was long ago.
		this._waitTime = (float)((int)heroDungeon.updateTime - (int)timeSpan.TotalSeconds);
		this._elapsedTime = 0f;
		this._prevLiveDispTime = 0f;
		tasks.Add(new Task(delegate {
			this.cameraCtrl.setTarget(this.dungeonCtrl.dungeonCenter, GameMainCamera.CAMERA_DISTANCE_TYPE.FAR, AbstractCameraController.Target.TYPE.LERP, default(float?));
		}, null, null));
		tasks.Add(new Task(delegate {
			this.cameraCtrl.isAllowedInput = true;
		}, null, null));
		this.pvCockpitCtrl.addQuestionPreProcessTasks(tasks);
		this._gameTaskQ.add(tasks);
		base.entryQuestionProcess(fsm);
		tasks.Clear();
		this.pvCockpitCtrl.addQuestionPostProcessTasks(tasks);
		this._gameTaskQ.add(tasks);
	}
	/// <summary>
	/// `_elapsedTime` grows before the overlay check, so time keeps counting while an overlay
	/// blocks the task queue. Nothing else happens until the queue is empty.
	/// </summary>
	protected FSMSystem.ACTION executeQuestionProcess(FSMSystem fsm) {
		this.executeAllState(fsm);
		this._elapsedTime += UnityEngine.Time.deltaTime;
		OverlayManager instance = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		if (instance.isDispAnyOverLay()) {
			return FSMSystem.ACTION.NONE;
		}
		this._gameTaskQ.execute();
		if (!this._gameTaskQ.isEmpty) {
			return FSMSystem.ACTION.NONE;
		}
		// Once a question is shown, the timer no longer ends the state; it advances only after a
		// choice is set.
		if (this._questionNo > 0u) {
			if (this._choiceNo > 0u) {
				fsm.next();
			}
			return FSMSystem.ACTION.NONE;
		}
		// Requires at least one display tick, so even with a wait of 0 or less the state lasts
		// until the first tick at 2 s of elapsed time.
		if (this._elapsedTime >= this._waitTime && this._prevLiveDispTime != 0f) {
			fsm.next();
			return FSMSystem.ACTION.NONE;
		}
		// E.g. with a 2 s interval, a tick at an elapsed time of 2.1 sets the last tick to 2.1,
		// and the next comes at 4.1 or later. A tick counts even when there are no pending events
		// to show.
		float num = this._elapsedTime - this._prevLiveDispTime;
		if (num >= this.LIVE_DISP_TIME) {
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			this.addLiveTasks(tasks, this.LIVE_DISP_NUM);
			this._gameTaskQ.add(tasks);
			this._prevLiveDispTime = this._elapsedTime;
		}
		return FSMSystem.ACTION.NONE;
	}
	/// <summary>
	/// Drops all pending live events. While the player is still inside and the dungeon is present,
	/// it queues a task that reports EXECUTING until the cockpit's queue is empty.
	/// </summary>
	protected override void entryIdle(FSMSystem fsm) {
		this.entryAllState(fsm);
		this._liveEvents.Clear();
		DataManager instance = SingletonBase<DataManager>.getInstance();
		PlayerCharacter character = instance.player.getMine().getCurrentPlayerCharacter();
		if (!character.playerDungeon.isEscapeFromServer && this.dungeonCtrl.dungeon.isAppear) {
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			tasks.Add(new Task(null, delegate {
				return (!this.pvCockpitCtrl.isEmptyTaskQ()) ? TaskSystem.RESULT.EXECUTING : TaskSystem.RESULT.FINISHED;
			}, null));
			this._gameTaskQ.add(tasks);
		}
	}
	/// <summary>
	/// Queues the dungeon turn-progress tasks and updates elimination state. It then either sends
	/// the periodic update or, if the player escaped or the dungeon is gone, shows the end dialog
	/// and leaves via `endPublicViewing`.
	/// </summary>
	protected override void entryTurnEnd(FSMSystem fsm) {
		this.entryAllState(fsm);
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		this.dungeonCtrl.addProgressTurnTasks(tasks);
		this._gameTaskQ.add(tasks.ToArray());
		this.unitCtrl.eliCtrl.updateByTurnEnd();
		DataManager instance = SingletonBase<DataManager>.getInstance();
		PlayerCharacter character = instance.player.getMine().getCurrentPlayerCharacter();
		if (!character.playerDungeon.isEscapeFromServer && this.dungeonCtrl.dungeon.isAppear) {
			NetworkApiHeroDungeonPublicViewingUpdate networkApiHeroDungeonPublicViewingUpdate = new NetworkApiHeroDungeonPublicViewingUpdate();
			// The vote goes only with a complete question/answer pair. On success it is stored,
			// its result is set to false, both numbers reset, and a local save is queued.
			if (this._questionNo > 0u && this._choiceNo > 0u) {
				networkApiHeroDungeonPublicViewingUpdate.questionNo = this._questionNo;
				networkApiHeroDungeonPublicViewingUpdate.choiceNo = this._choiceNo;
				networkApiHeroDungeonPublicViewingUpdate.successConnectCallback = delegate(NetworkRequest req, NetworkResponse res) {
					CharacterDungeon characterDungeon = character.getCharacterDungeon(character.dungeon.dungeonId);
					characterDungeon.addQuestionVote(this._questionNo, this._choiceNo);
					characterDungeon.setQuestionResult(this._questionNo, false);
					this._questionNo = 0u;
					this._choiceNo = 0u;
					this._gameTaskQ.add(new LocalSaveTask(new ITask[0]));
				};
			}
			// Queued ahead of the request, so the connect time is taken when the request starts,
			// not when it answers.
			this._gameTaskQ.add(new Task(delegate {
				this._prevConnectTime = SingletonBaseWithGameObject<TimeManager>.getInstance().now();
			}, null, null));
			this._gameTaskQ.add(new NetworkApiTask(networkApiHeroDungeonPublicViewingUpdate, new ITask[0]));
			return;
		}
		MasterLocaleDriver masterLocale = instance.masterLocale;
		CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
		commonDialogSingleButtonParam.titleLabel = masterLocale.get(LocaleDef.HERO.line_20).msg;
		// The content template's `<<dungeon>>` is filled with the name of the dungeon being
		// viewed.
		commonDialogSingleButtonParam.contentLabel = masterLocale.get(LocaleDef.HERO.line_21).msg.Replace("<<dungeon>>", instance.dungeon.get(character.dungeon.dungeonId).m.name);
		commonDialogSingleButtonParam.button.label = masterLocale.get(LocaleDef.COMMON.line_11).msg;
		this._gameTaskQ.add(new GameMainWaitDialogTask(commonDialogSingleButtonParam, null, true, false));
		this._gameTaskQ.add(new Task(delegate {
			this.endPublicViewing();
		}, null, null));
	}
	/// <summary>
	/// Runs only the common entry step; no goal check is added here.
	/// </summary>
	protected override void entryCheckGoal(FSMSystem fsm) {
		this.entryAllState(fsm);
	}
	/// <summary>
	/// Goes through kinds in enum order. For each pending kind it queues its message and a 0.2 s
	/// wait, and stops after `num` kinds. Shown kinds are then removed with all their names, even
	/// if `addLiveMessageTasks` queued nothing for them. Always returns true.
	/// </summary>
	private bool addLiveTasks(TaskSystem.Tasks tasks, int num = 2147483647) {
		int shownCount = 0;
		System.Collections.Generic.List<PublicViewingScene.LIVE_EVENT> list = new System.Collections.Generic.List<PublicViewingScene.LIVE_EVENT>();
		for (int i = 0; i < (int)PublicViewingScene.LIVE_EVENT.NUM; i++) {
			PublicViewingScene.LIVE_EVENT liveEvent = (PublicViewingScene.LIVE_EVENT)i;
			if (this._liveEvents.ContainsKey(liveEvent)) {
				this.addLiveMessageTasks(tasks, liveEvent, this._liveEvents[liveEvent]);
				tasks.Add(new WaitTimeTask(0.2f, null));
				list.Add(liveEvent);
				shownCount++;
				if (shownCount >= num) {
					break;
				}
			}
		}
		foreach (PublicViewingScene.LIVE_EVENT current in list) {
			this._liveEvents.Remove(current);
		}
		return true;
	}
	/// <summary>
	/// Returns false, queuing nothing, if the kind has no template or no names. Otherwise it picks
	/// one name at random; `Range` with ints excludes the upper bound, so 3 names give index 0, 1
	/// or 2. The other names are dropped when the caller removes the kind.
	/// </summary>
	private bool addLiveMessageTasks(TaskSystem.Tasks tasks, PublicViewingScene.LIVE_EVENT eventType, System.Collections.Generic.List<string> names) {
		if (!PublicViewingScene.LIVE_LOCALE.ContainsKey(eventType)) {
			return false;
		}
		if (names.Count <= 0) {
			return false;
		}
		DataManager instance = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver masterLocale = instance.masterLocale;
		MasterExRanker masterExRanker = instance.masterExRanker.get(3u);
		MessageWindowParam messageWindowParam = new MessageWindowParam();
		MessageParam messageParam = new MessageParam();
		// The speaker name comes from the ranker master entry fetched above, paired with a fixed
		// face sprite.
		messageParam.name = masterExRanker.name;
		int index = UnityEngine.Random.Range(0, names.Count);
		string text = names[index];
		messageParam.contentString = masterLocale.get(PublicViewingScene.LIVE_LOCALE[eventType]).msg.Replace("<<name>>", text);
		messageParam.faceSpriteName = "ex_03_navi_00";
		messageWindowParam.messageParamQueue.Enqueue(messageParam);
		messageWindowParam.turnEnabled = true;
		tasks.Add(new GameMainWaitDialogTask(messageWindowParam, null, true));
		return true;
	}
}
