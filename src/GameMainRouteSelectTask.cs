using System.Collections.Generic;

/// <summary>
/// Lets the player pick the way at a fork of a move: the points that the candidate routes reach
/// right after the part already decided (moveRoute) can be tapped. The pick narrows the routes to
/// those through that point and extends moveRoute by their shared part, which the move then walks.
/// </summary>
public class GameMainRouteSelectTask : AbstractDungeonPointSelectTask
{
	private List<List<uint>> _routes = null;
	private List<uint> _moveRoute = null;

	public GameMainRouteSelectTask( GameMainScene scene, List<List<uint>> routes, List<uint> moveRoute )
		: base( scene )
	{
		Sys.assert( routes != null && routes.Count > 0, "routes is empty." );
		_routes = routes;
		_moveRoute = moveRoute ?? new List<uint>();
	}

	public override List<uint> getEnablePointIds()
	{
		List<uint> pointIds = new List<uint>();
		int idx = _moveRoute.Count;
		_routes.ForEach( ( route ) => {
			if( route.Count > idx && !pointIds.Contains( route[ idx ] ) )
			{
				pointIds.Add( route[ idx ] );
			}
		} );
		return pointIds;
	}

	public override List<uint> getTargetPointIds()
	{
		return getEnablePointIds();
	}

	public override AbstractCardSelect.Result onSelected( List<uint> selectedPointIds )
	{
		int idx = _moveRoute.Count;
		uint pointId = selectedPointIds[ 0 ];
		List<List<uint>> routes = _routes.FindAll( ( route ) => { return route.Count > idx && route[ idx ] == pointId; } );
		// A tap on a point no route reaches leaves the routes as they were.
		if( routes.Count <= 0 )
		{
			return null;
		}

		// The shared part of the remaining routes: the whole route when only one is left.
		List<uint> moveRoute = new List<uint>( routes[ 0 ] );
		routes.ForEach( ( route ) => {
			int len = 0;
			while( len < moveRoute.Count && len < route.Count && moveRoute[ len ] == route[ len ] )
			{
				++len;
			}
			moveRoute.RemoveRange( len, moveRoute.Count - len );
		} );

		CardFunc.Target target = _scene.unitCtrl.playerCtrl.chara.playerDungeon.effProc.target;
		target.routes = routes;
		target.moveRoute = moveRoute;
		return null;
	}
}
