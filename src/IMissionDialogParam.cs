/// <summary>
/// Single-button dialog parameter with a settable treasure name.
/// </summary>
public interface IMissionDialogParam : IDialogParam, ICommonDialogSingleButtonParam
{
	string treasureName { get; set; }
}
