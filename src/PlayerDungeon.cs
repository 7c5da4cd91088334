/*
 * Tracks visit and clear flags for each dungeon floor and writes them to and reads them from local
 * save data. Floors are kept in a Hashtable under a "dungeonId-floorId" string and are created on
 * first access, so lookups and loading add entries instead of failing on unknown floors. Saving
 * nests each floor's own dictionary under its key inside "floors", and loading walks the same
 * layout.
 */
using System.Collections;
using System.Collections.Generic;

//プレイヤーのダンジョンパラメータ
public class PlayerDungeon : AbstractData, ILocalSaveData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private Hashtable _floors = new Hashtable();

	//--------------------------------------------------------------------------------
	//公開メソッド
	//--------------------------------------------------------------------------------
	public PlayerDungeonFloor getFloor(uint dungeonId, uint floorId) {
		// Joins both ids with a hyphen, so dungeon 3, floor 12 gives "3-12". Saved keys are this
		// same text and loading looks floors up by it, so the format must stay stable.
		string key = string.Empty + dungeonId + "-" + floorId;
		return this.getFloor(key);
	}

	//--------------------------------------------------------------------------------
	//ILocalSaveData
	//--------------------------------------------------------------------------------
	public void serializeLocalSave(Dictionary<string, object> dstData) {
		Dictionary<string, object> floorsData = new Dictionary<string, object>();
		Dictionary<string, PlayerDungeonFloor> floors = this._floors.ToDictionary<string, PlayerDungeonFloor>();
		foreach (KeyValuePair<string, PlayerDungeonFloor> kv in floors) {
			LocalSaveDataManager.serializeChild(floorsData, kv.Key, kv.Value);
		}
		dstData["floors"] = floorsData;
	}

	public void deserializeLocalSave(Dictionary<string, object> srcData) {
		// Loaded floors merge into the existing table: a floor already present is updated, not
		// replaced, and a floor absent from the save keeps its current flags.
		DataParser.parse<Dictionary<string, object>>(srcData, "floors", delegate (Dictionary<string, object> saveFloors) {
			foreach(KeyValuePair<string, object> kv in saveFloors) {
				string floorKey = kv.Key;
				// Each entry value must be a string-keyed dictionary, or the explicit cast throws
				// InvalidCastException.
				Dictionary<string, object> floorData = (Dictionary<string, object>)kv.Value;
				PlayerDungeonFloor floor = this.getFloor(floorKey);
				floor.deserializeLocalSave(floorData);
			}
		});
	}

	//--------------------------------------------------------------------------------
	//非公開メソッド
	//--------------------------------------------------------------------------------
	private PlayerDungeonFloor getFloor(string key) {
		// Because of lazy creation this never returns null, but every lookup of an unseen floor
		// grows the table and adds that floor to the next save.
		if (this._floors.ContainsKey(key) == false) {
			this._floors.Add(key, new PlayerDungeonFloor());
		}
		PlayerDungeonFloor floor = (PlayerDungeonFloor)this._floors[key];
		return floor;
	}
}


//プレイヤーダンジョンのフロアごとのパラメータ
public class PlayerDungeonFloor : AbstractData, ILocalSaveData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private bool _isVisited;
	private bool _isCleared;

	public bool isVisited {
		get { return this._isVisited; }
		set { this._isVisited = value; }
	}
	public bool isCleared {
		get { return this._isCleared; }
		set { this._isCleared = value; }
	}

	//--------------------------------------------------------------------------------
	//ILocalSaveData
	//--------------------------------------------------------------------------------
	public void serializeLocalSave(Dictionary<string, object> dstData) {
		dstData["isVisited"] = this._isVisited;
		dstData["isCleared"] = this._isCleared;
	}

	public void deserializeLocalSave(Dictionary<string, object> srcData) {
		DataParser.parse<bool>(srcData, "isVisited", delegate (bool v) { this._isVisited = v; });
		DataParser.parse<bool>(srcData, "isCleared", delegate (bool v) { this._isCleared = v; });
	}
}
