using System;
using System.IO;
using UnityEngine;
using Xunit;

// The uuid file that the title reads and writes: DataManager over LocalSaveDataManager and
// FileManager, with the key that Auth holds.
[Collection("engine")]
public class FrameworkStartTests : IDisposable
{
	readonly string _folder;

	public FrameworkStartTests()
	{
		StandIn.reset();
		SingletonBase<DataManager>.reset();
		SingletonBase<ErrorManager>.reset();
		SingletonBase<ServerSaveDataManager>.reset();
		SingletonBaseWithGameObject<FileManager>.reset();
		SingletonBaseWithGameObject<LocalSaveDataManager>.reset();
		_folder = Path.Combine(Path.GetTempPath(), "framework-start-tests-" + Guid.NewGuid().ToString("N"));
		StandIn.setDataFolder(_folder);
	}

	public void Dispose()
	{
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
}
