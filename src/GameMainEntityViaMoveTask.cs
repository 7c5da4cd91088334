using UnityEngine;

/// <summary>
/// Moves an object from start to end in the given time along a curve that bends towards the via
/// point (a quadratic Bezier curve).
/// </summary>
public class GameMainEntityViaMoveTask : ITask
{
	private GameObject _obj = null;
	private Vector3 _start;
	private Vector3 _via;
	private Vector3 _end;
	private float _time = 0f;
	private float _elapsed = 0f;

	public GameMainEntityViaMoveTask( GameObject obj, Vector3 start, Vector3 via, Vector3 end, float time )
	{
		_obj = obj;
		_start = start;
		_via = via;
		_end = end;
		_time = time;
	}

	public void init()
	{
		_elapsed = 0f;
		setPos( 0f );
	}

	public TaskSystem.RESULT update()
	{
		_elapsed += Time.deltaTime;
		if( _time <= 0f || _elapsed >= _time )
		{
			return TaskSystem.RESULT.END;
		}
		setPos( _elapsed / _time );
		return TaskSystem.RESULT.CONTINUE;
	}

	public void end()
	{
		setPos( 1f );
	}

	private void setPos( float t )
	{
		if( _obj == null )
		{
			return;
		}
		Vector3 a = Vector3.Lerp( _start, _via, t );
		Vector3 b = Vector3.Lerp( _via, _end, t );
		_obj.transform.position = Vector3.Lerp( a, b, t );
	}
}
