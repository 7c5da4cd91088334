/*
 * Loads enemy definitions from two CSVs into one table keyed by enemyId: MasterEnemy rows first,
 * then MasterEliminator rows, with the same key parsing. The CSVs must arrive in the order
 * getResPaths lists them, which updateFromMaster checks by count and by name. Lookups then read
 * that shared table, by id, as a whole, or filtered by series.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master enemy driver.
/// </summary>
public class MasterEnemyDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////
	public const uint DUMMY_ELIMINATOR_ENEMY_ID_OFFSET = 20000;
	/// <summary>
	/// Evaluates to 20001, the offset 20000 plus 1.
	/// </summary>
	public const uint DUMMY_ELIMINATOR_ID = DUMMY_ELIMINATOR_ENEMY_ID_OFFSET + 1;

	protected Hashtable _enemys = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterEnemyDriver()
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
		foreach (MasterEnemy master in _enemys.Values) {
			collection.Add(master);
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// Comparing against getResPaths ties the expected count, two, to the resource list.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not item csv or it isnt enemy csv.");
		HeaderCSVObj enemyCsv = csvs[0];
		HeaderCSVObj eliminatorCsv = csvs[1];
		Sys.assert(enemyCsv.name.Equals("MasterEnemy"), "csvs index 0 is not master enemy.");
		Sys.assert(eliminatorCsv.name.Equals("MasterEliminator"), "csvs index 1 is not master eliminator.");

		// Each MasterEnemy is built from its parsed enemyId alone; the header and row are passed
		// to the factory but not read here.
		_enemys.Update<uint>(
			"enemyId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterEnemy master = new MasterEnemy(key);
				return master;
			},
			enemyCsv
		);

		// The eliminator CSV fills the same _enemys table, so its entries come back from get,
		// getAll and getBySeries like ordinary enemies.
		_enemys.Update<uint>(
			"enemyId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterEliminator master = new MasterEliminator(key);
				return master;
			},
			eliminatorCsv
		);
		yield break;
	}

	public string[] getResPaths(string[] keys) {
		return new string[] { "Enemy/MasterEnemy", "Enemy/MasterEliminator" };
	}

	/// <summary>
	/// get.
	/// </summary>
	public MasterEnemy get(uint enemyId)
	{
		// The Hashtable indexer gives null for a missing key, so the id is checked first and
		// reported with its value.
		Sys.assert(_enemys.ContainsKey(enemyId), "unknown enemyId. " + enemyId);
		return (MasterEnemy)_enemys[enemyId];
	}

	/// <summary>
	/// get all.
	/// </summary>
	public Dictionary<uint, MasterEnemy> getAll()
	{
		return _enemys.ToDictionary<uint, MasterEnemy>();
	}

	/// <summary>
	///対象シリーズ IDのエネミー情報を取得.
	/// </summary>
	public List<MasterEnemy> getBySeries(uint seriesId)
	{
		List<MasterEnemy> enemyList = new List<MasterEnemy>();
		// Linear filter on seriesId; a series with no enemies gives an empty list.
		foreach (MasterEnemy master in _enemys.Values) {
			if (master.seriesId != seriesId) {
				continue;
			}
			enemyList.Add(master);
		}
		return enemyList;
	}
	///////////////////////////////////////////////////////////////////////////
}
