/// <summary>
/// Parameters of a dialog that only shows something (an image, a treasure) and closes.
/// </summary>
public interface ISimpleDispDialogParam : IDialogParam
{
}
