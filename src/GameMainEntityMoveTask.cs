using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Moves an object along a route of points at a constant speed (units a second). Each route point
/// may carry a callback that runs when the object reaches it; the task ends at the last point.
/// </summary>
public class GameMainEntityMoveTask : ITask
{
	public const float DEFAULT_MOVE_SPEED = 2000.0f;

	/// <summary>
	/// 経由地点.
	/// </summary>
	public class RoutePoint
	{
		public Vector3 pos { get; set; }
		public Action callback { get; set; }
	}

	protected GameObject _obj = null;
	protected List<RoutePoint> _route = null;
	protected float _speed = DEFAULT_MOVE_SPEED;
	private int _waitFrame = 0;
	private Action _onStart = null;
	private Action _onEnd = null;
	protected int _index = 0;

	public GameMainEntityMoveTask( GameObject obj, List<RoutePoint> route, float speed = DEFAULT_MOVE_SPEED )
	{
		Sys.assert( route != null, "route is null." );
		_obj = obj;
		_route = route;
		_speed = speed;
	}

	/// <summary>
	/// Plain positions; onStart runs when the move starts (after waitFrame frames), onEnd when it
	/// arrives.
	/// </summary>
	public GameMainEntityMoveTask( GameObject obj, List<Vector3> posList, float speed, int waitFrame, Action onStart, Action onEnd )
		: this( obj, new List<RoutePoint>(), speed )
	{
		posList.ForEach( ( p ) => { _route.Add( new RoutePoint() { pos = p } ); } );
		_waitFrame = waitFrame;
		_onStart = onStart;
		_onEnd = onEnd;
	}

	public virtual void init()
	{
		_index = 0;
	}

	public virtual TaskSystem.RESULT update()
	{
		if( _waitFrame > 0 )
		{
			--_waitFrame;
			return TaskSystem.RESULT.CONTINUE;
		}
		if( _onStart != null )
		{
			_onStart();
			_onStart = null;
		}

		// The object may be gone (scene change, unloaded model): the route is then only walked
		// through for its callbacks.
		float rest = _speed * Time.deltaTime;
		while( _index < _route.Count )
		{
			RoutePoint point = _route[ _index ];
			if( _obj == null || _speed <= 0f )
			{
				arrive( point );
				continue;
			}
			Vector3 cur = _obj.transform.localPosition;
			float dist = Vector3.Distance( cur, point.pos );
			if( dist > rest )
			{
				Vector3 next = Vector3.MoveTowards( cur, point.pos, rest );
				onMove( cur, next );
				_obj.transform.localPosition = next;
				return TaskSystem.RESULT.CONTINUE;
			}
			rest -= dist;
			onMove( cur, point.pos );
			_obj.transform.localPosition = point.pos;
			arrive( point );
		}
		return TaskSystem.RESULT.END;
	}

	public virtual void end()
	{
		if( _onEnd != null )
		{
			_onEnd();
			_onEnd = null;
		}
	}

	/// <summary>
	/// Called for each step of the move, before the object is put at the new position.
	/// </summary>
	protected virtual void onMove( Vector3 from, Vector3 to )
	{
	}

	private void arrive( RoutePoint point )
	{
		++_index;
		if( point.callback != null )
		{
			point.callback();
		}
	}
}
