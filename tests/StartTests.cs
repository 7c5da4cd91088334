using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The start as the player runs it: the Entrance scene, the managers, the Title scene.
[Collection("engine")]
public class StartTests : IDisposable
{
	readonly string _folder;

	public StartTests()
	{
		StandIn.reset();
		_folder = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
		StandIn.setDataFolder(_folder);
		DataBundles.writeInApp(Application.streamingAssetsPath);
		string url = GameServer.start();
		NetworkConfig.URL_ROOT = url;
		NetworkConfig.URL_BRIDGE_ROOT = url;
		NetworkConfig.URL_CDN_ROOT = url;
	}

	public void Dispose()
	{
		GameServer.stop();
		StandIn.reset();
		try { Directory.Delete(_folder, true); } catch (IOException) { }
	}

	[Fact]
	public void entranceCreatesTheManagersAndReachesTitle()
	{
		List<string> scenes = new List<string>();
		Action<string> onScene = scenes.Add;
		StandIn.sceneLoaded += onScene;
		try {
			Application.LoadLevel("Entrance");
			for (int frame = 0; frame < 900 && UnityEngine.Object.FindObjectOfType<TitleController>() == null; ++frame) {
				StandIn.runFrame();
				Thread.Sleep(1);
			}
		} finally {
			StandIn.sceneLoaded -= onScene;
		}
		Assert.Equal(new[] { "Entrance", "Title" }, scenes);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FileManager>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<NetworkProcessManager>());
		Assert.Equal("Title", SingletonBaseWithGameObject<SceneManager>.getInstance().getCurSceneName());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<TitleScene>());
	}
}
