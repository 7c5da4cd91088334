// Part of the game server's stand-in (see GameServer.cs): the accounts, sessions and what each API
// path does to them. A player is kept in the shape the client reads from body.player (Player,
// PlayerCharacter, DungeonPlay deserializeServerSave), so an answer hands out the state itself.
// Ids come from the project's master tables (ServerMaster), the floor layouts from its server tables
// (data/server); rules that only the real server knows (battle rewards, starter decks)
// are not made up: such calls answer with what the request and the state allow.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public class NativeSession
{
	public string id;
	public string uuid;
	public string sharedKey;
	public int[] packReplaceTable;
}

public class Session
{
	public string id;
	public Account account;
	public NativeSession native;
}

public class Account
{
	// the player's cards' uids start above the card ids, which the cards every player has use as
	// their uids (CardFactory.createUniques)
	public const uint FIRST_CARD_UID = 100001;

	public string uuid;
	public uint playerId;
	public string inviteCode;
	public uint inviteCount;
	public string localSaveCryptKey;
	public string saveDataBackup;
	public string notificationId;
	public string takeOverCode;
	public Dictionary<string, object> player;
	public uint nextUid = FIRST_CARD_UID;
	public uint nextGiftId = 1;
	public List<string> serialCodes = new List<string>();
}

public class ApiResult
{
	public uint errorCode;
	public string errorMessage;
	public Dictionary<string, object> body = new Dictionary<string, object>();
}

public partial class ServerState
{
	const int INVITE_COUNT_MAX = 10;
	const int DECK_COUNT_MAX = 4;	// PlayerCharacter.DECK_COUNT_MAX
	const int CHARACTER_COUNT_MAX = 5;	// Player's character slots
	// the times are written as the client reads them: its own time, UTC so many hours on
	// (TimeManager.TIME_OFFSETS, parse)
	const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
	const int TIME_OFFSET = 9;
	const int PERIOD_DAYS = 30;	// the one period the stand-in runs its dungeons and ranking season over
	const uint APPEAR_ID = 1;
	const uint REQUIRE_LEVEL = 1;	// AbstractMasterDungeonRequire.REQUIRE_TYPE.LEVEL
	// the key the client hands the store with its products (BillingManager.initProducts); the
	// store's stand-in checks none, and answers unpaid
	const string PUBLIC_KEY = "standin-store-key";

	// the paths of AbstractNetworkAuthApi's own subclasses: the auth key and table crypt them
	static readonly HashSet<string> AUTH_PATHS = new HashSet<string> {
		"app/api/system/boot", "app/api/auth/create_nativetoken", "app/api/auth/login", "app/api/auth/create",
		"debug/api/auth/create", "debug/api/auth/login", "app/api/auth/get_update_login_url", "app/api/auth/update_login",
		"app/api/auth/savedata_restore", "app/api/auth/close_support", "app/api/auth/get_register_url",
	};

	public static bool isAuthApi(string path)
	{
		return AUTH_PATHS.Contains(path);
	}

	ServerMaster _master;
	ServerMaster _server;
	HashSet<string> _nativeTokens = new HashSet<string>();
	List<NativeSession> _natives = new List<NativeSession>();
	Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
	Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
	DateTime _periodStart = now.Date;	// kept in state.json (ServerState.Auth.cs)
	uint _nextPlayerId = 1;
	uint _nextBridgeTransId = 1;
	Dictionary<string, Func<Call, ApiResult>> _handlers;

	class Call
	{
		public Dictionary<string, string> param;
		public Session session;
		public Account account { get { return session.account; } }
		public string get(string key) { string v; return param.TryGetValue(key, out v) ? v : null; }
		public uint getUint(string key) { uint v; return uint.TryParse(get(key), out v) ? v : 0; }
		public int getInt(string key) { int v; return int.TryParse(get(key), out v) ? v : 0; }
		public List<uint> getUints(string key)
		{
			List<uint> ret = new List<uint>();
			string s = get(key);
			if (string.IsNullOrEmpty(s)) return ret;
			foreach (string part in s.Split(',')) {
				uint v;
				if (uint.TryParse(part.Trim(), out v)) ret.Add(v);
			}
			return ret;
		}
	}

	public ServerState(ServerMaster master, ServerMaster server)
	{
		_master = master;
		_server = server;
		_handlers = createHandlers();
	}

	public IEnumerable<NativeSession> nativeSessions { get { return _natives; } }

	public Session getSession(string id)
	{
		Session s;
		return _sessions.TryGetValue(id, out s) ? s : null;
	}

	/// <summary>
	/// native/session: a native token handed out by auth/create_nativetoken, once, for a UUID.
	/// </summary>
	public NativeSession createNativeSession(string uuid, string nativeToken)
	{
		if (string.IsNullOrEmpty(uuid) || nativeToken == null || !_nativeTokens.Remove(nativeToken)) return null;
		NativeSession native = new NativeSession {
			id = randomText(32), uuid = uuid, sharedKey = randomText(32), packReplaceTable = randomTable(),
		};
		_natives.Add(native);
		return native;
	}

	public ApiResult call(string path, Dictionary<string, string> param, Session session)
	{
		Func<Call, ApiResult> handler;
		if (!_handlers.TryGetValue(path, out handler)) return error(GameServer.ERROR_INVALID_REQUEST_PARAM, "unknown api " + path);
		Call call = new Call { param = param, session = session };
		takeTutorialProgress(call);
		return handler(call);
	}

	// ------------------------------------------------------------
	Dictionary<string, Func<Call, ApiResult>> createHandlers()
	{
		Dictionary<string, Func<Call, ApiResult>> h = new Dictionary<string, Func<Call, ApiResult>>();
		const string API = "app/api/";

		// --- auth (auth key) ---
		h[API + "system/boot"] = c => answer("system", new Dictionary<string, object>());
		h[API + "auth/create_nativetoken"] = c => {
			string token = randomText(40);
			_nativeTokens.Add(token);
			return answer("auth", new Dictionary<string, object> { { "nativeToken", token } });
		};
		h[API + "auth/create"] = c => create(c, c.get("native_session_id") == null ? null : nativeUuid(c.get("native_session_id")));
		h[API + "auth/login"] = c => login(c, c.get("native_session_id") == null ? null : nativeUuid(c.get("native_session_id")));
		h["debug/api/auth/create"] = c => nativeUuid(c.get("native_session_id")) == null ? badSession() : create(c, c.get("uuid"));
		h["debug/api/auth/login"] = c => nativeUuid(c.get("native_session_id")) == null ? badSession() : login(c, c.get("uuid"));
		h[API + "auth/update_login"] = updateLogin;
		h[API + "auth/savedata_restore"] = c => restore(c);
		// the service's web pages (ServerState.Auth.cs)
		h[API + "auth/get_update_login_url"] = c => pageUrl("updateLoginUrl", "update_login");
		h[API + "auth/get_register_url"] = c => pageUrl("registerUrl", "register");
		h[API + "auth/close_support"] = closeSupport;

		// --- game (shared key, session) ---
		h[API + "auth/get_deposit_detail"] = c => answer("auth", new Dictionary<string, object> {
			{ "depositDetail", new Dictionary<string, object> { { "total", stone(c) }, { "paid", 0u }, { "free", stone(c) } } } });
		h[API + "auth/get_support_param"] = supportParam;
		h[API + "auth/set_notification_data"] = c => { c.account.notificationId = c.get("notification_id"); return ok(); };
		h[API + "auth/savedata_backup"] = c => { c.account.saveDataBackup = c.get("saveData"); return ok(); };
		h[API + "data/get"] = c => {
			ApiResult r = ok();
			foreach (string type in (c.get("types") ?? "").Split(',')) addSection(r, c, type.Trim());
			return r;
		};
		h[API + "session/keep_alive"] = c => ok();
		h[API + "world_map/entry"] = worldMapEntry;
		h[API + "world_map/delete_master_medal"] = c => {
			items(c).RemoveAll(i => effectType(num((Dictionary<string, object>)i, "itemId")) == 7);	// MasterItem.EFFECT_TYPE.MASTER_MEDAL
			return sections(c, "player");
		};
		h[API + "rankers_union_base/entry"] = c => {
			ApiResult r = sections(c, "player", "ranking");
			List<object> players = (List<object>)r.body["player"];
			foreach (Account other in _accounts.Values) {
				if (other != c.account && chars(other.player).Count > 0) players.Add(realPlayer(other));
			}
			return r;
		};
		h[API + "rankers_union_base/entry_ranking_board"] = entryRankingBoard;
		h[API + "rankers_union_base/receive_medal"] = receiveMedal;
		h[API + "rankers_union_base/recover"] = c => {
			Dictionary<string, object> ch = current(c);
			if (ch == null) return error(GameServer.ERROR_INVALID_OPERATION, "no character");
			// a rest fills the hp and spends the luck (RestDialog)
			ch["hp"] = ServerMaster.toUint(_master.find("Player/MasterLevel", "level", num(ch, "level").ToString()), "hp", num(ch, "hp"));
			ch["luck"] = 0u;
			return sections(c, "player");
		};
		h[API + "ranking/get_current"] = c => {
			// the asked ranking's ranks from start_rank to end_rank
			uint rankingId = c.getUint("ranking_id"), start = c.getUint("start_rank"), end = c.getUint("end_rank");
			Dictionary<string, object> season = rankingSeason();
			List<object> rankings = list(season, "rankings");
			rankings.RemoveAll(r => num((Dictionary<string, object>)r, "rankingId") != rankingId);
			if (rankings.Count == 0) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such ranking");
			list((Dictionary<string, object>)rankings[0], "ranks").RemoveAll(k => num((Dictionary<string, object>)k, "rank") < start || num((Dictionary<string, object>)k, "rank") > end);
			return answer("ranking", new List<object> { season });
		};

		// --- characters, decks, cards, items, gifts ---
		h[API + "character/add"] = addCharacter;
		h[API + "character/set_class"] = c => {
			Dictionary<string, object> ch = current(c);
			if (ch == null) return error(GameServer.ERROR_INVALID_OPERATION, "no character");
			uint classId = c.getUint("class_id"), grade = c.getUint("class_grade"), pattern = c.getUint("class_pattern");
			Dictionary<string, object> held = list(ch, "classes").Cast<Dictionary<string, object>>().FirstOrDefault(k => num(k, "classId") == classId && num(k, "classGrade") == grade && num(k, "classPattern") == pattern);
			if (held == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "class not possessed");
			Dictionary<string, object> avatar = (Dictionary<string, object>)ch["avatar"];
			avatar["classId"] = classId;
			avatar["classGrade"] = grade;
			avatar["classPattern"] = pattern;
			avatar["classSeason"] = c.getUint("season");
			avatar["classRank"] = num(held, "rank");
			if (c.get("accessories") != null) avatar["accessories"] = c.get("accessories");
			return sections(c, "player");
		};
		h[API + "deck/update"] = c => {
			Dictionary<string, object> ch = current(c);
			int deckId = c.getInt("deck_id");
			if (ch == null || deckId < 0 || deckId >= DECK_COUNT_MAX) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such deck");
			List<uint> uids = c.getUints("ids");
			if (uids.Any(u => findCard(c, u) == null)) return error(GameServer.ERROR_INVALID_ARGUMENT, "card not possessed");
			Dictionary<string, object> deck = (Dictionary<string, object>)list(ch, "decks")[deckId];
			deck["name"] = c.get("name") ?? "";
			deck["cards"] = uids.Select(u => (object)u.ToString()).ToList();
			return sections(c, "player");
		};
		h[API + "card/sell"] = c => {
			List<uint> uids = c.getUints("uids");
			if (uids.Count == 0 || uids.Any(u => findCard(c, u) == null)) return error(GameServer.ERROR_INVALID_ARGUMENT, "card not possessed");
			uint money = num(c.account.player, "money");
			foreach (uint uid in uids) {
				Dictionary<string, object> card = findCard(c, uid);
				money += ServerMaster.toUint(cardRow(num(card, "cardId")), "price");
				cards(c).Remove(card);
				foreach (Dictionary<string, object> ch in chars(c.account.player)) {
					foreach (Dictionary<string, object> deck in list(ch, "decks")) list(deck, "cards").Remove(uid.ToString());
				}
			}
			c.account.player["money"] = money;
			return sections(c, "player");
		};
		h[API + "card/shuffle"] = c => c.getUints("uids").Any(u => !holdsCard(c, u)) ? error(GameServer.ERROR_INVALID_ARGUMENT, "card not possessed") : sections(c, "player");
		h[API + "card/use"] = useCard;
		h[API + "item/use"] = c => {
			// the current character's dungeon items go first, then the player's own (Player.subItem)
			uint itemId = c.getUint("item_id"), count = Math.Max(1u, c.getUint("count"));
			Dictionary<string, object> ch = current(c);
			List<object> temps = ch != null && ch.ContainsKey("tempItems") ? list(ch, "tempItems") : new List<object>();
			Dictionary<string, object> temp = temps.Cast<Dictionary<string, object>>().FirstOrDefault(i => num(i, "itemId") == itemId);
			Dictionary<string, object> item = items(c).Cast<Dictionary<string, object>>().FirstOrDefault(i => num(i, "itemId") == itemId);
			if ((temp == null ? 0 : num(temp, "count")) + (item == null ? 0 : num(item, "count")) < count) return error(GameServer.ERROR_INVALID_ARGUMENT, "item not possessed");
			if (ch != null) healByItem(ch, itemId, count);
			foreach (Dictionary<string, object> from in new[] { temp, item }) {
				if (from == null || count == 0) continue;
				uint used = Math.Min(count, num(from, "count"));
				from["count"] = num(from, "count") - used;
				count -= used;
				if (num(from, "count") == 0) { temps.Remove(from); items(c).Remove(from); }
			}
			return sections(c, "player");
		};
		h[API + "gift/receive"] = c => {
			foreach (uint giftId in c.getUints("gift_ids")) {
				Dictionary<string, object> gift = findGift(c, giftId);
				if (gift == null || num(gift, "received") != 0) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such gift");
				if (num(gift, "contentType") == 2) return error(GameServer.ERROR_INVALID_OPERATION, "privilege gift");	// Gift.TYPE.PRIVILEGE: receive_privilege
				give(c, num(gift, "contentType"), num(gift, "contentId"), num(gift, "count"));
				gift["received"] = 1u;
			}
			return sections(c, "player");
		};
		h[API + "gift/delete"] = c => {
			foreach (uint giftId in c.getUints("gift_ids")) {
				Dictionary<string, object> gift = findGift(c, giftId);
				if (gift == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such gift");
				list(c.account.player, "gifts").Remove(gift);
			}
			return sections(c, "player");
		};
		h[API + "gift/receive_privilege"] = c => {
			Dictionary<string, object> gift = findGift(c, c.getUint("gift_id"));
			Dictionary<string, object> ch = current(c);
			if (gift == null || ch == null || num(gift, "received") != 0 || num(gift, "contentType") != 2) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such gift");
			if (!offersClass(gift, c.getUint("class_id"), c.getUint("grade"), c.getUint("pattern"))) return error(GameServer.ERROR_INVALID_ARGUMENT, "class not offered");
			addClass(ch, c.getUint("class_id"), c.getUint("grade"), c.getUint("pattern"));
			gift["received"] = 1u;
			return sections(c, "player");
		};
		h[API + "gacha/entry"] = c => sections(c, "gacha", "banner");
		h[API + "gacha/execute"] = executeGacha;
		h[API + "lost/update_completed"] = updateCompletedLosts;

		// --- shop ---
		h[API + "shop/update"] = c => sections(c, "player");
		h[API + "shop/buy"] = c => {
			// paid in the shop's currency (MasterShop.CATEGORY: 101 money, 102 stones); the pack's
			// contents (MasterShopItemList) go to the player
			Dictionary<string, string> shop = _master.find("Shop/MasterShopList", "shopId", c.get("shop_id"));
			Dictionary<string, string> sale = _master.find("Shop/MasterShopSaleItem", "saleitemId", c.get("sale_item_id"));
			if (shop == null || sale == null) return error(501, "no such sale item");	// SHOP_CLOSED
			string currency = ServerMaster.toUint(shop, "category") == 101 ? "money" : ServerMaster.toUint(shop, "category") == 102 ? "stone" : null;
			if (currency == null) return error(GameServer.ERROR_INVALID_OPERATION, "not a shop of money or stones");
			uint saleItemId = ServerMaster.toUint(sale, "saleitemId"), packId = ServerMaster.toUint(sale, "itemPackId");
			List<object> packs = list(c.account.player, "shopItemPacks");
			Dictionary<string, object> bought = packs.Cast<Dictionary<string, object>>().FirstOrDefault(p => num(p, "saleItemId") == saleItemId);
			uint limit = ServerMaster.toUint(_master.find("Shop/MasterShopItemPack", "itemPackId", packId.ToString()), "buyCountLimit");
			if (limit > 0 && bought != null && num(bought, "buyCount") >= limit) return error(GameServer.ERROR_INVALID_OPERATION, "bought up");
			uint price = ServerMaster.toUint(sale, "price");
			if (num(c.account.player, currency) < price) return error(GameServer.ERROR_INVALID_OPERATION, "not enough " + currency);
			c.account.player[currency] = num(c.account.player, currency) - price;
			foreach (Dictionary<string, string> content in _master.rows("Shop/MasterShopItemList").Where(p => ServerMaster.toUint(p, "itemPackId") == packId)) {
				give(c, ServerMaster.toUint(content, "contentType"), ServerMaster.toUint(content, "contentId"), ServerMaster.toUint(content, "count", 1));
			}
			if (bought == null) packs.Add(bought = new Dictionary<string, object> { { "saleItemId", saleItemId }, { "buyCount", 0u } });
			bought["buyCount"] = num(bought, "buyCount") + 1;
			// the client takes the price and adds the items itself (ShopBuyNonBillingDialog)
			return ok();
		};
		h[API + "shop/register_birth"] = c => {
			DateTime now = DateTime.UtcNow;
			int year = c.getInt("year"), month = c.getInt("month");
			if (year <= 0 || month < 1 || month > 12) return error(GameServer.ERROR_INVALID_ARGUMENT, "invalid birth");
			int age = now.Year - year - (now.Month < month ? 1 : 0);
			c.account.player["chargeMoney"] = new Dictionary<string, object> {
				{ "birthYear", (uint)year }, { "birthMonth", (uint)month }, { "age", (uint)Math.Max(0, age) }, { "usedMonth", 0u }, { "limitMonth", 0u },
			};
			return sections(c, "player");
		};
		h[API + "shop/deposit_create"] = c => { c.account.player["bridgeTransId"] = _nextBridgeTransId++; return sections(c, "player"); };
		// a purchase the stand-in cannot verify is not paid
		h[API + "shop/deposit_update_android"] = c => error(GameServer.ERROR_INVALID_DATA, "purchase not verified");

		// --- tutorial ---
		h[API + "tutorial/up_tutorial"] = upTutorial;
		h[API + "tutorial/add_luck_max"] = c => changeCurrent(c, ch => ch["luckMax"] = num(ch, "luckMax") + c.getUint("value"));
		h[API + "tutorial/sub_hp"] = subHp;

		addCoopHandlers(h);
		addHubHandlers(h);
		return h;
	}

	// ------------------------------------------------------------
	// accounts
	string nativeUuid(string nativeSessionId)
	{
		NativeSession native = _natives.FirstOrDefault(n => n.id == nativeSessionId);
		return native == null ? null : native.uuid;
	}

	ApiResult create(Call c, string uuid)
	{
		if (uuid == null) return badSession();
		if (_accounts.ContainsKey(uuid)) return error(GameServer.ERROR_DUPLICATE_ACCOUNT, "duplicate account");
		string invite = c.get("invite_code");
		Account inviter = null;
		if (!string.IsNullOrEmpty(invite)) {
			inviter = _accounts.Values.FirstOrDefault(a => a.inviteCode == invite);
			if (inviter == null || inviter.inviteCount >= INVITE_COUNT_MAX) return error(301, "invalid invite code");
		}
		if (inviter != null) inviter.inviteCount++;
		Account account = new Account {
			uuid = uuid, playerId = _nextPlayerId++, inviteCode = randomText(8).ToUpperInvariant(), localSaveCryptKey = randomText(32),
		};
		account.player = new Dictionary<string, object> {
			{ "playerId", account.playerId }, { "owner", true }, { "stone", 0u }, { "money", 0u },
			{ "cards", new List<object>() }, { "items", new List<object>() }, { "losts", new List<object>() },
			{ "serieses", new List<object>() }, { "gifts", new List<object>() }, { "shopItemPacks", new List<object>() },
			{ "characters", new List<object>() },
		};
		setTutorial(account.player, 0);
		_accounts.Add(uuid, account);
		return login(c, uuid);
	}

	ApiResult login(Call c, string uuid)
	{
		if (uuid == null) return badSession();
		Account account;
		if (!_accounts.TryGetValue(uuid, out account)) return error(GameServer.ERROR_INVALID_DATA, "no account");
		NativeSession native = _natives.FirstOrDefault(n => n.id == c.get("native_session_id"));
		foreach (string old in _sessions.Where(p => p.Value.account == account).Select(p => p.Key).ToList()) _sessions.Remove(old);
		Session session = new Session { id = randomText(32), account = account, native = native };
		_sessions.Add(session.id, session);
		c.session = session;
		// a character in a dungeon: the dungeons come before the player, whose floor there they hold
		bool inADungeon = chars(account.player).Cast<Dictionary<string, object>>().Any(ch => playing(ch) != null);
		ApiResult r = inADungeon ? sections(c, "auth", "dungeon", "player") : sections(c, "auth", "player");
		return r;
	}

	// auth/savedata_restore: the backup that auth/savedata_backup left
	ApiResult restore(Call c)
	{
		string uuid = nativeUuid(c.get("native_session_id"));
		if (uuid == null) return badSession();
		Account account;
		if (!_accounts.TryGetValue(uuid, out account) || account.saveDataBackup == null) return error(401, "nothing to take over");
		return answer("auth", new Dictionary<string, object> { { "saveData", account.saveDataBackup } });
	}

	Dictionary<string, object> authSection(Session session)
	{
		return new Dictionary<string, object> {
			{ "sessionId", session.id },
			{ "packReplaceTable", string.Join(",", session.native.packReplaceTable) },
			{ "localSaveCryptKey", session.account.localSaveCryptKey },
			{ "inviteCode", session.account.inviteCode },
			{ "inviteCount", session.account.inviteCount },
			{ "inviteCountMax", (uint)INVITE_COUNT_MAX },
		};
	}

	// another account as the client sees it: no owner flag, its characters' public part (with their
	// places in the rankings, which the base shows a rival by)
	Dictionary<string, object> realPlayer(Account other)
	{
		List<object> characters = new List<object>();
		foreach (Dictionary<string, object> ch in chars(other.player)) {
			characters.Add(new Dictionary<string, object> {
				{ "characterCode", ch["characterCode"] }, { "name", ch["name"] }, { "level", ch["level"] }, { "avatar", ch["avatar"] },
				{ "rankings", ch.ContainsKey("rankings") ? ch["rankings"] : new List<object>() },
			});
		}
		return new Dictionary<string, object> { { "playerId", other.playerId }, { "characters", characters } };
	}

	void setTutorial(Dictionary<string, object> player, uint tutorialId)
	{
		uint last = _master.rows("Tutorial/MasterTutorial").Select(r => ServerMaster.toUint(r, "id")).DefaultIfEmpty(0u).Max();
		player["tutorialId"] = tutorialId;
		player["isTutorialEnd"] = tutorialId >= last;
	}

	// ------------------------------------------------------------
	// sections
	ApiResult sections(Call c, params string[] names)
	{
		ApiResult r = ok();
		foreach (string name in names) addSection(r, c, name);
		return r;
	}

	void addSection(ApiResult r, Call c, string name)
	{
		switch (name) {
		case "auth": r.body["auth"] = authSection(c.session); break;
		case "player":
			foreach (Dictionary<string, object> ch in chars(c.account.player)) { openDungeons(ch); setFixedRankings(ch); }
			c.account.player["publicKey"] = PUBLIC_KEY;
			r.body["player"] = new List<object> { c.account.player };
			break;
		case "dungeon": r.body["dungeon"] = dungeonSection(c); break;
		case "ranking": r.body["ranking"] = rankingSection(); break;
		case "news": r.body["news"] = newsSection(); break;
		case "system": r.body["system"] = new Dictionary<string, object>(); break;
		case "banner": r.body["banner"] = bannerSection(); break;
		case "gacha": r.body["gacha"] = new Dictionary<string, object> { { "gachaList", gachaList(c.account) } }; break;
		}
	}

	// a character's dungeons: open when the level requirements of MasterDungeonRequire hold (the other
	// kinds count things only the real server keeps)
	void openDungeons(Dictionary<string, object> ch)
	{
		foreach (Dictionary<string, string> m in _master.rows("Dungeon/MasterDungeon")) {
			uint dungeonId = ServerMaster.toUint(m, "dungeonId");
			if (dungeonId == 0) continue;
			bool open = _master.rows("Dungeon/MasterDungeonRequire").Where(q => ServerMaster.toUint(q, "dungeon_id") == dungeonId && ServerMaster.toUint(q, "require_type") == REQUIRE_LEVEL)
				.All(q => ServerMaster.toUint(q, "require_param0") <= num(ch, "level"));
			Dictionary<string, object> d = characterDungeon(ch, dungeonId, APPEAR_ID);
			d["isOpened"] = open;
			d["isEnabled"] = open && heroEntry(ch, dungeonId);
		}
	}

	// the stand-in's one ranking season, over the same period; every character of every account
	// takes part, with the points the state holds (the real server's scoring is not rebuilt)
	Dictionary<string, object> rankingSeason()
	{
		List<object> rankings = new List<object>();
		List<Dictionary<string, object>> all = _accounts.Values.SelectMany(a => chars(a.player).Cast<Dictionary<string, object>>()).ToList();
		foreach (Dictionary<string, string> m in _master.rows("Ranking/MasterRanking")) {
			uint rankingId = ServerMaster.toUint(m, "rankingId");
			List<Dictionary<string, object>> ordered = all.OrderByDescending(ch => rankingPoint(ch, rankingId)).ThenBy(ch => (string)ch["characterCode"]).ToList();
			List<object> ranks = new List<object>();
			for (int i = 0; i < ordered.Count; ++i) {
				uint point = rankingPoint(ordered[i], rankingId);
				uint rank = (uint)(ordered.FindIndex(ch => rankingPoint(ch, rankingId) == point) + 1);
				ranks.Add(new Dictionary<string, object> {
					{ "rank", rank }, { "displayRank", rank }, { "point", point },
					{ "characterCode", ordered[i]["characterCode"] }, { "characterName", ordered[i]["name"] },
				});
				myRanking(ordered[i], rankingId)["rank"] = rank;
				myRanking(ordered[i], rankingId)["displayRank"] = rank;
				// the rivals are the characters next above and below in the ranking (AbstractCharacter.MyRanking)
				myRanking(ordered[i], rankingId)["upperRivalCode"] = i > 0 ? ordered[i - 1]["characterCode"] : "";
				myRanking(ordered[i], rankingId)["lowerRivalCode"] = i + 1 < ordered.Count ? ordered[i + 1]["characterCode"] : "";
			}
			rankings.Add(new Dictionary<string, object> { { "rankingId", rankingId }, { "ranks", ranks }, { "joined", (uint)ordered.Count } });
		}
		return new Dictionary<string, object> {
			{ "season", currentSeason }, { "startTime", periodStart.ToString(TIME_FORMAT) }, { "endTime", periodEnd.ToString(TIME_FORMAT) },
			{ "fixed", false }, { "rankings", rankings }, { "rankHighests", rankHighests() },
		};
	}

	Dictionary<string, object> myRanking(Dictionary<string, object> ch, uint rankingId)
	{
		if (!ch.ContainsKey("rankings")) ch["rankings"] = new List<object>();
		Dictionary<string, object> r = list(ch, "rankings").Cast<Dictionary<string, object>>().FirstOrDefault(x => num(x, "rankingId") == rankingId);
		if (r == null) list(ch, "rankings").Add(r = new Dictionary<string, object> { { "rankingId", rankingId }, { "point", 0u } });
		return r;
	}

	uint rankingPoint(Dictionary<string, object> ch, uint rankingId)
	{
		return num(myRanking(ch, rankingId), "point");
	}

	DateTime periodStart { get { return _periodStart; } }
	DateTime periodEnd { get { return _periodStart.AddDays(PERIOD_DAYS); } }

	// now, in the client's time
	static DateTime now { get { return DateTime.UtcNow.AddHours(TIME_OFFSET); } }

	// ------------------------------------------------------------
	// characters
	ApiResult addCharacter(Call c)
	{
		List<object> characters = chars(c.account.player);
		if (characters.Count >= CHARACTER_COUNT_MAX) return error(GameServer.ERROR_INVALID_OPERATION, "no free character slot");
		// a character after the first takes the item that adds one (MasterItem.EFFECT_TYPE.ADD_CHARACTER)
		Dictionary<string, object> ticket = items(c).Cast<Dictionary<string, object>>().FirstOrDefault(i => effectType(num(i, "itemId")) == 10 && num(i, "count") > 0);
		if (characters.Count > 0 && ticket == null) return error(GameServer.ERROR_INVALID_OPERATION, "no item that adds a character");
		string name = c.get("name");
		if (string.IsNullOrEmpty(name)) return error(GameServer.ERROR_INVALID_ARGUMENT, "no name");
		uint classId = c.getUint("class_id"), grade = c.getUint("class_grade");
		if (_master.rows("Avatar/MasterClass").Count > 0 && !_master.rows("Avatar/MasterClass").Any(r => ServerMaster.toUint(r, "typeId") == classId && ServerMaster.toUint(r, "grade") == grade)) {
			return error(GameServer.ERROR_INVALID_ARGUMENT, "no such class");
		}
		Dictionary<string, string> level1 = _master.find("Player/MasterLevel", "level", "1");
		uint hp = ServerMaster.toUint(level1, "hp"), luck = ServerMaster.toUint(level1, "luck");
		List<object> decks = new List<object>();
		for (int i = 0; i < DECK_COUNT_MAX; ++i) decks.Add(new Dictionary<string, object> { { "deckId", i }, { "cards", new List<object>() } });
		Dictionary<string, object> ch = new Dictionary<string, object> {
			{ "characterCode", c.account.playerId + "-" + (characters.Count + 1) },
			{ "name", name }, { "level", 1u }, { "exp", 0u }, { "hp", hp }, { "luck", luck }, { "luckMax", luck },
			{ "avatar", new Dictionary<string, object> {
				{ "gender", c.getUint("gender") }, { "mouth", c.getUint("mouth") }, { "face", c.getUint("face") }, { "hair", c.getUint("hair") },
				{ "eye", c.getUint("eye") }, { "personality", c.getUint("personality") }, { "skinColor", c.getUint("skin_color") },
				{ "hairColor", c.getUint("hair_color") }, { "eyeColor", c.getUint("eye_color") }, { "classSeason", 0u }, { "classRank", 0u },
				{ "classId", classId }, { "classGrade", grade }, { "classPattern", 1u }, { "accessories", c.get("accessories") ?? "" },
			} },
			{ "currentDeckId", 0 }, { "decks", decks }, { "classes", new List<object>() }, { "dungeons", new List<object>() },
		};
		addClass(ch, classId, grade, 1);
		characters.Add(ch);
		if (characters.Count > 1) {
			ticket["count"] = num(ticket, "count") - 1;
			if (num(ticket, "count") == 0) items(c).Remove(ticket);
		}
		return sections(c, "player");
	}

	void addClass(Dictionary<string, object> ch, uint classId, uint grade, uint pattern)
	{
		List<object> classes = list(ch, "classes");
		if (classes.Cast<Dictionary<string, object>>().Any(k => num(k, "classId") == classId && num(k, "classGrade") == grade && num(k, "classPattern") == pattern)) return;
		classes.Add(new Dictionary<string, object> { { "classId", classId }, { "classGrade", grade }, { "classPattern", pattern }, { "season", 0u }, { "rank", 0u } });
	}

	// the character the client names in "cccode"
	Dictionary<string, object> current(Call c)
	{
		string code = c.get("cccode");
		return chars(c.account.player).Cast<Dictionary<string, object>>().FirstOrDefault(ch => (string)ch["characterCode"] == code);
	}

	ApiResult changeCurrent(Call c, Action<Dictionary<string, object>> change)
	{
		Dictionary<string, object> ch = current(c);
		if (ch == null) return error(GameServer.ERROR_INVALID_OPERATION, "no character");
		change(ch);
		return sections(c, "player");
	}

	// ------------------------------------------------------------
	// possessions: contentType as Gift.TYPE (EURO, STONE, PRIVILEGE, ITEM, CARD, LOST)
	void give(Call c, uint contentType, uint contentId, uint count)
	{
		Dictionary<string, object> player = c.account.player;
		switch (contentType) {
		case 0: player["money"] = num(player, "money") + count; break;
		case 1: player["stone"] = num(player, "stone") + count; break;
		case 2:
			// a class to choose: it waits in the gift box for gift/receive_privilege
			list(player, "gifts").Add(new Dictionary<string, object> {
				{ "giftId", c.account.nextGiftId++ }, { "received", 0u }, { "contentType", contentType }, { "contentId", contentId },
				{ "count", count }, { "created", now.ToString(TIME_FORMAT) },
			});
			break;
		case 3:
			if (!_master.has("Item/MasterItem", "itemId", contentId)) break;
			Dictionary<string, object> item = items(c).Cast<Dictionary<string, object>>().FirstOrDefault(i => num(i, "itemId") == contentId);
			if (item == null) items(c).Add(item = new Dictionary<string, object> { { "itemId", contentId }, { "count", 0u } });
			item["count"] = num(item, "count") + count;
			break;
		case 4:
			if (cardRow(contentId) == null) break;
			for (uint i = 0; i < count; ++i) cards(c).Add(new Dictionary<string, object> { { "uid", c.account.nextUid++ }, { "cardId", contentId } });
			break;
		case 5:
			if (!_master.has("Lost/MasterLost", "lostId", contentId)) break;
			List<object> losts = list(player, "losts");
			Dictionary<string, object> lost = losts.Cast<Dictionary<string, object>>().FirstOrDefault(l => num(l, "lostId") == contentId);
			if (lost == null) losts.Add(lost = new Dictionary<string, object> { { "lostId", contentId }, { "count", 0u } });
			lost["count"] = num(lost, "count") + count;
			lost["isNew"] = true;
			break;
		}
	}

	// a card's row in whichever of MasterCardDriver's tables of card kinds holds it
	Dictionary<string, string> cardRow(uint cardId)
	{
		foreach (string table in new[] { "Card/MasterCardBase", "Card/MasterCardBattleBase", "Card/MasterCardEnemyBase", "Card/MasterCardFormationBase" }) {
			Dictionary<string, string> row = _master.find(table, "cardId", cardId.ToString());
			if (row != null) return row;
		}
		return null;
	}

	uint effectType(uint itemId)
	{
		return ServerMaster.toUint(_master.find("Item/MasterItem", "itemId", itemId.ToString()), "effectType");
	}

	Dictionary<string, object> findCard(Call c, uint uid)
	{
		return cards(c).Cast<Dictionary<string, object>>().FirstOrDefault(k => num(k, "uid") == uid);
	}

	Dictionary<string, object> findTemp(Call c, string key, string idKey, uint id)
	{
		Dictionary<string, object> ch = current(c);
		if (ch == null || !ch.ContainsKey(key)) return null;
		return list(ch, key).Cast<Dictionary<string, object>>().FirstOrDefault(k => num(k, idKey) == id);
	}

	Dictionary<string, object> findGift(Call c, uint giftId)
	{
		return list(c.account.player, "gifts").Cast<Dictionary<string, object>>().FirstOrDefault(g => num(g, "giftId") == giftId);
	}

	List<object> cards(Call c) { return list(c.account.player, "cards"); }
	List<object> items(Call c) { return list(c.account.player, "items"); }
	uint stone(Call c) { return num(c.account.player, "stone"); }

	static List<object> chars(Dictionary<string, object> player) { return list(player, "characters"); }
	static List<object> list(Dictionary<string, object> d, string key) { return (List<object>)d[key]; }
	static uint num(Dictionary<string, object> d, string key)
	{
		object v;
		return d.TryGetValue(key, out v) && v != null ? Convert.ToUInt32(v) : 0;
	}

	// ------------------------------------------------------------
	static ApiResult ok() { return new ApiResult(); }
	static ApiResult answer(string section, object value) { ApiResult r = ok(); r.body[section] = value; return r; }
	static ApiResult error(uint code, string message) { return new ApiResult { errorCode = code, errorMessage = message, body = null }; }
	static ApiResult badSession() { return error(GameServer.ERROR_SESSION_EXPIRED, "unknown native session"); }

	static string randomText(int length)
	{
		const string CHARS = "abcdefghijklmnopqrstuvwxyz0123456789";
		StringBuilder sb = new StringBuilder(length);
		for (int i = 0; i < length; ++i) sb.Append(CHARS[RandomNumberGenerator.GetInt32(CHARS.Length)]);
		return sb.ToString();
	}

	static int[] randomTable()
	{
		int[] table = Enumerable.Range(0, 32).ToArray();
		for (int i = table.Length - 1; i > 0; --i) {
			int j = RandomNumberGenerator.GetInt32(i + 1);
			int t = table[i]; table[i] = table[j]; table[j] = t;
		}
		return table;
	}
}
