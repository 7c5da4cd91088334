/*
 * Describes one entry inside an item pack: the pack it belongs to, the kind of content it grants,
 * the content id, and how many. The constructor checks the pack id and the content type, and
 * deserializeMaster later sets the count, which is 1 until then.
 */
using System;

// ショップアイテムマスタ
public class MasterShopItem : AbstractData, IMasterData
{
	//========================================
	// 変数
	//========================================
	// アイテムパックID
	private uint _itemPackId;

	// コンテンツ種別
	private Gift.TYPE _contentType;

	// コンテンツID
	private uint _contentId;

	// 個数
	private uint _count = 1;

	//========================================
	// プロパティ
	//========================================
	// アイテムパックID
	public uint itemPackId { get { return _itemPackId; } }

	// コンテンツ種別
	public Gift.TYPE contentType { get { return _contentType; } }

	// コンテンツID
	public uint contentId { get { return _contentId; } }

	// 個数
	public uint count { get { return _count; } }

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public MasterShopItem(uint itemPackId, Gift.TYPE contentType, uint contentId)
	{
		// A pack id of INVALID_ITEM_PACK_ID would tie this entry to no pack, so it is rejected at
		// construction.
		Sys.assert(itemPackId != MasterShopItemPack.INVALID_ITEM_PACK_ID, "itemPackId is invalid.");
		// Enum.IsDefined catches an integer cast into Gift.TYPE that matches no member.
		Sys.assert(Enum.IsDefined(typeof(Gift.TYPE), contentType), "contentType undefined in type of " + typeof(Gift.TYPE));

		_itemPackId = itemPackId;
		_contentType = contentType;
		// contentId is stored without any check against the content master.
		_contentId = contentId;
	}

	// マスタデータをデシリアライズ
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// 個数
		HeaderCSVObj.find(header, data, "count", (count) =>
		{
			// uint.Parse throws on a blank, negative or non-numeric cell, so a count cell must
			// hold a whole number such as 3.
			_count = uint.Parse(count);
		});
	}
}
