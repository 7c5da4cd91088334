/*
 * Carries TempItemDialog's setup: the layout type plus optional close, left and right button
 * callbacks, which the dialog reads through these properties. The constructor also stores onEnd in
 * the inherited _onEnd field.
 */
using System;

public class TempItemDialogParam : AbstractDialogParam
{
	private TempItemDialog.TYPE _type;

	private Action _closeButtonCallback;

	private Action _rightButtonCallback;

	private Action _leftButtonCallback;

	public TempItemDialog.TYPE type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
		}
	}

	public Action closeButtonCallback
	{
		get
		{
			return _closeButtonCallback;
		}
		set
		{
			_closeButtonCallback = value;
		}
	}

	public Action rightButtonCallback
	{
		get
		{
			return _rightButtonCallback;
		}
		set
		{
			_rightButtonCallback = value;
		}
	}

	public Action leftButtonCallback
	{
		get
		{
			return _leftButtonCallback;
		}
		set
		{
			_leftButtonCallback = value;
		}
	}

	/// <summary>
	/// The callbacks default to null, so a NORMAL dialog, which shows only the close button, needs
	/// only closeButtonCallback. A CONTINUE dialog needs the left and right callbacks, given in the
	/// order close, left, right.
	/// </summary>
	public TempItemDialogParam(TempItemDialog.TYPE type, Action closeButtonCallback = null, Action leftButtonCallback = null, Action rightButtonCallback = null, Action onEnd = null)
	{
		_type = type;
		_closeButtonCallback = closeButtonCallback;
		_rightButtonCallback = rightButtonCallback;
		_leftButtonCallback = leftButtonCallback;
		_onEnd = onEnd;
	}
}
