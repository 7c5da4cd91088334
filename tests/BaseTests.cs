using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The base's screens, from the program's start: a player made through the server's stand-in (as
// FirstLoad and CharaMake make one), who has received the gifts of the serial code BASE2024 (cards,
// losts, gear chips) and GIFT2024 (stones, a class to pick), opens each screen as the base's button
// does (RankersUnionBaseScene.moveScene: the scene with its request) and goes the way a user goes.
[Collection("engine")]
public class BaseTests : IDisposable
{
	string _folder;

	public void Dispose()
	{
		Play.stop(_folder);
	}

	static DataManager dm { get { return SingletonBase<DataManager>.getInstance(); } }
	static Player mine { get { return dm.player.getMine(); } }

	static bool run(AbstractNetworkApi api)
	{
		bool? result = null;
		api.successConnectCallback = (request, response) => result = true;
		api.failConnectCallback = (request, response) => result = false;
		api.addRequest();
		Play.until(() => result != null);
		return result.Value;
	}

	// the Title's start, then the account, the masters and a character as the first use makes them,
	// and the serial codes' gifts received from the gift box
	void startWithGifts()
	{
		startPlayer();
		foreach (string code in new[] { "GIFT2024", "BASE2024" }) Assert.True(run(new NetworkApiSerialCodeReceive { code = code }));
		Assert.True(run(new NetworkApiGiftReceive { gifts = mine.getGifts().FindAll(g => g.type != Gift.TYPE.PRIVILEGE) }));
	}

	void startPlayer()
	{
		_folder = Play.start();
		Play.until(() => Play.find<TitleController>() != null);
		Assert.True(run(new NetworkApiSystemBoot()));
		Assert.True(run(new NetworkApiAuthCreateNativeToken()));
		NetworkApiBridgeCreateNativeSession bridge = new NetworkApiBridgeCreateNativeSession();
		bridge.uuid = Guid.NewGuid().ToString();
		bridge.nativeToken = dm.auth.get().nativeToken;
		Assert.True(run(bridge));
		bool? done = null;
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadResInfo(dm.system.getData().svrResVer, dm.system.getData().svrResCrc, true, ok => done = ok);
		Play.until(() => done != null);
		done = null;
		dm.pull(ok => done = ok, null, Enum.GetValues(typeof(DataManager.TYPE)).Cast<DataManager.TYPE>()
			.Where(t => t.ToString().StartsWith("MASTER_") && t != DataManager.TYPE.MASTER_STAFF)
			.Select(t => new DataManager.PullParam { pullType = t }).ToArray());
		Play.until(() => done != null);
		Assert.True(done.Value);
		Assert.True(run(new NetworkApiAuthCreate()));
		PlayerCharacter chara = (PlayerCharacter)mine.findDisabledCharacter();
		chara.name = "chara1";
		Assert.True(run(new NetworkApiCharacterAdd { character = chara }));
		mine.setCurrentCharacterId(chara.characterId);
	}

	static void open(string scene, AbstractNetworkApi api = null, params DataManager.TYPE[] pulls)
	{
		SectionManager.SectionParam param = new SectionManager.SectionParam();
		param.nextSceneName = scene;
		param.networkApi = api;
		if (pulls.Length > 0) param.pullParams = pulls.Select(t => new DataManager.PullParam { pullType = t }).ToArray();
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection(param);
		for (int i = 0; i < 3000 && !(Play.scene() == scene && !SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting); ++i) Program.frames(1);
		Assert.True(Play.scene() == scene && !SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting, "at " + Play.scene() + " executing " + SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting);
	}

	static void wait(int frames) { Program.frames(frames); }

	// the active components of that class, in the order show lists them
	static IEnumerable<T> findAll<T>() where T : Component
	{
		return StandIn.allObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToList();
	}

	static string label(string name)
	{
		return findAll<UILabel>().Where(l => l.gameObject.name == name).Select(l => l.text).FirstOrDefault();
	}

	// a draw of three in the first gacha: its price taken, three results shown, then the move to Avatar
	[Fact]
	public void aGachaDrawShowsItsResultsAndMovesToAvatar()
	{
		startWithGifts();
		open("Gacha", new NetworkApiGachaEntry());
		wait(100);
		OrderChoicesButton tab = findAll<OrderChoicesButton>().First(b => b.orderChoices != null && b.orderChoices.label == "gacha1");
		tab.onClick();
		wait(60);
		Play.tap("GachaUIExecButtonCell.onClick 1");
		wait(30);
		Play.tap("CharacterCell.onClick 0");
		wait(30);
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => findAll<CostumeSelectScrollCell>().Count() == 3);
		Assert.Equal(85u, mine.getStone());
		Assert.Equal(3, dm.gacha.getAll()[1].results.Count);
		Play.tap("GachaResultUITopObject.onClickMoveToAvatar");
		Play.until(() => Play.scene() == "Avatar");
	}

	// a second class picked from the gift box: the avatar wears it, the filter by its class shows it
	// alone, and set_class keeps it on the way back
	[Fact]
	public void theAvatarChangesClassAndKeepsItOnTheWayBack()
	{
		startWithGifts();
		NetworkApiGiftReceivePrivilege pick = new NetworkApiGiftReceivePrivilege();
		pick.gift = mine.getGifts().Find(g => g.type == Gift.TYPE.PRIVILEGE);
		pick.receivedClass = dm.masterAvatar.getClass(2, MasterClass.GRADE.GRADE_1, 1);
		Assert.True(run(pick));
		open("Avatar");
		wait(60);
		Assert.Equal(2, findAll<CostumeSelectScrollCell>().Count());
		Play.tap("CostumeSelectScrollCell.onClick 1");
		wait(60);
		Assert.Equal("class2", label("_avatarName"));
		foreach (string choice in new[] { "AvatarUICenterObject.onClickFilterDialogButton", "OrderChoicesCell.onClick 1", "OrderChoicesCell.onClick 1" }) {
			Play.tap(choice);
			wait(60);
		}
		Assert.Single(findAll<CostumeSelectScrollCell>());
		Play.tap("AvatarUITopCenterObject.onClickBack");
		Play.until(() => Play.scene() == "RankersUnionBase");
		Assert.Equal(2u, mine.getCurrentPlayerCharacter().avatar.classInfo.type);
	}

	// a recommended deck of all five cards; its two move cards dragged down out of it, one dragged up
	// back in, the other dragged down, away from the deck, refused; saved (deck/update) with four,
	// then the second deck renamed from the deck list
	[Fact]
	public void aRecommendedDeckIsEditedByDragsSavedAndAnotherDeckRenamed()
	{
		startWithGifts();
		open("DeckEdit");
		wait(300);
		Play.tap("DeckEditUICenterObject.onClickRecommend");
		Play.until(() => findAll<CommonDialogRecommendItem>().Count() == 2);
		Assert.Equal(new[] { "recommend1", "recommend2" }, findAll<CommonDialogRecommendItem>().Select(i => i.GetComponentsInChildren<UILabel>().First().text).OrderBy(s => s));
		findAll<CommonDialogRecommendItem>().First(i => i.GetComponentsInChildren<UILabel>().First().text == "recommend1").onClick();
		wait(200);
		Assert.Equal("[FFFFFF]5[-]", label("_setCurVal"));
		foreach (string drag in new[] { "0 0 -200", "0 0 -200", "0 0 200", "1 0 -200" }) {
			Assert.True(Program.drag("_deckEditUICardPrefab(Clone) " + drag));
			wait(60);
		}
		Play.tap("DeckEditUICenterObject.onClickSave");
		wait(30);
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		Assert.Equal(4, mine.getCurrentPlayerCharacter().getDeck(0).cardCount);
		Play.tap("CommonDialogSingleButton.onClick");
		wait(60);

		Play.tap("DeckEditUICenterObject.onClickDeckSelect");
		wait(60);
		Play.tap("DeckSelectDialogDeckIcon.onClick 1");
		wait(10);
		Play.tap("DeckSelectDialog.onClickDeckNameEdit");
		wait(30);
		Assert.True(Program.type("_input", "deck2nd"));
		Play.tap("InputDialog.onClickDecide");
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		Assert.Equal("deck2nd", mine.getCurrentPlayerCharacter().getDeck(1).name);
	}

	// the sale refused with no card chosen, then two cards sold (card/sell): the binder holds three
	[Fact]
	public void twoCardsAreSoldFromTheBinderAfterAnEmptyChoiceIsRefused()
	{
		startWithGifts();
		uint money = mine.money;
		open("Binder");
		wait(100);
		Assert.Equal("5", label("_allCardCount"));
		Play.tap("BinderUICenterObject.onClickSale");
		wait(60);
		Play.tap("CardSaleDialog.onClickDecide");
		wait(30);
		Assert.Equal("COMMON_NOT_SELECTED", label("_labelContent"));
		Play.tap("CommonDialogSingleButton.onClick");
		wait(30);
		Play.tap("ScrollSaleCardIcon.onClick 0");
		Play.tap("ScrollSaleCardIcon.onClick 3");
		Play.tap("CardSaleDialog.onClickDecide");
		wait(30);
		Play.tap("CommonDialogDoubleButton.onClickLeftButton");
		Play.until(() => Play.find<CommonDialogSingleButton>() != null);
		Assert.Equal(3, mine.cards.Count);
		Assert.Equal(money + 20, mine.money);
		Play.tap("CommonDialogSingleButton.onClick");
		wait(60);
		Assert.Equal("3", label("_allCardCount"));
	}

	// lost/update_completed completes the first series with its reward; the new losts' dialogs, the
	// dungeons sorted, the dungeon's series and a series' detail
	[Fact]
	public void theArchiveCompletesASeriesAndShowsItsDetail()
	{
		startWithGifts();
		// the dungeon the losts come from, as entering it records it (SectionManager.initMoveToGameMain),
		// without the way into it
		mine.addChallengedDungeonID(1);
		open("LostArchive", new NetworkApiLostUpdateCompleted());
		Assert.True(mine.getLostSeries(1).isCompleted);
		Assert.False(mine.getLostSeries(2).isCompleted);
		Assert.Equal(1u, mine.getItem(1).count - 3);
		wait(150);
		foreach (int dialog in new[] { 1, 2 }) {
			Play.tap("LostArchiveDialogEnemy.onClickClose");
			wait(150);
		}
		foreach (string sort in new[] { "LostArchiveUICenterObject.onClickSort", "OrderChoicesCell.onClick 1", "CommonDialogSingleOrderSelect.onClickClose" }) {
			Play.tap(sort);
			wait(60);
		}
		Assert.Contains(findAll<UILabel>(), l => l.gameObject.name == "_sortLabel" && l.text == "COMMON_FINISH_RATECOMMON_SORT_ORDER_LESS");
		Play.tap("LostArchivePanelDungeonCell.onClick");
		wait(90);
		Assert.Equal(2, findAll<LostArchivePanelLostCell>().Count());
		Play.tap("LostArchivePanelLostCell.onClick 1");
		wait(90);
		Assert.Equal("series1", label("_labelLostName"));
		Play.tap("LostArchiveUICenterObject.onClickReturnButton");
		wait(90);
		Play.tap("LostArchiveUICenterObject.onClickReturnButton");
		wait(90);
		Play.tap("LostArchiveUICenterObject.onClickReturnButton");
		Play.until(() => Play.scene() == "RankersUnionBase");
	}

	// the roll of MasterStaff pulled on the way (project, companies, posts and their persons), skipped
	[Fact]
	public void theStaffRollShowsTheStaffAndIsSkipped()
	{
		startPlayer();
		open("StaffRoll", null, DataManager.TYPE.MASTER_STAFF);
		Assert.Equal(new[] { "person1\nperson2", "person3", "person4" }, findAll<UILabel>().Where(l => l.gameObject.name == "_names").Select(l => l.text));
		Assert.Equal(new[] { "company1", "company2" }, findAll<UILabel>().Where(l => l.gameObject.name == "_company").Select(l => l.text));
		Play.tap("StaffRollUITopRightObject.onClickMoveToRankersUnionBase");
		Play.until(() => Play.scene() == "RankersUnionBase");
	}

	// the last season's champions on the board; a tap on one receives its ranking's master medal
	// (receive_medal), and a tap on the other offers to exchange it
	[Fact]
	public void aChampionsMasterMedalIsReceivedFromTheBoard()
	{
		startWithGifts();
		open("RankingBoard", new NetworkApiRankersUnionBaseEntryRankingBoard());
		wait(100);
		Assert.Equal(new[] { "ranker1", "ranker2" }, findAll<RankingBoardUIIcon>().Select(i => i.GetComponentsInChildren<UILabel>().First().text).OrderBy(n => n));
		Play.tap("Player_ranker2");
		wait(30);
		Assert.Equal("RANKING_BOARD_GET_MASTER_MEDAL_CONFIRM_TITLE", label("_labelTitle"));
		Play.tap("GetMasterMedalConfirmDialog.onClickRightButton");
		Play.until(() => Play.find<TreasureGetDialog>() != null);
		Assert.Equal(2u, ((ItemMasterMedal)mine.getPossessionMasterMedal()).effectRankingId);
		Play.tap("TreasureGetDialog.onClick");
		wait(30);
		Play.tap("Player_ranker1");
		wait(30);
		Assert.Equal("RANKING_BOARD_RECEIVE_MASTER_MEDAL_CONFIRM_TITLE", label("_labelTitle"));
	}
}
