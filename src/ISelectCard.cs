/// <summary>
/// Card selection that adds its select tasks to a holder and returns a bool.
/// </summary>
public interface ISelectCard
{
	bool addSelectTasks( ITaskHolder tasks, GameMainScene scene);
}
