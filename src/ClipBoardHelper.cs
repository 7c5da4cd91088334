/// <summary>
/// Subclass that adds nothing, so it offers only the inherited native clipboard calls.
/// </summary>
public class ClipBoardHelper : AbstractClipBoardHelper
{
}
