/*
 * Builds MasterDungeon records from five CSVs: the dungeon table plus reward, random event, clear
 * message and BGM tables. The four child tables are first grouped by dungeon ID into dictionaries,
 * with a yield after each so the coroutine can pause between steps. The dungeon table is read
 * last, and each dungeon row receives the arrays stored for its ID. Random events are asserted to
 * exist for every dungeon, while rewards, messages and BGMs stay null when none are found. The
 * results sit in a Hashtable keyed by uint dungeon ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダンジョンマスタ駆動クラス.
/// </summary>
public class MasterDungeonDriver : AbstractDriver , IMasterDriver {
#region constants

	/// <summary>
	/// Every bit is set, so the value is uint.MaxValue, 4294967295.
	/// </summary>
	public const uint DEBUG_DUNGEON_ID = 0xffffffff;

	#endregion

	#region static varibales

	/// <summary>
	/// ダンジョンの発生時間.
	/// </summary>
	private const int DUNGEON_APPEAR_TIME = 3 * 60;

	/// <summary>
	/// ダンジョンから脱出可能になるターン.
	/// </summary>
	private const int DUNGEON_ESCAPE_TURN = 3;

#endregion

#region Members Variables

	/// <summary>
	/// Maps a boxed uint dungeonId to a MasterDungeon; lookups must use uint keys.
	/// </summary>
	protected Hashtable _dungeons = new Hashtable();

#endregion

#region public methods

	/// <summary>
	/// Initializes a new instance of the <see cref="MasterDungeonDriver"/> class.
	/// </summary>
	public MasterDungeonDriver() : base(new AbstractDriver.DRIVER_TYPE[]{AbstractDriver.DRIVER_TYPE.MASTER}) {}
	
	///<see cref="AbstractDriver.getDatas"/>の実装.
	public override List<AbstractData> getDatas() {
		var result = new List<AbstractData>();
		foreach(MasterDungeon data in _dungeons.Values) {
			result.Add(data);
		}
		return result;
	}
	
	/// <summary>
	/// マスタからダンジョンデータを作成する.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) {
		// Requires exactly five CSVs, one for each getResPaths entry.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt dungeons csvs.");
		// The index order must match getResPaths; the name assertions below check each position.
		var dungeonCsv					= csvs[0];
		var dungeonRewardCsv			= csvs[1];
		var dungeonRandomEventCsv		= csvs[2];
		var dungeonMessageCsv			= csvs[3];
		var dungeonBgmCsv				= csvs[4];
		Sys.assert(dungeonCsv.name.Equals("MasterDungeon"), "csvs index 0 is not master dungeon.");
		Sys.assert(dungeonRewardCsv.name.Equals("MasterDungeonReward"), "csvs index 1 is not master dungeon reward.");
		Sys.assert(dungeonRandomEventCsv.name.Equals("MasterDungeonRandomEvent"), "csvs index 2 is not master dungeon random event.");
		Sys.assert(dungeonMessageCsv.name.Equals("MasterDungeonClearMessage"), "csvs index 3 is not master dungeon message.");
		Sys.assert(dungeonBgmCsv.name.Equals("MasterDungeonBgm"), "csvs index 4 is not master dungeon bgm.");
		
		//ダンジョンランダムイベント群.
		var dungeonRandomEvent = createDungeonRandomEvents(dungeonRandomEventCsv);
		// Each yield splits the work, so the four child tables take separate MoveNext calls before
		// the dungeon rows are built.
		yield return null;
		
		//ダンジョン報酬群.
		var dungeonRewards = createDungeonRewards(dungeonRewardCsv);
		yield return null;

		//ダンジョンクリアメッセージ群.
		var dungeonMessages = createDungeonClearMessages(dungeonMessageCsv);
		yield return null;

		//ダンジョンBGM群.
		var dungeonBgms = createDungeonBgms(dungeonBgmCsv);
		yield return null;

		// The dungeon table is processed last because its row delegate reads the four dictionaries
		// built above.
		_dungeons.Update<uint>("dungeonId", delegate(string key) {
			return uint.Parse(key);
		}, delegate(CSVObj.Row h, CSVObj.Row r, uint key) {
			
			//ランダムイベントチェック.
			Sys.assert(dungeonRandomEvent.ContainsKey(key), "dungeonRandomEvent is invalid. id = "+key);

			//ダンジョンクリアメッセージ.
			MasterDungeonMessage[] messages = null;
			// A dungeon with no clear messages gets a null array, not an empty one; the same holds
			// for rewards and BGMs below.
			if(dungeonMessages.ContainsKey(key)){
				messages = dungeonMessages[key].ToArray();
			}

			//ダンジョン報酬.
			MasterDungeonReward[] rewards = null;
			if(dungeonRewards.ContainsKey(key)){
				rewards = dungeonRewards[key].ToArray();
			}

			//BGM.
			MasterDungeonBgm[] bgms = null;
			if(dungeonBgms.ContainsKey(key)) {
				bgms = dungeonBgms[key].ToArray();
			}

			// Random events are the only required child data; the assertion above guards this
			// indexer.
			var result = new MasterDungeon(key, dungeonRandomEvent[key].ToArray(), rewards, messages, bgms);
			return result;
		}, dungeonCsv);
	}

	/// <summary>
	/// <see cref="AbstractDriver.getResPaths" />の実装.
	/// </summary>
	public string[] getResPaths(string[] keys) {
		return new string[]{
			"Dungeon/" + "MasterDungeon",
			"Dungeon/" + "MasterDungeonReward",
			"Dungeon/" + "MasterDungeonRandomEvent",
			"Dungeon/" + "MasterDungeonClearMessage",
			"Dungeon/" + "MasterDungeonBgm"
		};
	}

	/// <summary>
	/// dungeonIdでダンジョンを取得する.
	/// </summary>
	public MasterDungeon get(uint dungeonId) {
		Sys.assert(_dungeons.ContainsKey(dungeonId), "unknown dungeonId. " + dungeonId);
		return (MasterDungeon)_dungeons[dungeonId];
	}

	/// <summary>
	/// メモリ上に存在する全ての<see cref="MasterDungeon"/>データを取得する.
	/// </summary>
	public Dictionary<uint, MasterDungeon> getAll() {
		return _dungeons.ToDictionary<uint, MasterDungeon>();
	}

#endregion

#region private methods
	
	/// <summary>
	/// Builds a folder prefix from the key; for example, 3 gives "Dungeon3/".
	/// </summary>
	private static string createSubPath(int subPathKey) {
		return "Dungeon" + subPathKey + "/";
	}
	
	///ダンジョンランダムイベント群を作成する.
	private Dictionary<uint, List<MasterDungeonRandomEvent>> createDungeonRandomEvents(HeaderCSVObj csv) {
		// The key joins all five columns with '-', for example "10-2-1-500-3", so several rows for
		// the same dungeon get distinct keys.
		var rel = new Hashtable();
		rel.Update(new string[]{"dungeonId", "uniqueId", "eventType", "eventId", "dispLevel"}, delegate(string[] keys) {
			return string.Empty + keys[0]	//dungeonId
				+ "-" + keys[1]				//uniqueId
				+ "-" + keys[2]				//eventType
				+ "-" + keys[3]				//eventId
				+ "-" + keys[4]				//dispLevel
				;
		}, delegate(CSVObj.Row h, CSVObj.Row r, string key) {
			// The value is rebuilt from the key text alone: args[1] is uniqueId, args[2] is the
			// event type and args[3] is eventId. dispLevel (args[4]) only makes the key distinct.
			// Column values must not contain '-', or the fields shift.
			var args = key.Split('-');
			var created = new MasterDungeonRandomEvent(uint.Parse(args[1]),
											   		  (MasterDungeonRandomEvent.TYPE)(int.Parse(args[2])),
											   		  uint.Parse(args[3])
				);
			return created;
		}, csv);

		var result = new Dictionary<uint, List<MasterDungeonRandomEvent>>();
		// Regroups the entries by the dungeon ID in the first key segment. Order within each list
		// follows the Hashtable, which is unspecified.
		foreach(DictionaryEntry e in rel) {
			var str = (string)e.Key;
			var keys = str.Split('-');
			uint key = uint.Parse(keys[0]);
			if(!result.ContainsKey(key)) {
				result.Add(key, new List<MasterDungeonRandomEvent>());
			}
			result[key].Add((MasterDungeonRandomEvent)e.Value);
		}
		return result;
	}

	///ダンジョン報酬群を作成する.
	private Dictionary<uint, List<MasterDungeonReward>> createDungeonRewards(HeaderCSVObj csv) {
		var rel = new Hashtable();
		// A key such as "10-1-200" becomes a reward for dungeon 10 with Gift.TYPE value 1 and
		// content ID 200.
		rel.Update(new string[]{"dungeonId", "contentType", "contentId"}, delegate(string[] keys) {
			return string.Empty + keys[0]	//dungeonId
				+ "-" + keys[1]				//rewardType
				+ "-" + keys[2]				//rewardId
				;
		}, delegate(CSVObj.Row h, CSVObj.Row r, string key) {
			var args = key.Split('-');
			var created = new MasterDungeonReward((Gift.TYPE)(int.Parse(args[1])), uint.Parse(args[2]));
			return created;
		}, csv);

		var result = new Dictionary<uint, List<MasterDungeonReward>>();
		foreach(DictionaryEntry e in rel) {
			var str = (string)e.Key;
			var keys = str.Split('-');
			uint key = uint.Parse(keys[0]);
			if(!result.ContainsKey(key)) {
				result.Add(key, new List<MasterDungeonReward>());
			}
			result[key].Add((MasterDungeonReward)e.Value);
		}
		return result;
	}

	///ダンジョンクリアメッセージ群を作成する..
	private Dictionary<uint, List<MasterDungeonMessage>> createDungeonClearMessages(HeaderCSVObj csv) {
		// A null CSV yields an empty dictionary, so every dungeon then gets null messages.
		if(csv == null) {
			return new Dictionary<uint, List<MasterDungeonMessage>>();
		}
		var rel = new Hashtable();
		rel.Update(new string[]{"dungeonId", "messageId", "pageNo"}, delegate(string[] keys) {
			return keys[0]	//dungeonId
				+ "-" + keys[1]				//messageId
				+ "-" + keys[2]				//pageNo
				;
		}, delegate(CSVObj.Row h, CSVObj.Row r, string key) {
			// The message is built with no arguments; the key is used only for grouping and page
			// ordering below.
			var created = new MasterDungeonMessage();
			return created;
		}, csv);

		var result = new Dictionary<uint, List<MasterDungeonMessage>>();

		var rel0 = rel.ToDictionary<string, MasterDungeonMessage>();
		// Nesting is dungeon ID, then message ID, then a SortedDictionary by page number, so pages
		// come out in ascending order.
		var rel1 = new Dictionary<uint, Dictionary<uint, SortedDictionary<uint, MasterDungeonMessage>>>();

		// sort
		foreach(KeyValuePair<string, MasterDungeonMessage> e in rel0) {

			var split = e.Key.Split('-');

			// For example, "10-2-3" gives dungeon 10, message 2, page 3.
			uint dId = uint.Parse(split[0]);
			uint mId = uint.Parse(split[1]);
			uint pNo = uint.Parse(split[2]);

			// 1 度目
			if(!rel1.ContainsKey(dId)) {
				rel1.Add(dId, new Dictionary<uint, SortedDictionary<uint, MasterDungeonMessage>>());
			}

			// 2 度目
			if(!rel1[dId].ContainsKey(mId)) {
				rel1[dId].Add(mId, new SortedDictionary<uint, MasterDungeonMessage>());
			}

			// 3 度目
			rel1[dId][mId].Add(pNo, e.Value);
		}

		// Flattening keeps pages ascending within each message, but messages follow the
		// Dictionary's order rather than a sort by message ID.
		foreach(KeyValuePair<uint, Dictionary<uint, SortedDictionary<uint, MasterDungeonMessage>>> entry0 in rel1) {
			var lst = new List<MasterDungeonMessage>();

			foreach(KeyValuePair<uint, SortedDictionary<uint, MasterDungeonMessage>> entry1 in entry0.Value) {
				foreach(KeyValuePair<uint, MasterDungeonMessage> entry2 in entry1.Value) {
					lst.Add(entry2.Value);
				}
			}

			result.Add(entry0.Key, lst);
		}

		return result;
	}

	///ダンジョン毎のBGM情報作成
	private Dictionary<uint, List<MasterDungeonBgm>> createDungeonBgms(HeaderCSVObj csv) {
		var rel = new Hashtable();
		// Rows are keyed by dungeon plus floor range, for example "10-1-5", so one dungeon can
		// hold several BGM ranges.
		rel.Update(new string[]{"dungeonId", "startFloorId", "endFloorId"}, delegate(string[] keys) {
			return string.Empty	+ keys[0]	//dungeonId
				+ "-" + keys[1]				//startFloorId
				+ "-" + keys[2]				//endFloorId
				;
		}, delegate(CSVObj.Row h, CSVObj.Row r, string key) {
			// The BGM object is built with no arguments; the key is used only for grouping by
			// dungeon.
			var created = new MasterDungeonBgm();
			return created;
		}, csv);
		
		var result = new Dictionary<uint, List<MasterDungeonBgm>>();
		// Grouping works as in createDungeonRewards, with no sorting of the resulting lists.
		foreach(DictionaryEntry e in rel) {
			var str = (string)e.Key;
			var keys = str.Split('-');
			uint key = uint.Parse(keys[0]);
			if(!result.ContainsKey(key)) {
				result.Add(key, new List<MasterDungeonBgm>());
			}
			result[key].Add((MasterDungeonBgm)e.Value);
		}
		return result;
	}

#endregion

}
