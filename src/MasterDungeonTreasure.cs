/*
 * Holds one row of dungeon treasure master data: a count, a weight, a floor range, which treasure
 * box types may hold it with rank bounds for each box type, and enemy-drop settings.
 * deserializeMaster fills this state from a CSV header row and data row, looking each column up by
 * name. The treasure kinds are derived while loading: a set "flg" column marks a box treasure, and
 * a set "enemyDrop" column marks an enemy drop. getLowerLimitRank and getUpperLimitRank then read
 * the rank dictionaries filled by loading or by setDebugParams.
 */
using UnityEngine;

using System.Collections.Generic;

public class MasterDungeonTreasure : AbstractData, IMasterData {

	public enum TREASURE_TYPE
	{
		TREASURE_BOX,
		ENEMY_DROP,
	}
	/// <summary>
	/// Flag columns hold text, and only an exact match with BIT_UP sets a flag, so any other value
	/// counts as off.
	/// </summary>
	private const string BIT_UP = "True";
	private const string BIT_DOWN = "False";

	/// <summary>
	/// The type and id come from the constructor, not from the CSV row.
	/// </summary>
	private Treasure.TYPE _type;
	private uint _id;
	//num
	private uint _count;
	//weight
	private uint _weight;
	//lowerLimitFloor
	private uint _lowerLimitFloor;
	//upperLimitFloor
	private uint _upperLimitFloor;
	//flg0
	//flg1
	//flg2
	//flg3	
	//flg4
	private EnumBit32<MasterTreasureBox.TYPE> _allowedBoxTypes = new EnumBit32<MasterTreasureBox.TYPE>();

	//lowerLimit0
	//lowerLimit1
	//lowerLimit2
	//lowerLimit3
	//lowerLimit4
	private Dictionary<MasterTreasureBox.TYPE, Treasure.RANK> _lowerLimitRank = new Dictionary<MasterTreasureBox.TYPE, Treasure.RANK>();

	//upperLimit0
	//upperLimit1
	//upperLimit2
	//upperLimit3
	//upperLimit4
	private Dictionary<MasterTreasureBox.TYPE, Treasure.RANK> _upperLimitRank = new Dictionary<MasterTreasureBox.TYPE, Treasure.RANK>();

	private EnumBit32<TREASURE_TYPE> _treasureTypes = new EnumBit32<TREASURE_TYPE>();

	private List<uint> _enemyIds = new List<uint>();

	private List<uint> _dropLevel = new List<uint>();

	private List<Treasure.RANK> _enemyDropLowerLimitRanks = new List<Treasure.RANK>();

	private List<Treasure.RANK> _enemyDropUpperLimitRanks = new List<Treasure.RANK>();

	public MasterDungeonTreasure(Treasure.TYPE type, uint id)
	{
		_type = type;
		_id   = id;
	}

	public Treasure.TYPE type
	{
		get {return _type;}
	}
	public uint id 
	{
		get { return _id; }
	}
	public uint count 
	{
		get { return _count; }
	}
	public uint weight 
	{
		get { return _weight; }
	}

	public uint lowerLimitFloor
	{
		get { return _lowerLimitFloor; }
	}
	public uint upperLimitFloor
	{
		get { return _upperLimitFloor; }
	}
	public EnumBit32<MasterTreasureBox.TYPE> allowedBoxTypes
	{
		get { return _allowedBoxTypes; }
	}
	public EnumBit32<TREASURE_TYPE> treasureTypes
	{
		get {return _treasureTypes;} 
	}

	public List<uint> enemyIds
	{
		get {return _enemyIds;} 
	}

	public List<Treasure.RANK> enemyDropLowerLimitRanks
	{
		get {return _enemyDropLowerLimitRanks;}
	}

	public List<Treasure.RANK> enemyDropUpperLimitRanks
	{
		get {return _enemyDropUpperLimitRanks;}
	}

	public List<uint> dropLevel
	{
		get {return _dropLevel;}
	}


	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		HeaderCSVObj.find(header, data, "num", (string num) => {
			_count = uint.Parse(num);
		});

		HeaderCSVObj.find(header, data, "weight", (string weight) => {
			_weight = uint.Parse(weight);
		});						

		HeaderCSVObj.find(header, data, "lowerLimitFloor", (string lowerLimitFloor) => {
			_lowerLimitFloor = uint.Parse(lowerLimitFloor);
		});
		HeaderCSVObj.find(header, data, "upperLimitFloor", (string upperLimitFloor) => {
			_upperLimitFloor = uint.Parse(upperLimitFloor);
		});
		// The dictionaries are cleared first because Add throws on a key that already exists.
		_lowerLimitRank.Clear();
		_upperLimitRank.Clear();
		// Column suffixes are cast straight to box types, so this relies on the enum values
		// running from 0 to count-1. For example, five box types mean columns flg0 to flg4 are
		// read.
		int stateTypeMax = System.Enum.GetValues(typeof(MasterTreasureBox.TYPE)).Length;
		for(int i = 0; i < stateTypeMax; i++)
		{
			var type = (MasterTreasureBox.TYPE) i;
			// Each iteration declares its own type local, so each callback uses the box type of
			// its own iteration.
			HeaderCSVObj.find(header, data, "flg"+i, (string flg) => {
				if(flg.Equals(BIT_UP))
				{
					_allowedBoxTypes.up(type);
					_treasureTypes.up(TREASURE_TYPE.TREASURE_BOX);
				}
			});

			HeaderCSVObj.find(header, data, "lowerLimit"+i, (string lowerLimitRank) => {
				_lowerLimitRank.Add(type, (Treasure.RANK) int.Parse(lowerLimitRank));
			});
			HeaderCSVObj.find(header, data, "upperLimit"+i, (string upperLimitRank) => {
				_upperLimitRank.Add(type, (Treasure.RANK) int.Parse(upperLimitRank));
			});	
		}

		HeaderCSVObj.find(header, data, "enemyDrop", (string enemyDrop) => {
			if(enemyDrop.Equals(BIT_UP))
			{
				_treasureTypes.up(TREASURE_TYPE.ENEMY_DROP);
			}
		});

		HeaderCSVObj.find(header, data, "enemyIds", (string enemyIds) => {
			// Ids are separated by '$', so "3$7" adds 3 and 7. uint.Parse throws on an empty
			// piece, such as the one produced by a trailing '$'.
			string[] ids = enemyIds.Split('$');
			foreach(string id in ids)
			{
				_enemyIds.Add(uint.Parse(id));
			}
		});
		// Covers enemy levels 0 to 3. The rank lists are appended in column order, so index k
		// matches level k only when every rank column is read.
		for(int i = 0; i <= 3; i++)
		{
			HeaderCSVObj.find(header, data, "level"+i+"Drop", (string v) => {
				if(v.Equals(BIT_UP))
				{
					_dropLevel.Add((uint) i);
				}
			});
			HeaderCSVObj.find(header, data, "lowerLimitEnemyLevel"+i, (string lowerLimitEnemy) => {
				_enemyDropLowerLimitRanks.Add((Treasure.RANK) int.Parse(lowerLimitEnemy));
			});
			HeaderCSVObj.find(header, data, "upperLimitEnemyLevel"+i, (string upperLimitEnemy) => {
				_enemyDropUpperLimitRanks.Add((Treasure.RANK) int.Parse(upperLimitEnemy));
			});	
		}
	}

	public Treasure.RANK getLowerLimitRank(MasterTreasureBox.TYPE type)
	{
		// If the assertion does not stop execution, the indexer still throws KeyNotFoundException
		// for a type that has no rank.
		Sys.assert(_lowerLimitRank.ContainsKey(type), "Invalid type = "+type);
		return _lowerLimitRank[type];
	}

	public Treasure.RANK getUpperLimitRank(MasterTreasureBox.TYPE type)
	{
		Sys.assert(_upperLimitRank.ContainsKey(type), "Invalid type = "+type);
		return _upperLimitRank[type];
	}

	/// <summary>
	/// Sets the same rank bounds for every box type and marks the entry as both kinds. Add throws
	/// if a box type already has a rank, so call this only before any ranks are loaded.
	/// </summary>
	public void setDebugParams(uint lowerLimitFloor, uint upperLimitFloor, 
		EnumBit32<MasterTreasureBox.TYPE> type, Treasure.RANK lowerRank, Treasure.RANK upperRank)
	{
		_lowerLimitFloor = lowerLimitFloor;
		_upperLimitFloor = upperLimitFloor;
		_allowedBoxTypes = type;
		foreach(var t in EnumExtension.Values<MasterTreasureBox.TYPE>())
		{
			_lowerLimitRank.Add(t, lowerRank);
			_upperLimitRank.Add(t, upperRank);
		}
		_treasureTypes.up(TREASURE_TYPE.ENEMY_DROP);
		_treasureTypes.up(TREASURE_TYPE.TREASURE_BOX);
	}
}
