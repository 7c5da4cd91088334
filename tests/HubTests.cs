using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The hub's jobs as the player goes: a player with a character, made once through the first use
// (terms, download, CharaMake) and past the last season's result on the world map, comes back on
// a copy of that data folder (the Title's touch: login, world_map/entry) and taps through the world
// map, the base, the news and the dialogs that they open.
[Collection("engine")]
public class HubTests : IDisposable
{
	static string _made;
	string _folder;
	readonly List<string> _scenes = new List<string>();

	public void Dispose()
	{
		Play.stop(_folder);
	}

	static DataManager dm { get { return SingletonBase<DataManager>.getInstance(); } }
	static PlayerCharacter chara { get { return dm.player.getMine().getCurrentPlayerCharacter(); } }

	// whether an active label on an object of that name shows the text
	static bool shows(string name, string text)
	{
		return StandIn.allObjects().Any(o => o.activeInHierarchy && o.name == name && o.GetComponents<UILabel>().Any(l => l.text == text));
	}

	static bool idle { get { return !SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting; } }

	// the player's input: "tap X", "type NAME TEXT", "wait N"
	static void play(params string[] lines)
	{
		foreach (string line in lines) {
			string[] w = line.Split(new[] { ' ' }, 3);
			if (w[0] == "wait") Program.frames(int.Parse(w[1]));
			else if (w[0] == "type") Assert.True(Program.type(w[1], w.Length > 2 ? w[2] : ""), "no text field " + w[1]);
			else Play.tap(line.Substring(4));
		}
	}

	// a new device's first use: the terms, the download, the invite code skipped, a character named
	static void firstUse(string name)
	{
		Play.until(() => Play.find<TitleScene>() != null && Play.find<TitleScene>().isIdle() && Play.find<TitleUIObject>() != null);
		play("tap TitleUIObject.onClickScreen");
		Play.until(() => Play.find<CommonDialogThreeButton>() != null);
		play("tap CommonDialogThreeButton.onClickRightButton");
		Play.until(() => Play.scene() == "FirstLoad" && Play.find<CommonDialogSingleButton>() != null);
		play("tap CommonDialogSingleButton.onClick");
		Play.until(() => Play.label("_label") == "opening1");
		play("tap FirstLoadUI.onClickNextWords", "tap FirstLoadUI.onClickNextWords");
		Play.until(() => Play.find<InputDialog>() != null);
		play("tap InputDialog.onClickDecide");
		Play.until(() => Play.find<CommonDialogDoubleButton>() != null);
		play("tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.label("_label") == "closing1");
		play("tap FirstLoadUI.onClickNextWords", "tap FirstLoadUI.onClickNextWords");
		Play.until(() => Play.scene() == "CharaMake" && Play.find<CharaMakeUICenterObject>() != null && idle);
		readTutorialMessage();
		play("type _inputCharaName " + name, "tap CharaMakeUICenterObject.onClickDecide");
		Play.until(() => Play.find<CommonDialogDoubleButton>() != null);
		play("tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		play("tap CommonDialogSingleButton.onClick");
		Play.until(() => Play.scene() == "WorldMap" && idle);
		readTutorialMessage();
		Play.until(() => Play.find<WorldMapUIIconDungeon>() != null);
	}

	// the new player's tutorial: the message of its step in this screen, which holds the screen's
	// tasks until it is read
	static void readTutorialMessage()
	{
		Play.until(() => Play.find<TutorialMessageWindow>() != null);
		play("tap TutorialMessageWindow.onClick");
	}

	static string makePlayer()
	{
		string folder = Play.start();
		firstUse("Ranker");
		// the last season's result, once: its cut-in, its dialog, the note that it is kept
		Play.until(() => Play.find<RankingResultCutIn>() != null);
		play("tap RankingResultCutIn.onClick");
		Play.until(() => Play.find<RankingResultDialog>() != null);
		play("wait 30", "tap RankingResultDialog.onClickClose");
		Play.until(() => Play.label("_labelContent") == "RANKING_RANK_RESULT_DETAIL");
		play("tap CommonDialogSingleButton.onClick", "wait 60");
		// the hero dungeon's notice to its audience, once
		Play.until(() => Play.label("_labelContent") == "HERO_NOTICE_DIALOG_MSG_AUDIENCE");
		play("tap CommonDialogSingleButton.onClick", "wait 60");
		GameServer.stop();
		StandIn.reset();
		return folder;
	}

	// the made player come back: a copy of its folder, the Title's touch, the world map
	void startOnWorldMap(Action<string> beforeStart = null)
	{
		startAtTitle(beforeStart);
		play("tap TitleUIObject.onClickScreen");
		Play.until(() => Play.scene() == "WorldMap" && idle);
		// the server has the tutorial's step before the world map's (no request went after it)
		if (!dm.player.getMine().playerTutorialState.isTutorialEnd) readTutorialMessage();
		Play.until(() => Play.find<WorldMapUIIconDungeon>() != null);
		play("wait 60");
	}

	void startAtTitle(Action<string> beforeStart = null)
	{
		if (_made == null) _made = makePlayer();
		_folder = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(_made, "*", SearchOption.AllDirectories)) {
			string to = Path.Combine(_folder, Path.GetRelativePath(_made, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		if (beforeStart != null) beforeStart(_folder);
		Play.start(_folder, _scenes.Add);
		Play.until(() => Play.find<TitleScene>() != null && Play.find<TitleScene>().isIdle() && Play.find<TitleUIObject>() != null);
	}

	void toTheBase()
	{
		play("tap WorldMapUITopLeftObject.onClickUnionBaseIcon");
		Play.until(() => Play.scene() == "RankersUnionBase" && idle && Play.find<RankersUnionBaseUIBottomLeftObjects>() != null);
		readTutorialMessage();
		play("wait 200");
	}

	// a dungeon picked and its information seen; entered alone past the empty deck's warning, on
	// its first floor: LoadingGameMain, then GameMain
	[Fact]
	public void aDungeonIsPickedSeenAndEntered()
	{
		startOnWorldMap();
		play("tap WorldMapUIIconDungeon.onClick", "wait 60");
		Assert.Equal("WORLD_MAP_DEPARTURE_SOLO", Play.label("_decideLeftLabel"));
		Assert.Equal("dungeon1", Play.label("_dungeonSubName"));
		play("tap WorldMapUIRightObject.onClickDecideDungeonLeft", "wait 60");
		Assert.Equal("WORLD_MAP_WARNING_DECK_EMPTY_TITLE", Play.label("_labelTitle"));
		play("tap CommonDialogDoubleButton.onClickRightButton", "wait 100", "tap ScrollFloorCell.onClick", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.scene() == "GameMain");
		Assert.Contains("LoadingGameMain", _scenes);
		Assert.Equal(1u, chara.dungeon.dungeonId);
		// the archive lists it from now on
		Assert.Equal(new List<uint> { 1 }, SingletonBase<DataManager>.getInstance().player.getMine().challengedDungeonIDList);
	}

	// the clan id: a host's invite code from its co-op entry; another device's player leaves it
	// empty once (asked again), then gives it: the host's character, and the dungeon with it
	[Fact]
	public void anInviteCodeIsAskedAgainEmptyAndTakenRight()
	{
		startOnWorldMap();
		play("tap WorldMapUIIconDungeon.onClick", "wait 60", "tap WorldMapUIRightObject.onClickDecideDungeonRight", "wait 60",
			"tap CommonDialogDoubleButton.onClickRightButton", "wait 100", "tap ScrollFloorCell.onClick", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.find<ConfirmClanIdDialog>() != null);
		string code = Play.label("_labelContent");
		Assert.Equal(chara.dungeon.inviteCode, code);
		GameServer.stop();
		string second = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(second, "server"));
		File.Copy(Path.Combine(_folder, "server", "state.json"), Path.Combine(second, "server", "state.json"));
		Play.stop(_folder);
		_folder = second;

		// the second device's first use, to the world map
		Play.start(_folder);
		firstUse("Guest");
		Play.until(() => Play.label("_labelContent") == "HERO_NOTICE_DIALOG_MSG_AUDIENCE");
		play("tap CommonDialogSingleButton.onClick");
		Play.until(() => !Play.find<WorldMapUI>().hasTasks);

		play("wait 60", "tap WorldMapUITopRightObject.onClickInputClanId", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton", "wait 60",
			"tap InputDialog.onClickDecide", "wait 60");
		Assert.Equal("WORLD_MAP_NOT_FOUND_CLAN_ID", Play.label("_labelContent"));
		play("tap CommonDialogSingleButton.onClick", "wait 60", "type _input " + code, "tap InputDialog.onClickDecide", "wait 60");
		Assert.True(shows("_name", "Ranker"));
		play("tap ClanIdResultDialog.onClickDecide");
		Play.until(() => Play.scene() == "GameMain");
		Assert.Equal(code, chara.dungeon.inviteCode);
	}

	// a player whose tutorial has ended (the account's state says so): the world map's local save is
	// backed up on the server (auth/savedata_backup)
	[Fact]
	public void theWorldMapBacksUpTheSaveOnceTheTutorialHasEnded()
	{
		startOnWorldMap(folder => {
			string state = Path.Combine(folder, "server", "state.json");
			File.WriteAllText(state, File.ReadAllText(state).Replace("\"isTutorialEnd\":false", "\"isTutorialEnd\":true"));
		});
		Assert.True(dm.player.getMine().playerTutorialState.isTutorialEnd);
		GameServer.stop();
		Assert.Contains("\"saveDataBackup\":\"", File.ReadAllText(Path.Combine(_folder, "server", "state.json")));
	}

	// the base and back: a rest fills the hp and spends the luck; the player's own character, tapped
	// where it stands, opens the character list; the world map button, past the empty deck's warning
	[Fact]
	public void theBaseRestsShowsTheCharactersAndGoesBackToTheWorldMap()
	{
		startOnWorldMap();
		toTheBase();
		Assert.Equal("10", Play.label("_luckLabel"));
		play("tap RankersUnionBaseUIBottomLeftObjects.onClickRest", "wait 60");
		Assert.Equal("0", Play.label("_restLuck"));
		play("tap RestDialog.onClickRightButton");
		Play.until(() => _scenes.Count(s => s == "RankersUnionBase") == 2 && idle && Play.find<StatusFrameController>() != null);
		Assert.Equal(0u, chara.luck);
		play("wait 200", "tap Player_Ranker", "wait 60");
		Assert.Equal("Ranker", Play.label("_charaName"));
		// the empty second slot tapped twice, the second time before its notice shows: the
		// character stays the current one
		uint current = dm.player.getMine().currentCharacterId;
		play("tap CharacterCell.onClick 1", "tap CharacterCell.onClick 1");
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		Assert.Equal(current, dm.player.getMine().currentCharacterId);
		play("tap CommonDialogSingleButton.onClick", "wait 30");
		play("tap CharacterSelectDialog.onClickClose", "wait 30", "tap RankersUnionBaseUI.onClickWorldMap", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.scene() == "WorldMap" && idle && Play.find<WorldMapUIIconDungeon>() != null);
	}

	// a voice pack that the base saves fails to download (its saved copy gone since the Title, its
	// cached download broken): the base opens all the same, the pack left unsaved
	[Fact]
	public void theBaseOpensWhenAVoicePacksDownloadFails()
	{
		startOnWorldMap();
		File.Delete(Path.Combine(_folder, "persistent", "PackVoice_flor.bin"));
		foreach (string file in Directory.GetFiles(Path.Combine(_folder, "wwwcache"), "PackVoice_flor_*")) File.WriteAllText(file, "broken");
		toTheBase();
		Assert.False(SingletonBaseWithGameObject<SoundManager>.getInstance().isSavedVoicePack("flor"));
	}

	// friends and rivals in the base: two more players made on the same server; the character next
	// below in the ranking stands as a rival with its ranks, the other passes by with its player's
	// detail (the base places them once the old tutorial's step TutorialDef.ID._ST_137 is done, as
	// all its steps up to ULTIMA are for a new player)
	[Fact]
	public void theBaseShowsARivalAndAPasserWithTheirDetails()
	{
		if (_made == null) _made = makePlayer();
		string state = File.ReadAllText(Path.Combine(_made, "server", "state.json"));
		foreach (string name in new[] { "Guest", "Passer" }) {
			string other = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(other, "server"));
			File.WriteAllText(Path.Combine(other, "server", "state.json"), state);
			Play.start(other);
			firstUse(name);
			GameServer.stop();
			state = File.ReadAllText(Path.Combine(other, "server", "state.json"));
			Play.stop(other);
		}
		startOnWorldMap(folder => File.WriteAllText(Path.Combine(folder, "server", "state.json"), state));
		toTheBase();
		// closed at once, before the rival's avatar has loaded
		play("tap Player_Guest");
		Play.until(() => Play.find<RivalDetailDialog>() != null);
		play("tap RivalDetailDialog.onClickClose", "wait 60");
		Assert.Null(Play.find<RivalDetailDialog>());
		play("tap Player_Guest", "wait 60");
		Assert.NotNull(Play.find<RivalDetailDialog>());
		Assert.Equal("Guest", Play.label("_charaName"));
		play("tap RivalDetailDialog.onClickClose", "wait 30", "tap Player_Passer", "wait 60");
		Assert.Equal("Passer", Play.label("_playerName"));
	}

	// the base's buttons to each screen that it moves to, and each screen's way back, once the
	// tutorial has ended (its last steps: DeckEdit and its way back, the ranking board's note, the
	// world map) and the steps after it are read
	[Fact]
	public void theBasesButtonsMoveToEachScreenAndBack()
	{
		startOnWorldMap();
		toTheBase();
		play("tap RankersUnionBaseUIBottomLeftObjects.onClickDeckEdit");
		Play.until(() => Play.scene() == "DeckEdit" && idle);
		readTutorialMessage();
		Action back = () => {
			Play.until(() => Play.scene() == "RankersUnionBase" && idle && Play.find<RankersUnionBaseUIBottomLeftObjects>() != null);
			play("wait 200");
			// an ex-ranker's tip, where the base shows one
			if (Play.find<TutorialMessageWindow>() != null) play("tap TutorialMessageWindow.onClick", "wait 30");
		};
		play("wait 30", "tap DeckEditUITopRightObject.onClickBack");
		back();
		play("tap RankersUnionBaseUI.onClickRankingBoard", "wait 30", "tap CommonDialogSingleButton.onClick", "wait 30", "tap RankersUnionBaseScene.onClickWorldMap");
		Play.until(() => Play.scene() == "WorldMap" && idle && Play.find<WorldMapUIIconDungeon>() != null);
		play("wait 60");
		toTheBase();
		readTutorialMessage();
		play("wait 30");
		foreach (string[] way in new[] {
			new[] { "onClickMyRoom", "onClickClassChange", "Avatar", "AvatarUITopCenterObject.onClickBack" },
			new[] { "onClickMyRoom", "onClickBinder", "Binder", "BinderUIBackButton.onClickBackButton" },
			new[] { "onClickShop", "onClickGacha", "Gacha", "GachaUITopRightObject.onClickBack" },
			new[] { "onClickArchive", "onClickSeries", "LostArchive", "LostArchiveUITopObject.onClickBack" },
			new[] { "onClickOther", "onClickStaffRoll", "StaffRoll", "StaffRollUITopRightObject.onClickMoveToRankersUnionBase" },
		}) {
			play("tap RankersUnionBaseUIBottomLeftObjects." + way[0], "wait 10", "tap RankersUnionBaseUIBottomLeftObjects." + way[1]);
			Play.until(() => Play.scene() == way[2] && idle);
			// the class change's back, tapped while ACCE rebuilds the model, is refused; once the
			// model is done, the back taken again goes back
			if (way[2] == "Avatar") play("wait 60", "tap AvatarUINear2DBottomLeftObject.onClickAcce", "tap " + way[3]);
			play("wait 60", "tap " + way[3]);
			back();
		}
		// the board's characters' models are released when the board is left
		Func<List<string>> loaded = () => ((System.Collections.Hashtable)LayoutTests.field(SingletonBaseWithGameObject<ResourceManager>.getInstance(), "_resources")).Keys.Cast<string>().ToList();
		List<string> before = loaded();
		play("tap RankersUnionBaseUI.onClickRankingBoard");
		Play.until(() => Play.scene() == "RankingBoard" && idle && Play.find<RankingBoardBG>() != null);
		// its background takes the anchors of its part's parameter
		RankingBoardBGParam param = StandIn.allObjects().SelectMany(o => o.GetComponents<RankingBoardBGParam>()).First();
		UIWidget widget = (UIWidget)LayoutTests.field(Play.find<RankingBoardBG>(), "_widget");
		Assert.Equal(param.rightAnchor.relative, widget.rightAnchor.relative);
		Assert.Equal(param.topAnchor.relative, widget.topAnchor.relative);
		play("wait 60", "tap RankingBoardUIBackButton.onClickBackButton");
		back();
		Assert.Empty(loaded().Except(before));
		Assert.Equal(9, _scenes.Count(s => s == "RankersUnionBase"));
	}

	// the news: the list of the three in their period, a news' detail read (news/get_detail)
	[Fact]
	public void theNewsListAndANewsDetail()
	{
		startOnWorldMap();
		Assert.Equal("3", StandIn.allObjects().Where(o => o.activeInHierarchy && o.name == "_newCount").SelectMany(o => o.GetComponents<UILabel>()).Last().text);
		play("tap WorldMapUITopRightObject.onClickNotice", "wait 60");
		Assert.Equal(new[] { "NOTICE_EXTRA_NOTICE_DETERMINATION news3", "news2", "news1" },
			StandIn.allObjects().Where(o => o.activeInHierarchy && o.name == "_title").Select(o => o.GetComponent<UILabel>().text).ToArray());
		play("tap NoticeListCell.onClick 1", "wait 60");
		Assert.NotNull(Play.find<CommonDialogWebView>());
		Assert.Equal("<p>news2</p>", dm.news.get(2).message);
		Assert.True(dm.news.get(2).isRead);
		Assert.False(dm.news.get(1).isDownloaded);
	}

	void openInfo()
	{
		play("tap RankersUnionBaseUIBottomLeftObjects.onClickInfo", "wait 60");
	}

	// the info hub: its buttons and what each opens (the current ranking, help's pages, the friend
	// invite code and its copy, the stones' breakdown, the rights' page and the contact page); the dungeon's and
	// the prize's buttons stay off in the base; the buttons that the old tutorial's steps gate are on
	// for a new player, who has done them: the hub's ranking (TutorialDef.ID.INTO_THE_LIBRARY) and the
	// base's (TO_RANKING, read from the state: the base's layout holds no button keyed RANKING)
	[Fact]
	public void theInfoHubsButtonsOpenTheirDialogsAndPages()
	{
		startOnWorldMap();
		toTheBase();
		Assert.True(SingletonBase<TutorialManager>.getInstance().isCompleteTutorial(TutorialDef.ID.TO_RANKING));
		openInfo();
		CockpitInfoDialog info = Play.find<CockpitInfoDialog>();
		Assert.False(info.transform.Find("DUNGEON").GetComponent<UIButtonCustom>().enabled);
		Assert.True(info.transform.Find("HELP").GetComponent<UIButtonCustom>().enabled);
		Assert.True(info.transform.Find("RANKING").GetComponent<UIButtonCustom>().enabled);
		play("tap CockpitInfoDialog.onClickRanking", "wait 90", "tap ScrollRankingDetailCell.onClick", "wait 90");
		Assert.True(shows("_charaName", "Ranker") && shows("_rankVal", "1"));
		play("tap RankingDialog.onClickClose", "wait 30", "tap CockpitInfoDialog.onClickHelp", "wait 60");
		Assert.True(shows("_label", "help1"));
		play("tap HelpDialog.onClickPrev", "tap HelpDialog.onClickNext", "wait 30");
		Assert.Equal("help2", Play.label("_titleLabel"));
		Assert.True(shows("_label", "help2 after the image"));
		play("tap HelpDialog.onClickClose", "wait 30", "tap CockpitInfoDialog.onClickInvitationCode", "wait 60");
		Assert.Equal(dm.auth.get().inviteCode, Play.label("_inviteCode"));
		play("tap AccountInviteCodeConfirmDialog.onClickCopy");
		Assert.Equal(dm.auth.get().inviteCode, SingletonBase<ClipBoardManager>.getInstance().getText());
		play("tap AccountInviteCodeConfirmDialog.onClickClose", "wait 30", "tap CockpitInfoDialog.onClickStoneBreakdown", "wait 60");
		Assert.Equal("0", Play.label("_totalCount"));
		play("tap BillingStoneConfirmDialog.onClickClose", "wait 30", "tap CockpitInfoDialog.onClickRightNotation", "wait 60");
		Assert.NotNull(Play.find<CommonDialogWebView>());
		play("tap CommonDialogWebView.onClickClose", "wait 30", "tap CockpitInfoDialog.onClickContactUs", "wait 60");
		Assert.Contains("/web/support?player=", dm.auth.get().supportParam.url);
	}

	// a master medal held: the ranking that it raises shows its bonus in the ranking's list
	[Fact]
	public void theRankingListShowsTheBonusOfTheMasterMedalsRanking()
	{
		startOnWorldMap(folder => {
			string state = Path.Combine(folder, "server", "state.json");
			File.WriteAllText(state, File.ReadAllText(state).Replace("\"items\":[]", "\"items\":[{\"itemId\":9,\"count\":1}]"));
		});
		toTheBase();
		openInfo();
		play("tap CockpitInfoDialog.onClickRanking", "wait 90");
		uint medal = dm.player.getMine().primaryRankingId;
		Assert.NotEqual(0u, medal);
		ScrollRankingEmblemCell cell = StandIn.allObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<ScrollRankingEmblemCell>()).First(c => c.data != null && c.data.ranking.rankingId == medal);
		Assert.True(((TweenersPlayer)LayoutTests.field(cell, "_bonusPlayer")).gameObject.activeSelf);
	}

	// the serial code: left empty (refused), then the one the server holds; the gift box: a gift
	// received, the others that need no choice received at once, the received ones deleted, and the
	// gift of classes received as the class picked
	[Fact]
	public void theSerialCodeFillsTheGiftBoxWhoseGiftsAreReceivedAndDeleted()
	{
		startOnWorldMap();
		toTheBase();
		openInfo();
		play("tap CockpitInfoDialog.onClickGiftCode", "wait 60", "tap SerialCodeInputDialog.onClickDecide", "wait 30");
		Assert.NotNull(Play.find<SerialCodeInputDialog>());
		play("type _input GIFT2024", "tap SerialCodeInputDialog.onClickDecide", "wait 60");
		Assert.Equal("SERIAL_CODE_RECEIVED_TITLE", Play.label("_labelTitle"));
		play("tap CommonDialogSingleButton.onClick", "wait 30", "tap CockpitInfoDialog.onClickClose", "wait 30",
			"tap RankersUnionBaseUI.onClickWorldMap", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.scene() == "WorldMap" && idle && Play.find<WorldMapUIIconDungeon>() != null);
		play("wait 60", "tap WorldMapUITopRightObject.onClickGiftBox", "wait 60");
		Assert.Equal(5, StandIn.allObjects().Count(o => o.activeInHierarchy && o.GetComponents<GiftBoxCell>().Length > 0));
		Player mine = dm.player.getMine();
		play("tap GiftBoxCell.onClick 1", "wait 60");
		Assert.Equal(2u, mine.getItem(5).count);
		play("tap GiftBoxDialog.onClickReceivedClose", "tap GiftBoxDialog.onClickReceiveAll", "wait 60");
		Assert.Equal(1000u, mine.money);
		Assert.Equal(100u, mine.getStone());
		Assert.Equal(3u, mine.getItem(1).count);
		play("tap GiftBoxDialog.onClickReceivedClose", "tap GiftBoxDialog.onClickDelete", "wait 60");
		Assert.Single(mine.getGifts());
		play("tap GiftBoxCell.onClick 0", "wait 60", "tap SelectGetAvatarCell.onClick 0", "wait 60", "tap SelectGetAvatarConfirmDialog.onClickDecide", "wait 60",
			"tap SelectGetAvatarLastConfirmDialog.onClickDecide", "wait 90");
		Assert.True(mine.getGifts()[0].received);
		Assert.Contains(chara.getClasses(), c => c.classId == 1);
	}

	// the serial code's gifts received from the box, back in the base
	void withTheGifts()
	{
		startOnWorldMap();
		toTheBase();
		openInfo();
		play("tap CockpitInfoDialog.onClickGiftCode", "wait 60", "type _input GIFT2024", "tap SerialCodeInputDialog.onClickDecide", "wait 60",
			"tap CommonDialogSingleButton.onClick", "wait 30", "tap CockpitInfoDialog.onClickClose", "wait 30",
			"tap RankersUnionBaseUI.onClickWorldMap", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.scene() == "WorldMap" && idle && Play.find<WorldMapUIIconDungeon>() != null);
		play("wait 60", "tap WorldMapUITopRightObject.onClickGiftBox", "wait 60", "tap GiftBoxDialog.onClickReceiveAll", "wait 60", "tap GiftBoxDialog.onClickClose", "wait 30");
		toTheBase();
		if (Play.find<TutorialMessageWindow>() != null) play("tap TutorialMessageWindow.onClick", "wait 30");
	}

	// items: the luck item used past the luck's maximum (item/use); the heal item refused at full hp
	[Fact]
	public void anItemIsUsedAndAHealAtFullHpIsRefused()
	{
		withTheGifts();
		play("tap RankersUnionBaseUIBottomRightObjects.onClickItemIcon", "wait 60", "tap ItemDialog.onClickUseButton", "wait 60",
			"tap CommonDialogDoubleButton.onClickRightButton", "wait 90");
		Assert.Equal(20u, chara.luck);
		Assert.Equal("20", Play.label("_luckLabel"));
		Assert.Equal(1u, dm.player.getMine().getItem(5).count);
		play("tap RankersUnionBaseUIBottomRightObjects.onClickItemIcon", "wait 60", "tap FoundTreasureIcon.onClick 1", "wait 30", "tap ItemDialog.onClickUseButton", "wait 60");
		Assert.Equal("ITEM_DISABLE_MASSEGE_HPMAX", Play.label("_labelContent"));
		Assert.Equal(3u, dm.player.getMine().getItem(1).count);
	}

	// the shop: a pack bought with money (shop/buy); a new character's slot bought with stones: the pack that holds
	// the item for it is sold once the next dungeon has appeared (TutorialDef.ID.NEXT_DUNGEON, the old
	// tutorial's step that a new player has done); bought, it leads to CharaMake, where the new
	// character is made with the item
	[Fact]
	public void aPackIsBoughtWithMoneyAndACharactersSlotWithStonesLeadsToCharaMake()
	{
		withTheGifts();
		play("tap RankersUnionBaseUIBottomLeftObjects.onClickShop", "wait 30", "tap RankersUnionBaseUIBottomLeftObjects.onClickNonBillingShop", "wait 90",
			"tap ShopNonBillingCategoryCell.onClick", "wait 60");
		Assert.Equal("5", Play.label("_stonePrice"));
		play("tap ShopNonBillingCell.onClickBuy", "wait 60", "tap ShopBuyNonBillingDialog.onClickBuyWithMoney", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton", "wait 60");
		Assert.Equal("SHOP_BUY_SUCCEED_TITLE", Play.label("_labelTitle"));
		play("tap CommonDialogSingleButton.onClick", "wait 60");
		Player mine = dm.player.getMine();
		Assert.Equal(990u, mine.money);
		Assert.Equal(4u, mine.getItem(1).count);
		play("tap ShopDialog.onClickNonBillingShop", "wait 90",
			"tap ShopNonBillingCategoryCell.onClick", "wait 60", "tap ShopNonBillingCell.onClickBuy 1", "wait 60");
		Assert.True(shows("_desc", "itemPack2"));
		play("tap ShopBuyNonBillingDialog.onClickBuyWithStone", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton", "wait 60", "tap CommonDialogSingleButton.onClick");
		Play.until(() => Play.scene() == "CharaMake" && idle && Play.find<CharaMakeUICenterObject>() != null);
		Assert.Equal(0u, dm.player.getMine().getStone());
		play("wait 30", "type _inputCharaName Second", "tap CharaMakeUICenterObject.onClickDecide", "wait 30", "tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => dm.player.getMine().getEnableCharaCount() == 2u);
	}

	// the settings: the music's volume dragged down the slider from the default (0.5), saved to the
	// device, and the same after the app starts again
	[Fact]
	public void theSettingsAreKeptAcrossARestart()
	{
		startOnWorldMap();
		toTheBase();
		openInfo();
		play("tap CockpitInfoDialog.onClickOption", "wait 60");
		Assert.True(Program.drag("_bgmSlider -40 0"));
		play("tap ConfigDialog.onChangeBGMVolume", "tap ConfigDialog.onClickDecide", "wait 30", "tap CommonDialogDoubleButton.onClickRightButton", "wait 60");
		Assert.Equal(0.1f, SoundManager.getInstance().volumeBGM, 3);
		GameServer.stop();
		StandIn.reset();
		Play.start(_folder);
		Play.until(() => Play.find<TitleScene>() != null && Play.find<TitleScene>().isIdle());
		Assert.Equal(0.1f, SoundManager.getInstance().volumeBGM, 3);
	}

	// a link to the app (its URL scheme) given at the Title: the world map's entry brings it, and the
	// world map shows the campaign it names; a link of another kind is dropped
	[Fact]
	public void aCampaignsLinkIsShownOnTheWorldMap()
	{
		startAtTitle();
		StandIn.sendMessage("URLSchemeReceiver", "receiveUrl", "game://other/campaign1");
		StandIn.sendMessage("URLSchemeReceiver", "receiveUrl", "game://external_collabo/campaign1");
		play("wait 1", "tap TitleUIObject.onClickScreen");
		Play.until(() => Play.scene() == "WorldMap" && idle);
		readTutorialMessage();
		Play.until(() => Play.label("_labelTitle") == "campaign1");
		Assert.Equal("campaign1 is yours", Play.label("_labelContent"));
		Assert.Null(SingletonBaseWithGameObject<URLSchemeManager>.getInstance().getCollaboUrlScheme());
	}

	// the last season's result, once, for a new player ranked in it: the cut-in, the character's
	// places, a ranking's ranks (ranking/get_fixed)
	[Fact]
	public void theLastSeasonsResultShowsTheRanks()
	{
		_folder = Play.start();
		firstUse("Ranker");
		Play.until(() => Play.find<RankingResultCutIn>() != null);
		play("tap RankingResultCutIn.onClick");
		Play.until(() => Play.find<RankingResultDialog>() != null);
		play("wait 30");
		Assert.True(shows("_rank", "2") && shows("_point", "200"));
		play("tap RankingResultDetailCell.onClick", "wait 60");
		Assert.True(shows("_charaName", "ranker1") && shows("_charaName", "ranker2"));
		Assert.Equal(3u, dm.ranking.getLastSeason().getRanking(1).joined);
	}

	// the paid shop: the store's products (the server hands the store's key with the player); a
	// purchase goes past the age input (shop/register_birth, shop/deposit_create) to the store, which
	// answers unpaid
	[Fact]
	public void thePaidShopListsTheProductsAndTheStoreAnswersUnpaid()
	{
		startOnWorldMap();
		toTheBase();
		play("tap RankersUnionBaseUIBottomLeftObjects.onClickBillingShop", "wait 90");
		Assert.True(shows("_saleItemName", "product1"));
		play("tap ShopBillingCell.onClickBuy", "wait 60", "tap ShopBuyBillingDialog.onClickBuy", "wait 60", "type yearInput 1990", "type monthInput 4",
			"tap ShopAgeInputDialog.onClickDecide", "wait 30", "tap ShopAgeConfirmDialog.onClickDecide");
		Play.until(() => shows("_labelContent", "PURCHASE_FAILURE"));
		Assert.Equal(1990u, dm.player.getMine().chargeMoney.birthYear);
		Assert.Equal(0u, dm.player.getMine().getStone());
	}

	// the prize dialog in a dungeon (the info hub's prize button): its category buttons
	[Fact]
	public void thePrizeDialogOpensInADungeonWithItsCategories()
	{
		startOnWorldMap();
		play("tap WorldMapUIIconDungeon.onClick", "wait 60", "tap WorldMapUIRightObject.onClickDecideDungeonLeft", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton", "wait 100",
			"tap ScrollFloorCell.onClick", "wait 60", "tap CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.scene() == "GameMain" && Play.find<CommonInfoButton>() != null);
		play("wait 300", "tap CommonInfoButton.onClickInfoButton", "wait 60", "tap CockpitInfoDialog.onClickPrize", "wait 60");
		Assert.True(shows("_label", "COMMON_ITEM") && shows("_label", "COMMON_MONEY") && shows("_label", "COMMON_ALL"));
	}

	// a gift the server puts in the box now was sent now by the client's clock (the server's times
	// are the client's: UTC nine hours on)
	[Fact]
	public void aGiftJustGivenWasSentNowByTheClientsClock()
	{
		startOnWorldMap();
		Play.request(new NetworkApiSerialCodeReceive { code = "GIFT2024" });
		Gift gift = dm.player.getMine().getGifts().Last();
		Assert.InRange((TimeManager.getInstance().now() - gift.sentTime).TotalMinutes, -1, 1);
	}

	// the season's start moved back in the server's state (its end a minute away): a master medal
	// held on the world map is deleted when the season ends, and the world map says so
	[Fact]
	public void aSeasonEndedInTheServersStateDeletesTheMasterMedal()
	{
		startOnWorldMap(folder => {
			string state = Path.Combine(folder, "server", "state.json");
			string start = DateTime.UtcNow.AddHours(9).AddDays(-30).AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss");
			string text = File.ReadAllText(state).Replace("\"items\":[]", "\"items\":[{\"itemId\":9,\"count\":1}]");
			File.WriteAllText(state, System.Text.RegularExpressions.Regex.Replace(text, "\"periodStart\":\"[^\"]*\"", "\"periodStart\":\"" + start + "\""));
		});
		Assert.NotNull(dm.player.getMine().getPossessionMasterMedal());
		Play.until(() => Play.label("_labelContent") == "WORLD_MAP_HPTFPD_22");
		Assert.Null(dm.player.getMine().getPossessionMasterMedal());
	}
}
