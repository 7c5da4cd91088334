/*
 * Loads enemy floor skills from a CSV into a table keyed by skillId and serves them by id or as a
 * whole. updateFromMaster must run first; get checks that the id exists before casting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master enemy floor skill driver.
/// </summary>
public class MasterEnemyFloorSkillDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////

	protected Hashtable _enemyFloorSkills = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterEnemyFloorSkillDriver()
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
		foreach (MasterEnemyFloorSkill master in _enemyFloorSkills.Values) {
			collection.Add(master);
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// At least one CSV is required; any beyond csvs[0] are ignored.
		Sys.assert(csvs.Length > 0, "There is not enough num csvs.");
		HeaderCSVObj csv = csvs[0];
		_enemyFloorSkills.Update<uint>(
			"skillId",
			(string key) => {
				// The skillId text is parsed as uint, so get must be called with the same numeric
				// id.
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {
				// Only the parsed key is passed to the record; header and row are not read here.
				return new MasterEnemyFloorSkill(key);
			},
			csv
		);
		yield break;
	}

	public string[] getResPaths(string[] keys) {
		return new string[] { "Enemy/EnemyFloorSkill/MasterEnemyFloorSkill" };
	}

	/// <summary>
	/// get.
	/// </summary>
	public MasterEnemyFloorSkill get(uint enemyFloorSkillId)
	{
		// The Hashtable indexer gives null for a missing key, so the id is checked first to report
		// which one was unknown.
		Sys.assert(_enemyFloorSkills.ContainsKey(enemyFloorSkillId), "unknown enemyFloorSkillId. " + enemyFloorSkillId);
		return (MasterEnemyFloorSkill)_enemyFloorSkills[enemyFloorSkillId];
	}

	/// <summary>
	/// get all.
	/// </summary>
	public Dictionary<uint, MasterEnemyFloorSkill> getAll()
	{
		// Turns the untyped table into a dictionary typed by skill id.
		return _enemyFloorSkills.ToDictionary<uint, MasterEnemyFloorSkill>();
	}

	///////////////////////////////////////////////////////////////////////////
}
