/*
 * Drives one eliminator on the dungeon board. The constructor loads its dungeon data, sound packs
 * and effect packs asynchronously, and init() rebuilds the model, icon and looping effect for the
 * saved form once the data arrives. Callers use the public add*Tasks methods to append staged
 * presentation tasks, while form, point and flag changes are mostly written at once as the tasks
 * are built. addProcessTasks and addUpdateTasks enter the private TaskFSM at START_ACT or UPDATE
 * and pump it through update() until it is back at IDLE. _effHdl holds the one looping effect;
 * destroy() releases it and every loaded resource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMainEliminatorUnit : IDisposable, ISceneUnit {
	//==============================================================================
	// 定数
	//==============================================================================
	private const int TRAIL_RATE_LESS = 100;			// トレイル率（万）（下限）
	private const int TRAIL_RATE_MAX = 100;				// トレイル率（万）（上限）

	/// <summary>
	/// Fraction of the way from the hit player toward the eliminator at which the stolen effect's
	/// arc peaks. Example: start (0,0,0), end (1000,0,0) gives a via point at (300,1500,0) once the
	/// height below is added.
	/// </summary>
	public const float STEAL_VIA_POS_RATIO = 0.3f;		// 盗む演出用の経由地点の割合
	/// <summary>
	/// World-space height added to the steal arc's via point, so the flight rises well above the
	/// board.
	/// </summary>
	public const float STEAL_VIA_POS_HEIGHT = 1500.0f;	// 盗む演出用の経由地点の高さ
	/// <summary>
	/// Fallback speed for GameMainEntityViaMoveTask when the dungeon data's stealSpeed is zero or
	/// negative.
	/// </summary>
	public const float STEAL_EFFECT_SPEED = 1.0f;		// 盗む演出の速度

	/// <summary>
	/// The jump arc peaks halfway between the two points: from (0,0,0) to (400,0,0) the via point
	/// is (200,800,0).
	/// </summary>
	public const float JUMP_VIA_POS_RATIO = 0.5f;		// ジャンプ演出用の経由地点の割合
	/// <summary>
	/// Height added to the jump arc's via point.
	/// </summary>
	public const float JUMP_VIA_POS_HEIGHT = 800.0f;	// ジャンプ演出用の経由地点の高さ
	/// <summary>
	/// Used as the jump duration, not a speed, whenever the dungeon data's jumpTime is zero or
	/// negative.
	/// </summary>
	public const float JUMP_SPEED = 0.5f;				// ジャンプ速度

	/// <summary>
	/// The walk move (NORMAL) also uses these two float speeds for its GameMainEliminatorMoveTask.
	/// </summary>
	public const float FLOAT_MOVE_SPEED = 2000.0f;		// 浮遊移動速度
	public const float FLOAT_ROTATE_SPEED = 10.0f;		// 浮遊用回転速度

	/// <summary>
	/// getInitPoints keeps only points whose step count from the player lies between this and the
	/// maximum, both inclusive: 6, 7 or 8 steps.
	/// </summary>
	public const int APPEAR_DIST_PLAYER_MIN = 6;		// 出現位置とプレイヤーの距離下限

	/// <summary>
	/// Also the search limit passed to searchSteps, so points further away come back as 0 steps and
	/// fail the minimum.
	/// </summary>
	public const int APPEAR_DIST_PLAYER_MAX = 8;		// 出現位置とプレイヤーの距離上限

	/// <summary>
	/// Turn speed for the LookAtTask that faces the next point before each JUMP_ROT hop.
	/// </summary>
	public const float ROTATE_SPEED = 10.0f;            // 回転速度

	/// <summary>
	/// Animator trigger names. addWaitAnimEndTasks reads the same name back with GetBool to tell
	/// whether the trigger has been consumed.
	/// </summary>
	private const string TRIGGER_DAMAGE = "Act_damage";		// 出現時ダメージトリガー
	private const string TRIGGER_ATTACK = "Act_attack";		// 攻撃トリガー
	private const string TRIGGER_WALK = "Act_walk";			// 歩くトリガー
	private const string TRIGGER_IDLE = "Act_idle";			// 待機トリガー
	private const string TRIGGER_JUMP = "Act_jump";			// 跳躍トリガー
	private const string TRIGGER_JUMPEND = "Act_jumpEnd";	// 跳躍終了トリガー

	/// <summary>
	/// Used only by the JUMP attack, which plays a start pose, the hits, then an end pose.
	/// </summary>
	private const string TRIGGER_ATTACK_START = "Act_attackStart";	// 攻撃開始トリガー
	private const string TRIGGER_ATTACK_END = "Act_attackEnd";		// 攻撃終了トリガー

	//==============================================================================
	// 変数
	//==============================================================================
	private Eliminator _unit = null;

	/// <summary>
	/// Scene that owns the dungeon, unit, camera and cockpit controllers every task reaches
	/// through.
	/// </summary>
	private GameMainScene _scene = null;
	/// <summary>
	/// Created up front and reused: createModel fills it, and destroyModel clears it while the
	/// wrapper stays.
	/// </summary>
	private EliminatorModel _model = new EliminatorModel();

	/// <summary>
	/// Handle of the async EliminatorDungeonDatas load; destroy() unloads it.
	/// </summary>
	private IHandle _dataHdl = null;

	/// <summary>
	/// Every effect pack handle loaded for the main and sub postfixes; destroy() unloads them in
	/// reverse load order.
	/// </summary>
	private List<IHandle> _effPackHdls = new List<IHandle>();
	/// <summary>
	/// The single looping effect shown on the point or model (notice, gate, barrier or seal). Each
	/// emit method stops it before replacing it, and the move and fade tasks capture it when they
	/// are built.
	/// </summary>
	private IHandle _effHdl = null;

	/// <summary>
	/// Filled only inside the cockpitIconCreate callback, so it is null until that callback runs
	/// and again after destroyModel.
	/// </summary>
	private CockpitIconEliminator _icon = null;

	/// <summary>
	/// Null until the load callback stores it. The emit, attack and move builders read offsets,
	/// scales, names and timings from it, so they need the load to have finished.
	/// </summary>
	private EliminatorDungeonDatas _dungeonData = null;

	/// <summary>
	/// Set as soon as seal effect tasks are queued and cleared by addBreakSealTasks. It stops the
	/// seal effect from being queued twice, and it lets execStartAct know a barrier-break sequence
	/// is due.
	/// </summary>
	private bool _isDispSealEffect = false;

	/// <summary>
	/// Set when a NOTICE form is updated so that the next addProcessTasks is skipped once;
	/// addAppearTasks clears it when the gate opens on the player's own point.
	/// </summary>
	private bool _noticeUpdate = false;

	/// <summary>
	/// Gate window shown during ESCAPE when the sub mission has achievements; destroyModel destroys
	/// it.
	/// </summary>
	private CockpitIconEliminatorGateWindow _gateWindow = null;

	/// <summary>
	/// Sub mission that drives form changes and icon text. It is looked up from the player's
	/// processing mission in the constructor and replaced by each accepted addUpdateTasks call.
	/// </summary>
	private SubMission _subMission = null;

	/// <summary>
	/// The three flags below and the effect check make up isLoaded; each becomes true only on a
	/// successful load, or at once when there is nothing to load.
	/// </summary>
	private bool _isLoaded = false;
	private bool _isLoadedSeMain = false;
	private bool _isLoadedSeSub = false;

	/// <summary>
	/// Cut-in handle reported by addCutInTasks; destroy() stops it.
	/// </summary>
	private IHandle _cutInHdl = null;

	/// <summary>
	/// Handles of the one-shot effects emitted by the steal attack; destroy() stops and clears them
	/// all.
	/// </summary>
	private List<IHandle> _saEffHdls = new List<IHandle>();

	//==============================================================================
	// プロパティ
	//==============================================================================
	/// <summary>エリミネーターのユニットデータ（引き継ぎ用）</summary>
	public AbstractUnit unit { get { return _unit; } }

	/// <summary>
	/// Null whenever the model has not been created or has been destroyed.
	/// </summary>
	public GameObject obj { get { return _model.obj; } }

	public Eliminator data {get{return _unit;}}

	/// <summary>
	/// True only while the eliminator is out (APPEAR) and not sealed.
	/// </summary>
	public bool isThreat { get { return _unit.form == Eliminator.FORM.APPEAR && !_unit.isSeal; } }

	public CockpitIconEliminator icon { get { return _icon; } }

	/// <summary>
	/// The effect packs are polled through the manager on each read, while the data and sound flags
	/// are set by the load callbacks.
	/// </summary>
	public bool isLoaded {
		get{
			return _isLoaded &&
				_isLoadedSeMain &&
				_isLoadedSeSub &&
				isLoadedEffect();
		}
	}

	//==============================================================================
	// コンストラクタ
	//==============================================================================
	public GameMainEliminatorUnit( Eliminator data, GameMainScene scene )
	{
		// Both arguments are used without null checks from here on.
		Sys.assert( data != null, "Eliminator data is null." );
		Sys.assert( scene != null, "GameMainScene is null." );

		_unit = data;
		_scene = scene;

		// The TaskFSM field is initialised before this body runs. IDLE has no handlers, so
		// update() does nothing while idle.
		_taskFsm.init( new Dictionary<STATE, FSMState>{
			{ STATE.IDLE, null },
			{ STATE.START_ACT, new FSMState( null, execStartAct, null ) },
			{ STATE.ATTACK, new FSMState( null, execAttack, null ) },
			{ STATE.MOVE, new FSMState( null, execMove, null ) },
			{ STATE.UPDATE, new FSMState( null, execUpdate, null ) }
		} );

		// Reads the current player's processing mission; if none is found, _subMission stays null
		// until addUpdateTasks provides one.
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		Mission mission = chara.getPlayingDungeon().getMission( chara.playerDungeon.processingMissionUid );
		if ( mission != null ) {
			_subMission = mission.findSubMission( chara.playerDungeon.processingSubMissionUid );
		}

		ResourceManager resMgr = ResourceManager.getInstance();

		// Dungeon data is loaded asynchronously at critical importance and high network priority;
		// the sound and effect loads below start at the same time.
		_dataHdl = resMgr.loadAsync<EliminatorDungeonDatas>( PathDef.TYPE.DUNGEON_ELIMINATE, _unit.m.dungeonResPath,
			( res )=>{
				// On failure a CDN retry error is raised and _isLoaded stays false, so isLoaded
				// never reports ready for this attempt.
				if ( resMgr.isFailed( _dataHdl ) ) {
					ErrorManager.getInstance().error( ErrorManager.ERROR.CDN_RETRY, null );
					return;
				}

				_dungeonData = res;

				// init() needs _dungeonData, so it runs only after the data is stored and before
				// the unit is flagged as loaded.
				init();

				_isLoaded = true;
			},
			ResourceManager.IMPORTANCE.CRITICAL,
			NetworkRequest.PRIORITY.HIGH );

		// Sound packs and effect packs are requested now, in parallel with the data load; isLoaded
		// waits for all three.
		initSe();

		initEffect();
	}

	//==============================================================================
	// 実装
	//==============================================================================
	public void update()
	{
		// Runs the handler of the current FSM state; callers reach it through the tasks queued by
		// addProcessTasks and addUpdateTasks.
		_taskFsm.execute();
	}

	/// <summary>
	/// Intentionally empty: resources are released in destroy(), which callers must call
	/// themselves.
	/// </summary>
	public void Dispose()
	{
	}

	/// <summary>
	/// アップデートタスクの追加
	/// </summary>
	public bool addUpdateTasks( TaskSystem.Tasks tasks, SubMission subMission )
	{
		// Without a sub mission nothing is queued and _subMission keeps its previous value.
		if ( subMission == null ) {
			return false;
		}

		_subMission = subMission;

		// The start lambda moves the FSM to UPDATE, and the exec lambda pumps it every tick,
		// succeeding only once the state is back at IDLE.
		tasks.Add( new Task(
			()=>{
				_taskFsm.setNextState( STATE.UPDATE );
			},
			()=>{
				update();
				if ( _taskFsm.getCurState<STATE>() == STATE.IDLE ) {
					return TaskSystem.RESULT.SUCCEED;
				}
				return TaskSystem.RESULT.CONTINUE;
			},
			null ) );

		return true;
	}

	/// <summary>
	/// プロセス進行時のタスクの追加
	/// </summary>
	/// <param name="tasks">Tasks.</param>
	public bool addProcessTasks( TaskSystem.Tasks tasks )
	{
		// Consumes the skip flag set by addUpdateNoticeTasks, so exactly one process pass is
		// dropped after a notice update.
		if ( _noticeUpdate ) {
			_noticeUpdate = false;
			return false;
		}

		// Starts the FSM at START_ACT. From there execStartAct and execAttack call fsm.next(),
		// while execMove and the seal-break path set IDLE, which ends this task.
		tasks.Add( new Task(
			()=>{
				_taskFsm.setNextState( STATE.START_ACT );
			},
			()=>{
				update();
				if ( _taskFsm.getCurState<STATE>() == STATE.IDLE ) {
					return TaskSystem.RESULT.SUCCEED;
				}
				return TaskSystem.RESULT.CONTINUE;
			},
			null ) );

		return true;
	}

	/// <summary>
	/// モンスターイベント用のタスクの追加
	/// </summary>
	public bool addEliminatorEventTasks( TaskSystem.Tasks tasks )
	{
		// INITIAL and NOTICE queue nothing but still return true.
		switch ( _unit.form ) {
		case Eliminator.FORM.INITIAL:
		case Eliminator.FORM.NOTICE:
			break;

		// An eliminator that is out kills the player on encounter and reports it to the server.
		case Eliminator.FORM.APPEAR:
			addKillPlayerTasks( tasks, true );
			break;

		// ESCAPE queues one task that prepares the battle against this eliminator when it runs.
		case Eliminator.FORM.ESCAPE:
			tasks.Add( new Task(
				()=>{
					PlayerDungeonPlay dungeon = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
					// Battle setup: this eliminator becomes the battle enemy, the per-battle card
					// counter is reset and one in-battle action is counted.
					EnemyBattle db = dungeon.enemyBattle;
					db.enemy = _unit;
					dungeon.cardUseCounterInBattle.init();
					dungeon.actionCounterInDungeon.countUp( ActionCounter.TYPE.IN_BATTLE );
					// HP回復
					_unit.inBattleCharacters.Clear();
					_unit.setHp( _unit.hpMax );
					// 戦場に立っている味方一覧を記憶する
					foreach ( ISceneUnit u in _scene.unitCtrl.realCtrl.getUnits( _unit.pointId ) ) {
						GameMainRealPlayerUnit real = u as GameMainRealPlayerUnit;
						// プレイヤーのみ追加
						if ( real != null ) {
							// Dead characters are not recorded as battle participants.
							if ( real.chara.isDead() ) {
								continue;
							}
							_unit.inBattleCharacters.Add( real.chara );
						}
					}
				} ) );
			break;

		default:
			Sys.assert( false, "unknown form."+_unit.form );
			break;
		}

		return true;
	}

	/// <summary>
	/// 消滅タスクの追加
	/// </summary>
	public bool addVanishTasks( TaskSystem.Tasks tasks )
	{
		// Nothing to remove when the eliminator was never placed.
		if ( _unit.form == Eliminator.FORM.INITIAL ||
			 _unit.pointId == 0 ) {
			return false;
		}

		// The point is forced open for the whole vanish sequence and forced closed again by the
		// last task.
		tasks.Add( new Task(
			()=>{
				_scene.dungeonCtrl.getPoint( _unit.pointId ).tmpForceOpen( true );
			} ) );

		// The form is set to VANISH at build time, so the second addUpdateTasks call below always
		// takes the vanish branch. Example: from APPEAR, the first call queues the appear-update
		// sequence for NONE, and the second queues destroy().
		if ( _unit.form != Eliminator.FORM.VANISH ) {
			addUpdateTasks( tasks, _unit.form, MasterSubMission.TYPE.NONE );						// モンスターだけ消す。そうしないと扉が開く。
			_unit.form = Eliminator.FORM.VANISH;
		}

		// addUpdateVanishTasks returns false by design; that result is ignored here.
		addUpdateTasks( tasks, _unit.form, MasterSubMission.TYPE.NONE );							// モデルを消す。アイコン・演気・扉開放を消す。

		if ( _unit.pointId != 0 ) {
			GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );
			tasks.Add( new Task(
				()=>{
					setOpenPoint( point, false );													// 開放させるためのフラグを削除する。
				} ) );
		}

		// Runs after every earlier vanish task, so the forced opening lasts until the model and
		// effects are gone.
		tasks.Add( new Task(
			()=>{
				_scene.dungeonCtrl.getPoint( _unit.pointId ).tmpForceOpen( false );
			} ) );

		return true;
	}

	/// <summary>
	/// モデルの表示状態を外部からコントロール
	/// </summary>
	public void setDispModel( bool disp )
	{
		// Calls made before the model exists, or after it is destroyed, are ignored.
		if ( _model == null || _model.obj == null ) {
			return;
		}

		// Only fully visible (1) or fully hidden (0) are used; there is no partial alpha.
		float alpha = (disp) ? 1.0f : 0.0f;

		AbstractEffect eff = EffectManager.getInstance().getEffect( _effHdl );
		if ( eff != null ) {
			eff.startAlphaMode();
			eff.setAlphaRate( alpha );
		}

		// Showing enters alpha mode, sets 1 and then ends alpha mode. Hiding leaves the model in
		// alpha mode at 0, so it stays invisible until a later show.
		_model.startAlphaMode();
		_model.setAlpha( alpha );

		// The icon follows the same visibility: shown with the sub mission's display when visible,
		// hidden otherwise.
		if ( disp ) {
			if ( eff != null ) {
				eff.endAlphaMode();
			}
			_model.endAlphaMode();
			if ( _icon != null ) {
				_icon.isDisp = true;
				_icon.dispByMission( _subMission );
			}
		}
		else {
			if ( _icon != null ) {
				_icon.undisp();
			}
		}
	}

	/// <summary>
	/// 封印開始タスクの追加
	/// </summary>
	public bool addSealTasks( uint turn )
	{
		// Applies immediately instead of queuing tasks; only an eliminator that is out can be
		// sealed.
		if ( data.form != Eliminator.FORM.APPEAR ) {
			return false;
		}

		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( data.pointId );
		setOpenPoint( point, true );							// オブジェクトを出現状態にするため、ブロックを開けて、出現にする。

		data.setSealTurn( turn );								// 封印時は一択戦闘なし確定なのでここで記入

		return true;
	}

	/// <summary>
	/// 封印エフェクト開始タスクの追加
	/// </summary>
	public bool addSealEffectTasks( TaskSystem.Tasks tasks )
	{
		// Refused when the seal effect is already shown or queued, or when the eliminator is not
		// out.
		if ( _isDispSealEffect ) {
			return false;
		}
		if ( _unit.form != Eliminator.FORM.APPEAR ) {
			return false;
		}

		// The point is looked up now; the tasks open it, swap the loop effect for the seal effect
		// and switch the icon to the seal icon, in that order.
		GameMainDungeonPoint curPoint = _scene.dungeonCtrl.getPoint( data.pointId );
		tasks.Add( new Task(
			()=>{
				setOpenPoint( curPoint, true );
			} ) );

		tasks.Add( new Task(
			()=>{
				emitSealEffect( _model.obj.transform );
			} ) );
									// アイコン再作成して封印に変更.
		tasks.Add( new Task(
			()=>{
				_icon.cell.dispSealIcon();
			} ) );

		// Set at build time, so a second call before these tasks run is refused as well.
		_isDispSealEffect = true;

		return true;
	}

	/// <summary>
	/// 封印エフェクト開始タスクの追加
	/// </summary>
	public bool addSealEffectLoopTasks( ITaskHolder tasks )
	{
		// Variant for an eliminator that is already sealed, such as on restore: it plays the seal
		// loop effect directly, without opening the point.
		if ( _isDispSealEffect ) {
			return false;
		}
		if ( _unit.form != Eliminator.FORM.APPEAR ) {
			return false;
		}

		// Only sealed data may show the loop.
		if ( !data.isSeal ) {
			return false;
		}

		tasks.add( new Task(
			()=>{
				emitSealLoopEffect( _model.obj.transform );
			} ) );

		// アイコン再作成して封印に変更.
		tasks.add( new Task(
			()=>{
				_icon.cell.dispSealIcon();
			} ) );

		// Marked at build time, as in addSealEffectTasks.
		_isDispSealEffect = true;

		return true;
	}

	/// <summary>
	/// ターン経過に伴って状態を更新する
	/// </summary>
	public void updateByTurn()
	{
		// Advances the unit data first so that the icon refresh reads the new turn state.
		_unit.updateByTurn();

		updateIconByTurn();
	}

	/// <summary>
	/// ターン終了に伴って状態を更新
	/// </summary>
	public void updateByTurnEnd()
	{
		_unit.updateByTurnEnd();

		updateIconByTurn();
	}

	public void destroy()
	{
		// Visual objects go first, then the looping effect, then resources. The managers are
		// looked up with getInstanceOrNull, so destroy() still works while they are being torn
		// down.
		destroyModel();
		stopEffect();

		ResourceManager resMgr = ResourceManager.getInstanceOrNull();
		if ( resMgr != null ) {
			if ( _dataHdl != null ) {
				resMgr.unload( _dataHdl );
			}
			// Reverse mutates the list in place, so the packs are unloaded last-loaded-first.
			_effPackHdls.Reverse();
			foreach ( IHandle hdl in _effPackHdls ) {
				resMgr.unloadPack( hdl );
			}
		}

		// Unregisters the same main and sub sound packs that initSe registered; the unique packs
		// were already unregistered in their own load callbacks.
		SoundManager snd = SoundManager.getInstanceOrNull();
		if ( snd != null ) {
			string ext = _unit.m.fSndPostfixSub;
			if ( !string.IsNullOrEmpty( ext ) ) {
				snd.unregisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE, ext );
			}
			ext = _unit.m.fSndPostfixMain;
			if ( !string.IsNullOrEmpty( ext ) ) {
				snd.unregisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE, ext );
			}
		}

		// Stops the cut-in and the steal attack effects that may still be alive when the unit is
		// torn down.
		EffectManager em = EffectManager.getInstanceOrNull();
		if ( em != null ) {
			if ( _cutInHdl != null ) {
				em.stop( _cutInHdl );
				_cutInHdl = null;
			}
			foreach ( IHandle hdl in _saEffHdls ) {
				em.stop( hdl );
			}
			_saEffHdls.Clear();
		}
	}

	public bool addBlowTasks( TaskSystem.Tasks tasks )
	{
		// Only an eliminator that is out and within six steps of the player can be blown away.
		if ( !isNearPlayerCharacter() ) {
			return false;
		}

		// Returns false and leaves the eliminator in place when no spawn candidate exists.
		List<uint> pointIds = getInitPoints();
		if ( pointIds.Count <= 0 ) {
			return false;
		}

		// The old point is captured before pointId is rewritten, because the move tasks need both
		// ends.
		GameMainDungeonPoint prevPoint = _scene.dungeonCtrl.getPoint( _unit.pointId );

		// The new point is chosen at build time from getInitPoints, so it lies 6 to 8 steps from
		// the player when the player is placed.
		_unit.pointId = pointIds[UnityEngine.Random.Range( 0, pointIds.Count )];

		GameMainDungeonPoint curPoint = _scene.dungeonCtrl.getPoint( _unit.pointId );

		addBlowMoveTasks( tasks, curPoint, prevPoint );

		return true;
	}

	/// <summary>
	/// プレイヤーキャラ近傍になっていないか
	/// </summary>
	/// <returns></returns>
	public bool isNearPlayerCharacter()
	{
		// Forms other than APPEAR never count as near.
		if ( _unit.form != Eliminator.FORM.APPEAR ) {
			return false;
		}

		uint charaPointId = _scene.unitCtrl.playerCtrl.chara.dungeon.pointId;

		// searchSteps is limited to 6 steps and returns 0 when the target is not reached within
		// that limit.
		uint steps = _scene.dungeonCtrl.searchSteps(
			_unit.pointId, charaPointId, 6, null, null );
		// A result of 0 means near only when both stand on the same point; for example, with the
		// player 9 steps away the result is 0 and the points differ, so false.
		if ( steps == 0 && charaPointId != _unit.pointId ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 現在のユニット情報から、立ち去れるかどうかを判定する
	/// </summary>
	/// <returns><c>true</c>, if notice was enabled, <c>false</c> otherwise.</returns>
	public bool enableNotice()
	{
		// Only an eliminator that has not yet been placed can move to NOTICE.
		if ( _unit.form != Eliminator.FORM.INITIAL ) {
			return false;
		}

		// At least one spawn candidate must exist; the list is built again each call.
		List<uint> pointIds = getInitPoints();

		if ( pointIds.Count <= 0 ) {
			return false;
		}

		return true;
	}

	//==============================================================================
	// プライベートメソッド
	//==============================================================================
	private void init()
	{
		// Guards the load callback against a missing scene.
		if ( _scene == null ) {
			return;
		}

		// A pointId of 0 means not placed. A random candidate is chosen, and when there is none
		// the unit is reset to INITIAL.
		if ( _unit.pointId == 0 ) {
			List<uint> pointIds = getInitPoints();
			if ( pointIds.Count <= 0 ) {
				_unit.form = Eliminator.FORM.INITIAL;
				_unit.pointId = 0;
				return;
			}
			_unit.pointId = pointIds[UnityEngine.Random.Range( 0, pointIds.Count )];
		}
		// A saved point that does not exist in the loaded dungeon resets the unit to INITIAL.
		if ( !_scene.dungeonCtrl.isExistPoint( _unit.pointId ) ) {
			_unit.form = Eliminator.FORM.INITIAL;
			_unit.pointId = 0;
			return;
		}

		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );

		// Rebuilds the presentation of the saved form without playing sounds; INITIAL shows
		// nothing.
		switch ( _unit.form ) {
		case Eliminator.FORM.INITIAL:
			break;

		// NOTICE restores the opened point and the looping notice effect silently.
		case Eliminator.FORM.NOTICE:
			setOpenPoint( point, true );
			emitNoticeEffect( point.pointObj.transform, null, null, false );
			break;

		// APPEAR recreates the model and the icon that follows it, restores the barrier silently
		// and switches the BGM.
		case Eliminator.FORM.APPEAR:
			createModel();
			createIcon( _model.obj );
			emitBarrierEffect( _model.obj.transform, null, null, false );
			_scene.playBgmByEliminator();
			break;

		// ESCAPE shows only the gate loop on the point.
		case Eliminator.FORM.ESCAPE:
			emitGateEffect( point.pointObj.transform );
			break;

		default:
			Sys.assert( false, "unknown form."+_unit.form );
			break;
		}
	}

	private void initEffect()
	{
		EffectManager effectMgr = EffectManager.getInstance();

		// Main and sub effect packs are loaded only for non-empty postfixes; isLoadedEffect treats
		// an empty postfix as already loaded.
		string postfix = _unit.m.effPostfixMain;
		if ( !string.IsNullOrEmpty( postfix ) ) {
			List<IHandle> hdls = effectMgr.loadEliminatorPacks( postfix, ResourceManager.IMPORTANCE.CRITICAL, NetworkRequest.PRIORITY.HIGH );
			_effPackHdls.AddRange( hdls );
		}

		// The sub postfix follows the same rule as the main one, and its handles join the same
		// list.
		postfix = _unit.m.effPostfixSub;
		if ( !string.IsNullOrEmpty( postfix ) ) {
			List<IHandle> hdls = effectMgr.loadEliminatorPacks( postfix, ResourceManager.IMPORTANCE.CRITICAL, NetworkRequest.PRIORITY.HIGH );
			_effPackHdls.AddRange( hdls );
		}
	}
	private bool isLoadedEffect()
	{
		// Returns false as soon as a configured pack is not yet loaded.
		EffectManager effectMgr = EffectManager.getInstance();
		string postfix = _unit.m.effPostfixMain;
		if ( !string.IsNullOrEmpty( postfix ) &&
			 !effectMgr.isLoadedEliminatorPacks( postfix ) ) {
			return false;
		}
		postfix = _unit.m.effPostfixSub;
		if ( !string.IsNullOrEmpty( postfix ) &&
			 !effectMgr.isLoadedEliminatorPacks( postfix ) ) {
			return false;
		}

		return true;
	}

	private void initSe()
	{
		// Each postfix loads two packs: the tracked SE_DUNGEON_ELIMINATE pack, and a unique pack
		// that is unregistered as soon as its load finishes.
		SoundManager sm = SoundManager.getInstance();

		string sndPostfixM = _unit.m.fSndPostfixMain;
		string sndPostfixS = _unit.m.fSndPostfixSub;

		// Main pack at high priority: success sets _isLoadedSeMain, and failure raises a CDN retry
		// error and leaves it false.
		if ( !string.IsNullOrEmpty( sndPostfixM ) ) {
			sm.loadAndRegisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE, sndPostfixM,
				( bool isSuccessed )=>{
					if ( !isSuccessed ) {
						ErrorManager.getInstance().error( ErrorManager.ERROR.CDN_RETRY, null );
						return;
					}
					_isLoadedSeMain = true;
				},
				null,
				ResourceManager.IMPORTANCE.CRITICAL,
				NetworkRequest.PRIORITY.HIGH
			);
			// The unique pack loads at LOW2 priority and is unregistered in its callback whether
			// or not it succeeded; isLoaded does not wait for it.
			sm.loadAndRegisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE_UNIQUE, sndPostfixM,
				( bool isSuccessed )=>{
					sm.unregisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE_UNIQUE, sndPostfixM );
				},
				null,
				ResourceManager.IMPORTANCE.CRITICAL,
				NetworkRequest.PRIORITY.LOW2
			);
		}
		else {
			// With no main postfix there is nothing to wait for.
			_isLoadedSeMain = true;
		}

		if ( !string.IsNullOrEmpty( sndPostfixS ) ) {
			sm.loadAndRegisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE, sndPostfixS,
				( bool isSuccessed )=>{
					if ( !isSuccessed ) {
						ErrorManager.getInstance().error( ErrorManager.ERROR.CDN_RETRY, null );
						return;
					}
					_isLoadedSeSub = true;
				},
				null,
				ResourceManager.IMPORTANCE.CRITICAL,
				NetworkRequest.PRIORITY.HIGH
			);
			sm.loadAndRegisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE_UNIQUE, sndPostfixS,
				( bool isSuccessed )=>{
					sm.unregisterPack( PathDef.PACK_TYPE.SE_DUNGEON_ELIMINATE_UNIQUE, sndPostfixS );
				},
				null,
				ResourceManager.IMPORTANCE.CRITICAL,
				NetworkRequest.PRIORITY.LOW2
			);
		}
		else {
			_isLoadedSeSub = true;
		}
	}

	//==============================================================================
	// ステートマシンメソッド
	//==============================================================================
	private FSMSystem.ACTION execStartAct( TaskFSM fsm )
	{
		// Collects this pass's tasks; fsm.add is called even when the list stays empty.
		TaskSystem.Tasks newTasks = new TaskSystem.Tasks();

		// A seal that has run out while its effect is still shown is handled here instead of the
		// normal attack and move passes.
		if ( data.form == Eliminator.FORM.APPEAR					&&		// まだ封印が解けてなくて、エフェクトが出てたらバリア破壊エフェクトを出す。
			 !data.isSeal 											&&
			 _isDispSealEffect ) {
			addBreakSealTasks( newTasks, _model.obj.transform );
			newTasks.Add( new Task(
				()=>{
					emitBarrierEffect( _model.obj.transform );
				} ) );
			// If the player stands on the freed eliminator's point, the player is killed and the
			// server notified.
			if ( _scene.unitCtrl.playerCtrl.chara.dungeon.pointId == _unit.pointId ) {
				addKillPlayerTasks( newTasks, true );
			}
			// Jumping straight to IDLE skips ATTACK and MOVE for this process pass.
			fsm.setNextState( STATE.IDLE );
		}
		else {
			// Normal path: advance to the next state.
			fsm.next();
		}

		fsm.add( newTasks );

		return FSMSystem.ACTION.CONTINUE;
	}

	private FSMSystem.ACTION execAttack( TaskFSM fsm )
	{
		// The state advances before the checks, so a sealed or hidden eliminator still passes
		// through.
		fsm.next();

		// A sealed eliminator does not attack.
		if ( data.isSeal ) {
			return FSMSystem.ACTION.CONTINUE;
		}

		if ( _unit.form == Eliminator.FORM.APPEAR ) {
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			addAttackTasks( tasks );
			fsm.add( tasks );
		}

		return FSMSystem.ACTION.CONTINUE;
	}

	private FSMSystem.ACTION execMove( TaskFSM fsm )
	{
		// IDLE is set first, so every branch ends the process pass after these move tasks.
		fsm.setNextState( STATE.IDLE );

		if ( data.isSeal ) {
			return FSMSystem.ACTION.CONTINUE;
		}

		if ( _unit.form == Eliminator.FORM.APPEAR ) {
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			addMoveTasks( tasks );
			fsm.add( tasks );
		}

		return FSMSystem.ACTION.CONTINUE;
	}

	private FSMSystem.ACTION execUpdate( TaskFSM fsm )
	{
		// The update pass always ends in IDLE, even when nothing is queued.
		fsm.setNextState( STATE.IDLE );

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// _subMission must be set here; addUpdateTasks assigns it before entering UPDATE.
		MasterSubMission.TYPE type = _subMission.m.type;
		// A family member whose target form is ESCAPE queues nothing.
		if ( !isChangeFamilyForm( type ) ) {
			return FSMSystem.ACTION.CONTINUE;
		}

		// MISSION_FORM maps WAIT_TIME and COLLECT to APPEAR, DEFEAT to ESCAPE and NONE to VANISH.
		// A type outside these would make the unboxing casts fail.
		Sys.assert( MISSION_FORM.ContainsKey( type ), "unknown type." );
		// The form-specific update returns true when a change is needed. Example: NOTICE with
		// COLLECT queues the camera move and effect stop, then addChangeFormTasks(APPEAR) adds the
		// gate opening.
		if ( addUpdateTasks( tasks, _unit.form, type ) ) {
			// An unplaced eliminator always goes to NOTICE first, whatever the mapped form.
			if ( _unit.form == Eliminator.FORM.INITIAL ) {
				addNoticeTasks( tasks );
			}
			else {
				addChangeFormTasks( tasks, (Eliminator.FORM)MISSION_FORM[type] );
				// Runs at build time, before the queued tasks; while _icon is null it does
				// nothing, and createIcon's callback refreshes the icon later.
				updateIcon();
			}
		}

		fsm.add( tasks );

		return FSMSystem.ACTION.CONTINUE;
	}

	//==============================================================================
	// アップデートへの遷移タスクメソッド
	//==============================================================================
	private static readonly Hashtable MISSION_FORM = new Hashtable
	{
		{ MasterSubMission.TYPE.WAIT_TIME,	Eliminator.FORM.APPEAR },
		{ MasterSubMission.TYPE.COLLECT,	Eliminator.FORM.APPEAR },
		{ MasterSubMission.TYPE.DEFEAT,		Eliminator.FORM.ESCAPE },
		{ MasterSubMission.TYPE.NONE,		Eliminator.FORM.VANISH },
	};

	/// <summary>
	/// Target forms that a family member may not reach through this update pass.
	/// </summary>
	private static readonly List<Eliminator.FORM> FAMILY_IGNORE_FORM = new List<Eliminator.FORM>
	{
		Eliminator.FORM.ESCAPE
	};

	/// <summary>
	/// Example: a family member with DEFEAT maps to ESCAPE, which is in the ignore list, so false;
	/// with WAIT_TIME it maps to APPEAR, so true.
	/// </summary>
	private bool isChangeFamilyForm( MasterSubMission.TYPE type )
	{
		// NOTE : 現在のエリミネーターの実装だと、親から子に変わるためには一旦親のモデルが
		//        表示されるフローが必要なので、このサブミッションに移行していた場合は、
		//        先んじて、親を出現させる必要がある。
		//        ただし、ESCAPEになる場合は、APPEARを経由させると、回収ポップが出てしまう
		//        ので、APPEARをスキップして良い。

		// ファミリー以外か、親から子に変更可能（状態変更までの経由地点を短縮できる）ならTRUE
		if ( !_unit.isFamily ) {
			// Non-family units may always change form.
			return true;
		}

		Sys.assert( MISSION_FORM.ContainsKey( type ), "unknown type." );
		// True unless the mapped target form is in FAMILY_IGNORE_FORM.
		if ( !FAMILY_IGNORE_FORM.Contains( (Eliminator.FORM)MISSION_FORM[type] ) ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Queues nothing; it only reports whether the INITIAL path may continue.
	/// </summary>
	private bool addUpdateInitialTasks( TaskSystem.Tasks tasks, MasterSubMission.TYPE type )
	{
		if ( _unit.form == Eliminator.FORM.VANISH ) {
			return false;
		}
		return true;
	}

	private bool addUpdateNoticeTasks( TaskSystem.Tasks tasks, MasterSubMission.TYPE type )
	{
		// Nothing to do when the mapped form equals the current one.
		if ( _unit.form == (Eliminator.FORM)MISSION_FORM[type] ) {
			return false;
		}

		// Frames the notice point up close, waits for the camera to settle, then stops the notice
		// loop.
		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );

		tasks.Add( new Task(
			()=>{
				_scene.cameraCtrl.setTarget(
					point.data.data.pos,	// 通知エフェクト設置地点
					GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR,
					AbstractCameraController.Target.TYPE.LERP );
			} ) );
		tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

		// Going to ESCAPE also plays the omen-end one-shot on the point after the loop stops.
		if ( (Eliminator.FORM)MISSION_FORM[type] == Eliminator.FORM.ESCAPE ) {
			// エフェクトを終了させるとエフェクトで隠れていたエリミネーター扉が見えてしまう。
			// 見えないうちに移動している可能性があるので、擬態エフェクトを消してからエスケープへ。
			tasks.Add( new Task(
				()=>{
					stopEffect();
				} ) );
			tasks.Add( new OneShotEffectTask( PathDef.PACK_TYPE.DUNGEON, "ef_f_gate/ef_f_gete_omen_end", point.pointObj.transform ) );
		}
		else {
			tasks.Add( new Task(
				()=>{
					stopEffect();
				} ) );
		}

		// Set at build time so the following addProcessTasks call is skipped once.
		_noticeUpdate = true;

		return true;
	}

	private bool addUpdateAppearTasks( TaskSystem.Tasks tasks, MasterSubMission.TYPE type )
	{
		// Already in the mapped form: nothing is queued.
		if ( _unit.form == (Eliminator.FORM)MISSION_FORM[type] ) {
			return false;
		}

		// The sequence opens the point, shows the model, frames it, optionally plays the damage
		// reaction and barrier break, then opens the gate and removes the old model.
		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );

		tasks.Add( new Task(
			()=>{
				setOpenPoint( point, true );
			} ) );

		tasks.Add( new Task(
			()=>{
				setDispModel( true );
			} ) );

		tasks.Add( new Task(
			()=>{
				_scene.cameraCtrl.setTarget(
					point.data.data.pos,	// 通知エフェクト設置地点
					GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
					AbstractCameraController.Target.TYPE.LERP );
			} ) );
		tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

		// The damage reaction and barrier break are skipped when the target form is ESCAPE.
		if ( (Eliminator.FORM)MISSION_FORM[type] != Eliminator.FORM.ESCAPE ) {
			// エスケープの場合は、フラグ回収で去るので波のダメージを演出する必要がない。
			tasks.Add( new Task(
				()=>{
					_model.anim.SetTrigger( TRIGGER_DAMAGE );
					SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON_ENEMY.ENEMY_HIT );
				} ) );

			// addBarrierBreakTasks stops the current loop effect immediately while these tasks are
			// being built, not when the queue reaches it.
			addBarrierBreakTasks( tasks, _model.obj.transform );
		}

		// The manager is captured once; the appear effect below uses it when its task runs.
		EffectManager em = EffectManager.getInstance();

		tasks.Add( new Task(
			()=>{
				emitGateEffect( point.pointObj.transform );
			} ) );
		// The gate loop plays for 1.5 s before the appear sound and effect, then 0.1 s later the
		// old model is destroyed.
		tasks.Add( new WaitTimeTask( 1.5f ) );
		tasks.Add( new Task(
			()=>{
				SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.ELIMINATOR_APPEAR );
			} ) );
		tasks.Add( new Task(
			()=>{
				em.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_gate/ef_f_elimi_Appear", point.pointObj.transform );
			} ) );
		tasks.Add( new WaitTimeTask( 0.1f ) );
		tasks.Add( new Task(
			()=>{
				// destroyModel also destroys the icon and the gate window.
				destroyModel();											// 古いモデルは破棄。
			} ) );
		tasks.Add( new Task(
			()=>{
				_scene.playBgmByEliminator();
			} ) );

		// ESCAPE ends with the gate loop stopped and the omen-end one-shot played.
		if ( (Eliminator.FORM)MISSION_FORM[type] == Eliminator.FORM.ESCAPE ) {
			tasks.Add( new Task(
				()=>{
					stopEffect();
				} ) );

			tasks.Add( new OneShotEffectTask(
				PathDef.PACK_TYPE.DUNGEON,
				"ef_f_gate/ef_f_gete_omen_end",
				point.pointObj.transform
			) );
		}

		return true;
	}

	private bool addUpdateEscapeTasks( TaskSystem.Tasks tasks, MasterSubMission.TYPE type )
	{
		// Same-form guard as the other update builders.
		if ( _unit.form == (Eliminator.FORM)MISSION_FORM[type] ) {
			return false;
		}

		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );

		tasks.Add( new Task(
			()=>{
				stopEffect();
			} ) );
		tasks.Add( new OneShotEffectTask(
			PathDef.PACK_TYPE.DUNGEON,
			"ef_f_gate/ef_f_gete_omen_end",
			point.pointObj.transform
		) );

		return true;
	}

	private bool addUpdateVanishTasks( TaskSystem.Tasks tasks, MasterSubMission.TYPE type )
	{
		// The unit destroys itself when the queue reaches this task.
		tasks.Add( new Task(
			()=>{
				destroy();
			} ) );

		// Returns false so execUpdate queues no form change after a vanish.
		return false;
	}

	private bool addNoticeTasks( TaskSystem.Tasks tasks )
	{
		// With no candidate point the form is left unchanged and false is returned.
		List<uint> pointIds = getInitPoints();
		if ( pointIds.Count <= 0 ) {
			if ( pointIds.Count <= 0 ) {
				return false;
			}
		}

		// The new point is written at build time, before any presentation runs.
		_unit.pointId = pointIds[UnityEngine.Random.Range( 0, pointIds.Count )];

		GameMainDungeonPoint initPoint = _scene.dungeonCtrl.getPoint( _unit.pointId );

		// 通知エフェクト表示は、設置した時点でスキップされるので、設置地点だけ安全な場所に移動してるようにみせるため、
		// 設置地点にカメラ移動させて擬態エフェクト展開。
		tasks.Add( new Task(
			()=>{
				_scene.cameraCtrl.setTarget(
					initPoint.data.data.pos,	// 通知エフェクト設置地点
					GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR,
					AbstractCameraController.Target.TYPE.LERP );
			} ) );

		tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

		tasks.Add( new Task(
			()=>{
				emitNoticeEffect( initPoint.pointObj.transform );
			} ) );
		tasks.Add( new WaitTimeTask( 1.0f ) );

		// The form becomes NOTICE at build time, while the camera and effect tasks are still
		// pending.
		_unit.form = Eliminator.FORM.NOTICE;

		setOpenPoint( initPoint, true );	// 設置した時点で、タスクの順番としては、カメラ移動タスクは終了しているので、扉が映ってしまう。
											// 映って戻すは、映って消すに比べて、禁忌度合が低いので、苦肉のタスクとする。

		return true;
	}

	private bool addAppearTasks( TaskSystem.Tasks tasks )
	{
		// Total fixed waiting in this sequence is 1.5 + 0.1 + 2.0 + 0.5 = 4.1 s, not counting the
		// camera.
		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );

		EffectManager em = EffectManager.getInstance();

		// Players on the point are moved into their refuge pose before the gate opens.
		tasks.Add( new Task(
			()=>{
				point.refugeRealPlayerProd();
			} ) );

		// Captured by both closures: the emit task stores the handle, and the later stop task
		// reads it.
		IHandle gateHdl = null;
		tasks.Add( new Task(
			()=>{
				SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.ELIMINATOR_GATE_OPEN );
			} ) );
		tasks.Add( new Task(
			()=>{
				gateHdl = em.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_gate/ef_f_gate_open", point.openedObj.transform );
			} ) );
		// Gap between the gate opening and the appear effect.
		tasks.Add( new WaitTimeTask( 1.5f ) );
		tasks.Add( new Task(
			()=>{
				em.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_gate/ef_f_elimi_Appear", point.openedObj.transform );
			} ) );
		tasks.Add( new WaitTimeTask( 0.1f ) );
		tasks.Add( new Task(
			()=>{
				// The gate effect is stopped 0.1 s after the appear effect starts, so the two
				// overlap briefly.
				em.stop( gateHdl );
			} ) );
		tasks.Add( new Task(
			()=>{
				// The model is created before the icon because the icon follows the model's
				// object.
				createModel();
				createIcon( _model.obj );
			} ) );
		tasks.Add( new WaitTimeTask( 2.0f ) );
		tasks.Add( new Task(
			()=>{
				emitBarrierEffect( _model.obj.transform );
			} ) );
		tasks.Add( new Task(
			()=>{
				_scene.playBgmByEliminator();
			} ) );

		tasks.Add( new WaitTimeTask( 0.5f ) );

		// If the gate opens on the player's point, the pending process skip is cancelled.
		if ( point.data.data.pointId == _scene.unitCtrl.playerCtrl.chara.dungeon.pointId ) {
			_noticeUpdate = false;
		}

		// The form becomes APPEAR at build time.
		_unit.form = Eliminator.FORM.APPEAR;

		return true;
	}

	private bool addEscapeTasks( TaskSystem.Tasks tasks )
	{
		// The transform is captured now and used by the gate task.
		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );

		Transform pointTrans = point.pointObj.transform;

		tasks.Add( new Task(
			()=>{
				emitGateEffect( pointTrans );
			} ) );

		tasks.Add( new Task(
			()=>{
				// Relies on the previous task having emitted the gate loop into _effHdl; the icon
				// follows that effect object.
				createIcon( EffectManager.getInstance().getEffect( _effHdl ).gameObject );
			} ) );
		// The achievement count is read at build time; the gate window appears only when there is
		// at least one.
		if ( _subMission.achieves.Count > 0 ) {
			tasks.Add( new Task(
				()=>{
					createGateWindow( EffectManager.getInstance().getEffect( _effHdl ).gameObject );
				} ) );
		}

		// The form becomes ESCAPE at build time.
		_unit.form = Eliminator.FORM.ESCAPE;

		return true;
	}

	private void emitNoticeEffect( Transform target, Action<AbstractEffect> preEmit = null, Action onFinished = null, bool playSe = true)
	{
		// Every emit method replaces the one loop: the previous loop is stopped first.
		if ( _effHdl != null ) {
			stopEffect();
		}
		if ( playSe ) {
			SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.ELIMINATOR_NOTICE );
		}
		_effHdl = EffectManager.getInstance()
			.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_gate/ef_f_gate_omen_S_loop", target, preEmit, onFinished );
	}

	private void emitGateEffect( Transform target, Action<AbstractEffect> preEmit = null, Action onFinished = null )
	{
		if ( _effHdl != null ) {
			stopEffect();
		}
		// The gate loop plays no sound.
		_effHdl = EffectManager.getInstance()
			.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_gate/ef_f_gate_S_loop", target, preEmit, onFinished );
	}

	private void emitBarrierEffect( Transform target, Action<AbstractEffect> preEmit = null, Action onFinished = null, bool playSe = true )
	{
		// Needs _dungeonData for the barrier offset and scale, so it must not run before the data
		// has loaded.
		if ( _effHdl != null ) {
			stopEffect();
		}

		if ( playSe ) {
			SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.ELIMINATOR_BARRIER );
		}

		// Position offset and scale come from the eliminator's dungeon data; rotation stays zero.
		AbstractEffect.Param param = new AbstractEffect.Param(
			_dungeonData.barrierOffset, Vector3.zero, _dungeonData.barrierScale, string.Empty, true, false, false );

		_effHdl = EffectManager.getInstance()
			.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_barrier/ef_f_barrier_S_loop", target, preEmit, onFinished, param );
	}

	private void emitSealEffect( Transform target, Action<AbstractEffect> preEmit = null, Action onFinished = null )
	{
		if ( _effHdl != null ) {
			stopEffect();
		}

		AbstractEffect.Param param = new AbstractEffect.Param(
			_dungeonData.sealOffset, Vector3.zero, _dungeonData.sealScale, string.Empty, true, true, true );

		_effHdl = EffectManager.getInstance()
			.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_seal/ef_f_seal_S_loop", target, preEmit, onFinished, param );
	}

	private void emitSealLoopEffect( Transform target, Action<AbstractEffect> preEmit = null, Action onFinished = null )
	{
		if ( _effHdl != null ) {
			stopEffect();
		}

		AbstractEffect.Param param = new AbstractEffect.Param(
			_dungeonData.sealOffset, Vector3.zero, _dungeonData.sealScale, string.Empty, true, true, true );

		_effHdl = EffectManager.getInstance()
			.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_seal/ef_f_seal_loop", target, preEmit, onFinished, param );
	}

	private void stopEffect()
	{
		// Safe to call repeatedly; the handle is cleared only after the stop.
		if ( _effHdl == null ) {
			return;
		}
		EffectManager effMgr = EffectManager.getInstance();
		if ( effMgr == null ) {
			return;
		}
		effMgr.stop( _effHdl );
		_effHdl = null;
	}

	/// <summary>
	/// モンスターのモデル作成
	/// </summary>
	private void createModel()
	{
		// The model stands on the position of its current point.
		Vector3 position = _scene.dungeonCtrl.getPoint( _unit.pointId ).data.data.pos;
		// Only the camera's yaw is kept: pitch and roll are zeroed and 180° is added so the model
		// faces the camera. Example: a camera yaw of 30° gives a model yaw of 210°.
		Vector3 localRotation = GameMainCamera.CAMERA_ROTATION.eulerAngles;

		localRotation.x = 0;
		localRotation.y += 180;
		localRotation.z = 0;

		// The model is parented under the scene's eliminator root.
		_model.createModel( _unit.appearId, _dungeonData, _scene.eliObjRoot.transform, position, localRotation );
	}

	/// <summary>
	/// モンスターのモデル削除
	/// </summary>
	private void destroyModel()
	{
		// The model wrapper is kept; only its contents are destroyed.
		if ( _model != null ) {
			_model.destroy();
		}

		// Icon and gate window are destroyed and cleared so later null checks skip them.
		if ( _icon != null ) {
			GameObject.Destroy( _icon.gameObject );
			_icon = null;
		}

		if ( _gateWindow != null ) {
			GameObject.Destroy( _gateWindow.gameObject );
			_gateWindow = null;
		}
	}

	/// <summary>
	/// モンスターアイコンの作成
	/// </summary>
	private void createIcon( GameObject followObj )
	{
		// Nothing is created without an object to follow.
		if ( followObj == null ) {
			return;
		}

		// The icon arrives asynchronously; _icon is set and refreshed only inside this callback.
		_scene.cockpitCtrl.cockpitIconCreate( GameMainCockpit.ICON_TYPE.ELIMINATOR, (GameObject icon)=>{
			_icon = icon.GetComponent<CockpitIconEliminator>();
			_icon.init( followObj, _scene, _unit );
			updateIcon();
		} );
	}

	private void updateIcon()
	{
		// Called before the icon exists, this does nothing.
		if ( _icon == null ) {
			return;
		}
		_icon.dispByMission( _subMission );
	}

	private void createGateWindow( GameObject followObj )
	{
		// Same async pattern as createIcon, for the gate window.
		if ( followObj == null ) {
			return;
		}

		_scene.cockpitCtrl.cockpitIconCreate( GameMainCockpit.ICON_TYPE.ELIM_GATE_WINDOW, (GameObject icon)=>{
			CockpitIconEliminatorGateWindow iconGateWindow = icon.GetComponent<CockpitIconEliminatorGateWindow>();
			iconGateWindow.init( followObj, _scene );
			_gateWindow = iconGateWindow;

			updateGateWindow();
		} );
	}

	private void updateGateWindow()
	{
		// Ignored until the gate window has been created.
		if ( _gateWindow == null ) {
			return;
		}
		_gateWindow.updateSubmission( _subMission, _unit );
	}

	/// <summary>
	/// 攻撃タスクの追加
	/// </summary>
	private bool addAttackTasks( TaskSystem.Tasks tasks )
	{
		// Targets come from the eliminate action logs of the player's group, not from the players
		// currently on the point.
		PlayerCharacter player = _scene.unitCtrl.playerCtrl.chara;
		DungeonGroup dGroup = _scene.dungeonCtrl.dungeon.getGroup( player.dungeon.groupId );

		DungeonGroup.SortedDungeonActLogs actLogs = dGroup.popEliminateActionLogs( player.characterCode );
		List<string> charCodes = new List<string>();
		foreach ( DungeonActionLog actLog in actLogs.Values ) {
			DungeonActionLog.DeltaData.EliminateOption addition = actLog.deltaData.getOption<DungeonActionLog.DeltaData.EliminateOption>();
			// Only logs for this eliminator's appear id count, and each character is taken once.
			if ( addition == null || addition.eliminatorAppearId != _unit.appearId ) {
				continue;
			}
			if ( charCodes.Contains( actLog.characterCode ) ) {
				continue;
			}
			charCodes.Add( actLog.characterCode );
		}

		List<GameMainRealPlayerUnit> targets = new List<GameMainRealPlayerUnit>();
		foreach ( string code in charCodes ) {
			// Characters that are not present as real players in the scene are dropped.
			GameMainRealPlayerUnit real = _scene.unitCtrl.realCtrl.getRealPlayer( code );
			if ( real == null ) {
				continue;

			}
			targets.Add( real );
		}

		// No target: nothing is queued and the point is left as it is.
		if ( targets.Count <= 0 ) {
			return false;
		}

		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );
		// Opens the point at build time so the model and effects are visible during the attack.
		setOpenPoint( point, true );

		// 攻撃タスクはユニークな演出を想定しているが、攻撃カメラには問題がなさそうなので、追加しておく。
		addAttackCameraTasks( tasks );

		// The attack style comes from the master data; an unknown type only asserts and queues
		// nothing more.
		switch ( _unit.mEliminator.attackType ) {
		case MasterEliminator.ATTACK_TYPE.SHOT:
			addShotAttackTasks( tasks, targets );
			break;
		case MasterEliminator.ATTACK_TYPE.STEAL:
			addStealAttackTasks( tasks, targets );
			break;
		case MasterEliminator.ATTACK_TYPE.JUMP:
			addJumpAttackTasks( tasks, targets );
			break;
		default:
			Sys.assert( false, "unknown attack type." );
			break;
		}

		return true;
	}

	/// <summary>
	/// 攻撃演出用カメラのタスク追加
	/// </summary>
	/// <returns><c>true</c>, if attack camera tasks was added, <c>false</c> otherwise.</returns>
	private bool addAttackCameraTasks( TaskSystem.Tasks tasks )
	{
		// A positive configured distance is clamped to the range 1500 to 25000; for example, 800
		// becomes 1500 and 30000 becomes 25000.
		if ( _dungeonData.attackCameraDist > 0 ) {
			float dist = Mathf.Max( _dungeonData.attackCameraDist, STEAL_VIA_POS_HEIGHT );
			dist = Mathf.Min( dist, 25000.0f );
			tasks.Add( new Task(
				()=>{
					_scene.cameraCtrl.setTarget(
						_model.obj.transform.position,
						dist,
						AbstractCameraController.Target.TYPE.LERP );
					} ) );
		}
		else {
			// Without a configured distance the preset MIDDLE distance is used.
			tasks.Add( new Task(
				()=>{
					_scene.cameraCtrl.setTarget(
						_model.obj.transform.position,
						GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
						AbstractCameraController.Target.TYPE.LERP );
					} ) );
		}
		tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

		return true;
	}

	private bool addShotAttackTasks( TaskSystem.Tasks tasks, List<GameMainRealPlayerUnit> targets )
	{
		// Plays the attack, waits for it to finish, then hits each target in turn.
		tasks.Add( new Task(
			()=>{
				_model.anim.SetTrigger( TRIGGER_ATTACK );
			} ) );

		// Waits until the trigger has been consumed and the current state has played through once.
		addWaitAnimEndTasks( tasks, TRIGGER_ATTACK );

		addKillTargetsTasks( tasks, targets );

		return true;
	}

	private bool addStealAttackTasks( TaskSystem.Tasks tasks, List<GameMainRealPlayerUnit> targets )
	{
		// Sequence: attack animation, optional wait, far camera, simultaneous flights from every
		// target, hit effect, wait for the animation, then one kill and cut-in per target.
		tasks.Add( new Task(
			()=>{
				_model.anim.SetTrigger( TRIGGER_ATTACK );
			} ) );

		// Optional delay taken from the data before the camera pulls back.
		if ( _dungeonData.stealStartTime > 0 ) {
			tasks.Add( new WaitTimeTask( _dungeonData.stealStartTime ) );
		}

		tasks.Add( new Task(
			()=>{
				_scene.cameraCtrl.setTarget(
					_model.obj.transform.position,
					GameMainCamera.CAMERA_DISTANCE_TYPE.FAR,
					AbstractCameraController.Target.TYPE.LERP );
				} ) );
		tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

		// 生きてるプレイヤー達が何かが向かってくる演出
		EffectManager em = EffectManager.getInstance();
		SoundManager sm = SoundManager.getInstance();
		// One TaskQueue per target is added to this TaskSystem, which is queued as a single step.
		TaskSystem simulTasks = new TaskSystem();
		// A non-positive stealSpeed falls back to STEAL_EFFECT_SPEED.
		float moveSpeed = ( _dungeonData.stealSpeed > 0 ) ? _dungeonData.stealSpeed : STEAL_EFFECT_SPEED;
		foreach ( GameMainRealPlayerUnit u in targets ) {
			GameMainRealPlayerUnit real = u;		// discloseの参照設定があるためにわざわざ
			TaskQueue q = new TaskQueue();			// 演出を連弾に見せるために、演出一発のタスクをまとめてタスク化しておく
			q.add( new Task(
				()=>{
					sm.playSE( _dungeonData.stealStartSound );
				} ) );
			if ( !string.IsNullOrEmpty( _dungeonData.stealAttackEffName ) ) {
				Vector3 playerHitPos = u.obj.transform.position;	// 攻撃演出を出す位置
				GameObject effObj = new GameObject( "StealEffect" );	// 攻撃演出を出す位置と出現位置上空に展開する演出と飛ぶ演出を行うオブジェクト
				effObj.transform.SetParent( _scene.dungeonObjRoot.transform, false );
				effObj.transform.position = playerHitPos;

				// Shared by both emit tasks in this queue; the second overwrites it, so the stop
				// task at the end stops the flight effect, while the player-hit effect stays in
				// _saEffHdls until destroy().
				IHandle hdl = null;
				if ( !string.IsNullOrEmpty( _dungeonData.stealPlayerHitEffName ) ) {
					// プレイヤーの位置にエフェクト展開（仮置き）
					q.add( new Task(
						()=>{
							hdl = em.emitByName( PathDef.PACK_TYPE.COMMON, _dungeonData.stealPlayerHitEffName, u.obj.transform );
							_saEffHdls.Add( hdl );
						} ) );
				}

				q.add( new Task(
					()=>{
						hdl = em.emitByName( PathDef.PACK_TYPE.COMMON, _dungeonData.stealAttackEffName, effObj.transform );
						_saEffHdls.Add( hdl );
					} ) );

				// Both ends are computed at build time from the current model and player
				// positions.
				Vector3 endPos = _model.obj.transform.position + _dungeonData.stealPosOffset;
				// Example: player at (0,0,0), end at (1000,0,0) gives a via point of (300,1500,0).
				Vector3 viaPos = (endPos-playerHitPos)*STEAL_VIA_POS_RATIO + Vector3.up*STEAL_VIA_POS_HEIGHT + playerHitPos;
				// The temporary object flies the arc, carrying the effect parented to it.
				q.add( new GameMainEntityViaMoveTask( effObj, playerHitPos, viaPos, endPos, moveSpeed ) );

				// After landing, the flight effect is stopped, the player's reply is removed and
				// the temporary object is destroyed.
				q.add( new Task(
					()=>{
						em.stop( hdl );
						u.removeReply();

						GameObject.Destroy( effObj );
					} ) );
			}
			simulTasks.add( q );
		}
		// The whole set of flights runs as one step before the hit effect.
		tasks.Add( simulTasks );

		// 攻撃命中
		// プレイヤー間でタイミングをずらすチャンスではあるが、直列にタスクに追加すると、派手目の
		// エフェクトを時間をずらして出しても、次のプレイヤーの攻撃の際に、上から塗りつぶすように
		// エフェクトが出るので、あっさり気味の演出に見えてしまう。この問題により、カットインの
		// 登場のタイミングもずらすと、やたら演出に時間がかかるので、
		// 攻撃命中エフェクト→カットイン連打という流れを取る。
		if ( !string.IsNullOrEmpty( _dungeonData.stealAttackHitEffName ) ) {
			// The hit effect is emitted on the eliminator with the steal offset, and its handle is
			// kept for destroy().
			tasks.Add( new Task(
				()=>{
					IHandle hdl = em.emitByName(
						PathDef.PACK_TYPE.COMMON,
						_dungeonData.stealAttackHitEffName,
						obj.transform,
						new AbstractEffect.Param( _dungeonData.stealPosOffset, Vector3.zero, Vector3.one, string.Empty, true, true, true ) );
					_saEffHdls.Add( hdl );
					sm.playSE( _dungeonData.stealHitSound );
				} ) );
		}

		addWaitAnimEndTasks( tasks, TRIGGER_ATTACK );

		// Each target is then handled one after another: near camera, player hit effect and sound,
		// forced kill, cut-in.
		foreach ( GameMainRealPlayerUnit u in targets ) {
			GameMainRealPlayerUnit real = u;		// discloseの参照設定があるためにわざわざ
			// プレイヤーの位置にカメラ移動
			tasks.Add( new Task(
				()=>{
					_scene.cameraCtrl.setTarget(
						real.obj.transform.position,
						GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR,
						AbstractCameraController.Target.TYPE.LERP );
				} ) );
			tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

			// プレイヤーの位置にエフェクト展開
			if ( !string.IsNullOrEmpty( _dungeonData.stealPlayerHitEffName ) ) {
				tasks.Add( new Task(
					()=>{
						IHandle hdl = em.emitByName( PathDef.PACK_TYPE.COMMON, _dungeonData.stealPlayerHitEffName, real.obj.transform );
						_saEffHdls.Add( hdl );
						sm.playSE( _dungeonData.stealPlayerHitSound );
					} ) );
			}

			// Point captured now so the cut-in can zoom on its opened object.
			GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( real.chara.dungeon.pointId );

			// プレイヤーカット
			_scene.unitCtrl.realCtrl.addForceKillTasks( tasks, real.chara.characterCode );
			// One-second wait passed to the cut-in helper as its in-between tasks.
			TaskSystem.Tasks amongTasks = new TaskSystem.Tasks();
			amongTasks.Add( new WaitTimeTask( 1.0f ) );
			_scene.unitCtrl.realCtrl.addCutInTasks( tasks, ( RealPlayerCutIn cutIn )=>{
				cutIn.setApraxiaCut( real.chara );
			}, amongTasks, point.openedObj );
		}

		// Final pause before the attack pass ends.
		tasks.Add( new WaitTimeTask( 1.0f ) );

		return true;
	}

	private bool addJumpAttackTasks( TaskSystem.Tasks tasks, List<GameMainRealPlayerUnit> targets )
	{
		// 飛び出す構え
		tasks.Add( new Task(
			()=>{
				_model.anim.SetTrigger( TRIGGER_ATTACK_START );
			} ) );
		addWaitAnimEndTasks( tasks, TRIGGER_ATTACK_START );

		addKillTargetsTasks( tasks, targets );

		// 攻撃演出用カメラ
		addAttackCameraTasks( tasks );

		// 構えとく
		tasks.Add( new Task(
			()=>{
				_model.anim.SetTrigger( TRIGGER_ATTACK_END );
			} ) );

		addWaitAnimEndTasks( tasks, TRIGGER_ATTACK_END );

		return true;
	}

	private bool addKillTargetsTasks( TaskSystem.Tasks tasks, List<GameMainRealPlayerUnit> targets )
	{
		// Each target in turn gets a near camera, an optional hit effect, a landing sound, a
		// camera shake, a forced kill and a cut-in.
		EffectManager em = EffectManager.getInstance();

		// 攻撃位置にカメラ移動
		foreach ( GameMainRealPlayerUnit u in targets ) {
			GameMainRealPlayerUnit real = u;		// discloseの参照設定があるためにわざわざ
			tasks.Add( new Task(
				()=>{
					_scene.cameraCtrl.setTarget(
						real.obj.transform.position,
						GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR,
						AbstractCameraController.Target.TYPE.LERP );
				} ) );
			tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

			// The landing sound and wait belong to the hit effect and are skipped when no hit
			// effect is named.
			if ( !string.IsNullOrEmpty( _dungeonData.attackHitEffName ) ) {
				tasks.Add( new Task(
					()=>{
						em.emitByName( PathDef.PACK_TYPE.COMMON, _dungeonData.attackHitEffName, real.obj.transform );
					} ) );
				// The optional land time separates the hit effect from the landing sound.
				if ( _dungeonData.attackLandTime > 0.0f ) {
					tasks.Add( new WaitTimeTask( _dungeonData.attackLandTime ) );
				}
				tasks.Add( new Task(
					()=>{
						SoundManager.getInstance().playSE( _dungeonData.attackLandSound );
					} ) );
			}

			// カメラ演出
			GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( real.chara.dungeon.pointId );
			// The camera shake is emitted at the target's point, whether or not a hit effect
			// played.
			tasks.Add( new Task(
				()=>{
					em.emitByName( PathDef.PACK_TYPE.NORMAL, "f_normal_camShake", point.openedObj.transform );
				} ) );

			// プレイヤーカット
			_scene.unitCtrl.realCtrl.addForceKillTasks( tasks, real.chara.characterCode );
			TaskSystem.Tasks amongTasks = new TaskSystem.Tasks();
			amongTasks.Add( new WaitTimeTask( 1.0f ) );
			_scene.unitCtrl.realCtrl.addCutInTasks( tasks, ( RealPlayerCutIn cutIn )=>{
				cutIn.setApraxiaCut( real.chara );
			}, amongTasks, point.openedObj );
			}

		return true;
	}

	/// <summary>
	/// 移動タスクの追加
	/// </summary>
	private bool addMoveTasks( TaskSystem.Tasks tasks )
	{
		// Plans one roaming move: kill a player standing on the start point, pick a step count and
		// a route, queue the per-point presentation for the move type, then record the new point.
		GameMainDungeonPoint curPoint = _scene.dungeonCtrl.getPoint( _unit.pointId );

		PlayerCharacter character = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();

		// A player sharing the start point is killed, with a server report, before the eliminator
		// leaves.
		if ( curPoint.data.data.pointId == character.dungeon.pointId ) {
			addKillPlayerTasks( tasks, true );
		}

		List<uint> ignorePointIds = new List<uint>();

		List<uint> moveSteps = new List<uint>();
		// Every step count from min to max for the player's level is tried in random order.
		// Example: min 2 and max 4 could give [3,2,4]: 3 is tried first, then 2, then 4, until a
		// route is found.
		uint moveMin = _unit.mEliminator.getMoveMin( character.level );
		uint moveMax = _unit.mEliminator.getMoveMax( character.level );
		for ( uint i = moveMin; i <= moveMax; ++i ) {
			moveSteps.Add( i );
		}
		moveSteps.Shuffle();

		List<GameMainDungeonPoint[]> routes = null;
		do {
			uint step = moveSteps.First();
			// Route filter: returns true to exclude a point. Points holding any eliminator are
			// excluded at every step, while enemies and the player's point are excluded only as
			// the route's final point.
			GameMainDungeon.CheckIgnoreRoute check = ( GameMainDungeonPoint p, uint s )=>{
				Dictionary<uint, GameMainEliminatorUnit> units = _scene.unitCtrl.eliCtrl.getAllEliminators();
				foreach ( GameMainEliminatorUnit u in units.Values ) {
					Eliminator data = u.unit as Eliminator;
					if ( data == null ) {
						continue;
					}
					if ( data.pointId == p.data.data.pointId ) {
						return true;
					}
				}
				// s is the step index; only the last step (step - 1) goes through the end-point
				// checks below.
				if ( s != step-1 ) {
					return false;
				}
				if ( ignorePointIds.Contains( p.data.data.pointId ) ) {
					return true;
				}
				if ( _scene.unitCtrl.enemyCtrl.isExistsEnemy( p.data.data.pointId, true ) ) {
					return true;
				}
				if ( character.dungeon.pointId == p.data.data.pointId ) {
					return true;
				}
				return false;
			};
			// Points with the ELIMINATOR_BAN attribute are never part of a route.
			DungeonPointAttr.TYPE[] ignoreAttrs = new DungeonPointAttr.TYPE[]{
				DungeonPointAttr.TYPE.ELIMINATOR_BAN
			};
			routes = _scene.dungeonCtrl.searchRoute( curPoint, step, null, check, ignoreAttrs );
			// The tried count is removed whether or not it produced routes.
			moveSteps.RemoveAt( 0 );
		} while ( routes.Count <= 0 && moveSteps.Count > 0 );

		GameMainDungeonPoint[] choice;
		// decideRoute picks one route and reports a decoy point, or 0 when no decoy drove the
		// choice.
		uint decoyPointId = decideRoute( routes, out choice );

		// No usable route: nothing more is queued and the eliminator stays put.
		if ( choice == null ) {
			return false;
		}

		if ( choice.Length > 0 ) {
			// Players on every point along the route take their refuge pose at build time.
			foreach ( GameMainDungeonPoint linePoint in choice ) {
				linePoint.refugeRealPlayerProd();

				// モンスターが映ろうと映らなかろうと通知はするように実装依頼。
				if ( character.dungeon.pointId == linePoint.data.data.pointId ) {
					// Passing through the player's point reports the encounter, using the parent's
					// appear id for a family member.
					NetworkApiDungeonEliminate api = new NetworkApiDungeonEliminate();
					if ( _unit.isFamily ) {
						api.eliminatorAppearId = _unit.parentAppearId;
					}
					else {
						api.eliminatorAppearId = _unit.appearId;
					}
					tasks.Add( new NetworkApiTask( api ) );	// プレイヤー位置を経由する時だけAPIをたたく。
				}
			}

			// Saves locally once the route has been decided.
			tasks.Add( new LocalSaveTask() );
			// ミッションでキャラを集めるミッションを発動していたら、トレイルさせる.
			if ( _subMission != null && _subMission.m.type == MasterSubMission.TYPE.COLLECT ) {
				// クエストごとにキャラが増えると偏るのでランダムに決定する。
				int rand = UnityEngine.Random.Range( 0, TRAIL_RATE_LESS );
				// When the check passes and the start point has no trail yet, a task adds the
				// TRAIL attribute to it.
				if ( rand < TRAIL_RATE_MAX ) {
					if ( !curPoint.data.isTrail ) {
						tasks.Add( new Task(
							()=>{
								curPoint.addAttr( DungeonPointAttr.TYPE.TRAIL );
							} ) );
					}
				}
			}
			// NOTE : エリミネーター移動直前のポイントの状況。
			GameMainDungeonPoint prevPoint = _scene.dungeonCtrl.getPoint( _unit.pointId );
			// pointId has not changed yet, so this is still the start point. When it is opened the
			// camera follows the model, otherwise it pulls back to the player.
			bool isPrevDispModel = prevPoint.isOpened();

			if ( isPrevDispModel ) {
				tasks.Add( new Task(
					()=>{
						_scene.cameraCtrl.setTarget(
							_model.obj.transform.position,
							GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
							AbstractCameraController.Target.TYPE.LERP );
					} ) );
				tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );
				tasks.Add( new Task(
					()=>{
						_scene.cameraCtrl.followTarget(
							_model.obj,
							GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
							AbstractCameraController.Target.TYPE.LERP );
					} ) );
			}
			else {
				addLostEliminatorCameraTasks( tasks );
			}
			ITask decoyOnTask = null;
			ITask decoyOffTask = null;
			// When a decoy drove the route, the decoy icon is shown for the duration of the move
			// and hidden afterwards.
			if ( decoyPointId != 0 ) {
				decoyOnTask = new Task(
					()=>{
						_icon.dispTargetDecoyIcon();
					} );
				decoyOffTask = new Task(
					()=>{
						_icon.undispTargetDecoyIcon();
					} );
			}
			if ( decoyOnTask != null ) {
				tasks.Add( decoyOnTask );
			}

			// Written by the move builder through ref: it ends true when the last visible segment
			// entered an opened point.
			bool willDispModel = false;
			switch ( _unit.mEliminator.moveType ) {
			case MasterEliminator.MOVE_TYPE.NORMAL:
				addNormalMoveTasks( tasks, choice, prevPoint, ref isPrevDispModel, ref willDispModel );
				break;
			case MasterEliminator.MOVE_TYPE.JUMP:
				addJumpTasks( tasks, choice, prevPoint, false, ref isPrevDispModel, ref willDispModel );
				break;
			case MasterEliminator.MOVE_TYPE.FLOAT:
				addFloatMoveTasks( tasks, choice, prevPoint, ref isPrevDispModel, ref willDispModel );
				break;
			case MasterEliminator.MOVE_TYPE.JUMP_ROT:
				addJumpTasks( tasks, choice, prevPoint, true, ref isPrevDispModel, ref willDispModel );
				break;
			default:
				Sys.assert( false, "unknown move type." );
				break;
			}
			if ( decoyOffTask != null ) {
				tasks.Add( decoyOffTask );
			}

			// When the eliminator was neither visible at the start nor becomes visible, the camera
			// returns and the lost cut-in plays after a one-second wait.
			if ( !isPrevDispModel &&
				 !willDispModel ) {
				// 徘徊のループで、カメラ移動後、何も見えないまま移動する→カメラ戻るを季節うする事になるので、カメラ戻すを強制する。
				addLostEliminatorCameraTasks( tasks );
				TaskSystem.Tasks preTasks = new TaskSystem.Tasks();
				preTasks.Add( new WaitTimeTask( 1.0f ) );
				addCutInTasks( tasks, ( EnemyCutIn cutIn )=>{
					cutIn.setEliminatorLostCut();
				} , preTasks, null );
			}

			// The final point of the route is written at build time.
			_unit.pointId = choice[choice.Length-1].data.data.pointId;
		}

		return true;
	}

	private bool addLostEliminatorCameraTasks( TaskSystem.Tasks tasks )
	{
		// The target is fixed at build time: the player's object when it exists, otherwise the
		// dungeon centre.
		Vector3 targetPos = Vector3.zero;
		if ( _scene.unitCtrl.playerCtrl.obj != null ) {
			targetPos = _scene.unitCtrl.playerCtrl.obj.transform.position;
		}
		else {
			targetPos = _scene.dungeonCtrl.dungeonCenter;
		}
		tasks.Add( new Task(
			()=>{
				_scene.cameraCtrl.setTarget(
					targetPos,
					GameMainCamera.CAMERA_DISTANCE_TYPE.FAR,
					AbstractCameraController.Target.TYPE.LERP );
			} ) );
		tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );
		return true;
	}

	private uint decideRoute( List<GameMainDungeonPoint[]> routes, out GameMainDungeonPoint[] choice )
	{
		// Result rules: no routes gives a null choice, one route is taken as is, and an unplaced
		// player gets a random route; only the decoy case returns a non-zero id.
		uint decoyPointId = 0;
		choice = null;
		int count = routes.Count;

		if ( count <= 0 ) {
			return decoyPointId;
		}

		if ( count == 1 ) {
			choice = routes.First();
			return decoyPointId;
		}

		Player player = DataManager.getInstance().player.getMine();
		uint charaPointId = player.getCurrentPlayerCharacter().dungeon.pointId;
		if ( charaPointId == 0 ) {
			// アプリ起動時のクエストチュートリアル中にクエストクリア処理が走ると、呼ばれる事がある。
			int randRoute = UnityEngine.Random.Range( 0, routes.Count );
			choice = routes[randRoute];
			return decoyPointId;
		}

		// The target area around the player grows with the player's level through the master data.
		CharacterDungeonFloor floor = player.getCurrentPlayerCharacter().getPlayingDungeonFloor();

		uint targetPointId = 0;
		List<uint> enablePointIds = new List<uint>();
		List<uint> disablePointIds = new List<uint>();
		List<uint> passes = new List<uint>();
		// searchArea collects the points reachable from the player within that area, and the
		// callback excludes locked points.
		uint searchTargetArea = data.mEliminator.getSearchTargetArea( player.getCurrentPlayerCharacter().level );
		// 徘徊位置決定。
		_scene.dungeonCtrl.searchArea( charaPointId, searchTargetArea, null, out enablePointIds, out disablePointIds, out passes,
			( GameMainDungeonPoint p, uint s )=>{
				if ( p.data.isLocked ) {
					return true;
				}
				return false;
			} );

		// 本来パネル：主人公パネルから見えるパネルからランダムで決定する。
		int randChoice = UnityEngine.Random.Range( 0, enablePointIds.Count );
		// The roaming target is a random reachable point.
		targetPointId = enablePointIds[randChoice];

		// もし地点ターゲットが居たら、その地点へ向かう.
		if ( floor.decoys.Count > 0 ) {
			// Any decoy on the floor overrides the target, and the chosen decoy point is returned
			// to the caller.
			uint[] pointIds = new uint[floor.decoys.Count];
			int index = 0;
			floor.decoys.ForEach( ( CharacterDungeonFloor.DecoyData decoy )=>{ pointIds[index++] = decoy.pointId; } );
			targetPointId = pointIds[UnityEngine.Random.Range( 0, pointIds.Length )];
			decoyPointId = targetPointId;
		}

		// First pass: the route whose end is closest to the target by squared distance.
		GameMainDungeonPoint[] nearPoint = null;
		GameMainDungeonPoint targetPoint = _scene.dungeonCtrl.getPoint( targetPointId );
		Vector3 targetPos = targetPoint.data.data.pos;
		float min = float.MaxValue;
		foreach ( GameMainDungeonPoint[] route in routes ) {
			float dist = ( route[route.Length-1].data.data.pos - targetPos ).sqrMagnitude;
			if ( dist < min ) {
				nearPoint = route;
				min = dist;
			}
		}

		// 走る予定のパネルの先にある探知対象パネルを走るようにしたい。
		// 探知パネルまでの経路を別途調べ、経路の少ない側に行く。
		List<DungeonPointAttr.TYPE> ignoreAttrs = new List<DungeonPointAttr.TYPE>();
		ignoreAttrs.Add( DungeonPointAttr.TYPE.ELIMINATOR_BAN );
		ignoreAttrs.AddRange( DungeonPointAttr.LOCK_ATTR );
		uint searchSteps = uint.MaxValue;
		// Second pass: path steps from each route end to the target, up to 10, avoiding banned and
		// locked points. The fewest positive steps wins. Example: ends 3 and 5 steps away pick the
		// first. When every result is 0, the distance choice stands.
		foreach ( GameMainDungeonPoint[] route in routes ) {
			uint endPointId = route[route.Length-1].data.data.pointId;
			uint steps = _scene.dungeonCtrl.searchSteps( endPointId, targetPointId, 10, null, null, ignoreAttrs.ToArray() );
			if ( steps > 0 && steps < searchSteps ) {
				nearPoint = route;
				searchSteps = steps;
			}
		}

		choice = nearPoint;
		return decoyPointId;
	}

	/// <summary>
	/// 通常移動タスクの追加
	/// </summary>
	private bool addNormalMoveTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint[] route, GameMainDungeonPoint startPoint, ref bool isDispModel, ref bool willDispModel )
	{
		// One segment is built per route point, each starting from the previous point.
		if ( route.Length < 1 ) {
			return false;
		}

		// 歩くアニメーション
		tasks.Add( new Task(
			()=>{
				// The walk animation starts once for the whole route.
				_model.anim.SetTrigger( TRIGGER_WALK );
			} ) );

		GameMainDungeonPoint lastPoint = startPoint;
		foreach ( GameMainDungeonPoint point in route ) {
			GameMainDungeonPoint curPoint = point;
			// Segments that are hidden before and after are reduced to a position update with no
			// animation.
			if ( addMoveOnlyDataTasks( tasks, lastPoint, curPoint, ref isDispModel, ref willDispModel ) ) {
				lastPoint = point;
				continue;
			}

			// createOnePointRoute supplies the path positions for one segment.
			List<GameMainEntityMoveTask.RoutePoint> oneRoutes = new List<GameMainEntityMoveTask.RoutePoint>();
			oneRoutes.AddRange( GameMainDungeonPoint.createOnePointRoute( lastPoint, curPoint ) );

			// The next point is opened before the move if isLimitOpened allows it.
			addPreMovePointTasks( tasks, curPoint );	// 一つ先のパネルをくぐる場合は開けて演出を始める。

			// Both alphas stay 1 unless addPreMoveDispTasks fades the model out (end 0) or in
			// (start 0).
			float startAlpha = 1.0f;
			float endAlpha = 1.0f;
			addPreMoveDispTasks( tasks, lastPoint, curPoint, ref isDispModel, ref willDispModel, ref startAlpha, ref endAlpha );

			// 目的地まで移動
			tasks.Add( new GameMainEliminatorMoveTask(
				_model, _effHdl,
				lastPoint.data.data.pos,
				oneRoutes,
				startAlpha, endAlpha,
				FLOAT_MOVE_SPEED, FLOAT_ROTATE_SPEED ) );

			// When the move lands on the player's point, the kill tasks are wrapped in an idle
			// animation and the walk resumes afterwards.
			TaskSystem.Tasks eventTasks = new TaskSystem.Tasks();				// 開け具合で戦闘開始の有無が変わるので、演出タスクを
			if ( addMovePointTasks( eventTasks, lastPoint, curPoint ) ) {		// 別途作成し、プレイヤーのいる場所に移動した時だけ演出する。
				tasks.Add( new Task(
					()=>{
						_model.anim.SetTrigger( TRIGGER_IDLE );
					} ) );
				tasks.AddRange( eventTasks );
				tasks.Add( new Task(
					()=>{
						_model.anim.SetTrigger( TRIGGER_WALK );
					} ) );
			}
			else {
				tasks.AddRange( eventTasks );
			}

			// Leaving an opened point for a closed one moves the camera to the model's new
			// position.
			addPostMoveDispTasks( tasks, lastPoint, curPoint );

			lastPoint = point;
		}

		// The final idle ends the walk.
		tasks.Add( new Task(
			()=>{
				_model.anim.SetTrigger( TRIGGER_IDLE );
			} ) );

		// A move that ends hidden returns the camera.
		if ( !isDispModel &&
			 !willDispModel ) {
			// 徘徊のループで、カメラ移動後、何も見えないまま移動する→カメラ戻るを季節うする事になるので、カメラ戻すを強制する。
			addLostEliminatorCameraTasks( tasks );
		}

		return true;
	}

	/// <summary>
	/// ジャンプタスクの追加
	/// </summary>
	/// <param name="isRot">回転を細かく制御するならtrue</param>
	private bool addJumpTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint[] route, GameMainDungeonPoint startPoint,
		bool isRot, ref bool isDispModel, ref bool willDispModel )
	{
		// An empty route queues nothing.
		if ( route.Length < 1 ) {
			return false;
		}

		// A non-positive jumpTime falls back to JUMP_SPEED seconds.
		float jumpTime = _dungeonData.jumpTime;
		if ( jumpTime <= 0.0f ) {
			jumpTime = JUMP_SPEED;
		}

		GameMainDungeonPoint lastPoint = startPoint;
		foreach ( GameMainDungeonPoint point in route ) {
			GameMainDungeonPoint curPoint = point;

			Vector3 lastPointPos = lastPoint.data.data.pos;
			Vector3 curPointPos = point.data.data.pos;

			if ( addMoveOnlyDataTasks( tasks, lastPoint, curPoint, ref isDispModel, ref willDispModel ) ) {
				lastPoint = point;
				continue;
			}

			// JUMP_ROT first turns to face the next point.
			if ( isRot ) {
				tasks.Add( new LookAtTask(
					_model.obj,
					curPointPos,
					ROTATE_SPEED,
					true ) );	// 移動直前に回転しないといけないので、ジャンプせずタスクを送る。
			}

			addPreMovePointTasks( tasks, curPoint );// 一つ先のパネルをくぐる場合は開けておく。

			tasks.Add( new Task(
				()=>{
					_model.anim.SetTrigger( TRIGGER_JUMP );
				} ) );

			if ( _dungeonData.jumpStartWaitTime > 0 ) {
				tasks.Add( new WaitTimeTask( _dungeonData.jumpStartWaitTime ) );
			}

			// Example: from (0,0,0) to (400,0,0) the arc peaks at (200,800,0).
			Vector3 viaPos = (curPointPos-lastPointPos)*JUMP_VIA_POS_RATIO + Vector3.up*JUMP_VIA_POS_HEIGHT + lastPointPos;
			// The fade tasks and the arc move are added to this TaskSystem so they run together
			// over jumpTime.
			TaskSystem multiTasks = new TaskSystem();

			addMoveFadeTasks( tasks, multiTasks,
				lastPoint, curPoint,
				jumpTime, 
				ref isDispModel, ref willDispModel );

			multiTasks.add(
				new GameMainEntityViaMoveTask(
					_model.root,
					lastPointPos,
					viaPos,
					curPointPos,
					jumpTime )
			);

			tasks.Add( multiTasks );

			// Landing animation, then the point events, which may kill the player.
			tasks.Add( new Task(
				()=>{
					_model.anim.SetTrigger( TRIGGER_JUMPEND );
				} ) );

			// イベント発動
			addMovePointTasks( tasks, lastPoint, curPoint );

			// 待機モーションさせるかどうか
			if ( !lastPoint.isOpened() ||
				 curPoint.isOpened() ) {
				// Reached unless the hop went from an opened point into a closed one; both
				// openings are read at build time.
				addWaitToIdleTasks( tasks );
			}

			addPostMoveDispTasks( tasks, lastPoint, curPoint );

			lastPoint = point;
		}

		return true;
	}

	/// <summary>
	/// 浮遊移動タスクの追加
	/// </summary>
	private bool addFloatMoveTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint[] route, GameMainDungeonPoint startPoint,
		ref bool isDispModel, ref bool willDispModel )
	{
		// The float move goes straight to each point with a single route position.
		if ( route.Length < 1 ) {
			return false;
		}

		GameMainDungeonPoint lastPoint = startPoint;
		foreach ( GameMainDungeonPoint point in route ) {
			GameMainDungeonPoint curPoint = point;
			if ( addMoveOnlyDataTasks( tasks, lastPoint, curPoint, ref isDispModel, ref willDispModel ) ) {
				lastPoint = point;
				continue;
			}

			// Unlike the walk move, no intermediate path points are used.
			List<GameMainEntityMoveTask.RoutePoint> oneRoutes = new List<GameMainEntityMoveTask.RoutePoint>();
			GameMainEntityMoveTask.RoutePoint routePoint = new GameMainEntityMoveTask.RoutePoint();
			routePoint.pos = curPoint.data.data.pos;
			oneRoutes.Add( routePoint );

			addPreMovePointTasks( tasks, curPoint );	// 一つ先のパネルをくぐる場合は開けておく。

			float startAlpha = 1.0f;
			float endAlpha = 1.0f;
			addPreMoveDispTasks( tasks, lastPoint, curPoint, ref isDispModel, ref willDispModel, ref startAlpha, ref endAlpha );

			// 目的地まで移動
			tasks.Add( new GameMainEliminatorMoveTask(
				_model, _effHdl,
				lastPoint.data.data.pos,
				oneRoutes,
				startAlpha, endAlpha,
				FLOAT_MOVE_SPEED, FLOAT_ROTATE_SPEED ) );

			// イベント発動
			addMovePointTasks( tasks, lastPoint, curPoint );

			// Same camera handling as the walk move after leaving an opened point.
			addPostMoveDispTasks( tasks, lastPoint, curPoint );

			lastPoint = point;
		}

		return true;
	}

	/// <summary>
	/// 消し飛ばされる移動タスクの追加
	/// </summary>
	private bool addBlowMoveTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint toPoint, GameMainDungeonPoint fromPoint )
	{
		// Point visibility is read at build time.
		bool isDispFrom = fromPoint.isOpened();
		bool isDispTo = toPoint.isOpened();

		// When neither side is shown, only the position is updated. The call rewrites isDispTo to
		// true only when the source is closed and the target opened.
		if ( addMoveOnlyDataTasks( tasks, fromPoint, toPoint, ref isDispFrom, ref isDispTo ) ) {
			return true;
		}

		// Opens the target point first if isLimitOpened allows it.
		addPreMovePointTasks( tasks, toPoint );

		EffectManager effMgr = EffectManager.getInstance();
		// Hides the icon and plays the escape effect at twice the scale, then fades the effect and
		// the model out together over 0.1 s.
		if ( isDispFrom ) {
			TaskSystem simulTask = new TaskSystem();
			tasks.Add( new Task(
				()=>{
					_icon.undisp();
				} ) );
			tasks.Add( new Task(
				()=>{
					effMgr.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_escape_point/ef_f_escpe_use", _scene.eliObjRoot.transform,
						new AbstractEffect.Param( fromPoint.data.data.pos, Vector3.zero, new Vector3( 2.0f, 2.0f, 2.0f ), string.Empty, true, true, true ) );
				} ) );
			simulTask.add( new GameMainFadeAlphaEffectTask( _effHdl, 1.0f, 0.0f, 0.1f ) );
			simulTask.add( new GameMainFadeAlphaTask( _model, 1.0f, 0.0f, 0.1f ) );
			isDispFrom = false;
			tasks.Add( simulTask );
		}

		// The model root jumps straight to the target position.
		tasks.Add( new Task(
			()=>{
				_model.root.transform.position = toPoint.data.data.pos;
			} ) );

		// Shows the icon and the appearance effect, then fades the model and effect back in over
		// 0.1 s.
		if ( isDispTo ) {
			TaskSystem simulTask = new TaskSystem();
			tasks.Add( new Task(
				()=>{
					_icon.dispByMission( _subMission );
				} ) );
			tasks.Add( new Task(
				()=>{
					effMgr.emitByName( PathDef.PACK_TYPE.DUNGEON, "ef_f_appearnce/ef_f_appearnce", _scene.eliObjRoot.transform,
						new AbstractEffect.Param( toPoint.data.data.pos, Vector3.zero, new Vector3( 2.0f, 2.0f, 2.0f ), string.Empty, true, true, true ) );
				} ) );
			simulTask.add( new GameMainFadeAlphaEffectTask( _effHdl, 0.0f, 1.0f, 0.1f ) );
			simulTask.add( new GameMainFadeAlphaTask( _model, 0.0f, 1.0f, 0.1f ) );
			isDispFrom = true;
			tasks.Add( simulTask );
		}

		// Closes the source point and handles a player on the target point.
		addMovePointTasks( tasks, fromPoint, toPoint );

		return true;
	}

	/// <summary>
	/// 移動直前でのパネルオープンタスク
	/// </summary>
	private bool addPreMovePointTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint toPoint )
	{
		// isLimitOpened is checked when the task runs, not when it is queued.
		tasks.Add( new Task(
			()=>{
				if ( toPoint.isLimitOpened() ) {
					setOpenPoint( toPoint, true );
				}
			} ) );

		return true;
	}

	/// <summary>
	/// 移動時のイベント処理のタスクの追加
	/// </summary>
	private bool addMovePointTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint fromPoint, GameMainDungeonPoint toPoint )
	{
		// Returns true when the target is the player's point, after queuing the kill tasks without
		// a server report.
		tasks.Add( new Task(
			()=>{
				// The source point's forced opening is cleared as the eliminator leaves.
				setOpenPoint( fromPoint, false );

				// エリミネーターの移動により、前のパネルにプレイヤーがいたら、
				// 次のプレイヤーの動作で移動しない可能性がある。
				// （主にプレイヤーが亡くなった際や状態を待機にした際に条件を満たす）
				// そのため、移動によってプレイヤーがいないパネルからプレイヤーのいるパネルに
				// 移動しなかった場合、プレイヤー状態を更新する。
				fromPoint.updateRealPlayerProd();
			} ) );

		bool isCollision = false;
		// Compared with the current player's point at build time.
		if ( toPoint.data.data.pointId == DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId ) {
			addKillPlayerTasks( tasks, false );
			isCollision = true;
		}

		return isCollision;
	}

	private bool addMoveOnlyDataTasks( TaskSystem.Tasks tasks, GameMainDungeonPoint fromPoint, GameMainDungeonPoint toPoint,
		ref bool isDispModel, ref bool willDispModel )
	{
		// willDispModel is true only for a closed source and an opened target. Example: both
		// closed while hidden gives a data-only move.
		willDispModel = !fromPoint.isOpened() && toPoint.isOpened();
		// データが必要な場合のタスク追加。
		if ( !isDispModel &&
			 !willDispModel ) {
			// The position is set directly when the task runs; no animation, fade or camera is
			// queued.
			tasks.Add( new Task(
				()=>{
					_model.obj.transform.position = toPoint.data.data.pos;
				} ) );
			// True tells the caller to skip the rest of this segment.
			return true;
		}
		return false;
	}

	/// <summary>
	/// 移動タスク前の表示非表示タスクの作成
	/// </summary>
	private bool addPreMoveDispTasks( TaskSystem.Tasks tasks,
		GameMainDungeonPoint fromPoint, GameMainDungeonPoint toPoint,
		ref bool isDispModel, ref bool willDispModel,
		ref float startAlpha, ref float endAlpha,
		bool isCameraFix = false )
	{
		// Opened to closed: the icon hides and the move fades out. Opened to opened changes
		// nothing and keeps both alphas at 1.
		if ( fromPoint.isOpened() ) {			// 開いたブロックから閉じたブロックに抜ける時に、次の演出の待機。
			if ( !toPoint.isOpened() ) {
				// 前のパネルが開いて次のパネルが閉じてる場合は、ユニットは表示できない。非表示タスクを積む。
				// （前のパネルは開いて、見えなくなった後に移動する）
				tasks.Add( new Task(
					()=>{
						// モンスターさんは消えちゃうよー
						_icon.undisp();
					} ) );
				// The caller now treats the model as hidden for the next segment.
				isDispModel = false;
				endAlpha = 0.0f;
			}
		}
		else if ( willDispModel ) {			// 閉じたブロックから開いたブロックに抜ける
			// Closed to opened: the camera frames the model and then follows it, unless
			// isCameraFix is set; no caller here sets it.
			if ( !isCameraFix ) {
				tasks.Add( new Task(
					()=>{
						_scene.cameraCtrl.setTarget(
							_model.obj.transform.position,
							GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
							AbstractCameraController.Target.TYPE.LERP );
					} ) );
				tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );
				tasks.Add( new Task(
					()=>{
						_scene.cameraCtrl.followTarget(
							_model.obj,
							GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
							AbstractCameraController.Target.TYPE.LERP );
					} ) );
			}
			tasks.Add( new Task(
				()=>{
					// モンスターさんがいるよー
					_icon.isDisp = true;
					_icon.dispByMission( _subMission );
				} ) );
			// The move fades in from 0.
			isDispModel = true;
			startAlpha = 0.0f;
		}
		return true;
	}

	/// <summary>
	/// 移動タスク後の表示非表示タスクの作成
	/// </summary>
	private bool addPostMoveDispTasks( TaskSystem.Tasks tasks,
		GameMainDungeonPoint fromPoint, GameMainDungeonPoint toPoint,
		bool isCameraFix = false )
	{
		// Clears the follow target and frames the model root's new position after it leaves an
		// opened point for a closed one.
		if ( !isCameraFix ) {
			if ( fromPoint.isOpened() ) {			// 開いたブロックから閉じたブロックに抜ける時に、次の演出の待機。
				if ( !toPoint.isOpened() ) {
					// 前のパネルが開いて次のパネルが閉じてる場合は、カメラを移動先に向ける。
					tasks.Add( new Task(
						()=>{
							_scene.cameraCtrl.clearTarget();
						} ) );
					tasks.Add( new Task(
						()=>{
							_scene.cameraCtrl.setTarget(
								_model.root.transform.position,
								GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
								AbstractCameraController.Target.TYPE.LERP );
						} ) );
					tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );
				}
			}
		}
		return true;
	}

	/// <summary>
	/// 移動タスクと同時にフェードするタスクの作成
	/// </summary>
	private bool addMoveFadeTasks( TaskSystem.Tasks tasks, TaskSystem multiTasks,
		GameMainDungeonPoint fromPoint, GameMainDungeonPoint toPoint,
		float fadeTime,
		ref bool isDispModel, ref bool willDispModel,
		bool isCameraFix = false )
	{
		// Same cases as addPreMoveDispTasks, but the fades run alongside the move inside
		// multiTasks over fadeTime.
		TaskSystem simulTasks = new TaskSystem();

		if ( fromPoint.isOpened() ) {			// 開いたブロックから閉じたブロックに抜ける
			if ( !toPoint.isOpened() ) {

				tasks.Add( new Task(
					()=>{
						_icon.undisp();
					} ) );

				// The effect fade is added only when a loop effect exists at build time.
				if ( _effHdl != null ) {
					simulTasks.add( new GameMainFadeAlphaEffectTask( _effHdl, 1.0f, 0.0f, fadeTime ) );
				}
				simulTasks.add( new GameMainFadeAlphaTask( _model, 1.0f, 0.0f, fadeTime ) );
				multiTasks.add( simulTasks );
				isDispModel = false;
			}
		}
		else if ( willDispModel ) {			// 閉じたブロックから開いたブロックに抜ける
			// Entering an opened point: the camera and icon tasks run before the fade-in starts.
			if ( !isCameraFix ) {
				tasks.Add( new Task(
					()=>{
						_scene.cameraCtrl.setTarget(
							_model.obj.transform.position,
							GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
							AbstractCameraController.Target.TYPE.LERP );
					} ) );
				tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );
				tasks.Add( new Task(
					()=>{
						_scene.cameraCtrl.followTarget(
							_model.obj,
							GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
							AbstractCameraController.Target.TYPE.LERP );
					} ) );
			}

			tasks.Add( new Task(
				()=>{
					_icon.isDisp = true;
					_icon.dispByMission( _subMission );
				} ) );

			if ( _effHdl != null ) {
				simulTasks.add( new GameMainFadeAlphaEffectTask( _effHdl, 0.0f, 1.0f, fadeTime ) );
			}
			simulTasks.add( new GameMainFadeAlphaTask( _model, 0.0f, 1.0f, fadeTime ) );
			multiTasks.add( simulTasks );
			isDispModel = true;
		}
		return true;
	}

	/// <summary>
	/// 待機するまで待つタスクの追加
	/// </summary>
	private bool addWaitToIdleTasks( TaskSystem.Tasks tasks )
	{
		tasks.Add( new Task(
			null,
			()=>{
				// Polls every tick until layer 0 reports the Base Layer.idle state.
				if ( _model.anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.idle") ) {
					return TaskSystem.RESULT.SUCCEED;
				}
				return TaskSystem.RESULT.CONTINUE;
			},
			null ) );

		return true;
	}

	/// <summary>
	/// アニメーションの終了を待機するタスクの追加
	/// </summary>
	private bool addWaitAnimEndTasks( TaskSystem.Tasks tasks, string triggerName )
	{
		tasks.Add( new Task(
			null,
			()=>{
				AnimatorStateInfo stateInfo = _model.anim.GetCurrentAnimatorStateInfo(0);
				// Finishes only once the trigger has been consumed and the state has played
				// through once (normalized time of 1 or more), so the previous state's end does
				// not count.
				if ( !_model.anim.GetBool( triggerName ) && stateInfo.normalizedTime >= 1.0f ) {
					return TaskSystem.RESULT.SUCCEED;
				}
				return TaskSystem.RESULT.CONTINUE;
			},
			null ) );

		return true;
	}


	/// <summary>
	/// コメント入りのカットインを出すタスクの追加
	/// </summary>
	private bool addCutInTasks( TaskSystem.Tasks tasks, System.Action<EnemyCutIn> initCutIn, TaskSystem.Tasks amongTasks, GameObject zoomObj )
	{
		// The cut-in uses the enemy comment style, and its handle is kept for destroy().
		return GameMainSceneUtils.addCutInTasks<EnemyCutIn>( tasks, _scene,
			"EnemyComment", // カットイン生キャラのモデルに合わせて拡縮しなくていいので、エネミーカットイン使う。
			initCutIn, amongTasks, zoomObj, ( IHandle hdl )=>{
				_cutInHdl = hdl;
			} );
	}

	private bool addBarrierBreakTasks( TaskSystem.Tasks tasks, Transform transform )
	{
		// Runs at build time, not as a task.
		stopEffect();

		AbstractEffect.Param param = new AbstractEffect.Param(
			_dungeonData.barrierOffset, Vector3.zero, _dungeonData.barrierScale, string.Empty, true, false, false );

		// The break effect uses the barrier offset and scale.
		tasks.Add( new OneShotEffectTask(
			PathDef.PACK_TYPE.DUNGEON,
			"ef_f_barrier/ef_f_barrier_break",
			transform,
			param ) );

		return true;
	}

	private bool addBreakSealTasks( TaskSystem.Tasks tasks, Transform transform )
	{
		// Only an eliminator that is out and shows a seal effect gets the break sequence.
		if ( data.form != Eliminator.FORM.APPEAR ) {
			return false;
		}
		if ( !_isDispSealEffect ) {
			return false;
		}

		// エフェクトは、パネルが開いていないと出ないので、開ける。
		GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( _unit.pointId );
		// Opens the point, moves the camera close to it, plays the seal break, then hides the seal
		// icon.
		tasks.Add( new Task(
			()=>{
				setOpenPoint( point, true );
			} ) );
		tasks.Add( new Task(
			()=>{
				_scene.cameraCtrl.setTarget(
					point.data.data.pos,	// シールエフェクト設置地点
					GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR,
					AbstractCameraController.Target.TYPE.LERP );
			} ) );
		tasks.Add( _scene.cameraCtrl.createWaitCameraFixTask() );

		// Also at build time: the seal loop stops before the break tasks are queued.
		stopEffect();

		AbstractEffect.Param param = new AbstractEffect.Param(
			_dungeonData.sealOffset, Vector3.zero, _dungeonData.sealScale, string.Empty, true, true, true );

		tasks.Add( new OneShotEffectTask(
			PathDef.PACK_TYPE.DUNGEON,
			"ef_f_seal/ef_f_seal_break",
			transform,
			param ) );
		tasks.Add( new Task(
			()=>{
				_icon.cell.undispSealIcon();
			} ) );

		// Cleared at build time so a later seal can be queued again.
		_isDispSealEffect = false;

		return true;
	}

	private bool addKillPlayerTasks( TaskSystem.Tasks tasks, bool isNeedConnect )
	{
		// A dead player is not attacked again.
		if ( _scene.unitCtrl.playerCtrl.chara.isDead() ) {
			return false;
		}
		// Applied immediately, while the presentation below is still queued.
		_scene.unitCtrl.playerCtrl.chara.removeCauseOfDeathCondition();

		// Sequence: camera shake, notice sound, barrier attack one-shot, optional server report,
		// then the player's own kill tasks.
		tasks.Add( new Task(
			()=>{
				EffectManager.getInstance().emitByName( PathDef.PACK_TYPE.NORMAL, "f_normal_camShake", _model.obj.transform );
			} ) );
		AbstractEffect.Param param = new AbstractEffect.Param( _dungeonData.barrierOffset, Vector3.zero, _dungeonData.barrierScale, string.Empty, true, true, true );
		tasks.Add( new Task(
			()=>{
				SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.ELIMINATOR_NOTICE );
			} ) );
		tasks.Add( new OneShotEffectTask( PathDef.PACK_TYPE.DUNGEON, "ef_f_barrier/ef_f_barrier_attack", _model.obj.transform, param ) );
		// Only encounters report to the server; collisions during moves pass false.
		if ( isNeedConnect ) {
			NetworkApiDungeonEliminate api = new NetworkApiDungeonEliminate();
			if ( _unit.isFamily ) {
				api.eliminatorAppearId = _unit.parentAppearId;
			}
			else {
				api.eliminatorAppearId = _unit.appearId;
			}
			tasks.Add( new NetworkApiTask( api ) );									// モンスターエンカウント時のみAPI呼出。ここが初めて勝敗が決まるのでキチンと送りつけておかないと。
		}
		_scene.unitCtrl.playerCtrl.addKillTasks( tasks, true );
		return true;
	}

	private bool addUpdateTasks( TaskSystem.Tasks tasks, Eliminator.FORM form, MasterSubMission.TYPE type )
	{
		// Dispatches on the given form; VANISH queues destroy() and reports false.
		switch ( form ) {
		case Eliminator.FORM.INITIAL:
			return addUpdateInitialTasks( tasks, type );

		case Eliminator.FORM.NOTICE:
			return addUpdateNoticeTasks( tasks, type );

		case Eliminator.FORM.APPEAR:
			return addUpdateAppearTasks( tasks, type );

		case Eliminator.FORM.ESCAPE:
			return addUpdateEscapeTasks( tasks, type );

		case Eliminator.FORM.VANISH:
			return addUpdateVanishTasks( tasks, type );

		default:
			Sys.assert( false, "Unknown form."+form );
			break;
		}
		return false;
	}

	private bool addChangeFormTasks( TaskSystem.Tasks tasks, Eliminator.FORM form )
	{
		// VANISH goes through addVanishTasks, which dispatches back through addUpdateTasks.
		switch ( form ) {
		case Eliminator.FORM.NOTICE:
			return addNoticeTasks( tasks );

		case Eliminator.FORM.APPEAR:
			return addAppearTasks( tasks );

		case Eliminator.FORM.ESCAPE:
			return addEscapeTasks( tasks );
		case Eliminator.FORM.VANISH:
			return addVanishTasks( tasks );

		default:
			Sys.assert( false, "Unknown form."+form );
			break;
		}
		return false;
	}

	private void setOpenPoint( GameMainDungeonPoint point, bool isOpen )
	{
		// Keeps the unit data's flag and the point's forced opening in step, then refreshes the
		// point model.
		_unit.isOpenPoint = isOpen;
		point.tmpForceOpen( isOpen );
		point.updateModelByEliminator();
	}

	private List<uint> getInitPoints()
	{
		// A point is a candidate if it is not banned by its default attributes, lies 6 to 8 steps
		// from a placed player, holds no eliminator and is not locked.
		DataManager dataMgr = DataManager.getInstance();
		DungeonPlay cd = dataMgr.player.getMine().getCurrentPlayerCharacter().dungeon;
		List<uint> pointIds = new List<uint>();
		List<uint> lowPriorityPointIds = new List<uint>();

		_scene.dungeonCtrl.actAllPoints( ( GameMainDungeonPoint p )=>{
			DungeonPoint d = p.data.data;
			if ( d.defaultAttrBits.isUp( DungeonPointAttr.TYPE.ELIMINATOR_BAN ) ) {
				return;
			}
			// With an unplaced player the distance rule is skipped.
			if ( cd.pointId != 0 ) {
				// Points out of reach within 8 steps return 0 and fail the minimum of 6; for
				// example, 7 steps is kept and 3 is rejected.
				uint steps = _scene.dungeonCtrl.searchSteps( cd.pointId, d.pointId, APPEAR_DIST_PLAYER_MAX );
				if ( steps < APPEAR_DIST_PLAYER_MIN || steps > APPEAR_DIST_PLAYER_MAX || steps == 0 && cd.pointId != d.pointId ) {
					return;
				}
			}
			if ( _scene.unitCtrl.eliCtrl.getUnits( d.pointId ).Count > 0 ) {
				return;
			}
			if ( p.data.isLocked ) {
				return;
			}
			// Points holding real players or enemies are noted as low priority, and they are still
			// added to the main list.
			if ( _scene.unitCtrl.realCtrl.getUnits( d.pointId ).Count > 0 ) {
				if ( !lowPriorityPointIds.Contains( d.pointId ) ) {
					lowPriorityPointIds.Add( d.pointId );
				}
			}
			if ( _scene.unitCtrl.enemyCtrl.getUnits( d.pointId ).Count > 0 &&
				!lowPriorityPointIds.Contains( d.pointId ) ) {
				lowPriorityPointIds.Add( d.pointId );
			}
			pointIds.Add( d.pointId );
		} );

		// The low-priority list is returned when the main list ends up empty.
		if ( pointIds.Count <= 0 ) {
			pointIds = lowPriorityPointIds;
		}
		return pointIds;
	}

	private void updateIconByTurn()
	{
		// Needs both the icon and a sub mission: refreshes the display, pushes a non-empty message
		// to the cockpit and starts the gauge.
		if ( _icon != null && _subMission != null ) {
			_icon.dispByMission( _subMission );
			string btlDispInfo = _icon.createMassageInfomationCtrl();
			if ( !btlDispInfo.Equals( string.Empty ) ) {
				_scene.cockpitCtrl.setInfoCtrlString( btlDispInfo );
			}
			_icon.startIncGaugeBar( _subMission );
		}
	}

	//==============================================================================
	// ステート
	//==============================================================================
	private enum STATE {
		IDLE,
		START_ACT,
		ATTACK,
		MOVE,
		UPDATE
	}
	/// <summary>
	/// Initialised before the constructor body, which fills in the state table.
	/// </summary>
	private TaskFSM _taskFsm = new TaskFSM();
}
