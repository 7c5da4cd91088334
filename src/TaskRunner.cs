/*
 * Drives one ITask through an FSMSystem with states INIT, UPDATE and END. The INIT step calls init
 * and advances. The UPDATE step calls update until it reports END. The UPDATE state is also given
 * exitUpdate, which calls the task's end.
 */
using System.Collections.Generic;

public class TaskRunner {
	public enum SEQ {
		INIT,
		UPDATE,
		END,
	}


	private ITask _task;
	private FSMSystem _fsm = new FSMSystem();

	public TaskRunner( ITask task ) {
		Sys.assert( task != null, "task is null." );

		this._task = task;

		// END maps to a null state, so a runner in END has no step left to run.
		this._fsm.init( new Dictionary<TaskRunner.SEQ, FSMState> {
			{ SEQ.INIT, new FSMState( null, this.executeInit, null ) },
			{ SEQ.UPDATE, new FSMState( null, this.executeUpdate, this.exitUpdate ) },
			{ SEQ.END, null },
		} );
	}


	public ITask task {
		get { return this._task; }
	}

	public SEQ fsmState {
		get { return this._fsm.getCurState<SEQ>(); }
	}

	public bool isEnd {
		get { return this.fsmState == SEQ.END; }
	}


	public void update() {
		this._fsm.execute();
	}

	public void forceEnd() {
		// A runner that has already ended is left alone, so forceEnd can be called repeatedly.
		if ( this._fsm.getCurState<SEQ>() == SEQ.END ) {
			return;
		}
		this._fsm.setState( SEQ.END );
		this._fsm.execute();
	}


	private FSMSystem.ACTION executeInit( FSMSystem fsm ) {
		this._task.init();

		fsm.next();

		return FSMSystem.ACTION.CONTINUE;
	}

	private FSMSystem.ACTION executeUpdate( FSMSystem fsm ) {
		TaskSystem.RESULT result = this._task.update();
		if ( result == TaskSystem.RESULT.END ) {
			fsm.next();
			return FSMSystem.ACTION.CONTINUE;
		}

		// ACTION.END is returned while the task is still running; ACTION.CONTINUE comes with the
		// move to the next state.
		return FSMSystem.ACTION.END;
	}

	private void exitUpdate( FSMSystem fsm ) {
		this._task.end();
	}

}
