/*
 * Scroll-list cell for one purchasable product. updateView fills the image, name, store price and
 * description from the cell's Data, and the buy button passes that Data to the callback given to
 * init. The description template depends on whether the product grants bonus items.
 */
using System;
using UnityEngine;

public class ShopBillingCell : AbstractScrollObject<ShopBillingCell.Data>
{
	//--------------------------------------------------
	//

	public class Data
	{
		private Product _product = null;

		public Data(Product product)
		{
			_product = product;
		}

		public Product product { get { return _product; } }
	}

	//--------------------------------------------------
	//

	[SerializeField]
	private ShopItemImage _image = null;

	[SerializeField]
	private UILabel _saleItemName = null;

	[SerializeField]
	private UILabel _price = null;

	[SerializeField]
	private UILabel _desc = null;

	//--------------------------------------------------
	//

	private Func<Data, bool> _onClick;

	//--------------------------------------------------
	//
	//--------------------------------------------------
	public void init(Func<Data, bool> onClick)
	{
		// init must run before the buy button is pressed, because onClickBuy calls _onClick
		// without a null check.
		_onClick = onClick;
	}

	public void onClickBuy()
	{
		UIInteractionUtils.clickIconButtonProc(() => _onClick(data));
	}

	//--------------------------------------------------
	//
	//--------------------------------------------------
	protected override void Start()
	{
		base.Start();

		Sys.assert(_image != null, "image is null.");
		Sys.assert(_saleItemName != null, "saleItemName is null.");
		Sys.assert(_price != null, "price is null.");
		Sys.assert(_desc != null, "desc is null.");
	}

	protected override void updateView()
	{
		var product = data.product;
		// Cells without a product keep whatever the labels showed before.
		if (product == null) return;

		var locale = SingletonBase<DataManager>.getInstance().masterLocale;
		var masterProduct = product.masterProduct;
		var billingProduct = product.billingProduct;

		_image.set(masterProduct);
		_saleItemName.text = masterProduct.productName;
		// The price text comes from the billing product, not from the master data.
		_price.text = billingProduct.price;
		// A positive bonusNum uses the four-argument text (paid name and count, then bonus name
		// and count); bonusNum 0 uses the two-argument text with the paid values only.
		if (0 < masterProduct.bonusNum)
		{
			_desc.text = string.Format(locale.get(LocaleDef.SHOP.BILL_DESC_BONUS).msg, masterProduct.paidName, masterProduct.paidNum, masterProduct.bonusName, masterProduct.bonusNum);
		}
		else
		{
			_desc.text = string.Format(locale.get(LocaleDef.SHOP.BILL_DESC).msg, masterProduct.paidName, masterProduct.paidNum);
		}
	}
}
