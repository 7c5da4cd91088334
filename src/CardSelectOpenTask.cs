/*
 * Lists dungeon points in range of the player whose open state matches the card's target.
 * Selecting returns an empty result, and getTargetPointIds returns the base list unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSelectOpenTask : AbstractDungeonPointSelectTask
{
	protected   Card                    _card;
  
	public		CardSelectOpenTask( GameMainScene scene, Card card, MasterDungeonCard.Select select )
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
  // Area 0 covers every point on the current floor. Any other area searches radius area-1 from the
  // player's point, e.g. area 1 gives radius 0, with a predicate that flags locked points.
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

    pointIds.ForEach
    (
      ( pointId ) =>
      {
        GameMainDungeonPoint    p       = _scene.dungeonCtrl.getPoint( pointId );
        // OPENED keeps force-opened points, TMP_OPENED keeps limit-opened points and CLOSING keeps
        // points not opened; any other target asserts and keeps nothing.
        switch( (DungeonPoint.OPEN)_select.target ){
        case DungeonPoint.OPEN.OPENED:
          if( p.isForceOpened() == false ){
            return;
          }
          break;
        case DungeonPoint.OPEN.TMP_OPENED:
          if( p.isLimitOpened() == false ){
            return;
          }
          break;
        case DungeonPoint.OPEN.CLOSING:
          if( p.isOpened() == true ){
            return;
          }
          break;
        default:
          Sys.assert( false, "target invalid ! " + _select.target.ToString() );
          return;
        }
        
        _enablePointIds.Add( pointId );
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
    return new AbstractCardSelect.Result();
  }
}
