/*
 * Loads dungeon-wide requirements from one CSV into a table keyed by dungeon_id and require_type,
 * and answers per-dungeon queries. get and getList scan every loaded MasterDungeonRequire and
 * filter on its fields, and isHeroDungeon is built on getList. isBabelHighFloor reads no loaded
 * data and compares only against two constants. The data-backed queries find nothing until
 * updateFromMaster has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master dungeon require driver.
/// </summary>
public class MasterDungeonRequireDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////

	private const uint DUNGEON_ID_BABLE		= 1;
	/// <summary>
	/// isBabelHighFloor treats this floor and every floor above it in dungeon DUNGEON_ID_BABLE as
	/// high.
	/// </summary>
	private const uint FLOOR_ID_BABLE_HIGH	= 49;

	protected Hashtable	_dungeonRequires = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterDungeonRequireDriver()
		: base(
			DRIVER_TYPE.MASTER
		)
	{
	}

	/// <summary>
	/// get datas.
	/// </summary>
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> collection = new List<AbstractData>();
		// The table is nested by dungeon_id then require_type, so each inner table is walked in
		// turn.
		foreach (Hashtable requireHash in _dungeonRequires.Values) {
			foreach (MasterDungeonRequire master in requireHash.Values) {
				collection.Add(master);
			}
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// Only csvs[0] is read, so exactly one CSV is required.
		Sys.assert(csvs.Length == 1, "csv is not dungeonRequire or invalid.");
		_dungeonRequires.Update<uint>(
			new string[]{ "dungeon_id", "require_type" },
			(string[] keys) => {
				// Both key texts are parsed as uint, for example {"5","2"} becomes {5,2}.
				List<uint> collection = new List<uint>();
				foreach (string str in keys) {
					collection.Add(uint.Parse(str));
				}
				return collection.ToArray();
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {
				int idIdx = header.findIndex("dungeon_id");
				int typeIdx = header.findIndex("require_type");
				// The dungeon id and type are read from the row by header position; the key
				// argument is not used.
				uint id = uint.Parse(row.values[idIdx]);
				AbstractMasterDungeonRequire.REQUIRE_TYPE requireType = (AbstractMasterDungeonRequire.REQUIRE_TYPE)uint.Parse(row.values[typeIdx]);
				return new MasterDungeonRequire(id, requireType);
			},
			csvs[0]
		);
		yield break;
	}

	public string[] getResPaths(string[] keys) {
		return new string[] { "Dungeon/MasterDungeonRequire" };
	}

	/// <summary>
	/// get.
	/// </summary>
	public MasterDungeonRequire get(uint dungeonId, AbstractMasterDungeonRequire.REQUIRE_TYPE requireType)
	{
		// The first record matching both dungeonId and requireType is returned; with no match the
		// result is null.
		foreach (Hashtable requireHash in _dungeonRequires.Values) {
			foreach (MasterDungeonRequire master in requireHash.Values) {
				if (master.dungeonId != dungeonId) {
					continue;
				}
				if (master.requireType != requireType) {
					continue;
				}
				return master;
			}
		}
		return null;
	}

	/// <summary>
	/// get list.
	/// </summary>
	public List<MasterDungeonRequire> getList(uint dungeonId)
	{
		List<MasterDungeonRequire> requireDatas = new List<MasterDungeonRequire>();
		// Full scan filtered on dungeonId only; an unknown id yields an empty list.
		foreach (Hashtable requireHash in _dungeonRequires.Values) {
			foreach (MasterDungeonRequire master in requireHash.Values) {
				if (master.dungeonId != dungeonId) {
					continue;
				}
				requireDatas.Add(master);
			}
		}
		return requireDatas;
	}

	/// <summary>
	/// is hero dungeon.
	/// </summary>
	public bool isHeroDungeon(uint dungeonId)
	{
		// True as soon as any requirement of the dungeon has type HERO_DUNGEON; a dungeon with no
		// requirements gives false.
		List<MasterDungeonRequire> requires = getList(dungeonId);
		foreach (MasterDungeonRequire master in requires) {
			if (master.requireType != AbstractMasterDungeonRequire.REQUIRE_TYPE.HERO_DUNGEON) {
				continue;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// is babel high floor.
	/// </summary>
	public bool isBabelHighFloor(uint dungeonId, uint floorId)
	{
		// The negated test equals floorId >= 49: dungeon 1 at floor 49 gives true, at floor 48
		// gives false, and any other dungeon gives false whatever the floor.
		return (dungeonId == DUNGEON_ID_BABLE) && !(floorId < FLOOR_ID_BABLE_HIGH);
	}

	///////////////////////////////////////////////////////////////////////////
}
