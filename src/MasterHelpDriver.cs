/*
 * Loads help pages and their items from two csvs and serves pages by uint helpId. updateFromMaster
 * groups the items csv by helpId first, then builds each MasterHelp with its item list, so items
 * must be grouped before the help table is filled.
 */
using System.Collections;
using System.Collections.Generic;

public class MasterHelpDriver : AbstractDriver, IMasterDriver
{
	private Hashtable _helps = new Hashtable();
	
	public MasterHelpDriver() : base(new DRIVER_TYPE[1]) {}

	
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> ret = new List<AbstractData>();
		
		foreach (MasterHelp help in _helps.Values)
		{
			ret.Add(help);
		}
		
		return ret;
	}
	
	//---------------------------------------------------	// master
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt dungeons csvs.");
		HeaderCSVObj helpCsv = csvs[0];
		HeaderCSVObj helpItemsCsv = csvs[1];
		Sys.assert(helpCsv.name.Equals("MasterHelp"), "csvs index 0 is not master help.");
		Sys.assert(helpItemsCsv.name.Equals("MasterHelpItems"), "csvs index 0 is not master help items.");

		// A helpId with no item rows makes helpItems[key] throw KeyNotFoundException inside the
		// factory below.
		Dictionary<uint, List<MasterHelpItem>> helpItems = createHelpItems(helpItemsCsv);
		
		_helps.Update<uint>(
			"id", key => uint.Parse(key),
			(h, r, key) => new MasterHelp(helpItems[key]),
			helpCsv);
		
		yield break;
	}
	
	//---------------------------------------------------
	public string[] getResPaths(string[] keys)
	{
		return new string[]{
			"Help/MasterHelp",
			"Help/MasterHelpItems",
		};
	}

	public MasterHelp get(uint helpId)
	{
		Sys.assert(_helps.ContainsKey(helpId), "unknown helpId " + helpId);
		return (MasterHelp)_helps[helpId];
	}
	
	public Dictionary<uint, MasterHelp> getAll()
	{
		return _helps.ToDictionary<uint, MasterHelp>();
	}
	
	//---------------------------------------------------
	private Dictionary<uint, List<MasterHelpItem>> createHelpItems(HeaderCSVObj csv)
	{
		Hashtable allHelpItems = new Hashtable();
		// Four columns are named but the key joins only helpId, itemId and title with '-'; for
		// example 5, 2, Intro gives "5-2-Intro", whose first segment parses back to helpId 5.
		allHelpItems.Update<string>(
			new string[]{"helpId", "itemId", "title", "content"},
			keys => string.Empty + keys[0] + "-" + keys[1] + "-" + keys[2],
			(h, r, key) => new MasterHelpItem(),
			csv);
		
		var retDic = new Dictionary<uint, List<MasterHelpItem>>();
		foreach (DictionaryEntry pair in allHelpItems)
		{
			string store = (string)pair.Key;
			string[] splits = store.Split('-');
			uint helpId = uint.Parse(splits[0]);
			
			if (!retDic.ContainsKey(helpId))
			{
				retDic.Add(helpId, new List<MasterHelpItem>());
			}
			
			retDic[helpId].Add((MasterHelpItem)pair.Value);
		}

		// Hashtable enumeration leaves items in no set order, so each list is sorted by item id,
		// comparing the difference of the two ids cast to int.
		foreach (List<MasterHelpItem> items in retDic.Values)
		{
			items.Sort((MasterHelpItem a, MasterHelpItem b) => { return (int)(a.id - b.id); });
		}
			
		return retDic;
	}
}
