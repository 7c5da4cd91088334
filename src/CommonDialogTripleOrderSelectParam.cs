/// <summary>
/// Holds one order-select param for each of the triple dialog's three lists, each set by the
/// constructor. Nulls are not rejected here, but the dialog reads each param's controller, so all
/// three are needed.
/// </summary>
public class CommonDialogTripleOrderSelectParam : AbstractDialogParam {
	CommonDialogOrderSelectParam	_firstParam;
	CommonDialogOrderSelectParam	_secondParam;
	CommonDialogOrderSelectParam	_thirdParam;

	public CommonDialogTripleOrderSelectParam(CommonDialogOrderSelectParam firstParam, CommonDialogOrderSelectParam secondParam, CommonDialogOrderSelectParam thirdParam) {
		_firstParam			= firstParam;
		_secondParam		= secondParam;
		_thirdParam			= thirdParam;
	}

	public CommonDialogOrderSelectParam firstParam { get { return _firstParam; } }
	public CommonDialogOrderSelectParam secondParam { get { return _secondParam; } }
	public CommonDialogOrderSelectParam thirdParam { get { return _thirdParam; } }
}
