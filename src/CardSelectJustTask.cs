/*
 * Builds the point choices and move result for a card that moves the player's character along a
 * route of an exact length, or, for the AROUND target, marks a ring of points around it. The
 * constructor runs the route search once into _searchedRouteList. getEnablePointIds and
 * getTargetPointIds derive ids from those routes. onSelected checks the choice against
 * _targetPointIds, so getTargetPointIds must run first; it then returns the matching routes and a
 * move route.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSelectJustTask : AbstractDungeonPointSelectTask
{
  /// <summary>
  /// Percent chance that a confused player's selection is swapped in onSelected; Random.Range(0,
  /// 100) gives 0 to 99, so 25 of the 100 values hit.
  /// </summary>
  private const int INVALID_TARGET_PER_AT_CONFUSE = 25;
  /// <summary>
  /// One array per route found from the player's point, with the route's end point last; stays null
  /// for the AROUND target.
  /// </summary>
  protected List<GameMainDungeonPoint[]> _searchedRouteList;
  protected Card _card;
	public		CardSelectJustTask( GameMainScene scene, Card card, MasterDungeonCard.Select select ) : base( scene )
	{
    _select = select;
    _card = card;

    // AROUND skips the route search, and the later methods return before touching
    // _searchedRouteList for that target.
    if( select.target == (uint)MasterDungeonCard.JUST.AROUND ){
      return;
    }

		GameMainPlayer player = scene.unitCtrl.playerCtrl;

		uint area = uint.Parse( card.getRef( select.area ) );
		Sys.assert( area != 0, "area is 0." );
		// Routes use one step fewer than the card's area, e.g. area 3 gives 2 steps; the assert
		// keeps area - 1 from wrapping below zero as a uint.
		uint step = area - 1;

		PlayerDungeonPlay playerDungeon						= player.chara.playerDungeon;
		playerDungeon.initSteps( step, true );

		GameMainDungeonPoint startPoint	= scene.dungeonCtrl.getPoint( player.chara.dungeon.pointId );

    // A branch is kept as a route once it has used exactly step steps, or earlier when it reaches
    // an opened goal point or an opened point holding the EXIT event.
    GameMainDungeon.CheckAddRoute checkFunc = delegate( GameMainDungeonPoint p, uint s ) {
      if( s == step ){
        return true;
      }
      if( p.isOpened() == true && p.isGoal == true ){
        return true;
      }
      if( p.isOpened() == true && p.data.eve != null && p.data.eve.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.EXIT ){
        return true;
      }
      return false;
    };

		_searchedRouteList	= _scene.dungeonCtrl.searchRoute( startPoint, step, checkFunc, null, DungeonPointAttr.LOCK_ATTR.ToArray() );
	}

  public  override  void  init()
  {
  }

  public  override  List< uint >  getEnablePointIds()
  {
		_enablePointIds = new List<uint>();
		uint playerPointId 			= SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;

    // Targets other than AROUND and ENABLE_LOOP add nothing and return an empty list.
    switch( select.target ){
    case (uint)MasterDungeonCard.JUST.AROUND:
    	List< uint >		inAreaIds		 	= new List<uint>();
      uint area = uint.Parse( _card.getRef( select.area ) );
      Sys.assert( area != 0, "target AROUND can't set area all" );
      GameMainDungeon dungeon  = _scene.dungeonCtrl;

      List<uint>  preCheckedPointIds  = null;
      List<uint>  preCheckedRoutes    = null;
      // Area 1 enables only the player's point. Otherwise the radius area-2 result is passed into
      // the radius area-1 search, e.g. area 3 runs radius 1 then radius 2, and the second call
      // fills _enablePointIds.
      if( area == 1 ){
        _enablePointIds.Add( playerPointId );
      }
      else{
        dungeon.searchArea( playerPointId, area - 2, null, out inAreaIds, out preCheckedPointIds, out preCheckedRoutes
                            , ( p, s ) => { return p.data.isLocked; } );
    
        dungeon.searchArea( playerPointId, area - 1, inAreaIds, out _enablePointIds, out preCheckedPointIds, out preCheckedRoutes
                            , ( p, s ) => { return p.data.isLocked; } );
      }
    	break;
    case (uint)MasterDungeonCard.JUST.ENABLE_LOOP:
      // With no route found, nothing is enabled, not even the player's own point.
      if( _searchedRouteList.Count <= 0 ){
        return _enablePointIds;
      }
      
      _enablePointIds.Add( playerPointId );

      // Adds every point on every route after the start point, each id only once.
      _searchedRouteList.ForEach
      (
        delegate( GameMainDungeonPoint[] route ){
          foreach( GameMainDungeonPoint p in route ){
            if( _enablePointIds.Contains( p.data.data.pointId ) ){
              continue;
            }
            _enablePointIds.Add( p.data.data.pointId );
          }
        }
      );
      break;
    }
		return	_enablePointIds;
	}

  public  override  List< uint >  getTargetPointIds()
  {
    if( select.target == (uint)MasterDungeonCard.JUST.AROUND ){
      return _targetPointIds;
    }

    // Only route end points become targets, because isEnableLoop accepts a point only when its id
    // equals the route's last id.
    _targetPointIds = new List<uint>();
    if( _searchedRouteList.Count <= 0 ){
      return _targetPointIds;
    }

    _searchedRouteList.ForEach(
      delegate( GameMainDungeonPoint[] route ){
        foreach( GameMainDungeonPoint p in route ){
          if( isEnableLoop( route, p ) == false ){
            continue;
          }
          uint pointId = p.data.data.pointId;
          if( _targetPointIds.Contains( pointId ) == true ){
            continue;
          }
          _targetPointIds.Add( pointId );
        }
      }
    );
    return  _targetPointIds;
  }

  public  override  AbstractCardSelect.Result  onSelected( List< uint > selectedPointIds )
  {
    AbstractCardSelect.Result result = new AbstractCardSelect.Result();

    if( select.target == (uint)MasterDungeonCard.JUST.AROUND ){
      return result;
    }

    // A choice outside the targets built by getTargetPointIds gives an empty result.
    if( !( _targetPointIds.Contains( selectedPointIds.First() ) ) ){
      return result;
    }

    GameMainUnit unitCtrl = _scene.unitCtrl;
    if( unitCtrl.playerCtrl.unit.isCondition( AbstractUnit.CONDITION.CONFUSION ) && Random.Range( 0, 100 ) < INVALID_TARGET_PER_AT_CONFUSE ){
      selectedPointIds = getConfuseSelectPointIds( selectedPointIds, _targetPointIds );
      result.isConfuse = true;
    }

    List< List< uint > >  routes = new List<List<uint>>();
    int routesIndex = 0;
    _searchedRouteList.ForEach
    (
      delegate( GameMainDungeonPoint[] route ){
        // A route is dropped when the chosen point is an opened goal-linked or EXIT point that
        // also appears before the route's last position. Only routes that end there without
        // passing it earlier remain.
        GameMainDungeonPoint                points  = _scene.dungeonCtrl.getPoint( selectedPointIds.First() );
        if( points.isOpened() == true ){
          if( points.data.data.isLinkedGoal() || (points.data.eve != null && points.data.eve.m.eventId == AbstractMasterDungeonEvent.EVENT_ID.EXIT ) ){
            if( route.Length > 1 ){
              bool enableLoop = true;
              for( int pointIndex = 0; pointIndex < route.Length - 1; ++pointIndex ){
                if( selectedPointIds.First() == route[ pointIndex ].data.data.pointId ){
                  enableLoop = false;
                  break;
                }
              }
              if( enableLoop == false ){
                return;
              }
            }
          }
        }
        
        if( route[ route.Length - 1 ].data.data.pointId == selectedPointIds.First() ){
          routes.Add( new List<uint>() );
          foreach( GameMainDungeonPoint p in route ){
            routes[ routesIndex ].Add( p.data.data.pointId );
          }
          ++routesIndex;
        }
      }
    );

    // When confused and several routes match, one is kept at random.
    if( result.isConfuse && routes.Count > 1 ){
      List< uint >  tmp = new List<uint>( routes[ Random.Range(0, routes.Count ) ] );
      routes.Clear();
      routes.Add( tmp );
    }
    
    // With a single route, the player's step count is reset to that route's length if the two
    // differ.
    if( routes.Count <= 1 ){
      PlayerDungeonPlay playerDungeon = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
      List< uint > route = routes.First();
      if( route.Count != playerDungeon.stepMax ){
        playerDungeon.initSteps( (uint)route.Count, false );
      }
    }

    // Finds the earliest index where any route differs from, or outlasts, another; uniqueRoute
    // holds the ids before it. E.g. routes 1,2,3,5 and 1,2,4,5 first differ at index 2, so
    // uniqueRoute is 1,2.
    int route_stepCount = int.MaxValue;

    List< uint >  uniqueRoute = new List<uint>();
    foreach( List< uint > route in routes ){
      for( int i = 0; i < route.Count; ++i ){
        uint pointId = route[ i ];
        foreach( List< uint > tmpRoute in routes ){
          if( tmpRoute == route ){
            continue;
          }
          if( tmpRoute.Count > i && tmpRoute[ i ] == pointId ){
            continue;
          }
          if( route_stepCount <= i ){
            continue;
          }
          
          route_stepCount = i;
          uniqueRoute.Clear();
          for( int j = 0; j < i; ++j ){
            uniqueRoute.Add( route[ j ] );
          }
        }
      }
    }

    Sys.assert( ( routes.Count > 0 ), "moving route is not found." );
    result.points = new List<GameMainDungeonPoint>();
    result.routes = routes;
    // A single route is used as moveRoute in full. With several, only the shared prefix is used,
    // and moveRoute stays unset if the routes differ at the first step.
    if( result.routes.Count <= 1 ){
      result.moveRoute = routes.First();
    } else if( uniqueRoute.Count > 0 ){
      result.moveRoute = uniqueRoute;
    }
    return result;
  }

  private   bool    isEnableLoop( GameMainDungeonPoint[] route, GameMainDungeonPoint chechPoint )
  {
    if( chechPoint.data.data.pointId == route[ route.Length - 1 ].data.data.pointId ){
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Swaps the choice for another target. randomNum runs from 0 to Count-2, which matches the
  /// number of other targets, and the loop takes that other target after skipping the chosen id.
  /// E.g. with targets 10,20,30 and 20 chosen, the result is 10 or 30. A lone target is returned
  /// unchanged.
  /// </summary>
  private   List< uint >    getConfuseSelectPointIds( List< uint > selectPointIds, List< uint > targetPointIds )
  {
    if( targetPointIds.Count == 1 ){
      return selectPointIds;
    }

    List< uint >  result = new List<uint>();
    int randomNum = Random.Range( 0, targetPointIds.Count - 1 );
    int index = 0;
    foreach( uint targetPointId in targetPointIds ){
      if( targetPointId == selectPointIds.First() ){
        continue;
      }
      if( index >= randomNum ){
        result.Add( targetPointId );
        break;
      }
      ++index;
    }
    
    Sys.assert( result.Count == 1, "invalid ConfuseSelectPointIds" );

    return  result;
  }
}
