/// <summary>
/// Wraps a single order-select param for the one-list select dialog; the constructor sets it once.
/// </summary>
public class CommonDialogSingleOrderSelectParam : AbstractDialogParam {
	CommonDialogOrderSelectParam _param;

	public CommonDialogSingleOrderSelectParam(CommonDialogOrderSelectParam param) {
		_param = param;
	}

	public CommonDialogOrderSelectParam param { get { return _param; } }
}
