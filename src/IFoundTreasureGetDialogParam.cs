/// <summary>
/// Single-button dialog parameter that carries settable found-treasure content.
/// </summary>
public interface IFoundTreasureGetDialogParam : IDialogParam, ICommonDialogSingleButtonParam
{
	IFoundTreasureContent foundTreasure { get; set; }
}
