/*
 * Carries the sale card entries and an optional end callback. The caller adds the entries to the
 * exposed list after construction, since the constructor does not fill it.
 */
using System;
using System.Collections.Generic;

public class CardSaleDialogParam : AbstractDialogParam
{
	private List<ScrollSaleCardIcon.SaleCard> _cards = new List<ScrollSaleCardIcon.SaleCard>();

	public List<ScrollSaleCardIcon.SaleCard> cards
	{
		get
		{
			return _cards;
		}
	}

	public CardSaleDialogParam(Action onEnd = null)
	{
		_onEnd = onEnd;
	}
}
