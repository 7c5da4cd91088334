/*
 * Manages the enemy units of the current dungeon floor. It creates them once the dungeon points
 * have loaded, updates them each frame, and answers lookups by point or appear id. Each turn,
 * addEventTasks sorts enemies into vanishing and appearing groups, each split by whether its floor
 * skill fires at that moment, and queues runs of a small FSM. The FSM entry methods push task
 * lists onto _taskQ, and the exec methods drain that queue before the state moves on. _enemys is
 * the shared list that queries read and that the queued tasks add to or remove from later.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ダンジョン中の敵を管理するためのクラス
/// </summary>
public class GameMainEnemy : IGameMainController
	, IGameMainUnitController
{
	/// <summary>
	/// Turn speed handed to each LookAtTask in addEnemyLookAtTasks.
	/// </summary>
	public const float ROTATE_SPEED	= 30.0f;

	public GameMainEnemy()
	{
		// States with a null entry have no behaviour and act as end or rest points. The others
		// queue tasks on entry and then wait for _taskQ to empty.
		Dictionary<SEQ, FSMState> states = new Dictionary<SEQ, FSMState>();
		states.Add( SEQ.IDLE, null );
		states.Add( SEQ.VANISH, new FSMState( entryVanish, execWaitQToNext, null ) );
		states.Add( SEQ.VANISH_END, null );
		states.Add( SEQ.VANISH_SKILL, new FSMState( entryVanishSkill, execWaitQToNext, null ) );
		states.Add( SEQ.VANISH_SKILL_END, null );
		states.Add( SEQ.APPEAR, new FSMState( entryAppear, execWaitQToNext, null ) );
		states.Add( SEQ.APPEAR_END, null );
		states.Add( SEQ.APPEAR_SKILL, new FSMState( entryAppearSkill, execWaitQToNext, null ) );
		states.Add( SEQ.APPEAR_SKILL_END, null );
		// SKILL uses execWaitQToIdle, so once its tasks finish it jumps straight to IDLE instead
		// of calling fsm.next().
		states.Add( SEQ.SKILL, new FSMState( entrySkill, execWaitQToIdle, null ) );
		_fsm.init<SEQ>( states );
	}

	public GameMainScene scene { get { return _scene; } }

	public void init( GameMainScene scene )
	{
		_scene = scene;
	}

	public void update()
	{
		// Units are created on the first update after the dungeon points finish loading. Until
		// then _enemys is empty and no unit is updated.
		if ( !_isCreated )
		{
			if ( scene.dungeonCtrl.isFinishedLoadingPoints() )
			{
				createUnits();
				_isCreated = true;
			}
		}
		else
		{
			foreach( var enemy in _enemys ) { enemy.update(); }
		}
	}

	public void destroy()
	{		
		foreach( var enemy in _enemys ) { enemy.destroy(); }
		_enemys.Clear();

		EffectManager effectMgr = EffectManager.getInstance();
		if ( effectMgr != null && _cutInHdl != null )
		{
			effectMgr.stop( _cutInHdl );
			_cutInHdl = null;
		}
	}

	public bool isFinishedLoading()
	{
		// Before creation the empty list counts as loaded, so _isCreated is what keeps this false.
		return isFinishedLoadingUnits( _enemys ) && _isCreated;
	}

	public void onLoaded()
	{
		foreach( var enemyUnit in _enemys )
		{
			GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint( enemyUnit.enemy.pointId );
			point.onEnemyAppeard();
		}
	}

	/// <summary>
	/// ポイントに敵が居るか
	/// </summary>
	public bool isExistsEnemy( uint pointId, bool onlyAlive = true )
	{
		return findEnemy( pointId, onlyAlive ) != null;
	}

	/// <summary>
	/// 敵ユニットリストを取得.
	/// </summary>
	public List<ISceneUnit> getUnits( uint pointId = 0 )
	{
		List<ISceneUnit> units = new List<ISceneUnit>();

		foreach( GameMainEnemyUnit enemy in _enemys )
		{
			// A pointId of 0 matches every point.
			if ( pointId == 0 || enemy.point.data.data.pointId == pointId )
			{
				units.Add( enemy );
			}
		}

		return units;
	}

	/// <summary>
	/// 指定の敵を探す.
	/// </summary>
	public GameMainEnemyUnit getEnemy( uint appearId )
	{
		foreach( GameMainEnemyUnit enemy in _enemys )
		{
			// Returns the first unit with this appear id, or null when none matches.
			if ( enemy.enemy.appearId == appearId )
			{
				return enemy;
			}
		}
		return null;
	}

	/// <summary>
	/// ポイント上の敵を探す
	/// </summary>
	public List<GameMainEnemyUnit> findEnemys( uint pointId, bool onlyAlive = true )
	{
		List<GameMainEnemyUnit> units = new List<GameMainEnemyUnit>();

		foreach( var enemy in _enemys )
		{
			if ( enemy.point.data.data.pointId == pointId )
			{
				// Dead units are skipped only when onlyAlive is true.
				if ( onlyAlive && enemy.unit.isDead() )
				{
					continue;
				}
				units.Add( enemy );
			}
		}

		return units;
	}
	public GameMainEnemyUnit findEnemy( uint pointId, bool onlyAlive = true )
	{
		List<GameMainEnemyUnit> units = findEnemys( pointId, onlyAlive );
		GameMainEnemyUnit unit = null;
		// The first match in _enemys order, or null when none matches.
		if ( units.Count > 0 ) { unit = units.First(); }

		return unit;
	}

	public bool addAfterBattleProcessTasks( ITaskHolder tasks )
	{
		//生存確認
		foreach( var enemyUnit in _enemys )
		{
			enemyUnit.addCheckAliveTasks( tasks );
		}
		
		return true;
	}

	public bool addEnemyLookAtTasks( TaskSystem.Tasks tasks, uint pointId, Vector3 targetPos )
	{
		Sys.assert( tasks != null, "tasks is null." );

		// Uses the default onlyAlive, so only living enemies at the point turn toward targetPos.
		List<GameMainEnemyUnit> enemys = findEnemys( pointId );
		foreach( GameMainEnemyUnit enemy in enemys )
		{
			tasks.Add( new LookAtTask( enemy.obj, targetPos, ROTATE_SPEED ) );
		}

		return true;
	}

	public bool addEventTasks( ITaskHolder tasks )
	{
		// These calls must come before the counts below, because they fill the four grouping
		// lists.
		setVanishEnemys();
		setAppearEnemys();

		// For example, one gone enemy without a vanish skill and nobody appearing queues only the
		// VANISH run.
		bool isExistExecSpecial = 0 < _vanishEnemy.Count + _useSkillWhenVanishEnemy.Count;
		bool isExistAppearSpecial = 0 < _appearEnemy.Count + _useSkillWhenAppearEnemy.Count;
		TaskSystem.Tasks specialTasks = new TaskSystem.Tasks();
		if ( isExistExecSpecial )
		{
			specialTasks.Add( new ExecFSMTask<SEQ>( _fsm, SEQ.VANISH, SEQ.VANISH_END ) );
		}
		if ( isExistAppearSpecial )
		{
			specialTasks.Add( new ExecFSMTask<SEQ>( _fsm, SEQ.APPEAR, SEQ.APPEAR_END ) );
		}

		if ( 0 < specialTasks.Count )
		{
			// The camera first eases to the dungeon centre and waits until it settles. The FSM
			// runs, followed by a 0.2 second wait, are then handed to the cut-in helper as its
			// amongTasks.
			tasks.add(
				new Task(
					() => {
						scene.cameraCtrl.setTarget( scene.dungeonCtrl.dungeonCenter, 25000.0f, AbstractCameraController.Target.TYPE.LERP );
					}
					)
				);
			tasks.add( scene.cameraCtrl.createWaitCameraFixTask() );

			specialTasks.Add(
				new WaitTimeTask( 0.2f )
				);

			addCutInTasks(
				tasks
				, ( EnemyCutIn cutIn ) =>
				{
					cutIn.setTurnCut();
				}
				, specialTasks
				, null
				);

			scene.tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.ENEMY, TutorialDef.TIMING.FIELD_APPEARED );
		}

		// The SKILL run is queued on every call, even when nothing vanished or appeared.
		tasks.add( new ExecFSMTask<SEQ>( _fsm, SEQ.SKILL, SEQ.IDLE ) );
		
		return true;
	}

	public void tryUpConditionElapsedTurnFlg( MasterCondition.ENABLE_TRIGGER trigger )
	{
		foreach( var enemyUnit in _enemys )
		{
			enemyUnit.unit.tryUpConditionElapsedTurnFlg( trigger );
		}
	}

	public void updateConditionByTurn( MasterCondition.ELAPSED_TURN_TRIGGER trigger )
	{
		foreach( var enemyUnit in _enemys )
		{
			enemyUnit.unit.updateConditionByTurn( trigger );
		}
	}

	// ------------------------------------------------

	private void createUnits()
	{
		// Immobile enemies are added first, then elusive ones, which sets the _enemys order that
		// findEnemy relies on.
		DataManager dataMgr = SingletonBase<DataManager>.getInstance();
		PlayerCharacter character = dataMgr.player.getMine().getCurrentPlayerCharacter();

		//固定敵
		Dictionary<uint, Enemy> immobileEnemys = character.getPlayingDungeonFloor().immobileEnemys;
		foreach( Enemy enemy in immobileEnemys.Values )
		{
			GameMainEnemyUnit enemyUnit = new GameMainEnemyUnit( enemy, scene );
			_enemys.Add( enemyUnit );
		}

		//遭遇敵
		Enemy[] enemys = character.getPlayingDungeonFloor().getAllElusiveEnemy();
		foreach( Enemy enemy in enemys )
		{
			GameMainEnemyUnit enemyUnit = new GameMainEnemyUnit( enemy, scene );
			_enemys.Add( enemyUnit );
		}		
	}

	/// <summary>
	/// 消える敵を設定.
	/// </summary>
	void setVanishEnemys()
	{
		DataManager dataMgr = SingletonBase<DataManager>.getInstance();
		PlayerCharacter character = dataMgr.player.getMine().getCurrentPlayerCharacter();
		CharacterDungeonFloor playingFloor = character.getPlayingDungeonFloor();
		
		Dictionary<uint, Enemy> immobileEnemyDict = playingFloor.immobileEnemys;
		foreach( var enemyUnit in _enemys )
		{
			// The cast assumes every unit wraps an Enemy.
			Enemy enemy = enemyUnit.unit as Enemy;

			// 固定敵の場合、
			if ( immobileEnemyDict.ContainsKey( enemy.appearId ) ) { continue; }

			// まだ生きている場合、
			if ( playingFloor.isExistsElusiveEnemy( enemy.appearId ) ) { continue; }

			GameMainEnemyUnit tmpEnemyUnit = enemyUnit;
			// An elusive enemy that is no longer on the floor is treated as gone. It goes to the
			// skill list only if its floor skill fires at VANISHED.
			if ( enemy.floorSkill == null || enemy.floorSkill.m.timing != MasterEnemyFloorSkill.TIMING.VANISHED )
			{
				_vanishEnemy.Add( tmpEnemyUnit );
			}
			else
			{
				_useSkillWhenVanishEnemy.Add( tmpEnemyUnit );
			}
		}
	}

	void setAppearEnemys()
	{
		DataManager dataMgr = SingletonBase<DataManager>.getInstance();
		PlayerCharacter character = dataMgr.player.getMine().getCurrentPlayerCharacter();
        CharacterDungeonFloor playingFloor = character.getPlayingDungeonFloor();
        Enemy[] enemys = playingFloor.getAllElusiveEnemy();
		uint currentPointID = character.dungeon.pointId;

		foreach( Enemy enemy in enemys )
		{
			// Skips enemies that already have a unit, so only newly arrived elusive enemies are
			// built here.
			if ( isExistEnemyUnit( enemy.appearId ) ) { continue; }

			//PCがいるポイントに出てくる敵はスキル目的で生成してるだけなので除外
			if ( enemy.pointId == currentPointID ) { continue; }

			GameMainEnemyUnit tmpEnemyUnit = new GameMainEnemyUnit( enemy, scene );
            // New units start inactive and stay hidden until their appear tasks run.
            tmpEnemyUnit.setActive( false );
            Enemy tmp = tmpEnemyUnit.enemy;
            if ( tmp.floorSkill == null || tmp.floorSkill.m.timing != MasterEnemyFloorSkill.TIMING.APPEARED)
			{
				_appearEnemy.Add( tmpEnemyUnit );
			}
			else
			{
				_useSkillWhenAppearEnemy.Add( tmpEnemyUnit );
			}
		}
	}

	/// <summary>
	/// 指定のユニットがロード終えてるかどうか.
	/// </summary>
	bool isFinishedLoadingUnits( List<GameMainEnemyUnit> units )
	{
		foreach( GameMainEnemyUnit enemyUnit in units )
		{
			// An empty list counts as fully loaded.
			if ( !enemyUnit.isLoaded ) { return false; }
		}
		return true;
	}

	/// <summary>
	/// In this order each plain state is followed by its *_SKILL state and then the *_END states.
	/// </summary>
	enum SEQ
	{
		IDLE = 0,
		VANISH,
		VANISH_SKILL,
		VANISH_END,
		VANISH_SKILL_END,
		APPEAR,
		APPEAR_SKILL,
		APPEAR_END,
		APPEAR_SKILL_END,
		SKILL
	}
	void entryVanish( FSMSystem fsm )
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// For each unit, a removal task is queued ahead of its vanish tasks. The unit leaves
		// _enemys only when the queue reaches that task, not at entry.
		foreach( var enemyUnit in _vanishEnemy )
		{
			GameMainEnemyUnit tmpEnemyUnit = enemyUnit;
			tasks.Add( new Task(
				() =>
				{
					_enemys.Remove( tmpEnemyUnit );
				}));
			tmpEnemyUnit.addVanishTasks( tasks );
		}

		// The list is cleared by the last task, so it stays intact while the earlier tasks run.
		tasks.Add( new Task(
			() =>
			{
				_vanishEnemy.Clear();
			} ) );
		if ( 0 < tasks.Count ) { _taskQ.add( tasks ); }
	}

	void entryVanishSkill( FSMSystem fsm )
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		foreach( var enemyUnit in _useSkillWhenVanishEnemy )
		{
			// A one-element list makes each enemy's floor skill play just before its own vanish,
			// with 0.5 seconds between enemies.
			List<GameMainEnemyUnit> list = new List<GameMainEnemyUnit>();
			list.Add( enemyUnit );
			addEnemyFloorTasks( tasks, list, MasterEnemyFloorSkill.TIMING.VANISHED );

			GameMainEnemyUnit tmpEnemyUnit = enemyUnit;
			tasks.Add( new Task(
				() =>
				{
					_enemys.Remove( tmpEnemyUnit );
				}));
			tmpEnemyUnit.addVanishTasks( tasks );
			tasks.Add( new WaitTimeTask( 0.5f ) );
		}
		tasks.Add( new Task(
			() =>
			{
				_useSkillWhenVanishEnemy.Clear();
			} ) );
		if ( 0 < tasks.Count ) { _taskQ.add( tasks ); }
	}

	void entryAppear( FSMSystem fsm )
	{		
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// This first task returns RUNNING and blocks the queue until every appearing unit has
		// loaded.
		tasks.Add( new Task( null, () =>
			{
				if ( !isFinishedLoadingUnits( _appearEnemy ) ) { return TaskSystem.RESULT.RUNNING; }
				return TaskSystem.RESULT.SUCCEEDED;
			}
			) );
		foreach( var enemyUnit in _appearEnemy )
		{			
			enemyUnit.addAppearTasks( tasks );
			// Units join _enemys immediately at entry, while their appear tasks only run later
			// from the queue.
			_enemys.Add( enemyUnit );
		}
		
		if ( 0 < tasks.Count ) { _taskQ.add( tasks ); }
	}

	void entryAppearSkill( FSMSystem fsm )
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		tasks.Add( new Task( null, () =>
			{
				if ( !isFinishedLoadingUnits( _useSkillWhenAppearEnemy ) ) { return TaskSystem.RESULT.RUNNING; }
				return TaskSystem.RESULT.SUCCEEDED;
			}
			) );
		foreach( var enemyUnit in _useSkillWhenAppearEnemy )
		{
			enemyUnit.addAppearTasks( tasks );
			_enemys.Add( enemyUnit );
		}
		// Floor skills for the whole group are queued after all of the group's appear tasks.
		addEnemyFloorTasks( tasks, _useSkillWhenAppearEnemy, MasterEnemyFloorSkill.TIMING.APPEARED );

		tasks.Add( new Task(
			() =>
			{
				_useSkillWhenAppearEnemy.Clear();
			} ) );
		if ( 0 < tasks.Count ) { _taskQ.add( tasks ); }
	}

	void entrySkill( FSMSystem fsm )
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		List<GameMainEnemyUnit> allEnemys = new List<GameMainEnemyUnit>();
		foreach( var enemyUnit in _enemys )
		{
			// Units that appeared this turn without an appear skill are left out of IDLING floor
			// skills. Clearing _appearEnemy afterwards resets that group for the next turn.
			if ( _appearEnemy.Contains( enemyUnit ) ) { continue; }
			allEnemys.Add( enemyUnit );
		}
		_appearEnemy.Clear();
		addEnemyFloorTasks( tasks, allEnemys, MasterEnemyFloorSkill.TIMING.IDLING );

		if ( 0 < tasks.Count ) { _taskQ.add( tasks ); }
	}

	FSMSystem.ACTION execWaitQToNext( FSMSystem fsm )
	{
		// Advances the queue one step per FSM tick. The state moves on only after the queue is
		// empty.
		_taskQ.execute();

		if ( _taskQ.isEmpty )
		{
			fsm.next();
			return FSMSystem.ACTION.NEXT;
		}

		return FSMSystem.ACTION.EXEC;
	}

	FSMSystem.ACTION execWaitQToIdle( FSMSystem fsm )
	{
		_taskQ.execute();

		if ( _taskQ.isEmpty )
		{
			// Goes to IDLE directly rather than taking the next state.
			fsm.setState( SEQ.IDLE );
			return FSMSystem.ACTION.NEXT;
		}

		return FSMSystem.ACTION.EXEC;
	}

	/// <summary>
	/// 既に存在するか
	/// </summary>
	bool isExistEnemyUnit( uint appearId )
	{
		foreach( var enemyUnit in _enemys )
		{
			Enemy enemy = enemyUnit.unit as Enemy;
			// Same Enemy cast as setVanishEnemys; compares appear ids across every unit, dead ones
			// included.
			if ( enemy.appearId != appearId ) { continue; }

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// CutInタスクを追加.
	/// </summary>
	bool addCutInTasks( ITaskHolder tasks, Action<EnemyCutIn> initCutIn, TaskSystem.Tasks amongTasks, GameObject zoomObj )
	{
		GameMainSceneUtils.addCutInTasks<EnemyCutIn>( tasks, scene, "EnemyComment", 
			initCutIn, 
			amongTasks,
			zoomObj,
			( IHandle hdl ) => 
			{
				// The handle is kept so destroy can stop a cut-in effect that is still playing.
				_cutInHdl = hdl;
			}
		);
		// Queued after the cut-in tasks, so the handle is dropped once they finish.
		tasks.add( new Task( () => { _cutInHdl = null; } ));
				
		return true;
	}

	/// <summary>
	/// 指定のタイミングの階スキルを追加
	/// </summary>
	bool addEnemyFloorTasks( TaskSystem.Tasks tasks, List<GameMainEnemyUnit> enemys, MasterEnemyFloorSkill.TIMING timing )
	{
		foreach( GameMainEnemyUnit enemyUnit in enemys )
		{
			Enemy enemy = enemyUnit.unit as Enemy;
			// Units whose floor skill is missing or fires at a different timing are skipped.
			if ( enemy.floorSkill == null || enemy.floorSkill.m.timing != timing ) { continue; }

			enemyUnit.addFloorSkillTasks( tasks );
		}

		return true;
	}

	// ------------------------------------------------

	FSMSystem _fsm = new FSMSystem();
	bool _isCreated = false;
	/// <summary>
	/// Every live enemy unit. Vanish tasks remove units from it, and appear entries add units to
	/// it.
	/// </summary>
	List<GameMainEnemyUnit> _enemys = new List<GameMainEnemyUnit>();
	/// <summary>
	/// The four grouping lists are filled by setVanishEnemys and setAppearEnemys, then emptied by
	/// the FSM entries and their queued tasks.
	/// </summary>
	List<GameMainEnemyUnit> _vanishEnemy = new List<GameMainEnemyUnit>();
	List<GameMainEnemyUnit> _useSkillWhenVanishEnemy = new List<GameMainEnemyUnit>();
	List<GameMainEnemyUnit> _appearEnemy = new List<GameMainEnemyUnit>();
	List<GameMainEnemyUnit> _useSkillWhenAppearEnemy = new List<GameMainEnemyUnit>();
	GameMainScene _scene = null;
	/// <summary>
	/// Shared by every FSM state: entry methods fill it and the exec methods drain it.
	/// </summary>
	TaskQueue _taskQ = new TaskQueue();
	IHandle _cutInHdl = null;
}
