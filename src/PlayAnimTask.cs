/*
 * Fires an Animator trigger and keeps running until a caller-supplied judge, fed the time elapsed
 * since init, says it is done. If the Animator's GameObject is inactive at init, the trigger is
 * never set and the first update ends the task; deactivating the object later also ends it.
 */
using UnityEngine;

#region PlayAnimTask Definition



public class PlayAnimTask : ITask {

	/// <summary>
	/// Receives the total scaled seconds since init, summed from Time.deltaTime, and returns true
	/// to finish.
	/// </summary>
	public delegate bool EndJudge( float elapsedtime );

	private Animator _animator;
	private string _trigger;
	private EndJudge _endJudge;

	private float _elapsedTime;
	private bool _isInit;

	public PlayAnimTask( Animator animator, string trigger, EndJudge endJudge ) {
		Sys.assert( animator != null, "animator is null." );
		Sys.assert( !string.IsNullOrEmpty( trigger ), "trigger is null or empty." );
		Sys.assert( endJudge != null, "endJudge is null." );
		this._animator = animator;
		this._trigger = trigger;
		this._endJudge = endJudge;
	}


	public void init() {
		if ( !this._animator.gameObject.activeSelf ) {
			return;
		}
		this._animator.SetTrigger( this._trigger );
		this._elapsedTime = 0f;
		this._isInit = true;
	}


	public TaskSystem.RESULT update() {
		if ( !this._isInit ) {
			return TaskSystem.RESULT.END;
		}
		if ( !this._animator.gameObject.activeSelf ) {
			return TaskSystem.RESULT.END;
		}

		this._elapsedTime += Time.deltaTime;
		if ( this._endJudge( this._elapsedTime ) ) {
			return TaskSystem.RESULT.END;
		}
		return TaskSystem.RESULT.CONTINUE;
	}


	public void end() {

	}
}


#endregion
