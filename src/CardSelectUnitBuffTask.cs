/*
 * Enables points in range where some living unit has a buff, and returns those units on selection.
 * The card's target either names one AbstractUnit.BUFF value or, when it equals that enum's
 * length, means any buff. getEnablePointIds and onSelected apply the same rule, so they must
 * change together.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSelectUnitBuffTask : AbstractDungeonPointSelectTask
{
	protected   Card                    _card;
  
	public		CardSelectUnitBuffTask( GameMainScene scene, Card card, MasterDungeonCard.Select select )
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
      // Area 0 lists every point on the current floor; any other area searches radius area-1
      // around the player's point.
      uint area = uint.Parse( _card.getRef( select.area ) );
      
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
      
    // A target equal to the count from EnumExtension.Length, e.g. 4 for a four-member enum,
    // matches any buff through isBuff(). Other targets are cast to a single BUFF and checked with
    // isBuff(target).
    int targetAll = EnumExtension.Length< AbstractUnit.BUFF >();
    if( select.target == (uint)targetAll ){
      foreach( var pointId in pointIds ){
        var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
        if( livingEnemys.Count == 0 ){
          continue;
        }
        
        // The break stops at the first buffed unit, so each point id is added once.
        foreach( var enemy in livingEnemys ){
          if( enemy.unit.isBuff() == true ){
            _enablePointIds.Add( pointId );
            break;
          }
        }
      }
      return _enablePointIds;
    }
    
    var target = (AbstractUnit.BUFF)select.target;
    foreach( var pointId in pointIds ){
      var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
      if( livingEnemys.Count == 0 ){
        continue;
      }
      
      foreach( var enemy in livingEnemys ){
        if( enemy.unit.isBuff( target ) == true ){
          _enablePointIds.Add( pointId );
          break;
        }
      }
    }
    
    return _enablePointIds;
	}

  public  override  List< uint >  getTargetPointIds()
  {
		return	_targetPointIds;
	}

  public  override  AbstractCardSelect.Result  onSelected( List< uint > selectedPointIds )
  {
    AbstractCardSelect.Result   result  = new AbstractCardSelect.Result();

    result.units  = new List< ISceneUnit >();
    
    int targetAll = EnumExtension.Length< AbstractUnit.BUFF >();
    if( select.target == (uint)targetAll ){
      // Every buffed living unit on each chosen point is returned, so one point can contribute
      // several units.
      foreach( var pointId in selectedPointIds ){
        var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
        foreach( var enemy in livingEnemys ){
          if( enemy.unit.isBuff() == true ){
            result.units.Add( enemy );
          }
        }
      }
      return result;
    }
    
    // Same single-buff test as in getEnablePointIds, applied to the chosen points.
    var target = (AbstractUnit.BUFF)select.target;

    foreach( var pointId in selectedPointIds ){
      var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
      foreach( var enemy in livingEnemys ){
        if( enemy.unit.isBuff( target ) == true ){
          result.units.Add( enemy );
        }
      }
    }

    return  result;
  }
}
