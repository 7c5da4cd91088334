/*
 * Keeps the world-map continent master rows in a Hashtable keyed by uint continent id. The table
 * is filled from the single csv that getResPaths names and read through get, getAll and getDatas.
 * updateFromMaster is an iterator, so the table changes only once the caller enumerates it.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ワールドマップ大陸のマスターデータドライバ
/// </summary>
public class MasterWorldMapContinentDriver : AbstractDriver, IMasterDriver {
	//================================================================================
	// Member
	//================================================================================
	private Hashtable						_continents = new Hashtable();


	//================================================================================
	// 実装
	//================================================================================
	public MasterWorldMapContinentDriver() : base(AbstractDriver.DRIVER_TYPE.MASTER) {;}

	//============================================================
	// データ取得
	//------------------------------
	public override List<AbstractData> getDatas() {
		// Hashtable enumeration order is unspecified, so the list is not sorted by id.
		var ret = new List<AbstractData>();
		foreach(AbstractData data in _continents.Values) {
			ret.Add(data);
		}
		return ret;
	}

	//============================================================
	// ResourcesPathインタフェース
	//------------------------------
	public string[] getResPaths(string[] keys) {
		// keys is ignored; updateFromMaster checks the csv count against this array's length of
		// one.
		return new string[]{"WorldMap/MasterWorldMapContinent"};
	}

	//============================================================
	// IMasterDriverインタフェース
	//------------------------------
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) {
		//引数チェック
		Sys.assert((csvs.Length == getResPaths(null).Length), "There is not enough csv or it isnt WorldMapContinents csvs.");
		var continentCsv = csvs[0]; 
		Sys.assert(continentCsv.name.Equals("MasterWorldMapContinent"), "csvs index 0 is not master world map continent.");

		//アップデート処理
		_continents.Update
			(
				"continentId"
				,key => uint.Parse(key)
				,
				(h, r, key) => {
					// The parsed continentId is passed to the constructor and the row is
					// deserialized against the header, so each entry carries its own id.
					var data = new MasterWorldMapContinent(key);
					data.deserializeMaster(h, r);
					return data;
				}
				
				,continentCsv
			);

		// All the work runs on the first MoveNext; there is no intermediate yield.
		yield break;
	}


	//============================================================
	// メソッド
	//------------------------------
	/// <summary>
	/// 大陸情報を取得する。
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="continentId">Continent identifier.</param>
	public MasterWorldMapContinent						get(uint continentId) {
		// Unknown ids fail the assertion; if the assertion does not halt, the indexer yields null.
		Sys.assert(_continents.ContainsKey(continentId), "Continent id is invalid id = " + continentId);
		return (_continents[continentId] as MasterWorldMapContinent);
	}

	/// <summary>
	/// 大陸の情報を全て取得する。
	/// </summary>
	/// <returns>大陸の情報群.</returns>
	public Dictionary<uint, MasterWorldMapContinent>		getAll() {
		return _continents.ToDictionary<uint, MasterWorldMapContinent>();
	}
}
