/// <summary>
/// Dialog contract: touch-mask close flag, close-click handler and forced end.
/// </summary>
public interface IDialog
{
	bool closeTouchMask { get; }
	void onClickClose();
	void forceEnd();
}
