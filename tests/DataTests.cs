/*
 * Checks that the resource index and master tables reach the client through ResourceManager and
 * MasterDataManager, served by the server that GameServer.start runs. Each test starts from reset
 * singletons, a fresh temporary data folder and a newly started server whose URL becomes the CDN
 * root. Dispose stops the server, restores DataBundles.root and deletes the folder. Loads answer
 * through callbacks into nullable bools, which runUntil polls while stepping engine frames.
 * Expected values are read from the CSV files under DataBundles.root, so the assertions follow the
 * data rather than fixed numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The master data as the program reads it: the resource index and the tables from the download
// host (the server's stand-in serving DataBundles), through ResourceManager and MasterDataManager.
[Collection("engine")]
public class DataTests : IDisposable
{
	/// <summary>
	/// A GUID-named folder per test instance, so no test reads downloads cached by another.
	/// </summary>
	readonly string _folder;
	/// <summary>
	/// Filled by the ErrorManager handler; tests assert it is empty or holds an exact sequence.
	/// </summary>
	readonly List<ErrorManager.ERROR> _errors = new List<ErrorManager.ERROR>();
	readonly string _url;
	/// <summary>
	/// Captured once, so Dispose can put DataBundles.root back after a test has run.
	/// </summary>
	static readonly string PROJECT_DATA = DataBundles.root;

	public DataTests()
	{
		// Every singleton is reset before the folder and server URL are set, so the instances
		// created below pick up this test's configuration.
		StandIn.reset();
		SingletonBase<ErrorManager>.reset();
		SingletonBaseWithGameObject<FileManager>.reset();
		SingletonBaseWithGameObject<ResourceManager>.reset();
		SingletonBaseWithGameObject<NetworkProcessManager>.reset();
		SingletonBaseWithGameObject<MasterDataManager>.reset();
		_folder = Path.Combine(Path.GetTempPath(), "data-tests-" + Guid.NewGuid().ToString("N"));
		StandIn.setDataFolder(_folder);
		_url = GameServer.start();
		NetworkConfig.URL_CDN_ROOT = _url;
		// The handler calls close() at once, so an error does not hold up the load that raised it
		// and the callback can still answer.
		SingletonBase<ErrorManager>.getInstance().init((error, option, close) => { _errors.Add(error); close(); });
		SingletonBaseWithGameObject<FileManager>.getInstance();
		SingletonBaseWithGameObject<ResourceManager>.getInstance();
		SingletonBaseWithGameObject<NetworkProcessManager>.getInstance();
		SingletonBaseWithGameObject<MasterDataManager>.getInstance();
	}

	public void Dispose()
	{
		GameServer.stop();
		DataBundles.root = PROJECT_DATA;
		StandIn.reset();
		// An IOException while deleting is ignored, so leftover files cannot fail the test.
		try { Directory.Delete(_folder, true); } catch (IOException) { }
	}

	// runs frames until the callback has answered
	static bool runUntil(Func<bool?> result)
	{
		// At most 3000 frames with a 2 ms sleep each, so about six seconds or more before giving
		// up; a still-null result then fails with "no answer".
		for (int frame = 0; frame < 3000 && result() == null; ++frame) {
			StandIn.runFrame();
			Thread.Sleep(2);
		}
		Assert.True(result().HasValue, "no answer");
		return result().Value;
	}

	// the resource index of the server's revision, as TitleStartTask's LOAD_RESOURCE_INFO loads it
	static bool loadResInfo()
	{
		bool? loaded = null;
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadResInfo(DataBundles.revision, DataBundles.checkSum, true, ok => loaded = ok);
		return runUntil(() => loaded);
	}

	[Fact]
	public void aResourceIndexThatFailsToDownloadAnswersFalseWithTheLoadError()
	{
		bool? loaded = null;
		// Asking for one revision past the server's makes the download fail: the callback answers
		// false and exactly one SYS_LOAD_FAILED is recorded.
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadResInfo(DataBundles.revision + 1, DataBundles.checkSum, true, ok => loaded = ok);
		Assert.False(runUntil(() => loaded));
		Assert.Equal(new[] { ErrorManager.ERROR.SYS_LOAD_FAILED }, _errors);
	}

	static bool pull(IMasterDriver driver, bool onlyCache)
	{
		bool? pulled = null;
		// The first callback sets true on success and the second sets false on failure, so
		// runUntil returns whichever comes first.
		MasterDataManager.getInstance().pull(driver, () => pulled = true, () => pulled = false, null, onlyCache);
		return runUntil(() => pulled);
	}

	// the data rows of data/master/<path>.csv by column name (the tables used here hold no quotes)
	static List<Dictionary<string, string>> csvRows(string path)
	{
		// Blank lines are dropped, the first line is the header, and cells are split on commas. A
		// header "itemId,name" and a row "1,abc" give {itemId:"1", name:"abc"}.
		string[] lines = File.ReadAllLines(Path.Combine(DataBundles.root, "master", path + ".csv")).Where(l => l.Length > 0).ToArray();
		string[] header = lines[0].Split(',');
		return lines.Skip(1).Select(l => {
			string[] cells = l.Split(',');
			return header.Select((h, i) => new KeyValuePair<string, string>(h, cells[i])).ToDictionary(kv => kv.Key, kv => kv.Value);
		}).ToList();
	}

	[Fact]
	public void itemTableIsReadFromItsCsvThroughTheDownloadHost()
	{
		Assert.True(loadResInfo());
		MasterItemDriver driver = new MasterItemDriver();
		Assert.True(pull(driver, false));

		List<Dictionary<string, string>> rows = csvRows("Item/MasterItem");
		Assert.NotEmpty(rows);
		// Equal counts mean no row was dropped or duplicated on the way into the driver.
		Assert.Equal(rows.Count, driver.getDatas().Count);
		foreach (Dictionary<string, string> row in rows) {
			MasterItem item = driver.get(uint.Parse(row["itemId"]));
			Assert.Equal(row["name"], item.name);
			Assert.Equal((MasterItem.EFFECT_TYPE)int.Parse(row["effectType"]), item.effectType);
			// The CSV writes booleans as "True", so any other text counts as false.
			Assert.Equal(row["enableUseInHeroDungeon"] == "True", item.enableUseInHeroDungeon);
		}
		Assert.Empty(_errors);
	}

	[Fact]
	public void onlyCachePullDownloadsTheTablesWithoutFillingTheDriver()
	{
		Assert.True(loadResInfo());
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		MasterMissionDriver driver = new MasterMissionDriver();
		// Before the pull the table is not cached; after an onlyCache pull it is, while the driver
		// stays empty.
		Assert.False(resMgr.isExistsCache(PathDef.TYPE.MASTER_DATA, "Mission/MasterMission"));
		Assert.True(pull(driver, true));
		Assert.True(resMgr.isExistsCache(PathDef.TYPE.MASTER_DATA, "Mission/MasterMission"));
		Assert.Empty(driver.getDatas());
		// The second, full pull fills the driver from the table cached by the first.
		Assert.True(pull(driver, false));
		Assert.Equal(2u, driver.getMission(1).eliminatorId);
	}

	[Fact]
	public void allSubMissionDetailsAreTheDetailTableAsGetSubMissionFindsIt()
	{
		Assert.True(loadResInfo());
		MasterMissionDriver driver = new MasterMissionDriver();
		Assert.True(pull(driver, false));

		List<Dictionary<string, string>> rows = csvRows("Mission/MasterSubMissionDetail");
		var details = driver.getAllSubMissionDetails();
		Assert.Equal(rows.Count, details.Count);
		foreach (Dictionary<string, string> row in rows) {
			// Single also asserts that each (missionId, subMissionId) pair matches exactly one
			// detail.
			MasterSubMissionDetail detail = details.Values.Single(d => d.missionId == uint.Parse(row["missionId"]) && d.subMissionId == uint.Parse(row["subMissionId"]));
			Assert.Equal(uint.Parse(row["rewardDetailId"]), detail.rewardDetailId);
			// getSubMission must return the very instance held in the details map, not a copy.
			Assert.Same(driver.getSubMission(detail.missionId, detail.subMissionId), detail);
		}
	}

	class MissingTableDriver : IMasterDriver
	{
		public bool updated;
		/// <summary>
		/// The second path exists neither in the index nor in the app, so the pull fails before
		/// updateFromMaster runs and updated stays false.
		/// </summary>
		public string[] getResPaths(string[] keys) { return new string[] { "Item/MasterItem", "Missing/MasterMissing" }; }
		public IEnumerator updateFromMaster(HeaderCSVObj[] csvs) { updated = true; yield break; }
	}

	[Fact]
	public void aTableNeitherIndexedNorInTheAppFailsThePullWithoutUpdatingTheDriver()
	{
		Assert.True(loadResInfo());
		MissingTableDriver driver = new MissingTableDriver();
		Assert.False(pull(driver, false));
		Assert.False(driver.updated);
	}

	[Fact]
	public void titleStartTaskInItsFirstModeLoadsTheIndexTheMasterDataAndThePacks()
	{
		NetworkConfig.URL_ROOT = _url;
		NetworkConfig.URL_BRIDGE_ROOT = _url;
		// Copies the data bundles into the streaming assets folder before the Entrance scene
		// loads.
		DataBundles.writeInApp(Application.streamingAssetsPath);
		SingletonBase<DataManager>.reset();
		SingletonBase<ServerSaveDataManager>.reset();
		Application.LoadLevel("Entrance");
		// Waits until the Entrance scene has created its TitleController.
		runUntil(() => UnityEngine.Object.FindObjectOfType<TitleController>() == null ? (bool?)null : true);
		// Installed again after the scene load, so errors raised during the task still go into
		// _errors.
		SingletonBase<ErrorManager>.getInstance().init((error, option, close) => { _errors.Add(error); close(); });

		bool failed = false;
		List<TitleStartTask.SEQ> seqs = new List<TitleStartTask.SEQ>();
		TaskQueue tasks = new TaskQueue();
		// The fifth callback sets failed; the last records each sequence step in order.
		tasks.add(new TitleStartTask(null, null, TitleStartTask.MODE.FIRST, null, () => failed = true, seq => seqs.Add(seq)));
		runUntil(() => {
			tasks.execute();
			// One execute per frame until the queue is empty, which ends the wait with true.
			return tasks.isEmpty ? (bool?)true : null;
		});

		Assert.False(failed);
		Assert.Equal(TitleStartTask.SEQ.END_TRIGGER, seqs[seqs.Count - 1]);
		Assert.Contains(TitleStartTask.SEQ.LOAD_MASTER_DATA, seqs);
		Assert.Empty(_errors);
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		Assert.Equal(DataBundles.revision, resMgr.resInfoVer);
		Assert.True(resMgr.isExistsPackCache(PathDef.PACK_TYPE.UI_COMMON));
		Assert.True(File.Exists(Application.persistentDataPath + "/" + PathDef.getPath(PathDef.TYPE.SOUND_BGM) + "TITLE.bin"));
		DataManager dm = SingletonBase<DataManager>.getInstance();
		Assert.Equal(csvRows("Item/MasterItem")[0]["name"], dm.masterItem.get(1).name);
		// The first rankers are expected to be the MasterClass rows with both grade and pattern
		// equal to 1.
		Assert.Equal(csvRows("Avatar/MasterClass").Count(r => r["grade"] == "1" && r["pattern"] == "1"), dm.masterAvatar.getFirstRankers().Count);
		Assert.Equal("COMMON_ALL", dm.masterLocale.get("COMMON_ALL").msg);
	}
}
