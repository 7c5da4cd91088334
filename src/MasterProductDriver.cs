/*
 * Loads purchasable products from one csv into a table keyed by the productId string and serves
 * them by id or as an array. updateFromMaster passes the loader a predicate that is true only for
 * products whose deviceType is Device.TYPE.ANDROID.
 */
using System.Collections;
using System.Collections.Generic;
 
public class MasterProductDriver : AbstractDriver, IMasterDriver
{
	//---------------------------------------------------
	protected Hashtable _products = new Hashtable();
	
	public MasterProductDriver() : base(new DRIVER_TYPE[1]) {}

	
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> ret = new List<AbstractData>();
		
		foreach (MasterProduct product in _products.Values)
		{
			ret.Add(product);
		}
		
		return ret;
	}
	
	//---------------------------------------------------	// master
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == 1, "There is not product csv or it isnt product csv.");
		
		// productId is used unchanged as the key, so lookups in get must match its exact text.
		_products.Update<string>(
			"productId",
			key => key,
			(h, r, key) => new MasterProduct(key),
			data => {
				MasterProduct product = data as MasterProduct;
				return product.deviceType == Device.TYPE.ANDROID;
			},
			csvs[0]);
		
		yield break;
	}

	//---------------------------------------------------
	public string[] getResPaths(string[] keys)
	{
		return new string[]{"Product/MasterProductRelease"};
	}
	
	public MasterProduct get(string productId)
	{
		Sys.assert(_products.ContainsKey(productId), "unknown productId. " + productId);
		return (MasterProduct)_products[productId];
	}
	
	public MasterProduct[] getProductArray()
	{
		// Sized from the table count; the break stops filling once every slot is set.
		MasterProduct[] ret = new MasterProduct[_products.Count];
		int i = 0;
		foreach (MasterProduct product in _products.Values)
		{
			ret[i] = product;
			++i;
			if (i >= ret.Length)	break;
		}
		return ret;
	}
}
