/*
 * Loads player level rows from one CSV into a table keyed by level, records the highest level
 * seen, and maps experience totals to levels. updateFromMaster must run before levelMax, getLevel
 * or getLevelByExp give meaningful results; until then levelMax is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master player driver.
/// </summary>
public class MasterPlayerDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////

	private uint _levelMax;

	/// <summary>
	/// Keyed by the level number parsed from the level column.
	/// </summary>
	private Hashtable _level = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterPlayerDriver()
		: base(
			DRIVER_TYPE.MASTER
		)
	{
	}
	
	/// <summary>
	/// return level max.
	/// </summary>
	public uint levelMax { get{ return _levelMax; } }

	/// <summary>
	/// get datas.
	/// </summary>
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> collection = new List<AbstractData>();
		foreach (MasterLevel master in _level.Values) {
			collection.Add(master);
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt dungeons csvs.");
		_level.Update<uint>(
			"level",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {
				MasterLevel master = new MasterLevel(key);
				return master;
			},
			csvs[0]
		);

		// _levelMax starts at 0 and is raised to each level not below it, ending at the highest
		// level loaded; levels 1 to 50 give 50.
		foreach (MasterLevel master in _level.Values) {
			if (master.level < _levelMax) {
				continue;
			}
			_levelMax = master.level;
		}
		yield break;
	}

	public string[] getResPaths(string[] keys) {
		return new string[] { "Player/MasterLevel" };
	}

	/// <summary>
	/// get level.
	/// </summary>
	public MasterLevel getLevel(uint level)
	{
		Sys.assert(_level.ContainsKey(level), "unknown level. " + level);
		return (MasterLevel)_level[level];
	}

	/// <summary>
	/// get level.
	/// </summary>
	public MasterLevel getLevelByExp(uint exp)
	{
		// Picks the highest level whose exp requirement is at most the given exp. With levels 1
		// (exp 0), 2 (exp 100) and 3 (exp 250), exp 180 passes levels 1 and 2 and returns level 2,
		// and exp 250 returns level 3.
		MasterLevel ret = null;
		foreach (MasterLevel master in _level.Values) {
			if (master.exp > exp) {
				continue;
			}
			if (ret == null) {
				ret = master;
				continue;
			}
			if (ret.level > master.level) {
				continue;
			}
			ret = master;
		}
		// If exp is below every level's requirement, no row qualifies and ret stays null, which
		// this assert reports.
		Sys.assert(ret != null, "calc level failed. " + exp);
		return ret;
	}

	/// <summary>
	/// get all.
	/// </summary>
	public Dictionary<uint, MasterLevel> getAll()
	{
		return _level.ToDictionary<uint, MasterLevel>();
	}

	///////////////////////////////////////////////////////////////////////////
}
