/// <summary>
/// Task with init, update returning a TaskSystem.RESULT, and end methods.
/// </summary>
public interface ITask
{
	void init();
	TaskSystem.RESULT update();
	void end();
}
