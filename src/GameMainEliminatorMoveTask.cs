using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Floats the eliminator from a point along its route: it turns towards where it goes and its
/// model and effect fade from startAlpha to endAlpha over the move.
/// </summary>
public class GameMainEliminatorMoveTask : GameMainEntityMoveTask
{
	private EliminatorModel _model = null;
	private IHandle _effHdl = null;
	private Vector3 _fromPos;
	private float _startAlpha = 1.0f;
	private float _endAlpha = 1.0f;
	private float _rotateSpeed = 0f;
	private float _totalDist = 0f;
	private float _movedDist = 0f;

	public GameMainEliminatorMoveTask( EliminatorModel model, IHandle effHdl, Vector3 fromPos, List<RoutePoint> route, float startAlpha, float endAlpha, float moveSpeed, float rotateSpeed )
		: base( model != null ? model.root : null, route, moveSpeed )
	{
		_model = model;
		_effHdl = effHdl;
		_fromPos = fromPos;
		_startAlpha = startAlpha;
		_endAlpha = endAlpha;
		_rotateSpeed = rotateSpeed;
	}

	public override void init()
	{
		base.init();
		// The object is placed at fromPos only after base.init() has run.
		if( _obj != null )
		{
			_obj.transform.localPosition = _fromPos;
		}
		// The route length is measured from fromPos through each point, so the fade rate reaches 1
		// at the last point. For example, fromPos (0,0,0) with points (3,0,4) and (3,0,10) gives 5
		// + 6 = 11.
		Vector3 prev = _fromPos;
		_totalDist = 0f;
		_route.ForEach( ( p ) => {
			_totalDist += Vector3.Distance( prev, p.pos );
			prev = p.pos;
		} );
		_movedDist = 0f;
		if( isFade )
		{
			startAlpha();
			setAlpha( _startAlpha );
		}
	}

	public override void end()
	{
		// The final alpha is set even if the route was not fully covered. Below 1 the alpha mode
		// is left on, so the model stays faded.
		if( isFade )
		{
			setAlpha( _endAlpha );
			// Fully shown again: the model goes back to its own materials.
			if( _endAlpha >= 1.0f )
			{
				endAlpha();
			}
		}
		base.end();
	}

	protected override void onMove( Vector3 from, Vector3 to )
	{
		Vector3 dir = to - from;
		// Height is dropped so the model only turns about the vertical axis. A step with no
		// horizontal part leaves the rotation as it is.
		dir.y = 0f;
		if( _obj != null && dir.sqrMagnitude > 0f )
		{
			// For example, rotateSpeed 10 at a deltaTime of 0.016 turns 0.16 of the remaining
			// angle per call. At 1 / deltaTime or more it snaps.
			_obj.transform.localRotation = Quaternion.Slerp( _obj.transform.localRotation, Quaternion.LookRotation( dir ), Mathf.Clamp01( _rotateSpeed * Time.deltaTime ) );
		}
		_movedDist += Vector3.Distance( from, to );
		if( isFade )
		{
			// For example, start 0 and end 1 after 5.5 of 11 moved gives alpha 0.5. A zero-length
			// route jumps straight to the end alpha.
			float rate = ( _totalDist > 0f ) ? Mathf.Clamp01( _movedDist / _totalDist ) : 1.0f;
			setAlpha( Mathf.Lerp( _startAlpha, _endAlpha, rate ) );
		}
	}

	private bool isFade
	{
		// The alpha mode is started only when either alpha is not exactly 1. With both at 1, the
		// materials are never touched.
		get { return _startAlpha != 1.0f || _endAlpha != 1.0f; }
	}

	private void startAlpha()
	{
		AbstractEffect eff = EffectManager.getInstance().getEffect( _effHdl );
		if( eff != null )
		{
			eff.startAlphaMode();
		}
		if( _model != null )
		{
			_model.startAlphaMode();
		}
	}

	private void setAlpha( float alpha )
	{
		AbstractEffect eff = EffectManager.getInstance().getEffect( _effHdl );
		if( eff != null )
		{
			eff.setAlphaRate( alpha );
		}
		if( _model != null )
		{
			_model.setAlpha( alpha );
		}
	}

	private void endAlpha()
	{
		AbstractEffect eff = EffectManager.getInstance().getEffect( _effHdl );
		if( eff != null )
		{
			eff.endAlphaMode();
		}
		if( _model != null )
		{
			_model.endAlphaMode();
		}
	}
}
