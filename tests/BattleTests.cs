using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle as the player plays it, from Entrance: an account with a character through the
// server's stand-in (as the title's start and CharaMake leave it), dungeon 1 left open on its
// floor 2 (the strong enemy on point 2), entered again as the title enters it, and the player's taps.
[Collection("engine")]
public class BattleTests : NewCharacterFixture
{
	// beaten by the strong enemy, the player gives up instead of continuing: the battle is given up
	// (dungeon/give_up_battle), and the character is out of the dungeon, on the world map
	[Fact]
	public void aBeatenPlayerGivesUpToTheWorldMap()
	{
		Play.request(new NetworkApiDungeonEntry() { dungeonId = 1, floorId = 1, appearId = 1 });
		Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { 8 } });
		Play.request(new NetworkApiDungeonEntryNextFloor());
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 1, 2, 1);
		Play.until(() => Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle, 20000);

		Play.move("CockpitIconSelectPoint.onClick 1");
		Play.until(() => Play.find<BattleScene>() != null && Play.find<BattleScene>().isIdle, 20000);
		Program.frames(60);
		Play.tap("BattleHandCard.onClick");
		Program.frames(30);
		Play.tap("BattleObjectController.onClickProceedButton");
		Play.until(() => Play.find<ContinueDialog>() != null, 20000);
		Assert.True(chara.isDead());

		// the dialog opens before its buttons take a tap
		Program.frames(60);
		Play.tap("ContinueDialog.onClickLeftButton");
		// with nothing found to lose, the give-up is confirmed once more
		Play.until(() => Play.find<CommonDialogDoubleButton>() != null);
		Play.tap("CommonDialogDoubleButton.onClickLeftButton");
		Play.until(() => Play.scene() == "WorldMap", 20000);
		Assert.Equal(new[] { "Entrance", "Title", "LoadingGameMain", "GameMain", "Battle", "WorldMap" }, _scenes);
		Assert.Equal(0u, chara.dungeon.dungeonId);
	}

	// the treasure box's card (2002, a burst card), in the battle with the enemy on point 4: picked
	// from the prize list and dragged short (less than a swipe) it goes back to the hand, with no bet;
	// swiped up (the drag item on the hand's card starts the card's swipe), it leaves its bet
	// standing, which the cockpit's risk bet shows, and leaves the prize list
	[Fact]
	public void aBurstCardSwipedUpLeavesItsBetStanding()
	{
		pickTheTreasureCardInTheBattleOnPoint4();
		Assert.Equal("0", Play.label("riskBet"));
		Assert.True(Program.drag("card0 1 0 60"));
		Program.frames(60);
		Assert.Equal("0", Play.label("riskBet"));
		Assert.NotEmpty(chara.getTempPosCards(MasterCard.TYPE.BATTLE));
		// the battle's card0 (the dungeon's hand has a card0 too, listed first)
		Assert.True(Program.drag("card0 1 0 300"));
		Program.frames(60);
		Assert.Equal("50", Play.label("riskBet"));
		Assert.Equal(50u, chara.playerDungeon.enemyBattle.totalRiskBet);
		Assert.Empty(chara.getTempPosCards(MasterCard.TYPE.BATTLE));
	}

	// a dungeon left open: the first character in dungeon 1, the player switches in GameMain to a
	// second one (its slot bought with the stones of a serial code's gift), which is in none: the
	// world map; switching back there continues the first one's dungeon (LoadingGameMain, GameMain)
	[Fact]
	public void switchingBackOnTheWorldMapContinuesTheDungeonLeftOpen()
	{
		Player mine = dm.player.getMine();
		uint first = mine.currentCharacterId;
		Play.request(new NetworkApiSerialCodeReceive { code = "GIFT2024" });
		Play.request(new NetworkApiGiftReceive { gifts = mine.getGifts().FindAll(g => g.type != Gift.TYPE.PRIVILEGE) });
		MasterShop shop = dm.masterShop.get(1);
		Play.request(new NetworkApiShopBuy { shop = shop, saleItem = shop.saleItems.Find(s => s.saleItemId == 2) });
		PlayerCharacter second = (PlayerCharacter)mine.findDisabledCharacter();
		second.name = "chara2";
		Play.request(new NetworkApiCharacterAdd { character = second });
		mine.setCurrentCharacterId(first);
		Play.request(new NetworkApiDungeonEntry { dungeonId = 1, floorId = 1, appearId = 1 });
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 1, 1, 1);
		Play.until(() => Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle, 20000);

		// the idle state's entry runs on the frame after the state is set
		Program.frames(60);
		Play.tap("CommonDialogCharacterSelectIcon.onClickIcon " + second.characterId);
		Play.until(() => Play.scene() == "WorldMap", 20000);
		Assert.Equal(second.characterId, mine.currentCharacterId);
		// the map's notices, one after another, until the switch back is taken
		Play.until(() => {
			if (Play.find<CommonDialogDoubleButton>() != null) return true;
			Program.tap("RankingResultCutIn.onClick");
			Program.tap("RankingResultDialog.onClickClose");
			Program.tap("CommonDialogSingleButton.onClick");
			Program.tap("CommonDialogCharacterSelectIcon.onClickIcon " + first);
			return false;
		}, 20000);
		Assert.Equal("COMMON_CHANGE_IP", Play.label("_labelTitle"));
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		// back on the floor it left, where the turn's start shows the dungeon's mission
		Play.until(() => Play.scene() == "GameMain" && Play.find<MissionDialog>() != null, 20000);
		Assert.Equal(new[] { "Entrance", "Title", "LoadingGameMain", "GameMain", "WorldMap", "LoadingGameMain", "GameMain" }, _scenes);
		Assert.Equal(first, mine.currentCharacterId);
		Assert.Equal(1u, chara.dungeon.dungeonId);
	}

	// dungeon 1 walked from its start to the battle with the enemy on point 4, taking point 2's
	// treasure box (card 2002, a burst card) and point 3's heritage (item 4) on the way; the treasure
	// box's card picked from the battle's prize list
	static void pickTheTreasureCardInTheBattleOnPoint4()
	{
		Play.request(new NetworkApiDungeonEntry() { dungeonId = 1, floorId = 1, appearId = 1 });
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 1, 1, 1);
		for (int point = 2; point <= 4; ++point) {
			Play.until(() => {
				if (Play.find<MissionDialog>() != null) Program.tap("MissionDialog.onClickClose");
				if (Play.find<CommonDialogSingleButton>() != null) Program.tap("CommonDialogSingleButton.onClick");
				if (Play.find<FoundTreasureGetDialog>() != null) Program.tap("FoundTreasureGetDialog.onClick");
				return Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle;
			}, 20000);
			Program.frames(30);
			Play.move();
			if (point != 2) continue;
			Play.until(() => Play.find<TreasureBoxDialog>() != null, 20000);
			Play.tap("TreasureBoxDialog.onClickFirstTreasure");
			Play.until(() => Play.find<FoundTreasureGetDialog>() != null);
			Play.tap("FoundTreasureGetDialog.onClick");
		}
		Play.until(() => Play.find<BattleScene>() != null && Play.find<BattleScene>().isIdle, 20000);
		Program.frames(60);
		Play.tap("BattleHandCardController.onClickPrize");
		Program.frames(30);
		Play.tap("BattleHandCard.onClick");
		Program.frames(30);
	}

	// a round of the battle with the deck's first card
	static void fightARound()
	{
		Program.frames(60);
		Program.tap("BattleHandCardController.onClickDeck");
		Program.frames(30);
		Program.tap("BattleHandCard.onClick");
		Program.frames(30);
		Program.tap("BattleObjectController.onClickProceedButton");
		Program.frames(300);
	}

	// the treasure box's card swiped up and the heritage's item used in the battle are spent: the
	// battle log sent with the win (dungeon/kill_enemy) names them, and the answer leaves them out of
	// what the character found
	[Fact]
	public void theCardAndItemUsedInABattleAreSpentWithTheWin()
	{
		pickTheTreasureCardInTheBattleOnPoint4();
		Assert.True(Program.drag("card0 1 0 300"));
		for (int round = 0; round < 5 && chara.hp == chara.hpMax; ++round) fightARound();
		Play.tap("CockpitBottomRightObject.onClickItemButton 1");
		Play.until(() => Play.find<FoundTreasureIcon>() != null);
		Play.tap("FoundTreasureIcon.onClick");
		Play.tap("ItemDialog.onClickUseButton");
		Play.until(() => Play.label("_labelContent") == "ITEM_USE_HPITEM_CONFIRM_MSG");
		Play.tap("CommonDialogDoubleButton.onClickRightButton");
		Program.frames(120);
		for (int round = 0; round < 10 && Play.find<BattleScene>() != null; ++round) fightARound();
		// the next turn, whose start shows first the mission that the battle cleared
		Play.until(() => Play.find<MissionClearBonusDialog>() != null || (Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle), 20000);
		Assert.False(chara.isExistTempItem(4));
		Assert.Empty(chara.getTempCards());
	}

	// the serial code's battle card (2001) saved into the deck; in the battle on point 4 the deck's
	// hand holds it and the struggle card, the first slot empty before them (the card left it and
	// came back into the third slot)
	static void aHandWithAnEmptySlotBeforeTwoCardsInTheBattleOnPoint4()
	{
		Player mine = dm.player.getMine();
		Play.request(new NetworkApiSerialCodeReceive { code = "BASE2024" });
		Play.request(new NetworkApiGiftReceive { gifts = mine.getGifts().FindAll(g => g.type != Gift.TYPE.PRIVILEGE) });
		chara.curDeck.addCard(new PossessionCard(mine.cards.First(c => c.m.cardId == 2001), PossessionCard.TYPE.DECK));
		Play.request(new NetworkApiDeckUpdate { deckId = chara.curDeckId, deck = chara.curDeck });
		pickTheTreasureCardInTheBattleOnPoint4();
		chara.playerDungeon.removeHandCard(PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE, 0);
		chara.playerDungeon.reloadHandCard(Play.find<BattleScene>(), PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE, 2);
	}

	// the enemy's card effect on the player, as the battle runs a card's effects
	static void enemyEffect(string name, params string[] values)
	{
		BattleScene scene = Play.find<BattleScene>();
		scene.enemyCtrl.unit.isHit = true;
		CardFunc.ExecOnlyUpdate(name, scene, scene.enemyCtrl, new CardFunc.Target(null, new List<ISceneUnit> { scene.playerCtrl }), values, 0);
	}

	// the deck's battle hand, slot by slot: card ids, "-" for an empty slot
	static string hand()
	{
		return string.Join(",", chara.playerDungeon.getHandCards(PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE).Select(c => c == null ? "-" : c.data.m.cardId.ToString()));
	}

	// an enemy's effect that throws two of the deck's hand cards throws both cards after the empty slot
	[Fact]
	public void throwingTwoHandCardsThrowsTwoCardsPastAnEmptySlot()
	{
		aHandWithAnEmptySlotBeforeTwoCardsInTheBattleOnPoint4();
		Assert.Equal("-,2,2001,-,-", hand());
		enemyEffect("throwHandCard", "2", "DECK");
		Assert.Equal("-,-,-,-,-", hand());
	}

	// an enemy's effect that shuffles two of the deck's hand cards away throws both cards after the
	// empty slot, and the hand is refilled from its first slot: the deck's card, then the struggle card
	[Fact]
	public void shufflingTwoHandCardsAwayThrowsTwoCardsPastAnEmptySlot()
	{
		aHandWithAnEmptySlotBeforeTwoCardsInTheBattleOnPoint4();
		Assert.Equal("-,2,2001,-,-", hand());
		enemyEffect("forceShuffleCard", "2", "DECK");
		Assert.Equal("2001,2,-,-,-", hand());
	}

	// a battle cut made again with a support character's model named: the model is loaded and the
	// new cut is made
	[Fact]
	public void aCustomBattleCutWithASupportModelIsMade()
	{
		pickTheTreasureCardInTheBattleOnPoint4();
		BattleCutData data = null;
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<BattleCutData>(PathDef.TYPE.BATTLE_CUT, "p_battle/Common/p_c08_cut", d => data = d);
		Play.until(() => data != null);
		AbstractCut made = null;
		new BattleCut(Play.find<BattleScene>(), data).createCustomCut(c => made = c, new BattleCut.CustomCutParam("", "", "", "s_chara", null, ""));
		Play.until(() => made != null);
	}
}
