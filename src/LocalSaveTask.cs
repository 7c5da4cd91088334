/// <summary>
/// Runs a batch of tasks while a DataManager save proceeds. init starts the save, whose callback
/// sets _isEnd, and update succeeds only after the queued tasks have drained and that callback has
/// fired.
/// </summary>
public class LocalSaveTask : ITask {
	private bool _isEnd = false;

	//--------------------------------------------------------------
	private TaskQueue _taskQ = new TaskQueue();

	public LocalSaveTask(TaskSystem.Tasks tasks)
	{
		_taskQ.add(tasks);
	}

	public LocalSaveTask(params ITask[] tasks)
	{
		_taskQ.add(tasks);
	}

	public void init()
	{
		_isEnd = false;
		DataManager.instance.save( () => { _isEnd = true; });
	}

	public TaskSystem.RESULT update()
	{
		_taskQ.execute();
		if( !_taskQ.isEmpty ) {
			return TaskSystem.RESULT.RUNNING;
		}

		if( _isEnd ) {
			return TaskSystem.RESULT.SUCCESS;
		}

		return TaskSystem.RESULT.RUNNING;
	}

	public void end()
	{
	}
}
