using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The dungeon's requests as the game's own classes send them (NetworkApiDungeon*), against the
// server's stand-in, and what the client's data then hold: a character on floor 1 of dungeon 1,
// whose points hold one event each as data/server lays them out (2 a treasure box, 4 an enemy,
// 7 the exit, 8 the goal).
[Collection("engine")]
public class DungeonTests : ServerFixture
{
	public DungeonTests()
	{
		enterDungeon();
	}

	static PlayerCharacter chara { get { return dm.player.getMine().getCurrentPlayerCharacter(); } }

	// an account (the title's requests and the masters it loads), a character, dungeon 1's floor 1
	static void enterDungeon()
	{
		createAccount(DataManager.TYPE.MASTER_DUNGEON, DataManager.TYPE.MASTER_DUNGEON_EVENT, DataManager.TYPE.MASTER_TREASURE_BOX, DataManager.TYPE.MASTER_ENEMY,
			DataManager.TYPE.MASTER_CONDITION, DataManager.TYPE.MASTER_CONDITION_SPEC, DataManager.TYPE.MASTER_QUESTION, DataManager.TYPE.MASTER_MISSION);
		addCharacter();
		NetworkApiDungeonEntry entry = new NetworkApiDungeonEntry();
		entry.dungeonId = 1;
		entry.floorId = 1;
		entry.appearId = 1;
		Assert.True(run(entry));
	}

	static CharacterDungeonPoint point(uint pointId)
	{
		return chara.getPlayingDungeonFloor().getPoint(pointId);
	}

	// a won battle: the hp it ended with, the enemy's exp and money at its level, and the enemy is
	// gone from its point; an enemy that is not there cannot be beaten
	[Fact]
	public void aBeatenEnemyGivesItsExpAndMoneyAndLeavesItsPoint()
	{
		Enemy enemy = ((DungeonEventEnemy)point(4).eve).enemy;
		uint exp = chara.exp;
		string log = "[{\"logTypeName\":\"turnStart\",\"playerHp\":90},{\"logTypeName\":\"enemyAttack\",\"playerHp\":70,\"enemyHp\":0}]";
		Assert.True(run(new NetworkApiDungeonKillEnemy(enemy.appearId, log)));
		Assert.Equal(70u, chara.hp);
		Assert.Equal(exp + enemy.exp, chara.exp);
		Assert.Equal(enemy.money, chara.tempMoney);
		Assert.False(point(4).isExistsEvent);

		Assert.False(run(new NetworkApiDungeonKillEnemy(enemy.appearId, log)));
		Assert.Equal(new[] { ErrorManager.ERROR.UNKNOWN }, _errors);
	}

	// a point laid out with an attribute's seal trap holds that attribute's seal as its event
	[Fact]
	public void aSealTrapSealsItsOwnAttribute()
	{
		foreach (AbstractMasterDungeonEvent.EVENT_ID id in new[] { AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_FIRE, AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_ICE,
			AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_THUNDER, AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_EARTH, AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_WIND }) {
			DungeonPoint seal = new DungeonPoint(9);
			seal.deserializeServerSave(new Dictionary<string, object> { { "pointId", 9L }, { "eventId", (long)id }, { "value", new List<object> { 1L } } });
			Assert.Equal(id, seal.defaultEvent.eventId);
		}
	}

	// a local save of an earlier appearance, read after the server's data of the current one, is
	// dropped, and a requirement released since stays released when the server's data come again
	[Fact]
	public void aStaleLocalSaveLeavesTheCurrentAppearancesReleases()
	{
		Dictionary<string, object> server = new Dictionary<string, object> { { "appearId", 2L }, { "floors", new List<object> { new Dictionary<string, object> {
			{ "floorId", 1L }, { "requirements", new List<object> { new Dictionary<string, object> { { "requireType", 1L }, { "isEnabled", true } } } } } } } };
		Dungeon dungeon = new Dungeon(dm.masterDungeon.get(1));
		dungeon.deserializeServerSave(server);
		dungeon.deserializeLocalSave(new Dictionary<string, object> { { "appearId", 1L } });
		DungeonRequire require = dungeon.getFloor(1).getRequire(AbstractMasterDungeonRequire.REQUIRE_TYPE.LEVEL);
		require.release();
		dungeon.deserializeServerSave(server);
		Assert.True(require.isReleased);
	}
}

// The dungeon as the player plays it, from Entrance: an account with a character through the
// server's stand-in (as the title's start and CharaMake leave it), then the move into dungeon 1 that
// the title makes for a player in a dungeon, and the player's taps on the dungeon's screens.
[Collection("engine")]
public class DungeonPlayTests : NewCharacterFixture
{
	// dungeon 1 left open on the floor and at the point given (the requests of the moves before),
	// then entered again as the title enters it, up to the player's first turn
	void enter(uint floorId = 1, uint pointId = 1)
	{
		if (pointId != 1) {
			NetworkApiDungeonEntry entry = new NetworkApiDungeonEntry();
			entry.dungeonId = 1;
			entry.floorId = 1;
			entry.appearId = 1;
			Play.request(entry);
			if (floorId == 2) {
				Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { 8 } });
				Play.request(new NetworkApiDungeonEntryNextFloor());
			}
			Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { pointId } });
		}
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 1, floorId, 1);
		idle();
	}

	// frames until the dungeon waits for the player
	void idle()
	{
		until(() => Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle);
	}

	// frames until done; the dungeon's mission, whose start opens at a turn's start, closed as the player closes it
	static void until(Func<bool> done)
	{
		Play.until(() => {
			if (Play.find<MissionDialog>() != null) Play.tap("MissionDialog.onClickClose");
			return done();
		}, 20000);
	}

	static void tap(string target)
	{
		Play.tap(target);
	}

	// the move card in the hand, on the one point it reaches, confirmed
	void move()
	{
		tap("GameMainCockpitBottomLeftObject.onClickMoveCardButton");
		// the card list slides in before its cards take a tap
		Program.frames(30);
		tap("HandCard.onClick");
		until(() => Play.find<CockpitIconSelectPoint>() != null);
		tap("CockpitIconSelectPoint.onClick");
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
	}

	[Fact]
	public void theDungeonLoadsItsPacksAndItsFirstTurnDealsTheMoveCard()
	{
		enter();
		Assert.Equal(new[] { "Entrance", "Title", "LoadingGameMain", "GameMain" }, _scenes);
		Assert.Equal(1u, chara.dungeon.pointId);
		Assert.Equal(1u, chara.playerDungeon.getHandCards(PossessionCard.TYPE.DECK, MasterCard.TYPE.MOVE)[0].data.m.cardId);
		// the loading's tips window went with the loading
		Assert.Null(Play.find<MessageWindow>());
	}

	// the move cards' list open, a shuffle asked and confirmed: card/shuffle sent, and once it is
	// answered the hand is dealt again
	[Fact]
	public void theHandsMoveCardsAreShuffledAndDealtAgain()
	{
		enter();
		tap("GameMainCockpitBottomLeftObject.onClickMoveCardButton");
		Program.frames(30);
		tap("GameMainCockpitBottomLeftObject.onClickShuffleButton");
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
		until(() => !Play.find<GameMainScene>().isShuffleApiSuccess);
		until(() => Play.find<GameMainScene>().isShuffleApiSuccess);
		Assert.Contains(chara.playerDungeon.getHandCards(PossessionCard.TYPE.DECK, MasterCard.TYPE.MOVE), c => c != null);
	}

	// the dungeon's information (its lost series, which are the player's from the entry) and the
	// character's debuffs, a row for each category
	[Fact]
	public void theDungeonsInformationAndTheCharactersDebuffsAreShown()
	{
		enter();
		tap("CommonInfoButton.onClickInfoButton");
		until(() => Play.find<CockpitInfoDialog>() != null);
		tap("CockpitInfoDialog.onClickDungeonInfo");
		until(() => Play.find<LostArchivePanelLostCell>() != null);
		Assert.Null(Play.find<CommonDialogSingleButton>());
		Assert.False(dm.player.getMine().getLostSeries(1).isCompleted);
		tap("DungeonInformationDialog.onClickClose");
		tap("CockpitInfoDialog.onClickClose");
		until(() => Play.find<CockpitInfoDialog>() == null);

		tap("StatusFrameController.onClickDebuff");
		until(() => Play.find<ConditionDialog>() != null);
		Program.frames(10);
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ConditionDialogSmallCatIconScrollObject>());
	}

	// at the player's turn the right list turns to the missions: the dungeon's mission (from the
	// server's dungeon section) with its sub-mission
	[Fact]
	public void theMissionListOpensAtThePlayersTurn()
	{
		enter();
		Program.frames(10);
		tap("CockpitRealPlayerListController.onClickMissionList");
		until(() => Play.find<CockpitRealPlayerListController>().opened);
		until(() => Play.find<MissionDataCell>() != null);
		Assert.Equal(1u, chara.getPlayingDungeon().getCurrentMission().m.missionId);
	}

	// the shuffle asked with no card list open does nothing; the move card walks to the treasure box
	// (its treasures come with the floor), whose first treasure is the character's until it leaves,
	// and the box, once opened, opens no more; then two players on one server: the second enters the
	// first one's dungeon through its invite code; its GameMain shows the first among the rankers,
	// standing where the first moved, whose move's action log it has replayed
	[Fact]
	public void theTreasureBoxsFirstTreasureIsKeptAndAPlayerWhoJoinsThroughTheInviteReplaysTheMove()
	{
		enter();
		tap("GameMainCockpitBottomLeftObject.onClickShuffleButton");
		// the frames in which a shuffle's confirmation comes, with a card list open
		Program.frames(30);
		Assert.Null(Play.find<CommonDialogDoubleButton>());

		move();
		until(() => Play.find<TreasureBoxDialog>() != null);
		Assert.Equal("TREASURE_BOX_TITLE_NORMAL", Play.label("_labelTitle"));
		Assert.Equal(new[] { Treasure.RANK.S, Treasure.RANK.A, Treasure.RANK.B, Treasure.RANK.C },
			((DungeonEventTreasureBox)chara.getPlayingDungeonFloor().getPoint(2).eve).treasureBox.treasures.Select(t => t.rank));
		Assert.Empty(chara.getTempCards());
		tap("TreasureBoxDialog.onClickFirstTreasure");
		until(() => Play.find<FoundTreasureGetDialog>() != null);
		tap("FoundTreasureGetDialog.onClick");
		idle();
		Assert.Equal(2u, chara.dungeon.pointId);
		Assert.True(chara.getPlayingDungeonFloor().getPoint(2).isForceOpen);
		Assert.Equal(new[] { 2002u }, chara.getTempCards().Select(c => c.m.cardId));
		Assert.False(chara.getPlayingDungeonFloor().getPoint(2).eve.isEnabled);
		string host = chara.characterCode, code = chara.dungeon.inviteCode;
		string other = Play.start(null, null, NetworkConfig.URL_ROOT);
		try {
			Play.newCharacter();
			Play.request(new NetworkApiDungeonGetInviteDetail() { inviteCode = code });
			Play.request(new NetworkApiDungeonEntryFromInvite() { inviteCode = code });
			SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 1, 1, 1);
			until(() => Play.label("_rankersLabel") == "1");
			GameMainRealPlayerUnit unit = (GameMainRealPlayerUnit)Play.find<GameMainScene>().unitCtrl.realCtrl.getUnits(2).Single();
			Assert.Equal(host, unit.chara.characterCode);
			Assert.Equal(1u, unit.latestLogId);	// the server's first log: the first one's move
		} finally {
			Directory.Delete(other, true);
		}
	}

	// the enemy on point 4, where the move card's walk stops: three blows of the hand's battle card,
	// the enemy's turns between them, the win reported with its log and its exp, and the dungeon again
	// with the enemy gone; the battle ended the move's turn: the next turn has started
	// (dungeon/turn_end, turn_start), in which no card is used yet
	[Fact]
	public void theEnemyIsBeatenWithTheHandsCardsAndTheDungeonGoesOnAtTheNextTurn()
	{
		enter(1, 3);
		uint exp = chara.exp;
		moveAndFight();
		Assert.Equal(new[] { "Entrance", "Title", "LoadingGameMain", "GameMain", "Battle" }, _scenes);
		Assert.True(chara.exp > exp);
		Assert.True(chara.hp < chara.hpMax);
		// back in the dungeon, the status shows the hp that the battle left
		Assert.Equal(chara.hp.ToString(), Play.label("_hpLabel"));
		Assert.False(chara.getPlayingDungeonFloor().getPoint(4).isExistsEvent);
		Assert.Equal(0u, chara.playerDungeon.cardUseCountInTurn[MasterCard.TYPE.MOVE]);
	}

	// the move onto the enemy of point 4 and the battle: the hand's battle card played until the enemy
	// falls, and the dungeon again
	void moveAndFight()
	{
		move();
		until(() => Play.find<BattleScene>() != null && Play.find<BattleScene>().isIdle);
		while (Play.find<BattleScene>() != null) {
			// the hand slides in at the player's turn
			Program.frames(60);
			tap("BattleHandCard.onClick");
			// the card comes forward before the proceed button takes a tap
			Program.frames(30);
			tap("BattleObjectController.onClickProceedButton");
			until(() => Play.find<BattleScene>() == null || !Play.find<BattleScene>().isIdle);
			until(() => Play.find<BattleScene>() == null || Play.find<BattleScene>().isIdle);
		}
		// the next turn, whose start shows first a mission that the battle cleared
		until(() => Play.find<MissionClearBonusDialog>() != null || (Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle));
	}

	// dungeon 1's mission, a DEFEAT one: its eliminator placed at the first turn, its start shown at the
	// next (the eliminator at its gate) with its message window, which closes with it; point 3's
	// heritage (data/server) received on the way, its item the character's find; the enemy beaten
	// clears it; at the start of the turn after the battle's the eliminator goes, the character's
	// cleared mission is shown with the reward its turns reach (item1, as the start and the mission
	// list showed it) and left (dungeon/exit_mission), the reward found
	[Fact]
	public void theDefeatMissionIsClearedByTheBeatenEnemyAndLeft()
	{
		enter(1, 2);
		move();
		// point 3's heritage is received on the way: its dialog, then its find's
		until(() => Play.find<CommonDialogSingleButton>() != null);
		tap("CommonDialogSingleButton.onClick");
		until(() => Play.find<FoundTreasureGetDialog>() != null);
		tap("FoundTreasureGetDialog.onClick");
		Play.until(() => Play.find<MissionDialog>() != null, 20000);
		Assert.Equal(1u, chara.getTempItem(4).count);
		Assert.True(chara.playerDungeon.isReceivedHeritage(1));
		Assert.Empty(chara.getPlayingDungeonGroup().getAllHeritages());
		Assert.Equal(Eliminator.FORM.ESCAPE, Play.find<GameMainScene>().unitCtrl.eliCtrl.getEliminator(101).data.form);
		Assert.Equal(1u, chara.playerDungeon.encounterMissionUid);
		Assert.Equal("item1", Play.label("_rewardName"));
		Assert.NotNull(Play.find<MessageWindow>());
		tap("MissionDialog.onClickClose");
		Program.frames(60);
		Assert.Null(Play.find<MessageWindow>());
		// the cockpit's mission list shows it too
		tap("CockpitRealPlayerListController.onClickMissionList");
		Program.frames(60);
		Assert.Equal("item1", Play.label("_rewardName"));
		tap("CockpitRealPlayerListController.onClickOpenRealPcList");
		Program.frames(60);
		moveAndFight();
		Assert.Equal(AbstractMission.STATE.CLEAR, chara.getPlayingDungeon().getMission(1).state);
		SubMission sub = chara.getPlayingDungeon().getMission(1).getCurrentSubMission();
		Assert.Equal(AbstractMission.STATE.CLEAR, sub.state);
		Assert.Equal(1u, sub.value);
		Assert.NotNull(Play.find<MissionClearBonusDialog>());
		Assert.Equal("item1", Play.label("_rewardName"));
		Assert.False(chara.isExistTempItem(1));
		tap("MissionClearBonusDialog.onClickClose");
		until(() => chara.playerDungeon.encounterMissionUid == 0);
		idle();
		Assert.Empty(Play.find<GameMainScene>().unitCtrl.eliCtrl.getAllEliminators());
		Assert.False(chara.playerDungeon.isDispStartMission);
		Assert.Equal(1u, chara.getTempItem(1).count);
	}

	// a character past the tutorial: past the beaten enemy of point 4, a debuff trap (point 5, a weak
	// trap) and then a buff area (point 6, the attributes' bonus), each reported
	// (dungeon/event_condition), its condition on the character, the event used up; then, entered
	// again at point 12, a poison trap (point 13), whose step (BATTLE_INFO10) shows its message
	[Fact]
	public void theTrapsAndTheBuffAreaGiveTheirConditionsAndThePoisonItsStep()
	{
		dm.player.getMine().playerTutorialState.complete(dm.masterTutorial.getLastTutorialId());
		Play.request(new NetworkApiWorldMapEntry());
		NetworkApiDungeonEntry entry = new NetworkApiDungeonEntry();
		entry.dungeonId = 1;
		entry.floorId = 1;
		entry.appearId = 1;
		Play.request(entry);
		Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { 4 } });
		Enemy enemy = ((DungeonEventEnemy)chara.getPlayingDungeonFloor().getPoint(4).eve).enemy;
		Play.request(new NetworkApiDungeonKillEnemy(enemy.appearId, "[{\"logTypeName\":\"turnStart\",\"playerHp\":100}]"));
		enter(1, 1);
		move();
		until(() => !chara.getPlayingDungeonFloor().getPoint(5).eve.isEnabled);
		idle();
		Assert.True(chara.isCondition(AbstractUnit.CONDITION.WEAK));
		move();
		until(() => !chara.getPlayingDungeonFloor().getPoint(6).eve.isEnabled);
		idle();
		Assert.True(chara.isCondition(AbstractUnit.CONDITION.BONUS_ATTR));

		Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { 12 } });
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<GameMainScene>(), 1, 1, 1);
		until(() => _scenes.Count == 6);
		idle();
		move();
		// the window's text is set once it has come in
		until(() => Play.find<TutorialMessageWindow>() != null && Play.label("_labelContent") != "");
		Assert.Equal("tutorial7", Play.label("_labelContent"));
		Assert.True(chara.isCondition(AbstractUnit.CONDITION.POISON));
	}

	// a faint trap (point 17): the character's next move does not move it, and the faint ends with
	// the turn after that move (its turn counts once a card is used in a turn: a new turn has none
	// used yet); the move after goes on
	[Fact]
	public void aFaintStopsOneMoveAndEnds()
	{
		enter(1, 16);
		move();
		until(() => !chara.getPlayingDungeonFloor().getPoint(17).eve.isEnabled);
		idle();
		Assert.True(chara.isCondition(AbstractUnit.CONDITION.FAINT));
		move();
		until(() => !chara.isCondition(AbstractUnit.CONDITION.FAINT));
		idle();
		Assert.Equal(17u, chara.dungeon.pointId);
		move();
		until(() => chara.dungeon.pointId == 18);
	}

	// the exit (point 7) taken: its question answered yes, each dialog after it (the dungeon's
	// result, escape) agreed to; the world map again, out of the dungeon
	[Fact]
	public void theExitTakesTheCharacterOutOfTheDungeon()
	{
		enter(1, 6);
		move();
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		while (Play.scene() == "GameMain") {
			if (Play.find<CommonDialogDoubleButton>() != null) tap("CommonDialogDoubleButton.onClickRightButton");
			else if (Play.find<CommonDialogSingleButton>() != null) tap("CommonDialogSingleButton.onClick");
			Program.frames(30);
		}
		until(() => Play.scene() == "WorldMap");
		Assert.Equal(new[] { "Entrance", "Title", "LoadingGameMain", "GameMain", "WorldMap" }, _scenes);
		Assert.Equal(0u, chara.dungeon.dungeonId);
	}

	// the turn ended on the floor's goal asks whether to go on: no stays, yes takes the next floor
	[Fact]
	public void theGoalLeadsToTheNextFloor()
	{
		enter(1, 7);
		move();
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
		until(() => Play.scene() == "GameMain" && _scenes.Count == 6);
		idle();
		Assert.Equal(2u, chara.dungeon.floorId);
		Assert.Equal(1u, chara.dungeon.pointId);
	}

	// a player whose tutorial has ended (its last step done, which the next request reports): the
	// dungeon's entry runs the steps after it, the item that the server adds (tutorial/up_tutorial)
	// and the hp that a step takes (tutorial/sub_hp); the item, used in the dungeon on that hp:
	// chosen in the item dialog, its use confirmed (item/use), the hp back and the item gone
	[Fact]
	public void theDungeonsEntryRunsTheStepsAfterTheTutorialAndItsItemHeals()
	{
		dm.player.getMine().playerTutorialState.complete(dm.masterTutorial.getLastTutorialId());
		Play.request(new NetworkApiWorldMapEntry());
		Assert.True(dm.player.getMine().playerTutorialState.isTutorialEnd);
		uint hp = chara.hp;
		enter();
		Assert.Equal(hp - 10, chara.hp);
		Assert.True(dm.player.getMine().playerTutorialState.isComplete(TutorialDef.ID.DUNGEON_IN_ADD_ITEM));
		Assert.True(dm.player.getMine().isExistItem(TutorialEventTask.ITEM_ID_NURSE_CALL));
		Assert.True(dm.player.getMine().playerTutorialState.isComplete(TutorialDef.ID.ENEMY_FIRST_APPEAR));
		hp = chara.hp;
		tap("CockpitBottomRightObject.onClickItemButton");
		until(() => Play.find<FoundTreasureIcon>() != null);
		tap("FoundTreasureIcon.onClick");
		tap("ItemDialog.onClickUseButton");
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
		until(() => chara.hp > hp);
		Assert.False(dm.player.getMine().isExistItem(TutorialEventTask.ITEM_ID_NURSE_CALL));
	}

	// the hero dungeon from the world map, as its audience (a character that its event does not name
	// as a hero) sees it: the notice to its audience, the adventure refused, the viewing taken with its
	// opening words, the open question answered in the dialog that the question's turn opens (sent
	// with the turn's hero_dungeon/public_viewing_update), then the end of the viewing, to the world
	// map, out of the dungeon
	[Fact]
	public void theHeroDungeonIsWatchedItsQuestionAnsweredAndLeft()
	{
		// whether an active label on an object of that name shows the text
		Func<string, string, bool> shows = (name, text) => StandIn.allObjects().Any(o => o.activeInHierarchy && o.name == name && o.GetComponents<UILabel>().Any(l => l.text == text));
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToWorldMap(new NetworkApiWorldMapEntry());
		// the map's notices, one after another, up to the hero dungeon's
		Play.until(() => {
			if (shows("_labelContent", "HERO_NOTICE_DIALOG_MSG_AUDIENCE")) return true;
			Program.tap("RankingResultCutIn.onClick");
			Program.tap("RankingResultDialog.onClickClose");
			Program.tap("CommonDialogSingleButton.onClick");
			return false;
		}, 20000);
		tap("CommonDialogSingleButton.onClick");
		Assert.True(chara.heroDungeonEntry.isAudience);
		Program.frames(90);
		tap("WorldMapUIIconDungeon.onClick 1");
		Program.frames(60);
		tap("WorldMapUIRightObject.onClickDecideDungeonLeft");
		until(() => shows("_labelContent", "WORLD_MAP_ADVENTURE_NOT_YET_CONTINUE"));
		tap("CommonDialogSingleButton.onClick");
		Program.frames(30);
		tap("WorldMapUIRightObject.onClickDecideDungeonRight");
		until(() => Play.scene() == "PublicViewing" && Play.find<CommonDialogSingleButton>() != null);
		tap("CommonDialogSingleButton.onClick");

		// the closed question's result, not yet seen (the character's data holds it unseen), which
		// nobody voted on, this character neither: its dialog opens at the question's turn
		chara.getCharacterDungeon(3).setQuestionResult(1, false);
		until(() => Play.find<HeroQuestionnaireResultDialog>() != null);
		Program.frames(30);
		Assert.Equal("HERO_QUESTION_RESULT_CHOICED", Play.label("_labelContent"));
		tap("HeroQuestionnaireResultDialog.onClickClose");

		until(() => Play.find<QuestionChoiceDialogButton>() != null);
		// the dialog's and the cockpit's title number is the number of the question shown
		HeroDungeon hero = dm.dungeon.get(3).heroDungeon;
		Assert.Equal(2u, hero.getQuestion().uid);
		Assert.Equal(hero.getQuestion().displayNo, hero.displayNo);
		tap("QuestionChoiceDialogButton.onClick 1");
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
		until(() => chara.getCharacterDungeon(3).getQuestionVotes().ContainsKey(2));
		Assert.Equal(2u, chara.getCharacterDungeon(3).getQuestionVotes()[2]);

		tap("PublicViewingCockpitBottomRightObject.onClickEndView");
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
		until(() => Play.scene() == "WorldMap");
		Assert.Equal(new[] { "Entrance", "Title", "WorldMap", "LoadingGameMain", "PublicViewing", "WorldMap" }, _scenes);
		Assert.Equal(0u, chara.dungeon.dungeonId);
	}
}

