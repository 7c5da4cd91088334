/// <summary>
/// A product's details as the store gives them (BillingManager.createProducts fills one per
/// master product); price is the store's display string.
/// </summary>
public class BillingProduct
{
	private string _productId;
	private string _name;
	private string _desc;
	private string _price;
	private string _priceCurrency;

	public string productId { get { return _productId; } set { _productId = value; } }
	public string name { get { return _name; } set { _name = value; } }
	public string desc { get { return _desc; } set { _desc = value; } }
	public string price { get { return _price; } set { _price = value; } }
	public string priceCurrency { get { return _priceCurrency; } set { _priceCurrency = value; } }
}
