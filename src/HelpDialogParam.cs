/// <summary>
/// The help dialog's parameters; the pages come from the help master.
/// </summary>
public class HelpDialogParam : AbstractDialogParam
{
}
