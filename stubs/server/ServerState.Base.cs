// Part of the game server's stand-in (see GameServer.cs): the paths of the base's screens that do
// more than answer the state. rankers_union_base/receive_medal: a player may hold one master medal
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
