/*
 * Loads tutorial player records from one CSV, keyed by uint playerId, and returns the records
 * placed on a given floor.
 */
using System.Collections;
using System.Collections.Generic;

public class MasterTutorialRealPlayerDriver : AbstractDriver, IMasterDriver {

	private Hashtable _tutorialRealPlayers = new Hashtable();

    public MasterTutorialRealPlayerDriver() : base(DRIVER_TYPE.MASTER) {
	}

	/// <summary>
	/// Returns null rather than a list, so these records are not exposed through getDatas.
	/// </summary>
	public override List<AbstractData> getDatas(){
		return null;
	}
	public string[] getResPaths(string[] keys){
		return new string[1]{ "Tutorial/MasterTutorialRealPlayer" };
    }
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs){
		Sys.assert( csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt tutorials csvs." );

		_tutorialRealPlayers.Update<uint> (
			"playerId",
			(k)=>{
				return uint.Parse(k);
			},
			(h,r,k)=>{
				// Records are built with no key and filled entirely by deserializeMaster; the
				// playerId key exists only in the Hashtable.
				MasterTutorialRealPlayer tutorialRealPlayer = new MasterTutorialRealPlayer();
				tutorialRealPlayer.deserializeMaster(h, r);
				return tutorialRealPlayer;
			},
			csvs[0]
		);
		yield break;
	}

	/// <summary>
	/// Scans every record, so the cost grows with the table. Returns an empty list when no record
	/// has that floorId.
	/// </summary>
	public List<MasterTutorialRealPlayer> getByFloorId(uint floorId){
		List<MasterTutorialRealPlayer> val = new List<MasterTutorialRealPlayer> ();

		foreach (MasterTutorialRealPlayer data in _tutorialRealPlayers.Values) {
			if (data.floorId != floorId) continue;
			val.Add (data);
		}

		return val;
	}
}
