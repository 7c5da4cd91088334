// Part of the game server's stand-in (see GameServer.cs): the paths of the base's screens that do
// more than answer the state. lost/update_completed: each series (MasterSeries) of which the player
// holds a lost is known to the player, and one whose losts (MasterLost) the player holds all is
// completed, with its reward (a Gift.TYPE) on the first completion. rankers_union_base/receive_medal:
// a player may hold one master medal
// (the MasterItem of effect type MASTER_MEDAL whose value2 names the ranking, as ItemMasterMedal
// reads it); receiving one, from the time the player's medalReceiveStartDate gives on, replaces the
// medal held before (RankingBoardUI: receive, or exchange).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class ServerState
{
	const uint MASTER_MEDAL = 7;	// MasterItem.EFFECT_TYPE.MASTER_MEDAL

	ApiResult updateCompletedLosts(Call c)
	{
		List<Dictionary<string, object>> held = list(c.account.player, "losts").Cast<Dictionary<string, object>>().Where(l => num(l, "count") > 0).ToList();
		foreach (Dictionary<string, string> series in _master.rows("Lost/MasterSeries")) {
			uint seriesId = ServerMaster.toUint(series, "seriesId");
			List<uint> losts = _master.rows("Lost/MasterLost").Where(l => ServerMaster.toUint(l, "seriesId") == seriesId).Select(l => ServerMaster.toUint(l, "lostId")).ToList();
			int count = losts.Count(id => held.Any(l => num(l, "lostId") == id));
			if (count == 0) continue;
			Dictionary<string, object> entry = list(c.account.player, "serieses").Cast<Dictionary<string, object>>().FirstOrDefault(s => num(s, "seriesId") == seriesId);
			if (entry == null) {
				entry = new Dictionary<string, object> { { "seriesId", seriesId }, { "completed", false }, { "isCompleteViewed", false }, { "isNew", true } };
				list(c.account.player, "serieses").Add(entry);
			}
			if (count < losts.Count || (bool)entry["completed"]) continue;
			entry["completed"] = true;
			give(c, ServerMaster.toUint(series, "rewardType"), ServerMaster.toUint(series, "rewardId"), ServerMaster.toUint(series, "rewardNum"));
		}
		return sections(c, "player");
	}

	ApiResult receiveMedal(Call c)
	{
		string rankingId = c.get("ranking_id");
		Dictionary<string, string> medal = _master.rows("Item/MasterItem").FirstOrDefault(i => ServerMaster.toUint(i, "effectType") == MASTER_MEDAL && i["value2"] == rankingId);
		if (medal == null || _master.find("Ranking/MasterRanking", "rankingId", rankingId) == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no master medal for the ranking");
		object start;
		DateTime from;
		if (!c.account.player.TryGetValue("medalReceiveStartDate", out start)
			|| !DateTime.TryParse((string)start, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out from)
			|| from > DateTime.UtcNow) {
			return error(GameServer.ERROR_INVALID_OPERATION, "no master medal to receive now");
		}
		items(c).RemoveAll(i => effectType(num((Dictionary<string, object>)i, "itemId")) == MASTER_MEDAL);
		give(c, 3, ServerMaster.toUint(medal, "itemId"), 1);
		return sections(c, "player", "ranking");
	}
}
