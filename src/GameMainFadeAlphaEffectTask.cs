using UnityEngine;

/// <summary>
/// Fades an emitted effect's alpha from one rate to another over the given seconds; the effect
/// leaves alpha mode when the fade ends fully shown.
/// </summary>
public class GameMainFadeAlphaEffectTask : ITask
{
	private IHandle _effHdl = null;
	private float _from = 0f;
	private float _to = 0f;
	private float _time = 0f;
	private float _elapsed = 0f;

	public GameMainFadeAlphaEffectTask( IHandle effHdl, float from, float to, float time )
	{
		_effHdl = effHdl;
		_from = from;
		_to = to;
		_time = time;
	}

	/// <summary>The effect may have ended and been released since the task was queued.</summary>
	private AbstractEffect effect
	{
		get { return EffectManager.getInstance().getEffect( _effHdl ); }
	}

	public void init()
	{
		_elapsed = 0f;
		AbstractEffect eff = effect;
		if( eff == null )
		{
			return;
		}
		eff.startAlphaMode();
		eff.setAlphaRate( _from );
	}

	public TaskSystem.RESULT update()
	{
		_elapsed += Time.deltaTime;
		AbstractEffect eff = effect;
		if( eff == null || _time <= 0f || _elapsed >= _time )
		{
			return TaskSystem.RESULT.END;
		}
		eff.setAlphaRate( Mathf.Lerp( _from, _to, _elapsed / _time ) );
		return TaskSystem.RESULT.CONTINUE;
	}

	public void end()
	{
		AbstractEffect eff = effect;
		if( eff == null )
		{
			return;
		}
		eff.setAlphaRate( _to );
		if( _to >= 1.0f )
		{
			eff.endAlphaMode();
		}
	}
}
