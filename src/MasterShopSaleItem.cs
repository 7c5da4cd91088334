/*
 * Describes one item pack offered for sale in a shop: its id, the pack, a display id and price,
 * and an optional sale window. The start and close times are nullable and stay null when their CSV
 * cells are blank. isSalesStart and isEndOfSale compare them against TimeManager's current time,
 * treating a missing start as already started and a missing close as never ending.
 */
using System;

// ショップセール商品マスタ
public class MasterShopSaleItem : AbstractData, IMasterData
{
	//========================================
	// 定数
	//========================================
	public const uint INVALID_SALE_ITEM_ID = 0;

	//========================================
	// 変数
	//========================================
	// セール商品ID
	private uint _saleItemId;

	// アイテムパック
	private MasterShopItemPack _itemPack;

	// 表示ID
	private uint _dispId;

	// 価格
	private uint _price;

	// 販売開始時刻
	private DateTime? _startTime;

	// 販売終了時刻
	private DateTime? _closeTime;

	//========================================
	// プロパティ
	//========================================
	// セール商品ID
	public uint saleItemId { get { return _saleItemId; } }

	// アイテムパック
	public MasterShopItemPack itemPack { get { return _itemPack; } }

	// 表示ID
	public uint dispId { get { return _dispId; } }

	// 価格
	public uint price { get { return _price; } }

	// 開始時間
	public DateTime startTime
	{
		get
		{
			// Reading this when no start time was loaded throws InvalidOperationException.
			// isSalesStart checks _startTime for null before using it.
			return _startTime.Value;
		}
	}

	// 終了時間
	public DateTime closeTime
	{
		get
		{
			// Reading this throws InvalidOperationException when no close time was loaded, so
			// check isDateLimited first, as isEndOfSale does.
			return _closeTime.Value;
		}
	}

	// 期間が存在するか
	public bool isDateLimited
	{
		get
		{
			// Only the close time decides this. An item with a start time but no close time counts
			// as not date-limited.
			return _closeTime != null;
		}
	}

	// 販売開始済みか
	public bool isSalesStart
	{
		get
		{
			// 開始時間が設定されていない
			if (_startTime == null)
				return true;
			
			// プレイヤーの現在時刻が開始時間より後か
			var inStartTime = startTime - SingletonBaseWithGameObject<TimeManager>.getInstance().now();
        
			// プレイヤーの現在時刻が開始時間より後か
			return inStartTime.TotalSeconds < 0;
		}
	}

	// 販売終了済みか
	public bool isEndOfSale
	{
		get
		{
			// 期間について
			if (!isDateLimited)
				return false;
			
			// プレイヤーの現在時刻が販売時間内か
			var isClosed = closeTime - SingletonBaseWithGameObject<TimeManager>.getInstance().now();

			// The sale has ended once the close time minus now is negative. With a close time of
			// 12:00 and now at 12:00:01 the difference is -1 s, so this is true. Exactly at 12:00
			// it is 0, so this is still false.
			return isClosed.TotalSeconds < 0;
		}
	}

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public MasterShopSaleItem(uint saleItemId, MasterShopItemPack itemPack)
	{
		Sys.assert(saleItemId != INVALID_SALE_ITEM_ID, "saleItemId is invalid.");
		// Every sale item must wrap a real pack, because its contents and name are read through
		// itemPack.
		Sys.assert(itemPack != null, "itemPack is null.");

		_saleItemId = saleItemId;
		_itemPack = itemPack;
	}

	// マスタデータをデシリアライズ
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// 表示ID
		HeaderCSVObj.find(header, data, "dispId", (dispId) =>
		{
			_dispId = uint.Parse(dispId);
		});

		// 価格
		HeaderCSVObj.find(header, data, "price", (price) =>
		{
			_price = uint.Parse(price);
		});

		// 開始時間
		HeaderCSVObj.find(header, data, "startTime", (startTime) =>
		{
			// セルが空の場合はデータ作成側で対象に入れない想定
			if (string.IsNullOrEmpty(startTime)) return;
			// The string is parsed by TimeManager, the same clock that isSalesStart compares
			// against.
			_startTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(startTime);
		});

		// 終了時間
		HeaderCSVObj.find(header, data, "closeTime", (closeTime) =>
		{
			// セルが空の場合はデータ作成側で対象に入れない想定
			if (string.IsNullOrEmpty(closeTime)) return;
			// Leaving this null makes isDateLimited false and isEndOfSale always false.
			_closeTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(closeTime);
		});

	}
}
