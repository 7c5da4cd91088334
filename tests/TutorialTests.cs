using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The new player's tutorial as the player goes: its steps (data/master/Tutorial) in the screens
// whose code runs them (NewTutorialManager.execTutorial), its progress sent with the requests, its
// end, and what waits on it: DeckEdit's way back to the base, the ranking board, the save's
// backup, the Title's unread news, the steps that the base runs after it (the dungeon's: DungeonPlayTests).
[Collection("engine")]
public class TutorialTests : IDisposable
{
	string _folder;

	public void Dispose()
	{
		Play.stop(_folder);
	}

	static DataManager dm { get { return SingletonBase<DataManager>.getInstance(); } }
	static PlayerTutorialState state { get { return dm.player.getMine().playerTutorialState; } }
	static bool idle { get { return !SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting; } }

	internal static void tap(params string[] targets)
	{
		foreach (string target in targets) {
			Play.tap(target);
			Program.frames(30);
		}
	}

	// the message of the tutorial's step in this screen, read
	internal static void read(string message)
	{
		// the window's text is set once it has come in
		Play.until(() => Play.find<TutorialMessageWindow>() != null && Play.label("_labelContent") != "");
		Assert.Equal(message, Play.label("_labelContent"));
		tap("TutorialMessageWindow.onClick");
		Assert.NotEqual(message, Play.label("_labelContent"));
	}

	internal static void toScene(string scene)
	{
		Play.until(() => Play.scene() == scene && idle);
	}

	// the first use (terms, download, the invite code skipped, CharaMake) with the tutorial's first
	// two steps, and the last season's result on the world map
	void firstUse()
	{
		_folder = Play.start();
		Play.until(() => Play.find<TitleUIObject>() != null && Play.find<TitleScene>().isIdle());
		tap("TitleUIObject.onClickScreen");
		Play.until(() => Play.find<CommonDialogThreeButton>() != null);
		tap("CommonDialogThreeButton.onClickRightButton");
		Play.until(() => Play.scene() == "FirstLoad" && Play.find<CommonDialogSingleButton>() != null);
		tap("CommonDialogSingleButton.onClick");
		Play.until(() => Play.label("_label") == "opening1");
		tap("FirstLoadUI.onClickNextWords", "FirstLoadUI.onClickNextWords");
		Play.until(() => Play.find<InputDialog>() != null);
		tap("InputDialog.onClickDecide", "CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.label("_label") == "closing1");
		tap("FirstLoadUI.onClickNextWords", "FirstLoadUI.onClickNextWords");
		Play.until(() => Play.scene() == "CharaMake" && Play.find<CharaMakeUICenterObject>() != null && idle);
		read("tutorial1");
		Assert.True(Program.type("_inputCharaName", "Ranker"));
		tap("CharaMakeUICenterObject.onClickDecide", "CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		tap("CommonDialogSingleButton.onClick");
		toScene("WorldMap");
		read("tutorial2");
		Play.until(() => Play.find<RankingResultCutIn>() != null);
		tap("RankingResultCutIn.onClick", "RankingResultDialog.onClickClose", "CommonDialogSingleButton.onClick");
		// the hero dungeon's notice to its audience
		Play.until(() => Play.label("_labelContent") == "HERO_NOTICE_DIALOG_MSG_AUDIENCE");
		tap("CommonDialogSingleButton.onClick");
		Play.until(() => !Play.find<WorldMapUI>().hasTasks);
	}

	// the world map with its dungeons, its tasks done
	static void onTheWorldMap()
	{
		toScene("WorldMap");
		Play.until(() => Play.find<WorldMapUIIconDungeon>() != null);
		Program.frames(60);
	}

	void toTheBase()
	{
		tap("WorldMapUITopLeftObject.onClickUnionBaseIcon");
		Play.until(() => Play.scene() == "RankersUnionBase" && idle && Play.find<RankersUnionBaseUIBottomLeftObjects>() != null);
	}

	// the tutorial from CharaMake to DeckEdit's way back to the base, its last step; the request
	// after it ends it on the server: the world map backs the save up, and the base's steps after
	// the tutorial let its ranking board open, which showed the ranking as not fixed before
	[Fact]
	public void aNewPlayersTutorialRunsToItsEndAndTheRankingBoardOpens()
	{
		firstUse();
		toTheBase();
		read("tutorial3");
		tap("RankersUnionBaseUIBottomLeftObjects.onClickDeckEdit");
		toScene("DeckEdit");
		read("tutorial4");
		tap("DeckEditUITopRightObject.onClickBack");
		toScene("RankersUnionBase");
		Assert.Equal(5u, state.tutorialId);
		Assert.False(state.isTutorialEnd);
		tap("RankersUnionBaseUI.onClickRankingBoard");
		Assert.NotNull(Play.find<CommonDialogSingleButton>());
		tap("CommonDialogSingleButton.onClick");

		tap("RankersUnionBaseScene.onClickWorldMap");
		toScene("WorldMap");
		Assert.True(state.isTutorialEnd);
		Play.until(() => File.ReadAllText(Path.Combine(_folder, "server", "state.json")).Contains("\"saveDataBackup\":\""));
		toTheBase();
		read("tutorial6");
		read("tutorial5");
		Assert.True(state.isComplete(TutorialDef.ID.UNION_BASE_RANKING_FIXED_DIALOG));
		tap("RankersUnionBaseUI.onClickRankingBoard");
		toScene("RankingBoard");
	}

	// the app started again on the same folder, at the Title
	void restart()
	{
		GameServer.stop();
		Play.start(_folder);
		Play.until(() => Play.find<TitleUIObject>() != null && Play.find<TitleScene>().isIdle());
		tap("TitleUIObject.onClickScreen");
	}

	// a player whose tutorial the server has ended: the base's steps after it (the gacha's, the
	// ranking's fixed dialog); started again, the Title shows the unread news, which waits on the
	// tutorial's end and its gacha step
	[Fact]
	public void theStepsAfterTheTutorialRunAndTheTitleShowsTheUnreadNews()
	{
		firstUse();
		GameServer.stop();
		string file = Path.Combine(_folder, "server", "state.json");
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"isTutorialEnd\":false", "\"isTutorialEnd\":true"));
		restart();
		onTheWorldMap();
		Assert.Null(Play.find<TutorialMessageWindow>());
		toTheBase();
		read("tutorial6");
		read("tutorial5");
		Assert.True(state.isComplete(TutorialDef.ID.GACHA_TUTORIAL_ID));

		restart();
		Play.until(() => Play.find<NoticeListDialog>() != null);
	}
}
