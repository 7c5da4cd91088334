/// <summary>
/// Sort option that holds category and order strings and a sort action.
/// </summary>
public interface ICommonDialogSortOption
{
	string category { get; set; }
	string order { get; set; }
	void sort();
}
