/// <summary>
/// Task holder that adds execute and forceEnd to adding tasks and checking emptiness.
/// </summary>
public interface ITaskExecuter : ITaskHolder
{
	void execute();
	void forceEnd();
}
