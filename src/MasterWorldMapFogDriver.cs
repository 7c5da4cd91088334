/*
 * Keeps the world-map fog master rows in a Hashtable keyed by uint fogId, filled from the one csv
 * that getResPaths names. The iterator updateFromMaster fills the table only when enumerated; get,
 * getAll and getDatas read it afterwards.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ワールドマップのフォグのマスターデータドライバ
/// </summary>
public class MasterWorldMapFogDriver : AbstractDriver, IMasterDriver {
	//================================================================================
	// Member
	//================================================================================
	private Hashtable						_fogs = new Hashtable();


	//================================================================================
	// 実装
	//================================================================================
	public MasterWorldMapFogDriver() : base(AbstractDriver.DRIVER_TYPE.MASTER) {;}

	//============================================================
	// データ取得
	//------------------------------
	public override List<AbstractData> getDatas() {
		// Order follows Hashtable enumeration, not fogId.
		var ret = new List<AbstractData>();
		foreach(AbstractData data in _fogs.Values) {
			ret.Add(data);
		}
		return ret;
	}

	//============================================================
	// ResourcesPathインタフェース
	//------------------------------
	public string[]							getResPaths(string[] keys) {
		// keys is ignored; the single path sets the csv count that updateFromMaster expects.
		return new string[]{"WorldMap/MasterWorldMapFog"};
	}

	//============================================================
	// IMasterDriverインタフェース
	//------------------------------
	public IEnumerator						updateFromMaster(HeaderCSVObj[] csvs) {
		//引数チェック
		Sys.assert((csvs.Length == getResPaths(null).Length), "There is not enough csv or it isnt WorldMapFogs csvs.");
		var fogCsv = csvs[0]; 
		Sys.assert(fogCsv.name.Equals("MasterWorldMapFog"), "csvs index 0 is not master world map fog.");

		//アップデート処理
		_fogs.Update
			(
				"fogId"
				,key => uint.Parse(key)
				,
				(h, r, key) => {
					// Each entry is built with its parsed fogId, and the entry reads its remaining
					// fields from the row using the header.
					var data = new MasterWorldMapFog(key);
					data.deserializeMaster(h, r);
					return data;
				}
				
				,fogCsv
			);

		// Completes in one MoveNext with no intermediate yield.
		yield break;
	}


	//============================================================
	// メソッド
	//------------------------------
	/// <summary>
	/// フォグの情報を取得する。
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="fogId">Fog identifier.</param>
	public MasterWorldMapFog						get(uint fogId) {
		// An unknown fogId fails the assertion; if execution continues, the result is null.
		Sys.assert(_fogs.ContainsKey(fogId), "Fog id is invalid id = " + fogId);
		return (_fogs[fogId] as MasterWorldMapFog);
	}

	/// <summary>
	/// フォグの情報を全て取得する。
	/// </summary>
	/// <returns>フォグの情報群.</returns>
	public Dictionary<uint, MasterWorldMapFog>		getAll() {
		return _fogs.ToDictionary<uint, MasterWorldMapFog>();
	}
}
