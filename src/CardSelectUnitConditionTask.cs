/*
 * Enables points in range where a living unit has the condition named by the card's target. On
 * selection it returns every unit with that condition on the chosen points. Target ids are the
 * base list, except that the SITTING target reuses the enabled ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSelectUnitConditionTask : AbstractDungeonPointSelectTask
{
	protected   Card                    _card;
  
	public		CardSelectUnitConditionTask( GameMainScene scene, Card card, MasterDungeonCard.Select select )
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
      // Area 0 takes the whole current floor; any other area searches radius area-1 from the
      // player's point.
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

    // The target is cast directly to AbstractUnit.CONDITION, so its numbers must line up with that
    // enum.
    var target = (AbstractUnit.CONDITION)select.target;
		_enablePointIds = new List<uint>();
    foreach( var pointId in pointIds ){
      var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
      if( livingEnemys.Count == 0 ){
        continue;
      }
      
      foreach( var enemy in livingEnemys ){
        if( enemy.unit.isCondition( target ) == true ){
          _enablePointIds.Add( pointId );
          break;
        }
      }
    }
    
		return _enablePointIds;
  }

  public  override  List< uint >  getTargetPointIds()
  {
    // For SITTING, every enabled point is also a target. This returns whatever the last
    // getEnablePointIds call built, so it must run after that call.
    if( select.target == (uint)MasterDungeonCard.CONDITION.SITTING ){
      return _enablePointIds;
    }

		return	_targetPointIds;
	}

  public  override  AbstractCardSelect.Result  onSelected( List< uint > selectedPointIds )
  {
    AbstractCardSelect.Result   result  = new AbstractCardSelect.Result();

    result.units  = new List< ISceneUnit >();

    var target = (AbstractUnit.CONDITION)select.target;
    foreach( var pointId in selectedPointIds ){
      var livingEnemys = _scene.unitCtrl.getLivingUnits( pointId );
      foreach( var enemy in livingEnemys ){
        if( enemy.unit.isCondition( target ) == true ){
          result.units.Add( enemy );
        }
      }
    }

    return  result;
  }
}
