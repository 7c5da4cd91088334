using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダンジョンデータドライバー.
/// </summary>
public class DungeonDriver : AbstractDriver,
	IServerSaveDriver,
	ILocalSaveDriver
{
	/// <summary>
	/// 保存しているダンジョン情報.
	/// </summary>
	protected Hashtable _dungeons = new Hashtable();

	/// <summary>
	/// コンストラクター.
	/// </summary>
	public DungeonDriver()
		: base(new DRIVER_TYPE[] {
			DRIVER_TYPE.SERVER_SAVE,
			DRIVER_TYPE.LOCAL_SAVE,
		})
	{
		return;
	}

	/// <summary>
	/// ローカルセーブのキー.
	/// </summary>
	/// <value>ローカルセーブのキー</value>
	public string saveKey
	{
		get
		{
			return "dungeon";
		}
	}

	/// <summary>
	/// ダンジョン状態データ取得.
	/// </summary>
	/// <returns>The datas.</returns>
	public override List<AbstractData> getDatas()
	{
		var datas = new List<AbstractData>();

		foreach (Dungeon item in _dungeons.Values)
		{
			datas.Add(item);
		}

		return datas;
	}

	/// <summary>
	/// サーバーセーブデータのデシリアライズ処理.
	/// </summary>
	/// <param name="response">Response.</param>
	public void updateFromServerSave(object response)
	{
        // Anything other than a list, including null, is ignored and leaves the current dungeons
        // untouched.
        var datas = response as List<object>;
        if (datas == null) return;

		foreach (Dictionary<string, object> dungeon in datas)
        {
            // Entries are keyed by the parsed uint id; local load uses the same uint keys, so both
            // paths land on one Dungeon.
            DataParser.parse(dungeon, "dungeonId", (uint dungeonId) =>
            {
                // Unknown ids get a new Dungeon built from master data first, so the following get
                // never fails its assert; known ids are updated in place.
                if (_dungeons.ContainsKey(dungeonId) == false)
                {
                    MasterDungeon masterDungeon = DataManager.getInstance().masterDungeon.get(dungeonId);
                    _dungeons.Add(dungeonId, new Dungeon(masterDungeon));
                }
                get(dungeonId).deserializeServerSave(dungeon);
            });
        }
	}

	/// <summary>
	/// ローカルセーブデータのシリアライズ処理.
	/// </summary>
	/// <returns>処理の列挙子</returns>
	/// <param name="datas"></param>
	public IEnumerator updateToLocalSave(Dictionary<string, object> datas)
	{
		foreach (Dungeon dungeon in _dungeons.Values)
		{
			// The dungeon id in decimal becomes the child key, which updateFromLocalSave turns
			// back with uint.Parse.
			string key = dungeon.m.dungeonId.ToString();
			LocalSaveDataManager.serializeChild(datas, key, dungeon);
		}
		yield break;
	}

	/// <summary>
	/// ローカルセーブデータのデシリアライズ処理.
	/// </summary>
	/// <returns>The to local save.</returns>
	/// <param name="datas">Datas.</param>
	public IEnumerator updateFromLocalSave(Dictionary<string, object> datas)
	{
		var dataManager = DataManager.getInstance();

        foreach (KeyValuePair<string, object> dungeon in datas)
		{
			// uint.Parse throws on a key that is not a plain decimal id, stopping the whole load
			// part-way.
			uint dungeonId = uint.Parse(dungeon.Key);
            if (_dungeons.ContainsKey(dungeonId) == false)
            {
                MasterDungeon masterDungeon = dataManager.masterDungeon.get(dungeonId);
                _dungeons.Add(dungeonId, new Dungeon(masterDungeon));
            }
            get(dungeonId).deserializeLocalSave(dungeon.Value as Dictionary<string, object>);
		}
		yield break;
	}

	/// <summary>
	/// ダンジョンIDからダンジョン取得.
	/// </summary>
	/// <returns>The dungeon.</returns>
	/// <param name="dungeonId">Dungeon identifier.</param>
	public Dungeon get(uint dungeonId)
	{
        // Asserts on an unknown id instead of returning null; check isExist first when the id may
        // be absent.
        Sys.assert(_dungeons.ContainsKey(dungeonId), "unknown dungeonId. " + dungeonId);
		return _dungeons[dungeonId] as Dungeon;
	}

	/// <summary>
    /// ダンジョン一覧取得.
	/// </summary>
	/// <returns>The all.</returns>
	public Dictionary<uint, Dungeon> getAll()
	{
        return _dungeons.ToDictionary<uint, Dungeon>();
	}

	/// <summary>
	/// 指定されたダンジョンがあるかどうか.
	/// </summary>
	/// <returns><c>true</c>, if exist was ised, <c>false</c> otherwise.</returns>
	/// <param name="dungeonId">Dungeon identifier.</param>
	public bool isExist(uint dungeonId)
	{
		return _dungeons.ContainsKey(dungeonId);
	}

	/// <summary>
	/// ダンジョン内の指定フロアを取得.
	/// </summary>
	/// <returns>The floor.</returns>
	/// <param name="dungeonId">Dungeon identifier.</param>
	/// <param name="floorId">Floor identifier.</param>
	public DungeonFloor getFloor(uint dungeonId, uint floorId)
	{
		return get(dungeonId).getFloor(floorId);
	}

	/// <summary>
	/// 踏破されているダンジョンを削除する.
	/// </summary>
	public void clearClosedDungeon()
	{
		// Ids are gathered first and removed afterwards because removing from the Hashtable while
		// enumerating its Values would break the loop.
		var clearDungeonIds = new List<uint>();

		foreach (Dungeon dungeon in _dungeons.Values)
		{
			if(dungeon.isClosed == false)
			{
				continue;
			}

			clearDungeonIds.Add(dungeon.m.dungeonId);
		}

		clearDungeonIds.ForEach(dungeonId =>
		{
			_dungeons.Remove(dungeonId);
		});
	}
}
