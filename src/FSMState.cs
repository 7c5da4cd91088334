/*
 * Holds the entry, execute and exit callbacks of one state, in either the FSMSystem form or the
 * TaskFSM form, chosen by which constructor is used. Each entry, execute and exit overload first
 * checks through Sys.assert that no callback of the other form is set, then calls its own callback
 * if one is present. An unset execute returns FSMSystem.ACTION.END, which is the same value as
 * FSM.STAY.
 */
using UnityEngine;

public class FSMState {
  public delegate void FSMEntry( FSMSystem fsm );
  public delegate FSMSystem.ACTION FSMExecute( FSMSystem fsm );
  public delegate void FSMExit( FSMSystem fsm );

  public delegate void TaskFSMEntry( TaskFSM fsm );
  public delegate FSMSystem.ACTION TaskFSMExecute( TaskFSM fsm );
  public delegate void TaskFSMExit( TaskFSM fsm );

  private FSMEntry _fsmEntry = null;
  private FSMExecute _fsmExecute = null;
  private FSMExit _fsmExit = null;

  private TaskFSMEntry _taskFsmEntry = null;
  private TaskFSMExecute _taskFsmExecute = null;
  private TaskFSMExit _taskFsmExit = null;

  private string _name = string.Empty;

  public string name {
    get { return _name; }
    set { _name = value; }
  }

  /// <summary>
  /// Leaves every callback null, so entry and exit do nothing and execute returns END for both
  /// machine kinds.
  /// </summary>
  public FSMState() { }

  public FSMState( FSMEntry entry, FSMExecute execute = null, FSMExit exit = null ) {
    _fsmEntry = entry;
    _fsmExecute = execute;
    _fsmExit = exit;
  }

  public FSMState( TaskFSMEntry entry, TaskFSMExecute execute = null, TaskFSMExit exit = null ) {
    _taskFsmEntry = entry;
    _taskFsmExecute = execute;
    _taskFsmExit = exit;
  }

  public void entry( FSMSystem fsm ) {
    Sys.assert( _taskFsmEntry == null, "task fsm entry is seted. but called FSMEntry." );

    if ( _fsmEntry != null )
      _fsmEntry( fsm );
  }

  public void entry( TaskFSM fsm ) {
    Sys.assert( _fsmEntry == null, "fsm entry is seted. but called TaskFSMEntry." );

    if ( _taskFsmEntry != null )
      _taskFsmEntry( fsm );
  }

  /// <summary>
  /// Returning END when no execute callback is set makes a state with only entry or exit act as if
  /// it returned FSM.STAY.
  /// </summary>
  public FSMSystem.ACTION execute( FSMSystem fsm ) {
    Sys.assert( _taskFsmExecute == null, "task fsm execute is seted. but called FSMExecute." );

    if ( _fsmExecute == null )
      return FSMSystem.ACTION.END;

    return _fsmExecute( fsm );
  }

  public FSMSystem.ACTION execute( TaskFSM fsm ) {
    Sys.assert( _fsmExecute == null, "fsm execute is seted. but called TaskFSMExecute." );

    if ( _taskFsmExecute == null )
      return FSMSystem.ACTION.END;

    return _taskFsmExecute( fsm );
  }

  public void exit( FSMSystem fsm ) {
    Sys.assert( _taskFsmExit == null, "task fsm exit is seted. but called FSMExit." );

    if ( _fsmExit != null )
      _fsmExit( fsm );
  }

  public void exit( TaskFSM fsm ) {
    Sys.assert( _fsmExit == null, "fsm exit is seted. but called TaskFSMExit." );

    if ( _taskFsmExit != null )
      _taskFsmExit( fsm );
  }
}
