/*
 * Loads the single MasterRanking CSV into a Hashtable keyed by the uint rankingId column and
 * serves lookups from it. updateFromMaster must run before the getters. get asserts on unknown
 * ids, while isExist lets callers check first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MasterRankingDriver : AbstractDriver, IMasterDriver {
	protected Hashtable _rankings = new Hashtable();

    public MasterRankingDriver() : base(DRIVER_TYPE.MASTER) {

	}
	public override List<AbstractData> getDatas(){
		List<AbstractData> ret = new List<AbstractData> ();
		foreach (MasterRanking data in _rankings.Values) {
			ret.Add (data);
		}
		return ret;
	}

	/// <summary>
	/// All rankings are built in one step; the yield break only ends the enumerator.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs){
        Sys.assert(csvs.Length == getResPaths(null).Length, "There is not question csv or it isnt mission csv.");

        HeaderCSVObj rankingCSV = csvs[0];

        Sys.assert(rankingCSV.name.Equals("MasterRanking"), "csvs index 0 is not master ranking.");

        _rankings.Update<uint>("rankingId",
			(key)=>{
				return uint.Parse (key);
			},
			(h,r,key)=>{
				MasterRanking masterRanking = new MasterRanking (key);
				return masterRanking;
            },
            rankingCSV
        );
		yield break;
    }
	public string[] getResPaths(string[] keys){
		return new string[1]{ "Ranking/MasterRanking" };
    }

	public bool isExist(uint rankingId){
		return _rankings.ContainsKey(rankingId);
	}
	public MasterRanking get(uint rankingId){
        Sys.assert(_rankings.ContainsKey(rankingId), "unknown rankingId. " + rankingId);
        return (MasterRanking)_rankings[rankingId];
	}
	public Dictionary<uint, MasterRanking> getAll() {
		return _rankings.ToDictionary<uint, MasterRanking> ();
    }
	/// <summary>
	/// Returns a new list sorted ascending by dispId, so reordering it leaves the table untouched.
	/// Rankings with equal dispIds have no guaranteed order.
	/// </summary>
	public List<MasterRanking> getAllSortedDispId() {
		List<MasterRanking> ret = new List<MasterRanking> (_rankings.ToValueList<MasterRanking>());
		ret.Sort ((MasterRanking a, MasterRanking b) => (int)(a.dispId - b.dispId));
		return ret;
    }
}
