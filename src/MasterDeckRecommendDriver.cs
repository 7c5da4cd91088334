/*
 * Loads deck recommendation master rows into a Hashtable keyed by recommendId and serves them one
 * by one or all together. Each row builds its own MasterDeckRecommend from the header and row
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// デッキ推奨マスタ駆動クラス.
/// </summary>
public class MasterDeckRecommendDriver : AbstractDriver , IMasterDriver {

	#region Member Variables

	/// <summary>
	/// Maps a boxed uint recommendId to a MasterDeckRecommend; lookups must use uint keys.
	/// </summary>
	protected Hashtable _recommend = new Hashtable();

	#endregion

	#region Methods

	/// <summary>
	/// Initializes a new instance of the<see cref="MasterDeckRecommendDriver" /> class.
	/// </summary>
	public MasterDeckRecommendDriver() : base(new AbstractDriver.DRIVER_TYPE[]{AbstractDriver.DRIVER_TYPE.MASTER}) {}

	/// <summary>
	/// <see cref="AbstractDriver.getDatas" />の実装.
	/// </summary>
	public override List<AbstractData> getDatas() {
		var result = new List<AbstractData>();
		foreach(AbstractData data in _recommend.Values) {
			result.Add(data);
		}
		return result;
	}

	/// <summary>
	/// マスタからデッキ推奨データを作成する.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) {
		// Requires exactly as many CSVs as getResPaths lists, which is one; both fewer and more
		// CSVs fail.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt dungeons csvs.");

		var recommendCsv   = csvs[0];
		Sys.assert(recommendCsv.name.Equals("MasterDeckRecommend"), "csvs index 0 is not master deck recommend.");

		_recommend.Update<uint>("recommendId", delegate(string key) {
			return uint.Parse(key);
		}, delegate(CSVObj.Row h, CSVObj.Row r, uint key) {
			// Here each object reads its own fields through deserializeMaster with the header and
			// row, instead of only receiving the key.
			var data = new MasterDeckRecommend(key);
			data.deserializeMaster(h, r);
			return data;
		}, recommendCsv);

		yield break;
	}

	/// <summary>
	/// <see cref="AbstractDriver.getResPaths" />の実装.
	/// </summary>
	public string[] getResPaths(string[] keys) {
		return new string[]{
			"Deck/" + "MasterDeckRecommend",
		};
	}

	/// <summary>
	/// recommendIdでデッキ推奨データを取得する.
	/// </summary>
	public MasterDeckRecommend get(uint recommendId) {
		Sys.assert(_recommend.ContainsKey(recommendId), "unknown recommendId. " + recommendId);
		// The assertion runs before the cast, so an unknown ID is reported by value rather than
		// showing up as a null result.
		return (MasterDeckRecommend)_recommend[recommendId];
	}

	/// <summary>
	/// メモリ上に存在する全ての<see cref="MasterDeckRecommend"/>データを取得する.
	/// </summary>
	public Dictionary<uint, MasterDeckRecommend> getAll() {
		return _recommend.ToDictionary<uint, MasterDeckRecommend>();
	}

	#endregion
}
