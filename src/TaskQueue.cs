/*
 * Runs tasks strictly one after another. Each add wraps tasks in TaskRunners at the back of a
 * list, and each execute or update advances only the front runner, removing it once it reaches its
 * end state. As a Task it reports END once the queue is empty, and its end force-ends the front
 * runner and discards the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Task queue.
/// </summary>
public class TaskQueue : Task, ITaskExecuter, ITaskHolder {
    protected List<TaskRunner> _queue = new List<TaskRunner>();

    /// <summary>
    /// The update delegate is fixed to null because update is overridden below.
    /// </summary>
    public TaskQueue( Task.TaskInit init = null, Task.TaskEnd end = null ) : base( init, null, end ) {
        
    }

    public bool isEmpty {
        get { return this._queue.Count <= 0; }
    }

    public virtual void add( params ITask[] tasks ) {
        if ( tasks == null ) {
            return;
        }
        foreach ( ITask task in tasks ) {
            this._queue.Add( new TaskRunner( task ) );
        }
    }
    public virtual void add( TaskSystem.Tasks tasks ) {
        if ( tasks == null ) {
            return;
        }
        tasks.ForEach( (task) => {
				this._queue.Add( new TaskRunner( task ) );
        } );
    }


    public virtual void execute() {
        if ( this._queue.Count <= 0 ) {
            return;
        }

        // Only the head runs per call, so the next task starts on the following call rather than
        // in the same one.
        TaskRunner execTask = this._queue.First();
        execTask.update();

        if ( execTask.isEnd ) {
            this._queue.Remove( execTask );
        }
    }

    public virtual void forceEnd() {
        if ( this._queue.Count <= 0 ) {
            return;
        }

        // Tasks behind the head were never started, so they are dropped without any init or end
        // calls.
        TaskRunner execTask = this._queue.First();
        execTask.forceEnd();

        this._queue.Clear();
    }


    #region overriden from ParentTask

    public override TaskSystem.RESULT update() {
        this.execute();

        return this.isEmpty ? TaskSystem.RESULT.END : TaskSystem.RESULT.CONTINUE;
    }
    public override void end() {
        this.forceEnd();

        base.end();
    }


    #endregion
}
