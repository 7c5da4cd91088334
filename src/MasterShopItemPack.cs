/*
 * Holds one purchasable item pack: its id and item list come from the constructor, and its display
 * text, category, purchase limit and bonus packs come from one CSV row through deserializeMaster.
 * Blank cells for categoryId, buyCountLimit and purchaseItemPackIds are skipped, so those keep
 * their defaults: 0, no limit, and an empty table. The bonus packs are kept in a Hashtable of pack
 * id to total count, built from a '$'-separated list of "id:count" pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

// ショップアイテムパックマスタ
public class MasterShopItemPack : AbstractData, IMasterData
{
	//========================================
	// 定数
	//========================================
	// 不正なアイテムパックID
	public const uint INVALID_ITEM_PACK_ID = 0;

	// 購入回数制限なし
	public const uint BUY_COUNT_LIMIT_NONE = 0;

	//========================================
	// 変数
	//========================================
	// アイテムパックID
	private uint _itemPackId;

	// アイテム一覧
	private List<MasterShopItem> _items;

	// 名称
	private string _name = string.Empty;

	// 説明
	private string _desc = string.Empty;

	// 画像
	private string _image = string.Empty;

	// カテゴリ
	private uint _categoryId;

	// 購入回数制限
	private uint _buyCountLimit;

	// 購入同時獲得アイテム
	private Hashtable _purchaseItemPackIds = new Hashtable();

	//========================================
	// プロパティ
	//========================================
	// アイテムパックID
	public uint itemPackId { get { return _itemPackId; } }

	// 中身
	public List<MasterShopItem> items { get { return _items; } }

	// 名称
	public string name { get { return _name; } }

	// 説明
	public string desc { get { return _desc; } }

	// 画像
	public string image { get { return _image; } }

	// カテゴリ
	public uint categoryId { get { return _categoryId; } }

	// 購入回数制限あり
	public bool isBuyCountLimited
	{
		get
		{
			// A limit of 0 (BUY_COUNT_LIMIT_NONE) means unlimited, so any other value such as 5
			// makes this true.
			return _buyCountLimit != BUY_COUNT_LIMIT_NONE;
		}
	}

	// 購入回数制限
	public uint buyCountLimit { get { return _buyCountLimit; } }

	// 購入同時獲得アイテムが存在
	public bool isExistpurchaseItemPackId
	{
		get
		{
			// True as soon as at least one bonus pack id was parsed, and false when the cell was
			// blank or every entry was malformed.
			return _purchaseItemPackIds.Count > 0;
		}
	}

	// 購入同時獲得アイテム
	public Dictionary<uint, uint> purchaseItemPackIds { get { return _purchaseItemPackIds.ToDictionary<uint, uint>(); } }

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public MasterShopItemPack(uint itemPackId, List<MasterShopItem> items)
	{
		// The item list is stored as given, with no null check.
		Sys.assert(itemPackId != INVALID_ITEM_PACK_ID, "itemPackId is invalid.");

		_itemPackId = itemPackId;
		_items = items;
	}

	// マスタデータをデシリアライズ
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// 名称
		HeaderCSVObj.find(header, data, "name", (name) =>
		{
			_name = name;
		});

		// 説明
		HeaderCSVObj.find(header, data, "desc", (desc) =>
		{
			_desc = desc;
		});

		// 画像
		HeaderCSVObj.find(header, data, "image", (image) =>
		{
			_image = image;
		});

		// カテゴリ
		HeaderCSVObj.find(header, data, "categoryId", (categoryId) =>
		{
			// セルが空の場合はデータ作成側で対象に入れない想定(互換性確保のため現状0で返却する)
			if (string.IsNullOrEmpty(categoryId)) return;
			// uint.Parse still throws on a non-blank cell that is not a whole number.
			_categoryId = uint.Parse(categoryId);
		});

		// 購入回数制限
		HeaderCSVObj.find(header, data, "buyCountLimit", (buyCountLimit) =>
		{
			// セルが空の場合はデータ作成側で対象に入れない想定(互換性確保のため現状0で返却する)
			if (string.IsNullOrEmpty(buyCountLimit)) return;
			// A parsed 0 equals BUY_COUNT_LIMIT_NONE and so also means no limit.
			_buyCountLimit = uint.Parse(buyCountLimit);
		});

		// 購入同時獲得アイテム
		HeaderCSVObj.find(header, data, "purchaseItemPackIds", (v) =>
		{
			// セルが空の場合はデータ作成側で対象に入れない想定(互換性確保のため現状0で返却する)
			if (string.IsNullOrEmpty(v)) return;
			// The table is cleared only when the cell has content, so a blank cell leaves earlier
			// entries in place.
			_purchaseItemPackIds.Clear();

			// Each '$'-separated piece should read "id:count". For example, "10:1$20:2$10:3"
			// yields 10 → 4 and 20 → 2.
			var ids = v.Split('$');
			foreach (var id in ids)
			{
				var keyValue = id.Split(':');
				// A piece without a ':' (or an empty piece, for example from a trailing '$') is
				// skipped.
				if ( keyValue.Length < 2 ) continue;

				uint iId = 0;
				uint iCount = 0;
				// Pieces whose id or count is not a valid unsigned number are skipped instead of
				// throwing.
				if ( uint.TryParse(keyValue[0], out iId) == false ) continue;
				if ( uint.TryParse(keyValue[1], out iCount) == false ) continue;

				// A repeated id is seeded once with 0 and its counts are summed rather than
				// replaced. The stored values are boxed uint, which is why the cast on the next
				// line works.
				if ( _purchaseItemPackIds.ContainsKey(iId) == false ) _purchaseItemPackIds.Add(iId, 0u);
				_purchaseItemPackIds[iId] = (uint)_purchaseItemPackIds[iId] + iCount;
			}
		});
	}
}
