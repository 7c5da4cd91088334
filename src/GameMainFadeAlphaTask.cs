using UnityEngine;

/// <summary>
/// Fades a model's alpha from one value to another over the given seconds. The model is put in
/// alpha mode for the fade and leaves it again when the fade ends fully shown.
/// </summary>
public class GameMainFadeAlphaTask : ITask
{
	private AbstractAlphaModel _model = null;
	private float _from = 0f;
	private float _to = 0f;
	private float _time = 0f;
	private float _elapsed = 0f;

	public GameMainFadeAlphaTask( AbstractAlphaModel model, float from, float to, float time )
	{
		_model = model;
		_from = from;
		_to = to;
		_time = time;
	}

	public void init()
	{
		_elapsed = 0f;
		if( _model == null )
		{
			return;
		}
		_model.startAlphaMode();
		_model.setAlpha( _from );
	}

	public TaskSystem.RESULT update()
	{
		_elapsed += Time.deltaTime;
		if( _model == null || _time <= 0f || _elapsed >= _time )
		{
			return TaskSystem.RESULT.END;
		}
		_model.setAlpha( Mathf.Lerp( _from, _to, _elapsed / _time ) );
		return TaskSystem.RESULT.CONTINUE;
	}

	public void end()
	{
		if( _model == null )
		{
			return;
		}
		_model.setAlpha( _to );
		if( _to >= 1.0f )
		{
			_model.endAlphaMode();
		}
	}
}
