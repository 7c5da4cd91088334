/// <summary>
/// Builds the deck update request. deckId must be 0 to 3 and deck must be set. It sends the slot,
/// the deck name and the comma-joined uids of every card in the deck, such as "101,102", or an
/// empty ids string for an empty deck.
/// </summary>
public class NetworkApiDeckUpdate : AbstractNetworkGameApi {

	private const string DELIM = ",";

	private int _deckId;
	private Deck _deck;
	
	public override string connectPath {
		get { return "app/api/deck/update"; }
	}

	public int deckId {
		get { return _deckId; }
		set { _deckId = value; }
	}

	public Deck deck {
		get { return _deck; }
		set { _deck = value; }
	}

	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		
		Sys.assert( 0 <= _deckId && _deckId < 4, "out of range. " + _deckId ); 
		Sys.assert( _deck != null, "deck is null." ); 

		request.setUrlParam( "deck_id", _deckId.ToString() );
		request.setUrlParam( "name", _deck.name );
		string ids = string.Empty;
		_deck.getAllCards().ForEach(( PossessionCard card ) => {
			ids += card.data.uid + ",";
		} );
		if( ids.Length > 0 ) {
			ids = ids.Substring( 0, ids.Length - DELIM.Length );
		}
		request.setUrlParam( "ids", ids );
		return request;
	}
}
