// Part of the game server's stand-in (see GameServer.cs): the paths of the base's screens that do
// more than answer the state. lost/update_completed: each series (MasterSeries) of which the player
// holds a lost is known to the player, and one whose losts (MasterLost) the player holds all is
// completed, with its reward (a Gift.TYPE) on the first completion. rankers_union_base/receive_medal:
// a player may hold one master medal
// (the MasterItem of effect type MASTER_MEDAL whose value2 names the ranking, as ItemMasterMedal
// reads it); receiving one, from the time the player's medalReceiveStartDate gives on, replaces the
// medal held before (RankingBoardUI: receive, or exchange). rankers_union_base/entry_ranking_board:
// the last season's first ranks, whose characters the board shows, with their players: this
// server's accounts, or the rankers of other servers that data/server/Rankers.csv describes; the
// player may receive a medal from the end of that season on.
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

	ApiResult entryRankingBoard(Call c)
	{
		Dictionary<string, object> last = fixedSeason(0, 1, 1);
		if (last != null) c.account.player["medalReceiveStartDate"] = last["endTime"];
		ApiResult r = sections(c, "player");
		r.body["ranking"] = last == null ? new List<object> { rankingSeason() } : new List<object> { last, rankingSeason() };
		if (last == null) return r;
		List<object> players = (List<object>)r.body["player"];
		Dictionary<uint, Dictionary<string, object>> rankers = new Dictionary<uint, Dictionary<string, object>>();
		foreach (Dictionary<string, object> ranking in list(last, "rankings")) {
			foreach (Dictionary<string, object> rank in list(ranking, "ranks")) {
				string code = (string)rank["characterCode"];
				Account owner = _accounts.Values.FirstOrDefault(a => chars(a.player).Cast<Dictionary<string, object>>().Any(ch => (string)ch["characterCode"] == code));
				Dictionary<string, string> ranker = _server.find("Rankers", "characterCode", code);
				if (owner != null && owner != c.account && !players.Cast<Dictionary<string, object>>().Any(p => num(p, "playerId") == owner.playerId)) players.Add(realPlayer(owner));
				else if (owner == null && ranker != null) {
					uint playerId = ServerMaster.toUint(ranker, "playerId");
					if (!rankers.ContainsKey(playerId)) players.Add(rankers[playerId] = new Dictionary<string, object> { { "playerId", playerId }, { "characters", new List<object>() } });
					if (!list(rankers[playerId], "characters").Cast<Dictionary<string, object>>().Any(ch => (string)ch["characterCode"] == code)) list(rankers[playerId], "characters").Add(rankerCharacter(ranker));
				}
			}
		}
		return r;
	}

	// a ranker of another server as the client sees a character of another player
	static Dictionary<string, object> rankerCharacter(Dictionary<string, string> row)
	{
		Dictionary<string, object> avatar = new Dictionary<string, object> { { "accessories", row["accessories"].Replace('$', ',') }, { "classSeason", 0u }, { "classRank", 0u } };
		foreach (string key in new[] { "gender", "face", "hair", "eye", "mouth", "personality", "skinColor", "hairColor", "eyeColor", "classId", "classGrade", "classPattern" }) {
			avatar[key] = ServerMaster.toUint(row, key);
		}
		return new Dictionary<string, object> {
			{ "characterCode", row["characterCode"] }, { "name", row["name"] }, { "level", ServerMaster.toUint(row, "level") }, { "avatar", avatar },
		};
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
			|| from > now) {
			return error(GameServer.ERROR_INVALID_OPERATION, "no master medal to receive now");
		}
		items(c).RemoveAll(i => effectType(num((Dictionary<string, object>)i, "itemId")) == MASTER_MEDAL);
		give(c, 3, ServerMaster.toUint(medal, "itemId"), 1);
		return sections(c, "player", "ranking");
	}
}
