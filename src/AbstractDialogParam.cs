using System;

/// <summary>
/// Holds four lifecycle callbacks for a dialog. All start null, so whoever invokes them must check
/// for null first.
/// </summary>
public abstract class AbstractDialogParam : IDialogParam
{
	protected Action _onStart;
	protected Action _onOpened;
	protected Action _onClose;
	protected Action _onEnd;

	/// <summary>
	/// Sets the on start.
	/// </summary>
	/// <value>The on start.</value>
	public Action onStart { get { return _onStart; } set { _onStart = value; } }

	/// <summary>
	/// Sets the on opened.
	/// </summary>
	/// <value>The on opened.</value>
	public Action onOpened { get { return _onOpened; } set { _onOpened = value; } }

	/// <summary>
	/// Sets the on close.
	/// </summary>
	/// <value>The on close.</value>
	public Action onClose { get { return _onClose; } set { _onClose = value; } }

	/// <summary>
	/// Sets the on end.
	/// </summary>
	/// <value>The on end.</value>
	public Action onEnd { get { return _onEnd; } set { _onEnd = value; } }
}
