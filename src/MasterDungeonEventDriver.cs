/*
 * Loads dungeon event master rows into a Hashtable keyed by eventId. Each entry is created by
 * MasterDungeonEventFactory from the ID cast to AbstractMasterDungeonEvent.EVENT_ID. Exactly one
 * CSV is accepted. get asserts that the ID is known, and getAll and getDatas expose every loaded
 * event.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダンジョンイベントマスタ駆動クラス.
/// </summary>
public class MasterDungeonEventDriver : AbstractDriver , IMasterDriver {
	/// <summary>
	/// ダンジョンイベント配列.
	/// </summary>
	protected Hashtable _dungeonEvents = new Hashtable();
	/// <summary>
	/// Initializes a new instance of the <see cref="MasterDungeonEventDriver"/> class.
	/// </summary>
	public MasterDungeonEventDriver() : base(new AbstractDriver.DRIVER_TYPE[]{AbstractDriver.DRIVER_TYPE.MASTER}) {}
	///<see cref="AbstractDriver.getDatas"/>
	public override List<AbstractData> getDatas() {
		var result = new List<AbstractData>();
		// The values are stored as the abstract event type; the concrete subclass comes from the
		// factory.
		foreach(AbstractMasterDungeonEvent data in _dungeonEvents.Values) {
			result.Add(data);
		}
		return result;
	}
	/// <summary>
	/// マスタからダンジョンイベントのデータを作成する.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) {
		// Any count other than one fails here; the CSV's name is not checked.
		Sys.assert(csvs.Length == 1, "csv is not dungeonEvent or invalid.");
		_dungeonEvents.Update<uint>("eventId", delegate(string key){
			return uint.Parse(key);
		}, delegate(CSVObj.Row header, CSVObj.Row row, uint key){
			// Casting the key to EVENT_ID means the "eventId" column values must match that enum,
			// and the factory then chooses the concrete event class.
			AbstractMasterDungeonEvent result = MasterDungeonEventFactory.create((AbstractMasterDungeonEvent.EVENT_ID)key);
			return result;
		}, csvs[0]);
		
		// Everything loads on the first MoveNext call, with no frame split.
		yield break;
	}
	
	
	/// <summary>
	/// IDでイベントを取得.
	/// </summary>
	public AbstractMasterDungeonEvent get(uint dungeonEventId) {
		// The ID must be a uint to match the boxed keys, and unknown IDs fail the assertion before
		// the cast.
		Sys.assert(_dungeonEvents.ContainsKey(dungeonEventId), "unknown dungeonEventId. " + dungeonEventId);
		return (AbstractMasterDungeonEvent)_dungeonEvents[dungeonEventId];
	}
	
	/// <summary>
	/// メモリ上に存在する全ての<see cref="AbstractMasterDungeonEvent"/>データを取得する.
	/// </summary>
	public Dictionary<uint, AbstractMasterDungeonEvent> getAll() {
		return _dungeonEvents.ToDictionary<uint, AbstractMasterDungeonEvent>();
	}

	/// <summary>
	/// <see cref="AbstractDriver.getResPaths" />
	/// </summary>
	public string[] getResPaths(string[] keys) {
		return new string[]{
			"Dungeon/" + "MasterDungeonEvent"
		};
	}
}
