/*
 * Runs a finite state machine whose states are keyed by an enum value converted to int, each
 * stored with a linked next state. init builds the table and makes the enum's first value current
 * while leaving the previous state unset, so the first execute calls that state's entry. setState
 * and next only record a pending id. execute applies it by calling exit on the old state and entry
 * on the new one, and then calls execute on the current state. The three ids _prevState, _curState
 * and _nextState drive this loop, and TaskFSM can run the same machine while receiving the
 * callbacks itself.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class FSMSystem {
    /// <summary>
    /// Marks "no state": init sets _prevState to it, so the state made current first counts as not
    /// yet entered, and clear resets _curState to it.
    /// </summary>
    public const int STATE_INIT = int.MinValue;

    private static readonly FSMState EMPTY_STATE = new FSMState();

    /// <summary>
    /// 状態遷移先の情報を持つオブジェクト.
    /// </summary>
    public class LinkedState<E> where E : struct, IComparable, IFormattable, IConvertible {
        private FSMState _state = null;
        private E        _nextState = default(E);	// 次の状態の情報を渡すためのState名を指定する.

        public LinkedState( FSMState state, E nextState ) {
            _state = state;
            _nextState = nextState;
        }

        public FSMState state { get { return _state; } }

        /// <summary>
        /// 次の状態の情報を渡すためのState名を返す.
        /// </summary>
        /// <returns>The state.</returns>
        public E nextState { get { return _nextState; } }
    }


    /// <summary>
    /// Values compare by number only: the private execute tests act != CONTINUE, so every alias set
    /// to END, such as WAIT or ABORT, behaves exactly like END.
    /// </summary>
    public enum ACTION {
        END,
        CONTINUE,
        // Names the callers use: stop until the next call (END), or go on at once into the state set (CONTINUE).
        NONE = END,
        STAY_STATE = END,
        BREAK = END,
        IGNORED = END,
        NOOP = END,
        EXEC = END,
        STEP = END,
        KEEP = END,
        LOOP = END,
        RETURN = END,
        RETURN_CURRENT_FRAME = END,
        RUNNING = END,
        WAIT = END,
        NOT_PROCESSED = END,
        CONTINUE_WITH_DELAY = END,
        ABORT = END,
        UPDATE = CONTINUE,
        FORCE_NEXT = CONTINUE,
        CONTINUE_STATE = CONTINUE,
        NEXT = CONTINUE,
        EXECUTING = CONTINUE,
        RETURN_DOWN_FRAME = CONTINUE,
        EXECUTED = CONTINUE,
        PROCESSED = CONTINUE,
        CONTINUE_IMMEDIATELY = CONTINUE,
        SKIP_NEXT_FRAME = CONTINUE,
        NEED_EXECUTE = CONTINUE,
    }

    private int _prevState = STATE_INIT;    // 前の状態のID
    private int _curState  = STATE_INIT;    // 現在の状態のID
    private int _nextState = STATE_INIT;    // 次の状態のID
    private Dictionary<int,LinkedState<int>> _states
                                   = new Dictionary<int,LinkedState<int>>();	// カプセル化した状態のデータ


    public int curState { get { return _curState; } }
    
    /// <summary>
    /// Returns the linked next state of the current state, not the pending _nextState set by
    /// setState.
    /// </summary>
    public int nextState { get { return _states[_curState].nextState; } }

    public void init<E>( Dictionary<E,FSMState> states ) where E : struct, IComparable, IFormattable, IConvertible {
        Type type = typeof(E);
        Sys.assert( type.IsEnum, "E is not enum." );
        Sys.assert( states != null, "state is null." );
        Sys.assert( states.Count > 0, "state is empty." );

		var defStates = new Dictionary<E, LinkedState<E>>();
		var values = Enum.GetValues( type );
		var defState = values.GetValue( 0 );
		// The next id is the key plus one, and reaching max wraps it to the first value; for an
		// enum {A=0,B=1,C=2}, max is 3, so A links to B, B to C and C back to A.
		var max = values.Length + (int)defState;
		foreach( KeyValuePair<E,FSMState> item in states ) {
			var key = (int)Enum.Parse( type, item.Key.ToString() );
			var nextStateId = key + 1;
			E nextState = nextStateId >= max
				? (E)defState
				: (E)Enum.ToObject( type, nextStateId );
            defStates.Add( item.Key, new LinkedState<E>( item.Value, nextState ) );
        }
        // Delegates to the LinkedState overload, which does the conversion to int ids and the
        // reset.
        init( defStates );
    }

    public void init<E>( Dictionary<E,LinkedState<E>> states ) where E : struct, IComparable, IFormattable, IConvertible {
        Type type = typeof(E);
        Sys.assert( type.IsEnum, "E is not enum." );
        Sys.assert( states != null, "state is null." );
        Sys.assert( states.Count > 0, "state is empty." );

        // Any old current state gets its exit call before the table is replaced.
        clear();    // 既に存在していたら消す.

        foreach( KeyValuePair<E,LinkedState<E>> item in states ) {
            Sys.assert( item.Value != null, "LinkedState is null." );
            var key = (int)Enum.Parse( type, item.Key.ToString() );
            var nextState = (int)Enum.Parse( type, item.Value.nextState.ToString() );
            FSMState state = item.Value.state;
            if( state == null ) state = EMPTY_STATE;
            // The state's name becomes the enum type name, a dot and the key.
            state.name = type.ToString() + "." + item.Key;
            _states.Add( key, new LinkedState<int>( state, nextState ) );
        }

        _prevState = STATE_INIT;  // 未初期化にしておく.
        // The enum's first declared value becomes current; with _prevState still STATE_INIT, its
        // entry runs on the first execute.
        _curState  = (int)Enum.GetValues( type ).GetValue(0);   // Enumの最初の値を指定.
        _nextState = _curState; // 変更をキャンセルしておく.
    }

    public void clear() {
        // An empty table means no state is current, so nothing is exited.
        if( _states.Count <= 0 ) return;
        if( _states.ContainsKey( _curState ) ) {
            // exit here always receives this FSMSystem, even when the machine is normally run
            // through a TaskFSM.
            _states[ _curState ].state.exit( this );
            _curState = STATE_INIT;   // 再度initする場合に備えて初期化しておく.
        }
        _states.Clear();
    }

    public void execute() {
        execute( null );
    }

    public void execute( TaskFSM taskFsm ) {
        if( _states.Count <= 0 ) return;
        // Starting with CONTINUE makes the private execute go through entry and reach the current
        // state's execute.
        execute( ACTION.CONTINUE, _states[_curState].state, taskFsm );
    }

    public void setState<E>( E state ) where E : struct, IComparable, IFormattable, IConvertible {
        setState( (int)Enum.Parse( typeof(E), state.ToString() ) );
    }

    public void setState( int state ) {
        // The id is only checked and stored; the change takes effect on the next execute call.
        Sys.assert( _states.ContainsKey( state ), "state is invalid. state : " + state );
        _nextState = state;
    }

	public void next() {
		setState( this.nextState );
	}

    public E getCurState<E>() where E : struct, IComparable, IFormattable, IConvertible {
        return (E)Enum.ToObject( typeof(E), _curState );
    }

    /// <summary>
    /// Applies pending transitions (exit old, entry new) until stable, then runs execute; CONTINUE
    /// from execute recurses and repeats, END stops after transitions. Under a TaskFSM the state
    /// set by execute is pending in the TaskFSM, so its action goes back to the TaskFSM.
    /// </summary>
    private ACTION execute( ACTION act, FSMState cur, TaskFSM taskFsm ) {
        FSMState next = null;
        do {
            // A transition happens only once the current state has been entered (prev equals cur)
            // and a different state is pending; exit goes to the TaskFSM when one drives the
            // machine.
            if( _prevState == _curState && _curState != _nextState ) {
                if( null == taskFsm ) {
                    cur.exit( this );
                } else {
                    cur.exit( taskFsm );
                }
                _curState = _nextState;
            }

            // With END, a pending exit has already run and cur has moved, but the new state's
            // entry waits for the next execute call.
            if (act != ACTION.CONTINUE) {
                return ACTION.END;
            }
            next = _states[_curState].state;

            if( _curState != _prevState ) {
                if( null == taskFsm ) {
                    next.entry( this );
                } else {
                    next.entry( taskFsm );
                }
                _prevState = _curState;
            }
        } while( ( _prevState != _curState ) || ( _nextState != _curState ) );

        if( null == taskFsm ) {
            // Example with states A and B after init: the first call enters A and runs A.execute;
            // if that calls setState(B) and returns CONTINUE, this recursion exits A, enters B and
            // runs B.execute at once; if it returns END, A exits and B's entry waits for the next
            // call.
            return execute( next.execute( this ), next, null );
        } else {
            return next.execute( taskFsm );
        }
    }

}
