/// <summary>
/// Single-button dialog parameter that carries a settable Treasure.
/// </summary>
public interface ITreasureGetDialogParam : IDialogParam, ICommonDialogSingleButtonParam
{
	Treasure treasure { get; set; }
}
