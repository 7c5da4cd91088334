/*
 * Base for game API calls that act on several cards at once: it holds a card list and, when the
 * request is built, sends every card's uid as a single comma-separated URL parameter named uids,
 * after the game-level parameters from its base.
 */
using System.Collections.Generic;

/// <summary>
/// Cards関連APIの基底クラス.
/// </summary>
public abstract class AbstractNetworkApiCards : AbstractNetworkGameApi
{
	/// <summary>
	/// デリミタ.
	/// </summary>
	private const string DELIM = ",";

	/// <summary>
	/// カードリスト.
	/// </summary>
	private List<Card> _cards = new List<Card>();



	// public methods.
	// ------------------------------------------------------------
	// ============================================================



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// カードリスト.
	/// </summary>
	public List<Card> cards {
		get {
			return _cards;
		}
		set {
			_cards = value;
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();

		Sys.assert(_cards != null, "cards is null.");
		// The trim below removes exactly one delimiter, so the list needs at least one card for
		// the joined string to have one.
		Sys.assert(0 < _cards.Count, "card count is zero.");
		// Each uid is appended with a trailing comma and the last comma is then cut off, e.g. uids
		// 3 and 5 build "3,5," and are sent as "3,5".
		string uids = string.Empty;
		_cards.ForEach(card => {
			uids += card.uid+DELIM;
		});
		request.setUrlParam("uids", uids.Substring(0, uids.Length-DELIM.Length));

		return request;
	}
	// ============================================================
}
