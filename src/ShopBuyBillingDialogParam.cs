/*
 * Read-only after construction. It holds the product to buy, a callback run after the age-input
 * step and a callback run after a successful purchase closes the dialog; both callbacks may be
 * null.
 */
using System;

public class ShopBuyBillingDialogParam : AbstractDialogParam
{
	//================================================
	//

	private Product _product;
	private Action _onAgeAuth;
	private Action _onBuy;
	
	//------------------------------------------------
	//
	//------------------------------------------------
	public ShopBuyBillingDialogParam(Product product, Action onAgeAuth, Action onBuy)
	{
		this._product = product;
		this._onAgeAuth = onAgeAuth;
		this._onBuy = onBuy;
	}

	public Product product { get{ return _product; } }

	public Action onAgeAuth { get{ return _onAgeAuth; } }
	public Action onBuy { get{ return _onBuy; } }
}
