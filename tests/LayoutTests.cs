using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The screens' parts that their layouts list (data/layouts.txt), as the engine stand-in builds them.
[Collection("engine")]
public class LayoutTests : IDisposable
{
	string _folder;

	public void Dispose()
	{
		Play.stop(_folder);
	}

	static object field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	[Fact]
	public void firstLoadRootGetsItsPartsThroughItsOnCreatedPrefab()
	{
		_folder = Play.start();
		Play.until(() => Play.find<TitleUIObject>() != null);
		Play.tap("TitleUIObject.onClickScreen");
		Program.frames(100);
		Play.tap("CommonDialogThreeButton.onClickRightButton");
		// the download question comes once the screen's parts are loaded
		Play.until(() => Play.scene() == "FirstLoad" && Play.find<CommonDialogSingleButton>() != null);
		FirstLoadUI ui = Play.find<FirstLoadUI>();
		Assert.True(ui.isLoaded());
		Assert.Same(Play.find<FirstLoadUICenterObject>(), field(ui, "_centerObj"));
		Assert.Same(Play.find<FirstLoadUITopRightObject>(), field(ui, "_topRightObj"));
		Assert.Same(Play.find<FirstLoadUIBottomObject>(), field(ui, "_bottomObj"));
		// a part's parameter leads back to its screen
		Assert.Same(ui, ((FirstLoadUICenterObjectParam)field(Play.find<FirstLoadUICenterObject>(), "_param")).ui);
	}
}
