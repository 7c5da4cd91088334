/*
 * Applies a server response to the data drivers in a fixed order. It walks SVR_PRIORITY, maps each
 * DataManager.TYPE to its response key through SVR_KEYS, and passes that section to the matching
 * driver's updateFromServerSave. Sections missing from the response are skipped. The order
 * matters: player data is applied before ranking data.
 */
using System.Collections;
using System.Collections.Generic;

public static class ServerSaveDataManagerExtension
{
	//========================================
	// 定数
	//========================================
	// サーバセーブキー
	public static readonly Hashtable SVR_KEYS = new Hashtable
	{
		{ DataManager.TYPE.AUTH, "auth" },
		{ DataManager.TYPE.PLAYER, "player" },
		{ DataManager.TYPE.DUNGEON, "dungeon" },
		{ DataManager.TYPE.RANKING, "ranking" },
		{ DataManager.TYPE.NEWS, "news" },
		{ DataManager.TYPE.SYSTEM, "system" },
		{ DataManager.TYPE.BANNER, "banner" },
		{ DataManager.TYPE.GACHA, "gacha" },
	};

	// サーバセーブの優先順位
	private static readonly List<DataManager.TYPE> SVR_PRIORITY = new List<DataManager.TYPE>
	{
		DataManager.TYPE.AUTH,
		DataManager.TYPE.DUNGEON,

		// ランキング情報はプレイヤー情報の後
		DataManager.TYPE.PLAYER,
		DataManager.TYPE.RANKING,

		DataManager.TYPE.NEWS,
		DataManager.TYPE.SYSTEM,
		DataManager.TYPE.BANNER,
		DataManager.TYPE.GACHA,
	};

	//========================================
	// メソッド
	//========================================
	// レスポンスから状態を更新
	public static void update(this ServerSaveDataManager mgr, Dictionary<string, object> response)
	{
		var dm = SingletonBase<DataManager>.getInstance();

		// 優先順位に従い更新
		foreach (var type in SVR_PRIORITY)
		{
			var _type = type;
			// Every type in SVR_PRIORITY has a key here. A type added to the priority list without
			// one would give a null key, and response.ContainsKey would then throw.
			var key = SVR_KEYS[type] as string;

			// レスポンスになければ更新しない
			if (!response.ContainsKey(key))
				continue;

			// ドライバを取得
			var driver = dm.getDriver(_type);
			// The cast below also requires the driver to implement IServerSaveDriver, or it throws
			// InvalidCastException.
			Sys.assert(driver != null, "driver is null.");

			// サーバセーブドライバとしてキャスト
			var serverSaveDriver = (IServerSaveDriver)driver;

			// Each driver receives only its own section of the response, not the whole dictionary.
			serverSaveDriver.updateFromServerSave(response[key]);
		}
	}
}
