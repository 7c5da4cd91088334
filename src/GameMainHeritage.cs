/*
 * Places a marker object on each dungeon point that holds a heritage the current player has not
 * yet received, and lets callers ask which heritages stand on a point. Units are created in update
 * only once the dungeon controller reports its points loaded, and every unit is updated each frame
 * after that. addEventTasks hands the caller a task that runs a small state machine. Its VANISH
 * and APPEAR states each queue work on _taskQ on entry, and they advance once execWaitQToNext has
 * drained that queue. The player's dungeon group is read through the DataManager singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using static FSMSystem;
using static TaskSystem;

public class GameMainHeritage : IGameMainController {
	//--------------------------------
	// Field
	//--------------------------------

	private enum SEQ {
		IDLE,
		VANISH,
		APPEAR,
	}

	//--------------------------------
	// Field
	//--------------------------------
	private bool _isCreated = false;
	private GameMainScene _scene = null;
	/// <summary>
	/// One unit per heritage. getHeritages skips received units, and a unit leaves this list only
	/// through the removal task queued in entryVanish or through destroy.
	/// </summary>
	private List<GameMainHeritageUnit> _heritages = new List<GameMainHeritageUnit>();

	private FSMSystem _fsm = new FSMSystem();
	/// <summary>
	/// Shared by the VANISH and APPEAR states: their entry methods fill it and execWaitQToNext
	/// drains it.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue(null, null);


	//--------------------------------
	// Property accessor
	//--------------------------------
	public GameMainScene scene{ get{ return _scene; } }

	//--------------------------------
	// Funciton
	//--------------------------------
	public GameMainHeritage()
	{
		// IDLE has no state object. VANISH and APPEAR queue their work on entry and share one exec
		// that waits for the queue to empty.
		_fsm.init(new Dictionary<SEQ, FSMState>
		          {
					{ SEQ.IDLE 		, null },
					{ SEQ.VANISH 	, new FSMState(entryVanish, execWaitQToNext, null) },
					{ SEQ.APPEAR 	, new FSMState(entryAppear, execWaitQToNext, null) },
		});
	}

	public void init( GameMainScene scene )
	{
		_scene = scene;
	}

	public void update()
	{
		if( !_isCreated ){ 
			// Creation waits for the points because each unit's constructor looks up its point
			// through dungeonCtrl.getPoint.
			if( scene.dungeonCtrl.isFinishedLoadingPoints() ){ 
				createUnits();
				_isCreated = true;
			}
		}else{ 
			foreach( var heritage in _heritages )
			{
				heritage.update();
			}
		}
	}

	public void destroy()
	{
		foreach( var heritage in _heritages ){ heritage.destroy(); }
		_heritages.Clear();
	}

	public bool isFinishedLoading(){ 
		// Both conditions are needed because isFinishedLoadingUnits is true for an empty list, so
		// it alone would report finished before any unit exists.
		return isFinishedLoadingUnits() && _isCreated;
	}

	public void onLoaded(){}

	public bool isExistsHeritage( uint pointId )
	{
		return getHeritages( pointId ).Count > 0;
	}

	public List<GameMainHeritageUnit> getHeritages( uint pointId )
	{
		var heritages = new List<GameMainHeritageUnit>();
		foreach( var heritage in _heritages )
		{
			// Skipping received units means a point stops reporting a heritage as soon as the
			// unit's received flag is set, even though the unit is still in the list.
			if( heritage.received )continue;
			if( heritage.point.data.data.pointId != pointId )continue;
			heritages.Add( heritage );
		}
		return heritages;
	}

	public GameMainHeritageUnit getHeritage( uint pointId )
	{
		var heritages = getHeritages( pointId );

		GameMainHeritageUnit ret = null;
		// Returns null when the point has no unreceived heritage. Otherwise it returns the first
		// match in list order.
		if( heritages.Count > 0 ){ 
			ret = heritages.First();
		}
		return ret;
	}
	
	public bool addEventTasks( ITaskHolder tasks )
	{
		// Passes the state machine with VANISH and IDLE, so the heritage sequence begins at
		// VANISH. Always returns true.
		tasks.add(
			new ExecFSMTask<SEQ>( _fsm, SEQ.VANISH, SEQ.IDLE )
		);
		return true;
	}

	
	
	private void createUnits()
	{
		var dataManager = SingletonBase<DataManager>.getInstance();
		var player = dataManager.player.getMine().getCurrentPlayerCharacter();
		
		var group = player.getPlayingDungeonGroup();
		
		var allHeritages = group.getAllHeritages();
		
		foreach( var heritage in allHeritages )
		{
			// Heritages the player has already received get no unit, so they never show on the
			// map.
			if( player.playerDungeon.isReceivedHeritage( heritage.heritageId ) )continue;
			
			var unit = new GameMainHeritageUnit( heritage, scene );
			_heritages.Add( unit );
		}
	}

	private void entryVanish( FSMSystem fsm )
	{
		var tasks = new Tasks();

		var dataManager = SingletonBase<DataManager>.getInstance();
		var player = dataManager.player.getMine().getCurrentPlayerCharacter();
		
		var group = player.getPlayingDungeonGroup();
		
		foreach( var heritage in _heritages )
		{
			// Only units whose heritage is no longer in the playing group are vanished.
			if( group.isExistsHeritage( heritage.data.heritageId ) )continue;

			heritage.addVanishTasks( tasks );
			// The removal runs later as a queued task, not inside this foreach, so _heritages is
			// not modified while it is being enumerated.
			tasks.Add(
				new Task(() => _heritages.Remove( heritage ) )
			);
		}
		if( tasks.Count > 0 ){ 
			_taskQ.add( tasks );
		}
	}

	private void entryAppear( FSMSystem fsm )
	{
		var tasks = new Tasks();
		
		var dataManager = SingletonBase<DataManager>.getInstance();
		var player = dataManager.player.getMine().getCurrentPlayerCharacter();
		
		var group = player.getPlayingDungeonGroup();
		var allHeritages = group.getAllHeritages();
		foreach( var heritage in allHeritages )
		{
			// Skips heritages that already have a unit, so re-entering APPEAR does not duplicate
			// markers.
			if( isExistHeritageUnit( heritage.heritageId ) )continue;
			if( player.playerDungeon.isReceivedHeritage( heritage.heritageId ) )continue;
			
			var unit = new GameMainHeritageUnit( heritage, scene );
			_heritages.Add( unit );
		}

		// This polling task keeps returning CONTINUE until every unit, old and new, has finished
		// its async model load.
		tasks.Add(
			new Task(null,()=>{
				if( !isFinishedLoadingUnits() ){ 
					return RESULT.CONTINUE;
				}
				return RESULT.FINISHED;
			})
		);
		if( tasks.Count > 0 ){ 
			_taskQ.add( tasks );
		}
	}

	private FSMSystem.ACTION execWaitQToNext( FSMSystem fsm )
	{
		_taskQ.execute();
		// The state advances only after all queued tasks have finished. The exec always returns
		// CONTINUE, so leaving the state is done through fsm.next.
		if( _taskQ.isEmpty ){ 
			fsm.next();
		}
		return FSMSystem.ACTION.CONTINUE;
	}

	private FSMSystem.ACTION execWaitQToIdle( FSMSystem fsm )
	{
		_taskQ.execute();
		if( _taskQ.isEmpty ){ 
			fsm.setState( SEQ.IDLE );
		}
		return FSMSystem.ACTION.CONTINUE;
	}

	private bool isExistHeritageUnit( uint heritageId )
	{
		foreach( var heritageUnit in _heritages )
		{
			if( heritageUnit.data.heritageId == heritageId ){ 
				return true;
			}
		}
		return false;
	}

	private bool isFinishedLoadingUnits()
	{
		foreach( var heritage in _heritages )
		{
			if( !heritage.isLoaded ){ 
				return false;
			}
		}
		return true;
	}
}
