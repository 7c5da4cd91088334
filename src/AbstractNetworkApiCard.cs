/// <summary>
/// Card関連APIの基底クラス.
/// </summary>
public abstract class AbstractNetworkApiCard : AbstractNetworkGameApi
{
	/// <summary>
	/// カード情報.
	/// </summary>
	private Card _card;



	// public methods.
	// ------------------------------------------------------------
	// ============================================================



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// カード情報.
	/// </summary>
	public Card card {
		get {
			return _card;
		}
		set {
			_card = value;
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		// Builds on the game-level request, so the session, tutorial and character parameters are
		// already set and this class only adds the card.
		NetworkRequest request = base.createRequest();

		// A card must be assigned through the card property before the request is built, because
		// its uid is read next.
		Sys.assert(_card != null, "card is null.");
		request.setUrlParam("uid", _card.uid);

		return request;
	}
	// ============================================================
}
