/*
 * Models one reward slot: its content (card, item, lost entry, money or stone), its rank, its
 * count, and the luck needed to take it, with an optional percentage discount on that luck.
 * setTreasure resolves a type and id to a content object through getTreasureContent. That method
 * reads the masters held by DataManager or creates a zero-price Money or Stone. Static helpers
 * check ids against each type's invalid constant, map a type to its localized name, and roll which
 * ranks a steal attempt can reach using the weights in STEAL_RATE.
 */
using System;
using System.Collections;
using System.Collections.Generic;

// お宝
public class Treasure : AbstractData
{
	//========================================
	// 列挙型
	//========================================
	// ランク
	public enum RANK
	{
		// S
		S = 0,

		// A
		A = 1,

		// B
		B = 2,

		// C
		C = 3,
	}

	// 種別
	public enum TYPE
	{
		// カード
		CARD = 0,

		// アイテム
		ITEM = 1,

		// ロスト
		LOST_SERIES = 2,

		// 敵ロスト
		LOST_ENEMY = 3,

		// ユーロ
		MONEY = 4,

		// 星あかり硬貨
		STONE = 5,
		// The name callers use for an empty reward slot, whose type, id and count are all 0.
		NONE = 0,
	}

	//========================================
	// 定数
	//========================================
	// プレート名前
	public const string PLATE_NAME_MONEY = "item_plate_01";

	public const string PLATE_NAME_ITEM = "item_plate_02";

	// プレート名前(中)
	public const string PLATE_NAME_CARD = "item_plate_03";

	// プレート名前(小)
	public const string PLATE_NAME_SERIES_LOST = "item_plate_04";

	public const string PLATE_NAME_ENEMY_LOST = "item_plate_05";

	/// <summary>
	/// Money, stone and empty slots all use the same plate string.
	/// </summary>
	public const string PLATE_NAME_EMPTY = "item_plate_01";

	// プレート名前(ユーロ・星あかり硬貨)
	public const string PLATE_NAME_STONE = "item_plate_01";

	//========================================
	// const(static readonly)
	//========================================
	// 盗み成功の重み
	private static readonly Hashtable STEAL_RATE = new Hashtable
	{
		// Sランク
		{ Treasure.RANK.S, 2 },

		// Aランク
		{ Treasure.RANK.A, 8 },

		// Bランク
		{ Treasure.RANK.B, 30 },

		// Cランク
		{ Treasure.RANK.C, 60 },
	};

	//========================================
	// 変数
	//========================================
	// 必要ラック
	private uint _needLuck;

	// ランク
	private Treasure.RANK _rank = Treasure.RANK.C;

	// アイテム
	private ITreasureContent _item;

	// 個数
	private uint _count = 1;

	// お宝値引き
	private uint _treasureDiscount = 0;

	//========================================
	// プロパティ
	//========================================
	// ランク
	public Treasure.RANK rank
	{
		get
		{
			return _rank;
		}
		set
		{
			_rank = value;
		}
	}

	// 必要ラック
	public uint needLuck
	{
		get
		{
			// With no discount, the stored luck is returned unchanged.
			if (_treasureDiscount == 0) return _needLuck;
			
			// The discount is applied as a percentage and rounded down by integer division. For
			// example, 250 luck with a 20 discount gives 250 * 80 / 100 = 200, and 99 with a 10
			// discount gives 8910 / 100 = 89.
			return _needLuck * (100 - _treasureDiscount) / 100;
		}
		set
		{
			_needLuck = value;
		}
	}

	// アイテム
	public ITreasureContent item
	{
		get
		{
			return _item;
		}
		set
		{
			_item = value;
		}
	}

	// 個数
	public uint count
	{
		get
		{
			return _count;
		}
		set
		{
			_count = value;
		}
	}

	// お宝値引き
	public uint treasureDiscount
	{
		get
		{
			return _treasureDiscount;
		}
		set
		{
			_treasureDiscount = value;
		}
	}

	//========================================
	// 静的メソッド
	//========================================
	// 不正な宝を判定
	public static bool isInvalid(Treasure.TYPE type, uint treasureId)
	{
		// お宝IDが0の場合は不正
		uint invalidTreasureId = 0;
		// The id checked against depends on the type: card, item and both lost kinds each have
		// their own invalid constant.
		switch (type)
		{
			case TYPE.CARD:
			invalidTreasureId = MasterCard.INVALID_CARD_ID;
			break;
			case TYPE.ITEM:
			invalidTreasureId = MasterItem.INVALID_ITEM_ID;
			break;
			case TYPE.LOST_SERIES:
			case TYPE.LOST_ENEMY:
			invalidTreasureId = MasterLostDriver.INVALID_LOST_ID;
			break;
			case TYPE.MONEY:
			case TYPE.STONE:
			// Money and stone carry no id, so they are never invalid whatever treasureId is.
			return false;
			default:
			break;
		}

		// For types the switch does not list, invalidTreasureId stays 0, so only an id of 0 counts
		// as invalid.
		return invalidTreasureId == treasureId;
	}

	// 指定したランクを盗めるか判定の結果をリストで返す
	public static List<Treasure.RANK> getStealableRanks()
	{
		var stealNolist = new List<RANK>();
		// The weights of all ranks add up to 2 + 8 + 30 + 60 = 100.
		var maxConst = 0;
		foreach (RANK key in Enum.GetValues(typeof(RANK)))
		{
			maxConst += (int)STEAL_RATE[key];
		}
		// UnityEngine.Random.Range with int arguments excludes the upper bound, so rndRate falls
		// in 0 to 99.
		int rndRate = UnityEngine.Random.Range(0, maxConst);
		bool is_assinged = false;
		int cnt = 0;
		foreach (RANK key in Enum.GetValues(typeof(RANK)))
		{
			if (is_assinged == false)
			{
				cnt += (int)STEAL_RATE[key];
				// Ranks are walked in enum order S, A, B, C. cnt is the running weight total, and
				// a rank is skipped while that total is still below rndRate. With rndRate 5, S
				// brings the total to 2 and is skipped, then A brings it to 10, so A is the first
				// rank kept.
				if (cnt < rndRate)
					continue;
				
				is_assinged = true;
			}
			// Once one rank qualifies, every rank after it is added too. So rndRate 0 to 2 gives S
			// to C, 3 to 10 gives A to C, 11 to 40 gives B and C, and 41 to 99 gives C alone. The
			// final total of 100 exceeds any roll, so C is always returned.
			stealNolist.Add(key);
		}
		return stealNolist;
	}

	//========================================
	// メソッド
	//========================================
	// 値をセット
	public void setTreasure(TYPE type, uint treasureId, RANK rank, uint count, uint needLuck)
	{
		// The content is looked up from type and id. The discount is not touched here, so a
		// discount set earlier still applies to the new needLuck.
		_item = getTreasureContent(type, treasureId);
		_rank = rank;
		_needLuck = needLuck;
		_count = count;
	}

	// アイテムのIDを獲得
	public uint getItemId()
	{
		uint itemId = 0;

		// _item must already be set, because its treasureType picks the cast used to read the id.
		switch (_item.treasureType)
		{
			case TYPE.CARD:
			MasterCard card = (MasterCard)_item;
			itemId = card.cardId;
			break;

			case TYPE.ITEM:
			var item = (MasterItem)_item;
			itemId = item.itemId;
			break;

			case TYPE.LOST_SERIES:
			case TYPE.LOST_ENEMY:
			var lost = (IMasterLost)_item;
			itemId = lost.lostId;
			break;

			case TYPE.MONEY:
			case TYPE.STONE:
			// Money and stone have no id, so they return 0.
			break;

			default:
			Sys.assert(false, "unknown treasureType. " + _item.treasureType.ToString());
			break;
		}

		return itemId;
	}

	// 種類の名前を返す
	public static string getTreasureTypeName(TYPE type)
	{
		MasterLocaleDriver md = SingletonBase<DataManager>.getInstance().masterLocale;
		
		switch(type)
		{
			case TYPE.CARD:
			return md.get(LocaleDef.TREASURE.ID_00742).msg;

			case TYPE.ITEM:
			return md.get(LocaleDef.TREASURE.ID_00743).msg;

			case TYPE.LOST_SERIES:
			case TYPE.LOST_ENEMY:
			return md.get(LocaleDef.TREASURE.ID_00744).msg;

			case TYPE.MONEY:
			return md.get(LocaleDef.TREASURE.ID_00745).msg;
			case TYPE.STONE:
			return md.get(LocaleDef.TREASURE.ID_00748).msg;

			default:
			break;
		}
		
		// Reached only for TYPE values the switch does not list, so callers get null instead of a
		// name.
		return null;
	}

	// お宝内容を取得
	public static ITreasureContent getTreasureContent(TYPE type, uint treasureId)
	{
		ITreasureContent itc = null;

		switch(type)
		{
			case TYPE.CARD:
			itc = SingletonBase<DataManager>.getInstance().masterCard.get(treasureId);
			break;

			case TYPE.ITEM:
			itc = SingletonBase<DataManager>.getInstance().masterItem.get(treasureId);
			break;

			case TYPE.LOST_SERIES:
			itc = SingletonBase<DataManager>.getInstance().masterLost.getLost(treasureId);
			break;

			case TYPE.LOST_ENEMY:
			itc = SingletonBase<DataManager>.getInstance().masterEnemy.get(treasureId);
			break;

			case TYPE.MONEY:
			// Money and stone are created fresh with price 0 instead of being looked up, so
			// treasureId is ignored for them.
			itc = new Money();
			break;

			case TYPE.STONE:
			itc = new Stone();
			break;

			default:
			break;
		}
		
		return itc;
	}
}
