/*
 * Models one node of a dungeon map: its id, world position, level, open state, attribute bits,
 * model resource paths, a default event with its parameters, and connections to neighbouring
 * links. A point is built with create or the constructor and is then filled from a server
 * dictionary by deserializeServerSave. That method reads the plain fields and then routes the
 * event id through a table of setter delegates. Each setter fetches the master event record from
 * DataManager and stores it with its parameter values through setDefaultEvent. Connections are
 * added one link at a time, each keeping a normalized direction from this point toward its link,
 * and can be cleared with initConnections for a rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonPoint : AbstractData
	, IServerSaveData
{
	/// <summary>
	/// The constructor asserts the id is not this value, so 0 never names a real point.
	/// </summary>
	public const uint INVALID_POINT_ID = 0;
	public const uint SPECIAL_POINT_ID_OFFSET = 10000;
	public const uint GOAL_POINT_ID = 10001;
	public const uint LOWEST_LEVEL = 0;
	public const uint HIGHEST_LEVEL = 3;
	/// <summary>
	/// Starting capacity of the connection array only: addConnection grows the array by one slot
	/// when every slot is taken.
	/// </summary>
	private const int CONNECTION_MAX = 4;

	/// <summary>
	/// Holds the size type and opened-model resource path; every other resource path is chosen from
	/// a fixed table by type.
	/// </summary>
	[Serializable]
	public class ModelParam
	{
		public enum TYPE
		{
			SQUARE_3X3,
			SQUARE_4X4,
			SQUARE_7X7,
		}

		public enum DIRECTION
		{
			TOP,
			RIGHT,
			BOTTOM,
			LEFT,
		}

		[SerializeField]
		private TYPE _type = TYPE.SQUARE_3X3;
		public TYPE type{ get{ return _type; } set{ _type = value; } }

		[SerializeField]
		private string _openedResPath;
		public string openedResPath{ get{ return _openedResPath; } set{ _openedResPath = value; } }

		/// <summary>
		/// Each table maps a DIRECTION to a boxed float, so readers must unbox to float; the 3x3
		/// table uses 150 on all four sides.
		/// </summary>
		public static readonly Hashtable OFFSET_3X3 = new Hashtable()
		{
			{DIRECTION.TOP,		150f},
			{DIRECTION.RIGHT,	150f},
			{DIRECTION.BOTTOM,	150f},
			{DIRECTION.LEFT,	150f},
		};
		public static readonly Hashtable OFFSET_4X4 = new Hashtable()
		{
			{DIRECTION.TOP,		250f},
			{DIRECTION.RIGHT,	150f},
			{DIRECTION.BOTTOM,	150f},
			{DIRECTION.LEFT,	250f},
		};
		public static readonly Hashtable OFFSET_7X7 = new Hashtable()
		{
			{DIRECTION.TOP,		550f},
			{DIRECTION.RIGHT,	150f},
			{DIRECTION.BOTTOM,	150f},
			{DIRECTION.LEFT,	550f},
		};
		/// <summary>
		/// Two-step lookup: the model TYPE selects one of the per-direction tables above, then a
		/// DIRECTION selects the float in it.
		/// </summary>
		public static readonly Hashtable OFFSET_TO_LINK = new Hashtable()
		{
			{TYPE.SQUARE_3X3,	OFFSET_3X3},
			{TYPE.SQUARE_4X4,	OFFSET_4X4},
			{TYPE.SQUARE_7X7,	OFFSET_7X7},
		};

		private static readonly string[] CLOSED_RES_PATH_LIST = new string[]
		{
			"ste_mass/prefab/unknown_00_01",
			"ste_mass/prefab/unknown_00_02",
			"ste_mass/prefab/unknown_00_03",
		};
		/// <summary>
		/// Indexed by the enum value of type, so SQUARE_3X3 reads entry 0, SQUARE_4X4 entry 1 and
		/// SQUARE_7X7 entry 2; a new TYPE needs a new entry in every list here or this throws.
		/// </summary>
		public string closedResPath{ get{ return CLOSED_RES_PATH_LIST[(uint)type]; } }

		private static readonly string[] CLOSED_EFF_LOOP_RES_PATH_LIST = new string[]
		{
			"ef_f_mass_wave/ef_f_mass_wave_x3",
			"ef_f_mass_wave/ef_f_mass_wave_x4",
			"ef_f_mass_wave/ef_f_mass_wave_x7",
		};
		public string closedEffLoopResPath{ get{ return CLOSED_EFF_LOOP_RES_PATH_LIST[(uint)type]; } }

		private static readonly string[] CLOSED_EFF_END_RES_PATH_LIST = new string[]
		{
			"ef_f_search_area/ef_f_search_area_x3",
			"ef_f_search_area/ef_f_search_area_x4",
			"ef_f_search_area/ef_f_search_area_x7",
		};
		public string closedEffEndResPath{ get{ return CLOSED_EFF_END_RES_PATH_LIST[(uint)type]; } }

		private static readonly string[] REQUIRED_EFF_LOOP_RES_PATH_LIST = new string[]
		{
			"ef_f_seal_stairs/ef_f_seal_stairs_loop_x3",
			"ef_f_seal_stairs/ef_f_seal_stairs_loop_x4",
			"ef_f_seal_stairs/ef_f_seal_stairs_loop_x7",
		};
		public string requiredEffLoopResPath{ get{ return REQUIRED_EFF_LOOP_RES_PATH_LIST[(uint)type]; } }

		private static readonly string[] REQUIRED_EFF_END_RES_PATH_LIST = new string[]
		{
			"ef_f_seal_stairs/ef_f_seal_stairs_break_x3",
			"ef_f_seal_stairs/ef_f_seal_stairs_break_x4",
			"ef_f_seal_stairs/ef_f_seal_stairs_break_x7",
		};
		public string requiredEffEndResPath{ get{ return REQUIRED_EFF_END_RES_PATH_LIST[(uint)type]; } }

		private static readonly string[] LIMIT_OPENED_EFF_RES_PATH_LIST = new string[]
		{
			"ef_f_unsearch_area/ef_unsearched_area_00b",
			"ef_f_unsearch_area/ef_unsearched_area_01b",
			"ef_f_unsearch_area/ef_unsearched_area_02b",
		};
		public string limitOpenedEffResPath{ get{ return LIMIT_OPENED_EFF_RES_PATH_LIST[(uint)type]; } }
	}

	/// <summary>
	/// One edge from this point: the link it runs along, the point at the far end (null is allowed)
	/// and a unit vector from this point toward where the link leaves it.
	/// </summary>
	public class Connection
	{
		private DungeonLink _link = null;
		public DungeonLink link{ get{ return _link; } }

		private DungeonPoint _linkedPoint = null;
		public DungeonPoint	linkedPoint	{ get{ return _linkedPoint;	} }

		private Vector3 _dir = Vector3.zero;
		public Vector3 dir { get{ return _dir; } }

		/// <summary>
		/// Only from is used for the direction; to may be null, in which case the first link
		/// position is the target.
		/// </summary>
		public Connection( DungeonLink link, DungeonPoint from, DungeonPoint to )
		{
			Sys.assert( link != null, "connection link is null." );
			Sys.assert( from != null, "connection from point is null." );

			_link = link;
			_linkedPoint = to;

			Vector3[] crankPosList = _link.crankPosList;
			Vector3   fromPos = from.pos;

			// With no crank positions the link is treated as straight, so the direction aims at
			// the other point, or at the link's first position when there is no other point.
			if( crankPosList == null || crankPosList.Length <= 0 )
			{
				if( to == null )
				{
					Sys.assert( link.pos != null, "link pos is null." );
					Sys.assert( link.pos.Length > 0, "link pos count is zero." );

					_dir = link.pos.First() - fromPos;
				}
				else
				{
					_dir = to.pos - fromPos;
				}
			}
			else if( _link.fromPointId == from.pointId )
			{
				_dir = crankPosList.First() - fromPos;
			}
			else if( _link.toPointId == from.pointId )
			{
				_dir = crankPosList.Last() - fromPos;
			}
			else{
				Sys.assert( false, "from point id not found." );
			}

			// Unity's Normalize turns a vector of near-zero length into zero, so a link whose
			// target sits on this point gives a zero direction.
			_dir.Normalize();
		}
	}

	/// <summary>
	/// Colours per level index 0 to 3, built from 0–255 channel values divided by 255.
	/// </summary>
	public  static readonly Color[] MASS_WAVE_COLOR = new Color[]{
			new Color( 0/255.0f, 255/255.0f, 200/255.0f, 1.0f ),
			new Color( 209/255.0f, 106/255.0f, 201/255.0f, 1.0f ),
			new Color( 255/255.0f, 140/255.0f, 0/255.0f, 1.0f ),
			new Color( 255/255.0f, 0/255.0f, 0/255.0f, 1.0f ),
	};

	public static readonly string[] LEVEL_NAME = new string[]
	{
		"グリーンエリア",
		"ピンクエリア",
		"イエローエリア",
		"レッドエリア",
	};

	/// <summary>
	/// Inclusive player level ranges per area index: level 15 falls in index 1 (15–34) and level 50
	/// in index 3 (50–100).
	/// </summary>
	public static readonly KeyValuePair<uint,uint>[] FAIR_LEVEL_AREA = new KeyValuePair<uint,uint>[]
	{
		new KeyValuePair<uint,uint>( 1,  14 ),
		new KeyValuePair<uint,uint>( 15, 34 ),
		new KeyValuePair<uint,uint>( 35, 49 ),
		new KeyValuePair<uint,uint>( 50, 100 ),
	};

	/// <summary>
	/// For each level index this value is never above that index's FAIR_LEVEL_AREA lower bound
	/// (1≤1, 1≤15, 15≤35, 35≤50), which keeps the subtraction in getFearDamage from wrapping.
	/// </summary>
	public static readonly uint[] RECOMMEND_LEVEL = new uint[]{ 1, 1, 15, 35 };

	public static readonly uint[] LUCK_UP_VALUE = new uint[]{ 2, 4, 8, 15 };

	private uint _pointId = 0;
	public uint pointId{ get{ return _pointId; } }

	private Vector3 _pos = Vector3.zero;
	public Vector3 pos{ get{ return _pos; } }

	public enum OPEN : uint
	{
		OPENED = 0,
		TMP_OPENED,
		CLOSING
	}

	/// <summary>
	/// A new point starts CLOSING until changeOpen is called.
	/// </summary>
	private OPEN _open = OPEN.CLOSING;
	public OPEN open{ get{ return _open; } }

	private uint _level = 0;

	private EnumBit32<DungeonPointAttr.TYPE> _defaultAttrBits = new EnumBit32<DungeonPointAttr.TYPE>();
	public EnumBit32<DungeonPointAttr.TYPE> defaultAttrBits{ get{ return _defaultAttrBits; } }
	
	private AbstractMasterDungeonEvent _defaultEvent = null;
	public AbstractMasterDungeonEvent	defaultEvent		{ get{ return _defaultEvent;	} }

	private uint[] _defaultEventValues = null;
	public uint[] defaultEventValues { get{ return _defaultEventValues; } }

	private ModelParam _modelParam = new ModelParam();
	public ModelParam modelParam { get{ return _modelParam; } }

	private string _battleModelResourcePath = string.Empty;
	public string battleModelResourcePath { get{ return _battleModelResourcePath; } }

	private Connection[] _connections = new Connection[CONNECTION_MAX];
	private int _connectionCount = 0;

	public int connectionCount{ get{ return _connectionCount; } }

	private string _tag = string.Empty;

	/// <summary>
	/// Delegates indexed by the numeric event id that deserializeServerSave reads.
	/// </summary>
	private System.Action<uint[]>[] _setEventFuncs = null;

	public DungeonPoint( uint pointId )
	{
		Sys.assert( pointId != 0, "pointId is invalid." );

		_pointId = pointId;

		// The position of each delegate must equal the numeric EVENT_ID it handles, because
		// dispatch indexes this array by that number; slots 0, 23 and 24 hold setEventNone and do
		// nothing.
		_setEventFuncs = new System.Action<uint[]>[]
			{
				this.setEventNone,
				this.setTreasureBox,
				this.setHealArea,
				this.setEnemy,
				this.setWeakTrap,
				this.setFractureTrap,
				this.setExit,
				this.setRandom,
				this.setSurvey,
				this.setLuckUpArea,
				this.setLuckDownArea,
				this.setCure,
				this.setPoison,
				this.setDisease,
				this.setJam,
				this.setParalysis,
				this.setFaint,
				this.setDarkness,
				this.setConfusion,
				this.setCurse,
				this.setConstraint,
				this.setMeetingPoint,
				this.setHealHpTurn,
				this.setEventNone,
				this.setEventNone,
				this.setShortenReload,
				this.setHealHpMove,
				this.setBonusLuck,
				this.setBonusAttr,
				this.setBonusBurst,
				this.setUpCritical,
				this.setUpGrantDebuff,
				this.setAvoidanceReload,
				this.setAvoidanceDebuff,
				this.setEnemyBurst,
				this.setDownDamage,
				this.setLesserGoodLuck,
				this.setBadLuck,
				this.setCalamity,
				this.setAroundHeaven,
				this.setSealItem,
				this.setSealAssist,
				this.setSealReload,
				this.setSealExit,
				this.setBuffRandom,
				this.setSealAttrFire,
				this.setSealAttrIce,
				this.setSealAttrThunder,
				this.setSealAttrEarth,
				this.setSealAttrWind,
				this.setWeakAttrFire,
				this.setWeakAttrIce,
				this.setWeakAttrThunder,
				this.setWeakAttrEarth,
				this.setWeakAttrWind,
				this.setHpDownArea
			};

		// Only the count is checked against the enum, so a reordered entry still passes this
		// assertion and would run the wrong setter.
		Sys.assert( _setEventFuncs.Length == System.Enum.GetValues( typeof( AbstractMasterDungeonEvent.EVENT_ID ) ).Length,
		           "Need new set event funcs." );
	}

	public uint level
	{ 
		get { return _level; }
	}

	public string tag
	{
		get { return _tag; }
	}

	public Color waveColor
	{
		get{
			// Each level lookup below falls back to index 0 when level is past the table end; a
			// level of 7 gives the colour, recommended level, luck value, name and fair lower
			// bound of index 0.
			if( MASS_WAVE_COLOR.Length <= level ){
				return MASS_WAVE_COLOR[0];
			}
			return MASS_WAVE_COLOR[level];
		}
	}

	public uint recommendLevel
	{
		get{
			if( RECOMMEND_LEVEL.Length <= level ){
				return RECOMMEND_LEVEL[0];
			}
			return RECOMMEND_LEVEL[level];
		}
	}

	public uint luckUpValue
	{
		get{
			if( LUCK_UP_VALUE.Length <= level ){
				return LUCK_UP_VALUE[0];
			}
			return LUCK_UP_VALUE[level];
		}
	}

	public string levelName
	{
		get{
			if( LEVEL_NAME.Length <= level ){
				return LEVEL_NAME[0];
			}
			return LEVEL_NAME[level];
		}
	}

	public uint lowerFairLevel
	{
		get{
			if( FAIR_LEVEL_AREA.Length <= level ){
				return FAIR_LEVEL_AREA[0].Key;
			}
			return FAIR_LEVEL_AREA[level].Key;
		}
	}

	/// <summary>
	/// Object initializer sets the private position and model fields directly, which works because
	/// the code runs inside DungeonPoint; other fields keep their defaults.
	/// </summary>
	public static DungeonPoint create(
		 uint						pointId
		,Vector3					pos
		,ModelParam.TYPE			pointType
		,string						openedResPath
		)
	{
		ModelParam modelParam = new ModelParam();
		modelParam.type = pointType;
		modelParam.openedResPath = openedResPath;
		return new DungeonPoint( pointId ){ _pos = pos, _modelParam = modelParam };
	}

	/// <summary>
	/// Scans only area ids 0 to HIGHEST_LEVEL-1 and returns HIGHEST_LEVEL when none match. Level 20
	/// returns 1 (15–34), while 0, 60 and 120 all return 3, since 0 is below the first range and
	/// area 3 is never tested.
	/// </summary>
	public static uint getFairLevel( uint level )
	{
		for( uint areaId = 0; areaId < HIGHEST_LEVEL; ++areaId )
		{
			if( FAIR_LEVEL_AREA.Length <= areaId ){
				break;
			}

			var area = FAIR_LEVEL_AREA[areaId];
			if( area.Key <= level
			   && area.Value >= level )
			{
				return areaId;
			}
		}

		return HIGHEST_LEVEL;
	}

	/// <summary>
	/// Data for another point is ignored: if the dictionary's pointId differs from this point's id,
	/// nothing is changed.
	/// </summary>
	public void deserializeServerSave( Dictionary<string,object> data )
	{
		uint pointId = DataParser.parse<uint>( data, "pointId" );
		if( _pointId != pointId ){
			return;
		}

		DataParser.parse<int>( data, "pointType", (v)=>{
			_modelParam.type = (ModelParam.TYPE)v;
		});
		DataParser.parse<string>( data, "resourcePath", (v)=>{
			_modelParam.openedResPath = v;
		});
		DataParser.parse<string>( data, "battleResourcePath", (v)=>{
			_battleModelResourcePath = v;
		});
		DataParser.parse<uint>( data, "attr", (v)=>{
			// Replaces the whole attribute bit set with the server value, discarding bits earlier
			// added through setAttr.
			_defaultAttrBits = new EnumBit32<DungeonPointAttr.TYPE>(v);
		});
		DataParser.parse<float>( data, "posX", (v)=>{
			// _pos is a field, so assigning one component changes the stored vector in place; the
			// same write on a Vector3 property would not compile.
			_pos.x = v;
		});
		DataParser.parse<float>( data, "posY", (v)=>{
			_pos.y = v;
		});
		DataParser.parse<float>( data, "posZ", (v)=>{
			_pos.z = v;
		});

		DataParser.parse<uint>( data, "level", (v)=>{
			_level = v;
		});

		// The event id is read before the values and tag but dispatched last, so the setter sees
		// the full values list.
		int eventId = DataParser.parse<int>( data, "eventId" );
		List<uint> values = new List<uint>();
		DataParser.parse<List<object>>( data, "value", (valueDatas)=>{
			// The foreach casts each element to long, so any element that is not a boxed long
			// throws InvalidCastException; each value is then narrowed to uint.
			foreach( long value in valueDatas ){
				values.Add( (uint)value );
			}
		});

		DataParser.parse<string>( data, "tag", (tag)=>{
			_tag = tag;
		} );

		// The id is used unchecked as an index, so an id outside the delegate table throws
		// IndexOutOfRangeException.
		if( eventId != (int)AbstractMasterDungeonEvent.EVENT_ID.NONE ){
			_setEventFuncs[(uint)eventId]( values.ToArray() );
		}
	}

	/// <summary>
	/// Calls act on each non-null slot in array order and stops after the first call that returns
	/// true; a null act does nothing.
	/// </summary>
	public void forEachConnections( Func<Connection,bool> act )
	{
		if( act == null ){
			return;
		}

		foreach( var connection in _connections )
		{
			if( connection == null ){
				continue;
			}

			if( act( connection ) ){
				break;
			}
		}
	}

	/// <summary>
	/// Returning true from the callback ends the scan at the first link whose isGoal is set.
	/// </summary>
	public bool isLinkedGoal()
	{
		bool isLinked = false;
		forEachConnections((connection)=>{
			if( connection.link.isGoal ){
				isLinked = true;
				return true;
			}
			return false;
		});
		return isLinked;
	}

	/// <summary>
	/// Fills the first empty slot; only when all slots are taken does it copy the array into one a
	/// slot longer and append there, so a fifth connection makes the array length 5.
	/// </summary>
	public void addConnection( DungeonLink link, DungeonPoint linkedPoint )
	{
		Connection addConnection = new Connection( link, this, linkedPoint );

		for( int i = 0; i < _connections.Length; ++i ){
			if( _connections[i] == null ){
				_connections[i] = addConnection;
				++_connectionCount;
				return;
			}
		}

		Connection[] old = _connections;
		_connections = new Connection[_connections.Length+1];

		int j;
		for( j = 0; j < old.Length; ++j ){
			_connections[j] = old[j];
		}
		_connections[j] = addConnection;
		++_connectionCount;
		old = null;
	}

	public Connection getConnection( int index )
	{
		// Slots fill from the front and initConnections empties them all, so indices below
		// connectionCount are the filled ones; anything at or past the count returns null.
		if( _connections.Length <= index || _connectionCount <= index ){
			return null;
		}
		return _connections[index];
	}

	public void	changeOpen( OPEN open )
	{
		_open = open;
	}

	public void setAttr( DungeonPointAttr.TYPE attr )
	{
		_defaultAttrBits.up( attr );
	}

	public void setDefaultEvent( AbstractMasterDungeonEvent defaultEvent, params uint[] defaultEventValues)
	{
		_defaultEvent = defaultEvent;
		_defaultEventValues = defaultEventValues;
	}

	/// <summary>
	/// Empties every slot but keeps the current array length, so an array grown by addConnection
	/// stays grown.
	/// </summary>
	public void initConnections()
	{
		for( uint i = 0; i < _connections.Length; ++i ){
			_connections[i] = null;
		}
		_connectionCount = 0;
	}


	/// <summary>
	/// Damage applies only when the given level is below this point's recommended level; it is
	/// hpMax times the gap to the area's lower fair bound, as a percent, rounded up. For a level
	/// index 2 point (recommended 15, lower bound 35), level 10 and hpMax 500 give diff 25 and 500
	/// × 0.25 = 125.
	/// </summary>
	public uint getFearDamage( uint level, uint hpMax )
	{
		uint damage = 0;
		if( this.recommendLevel <= level )
		{
			return damage;
		}
		uint diff = this.lowerFairLevel - level;

		// diff / 100f is float division, so diff 14 with hpMax 333 gives 46.62, which Ceiling
		// turns into 47 rather than truncating.
		double calc = Math.Ceiling( hpMax * ( diff / 100f ) );

		damage = (uint)calc;
		if( damage <= 0 ){
			return damage;
		}

		return damage;
	}

	public enum CONDITION_EVENT_PARAM
	{
		GROUP_ID = 0,
	}

	public enum COMMON_HEAL_PARAM_ID
	{
		HEAL_VALUE = 0,
	}

	public enum COMMON_VALUE_PARAM_ID
	{
		EFF_VALUE = 0,
	}

	public enum COMMON_SUBTRACTION_PARAM_ID
	{
		EFF_VALUE = 0,
	}

	public enum ATTRIBUTE_EVENT_PARAM
	{
		EFF_TURN = 0,
	}

	/// <summary>
	/// Positions in the values array of a treasure box event: a type index, then type, id and count
	/// for each of four ranks S to C, then time, filter and series id, 16 slots in all.
	/// </summary>
	public enum TREASURE_BOX_PARAM_ID
	{
		TYPE_INDEX = 0,
		S_TREASURE_TYPE,
		S_TREASURE_ID,
		S_TREASURE_COUNT,
		A_TREASURE_TYPE,
		A_TREASURE_ID,
		A_TREASURE_COUNT,
		B_TREASURE_TYPE,
		B_TREASURE_ID,
		B_TREASURE_COUNT,
		C_TREASURE_TYPE,
		C_TREASURE_ID,
		C_TREASURE_COUNT,
		TIME,
		RANDOM_TYPE_FILTER,
		SERIES_ID,
	}

	/// <summary>
	/// Positions in an enemy event's values: id and drop rate, four drop triples, a floor skill id,
	/// eight fixed values, eight random minimums and eight random maximums, then level and appear
	/// id, 41 slots in all.
	/// </summary>
	public enum ENEMY_PARAM_ID
	{
		ENEMY_ID = 0,
		DROP_RATE,
		S_DROP_TYPE,
		S_DROP_ID,
		S_DROP_COUNT,
		A_DROP_TYPE,
		A_DROP_ID,
		A_DROP_COUNT,
		B_DROP_TYPE,
		B_DROP_ID,
		B_DROP_COUNT,
		C_DROP_TYPE,
		C_DROP_ID,
		C_DROP_COUNT,
		FLOOR_SKILL_ID,
		FIXED_VALUE_0,
		FIXED_VALUE_1,
		FIXED_VALUE_2,
		FIXED_VALUE_3,
		FIXED_VALUE_4,
		FIXED_VALUE_5,
		FIXED_VALUE_6,
		FIXED_VALUE_7,
		RAND_MIN_VALUE_0,
		RAND_MIN_VALUE_1,
		RAND_MIN_VALUE_2,
		RAND_MIN_VALUE_3,
		RAND_MIN_VALUE_4,
		RAND_MIN_VALUE_5,
		RAND_MIN_VALUE_6,
		RAND_MIN_VALUE_7,
		RAND_MAX_VALUE_0,
		RAND_MAX_VALUE_1,
		RAND_MAX_VALUE_2,
		RAND_MAX_VALUE_3,
		RAND_MAX_VALUE_4,
		RAND_MAX_VALUE_5,
		RAND_MAX_VALUE_6,
		RAND_MAX_VALUE_7,
		LEVEL,
		APPEAR_ID,
	}

	private void setEventNone( uint[] values ){}

	/// <summary>
	/// Asserts at least one value, the group id slot, then stores the whole array; the as cast
	/// leaves the event null when the master record for that id is not a buff type.
	/// </summary>
	private void setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID eventId, uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<CONDITION_EVENT_PARAM>(), "[" + eventId + "]There is not enough params in values." );
		
		MasterDungeonEventBuff eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)eventId ) as MasterDungeonEventBuff;
		setDefaultEvent( eventData, values );
	}

	/// <summary>
	/// Same as the buff helper but casts to the debuff type, so pairing an id with the wrong helper
	/// stores a null event.
	/// </summary>
	private void setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID eventId, uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<CONDITION_EVENT_PARAM>(), "[" + eventId + "]There is not enough params in values." );

		MasterDungeonEventDebuff eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)eventId ) as MasterDungeonEventDebuff;
		setDefaultEvent( eventData, values );
	}

	//----------------------------
	private void setTreasureBox( uint[] values ){
		// No length check here; the whole array is kept and read later through
		// TREASURE_BOX_PARAM_ID positions.
		MasterDungeonEventTreasureBox eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.TREASURE_BOX ) as MasterDungeonEventTreasureBox;
		setDefaultEvent( eventData, values );
	}
	//----------------------------
	private void setHealArea( uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<COMMON_HEAL_PARAM_ID>(), "There is not enough params in values." );

		// Only the first value is kept and passed as a one-element params array, so any extra
		// values from the server are dropped.
		uint heal = values[(uint)COMMON_HEAL_PARAM_ID.HEAL_VALUE];

		MasterDungeonEventHealArea eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.HEAL_AREA ) as MasterDungeonEventHealArea;
		setDefaultEvent( eventData,heal );
	}
	//----------------------------
	private void setEnemy( uint[] values ){
		MasterDungeonEventEnemy eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.ENEMY ) as MasterDungeonEventEnemy;
		// The full array is stored unchecked and read later through ENEMY_PARAM_ID positions.
		setDefaultEvent( eventData, values );
	}
	//----------------------------
	private void setWeakTrap( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.WEAK_TRAP, values );
	}
	//----------------------------
	private void setFractureTrap( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.FRACTURE_TRAP, values );
	}
	//----------------------------
	private void setExit( uint[] values ){
		MasterDungeonEventExit eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.EXIT ) as MasterDungeonEventExit;
		// Server values are ignored and an empty array is stored; setRandom, setSurvey and
		// setMeetingPoint do the same.
		setDefaultEvent( eventData, new uint[]{} );
	}
	//----------------------------
	private void setRandom( uint[] values ){
		MasterDungeonEventRandom eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.RANDOM ) as MasterDungeonEventRandom;
		setDefaultEvent( eventData, new uint[]{} );
	}
	//----------------------------
	private void setSurvey( uint[] values ){
		MasterDungeonEventSurvey eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.SURVEY ) as MasterDungeonEventSurvey;
		setDefaultEvent( eventData, new uint[]{} );
	}
	//----------------------------
	private void setLuckUpArea( uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<COMMON_HEAL_PARAM_ID>(), "[setPoison]There is not enough params in values." );

		uint eff = values[(uint)COMMON_HEAL_PARAM_ID.HEAL_VALUE];

		MasterDungeonEventLuckUpArea eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.LUCK_UP ) as MasterDungeonEventLuckUpArea;
		setDefaultEvent( eventData, eff );
	}
	//----------------------------
	private void setLuckDownArea( uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<COMMON_SUBTRACTION_PARAM_ID>(), "[setPoison]There is not enough params in values." );

		uint eff = values[(uint)COMMON_SUBTRACTION_PARAM_ID.EFF_VALUE];

		MasterDungeonEventLuckDownArea eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.LUCK_DOWN ) as MasterDungeonEventLuckDownArea;
		setDefaultEvent( eventData, eff );
	}
	//----------------------------
	private void setCure( uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<COMMON_HEAL_PARAM_ID>(), "[setCure]There is not enough params in values." );

		// The assertion uses the heal enum and the read uses the subtraction enum; both name index
		// 0, so the first value is the one stored.
		uint count = values[(uint)COMMON_SUBTRACTION_PARAM_ID.EFF_VALUE];

		MasterDungeonEventCure eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.CURE ) as MasterDungeonEventCure;
		setDefaultEvent( eventData, count );
	}
	//----------------------------
	private void setPoison( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.POISON_TRAP, values );
	}
	//----------------------------
	private void setDisease( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.DISEASE_TRAP, values );
	}
	//----------------------------
	private void setJam( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.JAM_TRAP, values );
	}
	//----------------------------
	private void setParalysis( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.PARALYSIS_TRAP, values );
	}
	//----------------------------
	private void setFaint( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.FAINT_TRAP, values );
	}
	//----------------------------
	private void setDarkness( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.DARKNESS_TRAP, values );
	}
	//----------------------------
	private void setConfusion( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.CONFUSION_TRAP, values );
	}
	//----------------------------
	private void setCurse( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.CURSE_TRAP, values );
	}
	//----------------------------
	private void setConstraint( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.CONSTRAINT_TRAP, values );
	}
	//----------------------------
	private void setMeetingPoint( uint[] values ){
		MasterDungeonEventMeetingPoint eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.MEETING_POINT ) as MasterDungeonEventMeetingPoint;
		setDefaultEvent( eventData, new uint[]{} );
	}
	//----------------------------
	private void setHealHpTurn( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_TURN, values );
	}
	//----------------------------
	private void setShortenReload( uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<COMMON_VALUE_PARAM_ID>(), "There is not enough params in values." );

		uint value = values[(uint)COMMON_VALUE_PARAM_ID.EFF_VALUE];

		MasterDungeonEventShortenReload eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.SHORTEN_RELOAD ) as MasterDungeonEventShortenReload;
		setDefaultEvent( eventData, value );
	}
	//----------------------------
	private void setHealHpMove( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_MOVE, values );
	}
	//----------------------------
	private void setBonusLuck( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.BONUS_LUCK, values );
	}
	//----------------------------
	private void setBonusAttr( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.BONUS_ATTR, values );
	}
	//----------------------------
	private void setBonusBurst( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.BONUS_BURST, values );
	}
	//----------------------------
	private void setUpCritical( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.UP_CRITICAL, values );
	}
	//----------------------------
	private void setUpGrantDebuff( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.UP_GRANT_DEBUFF, values );
	}
	//----------------------------
	private void setAvoidanceReload( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_RELOAD, values );
	}
	//----------------------------
	private void setAvoidanceDebuff( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_DEBUFF, values );
	}
	//----------------------------
	private void setEnemyBurst( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.ENEMY_BURST, values );
	}
	//----------------------------
	private void setDownDamage( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.DOWN_DAMAGE, values );
	}
	//----------------------------
	private void setLesserGoodLuck( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.LESSER_GOOD_LUCK_TRAP, values );
	}
	//----------------------------
	private void setBadLuck( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.BAD_LUCK_TRAP, values );
	}
	//----------------------------
	private void setCalamity( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.CALAMITY_TRAP, values );
	}
	//----------------------------
	private void setAroundHeaven( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.AROUND_HEAVEN_TRAP, values );
	}
	//----------------------------
	private void setSealItem( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_ITEM, values );
	}
	//----------------------------
	private void setSealAssist( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_ASSIST, values );
	}
	//----------------------------
	private void setSealReload( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_RELOAD, values );
	}
	//----------------------------
	private void setSealExit( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_EXIT, values );
	}
	//----------------------------
	private void setBuffRandom( uint[] values ){
		setDungeonEventBuff( AbstractMasterDungeonEvent.EVENT_ID.BUFF_RANDOM, values );
	}
	//----------------------------
	private void setSealAttrFire( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_FIRE, values );
	}
	//----------------------------
	private void setSealAttrIce( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_ICE, values );
	}
	//----------------------------
	private void setSealAttrThunder( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_THUNDER, values );
	}
	//----------------------------
	private void setSealAttrEarth( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_EARTH, values );
	}
	//----------------------------
	private void setSealAttrWind( uint[] values ){
		setDungeonEventDebuff( AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_WIND, values );
	}
	//----------------------------
	private void setWeakAttrBase( AbstractMasterDungeonEvent.EVENT_ID eventId, uint[] values ){
		// Keeps only the first value, the effect turn count; each element-specific setter below
		// passes its own event id here.
		Sys.assert( values.Length >= (uint)EnumExtension.Length<ATTRIBUTE_EVENT_PARAM>(), "[setCure]There is not enough params in values." );

		uint turn = values[(uint)ATTRIBUTE_EVENT_PARAM.EFF_TURN];
		
		MasterDungeonEventAttrWeak eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)eventId ) as MasterDungeonEventAttrWeak;
		setDefaultEvent( eventData, turn );
	}
	//----------------------------
	private void setWeakAttrFire( uint[] values ){
		setWeakAttrBase( AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_FIRE, values );
	}
	//----------------------------
	private void setWeakAttrIce( uint[] values ){
		setWeakAttrBase( AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_ICE, values );
	}
	//----------------------------
	private void setWeakAttrThunder( uint[] values ){
		setWeakAttrBase( AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_THUNDER, values );
	}
	//----------------------------
	private void setWeakAttrEarth( uint[] values ){
		setWeakAttrBase( AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_EARTH, values );
	}
	//----------------------------
	private void setWeakAttrWind( uint[] values ){
		setWeakAttrBase( AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_WIND, values );
	}
	//----------------------------
	private void setHpDownArea( uint[] values ){
		Sys.assert( values.Length >= (uint)EnumExtension.Length<COMMON_SUBTRACTION_PARAM_ID>(), "[setHpDownArea]There is not enough params in values." );

		// The first value is stored alone as the event's effect value.
		uint eff = values[(uint)COMMON_SUBTRACTION_PARAM_ID.EFF_VALUE];

		MasterDungeonEventHpDownArea eventData = SingletonBase<DataManager>.getInstance().masterDungeonEvent.get( (uint)AbstractMasterDungeonEvent.EVENT_ID.HP_DOWN ) as MasterDungeonEventHpDownArea;
		setDefaultEvent( eventData, eff );
	}
}
