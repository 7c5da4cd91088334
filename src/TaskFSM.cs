/*
 * Runs a user state machine and a task queue by turns on one execute call. An inner two-state
 * machine switches between FSM mode and TASK mode. In FSM mode it applies the state held in
 * _fsmNextState to the user machine and runs it with this TaskFSM as the argument. If tasks were
 * queued, it switches to TASK mode and runs the queue on every call until it is empty, then goes
 * back to FSM mode. State changes requested through setNextState or next take effect only at the
 * next FSM step.
 */
using System;
using System.Collections.Generic;

public class TaskFSM : ITaskExecuter, ITaskHolder {

    private enum STATE { FSM, TASK };

    /// <summary>
    /// The requested state of the user machine; it is applied only in execFSM.
    /// </summary>
    private int        _fsmNextState = FSMSystem.STATE_INIT;
    private FSMSystem  _taskFsm      = new FSMSystem();
    private FSMSystem  _fsm          = new FSMSystem();
    private TaskQueue  _task         = new TaskQueue();


    public TaskFSM() {
        // FSM is the first enum value, so the first execute starts in FSM mode.
        _taskFsm.init( new Dictionary<STATE, FSMState> () {
            { STATE.FSM,  new FSMState( null, execFSM,  null ) },
            { STATE.TASK, new FSMState( null, execTask, null ) }
        });
    }

    public int curState { get { return _fsm.curState; } }

    public int nextState { get { return _fsm.nextState; } }

    public bool isEmpty { get { return _task.isEmpty; } }

    public void init<E>( Dictionary<E,FSMState> states )
                            where E : struct, IComparable, IFormattable, IConvertible {
        _fsm.init( states );
        // Sets the pending state to the initial one so the first execFSM passes a valid id to
        // setState.
        setNextState( _fsm.getCurState<E>() );
    }

    public void init<E>( Dictionary<E,FSMSystem.LinkedState<E>> states )
                            where E : struct, IComparable, IFormattable, IConvertible {
        _fsm.init( states );
        setNextState( _fsm.getCurState<E>() );
    }

    public void add( params ITask[] tasks ) {
        _task.add( tasks );
    }

    public void add( TaskSystem.Tasks tasks ) {
        _task.add( tasks );
    }

    public void forceEnd() {
        _task.forceEnd();
    }

    public void clear() {
        // Queued tasks are ended and the user machine's current state gets its exit call.
        _task.forceEnd();
        _fsm.clear();
    }

    public void execute() {
        _taskFsm.execute();
    }

    public void setNextState<E>( E state ) where E : struct, IComparable, IFormattable, IConvertible {
        _fsmNextState = (int)Enum.Parse( typeof(E), state.ToString() );
    }

    public void setNextState( int state ) {
        _fsmNextState = state;
    }

    public void next() {
        // Requests the linked next state of the current user state.
        _fsmNextState = nextState;
    }

    public E getCurState<E>() where E : struct, IComparable, IFormattable, IConvertible {
        return _fsm.getCurState<E>();
    }


    private FSMSystem.ACTION execFSM( FSMSystem fsm ) {
        _fsm.setState( _fsmNextState );    // 状態の変更を行う.
        _fsm.execute( this );   // 変更後の状態をentryで実行して, executeを呼ぶ.
        if( !_task.isEmpty ) {
            _taskFsm.setState( STATE.TASK );
            // CONTINUE lets the inner machine enter TASK mode in this same call, so the queued
            // tasks start without waiting.
            return FSMSystem.ACTION.CONTINUE;   // execTask()へ移行.
        } else {
            return FSMSystem.ACTION.END;    // execFSM()をこのままCall.
        }
    }

    private FSMSystem.ACTION execTask( FSMSystem fsm ) {
        _task.execute();
        if( _task.isEmpty ) {
            _taskFsm.setState( STATE.FSM );    // execFSM()へ移行.
            // The user machine's step runs in this same call right after the queue has emptied.
            return FSMSystem.ACTION.CONTINUE;
        } else {
            return FSMSystem.ACTION.END;    // execTask()をこのままCall.
        }
    }

}
