/*
 * Enables points in range where a living real player unit has a debuff, and returns those units on
 * selection. The target names one AbstractUnit.DEBUFF value or, when it equals that enum's length,
 * any debuff. Other unit types on a point are skipped by the type check in both methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSelectUnitDebuffTask : AbstractDungeonPointSelectTask
{
	protected   Card                    _card;
  
	public		CardSelectUnitDebuffTask( GameMainScene scene, Card card, MasterDungeonCard.Select select )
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
      // Area 0 covers the whole current floor; any other area searches radius area-1 from the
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

		_enablePointIds = new List<uint>();
      
    // A target equal to EnumExtension.Length of DEBUFF, e.g. 3 for a three-member enum, tests
    // isDebuff() for any debuff. Otherwise the value is cast to one DEBUFF and tested with
    // isDebuff(target).
    int targetAll = EnumExtension.Length< AbstractUnit.DEBUFF >();
    if( select.target == (uint)targetAll ){
      foreach( var pointId in pointIds ){
        var livingRealPlayers = _scene.unitCtrl.getLivingUnits( pointId );
        if( livingRealPlayers.Count == 0 ){
          continue;
        }
        
        // Units that are not GameMainRealPlayerUnit are skipped, and the first debuffed real
        // player enables the point, so its id is added once.
        foreach( var player in livingRealPlayers ){
          if( player is GameMainRealPlayerUnit == false ){
            continue;
          }
          if( player.unit.isDebuff() == true ){
            _enablePointIds.Add( pointId );
            break;
          }
        }
      }
      return _enablePointIds;
    }
    
    // Single-debuff branch: the same walk, testing only the cast DEBUFF value.
    var target = (AbstractUnit.DEBUFF)select.target;
    foreach( var pointId in pointIds ){
      var livingRealPlayers = _scene.unitCtrl.getLivingUnits( pointId );
      if( livingRealPlayers.Count == 0 ){
        continue;
      }
      
      foreach( var player in livingRealPlayers ){
        if( player is GameMainRealPlayerUnit == false ){
          continue;
        }
        if( player.unit.isDebuff( target ) == true ){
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
    
    int targetAll = EnumExtension.Length< AbstractUnit.DEBUFF >();
    // Only living real player units with a matching debuff on a chosen point are returned.
    if( select.target == (uint)targetAll ){
      // The any-debuff branch returns early, so the cast below is never made for the all value.
      foreach( var pointId in selectedPointIds ){
        var livingRealPlayers = _scene.unitCtrl.getLivingUnits( pointId );
        foreach( var player in livingRealPlayers ){
          if( player is GameMainRealPlayerUnit == false ){
            continue;
          }
          if( player.unit.isDebuff() == true ){
            result.units.Add( player );
          }
        }
      }
      return result;
    }

    // Each matching real player on each chosen point is added, so one point can contribute several
    // units.
    var target = (AbstractUnit.DEBUFF)select.target;
    foreach( var pointId in selectedPointIds ){
      var livingRealPlayers = _scene.unitCtrl.getLivingUnits( pointId );
      foreach( var player in livingRealPlayers ){
        if( player is GameMainRealPlayerUnit == false ){
          continue;
        }
        if( player.unit.isDebuff( target ) == true ){
          result.units.Add( player );
        }
      }
    }

    return  result;
  }
}
