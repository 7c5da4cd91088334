/*
 * Loads the single MasterCheckWord csv into a table of MasterCheckWord entries keyed by uint id
 * and serves them by id. updateFromMaster must receive the csv named by getResPaths before get or
 * getAll find anything.
 */
using System.Collections;
using System.Collections.Generic;

public class MasterCheckWordDriver : AbstractDriver, IMasterDriver
{
	private Hashtable _checkWords = new Hashtable();
	
	public MasterCheckWordDriver() : base(new DRIVER_TYPE[1]) {}

	
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> ret = new List<AbstractData>();
		
		foreach(MasterCheckWord checkWord in _checkWords.Values)
		{
			ret.Add(checkWord);
		}
		
		return ret;
	}
	
	//---------------------------------------------------	// master
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// getResPaths ignores its argument, so null is passed just to count the expected csvs, one
		// here.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not csv or it isnt check word csv.");
		HeaderCSVObj checkWordCsv = csvs[0];
		Sys.assert(checkWordCsv.name.Equals("MasterCheckWord"), "csvs index 0 is not master check word.");
		
		_checkWords.Update<uint>(
			"id", key => uint.Parse(key),
			(h, r, key) => new MasterCheckWord(key),
			checkWordCsv);
		
		// The body runs only when the enumerator is first advanced, and the table is filled in
		// that single step.
		yield break;
	}
	
	//---------------------------------------------------
	public string[] getResPaths(string[] keys)
	{
		return new string[]{
			"Word/MasterCheckWord"
		};
	}
	
	public MasterCheckWord get(uint id)
	{
		Sys.assert(_checkWords.ContainsKey(id), "unknown id " + id);
		return (MasterCheckWord)_checkWords[id];
	}
	
	public Dictionary<uint, MasterCheckWord> getAll()
	{
		return _checkWords.ToDictionary<uint, MasterCheckWord>();
	}
}
