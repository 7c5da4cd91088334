using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The program's own network code (the NetworkApi classes through NetworkProcessManager, crypt,
// MessagePack and the game-common checks, the drivers) against the server's stand-in.
[Collection("engine")]
public class ServerTests : ServerFixture
{
	static Auth auth { get { return SingletonBase<DataManager>.getInstance().auth.get(); } }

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
}
