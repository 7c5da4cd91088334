/*
 * Drives one other real player's avatar in the dungeon scene by replaying that player's action
 * logs as queued animation tasks. Callers feed logs through addActLogs, then pick a phase with a
 * start method, which only sets the next state of the private TaskFSM; update runs the FSM, and
 * each exec method builds a TaskSystem.Tasks list and picks a follow-up state (mostly END, or EXIT
 * then DELETE when dying). The model, icon, current dungeon point and reply route are shared
 * between the exec methods and the task lambdas, which read them when the tasks run rather than
 * when they are built. Static helpers extract the last move logs and rebuild a card and its
 * targets from a coop log option.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMainRealPlayerUnit : AbstractPlayerController
{
	/// <summary>
	/// Offset from the local player's position where this avatar stands during an info exchange;
	/// addExchangeInfoTasks also turns it to face the player.
	/// </summary>
	public static readonly Vector3 INFO_EXCHANGE_OFFSET = new Vector3(-56, 0, -70);
	private const string ICON_REPLY_WINDOW = "IconReplyWindow";

	/// <summary>
	/// Both bounds are equal, so the Random.Range in addMoveTasksOneRoute always yields a walk
	/// speed of 4000.
	/// </summary>
	protected const float MOVE_SPEED_MIN = 4000;
	protected const float MOVE_SPEED_MAX = 4000;

	/// <summary>
	/// Reply route geometry: the avatar appears REPLY_VEC_DIST along a connection from the local
	/// player's point and stops REPLY_APPROACH_R short of that point.
	/// </summary>
	private const float REPLY_APPROACH_R = 150;
	private const float REPLY_ROTATE_SPEED = 20;
	private const float REPLY_VEC_DIST = 650;

	private const float APPEAR_FADE_TIME = 0.1f;
	private const float VANISH_FADE_TIME = 0.1f;
	private const float WALK_SPPED = 400;

	private const float REENTRY_FADE_TIME = 0.2f;
	/// <summary>
	/// How many of the newest move and coop logs get full playback; older ones only update data.
	/// </summary>
	private const int ACT_LOG_MOVE_PRO_COUNT = 1;
	private const int ACT_LOG_COOP_PRO_COUNT = 1;

	/// <summary>
	/// Cap on the local player's luckMax when reply bonuses are added in addReplyTasks.
	/// </summary>
	public const uint LUCK_MAX_UPPER_LIMIT = 999;

	/// <summary>
	/// IDLE, END and DELETE have no exec handler, so the FSM does nothing while in them; isIdle,
	/// isEnd and isDel read these states.
	/// </summary>
	private enum STATE
	{
		IDLE,
		ENTRY,
		PLAY,
		EVENT,
		USE_CARD,
		REPLY,
		DYING,
		EXIT,
		END,
		DELETE,
	}

	private static readonly CharacterModel.RESOURCE[] RESOURCES =
	{
		CharacterModel.RESOURCE.AVATAR,
		CharacterModel.RESOURCE.ANIM,
		CharacterModel.RESOURCE.L_GUN,
		CharacterModel.RESOURCE.SHADOW,
	};

	protected GameMainScene _game;
	private TaskFSM _taskFsm = new TaskFSM();
	private CockpitIconRealPlayer _icon;
	private Vector3 _prevPos = Vector3.zero;
	private GameMainDungeonPoint _point;
	private CharacterDungeonFloor _floor;
	private IHandle _repWndHdl;
	/// <summary>
	/// Two points set by startReply: index 0 is the far point where the avatar appears and later
	/// leaves from, index 1 is the point next to the local player where it stops.
	/// </summary>
	private List<Vector3> _replyRoute = new List<Vector3>();
	/// <summary>
	/// True when startReply found a connection, so addReplyTasks walks the route; false makes it
	/// warp instead.
	/// </summary>
	private bool _replyExistsConnect;
	/// <summary>
	/// Buffers filled by addActLogs and emptied by execPlay and execUseCard, keyed by logId so a
	/// log arriving twice is stored once.
	/// </summary>
	private DungeonGroup.SortedDungeonActLogs _moveLogs = new DungeonGroup.SortedDungeonActLogs();
	private DungeonGroup.SortedDungeonActLogs _coopLogs = new DungeonGroup.SortedDungeonActLogs();
	/// <summary>
	/// Highest logId accepted by addActLogs, or the snapshot's last log id after setSnapInfo.
	/// </summary>
	private uint _latestLogId;

	public RealPlayerCharacter chara { get { return unit as RealPlayerCharacter; } }
	public bool isIdle { get { return _taskFsm.getCurState<STATE>() == STATE.IDLE; } }
	public bool isEnd { get { return _taskFsm.getCurState<STATE>() == STATE.END; } }
	public bool isDel { get { return _taskFsm.getCurState<STATE>() == STATE.DELETE; } }
	public CockpitIconRealPlayer icon { get { return _icon; } }

	public Vector3 replyIconPos
	{
		get
		{
			Sys.assert(_icon != null, "icon is null.");
			return _icon.replyIconPos;
		}
	}

	public uint latestLogId { get { return _latestLogId; } }

	/// <summary>
	/// The base gets no model source here; the dungeon floor comes from the local player's current
	/// character, and later reply registration in addEnableReplyTasks relies on it.
	/// </summary>
	public GameMainRealPlayerUnit(RealPlayerCharacter chara, GameMainScene gameMainScene) : base(null, chara)
	{
		_taskFsm.init(new Dictionary<STATE, FSMState>()
		{
			{ STATE.IDLE, null },
			{ STATE.ENTRY, new FSMState(null, execEntry, null) },
			{ STATE.PLAY, new FSMState(null, execPlay, null) },
			{ STATE.EVENT, new FSMState(null, execEvent, null) },
			{ STATE.USE_CARD, new FSMState(null, execUseCard, null) },
			{ STATE.REPLY, new FSMState(null, execReply, null) },
			{ STATE.DYING, new FSMState(null, execDying, null) },
			{ STATE.EXIT, new FSMState(null, execExit, null) },
			{ STATE.END, null },
			{ STATE.DELETE, null },
		});
		_game = gameMainScene;

		var dManager = SingletonBase<DataManager>.getInstance();

		_floor = dManager.player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();
		Sys.assert(_floor != null, "_floor is null.");
	}

    #region tasks
	/// <summary>
	/// With needCheck true, first keeps only USE_MOVE logs; false uses the given collection as is.
	/// It then returns the last ACT_LOG_MOVE_PRO_COUNT entries in enumeration order, e.g. with 5
	/// move logs and a count of 1 the loop skips 4 and returns only the fifth.
	/// </summary>
	public static DungeonGroup.SortedDungeonActLogs getPlayMoveLogs(DungeonGroup.SortedDungeonActLogs logs, bool needCheck = true)
	{
		DungeonGroup.SortedDungeonActLogs moveLogs = new DungeonGroup.SortedDungeonActLogs();
		if (needCheck)
		{
			foreach (var pair in logs)
			{
				var log = pair.Value;
				if (log.deltaData.type != DungeonActionLog.DeltaData.TYPE.USE_MOVE) { continue; }
				moveLogs.Add(log.logId, log);
			}
		}
		else
		{
			moveLogs = logs;
		}

		DungeonGroup.SortedDungeonActLogs playMoveLogs = new DungeonGroup.SortedDungeonActLogs();
		var moveLogCount = moveLogs.Count;
		if (moveLogCount <= 0) { return playMoveLogs; }

		// ACT_LOG_MOVE_PRO_CONTの個数だけ、一番最後のmove logを取得する
		var moveLogEnum = moveLogs.GetEnumerator();
		// Advances past the older entries; Mathf.Min keeps the skip count at zero when there are
		// fewer logs than the count.
		for (var i = 0; i < moveLogCount - Mathf.Min(moveLogCount, ACT_LOG_MOVE_PRO_COUNT); ++i) { moveLogEnum.MoveNext(); }
		while (moveLogEnum.MoveNext())
		{
			var logId = moveLogEnum.Current.Key;
			var log = moveLogEnum.Current.Value;
			playMoveLogs.Add(logId, log);
		}

		return playMoveLogs;
	}

	/// <summary>
	/// Both outputs stay null for a null or invalid option, which addCoopTasksByLog treats as a
	/// failed log. A character code resolves to the local player or a real player, an enemy appear
	/// id is looked up as both enemy and eliminator so either or both can be added, and unresolved
	/// ids are dropped.
	/// </summary>
	public static void createCardInfoByLogOption(out Card card, out CardFunc.Target target, GameMainScene scene, DungeonActionLog.DeltaData.CoopCardOption option)
	{
		card = null;
		target = null;

		if (option == null) { return; }
		if (option.isInvalid) { return; }

		var pCtrl = scene.unitCtrl.playerCtrl;
		var rCtrl = scene.unitCtrl.realCtrl;
		var eCtrl = scene.unitCtrl.enemyCtrl;
		var eliCtrl = scene.unitCtrl.eliCtrl;
		var dCtrl = scene.dungeonCtrl;
		var mCardDr = SingletonBase<DataManager>.getInstance().masterCard;

		var targetUnits = new List<ISceneUnit>();
		option.targetCharaCodes.ForEach((string charaCode) =>
		{
			if (pCtrl.chara.characterCode.Equals(charaCode))
			{
				targetUnits.Add(pCtrl);
			}
			else
			{
				var unit = rCtrl.getRealPlayer(charaCode);
				if (unit != null) { targetUnits.Add(unit); }
			}
		});

		option.targetEnemyAppearIds.ForEach((uint eAppearId) =>
		{
			var unit = eCtrl.getEnemy(eAppearId);
			var eliUnit = eliCtrl.getEliminator(eAppearId);
			if (unit != null) { targetUnits.Add(unit); }
			if (eliUnit != null) { targetUnits.Add(eliUnit); }
		});

		var targetPoints = new List<GameMainDungeonPoint>();
		option.targetPointIds.ForEach((uint pointId) =>
		{
			var point = dCtrl.getPoint(pointId);
			if (point == null) { return; }
			targetPoints.Add(point);
		});

		target = new CardFunc.Target(targetPoints, targetUnits, null, null);

		var m = mCardDr.get(option.cardId);
		// The card is rebuilt with uid 0 and the logged random values so its effects can be
		// replayed with the same values.
		card = CardFactory.create(0, m, option.randValues.ToArray());
	}

	/// <summary>
	/// Only USE_MOVE and USE_COOP logs are stored; other types return early and leave latestLogId
	/// unchanged, while a duplicate logId is not stored again but can still raise latestLogId.
	/// </summary>
	public void addActLogs(DungeonActionLog log)
	{
		if (log == null) { return; }

		switch (log.deltaData.type)
		{
			case DungeonActionLog.DeltaData.TYPE.USE_MOVE:
				if (_moveLogs.ContainsKey(log.logId)) { break; }
				_moveLogs.Add(log.logId, log);
				break;

			case DungeonActionLog.DeltaData.TYPE.USE_COOP:
				if (_coopLogs.ContainsKey(log.logId)) { break; }
				_coopLogs.Add(log.logId, log);
				break;

			default:
				return;
		}
		if (_latestLogId < log.logId) { _latestLogId = log.logId; }
	}

	public override void destroy()
	{
		base.destroy();
		destroyModel();
	}

	public void startEntry()
	{
		start(STATE.ENTRY);
	}

	public void startExit()
	{
		start(STATE.EXIT);
	}

	public void startPlay()
	{
		start(STATE.PLAY);
	}

	public void startEvent()
	{
		start(STATE.EVENT);
	}

	public void startCoop()
	{
		start(STATE.USE_CARD);
	}

	public void startDead()
	{
		start(STATE.DYING);
	}

	/// <summary>
	/// Builds the two-point reply route around the local player's current point before entering
	/// REPLY. Example with the point at the origin and a connection dir of (1,0,0): the appear
	/// point is (650,0,0) and the stop point is 0 - (-1,0,0)*150 = (150,0,0).
	/// </summary>
	public void startReply()
	{
		_replyRoute.Clear();

		var plPlayer = _game.unitCtrl.playerCtrl;
		var dCtrl = _game.dungeonCtrl;
		var point = dCtrl.getPoint(plPlayer.chara.dungeon.pointId);
		var pos = point.data.data.pos;
		var connCount = point.data.data.connectionCount;
		// The int overload of Random.Range excludes the upper bound, so idx is a valid index when
		// connCount is positive.
		var idx = UnityEngine.Random.Range(0, connCount);
		var conn = point.data.data.getConnection(idx);
		if (conn != null)
		{
			var endPos = conn.dir * REPLY_VEC_DIST + pos;
			_replyRoute.Add(endPos);

			var arrivePos = pos - (pos - endPos).normalized * REPLY_APPROACH_R;
			_replyRoute.Add(arrivePos);

			_replyExistsConnect = true;
		}
		else
		{
			var endPos = Vector3.right * REPLY_VEC_DIST + pos;
			_replyRoute.Add(endPos);

			var rad = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
			var arrivePos = new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad)) * REPLY_APPROACH_R + pos;
			_replyRoute.Add(arrivePos);

			_replyExistsConnect = false;
		}

		start(STATE.REPLY);
	}

	/// <summary>
	/// Does nothing once deleted; otherwise requests IDLE and runs one update so the FSM switches
	/// right away instead of on the next frame.
	/// </summary>
	public void reset()
	{
		if (isDel) { return; }

		start(STATE.IDLE);
		update();
	}

	/// <summary>
	/// Removes this character from its point's real-player list before the model and icon are
	/// destroyed, so the point no longer counts it.
	/// </summary>
	public void exitImmediately()
	{
		if (_point != null)
		{
			_point.delRealPlayer(chara.characterCode);
			_point = null;
		}

		destroyModel();
	}

	/// <summary>
	/// Resets the animator speed to zero so a teleport is not read as fast movement by
	/// updateAnimParam.
	/// </summary>
	public void setPos(DungeonPointModel.IPlayerPos pos)
	{
		if (_model == null) { return; }
		_model.setPos(pos);
		setSpeedSqr(0);
	}

	public override void update()
	{
		_taskFsm.execute();
		updateAnimParam();
	}

	public void alwaysUpdate()
	{
		updateShadow();
	}

	/// <summary>
	/// Snaps the object back to its point's position before turning on battle mode.
	/// </summary>
	public virtual void startBattleEff()
	{
		if (obj == null) { return; }

		obj.transform.position = _point.data.data.pos;
		setBattle(true);
	}

	public void endBattleEff()
	{
		setBattle(false);
	}

	/// <summary>
	/// Returns false without adding anything when the local player has no object; the position is
	/// taken now, so later player movement does not change where this avatar stands.
	/// </summary>
	public bool addExchangeInfoTasks(TaskSystem.Tasks tasks)
	{
		var playerObj = _game.unitCtrl.playerCtrl.obj;
		if (playerObj == null) { return false; }

		var playerPos = playerObj.transform.position;


		tasks.Add(new Task(
			() =>
			{
				obj.transform.position = playerPos + INFO_EXCHANGE_OFFSET;
				var diff = playerPos - obj.transform.position;

				var quat = Quaternion.LookRotation(diff);
				obj.transform.rotation = quat;
			}
		));

		addActTasks(tasks, FLAGED_ANIM.IDLE, 0f);

		tasks.Add(new Task(
			() =>
			{
				if (_model != null) { _model.root.SetActive(true); }
			}
		));

		return true;
	}

	/// <summary>
	/// Fades the model in first, then shows the icon and waits for its name start animation; a
	/// missing icon makes that task finish at once.
	/// </summary>
	public bool addAppearTasks(ITaskHolder tasks)
	{
		// モデルを出現させる
		tasks.add(new GameMainFadeAlphaTask(_model, 0, 1, APPEAR_FADE_TIME));

		// アイコンを出現させる
		tasks.add(new Task(
			() =>
			{
				if (_icon == null) { return; }
				_icon.disp();
			},
			() =>
			{
				if (_icon == null) { return TaskSystem.RESULT.SUCCEED; }
				if (_icon.isNameMtpPlayingStartEnded()) { return TaskSystem.RESULT.SUCCEED; }
				return TaskSystem.RESULT.UPDATING;
			}
		));

		return true;
	}

	/// <summary>
	/// Runs in reverse of addAppearTasks: the icon hides and its end animation finishes before the
	/// model fades out.
	/// </summary>
	public bool addVanishTasks(ITaskHolder tasks)
	{
		// アイコンを消滅させる
		tasks.add(new Task(
			() =>
			{
				if (_icon == null) { return; }
				_icon.undisp();
			},
			() =>
			{
				if (_icon == null) { return TaskSystem.RESULT.SUCCEED; }
				if (_icon.isNameMtpPlayingEndEnded()) { return TaskSystem.RESULT.SUCCEED; }
				return TaskSystem.RESULT.UPDATING;
			}
		));

		// モデルを消滅させる
		tasks.add(new GameMainFadeAlphaTask(_model, 1, 0, VANISH_FADE_TIME));

		return true;
	}

	public bool addModelAndIconEnableTasks(TaskSystem.Tasks tasks, bool enable)
	{
		tasks.Add(new Task(
			() =>
			{
				if (_icon != null) { _icon.gameObject.SetActive(enable); }
				if (_model != null) { _model.root.SetActive(enable); }
			}
		));

		return true;
	}

	/// <summary>
	/// Removes this character from the floor's reply targets and selections and clears the reply
	/// info on the icon.
	/// </summary>
	public void removeReply()
	{
		if (_floor != null)
		{
			_floor.removeReplyTarget(chara);
			_floor.removeReplySelectedCharacter(chara);
		}

		if (_icon != null) { _icon.unsetReplyInfo(); }
	}

	/// <summary>
	/// The request is read from chara when the task runs, so data updates queued before it are
	/// reflected in the icon.
	/// </summary>
	public bool addUpdateRequestIconTasks(ITaskHolder tasks)
	{
		tasks.add(new Task(
			() =>
			{
				if (_icon == null) { return; }

				var req = chara.dispRequest;
				if (req != DungeonPlay.REQUEST.NONE)
				{
					Sys.assert(DungeonPlay.REQUEST_TYPES.ContainsKey(req), "unknown request " + req);
					_icon.setRequestInfo(new CockpitIconRealPlayer.RequestInfo(req));
				}
				else
				{
					_icon.unsetRequestInfo();
				}
			}
		));

		return true;
	}

	public bool addTutorialEnableReplyTasks(TaskSystem.Tasks tasks, Card card)
	{
		// 通らない場合もあるので汎用関数をそのまま使用
		return addEnableReplyTasks(tasks, card);
	}

	public GameMainDungeonPoint getTutorialPoint()
	{
		return _point;
	}

	/// <summary>
	/// Only moves latestLogId; the buffered logs are left untouched.
	/// </summary>
	public void setSnapInfo(DungeonActionLog.Snapshot snap)
	{
		if (snap == null) { return; }
		_latestLogId = snap.lastActionLogId;
	}
	#endregion

    #region private

	/// <summary>
	/// Coop logs whose card has forceDirection go to postTasks with full playback when the model
	/// exists; otherwise they are applied as data only in tasks. Other log types update the
	/// character and drop disabled conditions inside a task. Returns false for a missing or invalid
	/// coop option.
	/// </summary>
	public bool addUpdateTasksByLog(TaskSystem.Tasks tasks, TaskSystem.Tasks postTasks, DungeonActionLog log)
	{
		switch (log.deltaData.type)
		{
			case DungeonActionLog.DeltaData.TYPE.USE_COOP:
				var option = log.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
				if (option == null || option.isInvalid) { return false; }

				var mCard = SingletonBase<DataManager>.getInstance().masterCard.get(option.cardId);
				if (_model == null || _model.root == null || !mCard.forceDirection)
				{
					return addCoopTasksByLog(tasks, log, true);
				}
				else
				{
					return addCoopTasksByLog(postTasks, log, false);
				}
			default:
				tasks.Add(new Task(
					() =>
					{
						chara.updateByActionLog(log);
						removeConditions(log.deltaData.disabledConditions);
					}
				));
				break;
		}

		return true;
	}

	/// <summary>
	/// Refreshes the condition effect for this avatar, then the request icon, after the other log
	/// tasks.
	/// </summary>
	public bool addAfterUpdateTasks(TaskSystem.Tasks tasks)
	{
		tasks.Add(new Task(
			() =>
			{
				_game.dungeonCtrl.updateRealPlayerConditionEffect(this);
			}
		));

		addUpdateRequestIconTasks(tasks);

		return true;
	}
	#endregion

	#region updates
	private void start(STATE s)
	{
		_taskFsm.setNextState(s);
	}

	/// <summary>
	/// Sends the squared distance moved since the last sample divided by Time.deltaTime; for
	/// example 10 units in 0.02 s gives 100 / 0.02 = 5000.
	/// </summary>
	private void updateAnimParam()
	{
		if (obj == null) { return; }

		var sqrt = (obj.transform.position - _prevPos).sqrMagnitude / Time.deltaTime;
		setSpeedSqr(sqrt);
	}

	/// <summary>
	/// _prevPos only moves when the model root is active, so a hidden model gets no samples and its
	/// next sample measures from the last visible position.
	/// </summary>
	private void setSpeedSqr(float sqrt)
	{
		if (obj == null) { return; }
		if (_model == null) { return; }
		if (_model.anim == null) { return; }
		if (_model.root == null || !_model.root.activeSelf) { return; }

		_model.anim.SetFloat("SpeedSquared", sqrt);
		_prevPos = obj.transform.position;
	}
	#endregion

	#region FSM
	/// <summary>
	/// END is requested before the tasks are added, so the FSM goes to END after the entry tasks.
	/// </summary>
	private FSMSystem.ACTION execEntry(TaskFSM fsm)
	{
		fsm.setNextState(STATE.END);

		var tasks = new TaskSystem.Tasks();
		if (addEntryTasks(tasks)) { fsm.add(tasks); }
		return FSMSystem.ACTION.CONTINUE;
	}

	/// <summary>
	/// Plays the last move log and the coop logs that came after it, plus only the latest of the
	/// coop logs at or before it; every buffered move log still updates character data. When the
	/// REAL_PC_PLAY skip option is set, moves collapse into one warp to the final point and a unite
	/// effect is deferred until after it.
	/// </summary>
	private FSMSystem.ACTION execPlay(TaskFSM fsm)
	{
		fsm.setNextState(STATE.END);
		if (obj == null) { return FSMSystem.ACTION.CONTINUE; }
		if (_moveLogs.Count <= 0 && _coopLogs.Count <= 0) { return FSMSystem.ACTION.CONTINUE; }

		// 使用する行動ログを再生
		// move logは定数内の数codedだけ後ろから再生する
		// coop logは順に再生する
		var playMoveLogs = getPlayMoveLogs(_moveLogs, false);
		uint lastMoveLogId = 0;
		// Stays 0 when there are no move logs, so every coop log with a nonzero logId is added to
		// the playback list.
		if (playMoveLogs.Count > 0) { lastMoveLogId = playMoveLogs.First().logId; }

		DungeonActionLog recentCoopLog = null;
		foreach (KeyValuePair<uint, DungeonActionLog> pair in _coopLogs)
		{
			var logId = pair.Key;
			if (lastMoveLogId < logId)
			{
				playMoveLogs.Add(logId, pair.Value);
			}
			else
			{
				// Coop logs at or before the played move log overwrite each other here, so only
				// the last one enumerated is kept.
				recentCoopLog = pair.Value;
			}
		}

		if (recentCoopLog != null) { playMoveLogs.Add(recentCoopLog.logId, recentCoopLog); }

		// Coop logs are consumed here; execUseCard will not replay them.
		_coopLogs.Clear();

		// 行動ログをもとにタスクを作成する
		var tasks = new TaskSystem.Tasks();
		MasterCard forceMasterCard = null; // 単独でも移動処理があるカードが存在しているか
		uint lastPointId = 0; // 最後に移動しているポイント
		var uuid = SingletonBase<DataManager>.getInstance().uuid.uuid;
		foreach (KeyValuePair<uint, DungeonActionLog> pair in playMoveLogs)
		{
			var log = pair.Value;
			var deltaData = log.deltaData;
			switch (deltaData.type)
			{
				case DungeonActionLog.DeltaData.TYPE.USE_COOP:
					var option = deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
					if (option == null) { continue; }
					var mCard = SingletonBase<DataManager>.getInstance().masterCard.get(option.cardId);
					// Coop cards with forceDirection are skipped; addUpdateTasksByLog handles
					// them.
					if (mCard.forceDirection) { continue; }
					if (uuid.isSkip(Uuid.SKIP_OPTIONS.REAL_PC_PLAY)) { forceMasterCard = mCard; }
					else { addUniteTasks(tasks, mCard); }
					break;
				default:
					var moveOption = deltaData.getOption<DungeonActionLog.DeltaData.MoveOption>();
					if (moveOption == null) { continue; }
					if (uuid.isSkip(Uuid.SKIP_OPTIONS.REAL_PC_PLAY)) { lastPointId = moveOption.moveRoute.Last(); }
					else { addMoveTasks(tasks, log.snapshot.pointId, moveOption.moveRoute); }
					break;
			}
		}

		// Only reached with the skip option, when a move was recorded and its final point still
		// exists; the avatar warps from its current point and is re-registered there.
		if (lastPointId != 0 && _game.dungeonCtrl.isExistPoint(lastPointId))
		{
			var toPoint = _game.dungeonCtrl.getPoint(lastPointId);
			addReEntryTasks(tasks, _point.data.data.pos, toPoint.data.data.pos);
			tasks.Add(new Task(
				() =>
				{
					onMovePoint(_point, toPoint);
				}
			));
		}

		if (forceMasterCard != null)
		{
			addUniteTasks(tasks, forceMasterCard);
		}

		// キャラのデータを更新する
		foreach (var pair in _moveLogs)
		{
			var log = pair.Value;
			chara.updateByActionLog(log);
			removeConditions(log.deltaData.disabledConditions);
		}

		_moveLogs.Clear();
		fsm.add(tasks);
		return FSMSystem.ACTION.CONTINUE;
	}

	/// <summary>
	/// Runs at most once per point find: isNeedFoundPro gates it and doneFoundPro marks it done. An
	/// event cut-in (for events other than ENEMY) and an enemy cut-in can both be queued, one after
	/// the other.
	/// </summary>
	private FSMSystem.ACTION execEvent(TaskFSM fsm)
	{
		fsm.setNextState(STATE.END);
		if (obj == null) { return FSMSystem.ACTION.CONTINUE; }

		if (!_point.isNeedFoundPro()) { return FSMSystem.ACTION.CONTINUE; }

		_point.doneFoundPro();

		var retTasks = new TaskSystem.Tasks();
		// Each call appends a sound, a screen mask, a cut-in and the mask removal to retTasks;
		// tapping the mask sets skipField, which ends the one-second wait inside the cut-in early.
		Action<Action<RealPlayerCutIn>> setTasks = (Action<RealPlayerCutIn> setUp) =>
		{
			var skipField = false;
			ScreenMask mask = null;

			retTasks.Add(new Task(() =>
			{
				SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.SPECIAL_EVENT);
			}));

			retTasks.Add(new Task(() =>
			{
				mask = SingletonBaseWithGameObject<OverlayManager>.getInstance().dispScreenMask(23, AbstractScreenMask.ALPHA_TYPE.PALE, () => { skipField = true; }, false);
			}));

			// カットイン追加
			// --------------------------------------------------------------------------
			var realPlayerCtrl = _game.unitCtrl.realCtrl;
			var tasksInCutin = new TaskSystem.Tasks();
			tasksInCutin.Add(new WaitTimeTask(1f, () => { return skipField; }));

			realPlayerCtrl.addCutInTasks(retTasks, (RealPlayerCutIn cutIn) => { setUp(cutIn); }, tasksInCutin, obj);
			// --------------------------------------------------------------------------

			retTasks.Add(new Task(() =>
			{
				SingletonBaseWithGameObject<OverlayManager>.getInstance().endDispScreenMask(mask);
			}));
		};

		// ポイントにイベントがあるか
		var point = _point.data;
		if (point.isExistsEvent && point.eve.m.eventId != AbstractMasterDungeonEvent.EVENT_ID.ENEMY)
		{
			setTasks((RealPlayerCutIn cutIn) => { cutIn.setEventCut(chara, point.eve.m); });
		}
		// 敵または消しゴムが出現しているか
		if (_game.unitCtrl.enemyCtrl.isExistsEnemy(point.data.pointId, true))
		{
			setTasks((RealPlayerCutIn cutIn) => { cutIn.setEnemyCut(chara); });
		}

		fsm.add(retTasks);
		return FSMSystem.ACTION.CONTINUE;
	}

	/// <summary>
	/// All coop logs but the last ACT_LOG_COOP_PRO_COUNT are applied as data only; the newest get
	/// the full cut-in. Example with 3 logs and a count of 1: coopCount is 2, so idx 1 and 2 only
	/// update data and idx 3 is played.
	/// </summary>
	private FSMSystem.ACTION execUseCard(TaskFSM fsm)
	{
		fsm.setNextState(STATE.END);
		if (obj == null) { return FSMSystem.ACTION.CONTINUE; }

		// 使用する行動ログを再生
		// coop logは定数内の数codedだけ後ろから再生する
		// coop logは順に再生する
		var playCoopLogs = _coopLogs;
		var coopLogCount = playCoopLogs.Count;
		if (coopLogCount <= 0) { return FSMSystem.ACTION.CONTINUE; }

		// ACT_LOG_COOP_PRO_CONTの個数だけ、一番最後のcoop logを取得する
		var coopCount = coopLogCount - Mathf.Min(coopLogCount, ACT_LOG_COOP_PRO_COUNT);

		// 行動ログをもとにタスクを作成する
		var idx = 0;
		var tasks = new TaskSystem.Tasks();
		foreach (KeyValuePair<uint, DungeonActionLog> pair in playCoopLogs)
		{
			++idx;
			var log = pair.Value;
			addCoopTasksByLog(tasks, log, coopCount >= idx); // coopのタスクを生成
		}

		_coopLogs.Clear();
		fsm.add(tasks);
		return FSMSystem.ACTION.CONTINUE;
	}

	/// <summary>
	/// Ends at once when the local player has received no replies from this character.
	/// </summary>
	private FSMSystem.ACTION execReply(TaskFSM fsm)
	{
		// 相手が来た場合は、entryを表示
		var plPlayer = _game.unitCtrl.playerCtrl;
		var replys = plPlayer.chara.playerDungeon.getReceivedReplys(chara);
		if (replys.Count <= 0)
		{
			fsm.setNextState(STATE.END);
			return FSMSystem.ACTION.CONTINUE;
		}

		// 出てくるべきか
		Sys.assert(_replyRoute.Count > 0, "reply route is not decided.");

		// 返礼処理を作成
		var retTasks = new TaskSystem.Tasks();

		// モデルからして表示されていなかったらentryで出現
		if (obj == null) 
		{
			addEntryTasks(retTasks, _replyRoute.First());
			fsm.add(retTasks);
			return FSMSystem.ACTION.CONTINUE;
		}

		addReplyTasks(retTasks, replys);

		fsm.add(retTasks);
		fsm.setNextState(STATE.END);
		return FSMSystem.ACTION.CONTINUE;
	}

	/// <summary>
	/// Asserts a live object, so dying is only supported while the model is shown; EXIT is
	/// requested before the death tasks are added.
	/// </summary>
	private FSMSystem.ACTION execDying(TaskFSM fsm)
	{
		Sys.assert(obj != null, "not support to return scene.");

		var tasks = new TaskSystem.Tasks();

		fsm.setNextState(STATE.EXIT);
		tasks.Add(new Task(
			() =>
			{
				// Subtracting hpMax takes hp to zero from any current value.
				chara.subHp(chara.hpMax);
				if (_icon != null) { _icon.undisp(); setBattle(false); }
			}
			));
		addActTasks(tasks, FLAGED_ANIM.DEATH, 1.5f);

		fsm.add(tasks);
		return FSMSystem.ACTION.CONTINUE;
	}

	/// <summary>
	/// DELETE follows EXIT; exit tasks remove the model and release the reply window resource.
	/// </summary>
	private FSMSystem.ACTION execExit(TaskFSM fsm)
	{
		fsm.setNextState(STATE.DELETE);

		var tasks = new TaskSystem.Tasks();
		addExitTasks(tasks);
		fsm.add(tasks);
		return FSMSystem.ACTION.CONTINUE;
	}
	#endregion

	#region create & destroy
	/// <summary>
	/// Places the loaded model at the character's current dungeon point under the scene's player
	/// root, turned 180 degrees, and attaches gun, shadow and the shadow anchor bone. It registers
	/// the character at the point and seeds _prevPos so the first speed sample is not a jump from
	/// the origin.
	/// </summary>
	private void createModel()
	{
		if (_model == null) { return; }

		_model.instantiate(RESOURCES);
		_model.setAlphaModeResource(RESOURCES);
		var animInstance = _model.getInstance(CharacterModel.RESOURCE.ANIM) as RuntimeAnimatorController;
		var gunInstance = _model.getInstance(CharacterModel.RESOURCE.L_GUN) as GameObject;
		var shadowInstance = _model.getInstance(CharacterModel.RESOURCE.SHADOW) as GameObject;
		Sys.assert(_model.root != null, "root is null.");
		Sys.assert(_model.avatar != null, "avatar is null.");
		Sys.assert(_model.anim != null, "anim is null.");
		Sys.assert(animInstance != null, "animInstance is null.");
		Sys.assert(gunInstance != null, "gunInstance is null.");
		Sys.assert(shadowInstance != null, "shadowInstance is null.");

		_point = _game.dungeonCtrl.getPoint(chara.dungeon.pointId);
		var pos = _point.data.data.pos;

		obj.transform.parent = _game.playerObjRoot.transform;
		obj.transform.localPosition = pos;
		obj.transform.localEulerAngles = new Vector3(0, 180f, 0);

		_model.anim.runtimeAnimatorController = animInstance;
		_model.anim.SetBool("Gender_male", chara.avatar.gender == AbstractMasterAvatar.GENDER.MALE);

		gunInstance.transform.parent = obj.transform.FindRecursively("WPN_R");
		Sys.assert(gunInstance.transform.parent != null, "parent is null.");
		gunInstance.transform.localPosition = Vector3.zero;
		gunInstance.transform.localEulerAngles = Vector3.zero;

		shadowInstance.transform.parent = _model.avatar.transform;
		shadowInstance.transform.localPosition = Vector3.zero;
		shadowInstance.transform.localEulerAngles = SHADOW_ROT_OFFSET;
		_shadow = shadowInstance;

		_shadowAttachObj = obj.transform.FindRecursively("Hips");
		Sys.assert(_shadowAttachObj != null, "shadowAttachObj is null.");

		_point.addRealPlayer(chara.characterCode);
		_prevPos = obj.transform.position;
	}

	/// <summary>
	/// The icon GameObject is destroyed and the field cleared; the model's resources are destroyed
	/// and unloaded.
	/// </summary>
	private void destroyModel()
	{
		if (_icon != null)
		{
			UnityEngine.Object.Destroy(_icon.gameObject);
			_icon = null;
		}
		if (_model != null)
		{
			_model.destroy(RESOURCES);
			_model.unload(RESOURCES);
		}
	}
	#endregion

	#region Tasks
	/// <summary>
	/// The task finishes only after the model, icon and reply window resource are all ready;
	/// without a model all three flags are set at once. The icon is created only after createModel,
	/// because its init needs _shadowAttachObj. startPos overrides the point position that
	/// createModel assigned.
	/// </summary>
	protected virtual bool addEntryTasks(TaskSystem.Tasks dstTasks, Vector3? startPos = null)
	{
		var modelLoaded = false;
		var replyLoaded = false;
		var iconCreated = false;

		dstTasks.Add(new Task(
			() =>
			{
				if(_model == null)
				{
					modelLoaded = true;
					replyLoaded = true;
					iconCreated = true;
					return;
				}

				_icon = null;
				_model.load(RESOURCES, () =>
				{
					modelLoaded = true;
					createModel();
					if (startPos != null && _model != null )
					{
						_model.root.transform.position = startPos.Value;
					}

					_game.cockpitCtrl.cockpitIconCreate(GameMainCockpit.ICON_TYPE.REAL_PLAYER, (GameObject icon) =>
					{
						_icon = icon.GetComponent<CockpitIconRealPlayer>();
						_icon.init(_shadowAttachObj.gameObject, chara, _game);
						iconCreated = true;
					});
				});

				var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
				_repWndHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.PLACE_ICON, ICON_REPLY_WINDOW, (GameObject go) =>
				{
					replyLoaded = true;
				});
			},
			() =>
			{
				if (!replyLoaded) { return TaskSystem.RESULT.UPDATING; }
				if (!modelLoaded) { return TaskSystem.RESULT.UPDATING; }
				if (!iconCreated) { return TaskSystem.RESULT.UPDATING; }
				return TaskSystem.RESULT.SUCCEED;
			}
			));

		return true;
	}

	/// <summary>
	/// _repWndHdl is released here, so no reply balloon can be built after exit.
	/// </summary>
	private bool addExitTasks(TaskSystem.Tasks dstTasks)
	{
		dstTasks.Add(new Task(
			() =>
			{
				exitImmediately();
				var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
				resMgr.unload(_repWndHdl);
				_repWndHdl = null;
			}
			));

		return true;
	}

	/// <summary>
	/// Shows the reply sequence: the avatar appears at the far route point facing the local player,
	/// walks or warps to the near point, shows a thanks balloon and applies luck bonuses, then
	/// warps back to the far point. Returns false with no tasks when replys is empty.
	/// </summary>
	private bool addReplyTasks(TaskSystem.Tasks dstTasks, List<Reply> replys)
	{
		if (replys.Count <= 0) { return false; }

		var pCtrl = _game.unitCtrl.playerCtrl;
		var dCtrl = _game.dungeonCtrl;
		var plPoint = dCtrl.getPoint(pCtrl.chara.dungeon.pointId);

		// 返礼のアイコンを非表示に
		dstTasks.Add(new Task(
			() =>
			{
				if (_icon == null) { return; }
				_icon.undispInfoIcon(false);
			}
			));

		// 出現IDLE
		addActTasks(dstTasks, FLAGED_ANIM.IDLE, 0f);

		// 出現位置
		dstTasks.Add(new Task(
			() =>
			{
				if (_model == null) { return; }

				var pos = _replyRoute.First();
				_model.root.transform.position = pos;
				_model.setAlpha(1);

				var diff = plPoint.data.data.pos - pos;

				var quat = Quaternion.LookRotation(diff);
				_model.root.transform.rotation = quat;
			}
			));

		
		// 相手へ向かって歩く
		// -------------------------------
		if (_replyExistsConnect)
		{
			var moveRoutes = new List<GameMainEntityMoveTask.RoutePoint>();
			_replyRoute.ForEach((Vector3 p) =>
			{
				moveRoutes.Add(new GameMainEntityMoveTask.RoutePoint { pos = p });
			});
			if (_model != null)
			{
				dstTasks.Add(new GameMainEntityMoveTask(_model.root, moveRoutes));
			}

			addActTasks(dstTasks, FLAGED_ANIM.REPLY, 0f);
			pCtrl.addLookAtTasks(dstTasks, _replyRoute.Last());
		}
		// ワープ(どこにも接続されていない場合)
		// -------------------------------
		else
		{
			addActTasks(dstTasks, FLAGED_ANIM.REPLY, 0f);
			var to = _replyRoute.Last();
			addReEntryTasks(dstTasks, _replyRoute.First(), to, (GameObject go) =>
			{
				if (_model == null) { return; }
				var diff = plPoint.data.data.pos - to;
				_model.root.transform.rotation = Quaternion.LookRotation(diff);
				return;
			});
			pCtrl.addLookAtTasks(dstTasks, _replyRoute.Last());
		}

		// 少し間を開ける
		dstTasks.Add(new WaitTimeTask(0.3f));

		// ユーザーにバルーンを出す
		uint luckMaxUp = 0;
		// Summed when the tasks are built; the balloon shows this unclamped total.
		replys.ForEach(r => luckMaxUp += r.luckMaxBonus);

		GameObject balloonObj = null;
		dstTasks.Add(new Task(
			() =>
			{
				var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
				var r = resMgr.getResource<GameObject>(_repWndHdl);
				balloonObj = UnityEngine.Object.Instantiate(r) as GameObject;
				var root = _game.cockpitCtrl.iconRoot;
				balloonObj.transform.SetParent(root.transform, false);

				var iconReplyBack = balloonObj.GetComponentInChildren<CockpitIconReplyBack>();
				iconReplyBack.init(replys.First().card.name, chara.avatar.personality.getThanksWords(chara.avatar.gender).Rand(), luckMaxUp, obj, replys.Count > 1, _game);

				// Keeps luckMax at or under the cap, e.g. luckMax 990 plus a 20 bonus gives 999 -
				// 990 = 9 added.
				luckMaxUp = ((luckMaxUp + pCtrl.chara.luckMax) >= LUCK_MAX_UPPER_LIMIT) ? (LUCK_MAX_UPPER_LIMIT - pCtrl.chara.luckMax) : luckMaxUp;
				if (luckMaxUp > 0)
				{
					pCtrl.chara.addLuckMax(luckMaxUp);
				}

				SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_DUNGEON.PLAYER_REPLY);

				// One assist entry per reply, so two replies from this character add it twice.
				for(var i = 0; i < replys.Count; i++) { pCtrl.chara.playerDungeon.addAssistPlayer(chara); }
			}
			));

		// 少し間を開ける
		dstTasks.Add(new WaitTimeTask(0.5f));

		// 帰る(位置は2つあったうちのうち、最初のもので)
		addReEntryTasks(dstTasks,
			_replyRoute.Last(),
			_replyRoute.First(),
			(GameObject o) =>
			{
				UnityEngine.Object.Destroy(balloonObj);
				balloonObj = null;
				if (_icon != null)
				{
					_icon.dispInfoIcon(false);
				}
				return;
			});

		return true;
	}

	/// <summary>
	/// Returns false for an empty route. The character leaves its current point first; if the model
	/// is not at the log's start point it warps there. A one-step route to a different point
	/// becomes a warp when none of that point's connections links to the character's current point
	/// id; otherwise the route is walked.
	/// </summary>
	private bool addMoveTasks(TaskSystem.Tasks dstTasks, uint startPointId, List<uint> route)
	{
		if (route.Count <= 0) { return false; }

		dstTasks.Add(new Task(
			() =>
			{
				_point.delRealPlayer(chara.characterCode);
				setBattle(false);
			}
			));

		var dCtrl = _game.dungeonCtrl;
		var sPoint = dCtrl.getPoint(startPointId);

		// モデルの位置がスナップの位置ではなかったら、一旦そっちに移動する
		if (_point.data.data.pointId != startPointId)
		{
			addReEntryTasks(dstTasks, _point.data.data.pos, sPoint.data.data.pos);
			dstTasks.Add(new Task(
				() =>
				{
					onMovePoint(_point, sPoint);
				}
			));
		}

		// もし「一本の道の1つの行き先」だけだったら
		if (route.Count == 1)
		{
			// 行き先のポイントが現在のポイントのすぐ後ろのポイント以外だったら
			var toPoint = _game.dungeonCtrl.getPoint(route.First());
			if (toPoint.data.data.pointId != sPoint.data.data.pointId)
			{
				// 行き先のポイントからすぐにワープ出来る距離にあるポイントがあるか
				var isWarp = true;
				// Stops at the first connection whose linked point is the character's current
				// point, which means a walk is possible.
				toPoint.data.data.forEachConnections((DungeonPoint.Connection connection) =>
				{
					if (connection.linkedPoint == null) { return false; }
					if (chara.dungeon.pointId != connection.linkedPoint.pointId) { return false; }
					isWarp = false;
					return true;
				});

				// もし距離がなかったら
				if (isWarp)
				{
					// ワープに変更
					addReEntryTasks(dstTasks, sPoint.data.data.pos, toPoint.data.data.pos);
					addUpdateRequestIconTasks(dstTasks);
					dstTasks.Add(new Task(
						() =>
						{
							onMovePoint(sPoint, toPoint);
						}
					));
					return true;
				}
			}
		}

		addMoveTasksOneRoute(dstTasks, sPoint, route);

		// UpdateRequest
		dstTasks.Add(new Task(
			() =>
			{
				_game.dungeonCtrl.updateRealPlayerConditionEffect(this);
			}
			));

		addUpdateRequestIconTasks(dstTasks);

		return true;
	}

	/// <summary>
	/// Moves point registration from one point to the other and keeps _point in step; battle mode
	/// is cleared when leaving.
	/// </summary>
	protected virtual void onMovePoint(GameMainDungeonPoint fromPoint, GameMainDungeonPoint toPoint)
	{
		fromPoint.delRealPlayer(chara.characterCode);
		setBattle(false);

		toPoint.addRealPlayer(chara.characterCode);

		_point = toPoint;
	}

	/// <summary>
	/// Joins one route segment per step into a single path; each segment carries a callback that
	/// moves point registration when it is passed.
	/// </summary>
	protected virtual bool addMoveTasksOneRoute(TaskSystem.Tasks dstTasks, GameMainDungeonPoint startPoint, List<uint> moveRoute)
	{
		var dCtrl = _game.dungeonCtrl;
		var fromPoint = startPoint;
		var route = new List<GameMainEntityMoveTask.RoutePoint>();

		moveRoute.ForEach((uint pointId) =>
		{
			// A copy for the callback, since fromPoint is reassigned below and a captured outer
			// variable would hold the last value.
			var tmpFromPoint = fromPoint;
			var toPoint = dCtrl.getPoint(pointId);
			route.AddRange(GameMainDungeonPoint.createOnePointRoute(fromPoint, toPoint, () => { onMovePoint(tmpFromPoint, toPoint); }));
			fromPoint = toPoint;
		});

		dstTasks.Add(new GameMainEntityMoveTask(
			obj,
			route,
			UnityEngine.Random.Range(MOVE_SPEED_MIN, MOVE_SPEED_MAX)
			));

		return true;
	}

	/// <summary>
	/// Returns false when the option yields no card or target, so nothing is queued for that log.
	/// </summary>
	private bool addCoopTasksByLog(TaskSystem.Tasks tasks, DungeonActionLog log, bool onlyUpdateData)
	{
		Card card;
		CardFunc.Target target;
		var option = log.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
		createCardInfoByLogOption(out card, out target, _game, option);

		if (card == null || target == null) { return false; }

		return addCoopTasks(tasks, card, target, option.effectsValues,onlyUpdateData);
	}

	/// <summary>
	/// Full playback adds a one-second cut-in, the pre-process tasks, each effect's tasks and a 0.5
	/// s wait; data-only mode applies every effect in one task. A reply is then offered when the
	/// card targets ALL, has no target units, targets the local player, or hits any enemy or
	/// eliminator.
	/// </summary>
	protected virtual bool addCoopTasks(TaskSystem.Tasks tasks, Card card, CardFunc.Target target, Dictionary<string, List<string>> effectsValues, bool onlyUpdateData)
	{
		Sys.assert(card.m.goodJobTarget != MasterCard.GOOD_JOB_TARGET.NONE, "Invalid good job target.");

		var effects = card.m.effects;
		if (effects == null) { return false; }

		if (!onlyUpdateData)
		{
			var realPlayerCtrl = _game.unitCtrl.realCtrl;
			var tasksInCutin = new TaskSystem.Tasks();
			tasksInCutin.Add(new WaitTimeTask(1f));

			realPlayerCtrl.addCutInTasks(tasks, (RealPlayerCutIn cutIn) => { cutIn.setCoopCut(chara, card.m); }, tasksInCutin, onlyUpdateData ? null : obj);
		}

		// 適用
		if (onlyUpdateData)
		{
			tasks.Add(new Task(
				() =>
				{
					effects.ForEach((MasterCard.Effect effect) =>
					{
						var values = Card.getEffectValues(effect, card, effectsValues);
						CardFunc.ExecOnlyUpdate(
							effect.name, 
							_game, 
							this, 
							target,
							values,
							card.uid
						);
					});
				}
			));
		}
		else
		{
			addPreNotMoveProccessTasks(tasks, _game, target, card.m);
			effects.ForEach((MasterCard.Effect effect) => 
			{
				var values = Card.getEffectValues(effect, card, effectsValues);
				CardFunc.Exec(
					effect.name, 
					tasks, 
					_game, 
					this, 
					target,
					values,
					card.uid
				);
			});
			tasks.Add(new WaitTimeTask(0.5f));
		}

		var isExist = card.m.goodJobTarget == MasterCard.GOOD_JOB_TARGET.ALL;
		var pPlayer = _game.unitCtrl.playerCtrl;
		if (!isExist)
		{
			if (target.units == null || target.units.Count <= 0 || target.units.Contains(pPlayer))
			{
				isExist = true;
			}
			else
			{
				foreach(var unit in target.units)
				{
					var enemy = unit as GameMainEnemyUnit;
					if (enemy != null)
					{
						isExist = true;
						break;
					}
					var eliminator = unit as GameMainEliminatorUnit;
					if (eliminator != null)
					{
						isExist = true;
						break;
					}
				}
			}
		}

		// 返礼タスク
		if (isExist)
		{
			addEnableReplyTasks(tasks, card);
		}

		addUpdateRequestIconTasks(tasks);

		return true;
	}

	/// <summary>
	/// Registers a ReplyTarget with the floor and gives the icon reply info whose check asks the
	/// floor whether this character is the selected one.
	/// </summary>
	private bool addEnableReplyTasks(TaskSystem.Tasks dstTasks, Card card)
	{
		dstTasks.Add(new Task(
			() =>
			{
				var replyTarget = new ReplyTarget(chara, card);
				_floor.addReplyTarget(replyTarget);

				if (_icon != null)
				{
					var replyInfo = new CockpitIconRealPlayer.ReplyInfo(chara, card, () =>
					{
						return _floor.isReplySelectedCharacter(chara);
					});
					_icon.setReplyInfo(replyInfo);
				}
			}
		));

		return true;
	}

	/// <summary>
	/// Sets full alpha at from, fades out over REENTRY_FADE_TIME, moves to to while invisible, runs
	/// onEntryIn, then fades back in; the callback runs at the hidden moment, so position or
	/// rotation changes there are not seen.
	/// </summary>
	private bool addReEntryTasks(TaskSystem.Tasks tasks, Vector3 from, Vector3 to, Action<GameObject> onEntryIn = null)
	{
		tasks.Add(new Task(
			() =>
			{
				if (_model != null)
				{
					_model.setAlpha(1);
					_model.root.transform.position = from;
				}
			}
		));
		tasks.Add(new GameMainFadeAlphaTask(_model, 1, 0, REENTRY_FADE_TIME));
		tasks.Add(new Task(
			() =>
			{
				if (_model != null)
				{
					_model.setAlpha(0);
					_model.root.transform.position = to;
				}

				if(onEntryIn != null)
				{
					onEntryIn(_model.root);
				}
			}
		));
		tasks.Add(new GameMainFadeAlphaTask(_model, 0, 1, REENTRY_FADE_TIME));

		return true;
	}
    #endregion
}
