/*
 * Builds shop master data from six CSVs that reference each other, and serves shop, category and
 * sale-item lookups. updateFromMaster resolves them bottom-up: items are grouped by pack, packs
 * wrap their items, sale items wrap a pack, the catalog groups sale items by shop, and each shop
 * receives its list. Every table must therefore be built before the one that refers to it. Only
 * shops, item-pack categories and the pack-to-sale-item index are kept in fields; the other tables
 * are local to the load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MasterShopDriver : AbstractDriver, IMasterDriver {

    public const uint RANKERS_UNION_STONE_SHOP_ID = 1;
    public const uint RANKERS_UNION_EURO_SHOP_ID = 2;
    public const uint CONTINUE_STONE_SHOP_ID = 3;
    public const uint CONTINUE_EURO_SHOP_ID = 4;
    public const uint GATE_CHARGE_STONE_SHOP_ID = 5;
    public const uint GATE_CHARGE_EURO_SHOP_ID = 6;
    public const uint LOCKED_TREASURE_BOX_STONE_SHOP_ID = 7;
    public const uint LOCKED_TREASURE_BOX_EURO_SHOP_ID = 8;
    public const uint TREASURE_BOX_STONE_SHOP_ID = 9;
    public const uint TREASURE_BOX_EURO_SHOP_ID = 10;
    public const uint CATEGORY_ID_ITEM_LUCK_BURST = 10;

    protected Hashtable _shops = new Hashtable();
	protected Hashtable _shopItemPackCategorys = new Hashtable();
	/// <summary>
	/// Maps each itemPackId to the saleitemIds that sell it, and is filled while sale items are
	/// parsed.
	/// </summary>
	protected Dictionary<uint, List<uint>> _shopSaleItemIds = new Dictionary<uint, List<uint>>();

	public MasterShopDriver():base(DRIVER_TYPE.MASTER){
		
	}
	public override List<AbstractData> getDatas(){
		List<AbstractData> ret = new List<AbstractData> ();
		foreach (MasterShop data in _shops.Values) {
			ret.Add (data);
		}
		return ret;
	}

	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs){
		
		// Positions 0 to 5 must follow the order of getResPaths.
		Sys.assert (csvs.Length == getResPaths(null).Length,"There is not enough csv or it isnt dungeons csvs.");

		HeaderCSVObj shopCsv = csvs [0];
		HeaderCSVObj shopCatalogCsv = csvs [1];
		HeaderCSVObj shopSaleItemCsv = csvs [2];
		HeaderCSVObj shopItemPackCsv = csvs [3];
		HeaderCSVObj shopItemCsv = csvs [4];
		HeaderCSVObj shopItemPackCategoryCsv = csvs [5];

		Sys.assert (shopCsv.name.Equals ("MasterShopList"),"csvs index 0 is not master shop list.");
		Sys.assert (shopCatalogCsv.name.Equals ("MasterShopCatalog"),"csvs index 0 is not master shop catalog.");
		Sys.assert (shopSaleItemCsv.name.Equals ("MasterShopSaleItem"),"csvs index 0 is not master shop select item.");
		Sys.assert (shopItemPackCsv.name.Equals ("MasterShopItemPack"),"csvs index 0 is not master shop item pack.");
		Sys.assert (shopItemCsv.name.Equals ("MasterShopItemList"),"csvs index 0 is not master shop item list.");

		// some item deserialize
		Hashtable shopItemLists = new Hashtable();
		// Items are keyed on two levels: the itemPackId, then contentType and contentId joined
		// with a dash. An item with pack 3, type 2 and content 15 therefore sits under "3" and
		// then "2-15".
		shopItemLists.Update<string>(
			new string[]{ "itemPackId", "contentType", "contentId" },
			(keys) => {
				return new string[]{ keys [0], keys [1] + "-" + keys [2] };
			},
			(h, r, key) => {
				uint itemPackId = uint.Parse (HeaderCSVObj.find (h, r, "itemPackId"));
				Gift.TYPE contentType = (Gift.TYPE)uint.Parse (HeaderCSVObj.find (h, r, "contentType"));
				uint contentId = uint.Parse (HeaderCSVObj.find (h, r, "contentId"));
				MasterShopItem shopItem = new MasterShopItem (itemPackId, contentType, contentId);
				shopItem.deserializeMaster (h, r);
				return shopItem;
			},
			shopItemCsv
		);

		// item package
		Hashtable shopItemPacks = new Hashtable ();
		// Pack keys stay strings so they match the outer keys of shopItemLists. Each pack asserts
		// that at least one item row named it, and it takes all of that pack's items.
		shopItemPacks.Update<string> (
			"itemPackId",
			(key) => {
				return key;
			},
			(h, r, key) => {
				Sys.assert(shopItemLists.ContainsKey(key), "unset items. itemPackId = "+key);
				Hashtable listTable = (Hashtable) shopItemLists[key];
				List<MasterShopItem> shopItems = new List<MasterShopItem>();
				foreach(MasterShopItem item in listTable.Values){
					shopItems.Add(item);
				}
				MasterShopItemPack shopItemPack = new MasterShopItemPack(uint.Parse(key), shopItems);
				shopItemPack.deserializeMaster(h, r);
				return shopItemPack;
			},
			shopItemPackCsv
		);
	
		// sale item
		Hashtable shopSaleItems = new Hashtable ();
		// Each sale item looks up its pack by the string itemPackId and asserts that it exists. It
		// also records its saleitemId in _shopSaleItemIds under the numeric pack id, creating the
		// list when the first sale item for that pack arrives.
		shopSaleItems.Update<string> (
			"saleitemId",
			(key) => {
				return key;
			},
			(h, r, key) => {
				string itemPackId = HeaderCSVObj.find (h, r, "itemPackId");
				Sys.assert(shopItemPacks.ContainsKey(itemPackId), "unknown itemPack. " + itemPackId);
				MasterShopItemPack itemPack = (MasterShopItemPack) shopItemPacks [itemPackId];
				uint itemPackIdUint = uint.Parse( itemPackId );
				uint saleitemId = uint.Parse(key);
				MasterShopSaleItem saleItem = new MasterShopSaleItem(saleitemId, itemPack);
				saleItem.deserializeMaster(h, r);


				if (_shopSaleItemIds.ContainsKey (itemPackIdUint)) {
					_shopSaleItemIds [itemPackIdUint].Add (saleitemId);
				} else {
					List<uint> list = new List<uint>();
					list.Add (saleitemId);
					_shopSaleItemIds.Add (itemPackIdUint, list );
				}

				return saleItem;
			},
			shopSaleItemCsv
		);

		// shop catalog
		Dictionary<string, List<MasterShopSaleItem>> saleItemLists = new Dictionary<string, List<MasterShopSaleItem>>();
		int shopCatalogCsvLen = shopCatalogCsv.rows.Length;
		// The catalog is read row by row so that one shopId can collect many sale items. Row 0 is
		// skipped, and each later row appends its sale item, which must already exist, to the list
		// for its shopId.
		for(int i=0; i<shopCatalogCsvLen; ++i){
			if(i == 0) continue;
			HeaderCSVObj.Row h = shopCatalogCsv.header;
			HeaderCSVObj.Row r = shopCatalogCsv.rows[i];
			string shopId = HeaderCSVObj.find (h, r, "shopId");
			string saleItemId = HeaderCSVObj.find (h, r, "saleitemId");
			if(!saleItemLists.ContainsKey(shopId)){
				saleItemLists.Add (shopId, new List<MasterShopSaleItem> ());
			}
			Sys.assert(shopSaleItems.ContainsKey(saleItemId), "unknown saleItem. "+saleItemId);
			saleItemLists [shopId].Add ((MasterShopSaleItem)shopSaleItems [saleItemId]);
		}

		// shop
		_shops.Update<uint>(
			"shopId",
			(key) => {
				return uint.Parse (key);
			},
			(h, r, key) => {
				// The uint shop key is turned back into a string to match the catalog dictionary;
				// a shop with no catalog rows fails the assert.
				uint shopId =  key;
				string shopIdStr = shopId.ToString();
				Sys.assert(saleItemLists.ContainsKey(shopIdStr), "unset saleItems. "+shopId);
				List<MasterShopSaleItem> saleItems = saleItemLists [shopIdStr];
				MasterShop shop = new MasterShop (shopId, saleItems);
				shop.deserializeMaster (h, r);
				return shop;
			},
			shopCsv
		);

		// shop item category
		_shopItemPackCategorys.Update<uint> (
			"itemPackCategoryId",
			(key) => {
				return uint.Parse (key);
			},
			(h, r, key) => {
				uint shopItemPackCategoryId = key;
				MasterShopItemPackCategory shopItemPackCategory = new MasterShopItemPackCategory(shopItemPackCategoryId);
				shopItemPackCategory.deserializeMaster (h, r);
				return shopItemPackCategory;
			},
			shopItemPackCategoryCsv
		);
		yield break;
	}

	public string[] getResPaths(string[] keys){
		return new string[6]{ "Shop/MasterShopList", "Shop/MasterShopCatalog", "Shop/MasterShopSaleItem", "Shop/MasterShopItemPack", "Shop/MasterShopItemList", "Shop/MasterShopItemPackCategory" };
	}

	public bool isExist(uint shopId){
		return _shops.ContainsKey(shopId);
	}
	public MasterShop get(uint shopId){
		Sys.assert (_shops.ContainsKey (shopId), "unknown shopId " + shopId);
		return (MasterShop) _shops [shopId];
	}
	public MasterShopItemPackCategory getCategory ( uint shopItemPackCategoryId ){
		Sys.assert (_shopItemPackCategorys.ContainsKey (shopItemPackCategoryId), "unknown shopItemPackCategoryId " + shopItemPackCategoryId);
		return (MasterShopItemPackCategory)_shopItemPackCategorys [shopItemPackCategoryId];
	}
	public Dictionary<uint, MasterShop> getAll(){
		return _shops.ToDictionary<uint, MasterShop> ();
	}

	/// <summary>
	/// 引数のアイテムパックIDに当てはまるもののSaleItemIDリストをすべて返す
	/// </summary>
	/// <returns>The sale item identifiers.</returns>
	/// <param name="itemPackId">Item pack identifier.</param>
	public List<uint> getSaleItemIds(uint itemPackId){
		List<uint> val;
		if( !_shopSaleItemIds.TryGetValue( itemPackId, out val ) ){
			return null;
		}
		return val;
	}
}
