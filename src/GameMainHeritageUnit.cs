/*
 * Represents one heritage on a dungeon point: it loads a shared prefab asynchronously, places it
 * beside the point and shows it, together with the point's icon, only while the point is open.
 * addHeritageEventTasks builds the whole pickup sequence as a task list. The player walks to the
 * object, checks it, and the receive request is sent. Dialogs built from the response come next,
 * then the model is removed, the unit is marked received and the player walks back. Fixed icon
 * properties let the unit act as the icon info for its point.
 */
using UnityEngine;
using System.Collections.Generic;
using static LocaleDef;
using static TaskSystem;


public class GameMainHeritageUnit : IDungeonPointIconInfo {
	//--------------------------------
	// Field
	//--------------------------------
	private static readonly Vector3[] OBJ_POS_OFFSETS ={
		new Vector3( 100,  0, -100 ),
		new Vector3( 100,  0, -100 ),
		new Vector3( 100,  0, -100 )
	};

	/// <summary>
	/// Degrees of extra yaw applied around the world up axis after the local rotation is reset.
	/// </summary>
	private const float OBJ_ROT = 180.0f;
	/// <summary>
	/// How far short of the marker the player stops on the way in.
	/// </summary>
	private const float DIST_FROM_OBJ = 100.0f;

	private const string MODEL_PATH = "sto_000_03_00";
	
	//--------------------------------
	private GameMainDungeonPoint _point = null;
	private DungeonHeritage _data;
	private GameObject _obj;
	private GameMainScene _game = null;
	/// <summary>
	/// Set only by the last-but-three task of the pickup sequence. The owning controller's
	/// getHeritages uses it to skip this unit.
	/// </summary>
	private bool _received = false;

	/// <summary>
	/// Kept so destroy can unload the asset it requested.
	/// </summary>
	private IHandle _hdl;
	private bool _isLoaded = false;
	
	//--------------------------------
	// Property accessor
	//--------------------------------
	public GameMainDungeonPoint point{ get{ return _point; } }
	public DungeonHeritage data{ get{ return _data; } }
	public GameObject obj{ get{ return _obj; } }
	public bool received { get{ return _received; } }
	public CockpitIconDungeonPoint.ICON_TYPE iconType { get{ return CockpitIconDungeonPoint.ICON_TYPE.GRAVEPOST; } }
	public CockpitIconDungeonPoint.LEFT_BOTTOM_ICON leftBottomIcon { get{ return CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE; } }
	public CockpitIconDungeonPoint.RIGHT_TOP_ICON rightTopIcon { get{ return CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE; } }
	public CockpitIconDungeonPoint.CENTER_BOTTOM_ICON centerBottomIcon { get{ return CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE; } }
	public CockpitIconDungeonPoint.FRAME_TYPE frameType { get{ return CockpitIconDungeonPoint.FRAME_TYPE.OTHER; } }
	public string label { get{ return string.Empty; } }
	public bool isEnabled{ get{ return true; } }
	public bool buff{ get{ return false; } }
	public bool debuff{ get{ return false; } }
	public bool isLoaded{ get{ return _isLoaded; } }
	
	//--------------------------------
	// Funciton
	//--------------------------------
	public GameMainHeritageUnit( DungeonHeritage heritage, GameMainScene game )
	{
		Sys.assert( game != null, "Game main scene is null." );
		
		// The point must already be loaded, since the constructor looks it up and the load
		// callback reads its position.
		_point = game.dungeonCtrl.getPoint( heritage.pointId );
		_data = heritage;

		_game = game;

		initModel();
	}

	public void update()
	{
		updateActive();
	}

	public void initModel()
	{
		var resourceManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		_hdl = resourceManager.loadAsync<GameObject>(
			PathDef.TYPE.ENVIRONMENTS,
			MODEL_PATH,
			(prefab) => {
				// The callback may run after the unit loses its scene or point; it then does
				// nothing and isLoaded stays false.
				if( _game == null || _point == null )return;

				var pos = getDefaultPos( _point.data.data );

				_obj = GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;
				Sys.assert( _obj != null, "Object.Instantiate failed." );
				
				// The position is set after parenting, so pos is local to dungeonObjRoot.
				_obj.transform.parent       = _game.dungeonObjRoot.transform;
				_obj.transform.localPosition = pos;
				_obj.transform.SetLocalEulerAngles( 0f, 0f, 0f );
				_obj.transform.RotateAround( _obj.transform.position, Vector3.up, OBJ_ROT );

				_obj.SetLayerRecursively( GameDefine.LAYER_INGAME_FIELD );

				// Set last, so isLoaded only turns true once the instance is fully placed.
				_isLoaded = true;
			},
			ResourceManager.IMPORTANCE.NORMAL,
			NetworkRequest.PRIORITY.MIDDLE0,
			false
		);
	}

	public void destroyModel()
	{
		// Hides the point's icon for this unit before the model goes away.
		_point.updateIcon( this, false );

		GameObject.Destroy( _obj );
	}

	public void updateActive()
	{
		// Before the async load completes there is no object, so neither the object nor the icon
		// is updated.
		if( _obj != null ){ 
			var isOpened = _point.isOpened();
			_obj.SetActive( isOpened );
			_point.updateIcon( this, isOpened );
		}
	}

	public bool addHeritageEventTasks( Tasks tasks )
	{
		Sys.assert( tasks != null, "Tasks is null." );
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

		var player = _game.unitCtrl.playerCtrl;
		Sys.assert( player != null, "player controller is null." );

		// Any tutorial tasks for this location and timing run first, ahead of the camera and
		// movement.
		_game.tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION.DUNGEON_HERITAGE, TutorialDef.TIMING.DUNGEON_HERITAGE );

		tasks.Add(
			new Task(() => {
				_game.cameraCtrl.setTarget( player.obj.transform.position, global::GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR );
			})
		);

		// Example with the point at (0,0,0): pos is (100,0,-100) and dir is about
		// (0.707,0,-0.707). The stop point is pos minus dir times 100, about (29.3,0,-29.3), so
		// the player halts in front of the marker.
		var pos = getDefaultPos( _point.data.data );
		var diff = pos - _point.data.data.pos;
		var dir = diff.normalized;
		var path = new List<Vector3>{ _point.data.data.pos, pos - (dir * DIST_FROM_OBJ) };
		player.addMoveTasks( tasks, path );

		player.addLookAtTasks( tasks, pos );
		player.addActTasks( tasks, AbstractPlayerController.FLAGED_ANIM.CHECK );

		var receiveApi = new NetworkApiDungeonReceiveHeritage();
		receiveApi.pointId = _point.data.data.pointId;
		var character = player.player.getCurrentPlayerCharacter();

		
		// A snapshot of temp card uids taken before the request, used later to find which cards
		// the receive added.
		var preUidList = new List<uint>();
		foreach( var card in character.getTempCards() )
		{
			preUidList.Add( card.uid );
		}

		// Added to tasks while still empty. postConnectCallback fills it, so the dialogs it shows
		// come from the response.
		var afterConnectTasks = new TaskQueue( null, null );
		receiveApi.postConnectCallback = ( request ) => {
			if( _data.item != null ){ 
				var treasure = new Treasure();
				treasure.setTreasure( _data.item.treasureType, _data.item.treasureId, Treasure.RANK.C, 1, 0 );

				var contents = new List<IFoundTreasureContent>();

				switch( treasure.item.treasureType )
				{
				case Treasure.TYPE.CARD:
					var uidList = new List<uint>();
					foreach( var card in character.getTempCards() )
					{
						uidList.Add( card.uid );
					}

					// Removes uids present both before and after the request, leaving only new
					// cards. For example, before {1,2} and after {1,2,5} leaves {5}.
					foreach( var uid in preUidList ){ 
						if( !character.isExistTempCard( uid ) )continue;
						uidList.Remove( uid );
					}

					foreach( var uid in uidList )
					{
						var card = character.getTempCard( uid );
						contents.Add( new PossessionCard( card, PossessionCard.TYPE.PRIZE ) );
					} 
					break;

				// Items and lost entries are read back from the character's temp storage by id,
				// not built from the master data.
				case Treasure.TYPE.ITEM: contents.Add( character.getTempItem( (treasure.item as MasterItem).itemId ) ); break;
				case Treasure.TYPE.LOST_SERIES: 
				case Treasure.TYPE.LOST_ENEMY : contents.Add( character.getTempLost( (treasure.item as IMasterLost ).lostId ) ); break;
				case Treasure.TYPE.MONEY      : contents.Add( new FoundMoney( new Money( treasure.count ) ) ); break;
				case Treasure.TYPE.STONE      : contents.Add( new FoundStone( new Stone( treasure.count ) ) ); break;
				}

				var contentLabel = masterLocale.get( LocaleDef.DUNGEON.F0399 ).msg;
				var treasureName = Treasure.getTreasureTypeName( _data.item.treasureType );
				// The localized format takes the item's character name, ranking stars and treasure
				// type name, in that order.
				contentLabel = string.Format( contentLabel, _data.item.characterName, _data.item.rankingGrade.stars, treasureName );

				var openDialogParam = new CommonDialogSingleButtonParam();
				openDialogParam.titleLabel   = masterLocale.get( LocaleDef.DUNGEON.F0398 ).msg;
				openDialogParam.contentLabel = contentLabel;
				openDialogParam.button.label = masterLocale.get( LocaleDef.COMMON.F0063 ).msg;
				afterConnectTasks.add(
					new GameMainWaitDialogTask( openDialogParam )
				);
				
				foreach( var content in contents )
				{
					var param = new FoundTreasureGetDialogParam();
					param.titleLabel     = masterLocale.get( LocaleDef.TREASURE.F0746 ).msg;
					param.contentLabel   = UIFormat.replaceItemName( masterLocale.get( LocaleDef.TREASURE.F0747 ).msg, treasure.item.name );

					if( content.treasureType == Treasure.TYPE.MONEY
					    ||
					    content.treasureType == Treasure.TYPE.STONE
					  ){
						// For money and stone the amount is put in front of the label text.
						param.contentLabel = content.treasure.price.ToString() + param.contentLabel;
					}
					
					param.button.label   = masterLocale.get( LocaleDef.COMMON.F0063 ).msg;
					param.foundTreasure	 = content;
					
					afterConnectTasks.add(
						new GameMainWaitDialogTask( param )
					);
				} 
			}else{ 
				var openDialogParam = new CommonDialogSingleButtonParam();
				openDialogParam.titleLabel   = masterLocale.get( LocaleDef.DUNGEON.F0398 ).msg;
				openDialogParam.contentLabel = masterLocale.get( LocaleDef.DUNGEON.F0400 ).msg;
				openDialogParam.button.label = masterLocale.get( LocaleDef.COMMON.F0063 ).msg;
				afterConnectTasks.add(
					new GameMainWaitDialogTask( openDialogParam )
				);
			}
		};

		tasks.Add(
			new NetworkApiTask( receiveApi )
		);
		tasks.Add(
			afterConnectTasks
		);

		// Vanishing comes after the network and dialog tasks, so the model stays visible while the
		// dialogs are shown.
		addVanishTasks( tasks );


		tasks.Add(
			new Task(() => {
				_received = true;
			})
		);
		// The same path is reversed in place, so the player walks back from the stop point to the
		// dungeon point.
		path.Reverse();
		player.addMoveTasks( tasks, path );

		tasks.Add(
			new Task(() => {
				_game.cameraCtrl.setTarget( player.obj.transform.position, global::GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE );
			})
		);
		// The sequence ends only once the camera reports it has settled.
		tasks.Add( _game.cameraCtrl.createWaitCameraFixTask() );
		
		return true;
	}

	public bool addAppearTasks( Tasks tasks )
	{
		// Model loading is deferred to task execution, and a new handle replaces _hdl when it
		// runs.
		tasks.Add(
			new Task(() => {
				initModel();
			})
		);

		return true;
	}

	public bool addVanishTasks( Tasks tasks )
	{
		tasks.Add(
			new Task(() => {
				destroyModel();
			})
		);
		return true;
	}


	public void destroy()
	{
		if( _obj != null ){
			GameObject.Destroy( _obj );
			_obj = null;
		}
		var resourceManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// The handle is unloaded only when both the manager and a handle exist, so destroy also
		// works when no load was requested.
		if( resourceManager != null && _hdl != null ){
			resourceManager.unload( _hdl );
		}
	}

	private Vector3 getDefaultPos( DungeonPoint point )
	{
		// The position always comes from this unit's own point, while the offset index comes from
		// the point passed in.
		return _point.data.data.pos + OBJ_POS_OFFSETS[ (int)point.modelParam.type ];
	}
}
