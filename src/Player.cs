/*
 * Holds one player's owned state: cards, items, losts, lost series, gifts, shop purchase counts,
 * money, stone and play counters. It moves that state between server responses, the local save and
 * the rest of the game. deserializeServerSave rebuilds the id-keyed tables and reuses objects that
 * already exist under the same id. The local save keeps the current character, series and lost
 * progress, UI, tutorial and story state, gifts, dungeon info and counters. The "WithTemp" queries
 * merge permanent holdings with one character's temporary items or losts, and changing the current
 * character or costume calls refleshCards so every card is re-evaluated.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Player : AbstractPlayer
{
	/// <summary>
	/// Zero is also the value invalidationBridgeTransId writes into _bridgeTransId, so an
	/// invalidated id compares equal to this constant.
	/// </summary>
	public const uint INVALID_BRIDGE_TRANS_ID = 0;
	/// <summary>
	/// Only exposed through cardPossessionCountMax; no method in this class checks _cards against
	/// it when cards are added.
	/// </summary>
	private const uint CARD_POSESSION_COUNT_MAX = 500;
	private const uint CHARACTER_ID_INIT = 0;

	private uint _stone;
	private uint _money;

	private uint _currentCharacterId;
	private uint _primaryRankingId;

	private uint _bridgeTransId;

	private string _publicKey;

	private uint _totalDamage = 0;
	private uint _totalGameOver = 0;
	private uint _totalLockedTreasureTry = 0;
	private uint _totalGetAvatar = 0;
	private uint _totalDungeonGoal = 0;

	/// <summary>
	/// Keyed by card uid; each value is a Card whose class-type callback reads the current
	/// character.
	/// </summary>
	private Hashtable _cards = new Hashtable();
	/// <summary>
	/// Keyed by master card id rather than uid, and filled once by the constructor from the master
	/// card table.
	/// </summary>
	private Hashtable _uniqueCards = new Hashtable();
	/// <summary>
	/// Keyed by item id, one AbstractItem per id carrying its own count; temporary per-character
	/// items are kept by PlayerCharacter, not here.
	/// </summary>
	private Hashtable _items = new Hashtable();
	private Hashtable _losts = new Hashtable();
	/// <summary>
	/// Keyed by series id; entries are added on demand by both deserialize paths and are never
	/// removed by this class.
	/// </summary>
	private Hashtable _serieses = new Hashtable();
	private PlayerDungeon _dungeonInfo = new PlayerDungeon();
	/// <summary>
	/// Keyed by gift id; addGifts asserts that an id is not already present.
	/// </summary>
	private Hashtable _gifts = new Hashtable();
	/// <summary>
	/// Maps shop sale item id to how many times it was bought; it is cleared and refilled whenever
	/// the server sends "shopItemPacks".
	/// </summary>
	private Dictionary<uint, uint> _shopSaleItemBuyCounts = new Dictionary<uint, uint>();
	private PlayerStoryState _playerStoryState = new PlayerStoryState();
	private PlayerTutorialState _playerTutorialState = new PlayerTutorialState();
	private PlayerUIState _playerUIState = new PlayerUIState();
	private ChargeMoney _chargeMoney = new ChargeMoney();
	private string _productId = string.Empty;

	/// <summary>
	/// MaxValue makes isEnabledMedalReceive false until a server response supplies a real start
	/// date.
	/// </summary>
	private System.DateTime _medalReceiveStartDate = System.DateTime.MaxValue;
	/// <summary>
	/// addChallengedDungeonID keeps this free of duplicates; deserializeLocalSave clears and
	/// refills it.
	/// </summary>
	private List<uint> _challengedDungeonIDList = new List<uint>();

	private Collabo _collabo = new Collabo();

	/// <summary>
	/// Unique cards come from the master card table, so they exist before any server or local data
	/// is loaded.
	/// </summary>
	public Player(uint playerId) : base(playerId)
	{
		DataManager dm = DataManager.getInstance();
		MasterCardDriver mcd = dm.masterCard;

		_uniqueCards = CardFactory.createUniques(mcd);
	}

	public uint currentCharacterId
	{
		get
		{
			return _currentCharacterId;
		}
	}

	public uint cardPossessionCountMax
	{ 
		get
		{
			return CARD_POSESSION_COUNT_MAX;
		}
	}

	public static readonly MasterCard.TYPE[] DECK_TYPES = {
		MasterCard.TYPE.MOVE,
		MasterCard.TYPE.SOLO,
		MasterCard.TYPE.COOP,
		MasterCard.TYPE.BATTLE,
	};

	public PlayerDungeon dungeonInfo
	{
		get { return _dungeonInfo; }
	}

	public uint money
	{
		get
		{
			return _money;
		}
	}

	/// <summary>
	/// Builds a new list on every call, in Hashtable enumeration order rather than insertion order;
	/// changing the list does not change _cards.
	/// </summary>
	public List<Card> cards
	{
		get
		{
			List<Card> cards = new List<Card>();
			foreach(Card card in _cards.Values)
			{
				cards.Add(card);
			}
			return cards;
		}
	}

	public uint primaryRankingId
	{
		get
		{
			return _primaryRankingId;
		}
	}

	/// <summary>
	/// An id of 0 means no master medal is held, so null is returned without consulting the ranking
	/// master.
	/// </summary>
	public MasterRanking primaryRanking
	{
		get
		{
			uint _id = primaryRankingId;
			if(_id == 0)
			{
				return null;
			}
			DataManager dm = DataManager.getInstance();
			return dm.masterRanking.get(_id);
		}
	}

	public ChargeMoney chargeMoney
	{
		get
		{
			return _chargeMoney;
		}
	}

	public uint bridgeTransId
	{
		get
		{
			return _bridgeTransId;
		}
	}

	public string publicKey
	{
		get
		{
			return _publicKey;
		}
	}

	public string productId
	{
		get
		{
			return _productId;
		}
		set
		{
			_productId = value;
		}
	}

	public System.DateTime medalReceiveStartDate { get { return _medalReceiveStartDate; } }

	/// <summary>
	/// Compares against TimeManager's clock; with the default MaxValue start date this stays false.
	/// </summary>
	public bool isEnabledMedalReceive
	{
		get
		{
			var _now = TimeManager.getInstance().now();
			return _medalReceiveStartDate <= _now;
		}
	}

	public PlayerUIState playerUIState
	{
		get
		{
			return _playerUIState;
		}
	}

	public PlayerTutorialState playerTutorialState
	{
		get
		{
			return _playerTutorialState;
		}
	}

	public PlayerStoryState playerStoryState
	{
		get
		{
			return _playerStoryState;
		}
	}

	public uint totalDamage
	{
		get
		{
			return this._totalDamage;
		}
	}

	public uint totalGameOver
	{
		get
		{
			return this._totalGameOver;
		}
	}

	public uint totalLockedTreasureTry
	{
		get
		{
			return this._totalLockedTreasureTry;
		}
	}

	public uint totalGetAvatar
	{
		get
		{
			return this._totalGetAvatar;
		}
	}

	public uint totalDungeonGoal
	{
		get
		{
			return this._totalDungeonGoal;
		}
	}

	/// <summary>
	/// Returns the live list, so changes made through it are written by the next
	/// serializeLocalSave.
	/// </summary>
	public List<uint> challengedDungeonIDList
	{
		get
		{
			return this._challengedDungeonIDList;
		}
	}

	public Collabo collabo
	{
		get
		{
			return _collabo;
		}
	}

	/// <summary>
	/// Creates five characters with ids 0 to 4; setCurrentCharacterId and getPlayerCharacter rely
	/// on this array, so init must run before either is called.
	/// </summary>
	public override void init()
	{
		base.init();

		_characters = new PlayerCharacter[5];
		for(uint index = 0; index < 5; ++index)
		{
			_characters[index] = new PlayerCharacter(index);
		}

		_playerUIState.init();
	}

	public override void deserializeServerSave(Dictionary<string, object> data)
	{
		var dm = DataManager.getInstance();
		var mcd = dm.masterCard;
		var mid = dm.masterItem;
		var mld = dm.masterLost;

		DataParser.parse(data, "cards", delegate(List<object> resCards)
		{
			// The old table is copied and then cleared, so a uid present in the response reuses
			// its existing Card object, a new uid gets a card built from its master card id, and
			// any uid missing from the response is dropped. A uid listed twice makes Hashtable.Add
			// throw.
			Hashtable cards = (Hashtable)_cards.Clone();
			_cards.Clear();

			foreach(Dictionary<string, object> resCard in resCards)
			{
				DataParser.parse(resCard, "uid", delegate(uint uid)
				{
					Card card = null;
					if(cards.ContainsKey(uid) == false)
					{
						uint cardId = DataParser.parse<uint>(resCard, "cardId");
						MasterCard mc = mcd.get(cardId);
						card = CardFactory.create(uid, mc);
					}
					else
					{
						card = (Card)cards[uid];
					}

					// Set on reused cards as well as new ones, so every card reads the class type
					// of the character returned by getMine().
					card.setGetCurrentClassTypeIdCb(DataManager.getInstance().player.getMine().getCurrentCharacterClassTypeId);
					card.deserializeServerSave(resCard);
					_cards.Add(uid, card);
				});
			}
		});

		base.deserializeServerSave(data);

		DataParser.parse(data, "stone", delegate(uint stone)
		{
			_stone = stone;
		});

		DataParser.parse(data, "money", delegate(uint money)
		{
			_money = money;
		});

		DataParser.parse(data, "items", delegate(List<object> resItems)
		{
			Hashtable items = (Hashtable)_items.Clone();
			_items.Clear();
			// Reset first so that with no held master medal the id ends at 0; if several medals
			// have count above 0, the last one in the list decides.
			_primaryRankingId = 0;
			foreach(Dictionary<string, object> resItem in resItems)
			{
				DataParser.parse(resItem, "itemId", delegate(uint itemId)
				{
					AbstractItem item = null;
					if(items.ContainsKey(itemId) == false)
					{
						MasterItem mi = mid.get(itemId);
						item = ItemFactory.create(mi);
					}
					else
					{
						item = (AbstractItem)items[itemId];
					}

					item.deserializeServerSave(resItem);
					_items.Add(itemId, item);

					if(item.m.effectType == MasterItem.EFFECT_TYPE.MASTER_MEDAL && item.count > 0)
					{
						_primaryRankingId = ((ItemMasterMedal)item).effectRankingId;
					}
				});
			}
		});

		DataParser.parse(data, "losts", delegate(List<object> resLosts)
		{
			// Same clone, clear and rebuild pattern as cards: existing Lost objects are reused by
			// lostId and losts missing from the response are removed.
			Hashtable losts = (Hashtable)_losts.Clone();
			_losts.Clear();
			foreach(Dictionary<string, object> resLost in resLosts)
			{
				DataParser.parse(resLost, "lostId", delegate(uint lostId)
				{
					Lost lost = null;
					if(losts.ContainsKey(lostId) == false)
					{
						MasterSeriesLost msl = mld.getLost(lostId);
						lost = new Lost(msl);
					}
					else
					{
						lost = (Lost)losts[lostId];
					}

					lost.deserializeServerSave(resLost);
					_losts.Add(lostId, lost);
				});
			}
		});

		DataParser.parse(data, "serieses", delegate(List<object> serieses) 
		{
			// Unlike cards, items and losts, series are not cleared, so a series absent from this
			// response keeps its earlier state.
			foreach(Dictionary<string, object> series in serieses)
			{
				DataParser.parse(series, "seriesId", delegate(uint seriesId)
				{
					if(_serieses.ContainsKey(seriesId) == false)
					{
						MasterSeries ms = dm.masterLost.getSeries(seriesId);
						_serieses.Add(seriesId, new LostSeries(ms));
					}
					getLostSeries(seriesId).deserializeServerSave(series);
				});
			}
		});

		DataParser.parse(data, "gifts", delegate(List<object> gifts)
		{
			foreach(Dictionary<string, object> gift in gifts)
			{
				// Gifts are not cleared either; only gifts in the response are created or updated.
				DataParser.parse(gift, "giftId", delegate(uint giftId)
				{
					if(_gifts.ContainsKey(giftId) == false)
					{
						_gifts.Add(giftId, new Gift(giftId));
					}
					getGift(giftId).deserializeServerSave(gift);
				});
			}
		});

		DataParser.parse(data, "shopItemPacks", delegate(List<object> shopItemPacks)
		{
			// Cleared before refilling; a saleItemId repeated within one response makes
			// Dictionary.Add throw.
			_shopSaleItemBuyCounts.Clear();
			foreach(Dictionary<string, object> shopItemPack in shopItemPacks)
			{
				DataParser.parse(shopItemPack, "saleItemId", delegate(uint saleItemId)
				{
					DataParser.parse(shopItemPack, "buyCount", delegate(uint buyCount)
					{
						_shopSaleItemBuyCounts.Add(saleItemId, buyCount);
					});
				});
			}
		});

		DataParser.parse(data, "chargeMoney", delegate(Dictionary<string, object> chargeMoney)
		{
			_chargeMoney.deserializeServerSave(chargeMoney);
		});

		DataParser.parse(data, "bridgeTransId", delegate(uint bridgeTransId)
		{
			_bridgeTransId = bridgeTransId;
		});

		DataParser.parse(data, "publicKey", delegate(string publicKey)
		{
			_publicKey = publicKey;
		});


		// The start date arrives as a string and is converted by TimeManager, then compared in
		// isEnabledMedalReceive.
		DataParser.parse(data, "medalReceiveStartDate", delegate(string medalReceiveStartDate)
		{
			_medalReceiveStartDate = TimeManager.getInstance().parse(medalReceiveStartDate);
		});

		DataParser.parse(data, "collabo", delegate(Dictionary<string, object> collabo)
		{
			_collabo.deserializeServerSave(collabo);
		});

		// Receives the whole response dictionary rather than a sub-dictionary, unlike chargeMoney
		// and collabo.
		_playerTutorialState.deserializeServerSave(data);
	}

	public void invalidationBridgeTransId()
	{
		_bridgeTransId = 0;
	}

	/// <summary>
	/// Cards, items, money, stone and shop counts are not written by this method; they are refilled
	/// from the server. Dictionary keys are ids turned into strings, which deserializeLocalSave
	/// turns back into uint.
	/// </summary>
	public override void serializeLocalSave(Dictionary<string, object> dstData)
	{
		base.serializeLocalSave(dstData);

		dstData["currentCharacterId"] = _currentCharacterId;

		Dictionary<string, object> saveSerieses = new Dictionary<string, object>();
		foreach(LostSeries series in _serieses.Values)
		{
			string key = series.m.seriesId.ToString();
			LocalSaveDataManager.serializeChild(saveSerieses, key, series);
		}
		dstData["serieses"] = saveSerieses;

		Dictionary<string, object> saveLosts = new Dictionary<string, object>();
		foreach(Lost lost in _losts.Values)
		{
			string key = lost.m.lostId.ToString();
			LocalSaveDataManager.serializeChild(saveLosts, key, lost);
		}
		dstData["losts"] = saveLosts;

		dstData["bridgeTransId"] = _bridgeTransId;
		dstData["productId"] = _productId;

		LocalSaveDataManager.serializeChild(dstData, "tutorialState", _playerTutorialState);
		LocalSaveDataManager.serializeChild(dstData, "uiState", _playerUIState);
		LocalSaveDataManager.serializeChild(dstData, "lostStoryState", _playerStoryState);

		dstData["totalDamage"] = this._totalDamage;
		dstData["totalDungeonGoal"] = this._totalDungeonGoal;
		dstData["totalGameOver"] = this._totalGameOver;
		dstData["totalGetAvatar"] = this._totalGetAvatar;
		dstData["totalLockedTreasureTry"] = this._totalLockedTreasureTry;

		// The uint ids are boxed into a List<object> so the save dictionary holds only generic
		// objects.
		List<object> saveDungeonIDList = new List<object>();
		this._challengedDungeonIDList.ForEach( delegate( uint saveDungeonID ) {
			saveDungeonIDList.Add( saveDungeonID );
		});
		dstData["challengedDungeonIDList"] = saveDungeonIDList;

		Dictionary<string, object> saveGifts = new Dictionary<string, object>();
		foreach(Gift gift in _gifts.Values)
		{
			string key = gift.giftId.ToString();
			LocalSaveDataManager.serializeChild(saveGifts, key, gift);
		}
		dstData["gifts"] = saveGifts;

		LocalSaveDataManager.serializeChild(dstData, "dungeonInfo", _dungeonInfo);
	}

	/// <summary>
	/// Restores client-side state on top of what is already loaded. The current character id
	/// triggers refleshCards, so init must already have created the characters. Gifts are only
	/// restored for ids already in _gifts.
	/// </summary>
	public override void deserializeLocalSave(Dictionary<string, object> srcData)
	{
		base.deserializeLocalSave(srcData);
		var dm = DataManager.getInstance();

		DataParser.parse(srcData, "currentCharacterId", delegate(uint curCharaId)
		{
			// 0xFFFFFFFF is rejected by the assert; any other id of 5 or more fails later in
			// getPlayerCharacter when refleshCards runs.
			Sys.assert(curCharaId != 0xFFFFFFFF, "currentCharacterId is invalid. id : " + curCharaId);
			_currentCharacterId = curCharaId;
			refleshCards();
		});

		DataParser.parse(srcData, "serieses", delegate(Dictionary<string, object> saveSerieses) 
		{
			System.IConvertible iConvert;
			foreach(var pair in saveSerieses)
			{
				// Keys are stored as strings, so each is converted back to uint through
				// IConvertible; a non-numeric key throws here.
				iConvert = pair.Key;
				uint seriesId = (uint)iConvert.ToType(typeof(uint), null);

				if(_serieses.ContainsKey(seriesId) == false)
				{
					MasterSeries ms = dm.masterLost.getSeries(seriesId);
					_serieses.Add(seriesId, new LostSeries(ms));
				}
				Dictionary<string, object> saveSeries = (Dictionary<string, object>)pair.Value;
				getLostSeries(seriesId).deserializeLocalSave(saveSeries);
			}
		});

		DataParser.parse(srcData, "losts", delegate(Dictionary<string, object> saveLosts) 
		{
			System.IConvertible iConvert;
			foreach(var pair in saveLosts)
			{
				iConvert = pair.Key;
				uint lostId = (uint)iConvert.ToType(typeof(uint), null);

				if(_losts.ContainsKey(lostId) == false)
				{
					MasterSeriesLost msl = dm.masterLost.getLost(lostId);
					_losts.Add(lostId, new Lost(msl));
				}
				Dictionary<string, object> saveLost = (Dictionary<string, object>)pair.Value;
				getLost(lostId).deserializeLocalSave(saveLost);
			}
		});

		DataParser.parse(srcData, "bridgeTransId", delegate(uint bridgeTransId)
		{
			_bridgeTransId = bridgeTransId;
		});

		DataParser.parse(srcData, "productId", delegate(string productId)
		{
			_productId = productId;
		});

		DataParser.parse(srcData, "tutorialState", delegate(Dictionary<string, object> tutorialState)
		{
			_playerTutorialState.deserializeLocalSave(tutorialState);
		});

		DataParser.parse(srcData, "uiState", delegate(Dictionary<string, object> uiState)
		{
			_playerUIState.deserializeLocalSave(uiState);
		});

		DataParser.parse(srcData, "lostStoryState", delegate(Dictionary<string, object> storyState)
		{
			_playerStoryState.deserializeLocalSave(storyState);
		});

		DataParser.parse(srcData, "totalDamage", delegate(uint totalDamage)
		{
			this._totalDamage = totalDamage;
		});

		DataParser.parse(srcData, "totalDungeonGoal", delegate(uint totalDungeonGoal)
		{
			this._totalDungeonGoal = totalDungeonGoal;
		});

		DataParser.parse(srcData, "totalGameOver", delegate(uint totalGameOver)
		{
			this._totalGameOver = totalGameOver;
		});

		DataParser.parse(srcData, "totalGetAvatar", delegate(uint totalGetAvatar)
		{
			this._totalGetAvatar = totalGetAvatar;
		});

		DataParser.parse(srcData, "totalLockedTreasureTry", delegate(uint totalLockedTreasureTry)
		{
			this._totalLockedTreasureTry = totalLockedTreasureTry;
		});

		// Cleared before parsing, so a save without "challengedDungeonIDList" leaves the list
		// empty instead of keeping older entries.
		_challengedDungeonIDList.Clear();
		DataParser.parseList(srcData, "challengedDungeonIDList", null,
			 delegate(int i, uint saveDungeonID ) {
				_challengedDungeonIDList.Add( saveDungeonID );
			}, null);

		DataParser.parse(srcData, "gifts", delegate(Dictionary<string, object> gifts)
		{
			System.IConvertible iConvert;
			foreach(var pair in gifts)
			{
				iConvert = pair.Key;
				uint giftId = (uint)iConvert.ToType(typeof(uint), null);

				// Local data only adds to gifts the server has already supplied; a saved gift id
				// that is unknown now is skipped.
				if(_gifts.ContainsKey(giftId) == false)
				{
					continue;
				}
				Dictionary<string, object> gift = (Dictionary<string, object>)pair.Value;
				getGift(giftId).deserializeLocalSave(gift);
			}
		});

		DataParser.parse(srcData, "dungeonInfo", delegate(Dictionary<string, object> saveDungeonInfo)
		{
			_dungeonInfo.deserializeLocalSave(saveDungeonInfo);
		});
	}

	/// <summary>
	/// Queued in this order: the first task clears the bridge transaction id and product id, and
	/// the LocalSaveTask that follows writes those cleared values to the local save.
	/// </summary>
	public void addBillingFinishTask(TaskQueue taskQ)
	{
		taskQ.add(new Task(delegate()
		{
			invalidationBridgeTransId();
			_productId = string.Empty;
			return;
		}));

		taskQ.add(new LocalSaveTask());
	}

	/// <summary>
	/// Replaces the key with spaces of the same length, for example a 4-character key becomes "
	/// "; a null or empty key is left as it is.
	/// </summary>
	public void destroyPublicKey()
	{
		if(string.IsNullOrEmpty(_publicKey))
		{
			return;
		}
		_publicKey = string.Empty.PadLeft(_publicKey.Length, ' ');
	}

	public Card getCard(uint uid)
	{
		Sys.assert(_cards.ContainsKey(uid), "unknown uid. " + uid);
		return (Card)_cards[uid];
	}

	/// <summary>
	/// Walks every enabled PlayerCharacter and its decks 0 to 3, and skips a deck when
	/// includeCheck(characterId, deckId) returns false. A uid is added once even if several decks
	/// share it: a card with uid 7 in deck 0 and deck 2 appears once, at the position of its first
	/// sighting. With no filter, every deck is included.
	/// </summary>
	public List<uint> getAllDeckCardUids(System.Func<uint, int, bool> includeCheck = null)
	{
		List<uint> cardUids = new List<uint>();
		if(includeCheck == null)
		{
			includeCheck = delegate(uint characterId, int deckId)
			{
				return true;
			};
		}
		foreach(AbstractCharacter chara in getEnableCharacters())
		{
			PlayerCharacter pChara = chara as PlayerCharacter;
			if(pChara == null)
			{
				continue;
			}
			uint currentCharaId = pChara.characterId;
			for(int deckId = 0; deckId < 4; ++deckId)
			{
				if(includeCheck(currentCharaId, deckId) == false)
				{
					continue;
				}

				Deck deck = pChara.getDeck(deckId);

				foreach(PossessionCard card in deck.getAllCards())
				{
					uint cardUid = card.data.uid;
					if(cardUids.Contains(cardUid))
					{
						continue;
					}
					cardUids.Add(cardUid);
				}
			}
		}
		return cardUids;
	}

	public Card getUniqueCard(uint cardId)
	{
		Sys.assert(_uniqueCards.ContainsKey(cardId), "unknown cardId. " + cardId);
		return (Card)_uniqueCards[cardId];
	}

	/// <summary>
	/// Passes the uid on unchanged as the card id key of _uniqueCards.
	/// </summary>
	public Card getUniqueCardByUid(uint uid)
	{
		return getUniqueCard(uid);
	}

	public bool isUniqueCard(uint cardId)
	{
		return _uniqueCards.ContainsKey(cardId);
	}

	public bool isUniqueCardByUid(uint uid)
	{
		return isUniqueCard(uid);
	}

	public bool isExistCard(uint uid)
	{
		return _cards.ContainsKey(uid);
	}

	public bool isExistItem(uint itemId)
	{
		return _items.ContainsKey(itemId);
	}

	/// <summary>
	/// Returns null for an unknown id, whereas getCard asserts on an unknown uid.
	/// </summary>
	public AbstractItem getItem(uint itemId)
	{
		if(_items.ContainsKey(itemId))
		{
			return (AbstractItem)_items[itemId];
		}
		return null;
	}

	public uint getItemCnt(uint itemId)
	{
		if(_items.ContainsKey(itemId))
		{
			AbstractItem ai = (AbstractItem)_items[itemId];
			return ai.count;
		}
		return 0;
	}

	/// <summary>
	/// Builds a fresh item from the master table whose count is the permanent count plus the
	/// character's temporary count. For example, 3 held and 2 temporary give a returned item with
	/// count 5. Changing the result changes neither store.
	/// </summary>
	public AbstractItem getItemWithTemp(uint itemId, uint characterId)
	{
		PlayerCharacter pChara = getPlayerCharacter(characterId);
		MasterItem mi = DataManager.getInstance().masterItem.get(itemId);

		AbstractItem cloneItem = ItemFactory.create(mi);
		uint count = 0;
		if(_items.ContainsKey(itemId))
		{
			AbstractItem ai = (AbstractItem)_items[itemId];
			count += ai.count;
		}
		if(pChara.isExistTempItem(itemId))
		{
			AbstractItem ai = pChara.getTempItem(itemId);
			count += ai.count;
		}
		cloneItem.add(count);

		return cloneItem;
	}

	public AbstractItem getItemCurrentCharacter(uint itemId)
	{
		return getItemWithTemp(itemId, _currentCharacterId);
	}

	public Dictionary<uint, AbstractItem> getItems()
	{
		return _items.ToDictionary<uint, AbstractItem>();
	}

	/// <summary>
	/// Permanent items are copied into fresh objects. A temporary item whose id also exists
	/// permanently is added onto that copy. A temporary-only item is inserted as the character's
	/// own object, so changing its count changes the temporary holding.
	/// </summary>
	public Dictionary<uint, AbstractItem> getItemsWithTemp(uint characterId)
	{
		PlayerCharacter pChara = getPlayerCharacter(characterId);

		Dictionary<uint, AbstractItem> itemsWithTemp = new Dictionary<uint, AbstractItem>();
		Dictionary<uint, AbstractItem> posItems = _items.ToDictionary<uint, AbstractItem>();
		MasterItemDriver mi = DataManager.getInstance().masterItem;
		foreach(KeyValuePair<uint, AbstractItem> pair in posItems)
		{
			AbstractItem posItem = ItemFactory.create(mi.get(pair.Key));
			posItem.add(pair.Value.count);
			itemsWithTemp.Add(pair.Key, posItem);
		}

		Dictionary<uint, AbstractItem> tempItems = pChara.getTempItems();
		foreach(KeyValuePair<uint, AbstractItem> pair in tempItems)
		{
			if(itemsWithTemp.ContainsKey(pair.Key))
			{
				itemsWithTemp[pair.Key].add(pair.Value.count);
			}
			else
			{
				itemsWithTemp.Add(pair.Key, pair.Value);
			}
		}

		return itemsWithTemp;
	}

	public Dictionary<uint, AbstractItem> getItemsCurrentCharacter()
	{
		return getItemsWithTemp(_currentCharacterId);
	}

	/// <summary>
	/// Only items with count above 0 and the requested effect type are kept, and every result is a
	/// fresh object. For example, 1 held and 2 temporary of a matching id give one entry with count
	/// 3.
	/// </summary>
	public Dictionary<uint, AbstractItem> getItemsWithTempByEffectType(uint characterId, MasterItem.EFFECT_TYPE effectType)
	{
		Dictionary<uint, AbstractItem> itemsWithTemp = new Dictionary<uint, AbstractItem>();
		PlayerCharacter pChara = getPlayerCharacter(characterId);

		System.Action<Dictionary<uint, AbstractItem>> func = delegate(Dictionary<uint, AbstractItem> dict) 
		{
			foreach(KeyValuePair<uint, AbstractItem> pair in dict)
			{
				AbstractItem item = pair.Value;
				if(item.count <= 0)
				{
					continue;
				}
				MasterItem mi = item.m;
				uint itemId = mi.itemId;
				if(mi.effectType != effectType)
				{
					continue;
				}
				if(itemsWithTemp.ContainsKey(itemId) == false)
				{
					itemsWithTemp.Add(itemId, ItemFactory.create(mi));
				}
				itemsWithTemp[itemId].add(item.count);
			}
		};

		func(_items.ToDictionary<uint, AbstractItem>());
		func(pChara.getTempItems());

		return itemsWithTemp;
	}

	public Dictionary<uint, AbstractItem> getItemsCurrentCharacterByEffectType(MasterItem.EFFECT_TYPE effectType)
	{
		return getItemsWithTempByEffectType(_currentCharacterId, effectType);
	}

	/// <summary>
	/// Plain uint addition with no upper bound check.
	/// </summary>
	public void addMoney(uint amount)
	{
		_money += amount;
	}

	public void addStone(uint amount)
	{
		_stone += amount;
	}

	public uint getMoney()
	{
		return _money;
	}

	public void setMoney(uint money)
	{
		_money = money;
	}

	public uint getStone()
	{
		return _stone;
	}

	/// <summary>
	/// The first add of an id creates its item from the master table. Adding a master medal with
	/// count above 0 sets the primary ranking from effectParams[2], while the server path reads
	/// ItemMasterMedal.effectRankingId instead.
	/// </summary>
	public void addItem(uint itemId, uint count)
	{
		if(
			_items.ContainsKey(itemId) == false)
			{
				_items.Add(
					itemId,
					ItemFactory.create(DataManager.getInstance().masterItem.get(itemId)));
			}

		AbstractItem item = _items[itemId] as AbstractItem;
		item.add(count);

		switch(item.m.effectType)
		{
		case MasterItem.EFFECT_TYPE.MASTER_MEDAL:
			if(item.count > 0)
			{
				_primaryRankingId = (uint)item.m.effectParams[2];
			}
			break;
		}
	}

	public void removeItem(uint itemId)
	{
		if(_items.ContainsKey(itemId))
		{
			_items.Remove(itemId);
		}
	}

	/// <summary>
	/// The temporary stock is used before the permanent one. For example, with 2 temporary and a
	/// request for 5, the temporary item is emptied and removed and 3 are taken from the permanent
	/// item. If no permanent item exists, the remainder is simply not taken. A permanent item that
	/// reaches 0 is removed, and for a master medal the primary ranking is reset.
	/// </summary>
	public void subItem(uint itemId, uint count, uint characterId)
	{
		PlayerCharacter pChara = getPlayerCharacter(characterId);
		if(pChara.isExistTempItem(itemId))
		{
			AbstractItem ai = pChara.getTempItem(itemId);
			if(ai.count >= count)
			{
				ai.sub(count);
				return;
			}
			count -= ai.count;
			ai.sub(ai.count);
			pChara.removeTempItem(ai.m.itemId);
		}
		AbstractItem item = getItem(itemId);
		if(item == null)
		{
			return;
		}
		item.sub(count);
		if(item.count <= 0)
		{
			removeItem(itemId);
		}

		switch(item.m.effectType)
		{
		case MasterItem.EFFECT_TYPE.MASTER_MEDAL:
			if(item.count <= 0)
			{
				_primaryRankingId = 0;
			}
			break;
		}
	}

	public void subItemCurrentCharacter(uint itemId, uint count)
	{
		subItem(itemId, count, _currentCharacterId);
	}

	/// <summary>
	/// Returns false and leaves the balance unchanged when it is too low, so the balance never
	/// wraps below zero here.
	/// </summary>
	public bool subMoney(uint amount)
	{
		if(_money < amount)
		{
			return false;
		}
		_money -= amount;
		return true;
	}

	public bool subStone(uint amount)
	{
		if(_stone < amount)
		{
			return false;
		}
		_stone -= amount;
		return true;
	}

	public PlayerCharacter getPlayerCharacter(uint characterId)
	{
		// The assert checks against the array built by init, whose valid ids are 0 to 4.
		Sys.assert((characterId < _characters.Length), "Out of index. characterId = " + characterId);
		return (PlayerCharacter)_characters[characterId];
	}

	public PlayerCharacter getCurrentPlayerCharacter()
	{
		return this.getPlayerCharacter (this._currentCharacterId);
	}

	/// <summary>
	/// Returns false rather than asserting when the id is out of range, and otherwise reports the
	/// character's enabled flag.
	/// </summary>
	public bool isExistsCurrentCharacter()
	{
		if(_currentCharacterId >= _characters.Length)
		{
			return false;
		}
		return this.getCharacter(_currentCharacterId).enabled;
	}

	public void setCurrentCharacterId(uint characterId)
	{
		Sys.assert((characterId < 5), "Out of index. characterId = " + characterId);

		_currentCharacterId = characterId;
		refleshCards();
	}

	/// <summary>
	/// Registered as each card's class-type callback in deserializeServerSave, so cards read the
	/// current character's avatar class at the time they refresh.
	/// </summary>
	public uint getCurrentCharacterClassTypeId()
	{
		return getCurrentPlayerCharacter().avatar.classInfo.type;
	}

	/// <summary>
	/// Refreshes permanent cards and the current character's temporary cards; the temporary cards
	/// of other characters are not touched.
	/// </summary>
	public void refleshCards()
	{
		foreach(Card card in _cards.Values)
		{
			card.reflesh();
		}
		getCurrentPlayerCharacter().getTempCards().ForEach(delegate(Card card)
		{
			card.reflesh();
		});
	}

	/// <summary>
	/// The class is looked up by id, grade and pattern, and the hat and body come from that class's
	/// costume ids, so they always match the chosen class. Cards are refreshed afterwards because
	/// the class type may have changed.
	/// </summary>
	public void setCostume(PossessionClass classInfo, uint characterId)
	{
		PlayerCharacter pChara = this.getPlayerCharacter(characterId);
		MasterAvatarDriver ma = DataManager.getInstance().masterAvatar;
		pChara.avatar.classInfo = ma.getClass(classInfo.classId, classInfo.grade, classInfo.pattern);
		pChara.avatar.hat = ma.getCosHead(pChara.avatar.classInfo.costumeHeadId);
		pChara.avatar.body = ma.getCosBody(pChara.avatar.classInfo.costumeBodyId);
		pChara.avatar.classRank = classInfo.rank;
		pChara.avatar.classSeason = classInfo.season;
		refleshCards();
	}

	public Gift getGift(uint giftId)
	{
		Sys.assert(_gifts.ContainsKey(giftId), "Gift id is invalid. id = " + giftId);
		return _gifts[giftId] as Gift;
	}

	public List<Gift> getGifts()
	{
		List<Gift> list = new List<Gift>();
		foreach(Gift gift in _gifts.Values)
		{
			list.Add(gift);
		}
		return list;
	}

	public void addGifts(params Gift[] gifts)
	{
		foreach(Gift gift in gifts)
		{
			Sys.assert(_gifts.ContainsKey(gift.giftId) == false, "Gift id is already used. id = " + gift.giftId);
			_gifts.Add(gift.giftId, gift);
		}
	}

	public void removeGifts(params Gift[] gifts)
	{
		foreach(Gift gift in gifts)
		{
			if(_gifts.ContainsKey(gift.giftId) == false)
			{
				continue;
			}
			_gifts.Remove(gift.giftId);
		}
	}

	public bool isExistShopSaleItemBuyCount(uint saleItemId)
	{
		return _shopSaleItemBuyCounts.ContainsKey(saleItemId);
	}

	/// <summary>
	/// Asserts on an unknown id, so callers check isExistShopSaleItemBuyCount first.
	/// </summary>
	public uint getShopSaleItemBuyCount(uint saleItemId)
	{
		Sys.assert(_shopSaleItemBuyCounts.ContainsKey(saleItemId), 
						"unknown saleItemId. " + saleItemId);
		return _shopSaleItemBuyCounts[saleItemId];
	}

	public Dictionary<uint, uint> getShopSaleItemBuyCounts()
	{
		// Returns the live dictionary, which the next server response clears and refills.
		return _shopSaleItemBuyCounts;
	}

	public List<AbstractItem> getPossessionItemsByEffectType(MasterItem.EFFECT_TYPE effectType)
	{
		List<AbstractItem> items = new List<AbstractItem>();
		foreach(AbstractItem item in _items.Values)
		{
			if(item.m.effectType != effectType)
			{
				continue;
			}
			if(item.count <= 0)
			{
				continue;
			}
			items.Add(item);
		}
		return items;
	}

	/// <summary>
	/// Returns the first master medal with count above 0 in Hashtable enumeration order, or null
	/// when none is held.
	/// </summary>
	public ItemMasterMedal getPossessionMasterMedal()
	{
		foreach(AbstractItem item in _items.Values)
		{
			if(item.m.effectType != MasterItem.EFFECT_TYPE.MASTER_MEDAL)
			{
				continue;
			}
			if(item.count <= 0)
			{
				continue;
			}
			return (ItemMasterMedal)item;
		}
		return null;
	}

	public bool haveMasterMedal()
	{
		return (getPossessionMasterMedal() != null);
	}

	public bool isExistLost(uint lostId)
	{
		return _losts.ContainsKey(lostId);
	}

	public Lost getLost(uint lostId)
	{
		if(_losts.ContainsKey(lostId))
		{
			return (Lost)_losts[lostId];
		}
		return null;
	}

	/// <summary>
	/// Same merge as getItemWithTemp: a new Lost whose count is the permanent count plus the
	/// character's temporary count.
	/// </summary>
	public Lost getLostWithTemp(uint lostId, uint characterId)
	{
		PlayerCharacter pChara = getPlayerCharacter(characterId);
		MasterSeriesLost msl = DataManager.getInstance().masterLost.getLost(lostId);

		Lost cloneLost = new Lost(msl);
		uint count = 0;
		if(_losts.ContainsKey(lostId))
		{
			Lost l = (Lost)_losts[lostId];
			count += l.count;
		}
		if(pChara.isExistTempLost(lostId))
		{
			Lost l = pChara.getTempLost(lostId);
			count += l.count;
		}
		cloneLost.add(count);

		return cloneLost;
	}

	public Lost getLostCurrentCharacter(uint lostId)
	{
		return getLostWithTemp(lostId, _currentCharacterId);
	}

	public Dictionary<uint, Lost> getLosts()
	{
		return _losts.ToDictionary<uint, Lost>();
	}

	/// <summary>
	/// Filters the losts by the series id of their master entry; the values are the stored Lost
	/// objects, not copies.
	/// </summary>
	public Dictionary<uint, Lost> getLosts(uint seriesId)
	{
		Dictionary<uint, Lost> lostsInSeries = new Dictionary<uint, Lost>();
		foreach(KeyValuePair<uint, Lost> pair in getLosts())
		{
			if(pair.Value.m.seriesId != seriesId)
			{
				continue;
			}
			lostsInSeries.Add(pair.Key, pair.Value);
		}
		return lostsInSeries;
	}

	/// <summary>
	/// Permanent losts are copied, and temporary-only losts are inserted as the character's own
	/// objects, matching getItemsWithTemp.
	/// </summary>
	public Dictionary<uint, Lost> getLostsWithTemp(uint characterId)
	{
		PlayerCharacter pChara = getPlayerCharacter(characterId);

		Dictionary<uint, Lost> lostsWithTemp = new Dictionary<uint, Lost>();
		Dictionary<uint, Lost> posLosts = _losts.ToDictionary<uint, Lost>();
		MasterLostDriver msl = DataManager.getInstance().masterLost;
		foreach(KeyValuePair<uint, Lost> pair in posLosts)
		{
			Lost posLost = new Lost(msl.getLost(pair.Key));
			posLost.add(pair.Value.count);
			lostsWithTemp.Add(pair.Key, posLost);
		}

		Dictionary<uint, Lost> tempLosts = pChara.getTempLosts();
		foreach(KeyValuePair<uint, Lost> pair in tempLosts)
		{
			if(lostsWithTemp.ContainsKey(pair.Key))
			{
				lostsWithTemp[pair.Key].add(pair.Value.count);
			}
			else
			{
				lostsWithTemp.Add(pair.Key, pair.Value);
			}
		}

		return lostsWithTemp;
	}

	public Dictionary<uint, Lost> getLostsCurrentCharacter()
	{
		return getLostsWithTemp(_currentCharacterId);
	}

	/// <summary>
	/// The first add of an id creates the Lost from the master table; later adds only raise its
	/// count.
	/// </summary>
	public void addLost(uint lostId, uint count)
	{
		if(_losts.ContainsKey(lostId) == false)
		{
			_losts.Add(lostId, new Lost(DataManager.getInstance().masterLost.getLost(lostId)));
		}
		Lost lost = _losts[lostId] as Lost;
		lost.add(count);
	}

	public void removeLost(uint lostId)
	{
		if(_losts.ContainsKey(lostId))
		{
			_losts.Remove(lostId);
		}
	}

	/// <summary>
	/// Divides the owned losts in the dungeon's series by all master losts in them. For example,
	/// series A has 10 master losts and B has 5; owning 3 from A and none from B gives 3 / 15 =
	/// 0.2. Any entry in _losts counts, whatever its count, and the result is 0 when either total
	/// is 0.
	/// </summary>
	public float getLostRate(uint dungeonId)
	{
		float rate = 0.0f;
		uint[] seriesIds = DataManager.getInstance().masterDungeon.get(dungeonId).seriesIds;
		int totalCount = 0;
		int currentTotalCount = 0;
		foreach(uint seriesId in seriesIds)
		{
			List<MasterSeriesLost> listLostInSeries = DataManager.getInstance().masterLost.getLostWithSeries(seriesId);
			totalCount += listLostInSeries.Count;

			Dictionary<uint, Lost> lostsInSeries = this.getLosts(seriesId);
			currentTotalCount += lostsInSeries.Count;
		}
		if(totalCount > 0 && currentTotalCount > 0)
		{
			rate = (float)currentTotalCount / (float)totalCount;
		}
		return rate;
	}

	public bool isExistLostSeries(uint seriesId)
	{
		return _serieses.ContainsKey(seriesId);
	}

	public LostSeries getLostSeries(uint seriesId)
	{
		Sys.assert(isExistLostSeries(seriesId), "unknown seriesId. " + seriesId);
		return (LostSeries)_serieses[seriesId];
	}

	public Dictionary<uint, LostSeries> getLostSerieses()
	{
		return _serieses.ToDictionary<uint, LostSeries>();
	}

	/// <summary>
	/// Returns the first series in dungeon order that is not completed; a series not yet in
	/// _serieses counts as not completed. Returns 0 when every series is completed.
	/// </summary>
	public uint getCurrentLostSeriesId(uint dungeonId)
	{
		uint[] seriesIds = DataManager.getInstance().masterDungeon.get(dungeonId).seriesIds;
		foreach(uint seriesId in seriesIds)
		{
			if(isExistLostSeries(seriesId) && getLostSeries(seriesId).isCompleted)
			{
				continue;
			}
			return seriesId;
		}
		return 0;
	}

	public void upCompleteViewedFlag(uint seriesId)
	{
		Sys.assert(isExistLostSeries(seriesId), "unknown seriesId. " + seriesId);
		LostSeries series = (LostSeries)_serieses[seriesId];
		series.upCompleteViewedFlag();
	}

	/// <summary>
	/// Clears the new flag on every owned lost whose master series matches, not only on the series
	/// object.
	/// </summary>
	public void dropLostAllNewFlag(uint seriesId)
	{
		Sys.assert(isExistLostSeries(seriesId), "unknown seriesId. " + seriesId);
		foreach(Lost lost in _losts.Values)
		{
			if(lost.m.seriesId != seriesId)
			{
				continue;
			}
			lost.dropNewFlag();
		}
	}

	/// <summary>
	/// Checks only the series getCurrentLostSeriesId picks, and clears its new flag when found, so
	/// a second call for the same dungeon returns false. getLostSeries asserts when that series is
	/// not yet in _serieses.
	/// </summary>
	public bool isExistNewSeries(uint dungeonId)
	{
		var dm = DataManager.getInstance();
		uint[] seriesIds = dm.masterDungeon.get(dungeonId).seriesIds;

		var curSeriesId = getCurrentLostSeriesId(dungeonId);
		var isExistNewSeries = false;
		foreach(uint seriesId in seriesIds)
		{
			if(seriesId != curSeriesId)
			{
				continue;
			}

			var series = getLostSeries(seriesId);
			if(series == null)
			{
				continue;
			}
			if(series.isNew == false)
			{
				continue;
			}

			isExistNewSeries = true;
			series.dropNewFlag();
			break;
		}

		return isExistNewSeries;
	}

	/// <summary>
	/// Plain uint addition; the total is saved by serializeLocalSave and restored by
	/// deserializeLocalSave.
	/// </summary>
	public void addTotalDamage(uint damage)
	{
		this._totalDamage += damage;
	}

	public void countUpTotalGameOver()
	{
		this._totalGameOver ++;
	}

	public void countUpTotalLockedTreasureTry()
	{
		this._totalLockedTreasureTry ++;
	}

	public void countUpTotalGetAvatar()
	{
		this._totalGetAvatar ++;
	}

	public void countUpTotalDungeonGoal()
	{
		this._totalDungeonGoal ++;
	}
	
	/// <summary>
	/// Keeps _challengedDungeonIDList free of duplicates, which its restore in deserializeLocalSave
	/// does not check again.
	/// </summary>
	public void addChallengedDungeonID( uint dungeonId )
	{
		// すでにリストに含んでいるなら何もせず終了
		if( this._challengedDungeonIDList.Contains( dungeonId ) ) return;

		this._challengedDungeonIDList.Add( dungeonId );
	}
}
