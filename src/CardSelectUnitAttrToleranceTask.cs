/*
 * Enables points in range that hold at least one living unit for which isTmpDebuffAttrTolerance is
 * true. On selection it returns every such unit on the chosen points. Candidate points come from
 * the whole floor or from an area search around the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSelectUnitAttrToleranceTask : AbstractDungeonPointSelectTask
{
	protected   Card                    _card;
  
	public		CardSelectUnitAttrToleranceTask( GameMainScene scene, Card card, MasterDungeonCard.Select select )
                  : base( scene )
	{
    _select = select;
    _card = card;
  }

  public  override  void  init()
  {
  }

  public  override  List< uint >  getEnablePointIds()
  {
    List<uint>  pointIds  = new List<uint>();
CharacterDungeonFloor floorData = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();
      uint        playerPointId   = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
      // Unlike the sibling selectors, the area is read with getRandRef instead of getRef. Area 0
      // means the whole floor; otherwise the search radius is area-1.
      uint area = uint.Parse( _card.getRandRef( select.area ) );
      
      if( area == 0 ){
        foreach( var point in floorData.getAllPoints() ){
          pointIds.Add( point.data.pointId );
        }
      } else {
        GameMainDungeon dungeon  = _scene.dungeonCtrl;
        
        List<uint>  preCheckedPointIds  = null;
        List<uint>  preCheckedRoutes    = null;
        dungeon.searchArea( playerPointId, area - 1, null, out pointIds, out preCheckedPointIds, out preCheckedRoutes
                            , ( p, s ) => { return p.data.isLocked; } );
      }

		_enablePointIds = new List<uint>();
    
    foreach( var pointId in pointIds ){
      var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
      if( livingEnemys.Count == 0 ){
        continue;
      }
      
      // One matching unit is enough to enable a point, and the break keeps its id from being added
      // twice.
      foreach( var enemy in livingEnemys ){
        if( enemy.unit.isTmpDebuffAttrTolerance() == true ){
          _enablePointIds.Add( pointId );
          break;
        }
      }
    }
    
		return	_enablePointIds;
	}

  public  override  List< uint >  getTargetPointIds()
  {
		return	_targetPointIds;
	}

  public  override  AbstractCardSelect.Result  onSelected( List< uint > selectedPointIds )
  {
    AbstractCardSelect.Result   result  = new AbstractCardSelect.Result();

    result.units  = new List< ISceneUnit >();
    
    // Every matching unit on each chosen point is collected, not only the first.
    foreach( var pointId in selectedPointIds ){
      var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
      foreach( var enemy in livingEnemys ){
        if( enemy.unit.isTmpDebuffAttrTolerance() == true ){
          result.units.Add( enemy );
        }
      }
    }

    return  result;
  }
}
