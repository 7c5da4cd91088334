/*
 * Base request builders for dungeon API calls, each adding URL parameters on top of its parent's
 * createRequest. AbstractNetworkApiDungeon adds the timestamp of the floor the current character
 * is playing to every request. The battle, event, condition and survey variants then add their own
 * point or appear ids. Subclasses call base.createRequest first, so the floor timestamp and the
 * parent's parameters are already set. The exit builder derives straight from
 * AbstractNetworkGameApi: it reads the timestamp of an explicit dungeon and floor and collects the
 * cards, items and losts to report.
 */
using System;
using System.Collections.Generic;

public abstract class AbstractNetworkApiDungeon : AbstractNetworkGameApi {

	protected AbstractNetworkApiDungeon() {
	}
	
	/// <summary>
	/// Dereferences each step from the DataManager singleton to the local player's current
	/// character and the floor it is playing, so it needs a current character with a playing floor.
	/// </summary>
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		DataManager dm = SingletonBase<DataManager>.getInstance();
		Player player = dm.player.getMine();
		PlayerCharacter pc = player.getCurrentPlayerCharacter();
		CharacterDungeonFloor floor = pc.getPlayingDungeonFloor();

		string timestamp = floor.data.timestamp;
		// Every dungeon call needs the floor timestamp, so an empty one fails this assertion
		// before floor_ts is set.
		Sys.assert( !string.IsNullOrEmpty( timestamp ), "timestamp is null." );
		request.setUrlParam( "floor_ts", timestamp );
		return request;
	}
}

/// <summary>
/// Shared base for the end-of-battle calls: the constructor checks and stores the encounter's
/// appear id and battle log, and the request sends both after floor_ts.
/// </summary>
public abstract class AbstractNetworkApiDungeonBattleExec : AbstractNetworkApiDungeon {

	private uint _appearId;
	private string _battleLog;

	/// <summary>
	/// Both arguments are asserted here, so appearId 0 or a null or empty log fails at construction
	/// rather than when the request is built.
	/// </summary>
	public AbstractNetworkApiDungeonBattleExec( uint appearId, string battleLog ) {
		Sys.assert( appearId != 0, "appearId is invalid." );
		Sys.assert( ! string.IsNullOrEmpty( battleLog ), "battleLog is invalid." );
		_appearId = appearId;
		_battleLog = battleLog;
	}

	public uint appearId {
		get { return _appearId; }
	}

	public string battleLog {
		get { return _battleLog; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		request.setUrlParam( "appear_id", _appearId );
		request.setUrlParam( "battle_log", _battleLog );
		return request;
	}
}

/// <summary>
/// Base for events tied to a map point: it sends point_id, read directly from DungeonPoint.pointId,
/// in addition to floor_ts.
/// </summary>
public abstract class AbstractNetworkApiDungeonEvent : AbstractNetworkApiDungeon {
	private DungeonPoint _point;
	public AbstractNetworkApiDungeonEvent( DungeonPoint point ) {
		Sys.assert( point != null, "point is null.");
		_point = point;
	}

	public DungeonPoint point {
		get { return _point; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		request.setUrlParam( "point_id", _point.pointId );
		return request;
	}
}
/// <summary>
/// Base for events that apply a condition at a point, used by the buff area and debuff trap calls.
/// </summary>
public abstract class AbstractNetworkApiDungeonEventSetCondition : AbstractNetworkApiDungeon {

	private const string VALUES_DELIM = ",";

	private AbstractUnit.CONDITION _condition;
	private uint[] _values;
	private CharacterDungeonPoint _point;

	public AbstractNetworkApiDungeonEventSetCondition( AbstractUnit.CONDITION condition, uint[] values, CharacterDungeonPoint point ) {
		// Enum.IsDefined rejects a cast integer that names no CONDITION member; values may be
		// empty but not null.
		Sys.assert( System.Enum.IsDefined( typeof( AbstractUnit.CONDITION ), condition ), "condition is invalid." );
		Sys.assert( values != null, "values is null." );
		Sys.assert( point != null, "point is null." );
		_condition = condition;
		_values = values;
		_point = point;
	}

	public AbstractUnit.CONDITION condition {
		get { return _condition; }
	}

	public uint[] values {
		get { return _values; }
	}

	public CharacterDungeonPoint point {
		get { return _point; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		// Unlike AbstractNetworkApiDungeonEvent, the point id is read from
		// CharacterDungeonPoint.data.
		request.setUrlParam( "point_id", _point.data.pointId );
		request.setUrlParam( "type", ((uint)_condition).ToString() );
		string values = string.Empty;
		// Appends each value followed by a comma, then trims the last comma: {3, 10} builds
		// "3,10," and becomes "3,10". An empty array skips the trim, and values is still sent as
		// an empty parameter.
		for( int i = 0; i < _values.Length; i++ ) {
			values += _values[i].ToString() + VALUES_DELIM;
		}
		if( values.Length > 0 ) {
			values = values.Substring( 0, values.Length - VALUES_DELIM.Length );
		}

		request.setUrlParam( "values", values );
		return request;
	}
}
/// <summary>
/// Base for survey events; its request adds only point_id, taken from the character's point data.
/// </summary>
public abstract class AbstractNetworkApiDungeonEventSurvey : AbstractNetworkApiDungeon {
	private DungeonEventSurvey _dEvent;
	private CharacterDungeonPoint _point;
	public AbstractNetworkApiDungeonEventSurvey( DungeonEventSurvey dEvent, CharacterDungeonPoint point ) {
		Sys.assert( dEvent != null, "dEvent is null." );
		Sys.assert( point != null, "point is null." );
		_dEvent = dEvent;
		_point = point;
	}

	public DungeonEventSurvey dEvent {
		get { return _dEvent; }
	}

	public CharacterDungeonPoint point {
		get { return _point; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		request.setUrlParam( "point_id", _point.data.pointId );
		return request;
	}
}
/// <summary>
/// Derives from AbstractNetworkGameApi, so floor_ts does not come from the playing floor. Callers
/// must set dungeonId and floorId so the timestamp can be looked up, and pointId must be nonzero.
/// </summary>
public abstract class AbstractNetworkApiDungeonExit : AbstractNetworkGameApi {
	private const string TREASURE_PARAM_DELIM = ",";

	private uint _pointId;

	private uint _dungeonId;
	private uint _floorId;
	/// <summary>
	/// The lists start empty and have no setters, so the add and remove helpers and createRequest
	/// always find a list.
	/// </summary>
	private List<Card> _cards = new List<Card>();
	private List<AbstractItem> _items = new List<AbstractItem>();
	private List<Lost> _losts = new List<Lost>();
	
	protected AbstractNetworkApiDungeonExit() {
	}

	public uint pointId {
		get { return _pointId; }
		set { _pointId = value; }
	}

	public List<Card> cards {
		get { return _cards; }
	}

	public List<AbstractItem> items {
		get { return _items; }
	}

	public List<Lost> losts {
		get { return _losts; }
	}

	public uint dungeonId {
		get { return _dungeonId; }
		set { _dungeonId = value; }
	}

	public uint floorId {
		get { return _floorId; }
		set { _floorId = value; }
	}

	/// <summary>
	/// Appends each argument in order; a duplicate is kept and sent as its own pair.
	/// </summary>
	public void addCard( params Card[] cards ) {
		foreach( Card card in cards ) {
			_cards.Add( card );
		}
	}

	/// <summary>
	/// List.Remove drops only the first equal entry for each argument and ignores arguments that
	/// are not in the list.
	/// </summary>
	public void removeCard( params Card[] cards ) {
		foreach( Card card in cards ) {
			_cards.Remove( card );
		}
	}

	public void addItem( params AbstractItem[] items ) {
		foreach( AbstractItem item in items ) {
			_items.Add( item );
		}
	}

	public void removeItem( params AbstractItem[] items ) {
		foreach( AbstractItem item in items ) {
			_items.Remove( item );
		}
	}

	public void addLost( params Lost[] losts ) {
		foreach( Lost lost in losts ) {
			_losts.Add( lost );
		}
	}

	public void removeLost( params Lost[] losts ) {
		foreach( Lost lost in losts ) {
			_losts.Remove( lost );
		}
	}

	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		
		Sys.assert( _pointId != 0, "pointId is invalid." );
		
		request.setUrlParam( "point_id", _pointId );

		// Each card is sent as a cardId,count pair with count fixed at 1: cards 5 and 7 give
		// "5,1,7,1," trimmed to "5,1,7,1". With no cards the parameter is left out, so Substring
		// never runs on an empty string.
		if( 0 < _cards.Count ) {
			string cards = string.Empty;
			_cards.ForEach(( Card card ) => {
				int count = 1;
				cards += card.m.cardId + TREASURE_PARAM_DELIM + count + TREASURE_PARAM_DELIM;
			} );
			request.setUrlParam( "cards", cards.Substring( 0, cards.Length - TREASURE_PARAM_DELIM.Length ) );
		}
		// Items and losts are sent as the same id,count pairs but use each object's own count:
		// item 12 with count 3 and item 4 with count 1 give "12,3,4,1".
		if( 0 < _items.Count ) {
			string items = string.Empty;
			_items.ForEach(( AbstractItem item ) => {
				items += item.m.itemId + TREASURE_PARAM_DELIM + item.count + TREASURE_PARAM_DELIM;
			} );
			request.setUrlParam( "items", items.Substring( 0, items.Length - TREASURE_PARAM_DELIM.Length ) );
		}
		if( 0 < _losts.Count ) {
			string losts = string.Empty;
			_losts.ForEach(( Lost lost ) => {
				losts += lost.m.lostId + TREASURE_PARAM_DELIM + lost.count + TREASURE_PARAM_DELIM;
			} );
			request.setUrlParam( "losts", losts.Substring( 0, losts.Length - TREASURE_PARAM_DELIM.Length ) );
		}
		
		// Looks up the floor by the stored dungeon and floor ids, not the playing floor, so both
		// must be set before the request is built.
		DungeonFloor floor = SingletonBase<DataManager>.getInstance().dungeon.getFloor( _dungeonId, _floorId );
		Sys.assert( !string.IsNullOrEmpty( floor.timestamp ), "timestamp is null." );
		request.setUrlParam( "floor_ts", floor.timestamp );
		return request;
	}
}

public abstract class AbstractNetworkApiDungeonGetTreasure : AbstractNetworkApiDungeon {

	private uint _pointId;
	private Treasure _treasure;

	/// <summary>
	/// pointId must be nonzero. A treasure that Treasure.isInvalid rejects for its type and item id
	/// is replaced with null, so the request then sends only point_id.
	/// </summary>
	public AbstractNetworkApiDungeonGetTreasure( uint pointId, Treasure treasure ) {
		Sys.assert( pointId != 0, "pointId is invalid." );
		if( treasure != null ) {
			if( Treasure.isInvalid( treasure.item.treasureType, treasure.getItemId() ) ) {
				treasure = null;
			}
		}
		_pointId = pointId;
		_treasure = treasure; // treasureはnull可能.
	}

	public uint pointId {
		get { return _pointId; }
	}

	public Treasure treasure {
		get { return _treasure; }
	}

	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		
		request.setUrlParam( "point_id", _pointId );

		// The four treasure fields are sent together or not at all; needLuck is sent under the
		// sub_luck key.
		if( _treasure != null ) {
			request.setUrlParam( "treasure_type", ((uint)_treasure.item.treasureType).ToString() );
			request.setUrlParam( "treasure_id", _treasure.getItemId().ToString() );
			request.setUrlParam( "count", _treasure.count.ToString() );
			request.setUrlParam( "sub_luck", _treasure.needLuck.ToString() );
		}

		return request;
	}
}
