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

	// the E-mark's page in the web view; closed, the same Title (no scene loaded) with its buttons
	// free again: the E-mark opens its page once more
	[Fact]
	public void eMarkOpensItsPageAndClosesBackToTheTitle()
	{
		startAtTitle();
		Play.tap("TitleUIObject.onClickEMark");
		Play.until(() => Play.find<CommonDialogWebView>() != null);
		Play.tap("CommonDialogWebView.onClickClose");
		Play.until(() => Play.find<CommonDialogWebView>() == null);
		Assert.Equal(new[] { "Entrance", "Title" }, _scenes);
		Assert.True(Play.find<TitleScene>().isIdle());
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

	// the terms agreed, the download confirmed and the opening words read: the invite code prompt
	void agreeAndDownload()
	{
		Play.tap("TitleUIObject.onClickScreen");
		Play.until(() => Play.find<CommonDialogThreeButton>() != null);
		Play.tap("CommonDialogThreeButton.onClickRightButton");
		Play.until(() => Play.scene() == "FirstLoad" && Play.find<CommonDialogSingleButton>() != null);
		Play.tap("CommonDialogSingleButton.onClick");
		// the opening words, while the download runs
		Play.until(() => Play.find<FirstLoadUIBottomObject>() != null && Play.label("_label") == "opening1");
		Play.tap("FirstLoadUI.onClickNextWords");
		Assert.Equal("opening2", Play.label("_label"));
		Play.tap("FirstLoadUI.onClickNextWords");
		Play.until(() => Play.find<InputDialog>() != null);
		Assert.Equal(16, int.Parse(Play.label("_cur")));
	}

	// the invite code left empty once (asked again), then skipped: the account, the closing words
	void skipInviteCode()
	{
		Play.tap("InputDialog.onClickDecide");
		Play.until(() => Play.find<CommonDialogDoubleButton>() != null);
		Play.tap("CommonDialogDoubleButton.onClickLeftButton");
		Play.until(() => Play.find<InputDialog>() != null && Play.find<CommonDialogDoubleButton>() == null);
		Play.tap("InputDialog.onClickDecide");
		Play.until(() => Play.find<CommonDialogDoubleButton>() != null);
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.label("_label") == "closing1");
		Assert.NotNull(SingletonBase<DataManager>.getInstance().player.getMine());
	}

	// the closing words read; in CharaMake the tutorial's message, the second class, the male gender,
	// a name refused empty and as a word of the check-word table, then accepted: the world map
	void makeCharacter()
	{
		Play.tap("FirstLoadUI.onClickNextWords");
		Play.tap("FirstLoadUI.onClickNextWords");
		Play.until(() => Play.scene() == "CharaMake" && Play.find<CharaMakeUICenterObject>() != null && !SectionManager.getInstance().isExecuting);
		// the tutorial's first message, which holds CharaMake's tasks until it is read
		Play.until(() => Play.find<TutorialMessageWindow>() != null);
		Play.tap("TutorialMessageWindow.onClick");
		Play.tap("OrderChoicesCell.onClick 1");
		Play.tap("CharaMakePartsChoicesCell.onClick 1");
		Play.tap("OrderChoicesCell.onClick 0");
		Play.tap("CharaMakePartsChoicesCell.onClick 0");
		foreach (string refused in new[] { "", "ngword" }) {
			Assert.True(Program.type("_inputCharaName", refused));
			Play.tap("CharaMakeUICenterObject.onClickDecide");
			Play.until(() => Play.find<CommonDialogSingleButton>() != null);
			Play.tap("CommonDialogSingleButton.onClick");
			Play.until(() => Play.find<CommonDialogSingleButton>() == null);
		}
		Assert.True(Program.type("_inputCharaName", "Ranker"));
		Play.tap("CharaMakeUICenterObject.onClickDecide");
		Play.until(() => Play.find<CommonDialogDoubleButton>() != null);
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		// no starter deck is handed out: the game says so, then goes on
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		Play.tap("CommonDialogSingleButton.onClick");
		Play.until(() => Play.scene() == "WorldMap");
	}

	// terms, FirstLoad's download and invite prompt, account creation, CharaMake: a new player with a
	// character on the world map
	[Fact]
	public void aNewPlayerAgreesDownloadsMakesACharacterAndReachesTheWorldMap()
	{
		startAtTitle();
		agreeAndDownload();
		skipInviteCode();
		makeCharacter();

		PlayerCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		Assert.Equal("Ranker", chara.name);
		Assert.Equal(2u, chara.avatar.classInfo.type);
		Assert.Equal(AbstractMasterAvatar.GENDER.MALE, chara.avatar.gender);
		Assert.Equal(new[] { "Entrance", "Title", "FirstLoad", "CharaMake", "WorldMap" }, _scenes);
	}

	// a second device on the same server gives the first player's invite code
	[Fact]
	public void anotherPlayersInviteCodeIsTaken()
	{
		startAtTitle();
		agreeAndDownload();
		skipInviteCode();
		string code = SingletonBase<DataManager>.getInstance().auth.get().inviteCode;
		Assert.False(string.IsNullOrEmpty(code));
		string second = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(second, "server"));
		GameServer.stop();
		File.Copy(Path.Combine(_folder, "server", "state.json"), Path.Combine(second, "server", "state.json"));
		Play.stop(_folder);

		startAtTitle(second);
		agreeAndDownload();
		Assert.True(Program.type("_input", code));
		Play.tap("InputDialog.onClickDecide");
		Play.until(() => Play.label("_labelTitle") == "ScceedInviteCodeTitle");
		Play.tap("CommonDialogSingleButton.onClick");
		Play.until(() => Play.label("_label") == "closing1");
		Assert.NotEqual(code, SingletonBase<DataManager>.getInstance().auth.get().inviteCode);
	}

	// the tutorial's message on the first world map read: the world map then saves the player on
	// the device
	static void readTheWorldMapsMessage()
	{
		Play.until(() => Play.find<TutorialMessageWindow>() != null);
		Play.tap("TutorialMessageWindow.onClick");
		// the file is made empty, then written over a few frames
		Play.until(() => File.Exists(DataManager.saveDataPath) && new FileInfo(DataManager.saveDataPath).Length > 0);
		Program.frames(10);
	}

	// the app started again on the same data folder: login, the data pull, the save, then the scene
	// that GAME_START picks for a player with a character
	[Fact]
	public void aReturningPlayerLogsInAndGoesToTheWorldMap()
	{
		startAtTitle();
		agreeAndDownload();
		skipInviteCode();
		makeCharacter();
		readTheWorldMapsMessage();

		_scenes.Clear();
		startAtTitle(_folder);
		Play.tap("TitleUIObject.onClickScreen");
		Play.until(() => Play.scene() == "WorldMap");
		Assert.Equal(new[] { "Entrance", "Title", "WorldMap" }, _scenes);
		Assert.Equal("Ranker", SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().name);
	}


	// the web page the game opens, as the device's browser gets it
	static string browse(string url)
	{
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient()) return http.GetStringAsync(url).Result;
	}

	// the pages that the game hands to the browser, which the engine logs as "OpenURL: URL"
	static readonly List<string> _opened = new List<string>();

	static TitleTests()
	{
		Sys.addLogCallback((condition, stackTrace, type) => {
			if (condition.StartsWith("OpenURL: ")) _opened.Add(condition.Substring("OpenURL: ".Length));
		});
	}

	// the old device's tutorial ended (DeckEdit's way back to the base, then the world map, which
	// backs the save up); the account registered for take-over from the base's info dialog, whose
	// page shows the code; the app installed again on the same device: the take-over page given the
	// code, auth/update_login, the backup restored, then the account's world map
	[Fact]
	public void aTakeOverRestoresTheRegisteredAccount()
	{
		startAtTitle();
		agreeAndDownload();
		skipInviteCode();
		makeCharacter();
		readTheWorldMapsMessage();
		// the last season's result, the hero dungeon's notice
		Play.until(() => Play.find<RankingResultCutIn>() != null);
		TutorialTests.tap("RankingResultCutIn.onClick", "RankingResultDialog.onClickClose", "CommonDialogSingleButton.onClick");
		Play.until(() => Play.label("_labelContent") == "HERO_NOTICE_DIALOG_MSG_AUDIENCE");
		TutorialTests.tap("CommonDialogSingleButton.onClick");
		Play.until(() => !Play.find<WorldMapUI>().hasTasks);
		TutorialTests.tap("WorldMapUITopLeftObject.onClickUnionBaseIcon");
		TutorialTests.toScene("RankersUnionBase");
		TutorialTests.read("tutorial3");
		TutorialTests.tap("RankersUnionBaseUIBottomLeftObjects.onClickDeckEdit");
		TutorialTests.toScene("DeckEdit");
		TutorialTests.read("tutorial4");
		TutorialTests.tap("DeckEditUITopRightObject.onClickBack");
		TutorialTests.toScene("RankersUnionBase");
		// the screen's own tasks done before its taps are taken
		Program.frames(100);
		TutorialTests.tap("RankersUnionBaseScene.onClickWorldMap");
		TutorialTests.toScene("WorldMap");
		Program.frames(100);
		TutorialTests.tap("WorldMapUITopLeftObject.onClickUnionBaseIcon");
		TutorialTests.toScene("RankersUnionBase");
		TutorialTests.read("tutorial6");
		TutorialTests.read("tutorial5");
		Play.tap("RankersUnionBaseUIBottomLeftObjects.onClickInfo");
		Play.until(() => Play.find<CockpitInfoDialog>() != null);
		_opened.Clear();
		Play.tap("CockpitInfoDialog.onClickRegisterBridge");
		Play.until(() => _opened.Count > 0);
		string code = System.Text.RegularExpressions.Regex.Match(browse(_opened[0]), "Take-over code: ([A-Z0-9]+)").Groups[1].Value;
		Assert.NotEqual("", code);

		_scenes.Clear();
		startAtTitle(_folder);
		Play.tap("TitleUIObject.onClickTakeOver");
		Play.until(() => Play.label("_labelTitle") == "TakeoverTitle");
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.label("_labelTitle") == "TakeoverCheckDeleteTitle");
		Play.tap("CommonDialogDoubleButton.onClickLeftButton");
		Play.until(() => Play.label("_labelTitle") == "TakeoverCheckFinalTitle");
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.label("_labelTitle") == "TakeoverCheckTitle");
		DataManager dm = SingletonBase<DataManager>.getInstance();
		string newUuid = dm.uuid.uuid.guid;
		Assert.Contains("goes to this device", browse(dm.auth.get().updateLoginUrl + "?UUID=" + newUuid + "&type=" + Device.CUR_TYPE_STR + "&code=" + code));
		Play.tap("CommonDialogSingleButton.onClick");
		Play.until(() => Play.scene() == "WorldMap");
		Assert.Equal(new[] { "Entrance", "Title", "WorldMap" }, _scenes);
		Assert.Equal("Ranker", dm.player.getMine().getCurrentPlayerCharacter().name);
	}

	// the download declined: BootTitle, whose touch leads a new player back to FirstLoad
	[Fact]
	public void aDeclinedDownloadGoesToBootTitleAndBackToFirstLoad()
	{
		startAtTitle();
		Play.tap("TitleUIObject.onClickScreen");
		Play.until(() => Play.find<CommonDialogThreeButton>() != null);
		Play.tap("CommonDialogThreeButton.onClickRightButton");
		Play.until(() => Play.scene() == "FirstLoad" && Play.find<CommonDialogSingleButton>() != null);
		Play.tap("CommonDialogSingleButton.onClickClose");
		Play.until(() => Play.scene() == "BootTitle" && Play.find<BootTitleUI>() != null && Play.find<TitleController>().getState() == TitleController.STATE.IDLE);
		Play.tap("TitleController.finish");
		Play.until(() => Play.scene() == "FirstLoad");
		Assert.Equal(new[] { "Entrance", "Title", "FirstLoad", "BootTitle", "FirstLoad" }, _scenes);
	}
}
