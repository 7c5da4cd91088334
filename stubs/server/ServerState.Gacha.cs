// Part of the game server's stand-in (see GameServer.cs): the gachas. The gachas on offer, their
// types (count, price, consumption type), their banners and each gacha's line-up of classes are the
// server's own tables: data/server/Gacha.csv, GachaType.csv, GachaBanners.csv and GachaLineUp.csv.
// An execute pays the type's price (GachaType.CONSUMPTION_TYPE: 1 stones, 2 the gear chips, item
// 3001, as GachaUI.checkPosCost counts them) and draws `count` results from the line-up at random
// for the chosen character; a class the character holds already is exchanged for its MasterClass
// exchangeRate in gear chips, as the result screen (GachaUI.initCostumeSelectScroll,
// GachaResultUITopObject) reckons it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public partial class ServerState
{
	const uint GEAR_CHIP_ITEM_ID = 3001;	// GachaUI.checkPosCost, GachaResultUITopObject.setResultData

	// the last draw of each gacha, by account: the client shows the results that its gacha holds
	Dictionary<Account, Dictionary<uint, List<object>>> _gachaResults = new Dictionary<Account, Dictionary<uint, List<object>>>();

	List<object> gachaList(Account account)
	{
		Dictionary<uint, List<object>> results;
		_gachaResults.TryGetValue(account, out results);
		List<object> ret = new List<object>();
		foreach (Dictionary<string, string> g in _server.rows("Gacha")) {
			uint gachaId = ServerMaster.toUint(g, "gachaId");
			List<object> types = new List<object>();
			foreach (Dictionary<string, string> t in _server.rows("GachaType").Where(t => ServerMaster.toUint(t, "gachaId") == gachaId)) {
				types.Add(new Dictionary<string, object> {
					{ "gachaTypeId", ServerMaster.toUint(t, "gachaTypeId") }, { "name", t["name"] }, { "count", ServerMaster.toUint(t, "count") },
					{ "price", ServerMaster.toUint(t, "price") }, { "consumptionType", ServerMaster.toUint(t, "consumptionType") },
					{ "positionNumber", ServerMaster.toUint(t, "positionNumber") },
				});
			}
			List<object> drawn;
			ret.Add(new Dictionary<string, object> {
				{ "gachaId", gachaId }, { "name", g["name"] }, { "desc", g["desc"] }, { "attention", g["attention"] },
				{ "subAttention", g["subAttention"] }, { "rateListUrl", g["rateListUrl"] }, { "itemListNumber", ServerMaster.toUint(g, "itemListNumber") },
				{ "gachaTypes", types }, { "results", results != null && results.TryGetValue(gachaId, out drawn) ? drawn : new List<object>() },
				{ "banners", gachaBanners(gachaId, "banners") }, { "recommendBanners", gachaBanners(gachaId, "recommendBanners") },
			});
		}
		return ret;
	}

	// a gacha's banners of one list (GachaBanners.csv), in the fields AbstractBanner reads
	List<object> gachaBanners(uint gachaId, string list)
	{
		return _server.rows("GachaBanners").Where(b => ServerMaster.toUint(b, "gachaId") == gachaId && b["list"] == list).Select(b => (object)new Dictionary<string, object> {
			{ "bannerId", ServerMaster.toUint(b, "bannerId") }, { "gachaId", gachaId }, { "type", ServerMaster.toUint(b, "type") }, { "option", b["option"] },
			{ "dispSec", ServerMaster.toUint(b, "dispSec") }, { "imageUrl", b["imageUrl"] }, { "dispPriority", (int)ServerMaster.toUint(b, "dispPriority") },
		}).ToList();
	}

	ApiResult executeGacha(Call c)
	{
		uint gachaId = c.getUint("gacha_id"), gachaTypeId = c.getUint("gacha_type_id");
		Dictionary<string, string> type = _server.rows("GachaType").FirstOrDefault(t => ServerMaster.toUint(t, "gachaId") == gachaId && ServerMaster.toUint(t, "gachaTypeId") == gachaTypeId);
		List<Dictionary<string, string>> lineUp = _server.rows("GachaLineUp").Where(l => ServerMaster.toUint(l, "gachaId") == gachaId).ToList();
		if (type == null || lineUp.Count == 0) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such gacha");
		Dictionary<string, object> ch = chars(c.account.player).Cast<Dictionary<string, object>>().FirstOrDefault(x => (string)x["characterCode"] == c.get("selected_cccode"));
		if (ch == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such character");

		uint price = ServerMaster.toUint(type, "price");
		switch (ServerMaster.toUint(type, "consumptionType")) {
		case 1:
			if (stone(c) < price) return error(GameServer.ERROR_INVALID_OPERATION, "not enough stones");
			c.account.player["stone"] = stone(c) - price;
			break;
		case 2:
			Dictionary<string, object> chips = items(c).Cast<Dictionary<string, object>>().FirstOrDefault(i => num(i, "itemId") == GEAR_CHIP_ITEM_ID);
			if (chips == null || num(chips, "count") < price) return error(GameServer.ERROR_INVALID_OPERATION, "not enough gear chips");
			chips["count"] = num(chips, "count") - price;
			break;
		default:
			return error(GameServer.ERROR_INVALID_DATA, "unknown consumption type");
		}

		List<object> results = new List<object>();
		for (uint i = 0, count = ServerMaster.toUint(type, "count"); i < count; ++i) {
			Dictionary<string, string> draw = lineUp[RandomNumberGenerator.GetInt32(lineUp.Count)];
			uint classId = ServerMaster.toUint(draw, "classId"), grade = ServerMaster.toUint(draw, "classGrade"), pattern = ServerMaster.toUint(draw, "pattern");
			bool held = list(ch, "classes").Cast<Dictionary<string, object>>().Any(k => num(k, "classId") == classId && num(k, "classGrade") == grade && num(k, "classPattern") == pattern);
			if (held) {
				Dictionary<string, string> m = _master.rows("Avatar/MasterClass").FirstOrDefault(r => ServerMaster.toUint(r, "typeId") == classId && ServerMaster.toUint(r, "grade") == grade && ServerMaster.toUint(r, "pattern") == pattern);
				give(c, 3, GEAR_CHIP_ITEM_ID, ServerMaster.toUint(m, "exchangeRate"));
			} else {
				addClass(ch, classId, grade, pattern);
			}
			results.Add(new Dictionary<string, object> { { "classId", classId }, { "classGrade", grade }, { "pattern", pattern }, { "exchanged", held } });
		}
		if (!_gachaResults.ContainsKey(c.account)) _gachaResults[c.account] = new Dictionary<uint, List<object>>();
		_gachaResults[c.account][gachaId] = results;
		return sections(c, "gacha", "player");
	}
}
