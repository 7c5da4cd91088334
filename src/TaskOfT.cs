/// <summary>
/// Task.
/// </summary>
public class Task<T> : ITask {
    public delegate void TaskInit( T arg );
    public delegate TaskSystem.RESULT TaskUpdate( T arg );
    public delegate void TaskEnd( T arg );

    /// <summary>
    /// Passed unchanged to every delegate and fixed at construction.
    /// </summary>
    private T _arg;
    private TaskInit _init;
    private TaskUpdate _update;
    private TaskEnd _end;

    /// <summary>
    /// All delegates are optional; without update the task ends on its first update.
    /// </summary>
    public Task( T arg, TaskInit init = null, TaskUpdate update = null, TaskEnd end = null ) {
        this._arg = arg;
        this._init = init;
        this._update = update;
        this._end = end;
    }


    /// <summary>
    /// Unlike Task, these methods are not virtual, so subclasses cannot override them.
    /// </summary>
    public void init() {
        if ( this._init != null ) {
            this._init( this._arg );
        }
    }

    public TaskSystem.RESULT update() {
        if ( this._update == null ) {
            return TaskSystem.RESULT.END;
        }

        return this._update( this._arg );
    }

    public void end() {
        if ( this._end != null ) {
            this._end( this._arg );
        }
    }
}
