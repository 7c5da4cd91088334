/*
 * Loads several message csvs into per-kind tables that map a message id to its pages in page
 * order, and serves them through typed getters. UPDATES ties each csv name to a DATA slot and the
 * parser for its message type. getResPaths derives the resource paths from those names, and
 * updateFromMaster clears every slot, then routes each incoming csv by name into its slot. All
 * getters read _messages through getMessages, which converts one slot to a typed dictionary.
 */
using System.Collections;
using System.Collections.Generic;

public class MasterMessageDriver : AbstractDriver, IMasterDriver
{
	private enum DATA{SHOP = 0, SHOP_BUY_SUCCESS, CONTINUE, ESCAPE_START, ESCAPE_SUCCESS, DUNGEON_TIPS}
	/// <summary>
	/// Adding the same name twice would make this initializer throw, and csvs whose names are
	/// missing here are skipped by updateFromMaster.
	/// </summary>
	private static readonly Hashtable UPDATES = new Hashtable(){
			{"MasterShopConfirmMessage", 				new DataUpdate(DATA.SHOP, 				updateShop						)},
			{"MasterShopBuySuccessMessage", 			new DataUpdate(DATA.SHOP_BUY_SUCCESS, 	updateShopBuySuccess			)},
			{"MasterContinueMessage", 					new DataUpdate(DATA.CONTINUE, 			updateContinue					)},
			{"MasterEscapeStartMessage", 				new DataUpdate(DATA.ESCAPE_START, 		updateEscapeStart				)},
			{"MasterEscapeSuccessMessage", 				new DataUpdate(DATA.ESCAPE_SUCCESS, 	updateEscapeSuccess				)},
			{"MasterDungeonTipsMessage", 				new DataUpdate(DATA.DUNGEON_TIPS, 		updateDungeonTips	            )},
	};
	
	/// <summary>
	/// One table per DATA value, indexed by its ordinal; each maps a uint message id to a List of
	/// that message's pages.
	/// </summary>
	private Hashtable[] _messages;
	//---------------------------------------------------
	public MasterMessageDriver() : base(new DRIVER_TYPE[1])
	{
		// Sizing by enum length and indexing by (int)data relies on DATA values running from 0 to
		// n-1 without gaps, which SHOP = 0 plus default numbering gives.
		_messages = new Hashtable[EnumExtension.Length<DATA>()];
		foreach (DATA data in EnumExtension.Values<DATA>())
		{
			int index = (int)data;
			_messages[index] = new Hashtable();
		}
	}
	
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> ret = new List<AbstractData>();
		foreach(Hashtable messages in _messages)
		{
			// Each table value is a list of pages, so the pages inside each list are added.
			foreach (IList pages in messages.Values)
			{
				foreach (object data in pages)
				{
					ret.Add(data as AbstractData);
				}
			}
		}
		
		return ret;
	}
	
	public string[] getResPaths(string[] keys)
	{
		// Path order follows Hashtable key enumeration, not the declaration order above;
		// updateFromMaster matches csvs by name, so it does not depend on that order.
		string[] ret = new string[UPDATES.Count];
		int i = 0;
		foreach (string name in UPDATES.Keys)
		{
			ret[i++] = "Message/" + name;
		}
		
		return ret;
	}
	
	//---------------------------------------------------	// master
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// Every slot is emptied first so a reload replaces old messages; otherwise the
		// Hashtable.Add in update would throw on ids already present, and a slot whose csv is
		// absent stays empty.
		foreach(Hashtable messages in _messages)
		{
			messages.Clear();
		}
		
		foreach (HeaderCSVObj csv in csvs)
		{
			string name = csv.name;
			if (!UPDATES.ContainsKey(name))	continue;
			var update = (DataUpdate)UPDATES[name];
			update.update(_messages[(int)update.dataType], csv);
			// Yields after each processed csv, so the load is spread over several steps of the
			// enumerator.
			yield return null;
		}
	}
	
	//---------------------------------------------------
	public Dictionary<uint, List<MasterShopMessage>> getShopMessagess()
	{
		return getMessages<MasterShopMessage>(DATA.SHOP);
	}
	
	public List<MasterShopMessage> getShopMessage(uint messageId)
	{
		return getMessage<MasterShopMessage>(DATA.SHOP, messageId);
	}
	
	//---------------------------------------------------
	public Dictionary<uint, List<MasterShopBuySuccessMessage>> getShopBuySuccessMessagess()
	{
		return getMessages<MasterShopBuySuccessMessage>(DATA.SHOP_BUY_SUCCESS);
	}
	
	public List<MasterShopBuySuccessMessage> getShopBuySuccessMessage(uint messageId)
	{
		return getMessage<MasterShopBuySuccessMessage>(DATA.SHOP_BUY_SUCCESS, messageId);
	}
	
	//---------------------------------------------------
	public Dictionary<uint, List<MasterContinueMessage>> getContinueMessagess()
	{
		return getMessages<MasterContinueMessage>(DATA.CONTINUE);
	}
	
	public List<MasterContinueMessage> getContinueMessage(uint messageId)
	{
		return getMessage<MasterContinueMessage>(DATA.CONTINUE, messageId);
	}
	
	//---------------------------------------------------
	public Dictionary<uint, List<MasterEscapeStartMessage>> getEscapeStartMessages()
	{
		return getMessages<MasterEscapeStartMessage>(DATA.ESCAPE_START);
	}
	
	public List<MasterEscapeStartMessage> getEscapeStartMessage(uint messageId)
	{
		return getMessage<MasterEscapeStartMessage>(DATA.ESCAPE_START, messageId);
	}
	
	//---------------------------------------------------
	public Dictionary<uint, List<MasterEscapeSuccessMessage>> getEscapeSuccessMessages()
	{
		return getMessages<MasterEscapeSuccessMessage>(DATA.ESCAPE_SUCCESS);
	}
	
	public List<MasterEscapeSuccessMessage> getEscapeSuccessMessage(uint messageId)
	{
		return getMessage<MasterEscapeSuccessMessage>(DATA.ESCAPE_SUCCESS, messageId);
	}
	
	//---------------------------------------------------
	public Dictionary<uint, List<MasterDungeonTipsMessage>> getDungeonTipsMessages()
	{
		return getMessages<MasterDungeonTipsMessage>(DATA.DUNGEON_TIPS);
	}
	
	public List<MasterDungeonTipsMessage> getDungeonTipsMessage(uint messageId)
	{
		return getMessage<MasterDungeonTipsMessage>(DATA.DUNGEON_TIPS, messageId);
	}
	
	
	//---------------------------------------------------
	private static void updateShop(
		Hashtable outShop,
		HeaderCSVObj csv)
	{
		update<MasterShopMessage>(outShop, csv);
	}
	
	private static void updateShopBuySuccess(
		Hashtable outShopBuySuccess,
		HeaderCSVObj csv)
	{
		update<MasterShopBuySuccessMessage>(outShopBuySuccess, csv);
	}
	
	private static void updateContinue(
		Hashtable outContinue,
		HeaderCSVObj csv)
	{
		update<MasterContinueMessage>(outContinue, csv);
	}
	
	private static void updateEscapeStart(
		Hashtable outEscapeStart,
		HeaderCSVObj csv)
	{
		update<MasterEscapeStartMessage>(outEscapeStart, csv);
	}
	
	private static void updateEscapeSuccess(
		Hashtable outEscapeSuccess,
		HeaderCSVObj csv)
	{
		update<MasterEscapeSuccessMessage>(outEscapeSuccess, csv);
	}
	
	private static void updateDungeonTips(
		Hashtable outDungeonTips,
		HeaderCSVObj csv)
	{
		update<MasterDungeonTipsMessage>(outDungeonTips, csv);
	}

	private static void update<T>(
		Hashtable outTable,
		HeaderCSVObj csv) where T : AbstractMasterMessage, new()
	{
		// Rows are keyed by messageId and pageNo joined with '-'; for example message 12 page 3
		// gives "12-3", so each page of a message is a separate entry.
		Hashtable allMessages = new Hashtable();
		allMessages.Update<string>(
			new string[]{"messageId", "pageNo"},
			keys => keys[0] + "-" + keys[1],
			(r, h, k) => new T(),
			csv);

		// Pages go into a SortedDictionary keyed by the parsed uint pageNo, so they sort
		// numerically: pages 10, 2 and 1 of one message end up as 1, 2, 10, which string keys
		// would not give.
		var dic = new Dictionary<uint, SortedDictionary<uint, T>>();
		foreach (var pair in allMessages.ToDictionary<string, T>())
		{
			var keys = pair.Key.Split('-');
			var messageId = uint.Parse(keys[0]);
			var pageNo = uint.Parse(keys[1]);
			if (!dic.ContainsKey(messageId))
			{
				dic.Add(messageId, new SortedDictionary<uint, T>());
			}
			dic[messageId].Add(pageNo, pair.Value);
		}
		
		foreach (var pair in dic)
		{
			// Each message id becomes one List of its pages in ascending page order; an id already
			// in outTable makes Hashtable.Add throw.
			outTable.Add(pair.Key, new List<T>(pair.Value.Values));
		}
	}
	
	private Dictionary<uint, List<T>> getMessages<T>(DATA data) where T : AbstractMasterMessage
	{
		return _messages[(int)data].ToDictionary<uint, List<T>>();
	}
	
	private List<T> getMessage<T>(DATA data, uint id) where T : AbstractMasterMessage
	{
		var dictionary = getMessages<T>(data);
		Sys.assert(dictionary.ContainsKey(id), "unknown message id. DATA=" + data + ", id=" + id);
		return dictionary[id];
	}

	/// <summary>
	/// Pairs a DATA slot with the static parser that fills it, so updateFromMaster can route a csv
	/// with one lookup.
	/// </summary>
	private class DataUpdate
	{
		private DATA _dataType;
		private System.Action<Hashtable, HeaderCSVObj> _update;
		
		public DataUpdate(DATA dataType, System.Action<Hashtable, HeaderCSVObj> update)
		{
			_dataType = dataType;
			_update = update;
		}
		
		public DATA dataType
		{
			get { return _dataType; }
		}
		
		public System.Action<Hashtable, HeaderCSVObj> update
		{
			get { return _update; }
		}
	}
}
