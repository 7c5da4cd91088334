/// <summary>
/// Recommend order entry with a settable label and an exec action.
/// </summary>
public interface ICommonDialogRecommendOrder
{
	string label { get; set; }
	void exec();
}
