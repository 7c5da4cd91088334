using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The hub's requests through the program's own network code against the server's stand-in, which
// answers them from its tables in data/server: the news and their details, the serial code and the
// gifts it leaves in the gift box, the last season's fixed ranking.
[Collection("engine")]
public class HubTests : IDisposable
{
	readonly string _folder;
	readonly List<ErrorManager.ERROR> _errors = new List<ErrorManager.ERROR>();

	public HubTests()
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
		_folder = Path.Combine(Path.GetTempPath(), "hub-tests-" + Guid.NewGuid().ToString("N"));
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

	static DataManager dm { get { return SingletonBase<DataManager>.getInstance(); } }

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

	// an account with a character, its masters loaded, on the world map as world_map/entry leaves it
	void playerOnTheWorldMap()
	{
		Assert.True(run(new NetworkApiSystemBoot()));
		Assert.True(run(new NetworkApiAuthCreateNativeToken()));
		NetworkApiBridgeCreateNativeSession bridge = new NetworkApiBridgeCreateNativeSession();
		bridge.uuid = Guid.NewGuid().ToString();
		bridge.nativeToken = dm.auth.get().nativeToken;
		Assert.True(run(bridge));
		bool? done = null;
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadResInfo(dm.system.getData().svrResVer, dm.system.getData().svrResCrc, true, ok => done = ok);
		for (int frame = 0; frame < 3000 && done == null; ++frame) { StandIn.runFrame(); Thread.Sleep(2); }
		done = null;
		DataManager.PullParam[] masters = new[] {
			DataManager.TYPE.MASTER_AVATAR, DataManager.TYPE.MASTER_LOCALE, DataManager.TYPE.MASTER_CARD, DataManager.TYPE.MASTER_ITEM,
			DataManager.TYPE.MASTER_LOST, DataManager.TYPE.MASTER_PLAYER, DataManager.TYPE.MASTER_TUTORIAL, DataManager.TYPE.MASTER_RANKING,
			DataManager.TYPE.MASTER_DUNGEON, DataManager.TYPE.MASTER_DUNGEON_EVENT,
		}.Select(t => { DataManager.PullParam p = new DataManager.PullParam(); p.pullType = t; return p; }).ToArray();
		dm.pull(ok => done = ok, null, masters);
		for (int frame = 0; frame < 3000 && done == null; ++frame) { StandIn.runFrame(); Thread.Sleep(2); }
		Assert.True(done);
		Assert.True(run(new NetworkApiAuthCreate()));
		PlayerCharacter chara = (PlayerCharacter)dm.player.getMine().findDisabledCharacter();
		chara.name = "chara1";
		NetworkApiCharacterAdd add = new NetworkApiCharacterAdd();
		add.character = chara;
		Assert.True(run(add));
		dm.player.getMine().setCurrentCharacterId(chara.characterId);
		Assert.True(run(new NetworkApiWorldMapEntry()));
	}

	// the list holds the news in their period without their texts; a news' detail brings its text
	[Fact]
	public void theNewsListComesWithoutTextsAndADetailBringsItsText()
	{
		playerOnTheWorldMap();
		Assert.True(run(new NetworkApiNewsGetList()));
		Assert.Equal(new uint[] { 1, 2, 3 }, dm.news.getAll().Keys.OrderBy(k => k).ToArray());
		Assert.All(dm.news.getAll().Values, n => Assert.False(n.isDownloaded));

		NetworkApiNewsGetDetail detail = new NetworkApiNewsGetDetail();
		detail.newsId = 2;
		Assert.True(run(detail));
		Assert.Equal("<p>news2</p>", dm.news.get(2).message);
		Assert.False(dm.news.get(1).isDownloaded);
		Assert.Empty(_errors);
	}

	// a wrong code is refused; the right one leaves its gifts in the box once, then is used up; the
	// gift of classes gives one of the classes it offers
	[Fact]
	public void theSerialCodeFillsTheGiftBoxOnce()
	{
		playerOnTheWorldMap();
		List<bool> received = new List<bool>();
		foreach (string code in new[] { "WRONG", "GIFT2024", "GIFT2024" }) {
			NetworkApiSerialCodeReceive receive = new NetworkApiSerialCodeReceive();
			receive.code = code;
			received.Add(run(receive));
		}
		Assert.Equal(new[] { false, true, false }, received);
		Assert.Equal(new[] { ErrorManager.ERROR.INVALID_SERIAL_CODE, ErrorManager.ERROR.USED_SERIAL_CODE }, _errors);
		Player mine = dm.player.getMine();
		List<Gift> gifts = mine.getGifts();
		Assert.Equal(5, gifts.Count);

		NetworkApiGiftReceive all = new NetworkApiGiftReceive();
		all.gifts = gifts.FindAll(g => g.type != Gift.TYPE.PRIVILEGE);
		Assert.True(run(all));
		Assert.Equal(1000u, mine.money);
		Assert.Equal(100u, mine.getStone());
		Assert.Equal(3u, mine.getItem(1).count);

		Gift privilege = mine.getGifts().Find(g => g.type == Gift.TYPE.PRIVILEGE);
		Assert.Equal(2, privilege.privilegeValueCount);
		NetworkApiGiftReceivePrivilege pick = new NetworkApiGiftReceivePrivilege();
		pick.gift = privilege;
		pick.receivedClass = dm.masterAvatar.getClass(2, MasterClass.GRADE.GRADE_1, 1);
		Assert.True(run(pick));
		Assert.True(mine.getGifts().Find(g => g.giftId == privilege.giftId).received);
	}

	// the last season is fixed, with the character's own place; its ranks come in the asked range
	[Fact]
	public void theLastSeasonIsFixedAndItsRanksComeInTheAskedRange()
	{
		playerOnTheWorldMap();
		RankingSeason last = dm.ranking.getLastSeason();
		Assert.True(last.isFixed);
		Assert.Equal(last.seasonId + 1, dm.ranking.getCurrentSeason().seasonId);
		PlayerCharacter chara = dm.player.getMine().getCurrentPlayerCharacter();
		Assert.Equal(200u, chara.getFixedRanking(1).point);
		Assert.Equal(3u, last.getRanking(1).joined);

		NetworkApiRankingGetFixed ranks = new NetworkApiRankingGetFixed();
		ranks.ranking = dm.masterRanking.get(1);
		ranks.startRank = 2;
		ranks.endRank = 3;
		Assert.True(run(ranks));
		Ranking ranking = dm.ranking.getLastSeason().getRanking(1);
		Assert.Null(ranking.getRank(1));
		Assert.Equal("ranker2", ranking.getRank(3).characterName);
		Assert.Empty(_errors);
	}
}
