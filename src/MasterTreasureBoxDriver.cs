/*
 * Loads the single treasure-box CSV into a Hashtable keyed by MasterTreasureBox.TYPE and returns
 * boxes by type. The type column is parsed as an int and cast to the enum, so any integer is
 * accepted as a key, even one with no named TYPE value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MasterTreasureBoxDriver:AbstractDriver, IMasterDriver {
	protected Hashtable _boxes = new Hashtable();

	public MasterTreasureBoxDriver():base(DRIVER_TYPE.MASTER){
		
	}
	public override List<AbstractData> getDatas(){
		List<AbstractData> ret = new List<AbstractData> ();
		foreach (MasterTreasureBox data in _boxes.Values) {
			ret.Add(data);
		}
		return ret;
	}

	/// <summary>
	/// Only the CSV count is checked here; the CSV's name is not compared.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs){
		Sys.assert (csvs.Length == 1,"There is not item csv or it isnt item csv.");

		_boxes.Update<MasterTreasureBox.TYPE>(
			"type",
			(key)=>{
				return (MasterTreasureBox.TYPE)int.Parse (key);
			},
			(h,r,key)=>{
				MasterTreasureBox treaseureBox = new MasterTreasureBox (key);
				return treaseureBox;
			},
			csvs[0]
		);
		yield break;
    }
	public string[] getResPaths(string[] keys){
		return new string[1] { "TreasureBox/MasterTreasureBox" };
    }

	public MasterTreasureBox get(MasterTreasureBox.TYPE type){
		Sys.assert (_boxes.ContainsKey (type),"unknown type. "+type);
		return (MasterTreasureBox) _boxes [type];
    }
	public Dictionary<MasterTreasureBox.TYPE, MasterTreasureBox> getAll() {
		return _boxes.ToDictionary<MasterTreasureBox.TYPE, MasterTreasureBox> ();
    }
}
