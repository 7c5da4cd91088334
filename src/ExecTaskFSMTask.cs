/*
 * Adapts a TaskFSM to ITask. init sets the FSM's next state to start, and each update executes the
 * FSM once and reports END as soon as the current state equals end. end does nothing here, so the
 * FSM is left as it is when the task finishes.
 */
using System;

public class ExecTaskFSMTask<E> : ITask where E : struct, System.IComparable, System.IFormattable, System.IConvertible {
	protected TaskFSM _fsm;
	private E _start;
	private E _end;

	public ExecTaskFSMTask( TaskFSM fsm, E start, E end ) {
		Sys.assert( typeof( E ).IsEnum, "E is not enum." );
		Sys.assert( fsm != null, "fsm is null." );
		Sys.assert( Enum.IsDefined( typeof( E ), start ), "start undefined in type of " + typeof( E ) );
		Sys.assert( Enum.IsDefined( typeof( E ), end ), "end undefined in type of " + typeof( E ) );

		this._fsm = fsm;
		this._start = start;
		this._end = end;
	}

	public virtual void init() {
		this._fsm.setNextState( _start );
	}


	public virtual TaskSystem.RESULT update() {
		this._fsm.execute();

		E state = this._fsm.getCurState<E>();
		if ( state.Equals( this._end ) ) {
			return TaskSystem.RESULT.END;
		}

		return TaskSystem.RESULT.CONTINUE;
	}


	public virtual void end() {
	
	}


}
