/*
 * Finishes after a set number of scaled seconds, or earlier when the optional endFunc returns
 * true.
 */
using UnityEngine;

using System;


/// <summary>
/// 一定の時間待機するタスク。
/// </summary>
public class WaitTimeTask : ITask {
	private float _remTime;
    private Func<bool> _endFunc;

    public WaitTimeTask( float sec, Func<bool> endFunc = null ) {
		Sys.assert( 0f < sec, "sec is negative. sec : " + sec );
        this._remTime = sec;
        this._endFunc = endFunc;
	}

	public void init() {

	}

    public TaskSystem.RESULT update() {
        this._remTime -= Time.deltaTime;
        // For example, 1 second at 0.4 per frame ends on the third update; endFunc is checked only
        // while time remains.
        if ( this._remTime <= 0f || ( this._endFunc != null && this._endFunc() ) ) {
            return TaskSystem.RESULT.END;
        }
        return TaskSystem.RESULT.CONTINUE;
    }

	public void end() {

	}


}
