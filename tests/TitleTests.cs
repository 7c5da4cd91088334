using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The Title's jobs as the player goes: from Entrance to the touch screen, then its buttons.
[Collection("engine")]
public class TitleTests : IDisposable
{
	string _folder;
	List<string> _scenes = new List<string>();

	public void Dispose()
	{
		Play.stop(_folder);
	}

	void startAtTitle(string folder = null)
	{
		_folder = Play.start(folder, _scenes.Add);
		Play.until(() => Play.find<TitleScene>() != null && Play.find<TitleScene>().isIdle() && Play.find<TitleUIObject>() != null);
	}

	[Fact]
	public void cacheClearReloadsTheTitleWithItsScreen()
	{
		startAtTitle();
		Play.tap("TitleUIObject.onClickCacheClear");
		Play.until(() => Play.find<CommonDialogDoubleButton>() != null);
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => _scenes.Count == 3 && Play.find<TitleScene>() != null && Play.find<TitleScene>().isIdle() && Play.find<TitleUIObject>() != null);
		Assert.Equal(new[] { "Entrance", "Title", "Title" }, _scenes);

		// the reloaded Title answers its screen: a new player gets the terms
		Play.tap("TitleUIObject.onClickScreen");
		Play.until(() => Play.find<CommonDialogThreeButton>() != null);
	}

	[Fact]
	public void eMarkOpensItsPageAndClosesBackToTheTitle()
	{
		startAtTitle();
		Play.tap("TitleUIObject.onClickEMark");
		Play.until(() => Play.find<CommonDialogWebView>() != null);
		Play.tap("CommonDialogWebView.onClickClose");
		Play.until(() => Play.find<CommonDialogWebView>() == null);
		Play.tap("TitleUIObject.onClickEMark");
		Play.until(() => Play.find<CommonDialogWebView>() != null);
	}

	[Fact]
	public void anEndedServiceLeadsTheScreenToTheRepaymentPage()
	{
		string folder = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "server"));
		File.WriteAllText(Path.Combine(folder, "server", "state.json"), "{\"isEndService\":true}");
		startAtTitle(folder);

		Play.tap("TitleUIObject.onClickScreen");
		Play.until(() => Play.find<CommonDialogWebView>() != null);
		Assert.Contains("The service has ended", SingletonBase<DataManager>.getInstance().auth.get().closeSupportHtml);
		Assert.Null(Play.find<CommonDialogThreeButton>());
		Play.tap("CommonDialogWebView.onClickClose");
		Play.until(() => Play.find<TitleScene>().isIdle() && Play.find<CommonDialogWebView>() == null);
		Assert.Equal("Title", Play.scene());
	}
}
