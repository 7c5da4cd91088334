/// <summary>
/// タスクを持てるようにする.
/// </summary>
public interface ITaskHolder
{
	bool isEmpty{ get; }

	/// <summary>
	/// Params form: takes any number of tasks in one call, including none.
	/// </summary>
	void add(params ITask[] tasks);
	void add(TaskSystem.Tasks tasks);
}
