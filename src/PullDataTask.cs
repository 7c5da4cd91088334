/*
 * Starts a DataManager pull with the given parameters and succeeds once the pull's completion
 * callback has run, forwarding progress to the optional setProgress callback. The completion
 * callback writes the end flag, and update reads it, under one lock.
 */
using System;
using UnityEngine;

public class PullDataTask : ITask {
	//--------------------------------------------------------------
	private DataManager.PullParam[] _param = null;
	private System.Action<float> _setProgress = null;

	private bool _isEnd = false;
	private readonly System.Object _lock = new System.Object();

	//--------------------------------------------------------------
	public PullDataTask( DataManager.PullParam[] param, System.Action<float> setProgress = null )
	{
		// A null parameter array fails this assertion.
		Sys.assert( !(param == null), "param is null." );
		_param = param;
		_setProgress = setProgress;
	}

	//--------------------------------------------------------------
	public void init()
	{
		DataManager.instance.pull(
			() => { 
				lock ( _lock ) {
					_isEnd = true;
				}
			}
			,_setProgress
			,_param
		);
	}

	public TaskSystem.RESULT update()
	{
		lock (_lock) {
			if( _isEnd ) {
				return TaskSystem.RESULT.SUCCESS;
			}
		}
		return  TaskSystem.RESULT.RUNNING;
	}

	public void end()
	{
	}
}
