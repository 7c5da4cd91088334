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

	// the box's treasures come with the floor; the chosen one is the character's until it leaves,
	// and the box, once opened, opens no more
	[Fact]
	public void anOpenedTreasureBoxGivesTheChosenTreasureOnce()
	{
		Assert.Equal(1u, chara.dungeon.pointId);	// the floor's start
		DungeonEventTreasureBox box = (DungeonEventTreasureBox)point(2).eve;
		Assert.True(run(new NetworkApiDungeonUpdateTreasureBox(point(2).data)));
		Assert.Equal(new[] { Treasure.RANK.S, Treasure.RANK.A, Treasure.RANK.B, Treasure.RANK.C }, box.treasureBox.treasures.Select(t => t.rank));
		Assert.Empty(chara.getTempCards());

		Assert.True(run(new NetworkApiDungeonEventTreasureBox(point(2).data, TreasureBoxDialog.SELECTED_TYPE.FIRST_TREASURE)));
		Assert.Equal(new[] { 2002u }, chara.getTempCards().Select(c => c.m.cardId));
		Assert.False(point(2).eve.isEnabled);

		Assert.False(run(new NetworkApiDungeonEventTreasureBox(point(2).data, TreasureBoxDialog.SELECTED_TYPE.FIRST_TREASURE)));
		Assert.Single(chara.getTempCards());
		Assert.Equal(new[] { ErrorManager.ERROR.UNKNOWN }, _errors);
	}

	// a point not opened yet gives its luck (DungeonPoint.LUCK_UP_VALUE) as the character comes to
	// it, before the action log reports it: the box on the point takes it; the action log, whose
	// luck counts from before the move, leaves the luck as the client counts it
	[Fact]
	public void theLuckOfANewPointCountsForItsTreasureBox()
	{
		Assert.True(run(new NetworkApiDungeonUpdateStatus() { luck = -(int)chara.luck }));
		Assert.Equal(0u, chara.luck);
		Assert.True(run(new NetworkApiDungeonMove() { pointIds = new List<uint> { 2 } }));
		Assert.True(run(new NetworkApiDungeonEventTreasureBox(point(2).data, TreasureBoxDialog.SELECTED_TYPE.FIRST_TREASURE)));
		Assert.Equal(new[] { 2002u }, chara.getTempCards().Select(c => c.m.cardId));
		// the point's 4 (its level 1) and the treasure's 1
		Assert.True(run(new NetworkApiDungeonCreateActionLog(DungeonActionLog.DeltaData.TYPE.USE_MOVE, chara.characterCode) { luck = 3, pointId = 2 }));
		Assert.Equal(3u, chara.luck);
	}

	// a point the character walks on (GameMainPlayer.onMovePoint) and those its action log reports
	// opened stay opened (CharacterDungeonPoint.isForceOpen) in each later answer
	[Fact]
	public void theOpenedPointsStayOpenedInTheAnswers()
	{
		Assert.True(run(new NetworkApiDungeonMove() { pointIds = new List<uint> { 2 } }));
		Assert.True(point(2).isForceOpen);
		Assert.True(run(new NetworkApiDungeonCreateActionLog(DungeonActionLog.DeltaData.TYPE.USE_MOVE, chara.characterCode) { pointId = 2, openedPointIds = new List<uint> { 5 } }));
		Assert.True(run(new NetworkApiDungeonTurnStart()));
		Assert.Equal(new[] { 2u, 5u }, chara.getPlayingDungeonFloor().getAllPoints().Where(p => p.isForceOpen).Select(p => p.data.pointId).OrderBy(id => id));
	}

	// the audience's answer to the hero dungeon's open question: one of its choices, once; a closed
	// question takes none
	[Fact]
	public void theAudienceAnswersTheOpenQuestionOnce()
	{
		NetworkApiDungeonEntry entry = new NetworkApiDungeonEntry();
		entry.dungeonId = 3;
		entry.floorId = 1;
		entry.appearId = 1;
		Assert.True(run(entry));
		Assert.True(chara.heroDungeonEntry.isAudience);
		Assert.False(run(new NetworkApiHeroDungeonPublicViewingUpdate() { questionNo = 2, choiceNo = 3 }));
		Assert.False(run(new NetworkApiHeroDungeonPublicViewingUpdate() { questionNo = 1, choiceNo = 1 }));
		Assert.True(run(new NetworkApiHeroDungeonPublicViewingUpdate() { questionNo = 2, choiceNo = 1 }));
		Assert.False(run(new NetworkApiHeroDungeonPublicViewingUpdate() { questionNo = 2, choiceNo = 2 }));
		Assert.Equal(3, _errors.Count);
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

	// dungeon 1's DEFEAT mission: the character's turn meets it, and leaving it is refused while it
	// runs; the enemy beaten reaches the count it requires and clears it, and then it is left
	[Fact]
	public void aMetMissionIsLeftOnceTheDefeatsItRequiresHaveEndedIt()
	{
		Assert.True(run(new NetworkApiDungeonTurnStart()));
		Assert.Equal(1u, chara.playerDungeon.encounterMissionUid);
		Assert.False(run(new NetworkApiDungeonExitMission()));
		Enemy enemy = ((DungeonEventEnemy)point(4).eve).enemy;
		Assert.True(run(new NetworkApiDungeonKillEnemy(enemy.appearId, "[{\"logTypeName\":\"turnStart\",\"playerHp\":100}]")));
		SubMission sub = chara.getPlayingDungeon().getMission(1).getCurrentSubMission();
		Assert.Equal(AbstractMission.STATE.CLEAR, sub.state);
		Assert.Equal(1u, sub.value);
		Assert.True(run(new NetworkApiDungeonExitMission()));
		Assert.Equal(0u, chara.playerDungeon.encounterMissionUid);
		Assert.Equal(new[] { ErrorManager.ERROR.UNKNOWN }, _errors);
	}

	// the heritage that data/server leaves on point 3 comes with the group; received, its item is
	// the character's find, and it is neither sent nor received again
	[Fact]
	public void aReceivedHeritageGivesItsItemOnce()
	{
		DungeonHeritage heritage = chara.getPlayingDungeonGroup().getAllHeritages().Single();
		Assert.Equal(3u, heritage.pointId);
		NetworkApiDungeonReceiveHeritage receive = new NetworkApiDungeonReceiveHeritage();
		receive.pointId = 3;
		Assert.True(run(receive));
		Assert.Equal(1u, chara.getTempItem(heritage.item.treasureId).count);
		Assert.True(chara.playerDungeon.isReceivedHeritage(heritage.heritageId));
		Assert.Empty(chara.getPlayingDungeonGroup().getAllHeritages());
		Assert.False(run(receive));
		Assert.Equal(new[] { ErrorManager.ERROR.UNKNOWN }, _errors);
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

	// the shuffle asked with no card list open does nothing; the move card walks to the treasure box,
	// whose first treasure is the character's until it leaves
	[Fact]
	public void aMoveCardWalksToTheTreasureBoxAndItsFirstTreasureIsKept()
	{
		enter();
		tap("GameMainCockpitBottomLeftObject.onClickShuffleButton");
		Assert.Null(Play.find<CommonDialogDoubleButton>());

		move();
		until(() => Play.find<TreasureBoxDialog>() != null);
		tap("TreasureBoxDialog.onClickFirstTreasure");
		until(() => Play.find<FoundTreasureGetDialog>() != null);
		tap("FoundTreasureGetDialog.onClick");
		idle();
		Assert.Equal(2u, chara.dungeon.pointId);
		Assert.Equal(new[] { 2002u }, chara.getTempCards().Select(c => c.m.cardId));
		Assert.False(chara.getPlayingDungeonFloor().getPoint(2).eve.isEnabled);
	}

	// two players on one server: the second enters the first one's dungeon through its invite code;
	// its GameMain shows the first among the rankers, standing where the first moved, whose move's
	// action log it has replayed
	[Fact]
	public void aPlayerWhoJoinsThroughTheInviteSeesTheOtherAndReplaysItsMove()
	{
		enter();
		move();
		until(() => Play.find<TreasureBoxDialog>() != null);
		tap("TreasureBoxDialog.onClickFirstTreasure");
		until(() => Play.find<FoundTreasureGetDialog>() != null);
		tap("FoundTreasureGetDialog.onClick");
		idle();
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

	// the enemy on point 4: three blows of the hand's battle card, the enemy's turns between them,
	// the win reported with its log and its exp, and the dungeon again with the enemy gone
	[Fact]
	public void theEnemyIsBeatenWithTheHandsCardsAndTheDungeonGoesOn()
	{
		enter(1, 3);
		uint exp = chara.exp;
		moveAndFight();
		Assert.Equal(new[] { "Entrance", "Title", "LoadingGameMain", "GameMain", "Battle" }, _scenes);
		Assert.True(chara.exp > exp);
		Assert.True(chara.hp < chara.hpMax);
		Assert.False(chara.getPlayingDungeonFloor().getPoint(4).isExistsEvent);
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
	// next (the eliminator at its gate), the enemy beaten clears it; at the start of the turn after
	// the battle's the eliminator goes, the character's cleared mission is shown with the reward its
	// turns reach (item1, as the start and the mission list showed it) and left (dungeon/exit_mission), the reward found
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
		Assert.Equal(Eliminator.FORM.ESCAPE, Play.find<GameMainScene>().unitCtrl.eliCtrl.getEliminator(101).data.form);
		Assert.Equal(1u, chara.playerDungeon.encounterMissionUid);
		Assert.Equal("item1", Play.label("_rewardName"));
		tap("MissionDialog.onClickClose");
		Program.frames(60);
		// the cockpit's mission list shows it too
		tap("CockpitRealPlayerListController.onClickMissionList");
		Program.frames(60);
		Assert.Equal("item1", Play.label("_rewardName"));
		tap("CockpitRealPlayerListController.onClickOpenRealPcList");
		Program.frames(60);
		moveAndFight();
		Assert.Equal(AbstractMission.STATE.CLEAR, chara.getPlayingDungeon().getMission(1).state);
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

	// past the beaten enemy of point 4, a debuff trap (point 5, a weak trap) and then a buff area
	// (point 6, the attributes' bonus): each reported (dungeon/event_condition), its condition on the
	// character, the event used up
	[Fact]
	public void aDebuffTrapAndABuffAreaGiveTheirConditions()
	{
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

	// the exit (point 7) taken: its question answered yes, the dungeon's result, escape; the world
	// map again, out of the dungeon
	// each dialog agreed to until the dungeon is left for the world map, out of the dungeon
	void leaveToTheWorldMap()
	{
		while (Play.scene() == "GameMain") {
			if (Play.find<CommonDialogDoubleButton>() != null) tap("CommonDialogDoubleButton.onClickRightButton");
			else if (Play.find<CommonDialogSingleButton>() != null) tap("CommonDialogSingleButton.onClick");
			Program.frames(30);
		}
		until(() => Play.scene() == "WorldMap");
		Assert.Equal(0u, chara.dungeon.dungeonId);
	}

	[Fact]
	public void theExitTakesTheCharacterOutOfTheDungeon()
	{
		enter(1, 6);
		move();
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		leaveToTheWorldMap();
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

	// the last floor's goal (floor 2, point 3) reached: the dungeon cleared, finished with the found
	// treasures; the world map again, out of the dungeon
	[Fact]
	public void theLastFloorsGoalFinishesTheDungeon()
	{
		enter(2, 2);
		move();
		until(() => Play.find<CommonDialogDoubleButton>() != null || Play.find<CommonDialogSingleButton>() != null);
		leaveToTheWorldMap();
	}

	// a player whose tutorial has ended (its last step done, which the next request reports): the
	// dungeon's entry runs the steps after it, the item that the server adds (tutorial/up_tutorial)
	// and the hp that a step takes (tutorial/sub_hp)
	[Fact]
	public void theDungeonsEntryRunsTheStepsAfterTheTutorial()
	{
		dm.player.getMine().playerTutorialState.complete(dm.masterTutorial.getLastTutorialId());
		Play.request(new NetworkApiWorldMapEntry());
		Assert.True(dm.player.getMine().playerTutorialState.isTutorialEnd);
		uint hp = chara.hp;
		enter();
		Assert.Equal(hp - 10, chara.hp);
		Assert.True(dm.player.getMine().isExistItem(TutorialEventTask.ITEM_ID_NURSE_CALL));
		Assert.True(dm.player.getMine().playerTutorialState.isComplete(TutorialDef.ID.ENEMY_FIRST_APPEAR));
	}

	// the item that the steps after the tutorial add, used in the dungeon on the hp that they took:
	// chosen in the item dialog, its use confirmed (item/use), the hp back and the item gone
	[Fact]
	public void anItemUsedInTheDungeonHealsTheCharacter()
	{
		dm.player.getMine().playerTutorialState.complete(dm.masterTutorial.getLastTutorialId());
		Play.request(new NetworkApiWorldMapEntry());
		enter();
		uint hp = chara.hp;
		Assert.True(hp < chara.hpMax);
		tap("CockpitBottomRightObject.onClickItemButton");
		until(() => Play.find<FoundTreasureIcon>() != null);
		tap("FoundTreasureIcon.onClick");
		tap("ItemDialog.onClickUseButton");
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
		until(() => chara.hp > hp);
		Assert.False(dm.player.getMine().isExistItem(TutorialEventTask.ITEM_ID_NURSE_CALL));
	}

	// the hero dungeon, which the character watches as its audience: its opening words, the open
	// question asked (its choices are the dialog's buttons, which the layouts cannot give yet), then
	// the end of the viewing, to the world map, out of the dungeon
	[Fact]
	public void theHeroDungeonIsWatchedItsQuestionAskedAndLeft()
	{
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 3, 1, 1);
		until(() => Play.scene() == "PublicViewing" && Play.find<CommonDialogSingleButton>() != null);
		Assert.Equal(new[] { "Entrance", "Title", "LoadingGameMain", "PublicViewing" }, _scenes);
		Assert.True(chara.heroDungeonEntry.isAudience);
		tap("CommonDialogSingleButton.onClick");
		until(() => Play.find<CommonDialogSingleButton>() == null);
		Program.frames(60);
		tap("PublicViewingCockpitBottomRightObject.onClickRoundTableConference");
		until(() => Play.find<QuestionChoiceDialog>() != null);
		Assert.Equal(2u, dm.dungeon.get(3).heroDungeon.getQuestion().uid);
		tap("QuestionChoiceDialog.onClickClose");
		until(() => Play.find<QuestionChoiceDialog>() == null);

		tap("PublicViewingCockpitBottomRightObject.onClickEndView");
		until(() => Play.find<CommonDialogDoubleButton>() != null);
		tap("CommonDialogDoubleButton.onClickRightButton");
		until(() => Play.scene() == "WorldMap");
		Assert.Equal(0u, chara.dungeon.dungeonId);
	}

	// the battle on the enemy where the move card's walk stopped ends the turn: after the win the
	// next turn has started (dungeon/turn_end, turn_start), in which no card is used yet
	[Fact]
	public void theBattleOfAMoveEndsTheTurn()
	{
		enter(1, 3);
		moveAndFight();
		Assert.Equal(0u, chara.playerDungeon.cardUseCountInTurn[MasterCard.TYPE.MOVE]);
	}
}

