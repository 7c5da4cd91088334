using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The program's own network code (the NetworkApi classes through NetworkProcessManager, crypt,
// MessagePack and the game-common checks, the drivers) against the server's stand-in.
[Collection("engine")]
public class ServerTests : IDisposable
{
	readonly string _folder;
	readonly List<ErrorManager.ERROR> _errors = new List<ErrorManager.ERROR>();

	public ServerTests()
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
		_folder = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));
		StandIn.setDataFolder(_folder);
		string url = GameServer.start();
		NetworkConfig.URL_ROOT = url;
		NetworkConfig.URL_BRIDGE_ROOT = url;
		NetworkConfig.URL_CDN_ROOT = url;
		SingletonBase<ErrorManager>.getInstance().init((error, option, close) => { _errors.Add(error); close(); });
		SingletonBaseWithGameObject<ResourceManager>.getInstance();
		SingletonBaseWithGameObject<NetworkProcessManager>.getInstance();
		SingletonBase<DataManager>.getInstance();
	}

	public void Dispose()
	{
		GameServer.stop();
		StandIn.reset();
		try { Directory.Delete(_folder, true); } catch (IOException) { }
	}

	// adds the request and runs frames until it has succeeded (true) or failed (false)
	static bool run(AbstractNetworkApi api)
	{
		bool? result = null;
		api.successConnectCallback = (request, response) => result = true;
		api.failConnectCallback = (request, response) => result = false;
		api.addRequest();
		return frames(() => result, api.GetType().Name);
	}

	static bool frames(Func<bool?> result, string what)
	{
		for (int frame = 0; frame < 3000 && result() == null; ++frame) {
			StandIn.runFrame();
			Thread.Sleep(2);
		}
		Assert.True(result().HasValue, "no answer from " + what);
		return result().Value;
	}

	static Auth auth { get { return SingletonBase<DataManager>.getInstance().auth.get(); } }

	// system/boot, auth/create_nativetoken, the bridge's native/session, the resource index and the
	// masters from the download host (as TitleStartTask loads them), then auth/create
	void createAccount()
	{
		Assert.True(run(new NetworkApiSystemBoot()));
		Assert.True(run(new NetworkApiAuthCreateNativeToken()));
		NetworkApiBridgeCreateNativeSession bridge = new NetworkApiBridgeCreateNativeSession();
		bridge.uuid = Guid.NewGuid().ToString();
		bridge.nativeToken = auth.nativeToken;
		Assert.True(run(bridge));

		SystemData system = SingletonBase<DataManager>.getInstance().system.getData();
		bool? loaded = null;
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadResInfo(system.svrResVer, system.svrResCrc, true, ok => loaded = ok);
		Assert.True(frames(() => loaded, "the resource index"));
		// the masters that a player's data is built from
		pull(DataManager.TYPE.MASTER_AVATAR, DataManager.TYPE.MASTER_LOCALE, DataManager.TYPE.MASTER_CARD, DataManager.TYPE.MASTER_ITEM,
			DataManager.TYPE.MASTER_LOST, DataManager.TYPE.MASTER_PLAYER, DataManager.TYPE.MASTER_TUTORIAL, DataManager.TYPE.MASTER_RANKING);

		Assert.True(run(new NetworkApiAuthCreate()));
	}

	static void pull(params DataManager.TYPE[] types)
	{
		List<DataManager.PullParam> masters = new List<DataManager.PullParam>();
		foreach (DataManager.TYPE type in types) {
			DataManager.PullParam param = new DataManager.PullParam();
			param.pullType = type;
			masters.Add(param);
		}
		bool? pulled = null;
		SingletonBase<DataManager>.getInstance().pull(ok => pulled = ok, null, masters.ToArray());
		Assert.True(frames(() => pulled, "the masters"));
	}

	[Fact]
	public void accountIsCreatedLoggedInAndItsDataFillsTheDrivers()
	{
		createAccount();
		DataManager dm = SingletonBase<DataManager>.getInstance();
		SystemData system = dm.system.getData();
		Assert.False(system.inReview);
		Assert.False(system.isEndService);
		Assert.Equal(DataBundles.revision, system.svrResVer);
		Assert.Equal(32, auth.sharedCryptKey.Length);
		Assert.NotNull(auth.nativeSessionId);
		string created = auth.appSessionId;
		Assert.NotNull(created);
		Player mine = dm.player.getMine();
		Assert.NotNull(mine);

		// login hands out a new session and the shuffle of the shared key, which data/get then uses
		Assert.True(run(new NetworkApiAuthLogin()));
		Assert.NotEqual(created, auth.appSessionId);
		NetworkApiDataGet get = new NetworkApiDataGet();
		get.addDataType(DataManager.TYPE.PLAYER, DataManager.TYPE.SYSTEM, DataManager.TYPE.NEWS);
		Assert.True(run(get));
		Assert.Same(mine, dm.player.getMine());
		Assert.Single(dm.player.getAll());
		Assert.Empty(_errors);
	}

	[Fact]
	public void aWrongSessionIsRefusedAsExpired()
	{
		createAccount();
		auth.deserializeServerSave(new Dictionary<string, object> { { "sessionId", "not-a-session" } });
		NetworkApiDataGet get = new NetworkApiDataGet();
		get.addDataType(DataManager.TYPE.PLAYER);
		Assert.False(run(get));
		Assert.Equal(new[] { ErrorManager.ERROR.SESSION_EXPIRED }, _errors);
	}

	// a new character enters dungeon 1: the floor comes laid out as the server's floor tables give it
	[Fact]
	public void aNewCharacterEntersTheDungeonOnItsFirstFloor()
	{
		createAccount();
		pull(DataManager.TYPE.MASTER_DUNGEON, DataManager.TYPE.MASTER_DUNGEON_EVENT, DataManager.TYPE.MASTER_TREASURE_BOX, DataManager.TYPE.MASTER_ENEMY,
			DataManager.TYPE.MASTER_CONDITION, DataManager.TYPE.MASTER_CONDITION_SPEC, DataManager.TYPE.MASTER_QUESTION);
		DataManager dm = SingletonBase<DataManager>.getInstance();
		Player mine = dm.player.getMine();
		PlayerCharacter chara = (PlayerCharacter)mine.findDisabledCharacter();
		chara.name = "chara1";
		NetworkApiCharacterAdd add = new NetworkApiCharacterAdd();
		add.character = chara;
		Assert.True(run(add));
		mine.setCurrentCharacterId(chara.characterId);

		NetworkApiDungeonEntry entry = new NetworkApiDungeonEntry();
		entry.dungeonId = 1;
		entry.floorId = 1;
		entry.appearId = 1;
		Assert.True(run(entry));
		DungeonFloor floor = dm.dungeon.getFloor(1, 1);
		Assert.Equal(30, floor.getAllPoints().Count);
		Assert.Equal(29u, floor.getLink(28).toPointId);
		Assert.Empty(_errors);
	}
}
