/*
 * Loads floor-level dungeon requirements from a single CSV into a table nested by dungeon_id,
 * floor_id and require_type, and answers lookups over it. getDatas, get and getList all walk the
 * same three levels of nested Hashtables down to the MasterDungeonFloorRequire records, so each
 * query is a full pass over every record. updateFromMaster must run before the queries find
 * anything; until then they return an empty list or null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master dungeon floor require driver.
/// </summary>
public class MasterDungeonFloorRequireDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////

	protected Hashtable	_dungeonFloorRequires = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterDungeonFloorRequireDriver()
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
		// The table is nested by key, so each level is walked down to the leaf records.
		foreach (Hashtable floorHash in _dungeonFloorRequires.Values) {
			foreach (Hashtable requireHash in floorHash.Values) {
				foreach (MasterDungeonFloorRequire master in requireHash.Values) {
					collection.Add(master);
				}
			}
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// Only csvs[0] is read below, so exactly one CSV is expected.
		Sys.assert(csvs.Length == 1, "csv is not dungeonFloorRequire or invalid.");
		// The three column names give the key levels; the first lambda turns a row's key texts
		// into numbers and the second builds the record for that row.
		_dungeonFloorRequires.Update<uint>(
			new string[]{ "dungeon_id", "floor_id", "require_type" },
			(string[] keys) => {
				// Each key text goes through uint.Parse, so a blank or non-numeric id fails here
				// instead of being skipped; for example {"3","12","1"} becomes {3,12,1}.
				List<uint> collection = new List<uint>();
				foreach (string str in keys) {
					collection.Add(uint.Parse(str));
				}
				return collection.ToArray();
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {
				// The record takes its ids straight from the row by header position, not from the
				// key argument.
				int dungeonIdIdx = header.findIndex("dungeon_id");
				int floorIdIdx = header.findIndex("floor_id");
				int requireTypeIdx = header.findIndex("require_type");
				uint dungeonId = uint.Parse(row.values[dungeonIdIdx]);
				uint floorId = uint.Parse(row.values[floorIdIdx]);
				// The number is cast to the enum without checking that it names a defined member.
				AbstractMasterDungeonRequire.REQUIRE_TYPE requireType = (AbstractMasterDungeonRequire.REQUIRE_TYPE)uint.Parse(row.values[requireTypeIdx]);
				return new MasterDungeonFloorRequire(dungeonId, floorId, requireType);
			},
			csvs[0]
		);
		yield break;
	}

	public string[] getResPaths(string[] keys) {
		// The keys argument is ignored and the same single path is always returned.
		return new string[] { "Dungeon/MasterDungeonFloorRequire" };
	}

	/// <summary>
	/// get.
	/// </summary>
	public MasterDungeonFloorRequire get(uint dungeonId, uint floorId, AbstractMasterDungeonRequire.REQUIRE_TYPE requireType)
	{
		// Linear scan rather than indexing the nested tables by the three keys; the first record
		// matching all three is returned, and null when none does.
		foreach (Hashtable floorHash in _dungeonFloorRequires.Values) {
			foreach (Hashtable requireHash in floorHash.Values) {
				foreach (MasterDungeonFloorRequire master in requireHash.Values) {
					if (master.dungeonId != dungeonId) {
						continue;
					}
					if (master.floorId != floorId) {
						continue;
					}
					if (master.requireType != requireType) {
						continue;
					}
					return master;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// get list.
	/// </summary>
	public List<MasterDungeonFloorRequire> getList(uint dungeonId, uint floorId)
	{
		List<MasterDungeonFloorRequire> collection = new List<MasterDungeonFloorRequire>();
		// Collects every requirement type for one dungeon floor; the result is an empty list,
		// never null, when nothing matches.
		foreach (Hashtable floorHash in _dungeonFloorRequires.Values) {
			foreach (Hashtable requireHash in floorHash.Values) {
				foreach (MasterDungeonFloorRequire master in requireHash.Values) {
					if (master.dungeonId != dungeonId) {
						continue;
					}
					if (master.floorId != floorId) {
						continue;
					}
					collection.Add(master);
				}
			}
		}
		return collection;
	}

	///////////////////////////////////////////////////////////////////////////
}
