/*
 * Selects units of one kind named by the card's target: Eliminators in APPEAR form, living
 * enemies, living real players or the player's own unit. getEnablePointIds filters points in range
 * with a per-kind check from getCheckFunc, and onSelected gathers units of that kind from the
 * chosen points. For the MINE target the constructor sets _skipSelect, and onSelected then returns
 * only the player's unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSelectUnitTask : AbstractDungeonPointSelectTask
{
	protected   Card                    _card;
  
	public		CardSelectUnitTask( GameMainScene scene, Card card, MasterDungeonCard.Select select )
                  : base( scene )
	{
    _select = select;
    _card = card;
    
    if( select.target == (uint)MasterDungeonCard.UNIT.MINE ){
      _skipSelect = true;
    }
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
      // around the player's point, with a predicate that flags locked points.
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

    // The check is chosen once and then run for each candidate id.
    var checkFunc = getCheckFunc( (MasterDungeonCard.UNIT)select.target );
    Sys.assert( checkFunc != null, "checkFunc is null" );

    pointIds.ForEach
    (
      ( pointId ) =>
      {
        if( checkFunc( pointId ) == true ){
          _enablePointIds.Add( pointId );
        }
      }
    );

		return	_enablePointIds;
	}

  public  override  List< uint >  getTargetPointIds()
  {
		return	_targetPointIds;
	}

  public  override  AbstractCardSelect.Result  onSelected( List< uint > selectedPointIds )
  {
    GameMainUnit unitCtrl = _scene.unitCtrl;
    AbstractCardSelect.Result   result  = new AbstractCardSelect.Result();

    result.units  = new List< ISceneUnit >();
    
    // When skipSelect is set, the chosen ids are ignored and only the player's unit is returned.
    if( skipSelect == true ){
      result.units.Add( unitCtrl.playerCtrl );
      return result;
    }
    
    foreach( uint pointId in selectedPointIds ){
      // For each chosen point, ELI adds Eliminators in APPEAR form, and ENEMY and REAL_PLAYER add
      // living units of that type. MINE adds the player's unit once per chosen id, and NONE adds
      // nothing.
      switch( select.target ){
      case (uint)MasterDungeonCard.UNIT.ELI:
        List< GameMainEliminatorUnit >  elis  = unitCtrl.eliCtrl.getEliminatorsWithForm( Eliminator.FORM.APPEAR, pointId );
        foreach( var eli in elis ){
          result.units.Add( eli );
        }
        break;
      case (uint)MasterDungeonCard.UNIT.ENEMY:
        result.units.AddRange( unitCtrl.getLivingUnits( ( GameMainUnit.TYPE.ENEMY ), pointId ) );
        break;
      case (uint)MasterDungeonCard.UNIT.REAL_PLAYER:
        result.units.AddRange( unitCtrl.getLivingUnits( ( GameMainUnit.TYPE.REAL ), pointId ) );
        break;
      case (uint)MasterDungeonCard.UNIT.MINE:
        result.units.Add( unitCtrl.playerCtrl );
        break;
      case (uint)MasterDungeonCard.UNIT.NONE:
        break;
      default:
        Sys.assert( false, "target invalid ! " + select.target.ToString() );
        break;
      }

    }

    return  result;
  }
  
  /// <summary>
  /// Maps a target to its presence check. NONE, and any unknown target after the assert, fall back
  /// to isExistMine, so only the player's own point is enabled.
  /// </summary>
  private System.Func<uint, bool> getCheckFunc( MasterDungeonCard.UNIT target )
  {
    switch( target ){
    case MasterDungeonCard.UNIT.ELI:
      return isExistEli;
    case MasterDungeonCard.UNIT.REAL_PLAYER:
      return isExistRealPlayer;
    case MasterDungeonCard.UNIT.ENEMY:
      return isExistEnemy;
    case MasterDungeonCard.UNIT.MINE:
      return isExistMine;
    case MasterDungeonCard.UNIT.NONE:
      break;
    default:
      Sys.assert( false, "target invalid ! " + target.ToString() );
      break;
    }

    return isExistMine;
  }
  /// <summary>
  /// True when at least one Eliminator in APPEAR form is on the point.
  /// </summary>
  private bool    isExistEli( uint pointId )
  {
    List< GameMainEliminatorUnit > elis = _scene.unitCtrl.eliCtrl.getEliminatorsWithForm( Eliminator.FORM.APPEAR, pointId );
    if( elis.Count > 0 ){
      return true;
    }
    return false;
  }
  private bool    isExistRealPlayer( uint pointId )
  {
    if( _scene.unitCtrl.getLivingUnits( GameMainUnit.TYPE.REAL, pointId ).Count > 0 ){
      return true;
    }
    return false;
  }
  private bool    isExistEnemy( uint pointId )
  {
    if( _scene.unitCtrl.getLivingUnits( GameMainUnit.TYPE.ENEMY, pointId ).Count > 0 ){
      return true;
    }
    return false;
  }
  /// <summary>
  /// Reads the current character's point on each call instead of caching it.
  /// </summary>
  private bool    isExistMine( uint pointId )
  {
    uint        playerPointId   = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
    if( pointId == playerPointId ){
      return true;
    }
    return false;
  }
}
