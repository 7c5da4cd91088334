/*
 * Plays back other real players' characters in the dungeon scene, turning action logs popped from
 * the dungeon group into entries, moves, exits, merge results and replies on screen. A TaskFSM
 * steps through the SEQ states: each entry handler queues tasks into the FSM, and each exec
 * handler either moves on to the next state or jumps to END. addProcessTasks and addReplyTasks
 * give the caller a task that starts the FSM at TURN_START or REPLY, polls until it reaches END,
 * and then parks it in IDLE. Units live in _rPlayers, keyed by character code and capped at
 * UNIT_MAX. entryTurnStart refills the per-turn log tables, which later states read and consume.
 * Cut-ins run on a separate queue that update() executes before the FSM each frame, so a cut-in
 * overlaps the state sequence until entryEndCutIn clears _keepCutIn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static FSMSystem;

/// <summary>
/// シーン
/// </summary>
public class GameMainRealPlayer : IGameMainController, IGameMainUnitController
{
	/// <summary>
	/// 状態
	/// </summary>
	protected enum SEQ
	{
		/// <summary>
		/// The constructor registers the states in this same order. From LOADING through RESULT
		/// each exec handler calls next(), while EVENT and REPLY jump straight to END.
		/// </summary>
		LOADING,			// ローディング中
		IDLE,				// 待機
		TURN_START,			// ターン開始
		START_REFLECT,		// 反映開始
		END_REFLECT,		// 反映待ち
		START_CUTIN,		// カットインしているキャラをズームと一緒に表示される。
		OUT_PRE,			// コメントをして退場してもらうために必要
		IN,					// ダンジョンに入る。コメントを話せることを伝えるように、ダンジョンのポイントとある程度の位置に表示しておく。
		PLAY,				// 移動時の処理
		OUT,				// ダンジョンから退場する。ポイント移動する場合は残って、いなくなる場合は退場している。
		END_CUTIN,			// カットイン終了
		UPDATE,				// 更新(ポイント変更)
		RESULT,				// リザルト(合体カード表示)
		EVENT,				// イベント開始
		REPLY,				// リプライ
		END,				// 確定
	}

	/// <summary>
	/// Caps both the units built from snapshots during loading and the characters kept on screen
	/// each turn; anyone past this count is sent out.
	/// </summary>
	private const int UNIT_MAX = 9; // 最大出現数

	private const float PLAY_CUT_IN_MIN_SEC = 1.0f;		// カットインの最短秒数

	private const float BATTLE_DELAY = 0.4f;			// 登場演出間の間隔

	/// <summary>
	/// Seconds between successive units starting their reply in entryReply; createUnitsTask may
	/// start the next unit sooner if the previous one has already finished.
	/// </summary>
	private const float REPLY_DELAY = 0.5f;

	/// <summary>
	/// 戦闘時のユニット配置（最大9人）
	/// </summary>
	protected static readonly float[] BATTLE_UNIT_DIRS = new float[]
	{
		315.0f, // 0
		90.0f,
		180.0f,
		20.0f,
		250.0f,
		40.0f,
		230.0f,
		70.0f,
		200.0f, // 8
	};

	/// <summary>
	/// カメラターゲットに設置する、カットインに写るキャラクターを捉えるための速さ(m/s)
	/// </summary>
	private const float CAM_POS_SPD = 100f;

	/// <summary>
	/// カメラがもうこれ以上カメラを遠ざけて見る必要がないと判別するための距離(m)
	/// </summary>
	private const float SO_FAR_CAMERA_DIST = 6000 * 1000;

	/// <summary>
	/// カメラターゲットの名前
	/// </summary>
	private const string CAM_TARGET_NAME = "RealPlayerCamTarget";

	/// <summary>
	/// シーン
	/// </summary>
	protected GameMainScene _scene;
	/// <summary>
	/// シーン
	/// </summary>
	public GameMainScene scene
	{
		// Set only by init, so it is null until init has been called.
		get{ return _scene; }
	}

	/// <summary>
	/// カメラターゲット
	/// </summary>
	private GameObject _camTarget;

	/// <summary>
	/// タスク用FSM
	/// </summary>
	protected TaskFSM _taskFsm = new TaskFSM();

	/// <summary>
	/// 移動ログ(キャラコードごと)
	/// </summary>
	protected Hashtable _playLogs = new Hashtable();

	/// <summary>
	/// 合体ログ
	/// </summary>
	protected DungeonGroup.SortedDungeonActLogs _coopLogs = new DungeonGroup.SortedDungeonActLogs();

	/// <summary>
	/// 更新用ログ
	/// </summary>
	protected DungeonGroup.SortedDungeonActLogs _updateLogs = new DungeonGroup.SortedDungeonActLogs();

	/// <summary>
	/// 退場ログ
	/// </summary>
	protected DungeonGroup.SortedDungeonActLogs _exitLogs = new DungeonGroup.SortedDungeonActLogs();

	/// <summary>
	/// 登場演出中に退場したキャラコードリスト
	/// </summary>
	private List<string> _exitCodesPre = new List<string>();

	/// <summary>
	/// 退場したキャラコードリスト
	/// </summary>
	private List<string> _exitCodesAll = new List<string>();

	/// <summary>
	/// カットイン
	/// </summary>
	private bool _keepCutIn; // cutInが終わる合図になるループを回す用。

	/// <summary>
	/// CutInタスクキュー
	/// 次のCutInがあったら積まれる
	/// CutInが終わったら自動でnextされる
	/// </summary>
	private TaskQueue _cutInTaskQ = new TaskQueue (null, null);

	/// <summary>
	/// カットイン
	/// </summary>
	private IHandle _cutInHdl;

	/// <summary>
	/// リアルプレイヤーリスト
	/// </summary>
	protected Hashtable _rPlayers = new Hashtable();

	/// <summary>
	/// One instance is reused every turn; entryStartReflect overwrites its ids and callback before
	/// each request.
	/// </summary>
	private NetworkApiDungeonReflectActionLog _reflectApi = new NetworkApiDungeonReflectActionLog();

	/// <summary>
	/// 反映中かどうか
	/// </summary>
	private bool _isDuringReflect = false;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public GameMainRealPlayer()
	{
		// Maps each SEQ value to its entry and exec handlers. IDLE and END get null states, so the
		// FSM does nothing there until addStartTasks sets a new state.
		_taskFsm.init(new Dictionary<SEQ, FSMState>()
		{{
			SEQ.LOADING,
			new FSMState(
				entryLoading,
				execWaitQToNext,
				null
			)}, {
			SEQ.IDLE,
			null
			}, {
			SEQ.TURN_START,
			new FSMState(
				entryTurnStart,
				null,
				null
			)}, {
				SEQ.START_REFLECT,
				new FSMState(
					entryStartReflect,
					execWaitQToNext,
					null
				)}, {
					SEQ.END_REFLECT,
					new FSMState(
						entryEndReflect,
						execWaitQToNext,
						null
					)}, {
						SEQ.START_CUTIN,
						new FSMState(
							entryStartCutIn,
							execWaitQToNext,
							null
						)}, {
							SEQ.OUT_PRE,
							new FSMState(
								entryOutPre,
								execWaitQToNext,
								null
							)}, {
								SEQ.IN,
								new FSMState(
									entryIn,
									execWaitQToNext,
									null
								)}, {
									SEQ.PLAY,
									new FSMState(
										entryPlay,
										execWaitQToNext,
										null
									)}, {
										SEQ.OUT,
										new FSMState(
											entryOut,
											execWaitQToNext,
											null
										)}, {
											SEQ.END_CUTIN,
											new FSMState(
												entryEndCutIn,
												execWaitQToNext,
												null
											)}, {
												SEQ.UPDATE,
												new FSMState(
													entryUpdate,
													execWaitQToNext,
													null
												)}, {
													SEQ.RESULT,
													new FSMState(
														entryResult,
														execWaitQToNext,
														null
													)}, {
														SEQ.EVENT,
														new FSMState(
															entryEvent,
															execWaitQToEnd,
															null
														)}, {
															SEQ.REPLY,
															new FSMState(
																entryReply,
																execWaitQToEnd,
																null
															)}, {
																SEQ.END,
																null
															}
		}
		);
	}
	/// <summary>
	/// ログの追加
	/// </summary>
	private static void addLog(Hashtable to, string charaCode, uint logKey, DungeonActionLog log)
	{
		// Logs are grouped by character code; each group is a sorted collection keyed by logKey,
		// so one character's moves stay in key order.
		string key = charaCode;

		DungeonGroup.SortedDungeonActLogs target = null;

		// The first log for a character creates its collection; later logs for the same character
		// join it.
		if( to.ContainsKey( key ) )
		{
			// あれば取得します
			target = to[ key ] as DungeonGroup.SortedDungeonActLogs;
		}
		else
		{
			// なければ追加します
			target = new DungeonGroup.SortedDungeonActLogs();
			to.Add( key, target );
		}

		target.Add( logKey, log );
	}

	/// <summary>
	/// ユニットの取得
	/// </summary>
	public List<ISceneUnit> getUnits()
	{
		// Returns a fresh list each call, so callers may modify it without touching _rPlayers;
		// entries that are not GameMainRealPlayerUnit are skipped.
		List<ISceneUnit> res = new List<ISceneUnit>();
		foreach( DictionaryEntry item in _rPlayers )
		{
			var unit = item.Value as GameMainRealPlayerUnit;
			if( unit == null ) continue;
			res.Add( unit );
		}
		return res;
	}
	
	/// <summary>
	/// ユニットの取得
	/// </summary>
	public List<ISceneUnit> getUnits( uint pointId )
	{
		// A pointId of 0 means no point filter and returns every unit.
		if( pointId == 0 )
		{
			return getUnits();
		}

		List<ISceneUnit> res = new List<ISceneUnit>();
		foreach( DictionaryEntry item in _rPlayers )
		{
			var unit = item.Value as GameMainRealPlayerUnit;
			if( unit == null ) continue;
			// Units are kept only when their character's current dungeon point matches.
			if( unit.chara.dungeon.pointId != pointId ) continue;
			res.Add( unit );
		}
		return res;
	}

	/// <summary>
	/// リアルプレイヤーの取得
	/// </summary>
	public GameMainRealPlayerUnit getRealPlayer(string charaCode)
	{
		// Returns null for a code with no unit on screen instead of throwing.
		if(!_rPlayers.ContainsKey(charaCode))
		{
			return null;
		}
		
		return _rPlayers[charaCode] as GameMainRealPlayerUnit;
	}

	/// <summary>
	/// execDungeonProcessから呼ばれる タスクの開始、終了を待つ
	/// </summary>
	/// <returns>開始できたかどうか</returns>
	public bool addProcessTasks(ITaskHolder tasks)
	{
		// The caller's holder gets a task that drives the whole turn sequence from TURN_START to
		// END.
		return addStartTasks(tasks, SEQ.TURN_START);
	}

	/// <summary>
	/// execDungeonReplyから呼ばれる タスクの開始、終了を待つ
	/// </summary>
	/// <returns>開始できたかどうか</returns>
	public bool addReplyTasks(ITaskHolder tasks)
	{
		// Same as the turn path, but it enters at REPLY, whose exec handler then jumps directly to
		// END.
		return addStartTasks(tasks, SEQ.REPLY);
	}

	/// <summary>
	/// 強制退場
	/// </summary>
	public virtual bool addForceKillTasks(ITaskHolder tasks, string charaCode)
	{
		// Returns false without queuing anything when the character has no unit here.
		if(!_rPlayers.ContainsKey(charaCode))
		{
			return false;
		}

		GameMainRealPlayerUnit ru = _rPlayers[charaCode] as GameMainRealPlayerUnit;
		tasks.add(createUnitTask(ru, u =>
		{
			// The death animation runs through createUnitTask, which updates the unit until it
			// reports isEnd or isDel and then resets it.
			u.startDead();
		}));

		// 削除分を片付ける
		addCleanUpDelUnitsTasks(tasks);

		// フィールド内のキャラクター更新
		addUpdateFieldTasks(tasks);

		// The condition effect is cleared right away when this method is called, not when the
		// queued tasks later run.
		_scene.dungeonCtrl.clearRealPlayerConditionEffect(ru);

		return true;
	}

	/// <summary>
	/// CutIn表示用カットイン
	/// </summary>
	public bool addCutInTasks(ITaskHolder tasks, Action<RealPlayerCutIn> initCutIn, TaskSystem.Tasks amongTasks, GameObject zoomObj)
	{
		// The effect handle is kept while the cut-in plays so destroy() can stop it if the scene
		// is torn down mid cut-in.
		GameMainSceneUtils.addCutInTasks<RealPlayerCutIn> (tasks, scene, "RealPcComment", initCutIn, amongTasks, zoomObj, (IHandle hdl) => {
			// ハンドルHold
			_cutInHdl = hdl;
		});

		// ハンドル削除
		tasks.add (new Task (() => {
			// Queued after the cut-in tasks, so the handle is released only once they have
			// finished.
			_cutInHdl = null;
		}));
		
		return true;
	}


	/// <summary>
	/// 戦闘開始
	/// </summary>
	public void startBattle(List<string> codes)
	{
		// A null list is ignored; an empty list simply does nothing.
		if(codes == null)
		{
			return;
		}
		
		// The caller's list is copied before shuffling, so its order is left untouched and the
		// formation slots are handed out at random.
		List<string> shuffled = new List<string>(codes);
		shuffled.Shuffle();
		
		int index = 0;
		
		foreach(string code in shuffled)
		{
			if(!_rPlayers.ContainsKey(code)) continue;
			GameMainRealPlayerUnit unit = _rPlayers[code] as GameMainRealPlayerUnit;
			
			// Only the first BATTLE_UNIT_DIRS.Length units, nine here, get a slot. For example,
			// with 11 codes, indices 0 to 8 face their preset angles and appear one by one 0.4 s
			// apart, while the last two are hidden.
			if(BATTLE_UNIT_DIRS.Length > index)
			{
				// The facing is applied at once, but activation and the battle effect are deferred
				// to the queued task.
				unit.obj.transform.SetEulerAnglesY(BATTLE_UNIT_DIRS[index]);
				_taskFsm.add(
					new Task(
						() => {
							unit.obj.SetActive(true);
							unit.startBattleEff();
						},
						null
						,null
					)
				);
				// This wait spaces out the next unit's appearance by BATTLE_DELAY.
				_taskFsm.add(
					new WaitTimeTask(
						BATTLE_DELAY,
						null
					)
				);

			}
			else
			{
				// フォーメーションを増やしていないので
				// ユニットが多い時は表示させない
				unit.obj.SetActive(false);
			}
			
			// The index advances only for codes that have a unit, so missing codes do not use up a
			// formation slot.
			++index;
		}
	}

	/// <summary>
	/// ポジションを並び替える
	/// </summary>
	/// <param name="codes">並び替え対象</param>
	/// <param name="poses">並び替えに使用する位置情報</param>
	/// <param name="startIndex">位置情報を調べ始めるインデックス</param>
	public void setPoses(List<string> codes, DungeonPointModel.IPlayerPos[] poses, int startIndex)
	{
		// A null codes or poses list leaves every unit where it is.
		if(codes == null || poses == null)
		{
			return;
		}
		
		int index = startIndex;

		codes.ForEach(code =>
		              {
			// Codes without a unit return before ++index, so they take no position from poses.
			if(!_rPlayers.ContainsKey(code))
			{
				return;
			}

			GameMainRealPlayerUnit unit = _rPlayers[code] as GameMainRealPlayerUnit;

			// With startIndex 2 and five poses, successive units use indices from 2 upward and
			// cycle back within the range 2..4 instead of running past the end of the array.
			int curIndex = MathExtension.wrap(index, startIndex, poses.Length - 1); // 循環させる

			unit.setPos(poses[curIndex]);
			unit.obj.SetActive(true);
			// Placing a unit also ends any battle effect that startBattle started, and reactivates
			// units that startBattle hid.
			unit.endBattleEff();

			++index;
		});
	}

	/// <summary>
	/// 全てのアイコンの表示
	/// </summary>
	public void setAllInfoIconDisp(bool active, bool force = false)
	{
		// Helper that applies an action to the icon of every unit, skipping units whose icon is
		// null.
		Action<Action<CockpitIconRealPlayer>> all = delegate(Action<CockpitIconRealPlayer> act) 
		{
			foreach (DictionaryEntry item in _rPlayers)
			{
				var ru = item.Value as GameMainRealPlayerUnit;
				CockpitIconRealPlayer icon = ru.icon;
				if (icon == null) continue;
				act(icon);
			}
		};

		// force is passed through unchanged to the icon's show or hide call.
		if (active)
		{
			all((CockpitIconRealPlayer icon) => {
				icon.dispInfoIcon(force);
			});
		} else {
			all((CockpitIconRealPlayer icon) => {
				icon.undispInfoIcon(force);
			});
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void init(GameMainScene scene)
	{
		// Must be called before any state runs, since almost every handler reads _scene.
		_scene = scene;

		// カメラターゲット
		if(_camTarget == null)
		{
			// The camera target is created only once and parented to the scene transform; a second
			// init reuses it.
			_camTarget = new GameObject(CAM_TARGET_NAME);
			_camTarget.transform.parent = scene.transform;
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void update()
	{
		// The cut-in queue runs before the FSM each frame, so a cut-in keeps advancing while the
		// FSM plays other states.
		_cutInTaskQ.execute ();
		_taskFsm.execute();

		foreach( DictionaryEntry item in _rPlayers )
		{
			GameMainRealPlayerUnit unit = item.Value as GameMainRealPlayerUnit;
			// alwaysUpdate runs every frame for every unit, regardless of which state the FSM is
			// in.
			unit.alwaysUpdate();
		}
	}
	
	/// <summary>
	/// 破棄
	/// </summary>
	public void destroy()
	{
		// Destroys the camera target and every unit, then empties _rPlayers so no stale unit
		// remains referenced.
		if( _camTarget != null )
		{
			GameObject.Destroy( _camTarget );
			_camTarget = null;
		}

		foreach( DictionaryEntry item in _rPlayers )
		{
			GameMainRealPlayerUnit unit = item.Value as GameMainRealPlayerUnit;
			unit.destroy();
		}
		_rPlayers.Clear();

		// カットイン
		var eMgr = SingletonBaseWithGameObject<EffectManager>.getInstance ();
		// Stops a cut-in that is still showing; _cutInHdl is non-null only between the cut-in
		// starting and its release task.
		if (eMgr != null && _cutInHdl != null) 
		{
			eMgr.stop (_cutInHdl);
		}
	}
	
	/// <summary>
	/// ロード完了しているか
	/// </summary>
	public bool isFinishedLoading()
	{
		// LOADING's exec handler calls next() straight away, so this turns true on the first FSM
		// tick after the loading entry has run.
		return _taskFsm.getCurState<SEQ>() != SEQ.LOADING;
	}
	
	public void onLoaded()
	{
	}

	/// <summary>
	/// 状態の開始用のタスクをholderにセット
	/// </summary>
	private bool addStartTasks(ITaskHolder tasks, SEQ start)
	{
		// The start callback jumps the FSM to the requested state; the update callback then polls
		// every tick until the sequence reaches END.
		tasks.add(new Task(() => {
			// 開始
			_taskFsm.setNextState(start);
		}, () => {
			// On END the FSM is moved to IDLE and executed immediately, so the next call to
			// addStartTasks always finds it idle.
			if(_taskFsm.getCurState<SEQ>() == SEQ.END) {
				// 待機
				_taskFsm.setNextState(SEQ.IDLE); // 最後に待機状態に戻しておく
				_taskFsm.execute(); // 即時実行し、Idleに入る

				return TaskSystem.RESULT.SUCCESS;
			}
			
			return TaskSystem.RESULT.RUNNING;
		}));

		tasks.add (
			new Task (() => {
				// Runs after the sequence task succeeds, refreshing the cockpit's list of real
				// players with the new roster.
				_scene.cockpitCtrl.updateRealPCList();
			})
		);

		return true;
	}
	
	/// <summary>
	/// ローディング開始
	/// </summary>
	protected virtual void entryLoading(TaskFSM fsm)
	{
		// Builds the initial units from the current floor's stored snapshots, one per character
		// code.
		PlayerDriver dPlayer = SingletonBase<DataManager>.getInstance().player;
		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		CharacterDungeonFloor currentFloor = pCtrl.chara.getPlayingDungeonFloor();

		// 最後の行動ログが新しい順に並べる
		Hashtable snaps = currentFloor.realPcSnaps;
		List<KeyValuePair<string, DungeonActionLog.Snapshot>> sortedSnaps = new List<KeyValuePair<string, DungeonActionLog.Snapshot>>(
			HashtableExtension.ToDictionary<string, DungeonActionLog.Snapshot>(snaps));
		// Sorts by lastActionLogId in descending order, so with twelve snapshots the nine with the
		// highest ids get units and the other three are dropped.
		sortedSnaps.Sort((a, b) => b.Value.lastActionLogId.CompareTo(a.Value.lastActionLogId));

		// 配置
		foreach (KeyValuePair<string, DungeonActionLog.Snapshot> item in sortedSnaps)
		{
			if (_rPlayers.Count >= UNIT_MAX) break;

			string charaCode = item.Key;
			// Skips characters that already have a unit, so calling this again does not duplicate
			// units.
			if(_rPlayers.ContainsKey(charaCode)) continue;

			AbstractPlayer abstractPlayer = dPlayer.get(charaCode);
			RealPlayerCharacter chara = abstractPlayer.findCharacterByCode(charaCode) as RealPlayerCharacter;
			DungeonActionLog.Snapshot snap = item.Value;
			// The character is rolled back to its snapshot state before the unit is built, so the
			// unit starts out in that state.
			chara.updateByActionLogBeforeData(snap);

			// ユニット作成
			GameMainRealPlayerUnit unit = createUnit(fsm, chara);
			unit.setSnapInfo(snap);

			_rPlayers.Add(charaCode, unit);
		}

		// Queued after the entry tasks, so the floor's real-player list is refreshed once all
		// units have entered.
		addUpdateFieldTasks(fsm);
	}

	/// <summary>
	/// ターン開始
	/// </summary>
	protected virtual void entryTurnStart(TaskFSM fsm)
	{
		if(_scene.gjReceiver != null) _scene.gjReceiver.setIconDialogParam(null);

		// Every per-turn table is emptied first, so nothing left from the previous turn is played
		// again.
		_playLogs.Clear();
		_coopLogs.Clear();
		_updateLogs.Clear();
		_exitLogs.Clear();
		_exitCodesPre.Clear();
		_exitCodesAll.Clear();

		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		string pCode = pCtrl.chara.characterCode;

		// 全てのpointから取得しているのは、ついで移動でポイントを跨いでいる可能性があるから
		DungeonGroup dGroup = scene.dungeonCtrl.dungeon.getGroup(pCtrl.chara.dungeon.groupId);
		// The pop calls take the logs out of the group, so each log is handed over only once.
		DungeonGroup.SortedDungeonActLogs orgLogs = dGroup.popMoveActionLogs(pCode);

		// 移動ログ
		foreach (KeyValuePair<uint, DungeonActionLog> item in orgLogs)
		{
			// Move logs are regrouped per character into _playLogs.
			addLog(_playLogs, item.Value.characterCode, item.Key, item.Value);
		}

		// 合体ログ
		_coopLogs = dGroup.popCoopActionLogs(pCode);

		// 更新ログ
		_updateLogs = dGroup.popUpdateActionLogs(pCode);

		// 合体ログは移動ログと更新ログにも入れる
		foreach (KeyValuePair<uint, DungeonActionLog> item in _coopLogs)
		{
			// Each merge log is copied into both the per-character play logs and the update logs,
			// so it both moves the unit and applies its update.
			addLog(_playLogs, item.Value.characterCode, item.Key, item.Value);
			_updateLogs.Add(item.Key, item.Value);
		}

		// 退場ログ
		_exitLogs = dGroup.popExitActionLogs(pCtrl.chara.characterCode);
		
		// 演出するログがない。
		if(_playLogs.Count <= 0 && _coopLogs.Count <= 0 && _updateLogs.Count <= 0 && _exitLogs.Count <= 0)
		{
			// もう何もしない状態へ
			fsm.setNextState(SEQ.END);
            return;
		}

		// ================================
		// 表示人数制限
		// ================================
		List<LastLogId> ordered = new List<LastLogId>();
		
		// ログが来ているキャラ
		foreach (DictionaryEntry item in this._playLogs)
		{
			DungeonGroup.SortedDungeonActLogs logs = item.Value as DungeonGroup.SortedDungeonActLogs;
			string code = item.Key as string;

			// Uses the highest id in the character's sorted logs as its latest activity.
			uint lastId = logs.Last().logId;
			ordered.Add(new LastLogId(code, lastId));
		}

		// すでに存在しているキャラクター（ログが来ていないキャラ）
		foreach (DictionaryEntry item in _rPlayers)
		{
			var ru = item.Value as GameMainRealPlayerUnit;
			string code = ru.chara.characterCode;

			if (_playLogs.ContainsKey(code)) continue;

			// Characters already on screen but without new logs compete using the latest log id
			// their unit remembers.
			ordered.Add(new LastLogId(code, ru.latestLogId));
		}
		
		// 新しい順に並べる
		ordered.Sort();

		// 表示数までのログを残す
		Hashtable newPlayLogs = new Hashtable();
		List<LastLogId>.Enumerator it = ordered.GetEnumerator();
		int count = 0;
		// The first UNIT_MAX entries, nine, are kept on screen. Characters without new logs still
		// use up a slot but add nothing to newPlayLogs. When count hits UNIT_MAX the condition
		// fails before MoveNext, so the enumerator stays on the ninth entry.
		while (count < UNIT_MAX && it.MoveNext())
		{
			++count;
			string charaCode = it.Current.charaCode;
			if (_playLogs.ContainsKey(charaCode))
			{
				newPlayLogs.Add(charaCode, _playLogs[charaCode]);
			}
		}
		_playLogs = newPlayLogs;

		// 表示数を超えたキャラを退場対象にする
		Hashtable charaCodes = new Hashtable();

		// Continues from the same enumerator, so only entries from the tenth on end up here. Those
		// with a unit go to _exitCodesPre and leave before the new arrivals come in.
		while(it.MoveNext())
		{
			string charaCode = it.Current.charaCode;
			
			charaCodes.Add(charaCode, null);

			if(_rPlayers.ContainsKey(charaCode))
			{
				_exitCodesPre.Add(charaCode);
			}
		}

		// =============================
		// 退場ログの強制退場処理
		// =============================
		foreach (KeyValuePair<uint, DungeonActionLog> item in _exitLogs)
		{
			uint exitLogId = item.Key;

			DungeonActionLog log = item.Value;
			string charaCode = log.characterCode;
			
			// すでにチェックが済んでいたら
			if (charaCodes.ContainsKey (charaCode)) continue;

			// プレイログがある場合のみ
			if (_playLogs.ContainsKey (charaCode))
			{
				DungeonGroup.SortedDungeonActLogs playLogs = _playLogs[charaCode] as DungeonGroup.SortedDungeonActLogs;
				uint maxId = playLogs.Last().logId;

				// 退場より後のログがある場合は退場させない
				if( maxId > exitLogId )
				{
					continue;
				}
			}
			
			charaCodes.Add (charaCode, null);
		}

		// _exitCodesAll holds both the characters pushed out by the cap and those with an
		// applicable exit log.
		_exitCodesAll.AddRange (charaCodes.ToKeyList<string> ());

		// 上以外のログはいりません
		Func<DungeonGroup.SortedDungeonActLogs, DungeonGroup.SortedDungeonActLogs> orderedLogsWhereExistUnit = org =>
		{
			var res = new DungeonGroup.SortedDungeonActLogs();
			foreach (var item in org)
			{
				uint key = item.Key;
				DungeonActionLog log = item.Value;
				if (!_playLogs.ContainsKey (log.characterCode)) continue;
				res.Add (key, log);
			}
			return res;
		};

		// 合体ログ
		this._coopLogs = orderedLogsWhereExistUnit (this._coopLogs);
		
		// 更新ログ
		this._updateLogs = orderedLogsWhereExistUnit (this._updateLogs);

		// Steps the FSM on to START_REFLECT.
		fsm.next();
	}

	/// <summary>
	/// 行動ログの反映をサーバーに依頼する
	/// </summary>
	protected void entryStartReflect(TaskFSM fsm){

		// Spectators in a hero dungeon skip reflection. entryEndReflect checks the same condition,
		// so it then waits for nothing.
		var dMgr = SingletonBase<DataManager> .getInstance ();
		var pCtrl = scene.unitCtrl.playerCtrl;
		var player = pCtrl.chara;
		// 参加:観戦種別反映タイミング
		if( dMgr.masterDungeonRequire.isHeroDungeon(player.dungeon.dungeonId)
		   && player.heroDungeonEntry.isAudience ){
			// 観戦者は反映しない
			return;
		}

		// 自分以外にIDのユニークリストを作成
		var reflectLogIds = new Hashtable();
		// Keyed by log id, so a merge log that sits in both the play and update tables is sent
		// once.
		Action<DungeonGroup.SortedDungeonActLogs> setUniqLogIds = delegate(DungeonGroup.SortedDungeonActLogs orgLogs) 
		{
			foreach (KeyValuePair<uint, DungeonActionLog> it in orgLogs)
			{
				var log = it.Value;
				reflectLogIds[log.logId] = log.logId;
			}
		};		
		foreach (DungeonGroup.SortedDungeonActLogs item in _playLogs.Values)
		{
			setUniqLogIds(item);
		}
		setUniqLogIds(_updateLogs);
		setUniqLogIds(_exitLogs);

		// Without ids, _isDuringReflect is never set and END_REFLECT passes straight through.
		if( reflectLogIds.Count <= 0 ) return;

		// 自分のキャッシュから変化サマリを作る。
		pCtrl.chara.updateActionLogCache(DungeonActionLog.DeltaData.TYPE.USED_COOP);

		// 反映前に更新させない
		_scene.cockpitCtrl.setStopUpdateCondition (true);


		var keyList = reflectLogIds.ToKeyList <uint>();
		// The ids go to the server in ascending order.
		keyList.Sort();

		_isDuringReflect = true;
		_reflectApi.ids = keyList;
		_reflectApi.successConnectCallback = delegate(NetworkRequest request, NetworkResponse response) 
		{
			// Only the success callback clears the flag, so END_REFLECT keeps waiting until a
			// successful response arrives.
			_isDuringReflect = false;
		};
		_reflectApi.addRequest ();

	}

	/// <summary>
	/// 反映結果の結果を待つ
	/// </summary>
	protected void entryEndReflect(TaskFSM fsm){

		var dMgr = SingletonBase<DataManager> .getInstance ();
		var pCtrl = scene.unitCtrl.playerCtrl;
		var player = pCtrl.chara;
		// 参加:観戦種別反映タイミング
		if( dMgr.masterDungeonRequire.isHeroDungeon(player.dungeon.dungeonId)
		   && player.heroDungeonEntry.isAudience ){
			return;
		}
		fsm.add (new Task (
			null,
			() => {
				// Holds the FSM in END_REFLECT until the reflect request finishes.
				if( _isDuringReflect ) {
					return TaskSystem.RESULT.RUNNING;
				}
				
				return TaskSystem.RESULT.SUCCESS;
			}));
	}

	/// <summary>
	/// CutIn開始
	/// </summary>
	protected void entryStartCutIn(TaskFSM fsm)
	{
		// Counts the distinct characters left in _playLogs after the cap; with no one moving there
		// is no cut-in.
		int peopleCnt = _playLogs.Count;

		// 歩いていない場合は、カットインの手前で return。
		if (peopleCnt <= 0 ) {
			return ;
		}

		int cardCnt = 0;
		
		// 合体ログから合体したカードの種類数を調べる
		if( this._coopLogs.Count > 0 )
		{
			Hashtable cardIds = new Hashtable();
			foreach (KeyValuePair<uint, DungeonActionLog> item in this._coopLogs)
			{
				var option = item.Value.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
				if( option == null ) continue;
				uint cardId = option.cardId;
				cardIds[cardId] = cardId;
			}
			// Counts distinct card ids, so three merge logs for the same card give a cardCnt of 1.
			// Logs without a merge option are skipped.
			cardCnt = cardIds.Count;
		}

		HashSet<string> playCharacter = new HashSet<string>();
		foreach (DictionaryEntry item in _playLogs)
		{
			string code = (string)item.Key;
			if (playCharacter.Contains(code)) continue;
			playCharacter.Add(code);
		}

		GameMainCamera cCtrl = scene.cameraCtrl;
		// TaskSystem.Tasks 内で生成
		TaskSystem.Tasks cutInTask = new TaskSystem.Tasks(); 

		// カメラ調整
		var centerPos = this.getUnitsCenter (playCharacter, true);
		// Only units already on screen with play logs are measured, since new arrivals are created
		// later, in IN.
		float cameraDist = getCameraDistFromCharacterDist(
			centerPos, 
			playCharacter);
		// Snaps the camera target to the center and starts the camera easing toward it.
		cutInTask.Add(new Task(() => {
		    _camTarget.transform.position = centerPos;
			cCtrl.setTarget(_camTarget.transform.position, cameraDist, AbstractCameraController.Target.TYPE.LERP);
		}));

		// カメラ戻るの待ち(setTargetしたけど、たどり着いてないのにカットインしちゃわないように)
		ITask waitMarqueeTask = cCtrl.createWaitCameraFixTask();
		// Waits for the camera to settle so the cut-in does not begin while it is still moving.
		cutInTask.Add(waitMarqueeTask);
		
		float timer = 0f;

		cutInTask.Add(new Task(
			() => {
				cCtrl.followTarget(_camTarget, cameraDist, 
				                   AbstractCameraController.Target.TYPE.CONSTANT, CAM_POS_SPD);
			},
		() => {
				// もし、カットイン中に、キャラクター生成が遅れて追従できていなかったとしても
				// ダミーオブジェクトを追い続ける。
				if (_camTarget != null)
				{
					// Each frame the target is moved to the current center of the moving units, so
					// the camera follows them during the moves at CAM_POS_SPD.
					Vector3 pos = getUnitsCenter (playCharacter);
					_camTarget.transform.position = pos;
				}

				timer += Time.deltaTime;

				// The follow runs for at least PLAY_CUT_IN_MIN_SEC, one second. After that it
				// keeps running only while _keepCutIn is true, and clamping the timer stops it
				// from growing without bound.
				if (timer < PLAY_CUT_IN_MIN_SEC)
				{
					// 最小時間以下の場合は待ちを継続
					return TaskSystem.RESULT.RUNNING;
				}
				timer = PLAY_CUT_IN_MIN_SEC;

				if (_keepCutIn) 
				{
					// _keepCutIn無効になったらカットイン終了
					// ループを継続
					return TaskSystem.RESULT.RUNNING;
				} 
				return TaskSystem.RESULT.SUCCESS;
			}
			,() => cCtrl.clearTarget()));

		// コントロールキャラクターのカットイン
		TaskSystem.Tasks cutInTasks = new TaskSystem.Tasks();
		addCutInTasks(cutInTasks
		              , (RealPlayerCutIn cutIn) => 
		              	cutIn.setPlayCut((uint)peopleCnt, (uint)cardCnt)
		              , cutInTask
		              , null); // カットインを出すついでに、カメラを動かす

		// The cut-in goes on its own queue, which update() runs alongside the FSM, so IN, PLAY and
		// OUT play while it is showing.
		_cutInTaskQ.add (cutInTasks);

		// cutInを終わらせるためにフラグを入れる
		_keepCutIn = true;
	}

	/// <summary>
	/// 退場してもらうためのイベント付きキャラクターを退場させる
	/// </summary>
	protected void entryOutPre(TaskFSM fsm) {

		// キャラクター退場
		addUnitOutTasks(fsm, this._exitCodesPre);

		// 削除分を片付ける
		addCleanUpDelUnitsTasks(fsm);
	}
	
	/// <summary>
	/// ログが来ていてまだ存在しないプレイヤーを登場させる。
	/// </summary>
	protected virtual void entryIn(TaskFSM fsm)
	{
		// Turns with no moves create no units.
		if(this._playLogs == null || this._playLogs.Count <= 0) return;
		
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		
		PlayerDriver dPlayer = SingletonBase<DataManager>.getInstance().player;
		foreach (DictionaryEntry item in this._playLogs)
		{
			string charaCode = item.Key as string;
			// Only characters without a unit on screen get one; units already present just receive
			// their logs in PLAY.
			if (this._rPlayers.ContainsKey(charaCode)) continue;
			
			AbstractPlayer abstractPlayer = dPlayer.get(charaCode);
			RealPlayerCharacter chara = abstractPlayer.findCharacterByCode(charaCode) as RealPlayerCharacter;

			GameMainRealPlayerUnit unit = createUnit(tasks, chara);
			this._rPlayers.Add(charaCode, unit);

			// The character is set to the snapshot of the first log in its sorted group. This
			// happens while building the list, before the queued entry animation runs.
			DungeonActionLog snap = (item.Value as DungeonGroup.SortedDungeonActLogs).First ();
			chara.updateByActionLogBeforeData (snap.snapshot);
		}
		
		// All new units' entry tasks are added as one group.
		fsm.add(tasks);
	}

	/// <summary>
	/// キャラクター移動
	/// </summary>
	private void entryPlay(TaskFSM fsm)
	{
		if(this._playLogs.Count <= 0)
		{
			return;
		}
		
		foreach (DictionaryEntry item in this._playLogs)
		{
			string charaCode = item.Key as string;
			DungeonGroup.SortedDungeonActLogs logs = item.Value as DungeonGroup.SortedDungeonActLogs;

			// ログを登場しているユニットに配る
			this.distributeActLogs( charaCode, logs );
		}
		// The play logs are consumed here, so states after PLAY see an empty _playLogs.
		this._playLogs.Clear();


		// ユニット位置再計算
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		tasks.Add (new Task (() => {
			// 移動中はアイコンを非表示にしておきます
			foreach (DictionaryEntry item in this._rPlayers)
			{
				GameMainRealPlayerUnit unit = item.Value as GameMainRealPlayerUnit;
				// Icons are hidden while units move and shown again once every unit's move ends.
				unit.icon.undisp ();
			}
		}));
		
		// createAllTask starts every unit's move in the same tick, since the delay is 0, and
		// finishes when all of them report isEnd or isDel.
		tasks.add(createAllTask(u =>
		{
			u.startPlay();
		}));

		tasks.Add (new Task (() => {
			// 移動が終わったら、アイコンを表示します
			foreach (DictionaryEntry item in this._rPlayers)
			{
				GameMainRealPlayerUnit unit = item.Value as GameMainRealPlayerUnit;
				unit.icon.disp ();
			}
		}));

		fsm.add(tasks);
	}
	
	/// <summary>
	/// ダンジョンから退場させる。ポイント移動する場合は残って、いなくなる場合は退場している。
	/// </summary>
	protected void entryOut(TaskFSM fsm) {
		
		// 退場
		addUnitOutTasks(fsm, this._exitCodesAll);
	}

	/// <summary>
	/// カットイン終了
	/// </summary>
	protected void entryEndCutIn(TaskFSM fsm)
	{
		// フィールド内のキャラクター更新
		addUpdateFieldTasks(fsm);

		// cutInを終わらせる
		_keepCutIn = false;
		// Clearing _keepCutIn lets the follow loop succeed, and the FSM then waits here until the
		// cut-in queue is empty.
		fsm.add (new Task (null, 
		                   () => _cutInTaskQ.isEmpty ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.RUNNING, 
		                   null));
	}

	/// <summary>
	/// DungeonActionLogの情報をもとに更新を行う
	/// </summary>
	protected virtual void entryUpdate(TaskFSM fsm)
	{
		// 合体演出
		if (this._updateLogs.Count > 0 && this._coopLogs.Count > 0) {

			// forceDirection 演出が強制的を加算してほしいカードがいくか
			int numOfTmForce = 0;
				
			// 何体来るか
			HashSet<string> distinctCharacterCodes = new HashSet<string>();
			foreach (KeyValuePair<uint, DungeonActionLog> item in this._coopLogs) {
				DungeonActionLog log = item.Value;
				
				var coopOption = log.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
				// Merge logs with a missing or invalid option are not counted, so they alone are
				// enough to make the count check below trigger the shared effect.
				if (coopOption == null || coopOption .isInvalid)continue;

				MasterCard masterCard = SingletonBase<DataManager>.getInstance ().masterCard.get (coopOption.cardId);
				if (masterCard.forceDirection == false) {
					continue;
				}
				// Counts merge logs whose card forces its own presentation.
				++numOfTmForce;

				// 重複なしの数を計測する
				if (distinctCharacterCodes.Contains (log.characterCode)) {
					continue;
				}
				distinctCharacterCodes.Add (log.characterCode);
			}

			// The shared merge effect plays when at least one merge log is not a
			// forced-presentation card. For example, with 3 merge logs and 1 forced card, 3 > 1,
			// so it plays; with every card forced, it is skipped.
			if (this._coopLogs.Count > numOfTmForce) {
				// フォーカスを外し中央位置
				var cCtrl = scene.cameraCtrl;
				// The effect is placed at the camera's current follow position, so it appears in
				// the middle of the view.
				AbstractEffect.Param param = new AbstractEffect.Param (cCtrl.followPos, Vector3.zero, Vector3.one, string.Empty);

				fsm.add (new Task (() => {
					// effect
					SingletonBaseWithGameObject<EffectManager>.getInstance ().emitByName (
						PathDef.PACK_TYPE.EFFECT_F_KYOUTOU,
						"ef_f_kyoutou/ef_f_kyoutou",
						scene.dungeonObjRoot.transform, // 親
						param,0);
				}));

				// The sound effect starts 0.35 s after the visual effect.
				fsm.add (new WaitTimeTask (0.35f));

				// sound
				fsm.add (new Task (() => {
					SingletonBaseWithGameObject<SoundManager>.getInstance ().playSE (SoundDef.SE_DUNGEON.DUN0801B_ANIMAL);
				}));
			}
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		
		// 更新
		addUpdateTasksByLogs(tasks);
		fsm.add(tasks);
		tasks.Clear();

		// 削除分を片付ける
		addCleanUpDelUnitsTasks(fsm);

		// フィールド内のキャラクター更新
		addUpdateFieldTasks(fsm);

		// 影響された状態の演出
		this.addRealPlayerConditionEffectTasks(fsm);
	}

	/// <summary>
	/// 合体結果の表示
	/// </summary>
	protected virtual void entryResult(TaskFSM fsm){
		// Without merge logs the result stage only releases the freeze from reflect.
		if (this._coopLogs.Count <= 0) {
			// No merge results to show, so this only releases the update hold set by
			// entryStartReflect.
			this._scene.cockpitCtrl.setStopUpdateCondition (false);
			return;
		}
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		
		var pCtrl = scene.unitCtrl.playerCtrl;

		// 参加:観戦種別演出間
		var player = pCtrl.chara;
		var dMgr = SingletonBase<DataManager>.getInstance();
		// Spectators in a hero dungeon get no delta cut-in. They never had the hold set, since
		// entryStartReflect returned early for them.
		if ( !dMgr.masterDungeonRequire.isHeroDungeon(player.dungeon.dungeonId)
		    || !player.heroDungeonEntry.isAudience ){
			// Reads the delta built from the cache in entryStartReflect and shows it as a cut-in.
			var delta = pCtrl.chara.createActionLogDeltaFromCache();
			this.addConditionDeltaCutInTasks(tasks, delta);

			// 演出の合間に影響反映
			tasks.Add (new Task (() => {
				// 影響反映の停止を解除
				this._scene.cockpitCtrl.setStopUpdateCondition (false);
			}));

		}
		var pMgr = dMgr.player;
		var cMgr = dMgr.masterCard;


		RankersActionResultScrollviewDialogParam dg = new RankersActionResultScrollviewDialogParam ();

		foreach (var kv in this._coopLogs) {
		
			DungeonActionLog log = kv.Value;
			
			// 合体オプションが取れない時はスルー
			var op = log.deltaData.getOption<DungeonActionLog.DeltaData.CoopCardOption>();
			// Logs without a merge option add no row to the dialog.
			if (op == null) continue;

			// カード生成
			MasterCard mCard = cMgr.get (op.cardId);
			// A card is built from the master card and the log's random values so the dialog can
			// display the merged card.
			Card card = CardFactory.create (0, mCard, op.randValues.ToArray());

			// 合体したプレイヤー
			uint playerId = log.playerId;
			string charaCode = log.characterCode;

			// プレイヤーを抜き出す
			RealPlayer p = pMgr.getRealPlayer (playerId);
			// 合体したキャラ
			AbstractCharacter getterCharacter = p.findCharacterByCode(charaCode);
			
			dg.addData (pCtrl.chara.dispRequest, getterCharacter, card);

		}
		var uuid = dMgr.uuid.uuid;
		// The dialog can be skipped by an option, but the icon dialog below is still given the
		// result data.
		if (!uuid.isSkip(Uuid.SKIP_OPTIONS.REAL_PC_COOP_DIALOG))
		{
			tasks.Add (new GameMainWaitDialogTask (dg));
		}

		if (this._scene.gjReceiver != null) {
			this._scene.gjReceiver.setIconDialogParam( dg );
		}
		fsm.add(tasks);
	}

	/// <summary>
	/// イベント開始
	/// </summary>
	protected void entryEvent(TaskFSM fsm)
	{
		var uuid = SingletonBase<DataManager>.getInstance().uuid.uuid;
		// When events are set to be skipped, no tasks are queued and the exec handler moves on to
		// END.
		if (uuid.isSkip(Uuid.SKIP_OPTIONS.REAL_PC_EVENT))
		{
			return;
		}

		foreach (DictionaryEntry item in _rPlayers)
		{
			GameMainRealPlayerUnit ru = item.Value as GameMainRealPlayerUnit;
			
			// Each unit's event runs as a separate queued task, so the units play their events one
			// after another.
			fsm.add (createUnitTask (ru, u => {
				u.startEvent ();
			}));
		}
	}

	/// <summary>
	/// リプライ
	/// </summary>
	protected void entryReply(TaskFSM fsm)
	{
		// 自分
		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		
		// getReplys is virtual, so a subclass can supply replies from somewhere else.
		List<Reply> replys = this.getReplys ();
		if(replys.Count <= 0) return;

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		
		tasks.add(new Task(() => {
			// The camera closes in on the player's own character for the replies.
			scene.cameraCtrl.setTarget(pCtrl.obj.transform.position,
			                           GameMainCamera.CAMERA_DISTANCE_TYPE.CLOSE_UP,
			                           AbstractCameraController.Target.TYPE.LERP);

        }));

		// charaCodeから取ってくる専用
		Dictionary<string, AbstractCharacter> charas = new Dictionary<string, AbstractCharacter>();
		foreach(Reply reply in replys)
		{
			// A character that sent several replies gets a single unit.
			if(charas.ContainsKey(reply.character.characterCode)) continue;
			charas.Add(reply.character.characterCode, reply.character);
		}
		
		List<GameMainRealPlayerUnit> replyUnits = new List<GameMainRealPlayerUnit>();
		List<GameMainRealPlayerUnit> tempUnits = new List<GameMainRealPlayerUnit>();
		// The foreach casts each value to RealPlayerCharacter; null values are skipped explicitly.
		foreach(RealPlayerCharacter chara in charas.Values)
		{
			if(chara == null) continue;

			// 取得(現れているかどうか)
			string charaCode = chara.characterCode;
			if(_rPlayers.ContainsKey(charaCode))
			{
				var liveUnit = _rPlayers[charaCode] as GameMainRealPlayerUnit;
				// A unit on screen is reused only when its character id matches, otherwise a
				// temporary unit is built.
				if( liveUnit.chara.characterId == chara.characterId )
				{
					// 同じならそれを使用する
					replyUnits.Add(liveUnit);
					continue;
				}
				// キャラクター違うからスルー
			}
			
			// 設定(ダンジョンには現れていないから、臨時で作る)
			chara.dungeon.dungeonId = pCtrl.chara.dungeon.dungeonId;
			chara.dungeon.floorId = pCtrl.chara.dungeon.floorId;
			chara.dungeon.pointId = pCtrl.chara.dungeon.pointId;
			chara.dungeon.appearId = pCtrl.chara.dungeon.appearId;
			chara.dungeon.groupId = pCtrl.chara.dungeon.groupId;
			
			// ユニット作成
			GameMainRealPlayerUnit unit = createUnit(tasks, chara, true);
			replyUnits.Add(unit);
			tempUnits.Add(unit);
		}

		// 同じポイントのキャラクターを退避
		List<ISceneUnit> mySpots = getUnits( pCtrl.chara.dungeon.pointId );
		foreach (GameMainRealPlayerUnit item in mySpots)
		{
			if (item == null) continue;
			item.addVanishTasks(tasks);
		}

		// Reply
		tasks.add(
			createUnitsTask(
				replyUnits, 
				u =>
				{
					u.startReply();
				}, 
				REPLY_DELAY
			)
		);
		
		// Exit
		tasks.add(
			createUnitsTask(
				tempUnits, 
				u =>
				{
					u.startExit();
				}
			)
		);

		// After the temporary units exit, their characters' dungeon location is reset to 0 so they
		// no longer count as being in the dungeon.
		tasks.add(new Task(() => {
			tempUnits.ForEach(unit => {
				RealPlayerCharacter chara = unit.chara;
				// dungeon情報をクリアしておく。
				chara.dungeon.dungeonId = 0;
				chara.dungeon.floorId = 0;
				chara.dungeon.pointId = 0;
				chara.dungeon.appearId = 0;
				chara.dungeon.groupId = 0;
			});
		}));

		fsm.add(tasks);
		tasks.Clear();

		TaskSystem.Tasks tasksReflect = new TaskSystem.Tasks();

		// カットイン
		int curAssistCnt = pCtrl.chara.playerDungeon.assistCharacters.Count; // 表示用
		uint curLuckMax = pCtrl.chara.luckMax; // 表示用
		TaskSystem.Tasks clearTasks = new TaskSystem.Tasks();
		clearTasks.Add(new Task(() => {
			// Received replies are cleared on the player while the cut-in is showing, followed by
			// a one-second wait.
			pCtrl.chara.playerDungeon.clearReceivedReplys();
		}));
		clearTasks.Add(new WaitTimeTask(1f));
		this.addCutInTasks (
			tasksReflect
			, cutIn => {
				cutIn.setReplyCut (replys, curAssistCnt, curLuckMax);
			} 
			, clearTasks
			, null);

		this.addUpdateFieldTasks (tasksReflect);

		// キャラクター登場演出
		foreach (GameMainRealPlayerUnit item in mySpots)
		{
			if (item == null) continue;
			item.addAppearTasks(tasksReflect);
		}

		// API送ってあげる
		replyNetworkApiTask( fsm, tasksReflect, replys );
	}

	/// <summary>
	/// Override point for where replies come from; by default it reads the player's received
	/// replies.
	/// </summary>
	protected virtual List<Reply >getReplys(){
		return this.scene.unitCtrl.playerCtrl.chara.playerDungeon.getReceivedReplys ();
	}

	/// <summary>
	/// ネットAPIを投げる。
	/// </summary>
	protected virtual void replyNetworkApiTask(TaskFSM fsm, TaskSystem.Tasks tasks, List<Reply> replys){
		// API送ってあげる
		NetworkApiDungeonReceiveReplys api = new NetworkApiDungeonReceiveReplys();
		// Sends the same replies that were just played back.
		api.replys = replys;

		fsm.add(new NetworkApiTask(api, tasks));
	}

	/// <summary>
	/// 待機から次の処理を実行させる
	/// </summary>
	protected FSMSystem.ACTION execWaitQToNext(TaskFSM fsm)
	{
		// Runs on the state's exec step and moves on to the next state in order.
		fsm.next();
		return 0;
	}
	
	/// <summary>
	/// 待機から処理を終わらせる
	/// </summary>
	protected FSMSystem.ACTION execWaitQToEnd(TaskFSM fsm)
	{
		// Used by EVENT and REPLY to end the sequence, which lets addStartTasks park the FSM in
		// IDLE.
		fsm.setNextState(SEQ.END);
		return 0;
	}
	
	/// <summary>
	/// 待機状態に戻す
	/// </summary>
	protected FSMSystem.ACTION execWaitQToIdle(TaskFSM fsm)
	{
		fsm.setNextState(SEQ.IDLE);
		return 0;
	}
	
	/// <summary>
	/// 全てのユニットのタスク
	/// </summary>
	private ITask createAllTask(Task<GameMainRealPlayerUnit>.TaskInit init, float delay = 0f)
	{
		// Takes the units on screen when the task is created; units added later are not included.
		List<GameMainRealPlayerUnit> units = _rPlayers.ToValueList<GameMainRealPlayerUnit>();
		return createUnitsTask(units, init, delay);
	}
	
	/// <summary>
	/// 指定のユニットのみ
	/// </summary>
	private ITask createUnitsTask(List<GameMainRealPlayerUnit> units, Task<GameMainRealPlayerUnit>.TaskInit init, float delay = 0f)
	{
		// readyUnits is a copy, so the caller's list is not changed as units are started.
		List<GameMainRealPlayerUnit> readyUnits = new List<GameMainRealPlayerUnit>(units);
		List<GameMainRealPlayerUnit> execUnits = new List<GameMainRealPlayerUnit>();
		
		float timer = 0f;
		
		return new Task(
			null,
			() => {
				// The task succeeds only when no unit is waiting and every started unit reports
				// isEnd or isDel; an empty list succeeds on the first tick.
				bool isSuccess = true;
				
				foreach(GameMainRealPlayerUnit unit in execUnits)
				{
					unit.update();
					
					if(!isEndUnitTask(unit))
					{
						isSuccess = false;
					}
				}
				
				if(readyUnits.Count > 0)
				{
					timer += Time.deltaTime;
					List<GameMainRealPlayerUnit> newReadyUnits = new List<GameMainRealPlayerUnit>();
					
					foreach(GameMainRealPlayerUnit unit in readyUnits)
					{
						// A waiting unit starts once the timer reaches the delay or the last
						// started unit has finished. Resetting the timer after each start spaces
						// them out: with a 0.5 s delay, the second unit starts about 0.5 s after
						// the first unless the first ends sooner. With a delay of 0, every unit
						// starts in the same tick.
						if(timer >= delay || (execUnits.Count > 0 && isEndUnitTask(execUnits.Last())))
						{
							init(unit);
							unit.update();
							execUnits.Add(unit);
							timer = 0f;
						}
						else
						{
							newReadyUnits.Add(unit);
						}
					}
					
					readyUnits = newReadyUnits;
					// Any tick that still had waiting units at its start returns RUNNING.
					isSuccess = false;
				}
				
				if(isSuccess)
				{
					foreach(GameMainRealPlayerUnit unit in readyUnits)
					{
						unit.reset();
					}
					return TaskSystem.RESULT.SUCCESS;
				}
				
				return TaskSystem.RESULT.RUNNING;
			},
			null
		);
	}
	
	/// <summary>
	/// ユニットのタスクを作成
	/// </summary>
	protected virtual ITask createUnitTask(GameMainRealPlayerUnit unit, Task<GameMainRealPlayerUnit>.TaskInit init)
	{
		// init runs once when the task starts, and the unit is updated each tick until it
		// finishes.
		return new Task<GameMainRealPlayerUnit>(
			unit,
			init,
			u =>
			{
				u.update();
				if(isEndUnitTask(u))
				{
					// The unit is reset as soon as it finishes.
					u.reset();
					return TaskSystem.RESULT.SUCCESS;
				}
				
				return TaskSystem.RESULT.RUNNING;
			}
		);
	}
	
	
	/// <summary>
	/// ユニットのタスクが終わったか
	/// </summary>
	protected bool isEndUnitTask(GameMainRealPlayerUnit unit)
	{
		// A unit marked for deletion also counts as finished, so tasks waiting on it do not stall.
		return (unit.isEnd || unit.isDel);
	}
	
	protected void updateRealPCList()
	{
		// Pushes the characters of every unit on screen into the floor's real-player list.
		List<RealPlayerCharacter> charaList = new List<RealPlayerCharacter>();
		foreach (DictionaryEntry item in _rPlayers)
		{
			var ru = item.Value as GameMainRealPlayerUnit;
			RealPlayerCharacter chara = ru.chara;
			charaList.Add(chara);
		}
		CharacterDungeonFloor currentFloor = scene.unitCtrl.playerCtrl.chara.getPlayingDungeonFloor();
		currentFloor.updateRealPCList( charaList );
	}

	/// <summary>
	/// ユニットの中心位置を返す。
	/// 取得できなかった時は、ダンジョンの中心を返す。
	/// </summary>
	private Vector3 getUnitsCenter(HashSet<string> characterCodes = null, bool isIncludeLogs = false){

		// With a null or empty code set, every unit on screen is counted.
		List<Vector3> poss = new List<Vector3>();

		foreach (DictionaryEntry item in this._rPlayers)
		{
			GameMainRealPlayerUnit ru = item.Value as GameMainRealPlayerUnit;

			// 絞り込み中で、ヒットしていなかったら除外
			if( characterCodes != null && characterCodes.Count > 0 
			   && !characterCodes.Contains(ru.chara.characterCode)) 
			{
				continue;
			}

			// オブジェクトの存在確認
			GameObject o = ru.obj;
			if( o == null ) continue;
			poss.Add( o.transform.position );
		}

		// これから登場するキャラの位置も入れる
		if( isIncludeLogs ){
			foreach (DictionaryEntry item in this._playLogs)
			{
				string charaCode = item.Key as string;
				if (this._rPlayers.ContainsKey(charaCode)) continue;

				DungeonGroup.SortedDungeonActLogs orderedLogs = item.Value as DungeonGroup.SortedDungeonActLogs;
				// Uses the first log from getPlayMoveLogs; characters with no such logs add no
				// position.
				DungeonGroup.SortedDungeonActLogs actionedLogs = GameMainRealPlayerUnit.getPlayMoveLogs( orderedLogs, true );

				if( actionedLogs.Count <= 0 ) continue;
				
				DungeonActionLog actionedLog = actionedLogs.First();
				
				// 存在するポイントであることを確認
				uint pointId = actionedLog.snapshot.pointId;
				// Points that do not exist in the dungeon are skipped rather than looked up.
				if (!this._scene.dungeonCtrl.isExistPoint (pointId)) {
					continue;
				}
				GameMainDungeonPoint point = this._scene.dungeonCtrl.getPoint (pointId);				

				poss.Add( point.data.data.pos );
			}
		}

		// With no positions at all, the dungeon center is used.
		if (poss.Count <= 0) {
			return scene.dungeonCtrl.dungeonCenter;
		}

		Vector3 res = VectorExtension.Center(poss.ToArray());
		return res;
	}

	/// <summary>
	/// ログの中にあるキャラクターの位置から、カメラの引く位置を取得します。
	/// </summary>
	private float getCameraDistFromCharacterDist(Vector3 pos, HashSet<string> characterCodes = null){

		foreach (DictionaryEntry item in this._rPlayers)
		{
			GameMainRealPlayerUnit ru = item.Value as GameMainRealPlayerUnit;
			
			// 絞り込み中で、ヒットしていなかったら除外
			if( characterCodes != null && characterCodes.Count > 0 
			   && !characterCodes.Contains(ru.chara.characterCode)) 
			{
				continue;
			}
			
			// オブジェクトの存在確認
			GameObject o = ru.obj;
			if( o == null ) continue;

			// 場合によっては行っていない。
			if (!this._playLogs.ContainsKey (ru.chara.characterCode)) {
				continue;
			}

			// 一人でも遠ざかったら、遠ざかる
			Vector3 distance = pos - o.transform.position;

			// The squared distance is compared with SO_FAR_CAMERA_DIST (6,000,000), so any moving
			// unit about 2449.5 or more from the center switches to the fixed 25000 distance.
			if (distance.sqrMagnitude > SO_FAR_CAMERA_DIST) {
				return 25000f;
			}
		}

		return GameMainCamera.getDist(GameMainCamera.CAMERA_DISTANCE_TYPE.FAR);
	}

	/// <summary>
	/// キャラクター退場
	/// </summary>
	private bool addUnitOutTasks(ITaskHolder tasks, List<string> outCharaCodes)
	{
		// Returns false with nothing queued for a null or empty list.
		if(outCharaCodes == null || outCharaCodes.Count <= 0)
		{
			return false;
		}
		
		List<GameMainRealPlayerUnit> unitList = new List<GameMainRealPlayerUnit>();
		foreach(string charaCode in outCharaCodes)
		{
			if(!_rPlayers.ContainsKey(charaCode)) continue;
			
			GameMainRealPlayerUnit unit = _rPlayers[charaCode] as GameMainRealPlayerUnit;
			if(unit == null) continue;
			unitList.Add(unit);

			// The condition effect is cleared when the tasks are built, before the exit animation
			// plays.
			_scene.dungeonCtrl.clearRealPlayerConditionEffect(unit);
		}
		
		// キャラクター退場
		tasks.add(
			createUnitsTask(
				unitList, 
				u =>
                {
					// Every listed unit starts its exit in the same tick, since no delay is given.
					u.startExit();
				}
            ));

		return true;
	}

	/// <summary>
	/// 変化状態を反映して演出
	/// </summary>
	protected bool addConditionDeltaCutInTasks(TaskSystem.Tasks tasks, DungeonActionLog.DeltaData delta)
	{
		// Forwards to the shared scene helper, so this class and other controllers show condition
		// deltas the same way.
		return GameMainSceneUtils.addConditionDeltaCutInTasks(tasks, scene, delta);
	}

	/// <summary>
	/// 削除分を片付ける
	/// </summary>
	private bool addCleanUpDelUnitsTasks(ITaskHolder tasks)
	{
		tasks.add( new Task( () => {
			// A new table is built instead of removing entries, because a Hashtable cannot be
			// changed while it is being enumerated.
			Hashtable newRPlayers = new Hashtable();
			
			foreach (DictionaryEntry entry in this._rPlayers)
			{
				string key = entry.Key as string;
				GameMainRealPlayerUnit unit = entry.Value as GameMainRealPlayerUnit;
				
				if (unit.isDel == false)
				{
					newRPlayers.Add(key, unit);
				}
				else
				{
					// Deleted units have their group id reset and are removed at once; every other
					// unit is kept.
					unit.chara.dungeon.groupId = 0;
					unit.exitImmediately();
				}
			}
			
			this._rPlayers = newRPlayers;
		}));
		
		return true;
	}

	/// <summary>
	/// フィールド状態の更新に必要なリストを作成
	/// </summary>
	private bool addUpdateFieldTasks(ITaskHolder tasks)
	{
		// Refreshes the floor's real-player list first, then the dungeon's real-player production,
		// in that order.
		tasks.add(new Task(() => {
			updateRealPCList();

			GameMainDungeon d = scene.dungeonCtrl;
			d.updateRealPlayerProduction();
		}));
		
		return true;
	}
	
	/// <summary>
	/// 影響されている状態のエフェクトを使用する
	/// </summary>
	protected void addRealPlayerConditionEffectTasks(ITaskHolder tasks)
	{
		List<ISceneUnit> units = getUnits();
		foreach(ISceneUnit unit in units)
		{
			// Only units that are AbstractPlayerController instances queue condition effects;
			// other units are skipped.
			var player = unit as AbstractPlayerController;
			if (player == null) continue;
			player.addConditionEffectTasks(tasks);
		}
    }

	/// <summary>
	/// ユニット作成
	/// </summary>
	protected virtual GameMainRealPlayerUnit createUnit(ITaskHolder tasks, AbstractCharacter chara, bool noEntry = false)
	{
		// The character must be a non-null RealPlayerCharacter; the asserts report otherwise.
		Sys.assert (chara != null, "chara is null");
		RealPlayerCharacter rpc = chara as RealPlayerCharacter;
		Sys.assert (rpc != null, "character is not RealPC. character code : " + chara.characterCode);
		
		GameMainRealPlayerUnit unit = new GameMainRealPlayerUnit(rpc, scene);

		// Temporary reply units pass noEntry = true so no entry animation is queued for them.
		if(!noEntry)
		{
			// 登場開始
			tasks.add(
				createUnitTask(unit, u =>
				{
					u.startEntry();
				}));
		}

		return unit;
	}

	/// <summary>
	/// 1人分の行動ログを登場している人に配る
	/// </summary>
	private void distributeActLogs(string charaCode, DungeonGroup.SortedDungeonActLogs logs)
	{
		if (logs == null) return;
		// Logs for characters without a unit on screen are dropped.
		if (!this._rPlayers.ContainsKey (charaCode)) return;
		
		GameMainRealPlayerUnit target = this._rPlayers[charaCode] as GameMainRealPlayerUnit;

		// バリデーション
		foreach (KeyValuePair<uint, DungeonActionLog> it in logs) {
			DungeonActionLog log = it.Value;
			string c = log.characterCode;
			// Each log must belong to the character it is handed to; the assert reports any that
			// do not.
			Sys.assert (c.Equals(charaCode), "distribute act log target character is invalid.");

			target.addActLogs(log);
		}
	}

	/// <summary>
	/// ログをもとに更新タスクを作成
	/// </summary>
	private bool addUpdateTasksByLogs(TaskSystem.Tasks tasks)
	{
		// Returns false and queues nothing when there are no update logs.
		if (this._updateLogs.Count <= 0) return false;
		
		TaskSystem.Tasks applyModelTasks = new TaskSystem.Tasks();
		
		// 分配
		foreach (KeyValuePair<uint, DungeonActionLog> item in this._updateLogs)
		{
			DungeonActionLog log = item.Value;
			string charaCode = log.characterCode;
			
			// ユニットが存在しないキャラクターはスルー
			if(!this._rPlayers.ContainsKey(charaCode)) continue;
			
			// 引き渡し
			GameMainRealPlayerUnit ru = this._rPlayers[charaCode] as GameMainRealPlayerUnit;
			// Each log's own tasks go into tasks, while model changes are collected separately in
			// applyModelTasks.
			ru.addUpdateTasksByLog(tasks, applyModelTasks, log);
		}

		// 全員のタスクの後に、モデルを処理する
		tasks.AddRange(applyModelTasks);
		
		foreach (DictionaryEntry item in _rPlayers)
		{
			GameMainRealPlayerUnit ru = item.Value as GameMainRealPlayerUnit;
			if( ru == null ) continue;
			ru.addAfterUpdateTasks(tasks);
		}

		return true;
	}
	/// <summary>
	/// 名前付きsort用class
	/// </summary>
	protected class LastLogId : IComparable
	{
		private uint _lastLogId;
		public uint lastLogId
		{
			get{ return _lastLogId; }
		}
		
		private string _charaCode = string.Empty;
		public string charaCode
		{
			get{ return _charaCode; }
		}
		
		public LastLogId(string characterCode, uint lastLogId)
		{
			_charaCode = characterCode;
			_lastLogId = lastLogId;
		}

		public int CompareTo(object obj)
		{
			var other = obj as LastLogId;
			if (other == null) return 1;
			// The comparison is reversed, so higher ids sort first: ids 40 and 55 sort as 55, 40.
			// An object that is not a LastLogId compares as smaller than this one.
			return other.lastLogId.CompareTo(this.lastLogId);
		}
	}
}
