/// <summary>
/// Carries the deposit detail whose stone counts the billing stone confirm dialog displays. It is
/// set once in the constructor.
/// </summary>
public class BillingStoneConfirmDialogParam : AbstractDialogParam
{
	private Auth.DepositDetail _depositDetail;

	public Auth.DepositDetail depositDetail
	{
		get
		{
			return _depositDetail;
		}
	}

	public BillingStoneConfirmDialogParam(Auth.DepositDetail depositDetail)
	{
		_depositDetail = depositDetail;
	}
}
