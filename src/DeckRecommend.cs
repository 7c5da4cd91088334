/*
 * Builds a recommended card selection from a list of cards according to one MasterDeckRecommend
 * row. The constructor picks one of two private builders by the row's type: the category builder
 * splits maxCount among card types by their weights, and the parameter builder ranks all cards by
 * rarity or reload. Both allow at most allowedCount cards of one family, found by zeroing the last
 * digit of cardId, and then top the result up to maxCount from their sorted list. Both sort the
 * caller's list in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;


// おすすめデッキバンドル
public class DeckRecommend
{
	//=========================================================================
	//	変数
	//=========================================================================
	private AbstractDeckBuilder _deckBuilder;


	//=========================================================================
	//	実装
	//=========================================================================
	// コンストラクタ
	public DeckRecommend(MasterDeckRecommend m)
	{
		Sys.assert(m != null, "master data is null.");

		// マスターデータで分岐
		switch (m.type)
		{
			case MasterDeckRecommend.TYPE.CATEGORY:
				_deckBuilder = new DeckBuilderCategory(m);
				break;
			case MasterDeckRecommend.TYPE.PARAM:
				_deckBuilder = new DeckBuilderParam(m);
				break;
			default:
				// An unknown type leaves _deckBuilder null, which get asserts against.
				Sys.assert(false, "unknown deck build type. " + m.type);
				break;
		}
	}

	/// <summary>
	/// Read through the builder, so it also relies on a known type having been given.
	/// </summary>
	public MasterDeckRecommend m { get { return _deckBuilder.m; } }


	// おすすめカードを取得
	public List<Card> get(List<Card> cards, int maxCount)
	{
		Sys.assert(_deckBuilder != null, "deckBuilder is null.");
		return _deckBuilder.get(cards, maxCount);
	}





	//=========================================================================
	//	ビルダー
	//=========================================================================
	// 基底ビルダー
	private abstract class AbstractDeckBuilder
	{
		//=========================================================================
		//	変数
		//=========================================================================
		private MasterDeckRecommend _m;


		//=========================================================================
		//	実装
		//=========================================================================
		// コンストラクタ
		public AbstractDeckBuilder(MasterDeckRecommend m)
		{
			_m = m;
		}

		// マスターデータ
		public MasterDeckRecommend m{ get { return _m; } }

		// おすすめカードを取得
		public abstract List<Card> get(List<Card> cards, int maxCount);


		// 重みから枚数を計算
		protected int calcCount(int weight, int totalWeight, int maxCount)
		{
			// Truncates toward zero, e.g. weight 3 of total 10 with maxCount 20 gives 6, and
			// weight 1 of 3 with maxCount 10 gives 3, so quotas can sum to less than maxCount.
			return (int)(((float)weight / totalWeight) * maxCount);
		}

		// 不足分を追加
		protected void addShortfall(List<Card> dstCards, List<Card> srcCards, int maxCount)
		{
			// Fills the gap left by truncated quotas and family limits from srcCards in their
			// sorted order; this step ignores type quotas and allowedCount.
			if (dstCards.Count >= maxCount)
			{
				return;
			}

			foreach(Card card in srcCards)
			{
				if (dstCards.Count >= maxCount)
				{
					break;
				}

				// Skips cards already chosen, so the same card object is not added twice.
				if (dstCards.Contains(card))
				{
					continue;
				}

				dstCards.Add(card);
			}
		}
	}



	//=========================================================================
	//	属性別おすすめビルダー
	//=========================================================================
	private class DeckBuilderCategory : AbstractDeckBuilder
	{
		//=========================================================================
		//	実装
		//=========================================================================
		// コンストラクタ
		public DeckBuilderCategory(MasterDeckRecommend m) : base(m) { }


		// おすすめカードを取得
		public override List<Card> get(List<Card> cards, int maxCount)
		{
			// Each type's quota is its weight's share of maxCount, computed by calcCount.
			int totalWeight = m.moveWeight + m.soloWeight + m.coopWeight + m.skillWeight + m.burstWeight;
			int moveMax = calcCount(m.moveWeight, totalWeight, maxCount);
			int soloMax = calcCount(m.soloWeight, totalWeight, maxCount);
			int coopMax = calcCount(m.coopWeight, totalWeight, maxCount);
			int skillMax = calcCount(m.skillWeight, totalWeight, maxCount);
			int burstMax = calcCount(m.burstWeight, totalWeight, maxCount);

			int moveCnt = 0;
			int soloCnt = 0;
			int coopCnt = 0;
			int skillCnt = 0;
			int burstCnt = 0;
			var newCards = new List<Card>();
			var counts = new Dictionary<uint, int>();

			// One sort with two keys: rarity first, then reload among equal rarities.
			cards.Sort((a, b) => b.m.rarity.type - a.m.rarity.type != 0 ? b.m.rarity.type - a.m.rarity.type // レアリティで降順
                : (int)(a.reload - b.reload)); // リロード時間で昇順
			// Cards are taken in the sorted order, so within each type higher rarity, then shorter
			// reload, fills the quota first.
			cards.ForEach((card) =>
			{
				switch (card.m.type)
				{
					case MasterCard.TYPE.MOVE:
						moveCnt = addCard(card, newCards, moveMax, moveCnt, counts);
						break;
					case MasterCard.TYPE.SOLO:
						soloCnt = addCard(card, newCards, soloMax, soloCnt, counts);
						break;
					case MasterCard.TYPE.COOP:
						coopCnt = addCard(card, newCards, coopMax, coopCnt, counts);
						break;
					// Battle cards count against the skill or burst quota by their battle card
					// type; a battle card of any other battle type, like a card of any type not
					// listed, is not taken in this pass.
					case MasterCard.TYPE.BATTLE:
						switch ((card.m as MasterBattleCard).battleCardType)
						{
							case MasterBattleCard.BATTLE_CARD_TYPE.SKILL:
								skillCnt = addCard(card, newCards, skillMax, skillCnt, counts);
								break;
							case MasterBattleCard.BATTLE_CARD_TYPE.BURST:
								burstCnt = addCard(card, newCards, burstMax, burstCnt, counts);
								break;
						}
						break;;
				}
			});

			// Tops up to maxCount from the same sorted list without regard to type.
			addShortfall(newCards, cards, maxCount);
			return newCards;
		}

		// カードの追加を試行
		private int addCard(Card card, List<Card> dst, int typeMax, int typeCnt, Dictionary<uint, int> counts)
		{
			// Returns the type's updated count; the card is added only while its type is under
			// quota and its family is under allowedCount.
			uint cardId = card.m.cardId;

			// 同じカードはallowedCountまで
			if (typeCnt < typeMax)
			{
				// 下一桁を0に
				cardId = cardId - cardId % 10;

				// 最大許可数を超えていなければ
				if (!counts.ContainsKey(cardId))
				{
					counts.Add(cardId, 0);
				}
				// The family key is cardId with its last digit zeroed, e.g. 1234 and 1238 share
				// 1230, so with allowedCount 2 a third card of that family is skipped.
				if (counts[cardId] < m.allowedCount)
				{
					// 追加
					dst.Add(card);
					counts[cardId]++;
					typeCnt++;
				}
			}

			// Unchanged when the card was skipped, so the caller's counter only moves on an add.
			return typeCnt;
		}
	}






	//=========================================================================
	//	パラメータ別おすすめビルダー
	//=========================================================================
	private class DeckBuilderParam : AbstractDeckBuilder
	{
		//=========================================================================
		//	定数
		//=========================================================================
		private static readonly Hashtable COMP = new Hashtable
		{
			{
				MasterDeckRecommend.PARAM.RARITY, new Hashtable
				{
					{ MasterDeckRecommend.PRIORITY.GREATER, new Comparison<Card>((a, b) => a.m.rarity.type - b.m.rarity.type) },
					{ MasterDeckRecommend.PRIORITY.LESS,    new Comparison<Card>((a, b) => b.m.rarity.type - a.m.rarity.type) }
				}
			},
			{
				MasterDeckRecommend.PARAM.RELOAD, new Hashtable
				{
					{ MasterDeckRecommend.PRIORITY.GREATER, new Comparison<Card>((a, b) => (int)(a.reload - b.reload)) },
					{ MasterDeckRecommend.PRIORITY.LESS,    new Comparison<Card>((a, b) => (int)(b.reload - a.reload)) }
				}
			},
		};


		//=========================================================================
		//	実装
		//=========================================================================
		// コンストラクタ
		public DeckBuilderParam(MasterDeckRecommend m) : base(m) { }

		// おすすめカードを取得
		public override List<Card> get(List<Card> cards, int maxCount)
		{
			var newCards = new List<Card>();
			var counts = new Dictionary<uint, int>();
			// The table has entries only for RARITY and RELOAD, each with GREATER and LESS.
			var list = (Hashtable)COMP[m.param];
			var comp = (Comparison<Card>)list[m.priority];
			// GREATER orders by ascending rarity or reload and LESS by descending; cards are then
			// taken from the front.
			cards.Sort((a, b) => comp(a, b));

			cards.ForEach((card) =>
			{
				// 最大数に到達している
				if (newCards.Count >= maxCount)
				{
					// Once maxCount is reached every remaining card is passed over.
					return;
				}

				// 同じカードはallowedCountまで

				// 下一桁を0に
				uint cardId = card.m.cardId;
				// Same family rule as the category builder, e.g. 2051 counts under 2050.
				cardId = cardId - cardId % 10;

				// 最大許可数を超えていなければ
				if (!counts.ContainsKey(cardId))
				{
					counts.Add(cardId, 0);
				}
				if (counts[cardId] < m.allowedCount)
				{
					// 追加
					newCards.Add(card);
					counts[cardId]++;
				}
			});


			// Only adds when family limits left the list short, e.g. maxCount 10 held to 7 by
			// allowedCount gets 3 more from the sorted list.
			addShortfall(newCards, cards, maxCount);
			return newCards;
		}
	}
}
