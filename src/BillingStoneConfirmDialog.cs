/*
 * Shows the free, paid and total stone counts of a deposit detail taken from the dialog parameter.
 * Each count is written once as plain text when the dialog initialises.
 */
using System.Collections;
using UnityEngine;

public class BillingStoneConfirmDialog : AbstractDialog<BillingStoneConfirmDialogParam>
{
	[SerializeField]
	private UILabel _freeCount;

	[SerializeField]
	private UILabel _tollCount;

	[SerializeField]
	private UILabel _totalCount;

	protected override IEnumerator initDialog()
	{
		Sys.assert(_freeCount != null, "freeCount is null.");
		Sys.assert(_tollCount != null, "tollCount is null.");
		Sys.assert(_totalCount != null, "totalCount is null.");
		Auth.DepositDetail depositDetail = param.depositDetail;
		_freeCount.text = depositDetail.free.ToString();
		_tollCount.text = depositDetail.paid.ToString();
		// The total is shown as the detail gives it, not summed here from free and paid.
		_totalCount.text = depositDetail.total.ToString();
		yield break;
	}
}
