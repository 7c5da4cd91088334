using System;

/// <summary>
/// Runs an FSMSystem from a start state and finishes once the machine reaches the end state (the
/// FSMSystem counterpart of ExecTaskFSMTask).
/// </summary>
public class ExecFSMTask<E> : ITask where E : struct, IComparable, IFormattable, IConvertible {
	private FSMSystem _fsm;
	private E _start;
	private E _end;

	public ExecFSMTask(FSMSystem fsm, E start, E end) {
		Sys.assert(fsm != null, "fsm is null.");
		_fsm = fsm;
		_start = start;
		_end = end;
	}

	public void init() {
		_fsm.setState(_start);
	}

	public TaskSystem.RESULT update() {
		_fsm.execute();

		if (_fsm.getCurState<E>().Equals(_end)) {
			return TaskSystem.RESULT.END;
		}
		return TaskSystem.RESULT.CONTINUE;
	}

	public void end() {
	}
}
