/// <summary>
/// Shop dialog that accepts tasks through addTask.
/// </summary>
public interface IShopDialog
{
	void addTask( ITask task );
}
