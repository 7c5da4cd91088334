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
public class DungeonTests : IDisposable
{
	readonly string _folder;
	readonly List<ErrorManager.ERROR> _errors = new List<ErrorManager.ERROR>();

	public DungeonTests()
	{
		StandIn.reset();
		SingletonBase<DataManager>.reset();
		SingletonBase<ErrorManager>.reset();
		SingletonBase<ServerSaveDataManager>.reset();
		SingletonBaseWithGameObject<ResourceManager>.reset();
		SingletonBaseWithGameObject<NetworkProcessManager>.reset();
		SingletonBaseWithGameObject<MasterDataManager>.reset();
		SingletonBaseWithGameObject<OverlayManager>.reset();
		SingletonBaseWithGameObject<TimeManager>.reset();
		_folder = Path.Combine(Path.GetTempPath(), "dungeon-tests-" + Guid.NewGuid().ToString("N"));
		StandIn.setDataFolder(_folder);
		string url = GameServer.start();
		NetworkConfig.URL_ROOT = url;
		NetworkConfig.URL_BRIDGE_ROOT = url;
		NetworkConfig.URL_CDN_ROOT = url;
		SingletonBase<ErrorManager>.getInstance().init((error, option, close) => { _errors.Add(error); close(); });
		SingletonBaseWithGameObject<ResourceManager>.getInstance();
		SingletonBaseWithGameObject<NetworkProcessManager>.getInstance();
		SingletonBase<DataManager>.getInstance();
		enterDungeon();
	}

	public void Dispose()
	{
		GameServer.stop();
		StandIn.reset();
		try { Directory.Delete(_folder, true); } catch (IOException) { }
	}

	static DataManager dm { get { return SingletonBase<DataManager>.getInstance(); } }
	static PlayerCharacter chara { get { return dm.player.getMine().getCurrentPlayerCharacter(); } }

	static bool run(AbstractNetworkApi api)
	{
		bool? result = null;
		api.successConnectCallback = (request, response) => result = true;
		api.failConnectCallback = (request, response) => result = false;
		api.addRequest();
		for (int frame = 0; frame < 3000 && result == null; ++frame) {
			StandIn.runFrame();
			Thread.Sleep(2);
		}
		Assert.True(result.HasValue, "no answer from " + api.GetType().Name);
		return result.Value;
	}

	// an account (the title's requests and the masters it loads), a character, dungeon 1's floor 1
	void enterDungeon()
	{
		Assert.True(run(new NetworkApiSystemBoot()));
		Assert.True(run(new NetworkApiAuthCreateNativeToken()));
		NetworkApiBridgeCreateNativeSession bridge = new NetworkApiBridgeCreateNativeSession();
		bridge.uuid = Guid.NewGuid().ToString();
		bridge.nativeToken = dm.auth.get().nativeToken;
		Assert.True(run(bridge));
		bool? loaded = null;
		SystemData system = dm.system.getData();
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadResInfo(system.svrResVer, system.svrResCrc, true, ok => loaded = ok);
		for (int frame = 0; frame < 3000 && loaded == null; ++frame) { StandIn.runFrame(); Thread.Sleep(2); }
		List<DataManager.PullParam> masters = new List<DataManager.PullParam>();
		foreach (DataManager.TYPE type in new[] {
			DataManager.TYPE.MASTER_AVATAR, DataManager.TYPE.MASTER_LOCALE, DataManager.TYPE.MASTER_CARD, DataManager.TYPE.MASTER_ITEM,
			DataManager.TYPE.MASTER_LOST, DataManager.TYPE.MASTER_PLAYER, DataManager.TYPE.MASTER_TUTORIAL, DataManager.TYPE.MASTER_RANKING,
			DataManager.TYPE.MASTER_DUNGEON, DataManager.TYPE.MASTER_DUNGEON_EVENT, DataManager.TYPE.MASTER_TREASURE_BOX, DataManager.TYPE.MASTER_ENEMY,
			DataManager.TYPE.MASTER_CONDITION, DataManager.TYPE.MASTER_CONDITION_SPEC,
		}) {
			masters.Add(new DataManager.PullParam { pullType = type });
		}
		bool? pulled = null;
		dm.pull(ok => pulled = ok, null, masters.ToArray());
		for (int frame = 0; frame < 3000 && pulled == null; ++frame) { StandIn.runFrame(); Thread.Sleep(2); }
		Assert.True(pulled == true);
		Assert.True(run(new NetworkApiAuthCreate()));

		Player mine = dm.player.getMine();
		PlayerCharacter created = (PlayerCharacter)mine.findDisabledCharacter();
		created.name = "chara1";
		NetworkApiCharacterAdd add = new NetworkApiCharacterAdd();
		add.character = created;
		Assert.True(run(add));
		mine.setCurrentCharacterId(created.characterId);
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
}
