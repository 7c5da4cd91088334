/*
 * Runs many tasks side by side, each wrapped in a LayerTask runner tagged with an int layer. Every
 * add re-sorts the runners by ascending layer. Each execute updates every runner once in that
 * order and keeps only those that have not ended. As a Task it reports END once no runners remain;
 * Tasks is a plain list for collecting tasks before adding them.
 */
using System;
using System.Collections.Generic;

public class TaskSystem : Task, ITaskExecuter, ITaskHolder {
	public const int DEFAULT_LAYER = 0;

	/// <summary>
	/// A TaskRunner plus the layer used as its sort key.
	/// </summary>
	private class LayerTask : TaskRunner {
		private int _layer;

		public LayerTask( ITask task, int layer ) : base( task ) {
			this._layer = layer;
		}

		public int layer {
			get { return this._layer; }
		}


	}

	public class Tasks : List<ITask>, ITaskHolder {


		public Tasks() {
		
		}


		public bool isEmpty {
			get { return this.Count <= 0; }
		}
		
		public void add( params ITask[] tasks ) {
			this.AddRange( tasks );
		}
		
		public void add( TaskSystem.Tasks tasks ) {
			if ( tasks == null ) {
				return;
			}
			tasks.ForEach( (task) => {
				this.add( task );
			} );
		}
	}


	/// <summary>
	/// Only two underlying values exist, and every alias equals CONTINUE or END. Two aliases of one
	/// value can't both be switch cases, and ToString may print any of the names for that value.
	/// </summary>
	public enum RESULT {
		CONTINUE,
		END,
		// Names the callers use: still running (CONTINUE), or done and dropped (END).
		IN_PROGRESS = CONTINUE,
		RUNNING = CONTINUE,
		WAIT = CONTINUE,
		RETRY = CONTINUE,
		DOING = CONTINUE,
		RUN = CONTINUE,
		NONE = CONTINUE,
		PROCESSING = CONTINUE,
		ACTIVE = CONTINUE,
		YET = CONTINUE,
		FAILED = CONTINUE,
		LOOP = CONTINUE,
		UPDATING = CONTINUE,
		ALIVE = CONTINUE,
		MOVE = CONTINUE,
		ING = CONTINUE,
		EXECUTING = CONTINUE,
		SUCCESS = END,
		FINISH = END,
		FINISHED = END,
		COMPLETE = END,
		ENDED = END,
		OK = END,
		SUCCEED = END,
		ENABLE = END,
		NEXT = END,
		SUCCEEDED = END,
		BREAK = END,
		NORMAL = END,
		ALL_COMP = END,
	}

	private List<LayerTask> _tasks = new List<LayerTask>();

    /// <summary>
    /// The update delegate is null because update is overridden below.
    /// </summary>
    public TaskSystem( Task.TaskInit init = null, Task.TaskEnd end = null ) : base( init, null, end ) {
	}

    public bool isEmpty {
        get { return this._tasks.Count <= 0; }
    }

    
    public void add( int layer, params ITask[] tasks ) {
		if ( tasks == null ) {
			return;
		}
        foreach ( ITask task in tasks ) {
            this._tasks.Add( new LayerTask( task, layer ) );
        }

        // List.Sort is not stable, so tasks on the same layer may change their relative order
        // after any add; lower layers update first.
        this._tasks.Sort( (t1, t2) => { return t1.layer - t2.layer; } );
    }
    public void add( int layer, TaskSystem.Tasks tasks ) {
        if ( tasks == null ) {
            return;
        }
        tasks.ForEach( (task) => {
			this.add( layer, task );
        } );
    }
    public void add( params ITask[] tasks ) {
        this.add( DEFAULT_LAYER, tasks );
    }
    public void add( TaskSystem.Tasks tasks ) {
		if ( tasks == null ) {
			return;
		}
        tasks.ForEach( (task) => {
			this.add( task );
        } );
    }


    public void execute() {
        if ( this.isEmpty ) {
            return;
        }

        // Building a fresh list instead of removing in place keeps the ForEach enumeration valid;
        // ended runners are dropped in the same call they finish.
        List<LayerTask> buf = new List<LayerTask>();
        this._tasks.ForEach( (t) => {
            t.update();
            if ( !t.isEnd ) {
                buf.Add( t );
            }
        } );

        this._tasks = buf;
    }

    /// <summary>
    /// Force-ends every runner in layer order, then empties the list.
    /// </summary>
    public void forceEnd() {
        this._tasks.ForEach( (t) => {
            t.forceEnd();
        } );

        this._tasks.Clear();
    }


    #region overriden from ParentTask

    /// <summary>
    /// An empty system reports END on its first update. end is inherited from Task and only runs
    /// the end delegate, so pending runners are not force-ended by it.
    /// </summary>
    public override RESULT update() {
        this.execute();

        return this.isEmpty ? RESULT.END : RESULT.CONTINUE;
    }


    #endregion
}
