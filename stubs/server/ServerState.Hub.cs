// Part of the game server's stand-in (see GameServer.cs): the paths of the hub's screens and
// dialogs that answer from the server's own tables in data/server: the news (News.csv), the
// banners (Banners.csv), the last season's fixed ranking (RankingFixed.csv) with the ranks at which
// each ranking grade begins (RankHighests.csv), the serial code that the stand-in holds
// (SerialCodes.csv: the gifts that it puts in the gift box, once an account) and the campaigns that
// a link to the app names (Collabos.csv).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class ServerState
{
	const uint LUCK_LIMIT = 999;	// PlayerCharacter.LUCK_MAX_LIMIT

	void addHubHandlers(Dictionary<string, Func<Call, ApiResult>> h)
	{
		const string API = "app/api/";
		// the list without the messages; a news' message comes with its detail
		h[API + "news/get_list"] = c => answer("news", newsSection());
		h[API + "news/get_detail"] = c => {
			Dictionary<string, string> row = currentNews().FirstOrDefault(n => ServerMaster.toUint(n, "newsId") == c.getUint("news_id"));
			if (row == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such news");
			Dictionary<string, object> news = newsEntry(row);
			news["message"] = row["message"];
			return answer("news", new List<object> { news });
		};
		// a banner's page comes with its detail
		h[API + "banner/get_detail"] = c => {
			Dictionary<string, string> row = currentBanners().FirstOrDefault(b => ServerMaster.toUint(b, "bannerId") == c.getUint("banner_id"));
			if (row == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such banner");
			return answer("banner", new Dictionary<string, object> { { "bannerDetails", new List<object> {
				new Dictionary<string, object> { { "bannerId", ServerMaster.toUint(row, "bannerId") }, { "htmlSource", row["htmlSource"] } } } } });
		};
		h[API + "ranking/get_fixed"] = c => {
			// the asked ranking of the last season, from start_rank to end_rank
			uint rankingId = c.getUint("ranking_id"), start = c.getUint("start_rank"), end = c.getUint("end_rank");
			if (!_master.has("Ranking/MasterRanking", "rankingId", rankingId)) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such ranking");
			Dictionary<string, object> season = fixedSeason(rankingId, start, end);
			return season == null ? error(GameServer.ERROR_INVALID_ARGUMENT, "no fixed ranking") : answer("ranking", new List<object> { season });
		};
		h[API + "serial_code/receive"] = c => {
			string code = c.get("code");
			List<Dictionary<string, string>> gifts = _server.rows("SerialCodes").Where(r => r["code"] == code).ToList();
			if (string.IsNullOrEmpty(code) || gifts.Count == 0) return error(201, "invalid serial code");	// INVALID_SERIAL_CODE
			if (c.account.serialCodes.Contains(code)) return error(202, "used serial code");	// USED_SERIAL_CODE
			c.account.serialCodes.Add(code);
			// the gifts go to the character who gave the code (a gift of classes is that character's)
			Dictionary<string, object> ch = current(c);
			foreach (Dictionary<string, string> row in gifts) {
				Dictionary<string, object> gift = new Dictionary<string, object> {
					{ "giftId", c.account.nextGiftId++ }, { "received", 0u }, { "contentType", ServerMaster.toUint(row, "contentType") },
					{ "characterCode", ch == null ? "" : ch["characterCode"] },
					{ "contentId", ServerMaster.toUint(row, "contentId") }, { "count", ServerMaster.toUint(row, "count") },
					{ "created", now.ToString(TIME_FORMAT) },
				};
				if (!string.IsNullOrEmpty(row["values"])) gift["values"] = row["values"];
				list(c.account.player, "gifts").Add(gift);
			}
			return sections(c, "player");
		};
	}

	// the world map's data; a link of a campaign (url_scheme, as Collabos.csv names its link) comes
	// back as the campaign that the player receives (player.collabo), which the world map shows
	ApiResult worldMapEntry(Call c)
	{
		ApiResult r = sections(c, "player", "dungeon", "ranking", "banner");
		Dictionary<string, string> campaign = _server.rows("Collabos").FirstOrDefault(row => row["url"] == c.get("url_scheme"));
		if (campaign != null) {
			Dictionary<string, object> mine = new Dictionary<string, object>(c.account.player);
			mine["collabo"] = new Dictionary<string, object> {
				{ "receiveCampaignId", ServerMaster.toUint(campaign, "campaignId") }, { "receiveTitle", campaign["title"] }, { "receiveMessage", campaign["message"] } };
			r.body["player"] = new List<object> { mine };
		}
		return r;
	}

	// a healing item's effect on the character, as the client's item gives it (AbstractItemHeal:
	// value0 1 a percentage of the maximum in value1, 2 the amount in value1): hp (effect 1) up to
	// its maximum, luck (8) up to the character's maximum, or (12) past it up to the limit
	void healByItem(Dictionary<string, object> ch, uint itemId, uint count)
	{
		Dictionary<string, string> m = _master.find("Item/MasterItem", "itemId", itemId.ToString());
		uint effect = ServerMaster.toUint(m, "effectType"), type = ServerMaster.toUint(m, "value0"), value = ServerMaster.toUint(m, "value1");
		Func<uint, uint> gain = max => (type == 1 ? (uint)Math.Ceiling(max * value / 100.0) : type == 2 ? value : 0u) * count;
		if (effect == 1) ch["hp"] = Math.Min(hpMax(ch), num(ch, "hp") + gain(hpMax(ch)));
		if (effect == 8 || effect == 12) {
			uint limit = effect == 8 ? num(ch, "luckMax") : LUCK_LIMIT;
			if (num(ch, "luck") < limit) ch["luck"] = Math.Min(limit, num(ch, "luck") + gain(num(ch, "luckMax")));
		}
	}

	// a gift of classes offers those its values list after the season (Gift.getPrivilegeValue:
	// class, grade, pattern, rank each); one that lists none leaves the choice open
	static bool offersClass(Dictionary<string, object> gift, uint classId, uint grade, uint pattern)
	{
		object values;
		if (!gift.TryGetValue("values", out values)) return true;
		uint[] v = ((string)values).Split(',').Select(uint.Parse).ToArray();
		for (int i = 1; i + 3 < v.Length; i += 4) {
			if (v[i] == classId && v[i + 1] == grade && v[i + 2] == pattern) return true;
		}
		return false;
	}

	// ------------------------------------------------------------
	// news and banners: the rows whose period holds now (an empty time is an open end)
	static bool inPeriod(Dictionary<string, string> row)
	{
		DateTime t;
		if (!string.IsNullOrEmpty(row["startTime"]) && parseTime(row["startTime"], out t) && now < t) return false;
		if (!string.IsNullOrEmpty(row["endTime"]) && parseTime(row["endTime"], out t) && t <= now) return false;
		return true;
	}

	static bool parseTime(string s, out DateTime t)
	{
		return DateTime.TryParseExact(s, TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out t);
	}

	IEnumerable<Dictionary<string, string>> currentNews() { return _server.rows("News").Where(inPeriod); }
	IEnumerable<Dictionary<string, string>> currentBanners() { return _server.rows("Banners").Where(inPeriod); }

	List<object> newsSection()
	{
		return currentNews().Select(r => (object)newsEntry(r)).ToList();
	}

	static Dictionary<string, object> newsEntry(Dictionary<string, string> row)
	{
		Dictionary<string, object> news = new Dictionary<string, object> {
			{ "newsId", ServerMaster.toUint(row, "newsId") }, { "categoryId", ServerMaster.toUint(row, "categoryId") },
			{ "title", row["title"] }, { "feature", ServerMaster.toUint(row, "feature") },
		};
		if (!string.IsNullOrEmpty(row["startTime"])) news["startTime"] = row["startTime"];
		if (!string.IsNullOrEmpty(row["endTime"])) news["endTime"] = row["endTime"];
		return news;
	}

	// the list without the pages; a page comes with its banner's detail
	Dictionary<string, object> bannerSection()
	{
		List<object> banners = new List<object>();
		foreach (Dictionary<string, string> row in currentBanners()) {
			Dictionary<string, object> banner = new Dictionary<string, object> {
				{ "bannerId", ServerMaster.toUint(row, "bannerId") }, { "type", ServerMaster.toUint(row, "type") }, { "option", row["option"] },
				{ "dispSec", ServerMaster.toUint(row, "dispSec") }, { "imageUrl", row["imageUrl"] }, { "dispPriority", (int)ServerMaster.toUint(row, "dispPriority") },
			};
			if (!string.IsNullOrEmpty(row["startTime"])) banner["startTime"] = row["startTime"];
			if (!string.IsNullOrEmpty(row["endTime"])) banner["endTime"] = row["endTime"];
			banners.Add(banner);
		}
		return new Dictionary<string, object> { { "bannerList", banners }, { "bannerDetails", new List<object>() } };
	}

	// ------------------------------------------------------------
	// ranking seasons: the last one, fixed, as RankingFixed.csv records it over the period before
	// the stand-in's one; the current one follows it
	uint lastSeason { get { return _server.rows("RankingFixed").Select(r => ServerMaster.toUint(r, "season")).DefaultIfEmpty(0u).Max(); } }
	uint currentSeason { get { return lastSeason + 1; } }

	// the last season goes with its rankings' sizes; their ranks come with ranking/get_fixed
	List<object> rankingSection()
	{
		List<object> seasons = new List<object> { rankingSeason() };
		Dictionary<string, object> last = fixedSeason(0, 1, 0);
		if (last != null) seasons.Insert(0, last);
		return seasons;
	}

	List<object> rankHighests()
	{
		return _server.rows("RankHighests").Select(r => (object)new Dictionary<string, object> {
			{ "grade", ServerMaster.toUint(r, "grade") }, { "rankHighest", ServerMaster.toUint(r, "rankHighest") } }).ToList();
	}

	// the last season with its rankings (one, or all for 0) and their ranks from start to end
	Dictionary<string, object> fixedSeason(uint rankingId, uint start, uint end)
	{
		uint season = lastSeason;
		if (season == 0) return null;
		List<object> rankings = new List<object>();
		foreach (IGrouping<uint, Dictionary<string, string>> ranking in _server.rows("RankingFixed").GroupBy(r => ServerMaster.toUint(r, "rankingId"))) {
			if (rankingId != 0 && ranking.Key != rankingId) continue;
			List<object> ranks = ranking.Where(r => ServerMaster.toUint(r, "rank") >= start && ServerMaster.toUint(r, "rank") <= end)
				.Select(r => (object)new Dictionary<string, object> {
					{ "rank", ServerMaster.toUint(r, "rank") }, { "displayRank", ServerMaster.toUint(r, "rank") }, { "point", ServerMaster.toUint(r, "point") },
					{ "characterCode", r["characterCode"] }, { "characterName", r["characterName"] } }).ToList();
			rankings.Add(new Dictionary<string, object> { { "rankingId", ranking.Key }, { "ranks", ranks }, { "joined", (uint)ranking.Count() } });
		}
		return new Dictionary<string, object> {
			{ "season", season }, { "startTime", periodStart.AddDays(-PERIOD_DAYS).ToString(TIME_FORMAT) }, { "endTime", periodStart.ToString(TIME_FORMAT) },
			{ "fixed", true }, { "rankings", rankings }, { "rankHighests", rankHighests() },
		};
	}

	// a character's own places in the last season's rankings
	void setFixedRankings(Dictionary<string, object> ch)
	{
		ch["fixedRankings"] = _server.rows("RankingFixed").Where(r => r["characterCode"] == (string)ch["characterCode"])
			.Select(r => (object)new Dictionary<string, object> {
				{ "rankingId", ServerMaster.toUint(r, "rankingId") }, { "rank", ServerMaster.toUint(r, "rank") },
				{ "displayRank", ServerMaster.toUint(r, "rank") }, { "point", ServerMaster.toUint(r, "point") } }).ToList();
	}
}
