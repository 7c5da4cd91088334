using System;
using System.Collections.Generic;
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

	// the field of the object's class, or of the class given that it derives from
	internal static object field(object o, string name, Type type = null)
	{
		return (type ?? o.GetType()).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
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

// The dungeon's cockpit's item balloon as the player sees it, from Entrance into dungeon 1 (the
// status and the mission's message window: DungeonPlayTests).
[Collection("engine")]
public class LayoutPlayTests : NewCharacterFixture
{
	static readonly List<string> _exceptions = new List<string>();
	static bool _listening;

	static LayoutPlayTests()
	{
		Sys.addLogCallback((condition, stackTrace, type) => {
			if (_listening && type == LogType.Exception) _exceptions.Add(condition);
		});
	}

	// the character moved by the requests to the point given, then dungeon 1 entered as the title
	// enters it, up to the player's first turn
	void enter(uint pointId)
	{
		Play.request(new NetworkApiDungeonEntry() { dungeonId = 1, floorId = 1, appearId = 1 });
		Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { pointId } });
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveToDungeon(Play.find<TitleScene>(), 1, 1, 1);
		idle();
	}

	static void idle()
	{
		Play.until(() => Play.find<GameMainScene>() != null && Play.find<GameMainScene>().isIdle, 20000);
	}

	// at low hp the cockpit's balloon offers the heal item (its image, not a card's) and colours it
	// each frame without a fault
	[Fact]
	public void theItemBalloonOffersItsItemAtLowHp()
	{
		Play.request(new NetworkApiDungeonEntry() { dungeonId = 1, floorId = 1, appearId = 1 });
		Play.request(new NetworkApiDungeonMove() { pointIds = new List<uint> { 4 } });
		Enemy enemy = ((DungeonEventEnemy)chara.getPlayingDungeonFloor().getPoint(4).eve).enemy;
		Play.request(new NetworkApiDungeonKillEnemy(enemy.appearId, "[{\"logTypeName\":\"turnStart\",\"playerHp\":5}]"));
		enter(4);
		Assert.True(chara.isDying());
		_exceptions.Clear();
		_listening = true;
		try {
			Program.frames(60);
		} finally {
			_listening = false;
		}
		Assert.Empty(_exceptions);
		// the balloon's item is the heal item, 4: that item's image loaded, the card object hidden
		MasterItem item = dm.masterItem.get(4);
		Assert.Equal(MasterItem.EFFECT_TYPE.HEAL_HP, item.effectType);
		TreasureImage image = (TreasureImage)LayoutTests.field(Play.find<CockpitItemUsePromotionBalloon>(), "_treasureImage");
		Assert.False(((MasterCardObject)LayoutTests.field(image, "_masterCardObject")).gameObject.activeSelf);
		Assert.Equal(item.imageName, ((UITexture)LayoutTests.field(image, "_iconTexture", typeof(AbstractTreasureImage))).mainTexture.name);
	}
}
