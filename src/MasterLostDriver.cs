/*
 * Loads lost entries and series from two CSVs into separate tables keyed by lostId and seriesId,
 * and answers lookups over both. The CSVs must arrive in getResPaths order, lost first and series
 * second, which updateFromMaster checks by count and name. getDatas exposes only the lost entries.
 * getDungeonsBySeriesId also reads the dungeon master held by the DataManager singleton, so that
 * driver must already be loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// master lost driver.
/// </summary>
public class MasterLostDriver : AbstractDriver, IMasterDriver
{
	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// カテゴリ.
	/// </summary>
	public enum CATEGORY
	{
		NORMAL	= 0,	//ノーマル
		RARE	= 1,	//レア
		CLEAR	= 2,	//クリア
    }
	
	/// <summary>
	/// 種別.
	/// </summary>
	public enum LOST_TYPE
	{
		SERIES	= 0,	//シリーズコンプ
		ENEMY	= 1,	//エネミー
	}
	public const uint INVALID_LOST_ID   = 0;
	public const uint NO_SERIES_ID      = 0;
	/// <summary>
	/// Three offsets 10000 apart, named like the three CATEGORY values; both dummy ids below sit on
	/// the normal offset, giving 10001 and 10002.
	/// </summary>
	public const uint DUMMY_NORMAL_LOST_ID_OFFSET   = 10000;
	public const uint DUMMY_RARE_LOST_ID_OFFSET     = 20000;
	public const uint DUMMY_CLEAR_LOST_ID_OFFSET    = 30000;
	public const uint DUMMY_HOMUNCULUS_ID = (DUMMY_NORMAL_LOST_ID_OFFSET + 1);
	/// <summary>
	/// Not the same value as MasterEnemyDriver.DUMMY_ELIMINATOR_ID, which is 20001.
	/// </summary>
	public const uint DUMMY_ELIMINATOR_ID = (DUMMY_NORMAL_LOST_ID_OFFSET + 2);

	protected Hashtable _losts = new Hashtable();
	/// <summary>
	/// Series records live apart from lost records; getSeries, getAllSeries and isSeriesGet read
	/// only this table.
	/// </summary>
	protected Hashtable _series = new Hashtable();

	///////////////////////////////////////////////////////////////////////////

	/// <summary>
	///  constructor
	/// </summary>
	public MasterLostDriver()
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
		// Only lost records are returned; series records are never included.
		foreach (MasterSeriesLost master in _losts.Values) {
			collection.Add(master);
		}
		return collection;
	}

	/// <summary>
	/// update from master.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// The expected count, two, follows getResPaths, so both CSVs must be present.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not item csv or it isnt item csv.");
		HeaderCSVObj lostCsv = csvs[0];
		HeaderCSVObj seriesCsv = csvs[1];
		Sys.assert(lostCsv.name.Equals("MasterLost"), "csvs index 0 is not master lost.");
		Sys.assert(seriesCsv.name.Equals("MasterSeries"), "csvs index 0 is not master series.");

		_losts.Update<uint>(
			"lostId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterSeriesLost master = new MasterSeriesLost(key);
				return master;
			},
			lostCsv
		);

		// Series rows are keyed by the parsed seriesId in this second table, independent of the
		// lost table.
		_series.Update<uint>(
			"seriesId",
			(string key) => {
				return uint.Parse(key);
			},
			(CSVObj.Row header, CSVObj.Row row, uint key) => {	
				MasterSeries master = new MasterSeries(key);
				return master;
			},
			seriesCsv
		);
		yield break;
	}

	public string[] getResPaths(string[] keys) {
		return new string[] { "Lost/MasterLost", "Lost/MasterSeries" };
	}

	// ロスト帳関連

	/// <summary>
	/// get lost.
	/// </summary>
	public MasterSeriesLost getLost(uint lostId)
	{
		// The indexer alone would give null for an unknown id, so the id is checked first.
		Sys.assert(_losts.ContainsKey(lostId), "unknown lostId. " + lostId);
		return (MasterSeriesLost)_losts[lostId];
	}

	/// <summary>
	/// 対象シリーズ ID に紐づくマスターデータ取得.
	/// </summary>
	public List<MasterSeriesLost> getLostWithSeries(uint seriesId)
	{
		List<MasterSeriesLost> ret = new List<MasterSeriesLost>();
		// Full scan of lost records; a series with none gives an empty list.
		foreach (MasterSeriesLost master in _losts.Values) {
			if (master.seriesId == seriesId) {
				ret.Add(master);
			}
		}
		return ret;
	}

	public Dictionary<uint, MasterSeriesLost> getAllLost() {
		return _losts.ToDictionary<uint, MasterSeriesLost>();
	}

	/// <summary>
	/// get series.
	/// </summary>
	public MasterSeries getSeries(uint seriesId)
	{
		Sys.assert(_series.ContainsKey(seriesId), "unknown seriesId. " + seriesId);
		return (MasterSeries)_series[seriesId];
	}
	
	public Dictionary<uint, MasterSeries> getAllSeries() {
		return _series.ToDictionary<uint, MasterSeries>();
	}

	/// <summary>
	/// 指定した seriesId の 対象ダンジョンリストを取得する.
	/// </summary>
	public MasterDungeon[] getDungeonsBySeriesId(uint seriesId) {
		List<MasterDungeon> dungeonList = new List<MasterDungeon>();
		// Reads the dungeon driver from the DataManager singleton, not from this driver, so
		// dungeon masters must already be loaded.
		MasterDungeonDriver dungeonDriver = DataManager.getInstance().masterDungeon;
		Dictionary<uint, MasterDungeon> dungeons = dungeonDriver.getAll();
		foreach(KeyValuePair<uint, MasterDungeon> pair in dungeons) {
			// 対象のシリーズを含むダンジョン
			foreach(uint id in pair.Value.seriesIds) {
				// There is no break, so a dungeon listing the same series id twice is added twice.
				if(id == seriesId) {
					dungeonList.Add(pair.Value);
				}
			}
		}
		return dungeonList.ToArray();
	}

	public bool isSeriesGet( uint seriesId ) {
		// Only checks that the id is present in the loaded series table.
		return _series.ContainsKey( seriesId );
	}

	///////////////////////////////////////////////////////////////////////////
}
