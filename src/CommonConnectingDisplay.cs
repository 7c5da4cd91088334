/*
 * Overlay that plays its start tweens in Start. end() plays its end tweens, and onEnd runs once
 * they finish.
 */
using UnityEngine;

public class CommonConnectingDisplay : AbstractOverlay
{
	[SerializeField]
	private TweenersPlayer _player;

	// Use this for initialization
	void Start ()
    {
        Sys.assert(_player != null, "player is null.");
        _player.onEndTweenerFinished.Add(new EventDelegate(this.onEnd));
        _player.playStartTweenerList();
	}

    public override void end()
    {
        _player.playEndTweenerList();
    }
}
