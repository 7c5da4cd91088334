/// <summary>
/// Task.
/// </summary>
public class Task : ITask {
    public delegate void TaskInit();
    public delegate TaskSystem.RESULT TaskUpdate();
    public delegate void TaskEnd();

    private TaskInit _init;
    private TaskUpdate _update;
    private TaskEnd _end;

    /// <summary>
    /// All three delegates are optional; without update the task reports END on its first update,
    /// so only init and end have effect.
    /// </summary>
    public Task( TaskInit init = null, TaskUpdate update = null, TaskEnd end = null ) {
        this._init = init;
        this._update = update;
        this._end = end;
    }


    /// <summary>
    /// These methods are virtual so that TaskQueue and TaskSystem can replace update and end while
    /// reusing the delegate handling.
    /// </summary>
    public virtual void init() {
        if ( this._init != null ) {
            this._init();
        }
    }

    public virtual TaskSystem.RESULT update() {
        if ( this._update == null ) {
            return TaskSystem.RESULT.END;
        }

        return this._update();
    }

    public virtual void end() {
        if ( this._end != null ) {
            this._end();
        }
    }
}
