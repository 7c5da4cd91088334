using System;
using System.Collections.Generic;

/// <summary>
/// ダンジョンのアクションログ.
/// One action of a character in a dungeon group: the state before the action (snapshot) and what
/// the action changed (delta). The owner sends the delta with create_action_log; the other members
/// of the group receive the log in the group's "actionLogs" and replay it.
/// </summary>
public class DungeonActionLog
{
	/// <summary>
	/// The state of a character at one moment: exp, hp, luck, point, conditions, attributes and
	/// the points it has forced open.
	/// </summary>
	public class Snapshot
	{
		/// <summary>
		/// Only deserializeServerSave sets this; the constructor that captures a live character
		/// leaves it at 0.
		/// </summary>
		private uint _lastActionLogId = 0;
		private uint _exp = 0;
		private uint _hp = 0;
		private uint _luck = 0;
		private uint _pointId = 0;
		/// <summary>
		/// Starts empty rather than null, so DeltaData can enumerate and look up a default snapshot
		/// without null checks.
		/// </summary>
		private AbstractUnit.Conditions _conditions = new AbstractUnit.Conditions();
		private Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> _attrs = new Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam>();
		private List<uint> _openedPointIds = new List<uint>();

		public uint lastActionLogId { get { return _lastActionLogId; } }
		public uint exp { get { return _exp; } }
		public uint hp { get { return _hp; } }
		public uint luck { get { return _luck; } }
		public uint pointId { get { return _pointId; } }
		public AbstractUnit.Conditions conditions { get { return _conditions; } }
		public Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> attrs { get { return _attrs; } }
		public List<uint> openedPointIds { get { return _openedPointIds; } }

		public Snapshot()
		{
		}

		/// <summary>
		/// Copies the conditions and attributes, so later changes of the character do not reach
		/// the snapshot.
		/// </summary>
		public Snapshot( uint exp, uint hp, uint luck, uint pointId, AbstractUnit.Conditions conditions, Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> attrs, List<CharacterDungeonPoint> openedPoints )
		{
			_exp = exp;
			_hp = hp;
			_luck = luck;
			_pointId = pointId;
			if( conditions != null )
			{
				// A null argument leaves the empty default in place instead of storing null.
				_conditions = new AbstractUnit.Conditions( conditions );
			}
			if( attrs != null )
			{
				foreach( KeyValuePair<BattleAttr.ATTR, AbstractUnit.AttrParam> item in attrs )
				{
					_attrs.Add( item.Key, new AbstractUnit.AttrParam( item.Value ) );
				}
			}
			if( openedPoints != null )
			{
				// Only the point ids are kept; repeated points stay repeated and the order follows
				// openedPoints.
				openedPoints.ForEach( ( point ) => { _openedPointIds.Add( point.data.pointId ); } );
			}
		}

		public void deserializeServerSave( Dictionary<string, object> data )
		{
			DataParser.parse<uint>( data, "lastActionLogId", ( uint v ) => { _lastActionLogId = v; } );
			DataParser.parse<uint>( data, "exp", ( uint v ) => { _exp = v; } );
			DataParser.parse<uint>( data, "hp", ( uint v ) => { _hp = v; } );
			DataParser.parse<uint>( data, "luck", ( uint v ) => { _luck = v; } );
			DataParser.parse<uint>( data, "pointId", ( uint v ) => { _pointId = v; } );
			DataParser.parse<List<object>>( data, "conditions", ( List<object> list ) => {
				// The set is rebuilt from scratch, so conditions held before this call are dropped
				// rather than merged.
				_conditions = new AbstractUnit.Conditions();
				foreach( KeyValuePair<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> item in parseConditions( list ) )
				{
					_conditions.Add( item.Key, item.Value );
				}
			} );
			DataParser.parse<List<object>>( data, "attrs", ( List<object> list ) => {
				// Replaced whole, like conditions; parseAttrs assigns by key, so a repeated attr
				// in the list keeps its last entry.
				_attrs = parseAttrs( list );
			} );
			DataParser.parse<List<object>>( data, "openedPointIds", ( List<object> list ) => {
				_openedPointIds = parseIds( list );
			} );
		}
	}

	/// <summary>
	/// What one action changed, measured between two snapshots, with the action's own option.
	/// </summary>
	public class DeltaData
	{
		public enum TYPE
		{
			/// <summary>
			/// The numbers are sent as "type" and cast back when a log is read, so inserting or
			/// reordering members changes the meaning of stored logs; MOVE starts the run at 1.
			/// </summary>
			MOVE = 1,			// 移動(参加型の移動).
			USE_MOVE,			// 移動カード使用.
			USE_COOP,			// 協力カード使用.
			USED_COOP,			// 協力カードを使われた.
			EXIT,				// 脱出.
			FINISH,				// ダンジョン終了.
			ELIMINATE,			// エリミネーター撃破.
			QUESTION_RESULT,	// アンケート結果.
		}

		/// <summary>
		/// The action's own data, sent as the "option" text of create_action_log.
		/// </summary>
		public abstract class AbstractOption
		{
			public abstract bool isEmpty { get; }
			public abstract Dictionary<string, object> serialize();
			public abstract void deserialize( Dictionary<string, object> data );
		}

		/// <summary>
		/// The route of a move, in the order the points were passed.
		/// </summary>
		public class MoveOption : AbstractOption
		{
			private List<uint> _moveRoute = new List<uint>();

			public List<uint> moveRoute { get { return _moveRoute; } }

			public void add( uint pointId )
			{
				_moveRoute.Add( pointId );
			}

			public override bool isEmpty { get { return _moveRoute.Count <= 0; } }

			public override Dictionary<string, object> serialize()
			{
				// The live list goes into the dictionary, not a copy.
				return new Dictionary<string, object>() { { "moveRoute", _moveRoute } };
			}

			public override void deserialize( Dictionary<string, object> data )
			{
				DataParser.parse<List<object>>( data, "moveRoute", ( List<object> list ) => { _moveRoute = parseIds( list ); } );
			}
		}

		/// <summary>
		/// A cooperative card and what it landed on. A card id of 0 means no card was set.
		/// </summary>
		public class CoopCardOption : AbstractOption
		{
			private uint _cardId = 0;
			private List<uint> _targetPointIds = new List<uint>();
			private List<string> _targetCharaCodes = new List<string>();
			private List<uint> _targetEnemyAppearIds = new List<uint>();
			private List<uint> _randValues = new List<uint>();
			private Dictionary<string, List<string>> _effectsValues = new Dictionary<string, List<string>>();

			public uint cardId { get { return _cardId; } }
			public List<uint> targetPointIds { get { return _targetPointIds; } }
			public List<string> targetCharaCodes { get { return _targetCharaCodes; } }
			public List<uint> targetEnemyAppearIds { get { return _targetEnemyAppearIds; } }
			public List<uint> randValues { get { return _randValues; } }
			/// <summary>The values each effect of the card ran with, by effect name, where they were logged.</summary>
			public Dictionary<string, List<string>> effectsValues { get { return _effectsValues; } }
			/// <summary>
			/// A card id of 0 makes the option empty whatever the target lists hold, so option then
			/// sends empty text.
			/// </summary>
			public bool isInvalid { get { return _cardId == 0; } }

			public void set( uint cardId, List<uint> targetPointIds, List<string> targetCharaCodes, List<uint> targetEnemyAppearIds, List<uint> randValues )
			{
				_cardId = cardId;
				// The given lists are stored, not copied, so later changes by the caller show up
				// here; null becomes an empty list so serialize never writes null.
				_targetPointIds = targetPointIds ?? new List<uint>();
				_targetCharaCodes = targetCharaCodes ?? new List<string>();
				_targetEnemyAppearIds = targetEnemyAppearIds ?? new List<uint>();
				_randValues = randValues ?? new List<uint>();
			}

			public override bool isEmpty { get { return isInvalid; } }

			public override Dictionary<string, object> serialize()
			{
				return new Dictionary<string, object>() {
					{ "cardId", _cardId },
					{ "targetPointIds", _targetPointIds },
					{ "targetCharaCodes", _targetCharaCodes },
					{ "targetEnemyAppearIds", _targetEnemyAppearIds },
					{ "randValues", _randValues },
					{ "effectsValues", _effectsValues },
				};
			}

			public override void deserialize( Dictionary<string, object> data )
			{
				DataParser.parse<uint>( data, "cardId", ( uint v ) => { _cardId = v; } );
				DataParser.parse<List<object>>( data, "targetPointIds", ( List<object> list ) => { _targetPointIds = parseIds( list ); } );
				DataParser.parse<List<object>>( data, "targetCharaCodes", ( List<object> list ) => {
					_targetCharaCodes = new List<string>();
					// Entries that are not strings are stored as null by the as cast.
					list.ForEach( ( v ) => { _targetCharaCodes.Add( v as string ); } );
				} );
				DataParser.parse<List<object>>( data, "targetEnemyAppearIds", ( List<object> list ) => { _targetEnemyAppearIds = parseIds( list ); } );
				DataParser.parse<List<object>>( data, "randValues", ( List<object> list ) => { _randValues = parseIds( list ); } );
				DataParser.parse<Dictionary<string, object>>( data, "effectsValues", ( Dictionary<string, object> values ) => {
					// set never touches effectsValues; only this method fills it. Convert.ToString
					// turns numbers into text, so 15 becomes "15".
					_effectsValues = new Dictionary<string, List<string>>();
					foreach( KeyValuePair<string, object> item in values )
					{
						List<string> list = new List<string>();
						( item.Value as List<object> ).ForEach( ( v ) => { list.Add( Convert.ToString( v ) ); } );
						_effectsValues.Add( item.Key, list );
					}
				} );
			}
		}

		/// <summary>
		/// The eliminator that was beaten.
		/// </summary>
		public class EliminateOption : AbstractOption
		{
			private uint _eliminatorAppearId = 0;

			public uint eliminatorAppearId { get { return _eliminatorAppearId; } }

			/// <summary>
			/// An appear id of 0 means no eliminator was recorded.
			/// </summary>
			public override bool isEmpty { get { return _eliminatorAppearId == 0; } }

			public override Dictionary<string, object> serialize()
			{
				return new Dictionary<string, object>() { { "eliminatorAppearId", _eliminatorAppearId } };
			}

			public override void deserialize( Dictionary<string, object> data )
			{
				DataParser.parse<uint>( data, "eliminatorAppearId", ( uint v ) => { _eliminatorAppearId = v; } );
			}
		}

		private TYPE _type;
		private int _exp = 0;
		private int _hp = 0;
		private int _luck = 0;
		private uint _pointId = 0;
		private Dictionary<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> _enabledConditions = new Dictionary<AbstractUnit.CONDITION, AbstractUnit.ConditionParam>();
		private List<AbstractUnit.CONDITION> _disabledConditions = new List<AbstractUnit.CONDITION>();
		private Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> _enabledAttrs = new Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam>();
		private List<BattleAttr.ATTR> _disabledAttrs = new List<BattleAttr.ATTR>();
		private List<AbstractUnit.ConditionDelta> _turnChangedConditions = new List<AbstractUnit.ConditionDelta>();
		private List<AbstractUnit.ConditionDelta> _turnChangedAttrs = new List<AbstractUnit.ConditionDelta>();
		private List<uint> _openedPointIds = new List<uint>();
		private AbstractOption _option = null;

		public TYPE type { get { return _type; } }
		public int exp { get { return _exp; } }
		public int hp { get { return _hp; } }
		public int luck { get { return _luck; } }
		/// <summary>The point after the action; 0 when the action did not move.</summary>
		public uint pointId { get { return _pointId; } }
		public Dictionary<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> enabledConditions { get { return _enabledConditions; } }
		public List<AbstractUnit.CONDITION> disabledConditions { get { return _disabledConditions; } }
		public Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> enabledAttrs { get { return _enabledAttrs; } }
		public List<BattleAttr.ATTR> disabledAttrs { get { return _disabledAttrs; } }
		public List<AbstractUnit.ConditionDelta> turnChangedConditions { get { return _turnChangedConditions; } }
		public List<AbstractUnit.ConditionDelta> turnChangedAttrs { get { return _turnChangedAttrs; } }
		public List<uint> openedPointIds { get { return _openedPointIds; } }

		/// <summary>The option as the text create_action_log sends; empty when there is none.</summary>
		public string option
		{
			get
			{
				// Empty text both for no option and for an option with no content;
				// deserializeServerSave reads empty text as no option, so both read back the same
				// way.
				if( _option == null || _option.isEmpty )
				{
					return string.Empty;
				}
				return MiniJSON.Json.Serialize( _option.serialize() );
			}
		}

		/// <summary>
		/// The option class that goes with a type; null for types that carry no option.
		/// </summary>
		public static AbstractOption createOption( TYPE type )
		{
			switch( type )
			{
			case TYPE.MOVE:
			case TYPE.USE_MOVE:
				return new MoveOption();
			case TYPE.USE_COOP:
			case TYPE.USED_COOP:
				return new CoopCardOption();
			case TYPE.ELIMINATE:
				return new EliminateOption();
			}
			// EXIT, FINISH and QUESTION_RESULT carry no option, so option is always empty text for
			// them.
			return null;
		}

		/// <summary>
		/// Used when reading from the server: the option object for the type is created empty and
		/// filled later from the "option" text.
		/// </summary>
		private DeltaData( TYPE type )
		{
			_type = type;
			_option = createOption( type );
		}

		/// <summary>
		/// Measures what changed from before to after. isChanged tells whether anything did: a
		/// value, a condition, an attribute, a newly opened point, or an option with content.
		/// </summary>
		public DeltaData( out bool isChanged, TYPE type, Snapshot before, Snapshot after, AbstractOption option )
		{
			_type = type;
			_option = option;
			// Casting to int before subtracting makes a drop negative instead of wrapping as uint:
			// hp 30 to 12 gives -18. Values above int.MaxValue turn negative on the cast.
			_exp = (int)after.exp - (int)before.exp;
			_hp = (int)after.hp - (int)before.hp;
			_luck = (int)after.luck - (int)before.luck;
			// 0 stands for no change of point; only a move records the new point id.
			_pointId = ( after.pointId != before.pointId ) ? after.pointId : 0;

			foreach( KeyValuePair<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> item in after.conditions )
			{
				AbstractUnit.ConditionParam prev;
				// A new condition, or one whose values changed, goes in whole; with the same
				// values only a different restTurn is logged as a turn delta, so restTurn 3 to 1
				// gives -2.
				if( !before.conditions.TryGetValue( item.Key, out prev ) || !isSameValues( prev.values, item.Value.values ) )
				{
					_enabledConditions.Add( item.Key, item.Value );
				}
				else if( prev.restTurn != item.Value.restTurn )
				{
					_turnChangedConditions.Add( new AbstractUnit.ConditionDelta( prev, (int)item.Value.restTurn - (int)prev.restTurn ) );
				}
			}
			foreach( AbstractUnit.CONDITION condition in before.conditions.Keys )
			{
				// Removed conditions are listed by key only.
				if( !after.conditions.ContainsKey( condition ) )
				{
					_disabledConditions.Add( condition );
				}
			}

			foreach( KeyValuePair<BattleAttr.ATTR, AbstractUnit.AttrParam> item in after.attrs )
			{
				AbstractUnit.AttrParam prev;
				// Attributes count as changed on tolerance or turnMax; a different restTurn alone
				// gives a turn delta, as with conditions.
				if( !before.attrs.TryGetValue( item.Key, out prev ) || prev.tolerance != item.Value.tolerance || prev.turnMax != item.Value.turnMax )
				{
					_enabledAttrs.Add( item.Key, item.Value );
				}
				else if( prev.restTurn != item.Value.restTurn )
				{
					_turnChangedAttrs.Add( new AbstractUnit.ConditionDelta( prev, (int)item.Value.restTurn - (int)prev.restTurn ) );
				}
			}
			foreach( BattleAttr.ATTR attr in before.attrs.Keys )
			{
				if( !after.attrs.ContainsKey( attr ) )
				{
					_disabledAttrs.Add( attr );
				}
			}

			after.openedPointIds.ForEach( ( pointId ) => {
				// Only ids absent from before are kept, in the order of after; a point that closed
				// again is not recorded.
				if( !before.openedPointIds.Contains( pointId ) )
				{
					_openedPointIds.Add( pointId );
				}
			} );

			// An option with content counts as a change even when no value moved.
			isChanged = _exp != 0 || _hp != 0 || _luck != 0 || _pointId != 0
				|| _enabledConditions.Count > 0 || _disabledConditions.Count > 0
				|| _enabledAttrs.Count > 0 || _disabledAttrs.Count > 0
				|| _turnChangedConditions.Count > 0 || _turnChangedAttrs.Count > 0
				|| _openedPointIds.Count > 0
				|| ( _option != null && !_option.isEmpty );
		}

		/// <summary>
		/// The option as the given class; null when the log carries another kind or none.
		/// </summary>
		public T getOption<T>() where T : AbstractOption
		{
			// The as cast returns null on a type mismatch instead of throwing.
			return _option as T;
		}

		public static DeltaData deserializeServerSave( TYPE type, Dictionary<string, object> data )
		{
			DeltaData delta = new DeltaData( type );
			DataParser.parse<int>( data, "exp", ( int v ) => { delta._exp = v; } );
			DataParser.parse<int>( data, "hp", ( int v ) => { delta._hp = v; } );
			DataParser.parse<int>( data, "luck", ( int v ) => { delta._luck = v; } );
			DataParser.parse<uint>( data, "pointId", ( uint v ) => { delta._pointId = v; } );
			DataParser.parse<List<object>>( data, "enabledConditions", ( List<object> list ) => {
				delta._enabledConditions = parseConditions( list );
			} );
			DataParser.parse<List<object>>( data, "disabledConditions", ( List<object> list ) => {
				list.ForEach( ( v ) => { delta._disabledConditions.Add( (AbstractUnit.CONDITION)Convert.ToInt32( v ) ); } );
			} );
			DataParser.parse<List<object>>( data, "enabledAttrs", ( List<object> list ) => {
				delta._enabledAttrs = parseAttrs( list );
			} );
			DataParser.parse<List<object>>( data, "disabledAttrs", ( List<object> list ) => {
				list.ForEach( ( v ) => { delta._disabledAttrs.Add( (BattleAttr.ATTR)Convert.ToInt32( v ) ); } );
			} );
			DataParser.parse<List<object>>( data, "openedPointIds", ( List<object> list ) => {
				delta._openedPointIds = parseIds( list );
			} );
			DataParser.parse<string>( data, "option", ( string text ) => {
				// Text that does not parse to a JSON object gives null and leaves the option
				// empty; types without an option ignore the text.
				Dictionary<string, object> opt = string.IsNullOrEmpty( text ) ? null : MiniJSON.Json.Deserialize( text ) as Dictionary<string, object>;
				if( delta._option != null && opt != null )
				{
					delta._option.deserialize( opt );
				}
			} );
			return delta;
		}

		/// <summary>
		/// Two nulls count as equal, one null as different; otherwise order matters, so {1,2} and
		/// {2,1} differ.
		/// </summary>
		private static bool isSameValues( uint[] a, uint[] b )
		{
			if( a == null || b == null )
			{
				return a == b;
			}
			if( a.Length != b.Length )
			{
				return false;
			}
			for( int i = 0; i < a.Length; i++ )
			{
				if( a[i] != b[i] )
				{
					return false;
				}
			}
			return true;
		}
	}

	private uint _logId = 0;
	private uint _playerId = 0;
	private string _characterCode = string.Empty;
	private Snapshot _snapshot = null;
	private DeltaData _deltaData = null;

	public uint logId { get { return _logId; } }
	public uint playerId { get { return _playerId; } }
	public string characterCode { get { return _characterCode; } }
	public Snapshot snapshot { get { return _snapshot; } }
	public DeltaData deltaData { get { return _deltaData; } }

	public DungeonActionLog( uint logId )
	{
		// Only the id is set here; deserializeServerSave does not read logId, so it must come from
		// the caller.
		_logId = logId;
	}

	/// <summary>
	/// One entry of a group's "actionLogs": logId, playerId, characterCode, type, the state
	/// before the action under "snapshot", and the delta fields of create_action_log.
	/// </summary>
	public void deserializeServerSave( Dictionary<string, object> data )
	{
		DataParser.parse<uint>( data, "playerId", ( uint v ) => { _playerId = v; } );
		DataParser.parse<string>( data, "characterCode", ( string v ) => { _characterCode = v; } );
		DataParser.parse<Dictionary<string, object>>( data, "snapshot", ( Dictionary<string, object> snap ) => {
			// snapshot and deltaData stay null until the matching entries are parsed here.
			_snapshot = new Snapshot();
			_snapshot.deserializeServerSave( snap );
		} );
		DataParser.parse<uint>( data, "type", ( uint type ) => {
			// The whole entry is passed, so the delta fields are read from the top level beside
			// type, not from a nested object.
			_deltaData = DeltaData.deserializeServerSave( (DeltaData.TYPE)type, data );
		} );
	}

	private static Dictionary<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> parseConditions( List<object> list )
	{
		Dictionary<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> results = new Dictionary<AbstractUnit.CONDITION, AbstractUnit.ConditionParam>();
		// Each list element is cast to Dictionary<string, object>; any other element throws
		// InvalidCastException.
		foreach( Dictionary<string, object> entry in list )
		{
			AbstractUnit.CONDITION type = (AbstractUnit.CONDITION)(int)DataParser.parse<uint>( entry, "type" );
			AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam( type );
			param.deserializeServerSave( entry );
			// The indexer, unlike Add, lets a repeated type overwrite the earlier entry instead of
			// throwing.
			results[ type ] = param;
		}
		return results;
	}

	private static Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> parseAttrs( List<object> list )
	{
		Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> results = new Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam>();
		foreach( Dictionary<string, object> entry in list )
		{
			BattleAttr.ATTR attr = (BattleAttr.ATTR)(int)DataParser.parse<uint>( entry, "attr" );
			// Starts as NORMAL tolerance with 0 before the entry is read into it.
			AbstractUnit.AttrParam param = new AbstractUnit.AttrParam( attr, BattleAttr.TOLERANCE.NORMAL, 0u );
			param.deserializeServerSave( entry );
			results[ attr ] = param;
		}
		return results;
	}

	private static List<uint> parseIds( List<object> list )
	{
		List<uint> results = new List<uint>();
		// Convert.ToUInt32 throws OverflowException on negative numbers and FormatException on
		// non-numeric text.
		list.ForEach( ( v ) => { results.Add( Convert.ToUInt32( v ) ); } );
		return results;
	}
}
