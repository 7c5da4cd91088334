/*
 * Loads ex rankers and their words from two csvs and serves rankers by uint id. updateFromMaster
 * first groups the words csv by exRankerId, then builds each MasterExRanker with its group, so the
 * words must be grouped before the ranker table is filled. getDatas, get, isExist and getAll read
 * the resulting table.
 */
using System.Collections;
using System.Collections.Generic;

public class MasterExRankerDriver : AbstractDriver, IMasterDriver
{
	protected Hashtable _exRankers = new Hashtable();
	
	public MasterExRankerDriver() : base(new DRIVER_TYPE[1]) {}

	
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> ret = new List<AbstractData>();
		
		foreach (MasterExRanker exRanker in _exRankers.Values)
		{
			ret.Add(exRanker);
		}
		
		return ret;
	}
	
	//---------------------------------------------------	// master
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt dungeons csvs.");
		HeaderCSVObj exRankerCsv = csvs[0];
		HeaderCSVObj exRankerWordsCsv = csvs[1];
		Sys.assert(exRankerCsv.name.Equals("MasterExRanker"), "csvs index 0 is not master ex ranker.");
		Sys.assert(exRankerWordsCsv.name.Equals("MasterExRankerWords"), "csvs index 0 is not master ex ranker words.");

		// Built first because the ranker factory below looks up each id in it; a ranker id with no
		// words row makes the Dictionary indexer throw KeyNotFoundException.
		Dictionary<uint, List<MasterExRankerWords>> exRankerWords = createExRankerWords(exRankerWordsCsv);
		
		_exRankers.Update<uint>(
			"id", key => uint.Parse(key),
			(h, r, key) => new MasterExRanker(exRankerWords[key]),
			exRankerCsv);
		
		yield break;
	}

	//---------------------------------------------------
	public string[] getResPaths(string[] keys)
	{
		return new string[]{
			"ExRanker/MasterExRanker",
			"ExRanker/MasterExRankerWords",
		};
	}
	
	public bool isExist(uint exRankerId)
	{
		return _exRankers.ContainsKey(exRankerId);
	}
	
	public MasterExRanker get(uint exRankerId)
	{
		Sys.assert(_exRankers.ContainsKey(exRankerId), "unknown exRankerId " + exRankerId);
		return (MasterExRanker)_exRankers[exRankerId];
	}
	
	public Dictionary<uint, MasterExRanker> getAll()
	{
		return _exRankers.ToDictionary<uint, MasterExRanker>();
	}
	
	//---------------------------------------------------
	private Dictionary<uint, List<MasterExRankerWords>> createExRankerWords(HeaderCSVObj csv)
	{
		Hashtable allWords = new Hashtable();
		// Rows are keyed by exRankerId, word and motion joined with '-', so rows agreeing on all
		// three share one key; for example 3, hi, 2 gives "3-hi-2".
		allWords.Update<string>(
			new string[]{"exRankerId", "word", "motion"},
			keys => string.Empty + keys[0] + "-" + keys[1] + "-" + keys[2],
			(h, r, key) => new MasterExRankerWords(),
			csv);
		
		var retDic = new Dictionary<uint, List<MasterExRankerWords>>();
		foreach (DictionaryEntry pair in allWords)
		{
			string store = (string)pair.Key;
			// Only the first segment is read, so a word containing '-' still yields the right id:
			// "3-hi-2" gives 3. Word order within each list follows Hashtable enumeration.
			string[] splits = store.Split('-');
			uint exRankerId = uint.Parse(splits[0]);
			
			if (!retDic.ContainsKey(exRankerId))
			{
				retDic.Add(exRankerId, new List<MasterExRankerWords>());
			}
			
			retDic[exRankerId].Add((MasterExRankerWords)pair.Value);
		}
		
		return retDic;
	}
}
