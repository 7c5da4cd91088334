/// <summary>
/// Four read-only dialog callbacks, onStart, onOpened, onClose and onEnd, shared by every dialog
/// parameter interface.
/// </summary>
public interface IDialogParam
{
	System.Action onStart { get; }
	System.Action onOpened { get; }
	System.Action onClose { get; }
	System.Action onEnd { get; }
}
