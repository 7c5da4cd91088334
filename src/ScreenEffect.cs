/*
 * Plays a tweened screen effect in three phases, start, wait and end, each started when the
 * previous phase's finished event fires. A looping effect never leaves the wait phase on its own.
 * When the end phase finishes, the callback from setOnEnd runs. If _stopOnFinished is set, stop
 * then runs the callback given to emit once.
 */
using UnityEngine;

public class ScreenEffect : AbstractEffect
{
	private System.Action				_onEnd;
	private System.Action				_onFinished;

	[SerializeField]
	private TweenersPlayer				_player;
	protected TweenersPlayer			player
	{
		get
		{
			Sys.assert( _player != null, "screen effect TweenersPlayer is not seted. name : " + name );
			return _player;
		}
	}

	[SerializeField]
	protected bool						_loop;
	[SerializeField]
	protected bool						_stopOnFinished		= true;
	[SerializeField]
	private AbstractEffect.Param		_effectParam;

	// AbstractEffect overrides.
	public override void init( Transform parent, Transform root, AbstractEffect.Param param = null )
	{
		// The param argument is ignored; the serialized _effectParam is always passed on.
		base.init( parent, root, _effectParam );
	}
	public void setOnEnd( System.Action onEnd )
	{
		_onEnd = onEnd;
	}
	/// <summary>
	/// 出現させる処理.
	/// </summary>
	public override void emit( System.Action onFinished = null )
	{
		_onFinished = onFinished;

		player.onStartTweenerFinished.Add( new EventDelegate( delegate
		{
			player.playWaitTweenerList();
		} ) );
		// With _loop set, nothing here moves the wait phase on to the end phase.
		if( !_loop )
		{
			player.onWaitTweenerFinished.Add( new EventDelegate( delegate
			{
				player.playEndTweenerList();
			} ) );
		}
		player.onEndTweenerFinished.Add( new EventDelegate( delegate
		{
			callOnEnd();
			if( _stopOnFinished ){ stop(); }
		} ) );

		player.playStartTweenerList();
	}
	/// <summary>
	/// 消失処理
	/// </summary>
	public override void stop()
	{
		// Cleared after the call so that a second stop does not run it again.
		if( _onFinished != null ){ _onFinished(); _onFinished = null; }

		base.stop();
	}
	//ダミー:使用しないため
	public override void setColor( Color color ){}
	public override void startAlphaMode(){}
	public override void setAlphaRate( float rate ){}
	public override void endAlphaMode(){}

	protected void callOnEnd()
	{
		if( _onEnd != null ){ _onEnd(); }
	}
}
