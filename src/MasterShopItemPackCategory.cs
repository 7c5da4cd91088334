// ショップアイテムパックカテゴリマスタ
public class MasterShopItemPackCategory : AbstractData, IMasterData
{
	//========================================
	// 定数
	//========================================
	// 不正なアイテムパックカテゴリID
	public const uint INVALID_ITEM_PACK_CATEGORY_ID = 0;

	//========================================
	// 変数
	//========================================
	// 表示ID
	private uint _dispId;

	// カテゴリID
	private uint _categoryId;

	// 名称
	private string _name = string.Empty;

	// 画像
	private string _image = string.Empty;

	//========================================
	// プロパティ
	//========================================
	// 表示ID
	public uint dispId { get { return _dispId; } }

	// カテゴリID
	public uint categoryId { get { return _categoryId; } }

	// 名称
	public string name { get { return _name; } }

	// 画像
	public string image { get { return _image; } }

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public MasterShopItemPackCategory(uint categoryId)
	{
		// Only the category id comes from the constructor. The display id, name and image are
		// filled by deserializeMaster and stay 0 and empty until then.
		_categoryId = categoryId;
	}

	// マスタデータをデシリアライズ
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		// Both rows must be non-null, because every lookup below reads the header row to find the
		// column for the data row.
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// 表示ID
		HeaderCSVObj.find(header, data, "dispId", (dispId) =>
		{
			// uint.Parse throws on a blank or non-numeric dispId cell. Unlike the optional columns
			// in the item pack master, this cell has no blank-cell guard.
			_dispId = uint.Parse(dispId);
		});

		// 名称
		HeaderCSVObj.find(header, data, "name", (name) =>
		{
			// The name and image are copied as raw cell text, so a blank cell yields an empty
			// string.
			_name = name;
		});

		// 画像
		HeaderCSVObj.find(header, data, "image", (image) =>
		{
			_image = image;
		});
	}
}
