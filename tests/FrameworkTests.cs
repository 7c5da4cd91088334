using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The framework under the screens: the scene stack (SceneManager) loading scenes through the
// engine's frames, and the local save files (LocalSaveDataManager over FileManager's AES files).
[Collection("engine")]
public class FrameworkTests : IDisposable
{
	readonly string _folder;
	string _playFolder;

	public FrameworkTests()
	{
		StandIn.reset();
		SingletonBase<DataManager>.reset();
		SingletonBase<ErrorManager>.reset();
		SingletonBase<ServerSaveDataManager>.reset();
		SingletonBaseWithGameObject<SceneManager>.reset();
		SingletonBaseWithGameObject<FileManager>.reset();
		SingletonBaseWithGameObject<LocalSaveDataManager>.reset();
		_folder = Path.Combine(Path.GetTempPath(), "framework-tests-" + Guid.NewGuid().ToString("N"));
		StandIn.setDataFolder(_folder);
		ProbeLog.lines.Clear();
	}

	public void Dispose()
	{
		if (_playFolder != null) Play.stop(_playFolder);
		StandIn.reset();
		try { Directory.Delete(_folder, true); } catch (IOException) { }
	}

	// frames until done; FileManager reads and writes on the thread pool, so a slow machine gets
	// real time as well (at most about five seconds)
	static void runUntil(Func<bool> done)
	{
		for (int i = 0; i < 5000 && !done(); ++i) {
			StandIn.runFrame();
			if (i >= 100) System.Threading.Thread.Sleep(1);
		}
		Assert.True(done(), "not done");
	}

	// ---- SceneManager

	[Fact]
	public void scenesStackPushPopAndEndInOrder()
	{
		SceneManager sm = SceneManager.getInstance();
		SectionlessParam param = new SectionlessParam();

		GameObject a = null;
		sm.push(sm.loadAsync("FwProbeA", go => a = go));
		runUntil(() => a != null);
		Assert.NotNull(a.GetComponent<FwProbeAScene>());
		sm.startCurScene(param);
		Assert.Equal("FwProbeA", sm.getCurSceneName());

		GameObject b = null;
		sm.push(sm.loadAsync("FwProbeB", go => b = go));
		Assert.Equal("FwProbeB", sm.getCurSceneName());
		runUntil(() => b != null);
		sm.startCurScene(null);

		// the top scene goes, and the one under it is told it is on top again
		sm.endCurScene();
		sm.unloadCurScene();
		sm.pop();
		StandIn.runFrame();
		Assert.True(b == null);
		Assert.Equal("FwProbeA", sm.getCurSceneName());

		sm.endAllScenes();
		sm.unloadAllScenes();
		StandIn.runFrame();
		Assert.True(a == null);
		Assert.Equal(string.Empty, sm.getCurSceneName());

		Assert.Equal(new[] {
			"FwProbeA start param", "FwProbeA push", "FwProbeB start null",
			"FwProbeB end", "FwProbeA pop", "FwProbeA end" }, ProbeLog.lines);
	}

	[Fact]
	public void pausedSceneStopsUpdatingUntilReplaced()
	{
		SceneManager sm = SceneManager.getInstance();
		GameObject a = null;
		sm.push(sm.loadAsync("FwProbeA", go => a = go));
		runUntil(() => a != null);
		FwProbeAScene root = a.GetComponent<FwProbeAScene>();
		StandIn.runFrame();
		int updates = root.updates;
		Assert.True(updates > 0);

		sm.pause();
		StandIn.runFrame();
		StandIn.runFrame();
		Assert.Equal(updates, root.updates);
	}

	// ---- LocalSaveDataManager

	const string KEY = "0123456789abcdef0123456789abcdef";

	string savePath { get { return Application.persistentDataPath + "/fw/saveData.byte"; } }

	void push(LocalSaveDataManager mgr, ILocalSaveDriver driver)
	{
		bool done = false;
		mgr.push(savePath, driver, () => done = true, KEY);
		runUntil(() => done);
	}

	void pull(LocalSaveDataManager mgr, ILocalSaveDriver driver, string key = KEY)
	{
		bool done = false;
		mgr.pull(savePath, driver, () => done = true, key);
		runUntil(() => done);
	}

	void flush(LocalSaveDataManager mgr)
	{
		bool done = false;
		mgr.flush(savePath, () => done = true, KEY);
		runUntil(() => done);
	}

	[Fact]
	public void driversRoundTripThroughTheEncryptedFile()
	{
		LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
		var player = new ProbeDriver("player");
		player.toSave["level"] = 12u;
		player.toSave["name"] = "ranker";
		var news = new ProbeDriver("news");
		news.toSave["read"] = new List<object> { 3u, 5u };

		push(mgr, player);
		push(mgr, news);
		Assert.False(mgr.isExistsSaveData(savePath));
		flush(mgr);
		Assert.True(mgr.isExistsSaveData(savePath));

		// FileManager's layout: a 16-byte IV, then whole AES blocks; no plain text in it
		byte[] file = File.ReadAllBytes(savePath);
		Assert.True(file.Length >= 32 && file.Length % 16 == 0);
		Assert.DoesNotContain("ranker", System.Text.Encoding.UTF8.GetString(file));

		mgr.clearBuf(savePath);
		var player2 = new ProbeDriver("player");
		var news2 = new ProbeDriver("news");
		pull(mgr, player2);
		pull(mgr, news2);
		Assert.Equal(12u, Convert.ToUInt32(player2.loaded["level"]));
		Assert.Equal("ranker", player2.loaded["name"]);
		Assert.Equal(new object[] { 3L, 5L }, ((List<object>)news2.loaded["read"]).ConvertAll(o => (object)Convert.ToInt64(o)));
		Assert.False(player2.loaded.ContainsKey("read"));
	}

	[Fact]
	public void aWriteOverAFileTooShortForTheKeyFailsAndFreesTheFile()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(savePath));
		File.WriteAllBytes(savePath, new byte[] { 1, 2, 3 });
		bool? written = null;
		FileManager.getInstance().write(savePath, cur => new byte[] { 4 }, () => written = true, () => written = false, KEY);
		runUntil(() => written != null);
		Assert.False(written.Value);
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(savePath));
	}

	[Fact]
	public void pullWithoutAFileGivesTheDriverNothing()
	{
		LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
		var driver = new ProbeDriver("uuid");
		pull(mgr, driver);
		Assert.NotNull(driver.loaded);
		Assert.Empty(driver.loaded);
		Assert.False(mgr.isExistsSaveData(savePath));
	}

	[Fact]
	public void pushHandsTheDriverItsSavedDataAndKeepsTheOthers()
	{
		LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
		var player = new ProbeDriver("player");
		player.toSave["a"] = 1u;
		var ranking = new ProbeDriver("ranking");
		ranking.toSave["b"] = 2u;
		push(mgr, player);
		push(mgr, ranking);
		flush(mgr);
		mgr.clearBuf(savePath);

		// a later push reads the file first: the driver sees what it saved before, and the other
		// driver's data stay in the file
		var player2 = new ProbeDriver("player");
		player2.toSave["c"] = 3u;
		push(mgr, player2);
		Assert.True(player2.seenOnPush.ContainsKey("a"));
		flush(mgr);
		mgr.clearBuf(savePath);

		var ranking2 = new ProbeDriver("ranking");
		pull(mgr, ranking2);
		Assert.Equal(2u, Convert.ToUInt32(ranking2.loaded["b"]));
	}

	[Fact]
	public void backupExportsTheFileAndImportsItBack()
	{
		LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
		var player = new ProbeDriver("player");
		player.toSave["gold"] = 500u;
		push(mgr, player);
		flush(mgr);

		string backup = mgr.exportBackup(savePath);
		string hash = mgr.getMd5Hash(savePath);
		Assert.Equal(32, hash.Length);
		Assert.Equal(File.ReadAllBytes(savePath), Convert.FromBase64String(backup));

		// another device: no file, then the server's backup comes in
		File.Delete(savePath);
		mgr.clearBuf(savePath);
		Assert.Null(mgr.exportBackup(savePath));
		bool imported = false;
		mgr.importBackup(savePath, backup, () => imported = true, KEY);
		runUntil(() => imported);
		Assert.Equal(hash, mgr.getMd5Hash(savePath));

		var player2 = new ProbeDriver("player");
		pull(mgr, player2);
		Assert.Equal(500u, Convert.ToUInt32(player2.loaded["gold"]));
	}

	// the uuid file that the title reads and writes: DataManager over LocalSaveDataManager and
	// FileManager, with the key that Auth holds
	[Fact]
	public void uuidFileKeepsTheGuidAcrossARestart()
	{
		DataManager dm = DataManager.getInstance();
		Assert.False(LocalSaveDataManager.getInstance().isExistsSaveData(DataManager.uuidDataPath));
		dm.uuid.uuid.generateGuid();
		string guid = dm.uuid.uuid.guid;

		bool saved = false;
		dm.pushAndFlushUuid(() => saved = true);
		runUntil(() => saved);
		Assert.True(LocalSaveDataManager.getInstance().isExistsSaveData(DataManager.uuidDataPath));
		Assert.DoesNotContain(guid, System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(DataManager.uuidDataPath)));

		dm.uuid.uuid.clearGuid();
		Assert.False(dm.uuid.uuid.isValid);
		bool loaded = false;
		dm.pullUuid(() => loaded = true);
		runUntil(() => loaded);
		Assert.Equal(guid, dm.uuid.uuid.guid);
	}

	// ---- DataManager's pull over MultipleAction

	// a master table that is neither downloaded nor in the app: the pull answers false
	[Fact]
	public void aPullWhoseMasterTableFailsToLoadAnswersFalse()
	{
		SingletonBaseWithGameObject<ResourceManager>.reset();
		SingletonBaseWithGameObject<NetworkProcessManager>.reset();
		SingletonBaseWithGameObject<MasterDataManager>.reset();
		SingletonBaseWithGameObject<ResourceManager>.getInstance();
		SingletonBaseWithGameObject<NetworkProcessManager>.getInstance();
		SingletonBaseWithGameObject<MasterDataManager>.getInstance();
		bool? pulled = null;
		DataManager.getInstance().pull(ok => pulled = ok, null, new DataManager.PullParam { pullType = DataManager.TYPE.MASTER_ITEM });
		runUntil(() => pulled != null);
		Assert.False(pulled.Value);
	}

	// ---- dialogs and prefab loaders on the Title, as the program starts it

	void toTitle()
	{
		_playFolder = Play.start();
		Play.until(() => Play.find<TitleScene>() != null && Play.find<TitleScene>().isIdle() && Play.find<TitleUIObject>() != null);
	}

	// a dialog whose onClose ends the dialog itself: onClose runs once and the dialog goes
	[Fact]
	public void aDialogEndedFromItsOnCloseClosesOnce()
	{
		toTitle();
		int closes = 0;
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		// (a close that let the nested one through would recurse without end: it stops at five)
		param.onClose = () => {
			if (++closes < 5) Play.find<CommonDialogSingleButton>().end();
		};
		Assert.True(OverlayManager.getInstance().dispSystemDialogSingleButton(param));
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		Program.frames(30);
		Play.tap("CommonDialogSingleButton.onClick");
		Play.until(() => Play.find<CommonDialogSingleButton>() == null);
		Assert.Equal(1, closes);
	}

	// the dungeon's temporary item dialog, given its end callback with its buttons' callbacks, as
	// the game queues it (GameMainWaitDialogTask): the end callback runs once the dialog is closed
	[Fact]
	public void theTempItemDialogCallsTheEndCallbackItWasGiven()
	{
		toTitle();
		Play.newCharacter();
		bool packed = false;
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadPackAsync<UnityEngine.Object>(PathDef.PACK_TYPE.SCENE_COCKPIT, () => packed = true);
		Play.until(() => packed);
		bool closed = false, ended = false;
		TaskQueue q = new TaskQueue();
		q.add(new GameMainWaitDialogTask(new TempItemDialogParam(TempItemDialog.TYPE.NORMAL, () => closed = true, null, null, () => ended = true)));
		Play.until(() => { q.execute(); return Play.find<TempItemDialog>() != null; });
		Program.frames(30);
		Play.tap("TempItemDialog.onClickCloseButton");
		Play.until(() => { q.execute(); return q.isEmpty; });
		Assert.True(closed);
		Assert.True(ended);
	}

	// two parts of a prefab loader from one prefab: unload gives back all that load took
	[Fact]
	public void aPrefabLoaderWithTwoPartsOfOnePrefabReleasesItOnUnload()
	{
		toTitle();
		const string PATH = "UIs/Common/Prefabs/ErrorMessages";
		Func<bool> held = () => ((Hashtable)LayoutTests.field(SingletonBaseWithGameObject<ResourceManager>.getInstance(), "_resources")).ContainsKey(ResourceManager.createResInfoKey(PATH));
		Assert.False(held());
		PrefabCreateParam[] parts = { new PrefabCreateParam(), new PrefabCreateParam() };
		foreach (PrefabCreateParam part in parts) {
			typeof(PrefabCreateParam).GetField("_path", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(part, PATH);
		}
		PrefabLoader loader = new GameObject("loader").AddComponent<PrefabLoader>();
		typeof(PrefabLoader).GetField("_prefabCreateParams", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(loader, parts);
		loader.load();
		Play.until(() => loader.isLoaded);
		Assert.True(held());
		loader.unload();
		Assert.False(held());
	}
}

// a scene parameter of no scene in particular
public class SectionlessParam : AbstractSceneParam
{
	public SectionlessParam() : base(TYPE.CAMPAIGN_INFO) {}
}

public static class ProbeLog
{
	public static readonly List<string> lines = new List<string>();
}

// the root of the test scene "FwProbeA" (the engine finds it by name)
public class FwProbeAScene : AbstractSceneRoot
{
	public int updates;

	void Update() { updates++; }

	public override void onSceneStart(AbstractSceneParam param) { ProbeLog.lines.Add(gameObject.name + " start " + (param == null ? "null" : "param")); }
	public override void onSceneEnd() { ProbeLog.lines.Add(gameObject.name + " end"); }
	public override void onScenePush() { ProbeLog.lines.Add(gameObject.name + " push"); }
	public override void onScenePop() { ProbeLog.lines.Add(gameObject.name + " pop"); }
}

public class FwProbeBScene : FwProbeAScene
{
}

// a local save driver that saves a fixed set of values and keeps what it loads
public class ProbeDriver : ILocalSaveDriver
{
	readonly string _key;
	public readonly Dictionary<string, object> toSave = new Dictionary<string, object>();
	public Dictionary<string, object> seenOnPush;
	public Dictionary<string, object> loaded;

	public ProbeDriver(string key) { _key = key; }

	public string saveKey { get { return _key; } }

	public IEnumerator updateToLocalSave(Dictionary<string, object> datas)
	{
		seenOnPush = new Dictionary<string, object>(datas);
		foreach (KeyValuePair<string, object> kv in toSave) {
			datas[kv.Key] = kv.Value;
		}
		yield break;
	}

	public IEnumerator updateFromLocalSave(Dictionary<string, object> datas)
	{
		loaded = new Dictionary<string, object>(datas);
		yield break;
	}
}
