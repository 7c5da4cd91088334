using System;

/// <summary>
/// Shows a two-button dialog and, once it has closed, tells the caller which button was pressed.
/// </summary>
public class GameMainDoubleButtonDialogTask : GameMainWaitDialogTask
{
	public enum BUTTON
	{
		NONE,	// 閉じられた.
		LEFT,
		RIGHT,
	}

	private BUTTON _selected = BUTTON.NONE;
	private Action<BUTTON> _onSelected = null;

	public GameMainDoubleButtonDialogTask( CommonDialogDoubleButtonParam param, Action<BUTTON> onSelected, MessageWindowParam messageParam = null )
		: base( param, messageParam )
	{
		// The buttons' own callbacks are wrapped, not replaced. The choice is recorded first, then
		// the original callback runs if there was one. This rewrites param, so the param object
		// now carries the wrapped callbacks.
		_onSelected = onSelected;
		Action left = param.leftButton.callback;
		param.leftButton.callback = () => {
			_selected = BUTTON.LEFT;
			if( left != null )
			{
				left();
			}
		};
		Action right = param.rightButton.callback;
		param.rightButton.callback = () => {
			_selected = BUTTON.RIGHT;
			if( right != null )
			{
				right();
			}
		};
	}

	public override TaskSystem.RESULT update()
	{
		TaskSystem.RESULT result = base.update();
		// _selected stays NONE unless a button callback ran. The callback is cleared before it is
		// called, so it runs at most once even if update keeps returning SUCCESS.
		if( result == TaskSystem.RESULT.SUCCESS && _onSelected != null )
		{
			Action<BUTTON> onSelected = _onSelected;
			_onSelected = null;
			onSelected( _selected );
		}
		return result;
	}
}
