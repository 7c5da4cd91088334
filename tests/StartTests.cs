using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The start as the player runs it: the Entrance scene, the managers, the Title scene.
[Collection("engine")]
public class StartTests : IDisposable
{
	string _folder;

	public void Dispose()
	{
		Play.stop(_folder);
	}

	[Fact]
	public void entranceCreatesTheManagersAndReachesTitle()
	{
		List<string> scenes = new List<string>();
		_folder = Play.start(null, scenes.Add);
		Play.until(() => Play.find<TitleController>() != null);
		Assert.Equal(new[] { "Entrance", "Title" }, scenes);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FileManager>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<NetworkProcessManager>());
		Assert.Equal("Title", Play.scene());
		Assert.NotNull(Play.find<TitleController>());
	}
}
