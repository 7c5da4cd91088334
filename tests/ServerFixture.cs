using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The program's own network code with no scene, against the server's stand-in in a data folder of
// its own; the errors go to the test, not to the error dialogs.
public abstract class ServerFixture : IDisposable
{
	protected readonly string _folder;
	protected readonly List<ErrorManager.ERROR> _errors = new List<ErrorManager.ERROR>();

	protected ServerFixture()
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
		_folder = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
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

	protected static DataManager dm { get { return SingletonBase<DataManager>.getInstance(); } }

	// adds the request and runs frames until it has succeeded (true) or failed (false)
	protected static bool run(AbstractNetworkApi api)
	{
		bool? result = null;
		api.successConnectCallback = (request, response) => result = true;
		api.failConnectCallback = (request, response) => result = false;
		api.addRequest();
		return frames(() => result, api.GetType().Name);
	}

	protected static bool frames(Func<bool?> result, string what)
	{
		for (int frame = 0; frame < 3000 && result() == null; ++frame) {
			StandIn.runFrame();
			Thread.Sleep(2);
		}
		Assert.True(result().HasValue, "no answer from " + what);
		return result().Value;
	}

	protected static void pull(params DataManager.TYPE[] types)
	{
		bool? pulled = null;
		dm.pull(ok => pulled = ok, null, types.Select(type => new DataManager.PullParam { pullType = type }).ToArray());
		Assert.True(frames(() => pulled, "the masters"));
	}

	// system/boot, auth/create_nativetoken, the bridge's native/session, the resource index and the
	// masters from the download host (as TitleStartTask loads them: those that a player's data is
	// built from, and the more given), then auth/create
	protected static void createAccount(params DataManager.TYPE[] more)
	{
		Assert.True(run(new NetworkApiSystemBoot()));
		Assert.True(run(new NetworkApiAuthCreateNativeToken()));
		NetworkApiBridgeCreateNativeSession bridge = new NetworkApiBridgeCreateNativeSession();
		bridge.uuid = Guid.NewGuid().ToString();
		bridge.nativeToken = dm.auth.get().nativeToken;
		Assert.True(run(bridge));
		SystemData system = dm.system.getData();
		bool? loaded = null;
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadResInfo(system.svrResVer, system.svrResCrc, true, ok => loaded = ok);
		Assert.True(frames(() => loaded, "the resource index"));
		pull(new[] {
			DataManager.TYPE.MASTER_AVATAR, DataManager.TYPE.MASTER_LOCALE, DataManager.TYPE.MASTER_CARD, DataManager.TYPE.MASTER_ITEM,
			DataManager.TYPE.MASTER_LOST, DataManager.TYPE.MASTER_PLAYER, DataManager.TYPE.MASTER_TUTORIAL, DataManager.TYPE.MASTER_RANKING,
		}.Concat(more).ToArray());
		Assert.True(run(new NetworkApiAuthCreate()));
	}

	// the account's first character (character/add), its current one
	protected static PlayerCharacter addCharacter()
	{
		Player mine = dm.player.getMine();
		PlayerCharacter created = (PlayerCharacter)mine.findDisabledCharacter();
		created.name = "chara1";
		Assert.True(run(new NetworkApiCharacterAdd { character = created }));
		mine.setCurrentCharacterId(created.characterId);
		return created;
	}
}
