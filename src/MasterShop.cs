/*
 * Holds one shop's master record: an id and a sale-item list fixed by the constructor, plus a
 * category that deserializeMaster reads from a CSV row afterwards. The constructor asserts that
 * the id is not INVALID_SHOP_ID and that the list is not null. The category stays EURO unless
 * deserializeMaster finds a category value.
 */
using System.Collections.Generic;

// ショップマスタ
public class MasterShop : AbstractData, IMasterData
{
	//========================================
	// 列挙型
	//========================================
	// カテゴリ
	public enum CATEGORY
	{
		// ユーロ
		EURO = 101,

		// 星あかり硬貨
		STONE = 102,
	}

	//========================================
	// 定数
	//========================================
	public const uint INVALID_SHOP_ID = 0;

	//========================================
	// 変数
	//========================================
	// ショップID
	private uint _shopId;

	// セール商品
	private List<MasterShopSaleItem> _saleItems;

	// カテゴリ
	private CATEGORY _category = CATEGORY.EURO;

	//========================================
	// プロパティ
	//========================================
	// ショップID
	public uint shopId { get { return _shopId; } }

	// セール商品
	public List<MasterShopSaleItem> saleItems { get { return _saleItems; } }

	// カテゴリ
	public CATEGORY category { get { return _category; } }

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public MasterShop(uint shopId, List<MasterShopSaleItem> saleItems)
	{
		Sys.assert(shopId != INVALID_SHOP_ID, "shopId is invalid.");
		Sys.assert(saleItems != null, "saleItems is null.");

		_shopId = shopId;
		_saleItems = saleItems;
	}

	// マスタデータをデシリアライズ
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// カテゴリ
		HeaderCSVObj.find(header, data, "category", (category) =>
		{
			// The cell is parsed as an unsigned number and cast straight to CATEGORY, so 101 gives
			// EURO and 102 gives STONE. A blank or non-numeric cell makes uint.Parse throw.
			_category = (CATEGORY)uint.Parse(category);
		});
	}
}
