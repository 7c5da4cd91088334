/*
 * Holds the cards of one deck in two indexes kept in step: a map by card UID and a list per card
 * type, both changed only through addCard, removeCard and clearCards. deserializeServerSave
 * rebuilds the deck from saved UIDs by looking each one up in the local player's cards. During
 * play, throwCard can mark a card as used and then reorders its type list by remaining reload
 * wait, while the recover and clear methods lower those waits. The filtering getters select cards
 * by reload state, and the size limit is read from the constructor's callback at every add.
 */
using System;
using System.Collections.Generic;


public class Deck : AbstractData, IServerSaveData
{
	//=========================================================================
	//	定数
	//=========================================================================
	public const int DECK_NAME_CHARACTER_MAX = 10;


	//=========================================================================
	//	変数
	//=========================================================================
	private string _name;

	/// <summary>
	/// Index by UID; Dictionary.Add throws on a UID already present, so each card is held once.
	/// </summary>
	private Dictionary<uint, PossessionCard> _cards = new Dictionary<uint, PossessionCard>();
	/// <summary>
	/// One list per card type, ordered by throwCard and shuffleCards; the constructor creates a
	/// list for every enum value.
	/// </summary>
	private Dictionary<MasterCard.TYPE, List<PossessionCard>> _typeCards = new Dictionary<MasterCard.TYPE, List<PossessionCard>>();

	/// <summary>
	/// Called on each addCard rather than stored as a number, so the limit can change over the
	/// deck's life.
	/// </summary>
	private Func<int> _getDeckCardMax;


	//=========================================================================
	//	実装
	//=========================================================================
	public Deck(Func<int> getDeckCardMax)
	{
		_getDeckCardMax = getDeckCardMax;
		// Creating every key up front lets getCards, isExistCard and addCard index _typeCards
		// without checking for a missing type.
		foreach (MasterCard.TYPE type in Enum.GetValues(typeof(MasterCard.TYPE)))
		{
			_typeCards.Add(type, new List<PossessionCard>());
		}

	}

	// 名称
	public string name
	{
		get { return _name; }
		set { _name = value; }
	}

	// 所持カード数
	public int cardCount
	{
		get
		{
			int count = 0;
			// Sums the per-type lists, which equals _cards.Count as long as both indexes are
			// changed together.
			foreach (MasterCard.TYPE type in EnumExtension.Values<MasterCard.TYPE>())
			{
				count += getCards(type).Count;
			}
			return count;
		}
	}

	// サーバーセーブデータの解析
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		// The local player supplies the Card objects that the saved UIDs refer to.
		Player player = dm.player.getMine();
		DataParser.parse<string>(data, "name", (name) => _name = name);
		DataParser.parse<List<object>>(data, "cards", (uids) =>
		{
			// The saved list replaces the deck's contents rather than adding to them.
			clearCards();
			foreach(string uidStr in uids)
			{
				// Each entry must be a numeric UID string; uint.Parse throws on anything else.
				uint uid = uint.Parse(uidStr);
				// Normal owned cards are tried first and marked DECK, then unique cards marked
				// CLASS; a UID matching neither is skipped without error.
				if (player.isExistCard(uid))
				{
					Card card = player.getCard(uid);
					PossessionCard posCard = new PossessionCard(card, PossessionCard.TYPE.DECK);
					addCard(posCard);
				}
				else if (player.isUniqueCardByUid(uid))
				{
					Card card = player.getUniqueCardByUid(uid);
					PossessionCard posCard = new PossessionCard(card, PossessionCard.TYPE.CLASS);
					addCard(posCard);
				}
			}
		});
	}

	// 指定UIDのカードを所有しているか
	public bool isExistCard(uint uid)
	{
		return _cards.ContainsKey(uid);
	}

	// 指定タイプのカードを所有しているか
	public bool isExistCard(MasterCard.TYPE type)
	{
		// True when at least one card of this type is in the deck, whatever its reload state.
		return _typeCards[type].Count > 0;
	}

	// 指定UIDのカードを取得
	public PossessionCard getCard(uint uid)
	{
		Sys.assert(_cards.ContainsKey(uid), "unknown card uid. " + uid);
		return _cards[uid];
	}

	// カードを追加
	public void addCard(PossessionCard card)
	{
		// Checks the limit before adding, e.g. with a limit of 20 the 21st add fails the assert.
		Sys.assert(_cards.Count < _getDeckCardMax(), "card count over.");
		_cards.Add(card.data.uid, card);
		// Keeps the type list in step with the UID map so counts by type and by UID agree.
		_typeCards[card.data.m.type].Add(card);
	}

	// カードを削除
	public void removeCard(PossessionCard card)
	{
		_cards.Remove(card.data.uid);
		// A card not in the deck leaves both indexes unchanged, since both Remove calls just
		// return false.
		_typeCards[card.data.m.type].Remove(card);
	}
	public void clearCards()
	{
		_cards.Clear();
		foreach(List<PossessionCard> cards in _typeCards.Values)
		{
			cards.Clear();
		}
	}

	// カードを取得
	public List<PossessionCard> getCards(MasterCard.TYPE type)
	{
		// Returns a copy, so callers may add or remove entries without touching the deck, though
		// the card objects are shared.
		return new List<PossessionCard>(_typeCards[type]);
	}

	// 全てのカードを取得
	public List<PossessionCard> getAllCards()
	{
		List<PossessionCard> cards = new List<PossessionCard>();
		foreach (var card in _cards.Values)
		{
			cards.Add(card);
		}
		return cards;
	}
	

	// 指定種別のリロード中カードを取得
	public List<PossessionCard> getReloadingCards(MasterCard.TYPE type)
	{
		return getCardsMatchesConditions(
			type,
			(card) => card.isReloading);
	}

	// リロード中カードを取得
	public List<PossessionCard> getAllReloadingCards()
	{
		return getCardsMatchesConditions((card) => card.isReloading);
	}

	// 指定種別のリロード中カードにリカバーリロードを適用
	public void recoverReload(MasterCard.TYPE type, uint recoverVal = 1, List<uint> ignoreUids = null)
	{
		// The reloading list is built before any wait changes, so each card that was reloading at
		// the start is visited exactly once.
		getReloadingCards(
			type
		).ForEach(
			(card) =>
			{
				// Cards whose UID is in ignoreUids keep their wait; a null list ignores nothing.
				if (ignoreUids != null && ignoreUids.Contains(card.data.uid))
				{
					return;
				}

				card.recoverReloadWait(recoverVal);

				// 次回リロード削減がリロード時間より大きい場合、削減済み
				if (card.reloadWait <= 0)
				{
					// 効果を無効化する
					card.clearNextReloadOff();
				}
			}
		);
	}

	// 全種別のリロード中カードにリカバーリロードを適用
	public void recoverReloadAllType(uint recoverVal = 1, List<uint> ignoreUids = null)
	{
		// Runs recoverReload once per card type, so every reloading card not ignored is lowered by
		// recoverVal once.
		foreach(MasterCard.TYPE type in Enum.GetValues(typeof(MasterCard.TYPE)))
		{
			recoverReload(
				type,
				recoverVal,
				ignoreUids
			);
		}
	}

	// 全種別のリロードを終了する
	public void clearReload(List<uint> ignoreUids = null)
	{
		foreach(MasterCard.TYPE type in Enum.GetValues(typeof(MasterCard.TYPE)))
		{
			getReloadingCards(type).ForEach(
				(card) =>{
					if (ignoreUids != null && ignoreUids.Contains(card.data.uid))
					{
						return;
					}

					// Sets each reloading card's wait to 0 but leaves its nextReloadOff as it is.
					card.recoverAllReload();
				}
			);
		}
	}

	// 指定種別のリロード済みカードを取得
	public List<PossessionCard> getReloadedCards(MasterCard.TYPE type)
	{
		return getCardsMatchesConditions(
			type,
			(card) => !card.isReloading);
	}

	// リロード済みカードを取得
	public List<PossessionCard> getAllReloadedCards()
	{
		return getCardsMatchesConditions((card) => !card.isReloading);
	}

	//	指定のカードを探す
	public PossessionCard findDeckCard(Card card)
	{
		// 種別とuidでカードを検索
		List<PossessionCard> PositionCards = getCards(card.m.type);
		// Searches only the list of the card's own type, matching by UID.
		foreach (PossessionCard x in PositionCards)
		{
			if (x.data.uid == card.uid)
			{
				return x;
			}
		}
		return null;
	}

	//	指定のカードを探す
	public PossessionCard findDeckCard(uint uid)
	{

		// uidでカードを検索
		foreach (KeyValuePair<MasterCard.TYPE, List<PossessionCard>> x in _typeCards)
		{
			foreach (PossessionCard y in x.Value)
			{
				if (y.data.uid == uid)
				{
					return y;
				}
			}
		}
		return null;
	}
	//	指定のカードを捨てる
	public void throwCard(PossessionCard card, bool isUsedCard = true, bool avoidReload = false, bool isShuffle = false)
	{
		// Finds the deck's own entry from the card data, so the passed object need not be the
		// instance held here; a card not in the deck is ignored.
		PossessionCard findCard = findDeckCard(card.data);
		if (findCard == null)
		{
			return;
		}

		if (isUsedCard)
		{
			// With isShuffle set the normal use path is always taken, so avoidReload only has
			// effect when isShuffle is false.
			if (avoidReload
			&&  !isShuffle)
			{
				findCard.useAvoidReload();
			}
			else
			{
				findCard.use();
			}
		}

		// Reorders the type list by ascending wait even when isUsedCard is false, e.g. waits 3, 0,
		// 1 become 0, 1, 3.
		_typeCards[card.data.m.type].Sort((a, b) => a.reloadWait - b.reloadWait);
	}


	//カードシャッフル
	public void shuffleCards(MasterCard.TYPE type)
	{
		if (_typeCards.ContainsKey(type) == false)
		{
			return;
		}
		if (_typeCards[type] == null)
		{
			return;
		}

		// Shuffle is applied before the sort, so the list still ends ordered by ascending reload
		// wait.
		_typeCards[type].Shuffle();
		_typeCards[type].Sort((a, b) => a.reloadWait - b.reloadWait);
	}

	// 条件に一致するカード一覧を取得
	private List<PossessionCard> getCardsMatchesConditions(params Func<PossessionCard, bool>[] conditions)
	{
		List<PossessionCard> cards = new List<PossessionCard>();
		// Walks the UID map, so cards of every type are checked; a card is kept only when all
		// conditions return true, and with no conditions every card is kept.
		foreach(PossessionCard card in _cards.Values)
		{
			bool isAllowed = true;
			foreach(Func<PossessionCard, bool> condition in conditions)
			{
				if (!condition(card))
				{
					isAllowed = false;
					break;
				}
			}
			if (isAllowed)
			{
				cards.Add(card);
			}
		}

		return cards;
	}

	// 条件に一致するカード一覧を取得
	private List<PossessionCard> getCardsMatchesConditions(MasterCard.TYPE type,params Func<PossessionCard, bool>[] conditions)
	{
		List<PossessionCard> cards = new List<PossessionCard>();
		// Same rule over one type's list; returning from the lambda drops the card at its first
		// failed condition.
		_typeCards[type].ForEach(
			(card) =>
			{
				foreach (Func<PossessionCard, bool> condition in conditions)
				{
					if (!condition(card))
					{
						return;
					}
				}
				cards.Add(card);
			}
		);

		return cards;
	}
}
