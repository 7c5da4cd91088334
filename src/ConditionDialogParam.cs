/// <summary>
/// Holds the display mode and the unit whose conditions are shown. Both are set once in the
/// constructor and exposed read-only.
/// </summary>
public class ConditionDialogParam : AbstractDialogParam
{
	private ConditionDialog.DISP_MODE _dispMode;

	private AbstractUnit _unit;

	public ConditionDialogParam( ConditionDialog.DISP_MODE dispMode, AbstractUnit unit )
	{
		_dispMode = dispMode;
		_unit = unit;
	}

	public ConditionDialog.DISP_MODE dispMode
	{
		get{ return _dispMode;}
	}

	public AbstractUnit unit
	{
		get{ return _unit;}
	}
}
