// Part of the game server's stand-in (see GameServer.cs): the dungeon's paths. A character's play
// (its "dungeonPlay") and the state of the floor it plays (its dungeon's "floors": each point's event
// and event values as data/server's floor tables lay them out, used up as the requests use them) are
// kept in the shape the client reads (DungeonPlay, CharacterDungeon, CharacterDungeonFloor,
// CharacterDungeonPoint). Enemies and treasures are read from the events' values and the masters
// that name them (MasterEnemy, MasterTreasureBox, MasterLevel). The client plays a dungeon by its own
// rules and reports what they changed of hp, exp and luck through the action log's deltas and the
// battle log; a request that reports none leaves them out of its answer, so that the client's own
// values stand. The luck a point gives as the character first comes to it is kept at dungeon/move,
// so that the point's event finds it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public partial class ServerState
{
	// AbstractMasterDungeonEvent.EVENT_ID
	const uint EVENT_NONE = 0;
	const uint EVENT_TREASURE_BOX = 1;
	const uint EVENT_HEAL_AREA = 2;
	const uint EVENT_ENEMY = 3;
	const uint LINK_GOAL = 1;
	const uint EVENT_RANDOM = 7;
	const uint EVENT_SURVEY = 8;
	const uint EVENT_LUCK_UP = 9;
	const uint EVENT_LUCK_DOWN = 10;
	const uint EVENT_CURE = 11;
	const uint EVENT_SHORTEN_RELOAD = 25;
	// the events that NetworkApiDungeonEventCondition reports, each with the condition it gives
	// (AbstractUnit.CONDITION): the traps and seals of DungeonEventDebuff, named after their condition,
	// and the areas of DungeonEventBuff (its EVENT table); the condition's values are the event's
	static readonly Dictionary<uint, uint> CONDITION_EVENTS = new Dictionary<uint, uint> {
		{ 4, 3 }, { 5, 4 }, { 12, 1 }, { 13, 2 }, { 14, 5 }, { 15, 10 }, { 16, 11 }, { 17, 12 }, { 18, 13 }, { 19, 14 }, { 20, 15 },	// WEAK .. CONSTRAINT
		{ 36, 6 }, { 37, 7 }, { 38, 8 }, { 39, 9 },		// LESSER_GOOD_LUCK, BAD_LUCK, CALAMITY, AROUND_HEAVEN
		{ 40, 16 }, { 41, 17 }, { 42, 18 }, { 43, 19 },	// SEAL_ITEM, SEAL_ASSIST, SEAL_RELOAD, SEAL_EXIT
		{ 45, 39 }, { 46, 40 }, { 47, 41 }, { 48, 42 }, { 49, 43 },	// SEAL_ATTR_FIRE .. SEAL_ATTR_WIND
		{ 22, 27 }, { 26, 28 }, { 27, 22 }, { 28, 23 }, { 29, 24 }, { 30, 25 }, { 31, 26 }, { 32, 20 }, { 33, 21 }, { 34, 29 }, { 35, 30 },	// HEAL_HP_TURN .. DOWN_DAMAGE
	};
	static readonly uint[] LUCK_UP_VALUE = { 2, 4, 8, 15 };	// DungeonPoint.LUCK_UP_VALUE, by the point's level
	const uint ATTR_FORCE_OPEN = 1;	// DungeonPointAttr.TYPE.FORCE_OPEN's bit
	static readonly uint[] CARD_TYPES = { 0, 1, 2, 3, 4 };	// MasterCard.TYPE: MOVE, SOLO, COOP, BATTLE, FORMATION
	const int ENEMY_APPEAR_ID = 40;	// DungeonPoint.ENEMY_PARAM_ID.APPEAR_ID
	const int ENEMY_LEVEL = 39;		// DungeonPoint.ENEMY_PARAM_ID.LEVEL
	// an enemy's drop: rank S to C, each type, id and count from value 2 on, at the luck DungeonEventEnemy asks
	static readonly uint[] ENEMY_DROP_LUCK = { 120, 70, 30, 0 };
	const int ENEMY_DROP_START = 2;
	// a treasure box: its MasterTreasureBox type in value 0, then rank S to C, each type, id and count
	const int BOX_DROP_START = 1;
	static readonly string[] RANK_LUCK = { "sRankLuck", "aRankLuck", "bRankLuck", "cRankLuck" };
	// Treasure.TYPE
	const uint TREASURE_CARD = 0, TREASURE_ITEM = 1, TREASURE_LOST_SERIES = 2, TREASURE_LOST_ENEMY = 3, TREASURE_MONEY = 4, TREASURE_STONE = 5;

	void addDungeonHandlers(Dictionary<string, Func<Call, ApiResult>> h)
	{
		const string API = "app/api/";
		h[API + "dungeon/entry"] = entry;
		h[API + "dungeon/entry_from_invite"] = c => {
			Dictionary<string, object> host = findInvite(c.get("invite_code"));
			Dictionary<string, object> ch = current(c);
			if (host == null) return error(104, "invalid invite code");
			if (ch == null) return error(GameServer.ERROR_INVALID_OPERATION, "no character");
			// the host's dungeon and floor, from the floor's start
			Dictionary<string, object> play = new Dictionary<string, object>(dungeonPlay(host));
			play["inviteCharacterCode"] = host["characterCode"];
			ch["dungeonPlay"] = play;
			ch["dungeonInviteCharacterCode"] = host["characterCode"];
			enterFloor(ch, play, num(play, "floorId"));
			clearTemps(ch);
			return sections(c, "player", "dungeon");
		};
		h[API + "dungeon/get_invite_detail"] = c => {
			Dictionary<string, object> host = findInvite(c.get("invite_code"));
			if (host == null) return error(104, "invalid invite code");
			Dictionary<string, object> ch = current(c);
			if (ch != null) ch["dungeonInviteCharacterCode"] = host["characterCode"];
			ApiResult r = sections(c, "player");
			Account owner = _accounts.Values.First(a => chars(a.player).Contains(host));
			if (owner != c.account) ((List<object>)r.body["player"]).Add(realPlayer(owner));
			return r;
		};
		// the next floor, from the floor's exit, where the floor's requirements hold
		h[API + "dungeon/entry_next_floor"] = c => inDungeon(c, (ch, play) => {
			uint dungeonId = num(play, "dungeonId"), next = num(play, "floorId") + 1;
			// the floor's goal: a goal link (DungeonLink.TYPE.GOAL) at the point where the character stands
			uint here = num(play, "pointId");
			if (!floorRows("DungeonFloorLinks", dungeonId, num(play, "floorId")).Any(l => num(l, "linkType") == LINK_GOAL && (num(l, "point1") == here || num(l, "point2") == here))) return error(GameServer.ERROR_INVALID_OPERATION, "not on the floor's goal");
			uint floorCount = ServerMaster.toUint(_master.find("Dungeon/MasterDungeon", "dungeonId", dungeonId.ToString()), "floorCount");
			if (next > floorCount || floorRows("DungeonFloorPoints", dungeonId, next).Count == 0) return error(102, "no next floor");	// DUNGEON_ENDED
			if (!floorOpen(ch, dungeonId, next)) return error(110, "floor requirements not met");	// DUNGEON_REQUIRE_FAILED
			enterFloor(ch, play, next);
			return dungeonAnswer(c, false);
		});
		// the route walked: each point on the floor, the last one where the character stands
		h[API + "dungeon/move"] = c => inDungeon(c, (ch, play) => {
			List<uint> points = c.getUints("point_ids");
			if (points.Count == 0 || points.Any(p => floorPoint(ch, play, p) == null)) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such point");
			// GameMainPlayer.onMovePoint: a point not opened yet is opened (to.forceOpen(), kept in its
			// attr) and gives its luck as the character arrives (DungeonPoint.luckUpValue by the point's
			// level, up to luckMax as PlayerCharacter.addLuck); the action log reports it later in its
			// luck, counted from before the move
			foreach (uint p in points.Distinct()) {
				Dictionary<string, object> point = floorPoint(ch, play, p);
				if ((num(point, "attr") & ATTR_FORCE_OPEN) != 0) continue;
				point["attr"] = num(point, "attr") | ATTR_FORCE_OPEN;
				uint level = num(floorRows("DungeonFloorPoints", num(play, "dungeonId"), num(play, "floorId")).First(r => num(r, "pointId") == p), "level");
				uint luck = Math.Max(num(ch, "luck"), Math.Min(num(ch, "luckMax"), num(ch, "luck") + (level < LUCK_UP_VALUE.Length ? LUCK_UP_VALUE[level] : LUCK_UP_VALUE[0])));
				play["arrivalLuck"] = num(play, "arrivalLuck") + luck - num(ch, "luck");
				ch["luck"] = luck;
			}
			play["pointId"] = points[points.Count - 1];
			return dungeonAnswer(c, false);
		});
		h[API + "dungeon/turn_start"] = c => inDungeon(c, (ch, play) => {
			play["turn"] = num(play, "turn") + 1;
			missionTurn(ch, play);
			if (c.get("is_start_escape") == "True") ch["dungeonEscape"] = new Dictionary<string, object> { { "flg", true }, { "turn", num(play, "turn") } };
			// no card of any type is used in the new turn yet (PlayerDungeonPlay "cardUseCounts"); the client counts its uses within the turn
			return dungeonAnswer(c, false, copy => copy["cardUseCounts"] = CARD_TYPES.Select(t => (object)new Dictionary<string, object> { { "cardType", t }, { "turn", 0u } }).ToList());
		});
		h[API + "dungeon/turn_end"] = c => inDungeon(c, (ch, play) => dungeonAnswer(c, false));
		h[API + "dungeon/keep_alive"] = c => inDungeon(c, (ch, play) => ok());
		h[API + "dungeon/update_status"] = c => inDungeon(c, (ch, play) => { updateStatus(c, ch, play); return dungeonAnswer(c, true); });
		h[API + "dungeon/create_action_log"] = c => inDungeon(c, (ch, play) => {
			updateStatus(c, ch, play);
			addActionLog(c, ch, play);
			// the points the client opened stay open on the character's floor (CharacterDungeonPoint.isForceOpen)
			foreach (Dictionary<string, object> point in c.getUints("opened_point_ids").Select(p => floorPoint(ch, play, p)).Where(p => p != null)) point["attr"] = num(point, "attr") | ATTR_FORCE_OPEN;
			return dungeonAnswer(c, true);
		});
		h[API + "dungeon/reflect_action_log"] = c => inDungeon(c, (ch, play) => {
			// the logs of the others that this character has replayed go from what it is sent
			List<object> reflected = listOf(ch, "reflectedActionLogIds");
			foreach (uint id in c.getUints("ids")) if (!reflected.Contains(id)) reflected.Add(id);
			return dungeonAnswer(c, false);
		});
		h[API + "dungeon/set_request"] = c => inDungeon(c, (ch, play) => { ch["dungeonRequest"] = new Dictionary<string, object> { { "type", c.getUint("type") } }; return dungeonAnswer(c, false); });
		h[API + "dungeon/clear_request"] = c => inDungeon(c, (ch, play) => { ch["dungeonRequest"] = new Dictionary<string, object> { { "type", 0u } }; return dungeonAnswer(c, false); });

		// --- the points' events ---
		h[API + "dungeon/update_treasure_box"] = c => atEvent(c, EVENT_TREASURE_BOX, (ch, play, point) => dungeonAnswer(c, false));
		h[API + "dungeon/event_treasure_box"] = c => atEvent(c, EVENT_TREASURE_BOX, (ch, play, point) => {
			// the chosen one of the box's treasures, in the order of the box's dialog (by rank)
			List<Dictionary<string, object>> treasures = boxTreasures(point);
			int selected = c.getInt("selected");
			if (selected < 0 || selected >= treasures.Count) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such treasure");
			Dictionary<string, object> t = treasures[selected];
			if (num(ch, "luck") < num(t, "sub_luck")) return error(GameServer.ERROR_INVALID_OPERATION, "not enough luck");
			giveTemp(ch, num(t, "treasure_type"), num(t, "treasure_id"), num(t, "count"));
			point["eventEnabled"] = false;
			return dungeonAnswer(c, false);
		});
		h[API + "dungeon/event_locked_treasure_box_force_open"] = c => atEvent(c, EVENT_TREASURE_BOX, (ch, play, point) => dungeonAnswer(c, false));
		foreach (KeyValuePair<string, uint> e in new Dictionary<string, uint> {
			{ "event_heal_area", EVENT_HEAL_AREA }, { "event_luck_up_area", EVENT_LUCK_UP }, { "event_luck_down_area", EVENT_LUCK_DOWN },
			{ "event_cure", EVENT_CURE }, { "event_shorten_reload", EVENT_SHORTEN_RELOAD }, { "event_random", EVENT_RANDOM },
		}) {
			// the event is used; what it did to the character comes with the action log
			h[API + "dungeon/" + e.Key] = c => atEvent(c, e.Value, (ch, play, point) => { point["eventEnabled"] = false; return dungeonAnswer(c, false); });
		}
		h[API + "dungeon/event_survey"] = c => atEvent(c, EVENT_SURVEY, (ch, play, point) => { point["eventEnabled"] = false; return dungeonAnswer(c, false); });
		foreach (string path in new[] { "event_condition", "event_buff_area", "event_debuff_trap" }) {
			h[API + "dungeon/" + path] = c => atEvent(c, 0, (ch, play, point) => {
				uint condition;
				if (!CONDITION_EVENTS.TryGetValue(num(point, "eventId"), out condition)) return error(GameServer.ERROR_INVALID_ARGUMENT, "no condition event there");
				// the condition the event gives (AbstractUnit "enabledConditions"); the client keeps its turns
				Dictionary<string, object> given = new Dictionary<string, object> { { "type", condition }, { "values", string.Join(",", eventValues(point)) } };
				point["eventEnabled"] = false;
				return dungeonAnswer(c, false, copy => copy["enabledConditions"] = new List<object> { given });
			});
		}

		// --- battles ---
		h[API + "dungeon/battle_start"] = c => inDungeon(c, (ch, play) => enemyPoint(ch, play, c.getUint("appear_id")) == null
			? error(GameServer.ERROR_INVALID_ARGUMENT, "no such enemy") : dungeonAnswer(c, false));
		h[API + "dungeon/kill_enemy"] = c => inDungeon(c, (ch, play) => {
			Dictionary<string, object> point = enemyPoint(ch, play, c.getUint("appear_id"));
			if (point == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such enemy");
			Dictionary<string, object> log = battleLog(c.get("battle_log"));
			if (log == null) return error(109, "invalid battle log");	// INVALID_BATTLE_LOG
			List<uint> values = eventValues(point);
			Dictionary<string, string> enemy = _master.find("Enemy/MasterEnemy", "enemyId", values[0].ToString());
			uint level = Math.Max(1u, values.Count > ENEMY_LEVEL ? values[ENEMY_LEVEL] : 1u);
			// EnemyBattle.getFixExp/getFixMoney/getFixLuck: the enemy's value at its level, by the battle's ratio
			uint exp = fix(grow(enemy, "exp", level), log, "Exp"), money = fix(grow(enemy, "money", level), log, "Money");
			uint luck = fix(ServerMaster.toUint(enemy, "luck"), log, "Luck");
			ch["hp"] = logValue(log, "playerHp", num(ch, "hp"));
			setExp(ch, num(ch, "exp") + exp);
			ch["luck"] = Math.Max(num(ch, "luck"), Math.Min(num(ch, "luckMax"), num(ch, "luck") + luck));	// PlayerCharacter.addLuck stops at luckMax
			ch["tempMoney"] = num(ch, "tempMoney") + money;
			int selected = c.getInt("selected");
			List<Dictionary<string, object>> drops = treasures(values, ENEMY_DROP_START, i => ENEMY_DROP_LUCK[i]);
			if (selected >= 0 && selected < drops.Count && logFlag(log, "gettableItem")) {
				giveTemp(ch, num(drops[selected], "treasure_type"), num(drops[selected], "treasure_id"), num(drops[selected], "count"));
			}
			useItems(c, ch, c.get("item_ids"));
			spendLog(c, ch, c.get("battle_log"));
			clearEvent(point);
			missionDefeat(ch, play);
			return dungeonAnswer(c, true);
		});
		h[API + "dungeon/escape_battle"] = c => inDungeon(c, (ch, play) => {
			Dictionary<string, object> point = enemyPoint(ch, play, c.getUint("appear_id"));
			Dictionary<string, object> log = battleLog(c.get("battle_log"));
			if (point == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such enemy");
			if (log == null) return error(109, "invalid battle log");
			ch["hp"] = logValue(log, "playerHp", num(ch, "hp"));
			spendLog(c, ch, c.get("battle_log"));
			// an enemy that ran away leaves its point (BattleScene.entryEnemyEscape); one the player ran from stays
			if (logValue(log, "enemyHp", 1) == 0) clearEvent(point);
			return dungeonAnswer(c, true);
		});
		h[API + "dungeon/give_up_battle"] = c => inDungeon(c, (ch, play) => {
			if (enemyPoint(ch, play, c.getUint("appear_id")) == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such enemy");
			spendLog(c, ch, c.get("battle_log"));
			return leaveDungeon(c, false);
		});

		// --- the floor's end ---
		h[API + "dungeon/get_result"] = c => inDungeon(c, (ch, play) => {
			// the character's ranking points as they stand: the stand-in keeps no scoring of its own
			List<object> points = _master.rows("Ranking/MasterRanking").Select(m => ServerMaster.toUint(m, "rankingId"))
				.Select(id => (object)new Dictionary<string, object> { { "rankingId", id }, { "current", rankingPoint(ch, id) }, { "point", 0u } }).ToList();
			ch["dungeonResult"] = new Dictionary<string, object> { { "rankingPoints", points } };
			return dungeonAnswer(c, false);
		});
		h[API + "dungeon/finish"] = c => leaveDungeon(c, true);
		h[API + "dungeon/escape"] = c => leaveDungeon(c, true);
		h[API + "dungeon/give_up"] = c => leaveDungeon(c, false);

		// --- others' moves, missions ---
		foreach (string path in new[] { "share_point", "limit_open_point", "create_replys", "receive_replys", "eliminate" }) {
			// what these change is kept by the real server's co-op and mission rules: they answer the play as it stands
			h[API + "dungeon/" + path] = c => inDungeon(c, (ch, play) => dungeonAnswer(c, false));
		}
		addMissionHandlers(h);
		h[API + "dungeon/receive_heritage"] = receiveHeritage;
		h[API + "enemy/floor_skill_warp_player"] = c => inDungeon(c, (ch, play) => {
			if (floorPoint(ch, play, c.getUint("point_id")) == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such point");
			play["pointId"] = c.getUint("point_id");
			return dungeonAnswer(c, false);
		});
		foreach (string path in new[] { "enemy/floor_skill_buff", "enemy/floor_skill_set_event" }) {
			h[API + path] = c => inDungeon(c, (ch, play) => dungeonAnswer(c, false));
		}
		// the audience's answer to the hero dungeon's open question: one of its choices, once
		h[API + "hero_dungeon/public_viewing_update"] = c => inDungeon(c, (ch, play) => {
			if (c.get("question_no") == null) return dungeonAnswer(c, false);
			uint uid = c.getUint("question_no"), choice = c.getUint("choice_no");
			Dictionary<string, string> q = _server.rows("HeroQuestions").FirstOrDefault(r => ServerMaster.toUint(r, "uid") == uid && ServerMaster.toUint(r, "dungeonId") == num(play, "dungeonId") && r["closed"] != "1");
			if (q == null || choice == 0 || choice > choices(q).Count) return error(GameServer.ERROR_INVALID_ARGUMENT, "no such open question or choice");
			Dictionary<string, object> votes = dictOf(ch, "heroVotes");
			if (votes.ContainsKey(uid.ToString())) return error(GameServer.ERROR_INVALID_OPERATION, "answered already");
			votes[uid.ToString()] = choice;
			return dungeonAnswer(c, false);
		});
		h[API + "hero_dungeon/public_viewing_entry"] = c => heroDungeon(c.getUint("dungeon_id")) != null
			? sections(c, "player", "dungeon") : error(108, "no hero dungeon");
		h[API + "hero_dungeon/public_viewing_exit"] = c => leaveDungeon(c, false);
		h[API + "hero_dungeon/finish"] = c => leaveDungeon(c, false);
	}

	// dungeon/entry: a dungeon open to the character, on its first floor, a floor it reached before
	// (continueFloorId), or back on the floor it plays (a dungeon left open)
	ApiResult entry(Call c)
	{
		Dictionary<string, object> ch = current(c);
		uint dungeonId = c.getUint("dungeon_id"), floorId = c.getUint("floor_id");
		if (ch == null) return error(GameServer.ERROR_INVALID_OPERATION, "no character");
		if (!_master.has("Dungeon/MasterDungeon", "dungeonId", dungeonId)) return error(101, "no such dungeon");	// DUNGEON_CLOSED
		uint appearId = c.getUint("dungeon_appear_id");
		if (appearId != APPEAR_ID) return error(103, "dungeon updated");	// DUNGEON_UPDATED
		openDungeons(ch);
		Dictionary<string, object> cd = characterDungeon(ch, dungeonId, appearId);
		if (heroDungeon(dungeonId) != null) {
			// a hero dungeon that the character comes to: its heroes play it, its audience watches
			cd["isOpened"] = true;
			cd["isEnabled"] = heroEntry(ch, dungeonId);
		}
		if (!(bool)cd["isOpened"]) return error(110, "dungeon requirements not met");	// DUNGEON_REQUIRE_FAILED
		Dictionary<string, object> play = dungeonPlay(ch);
		bool playing = play != null && num(play, "dungeonId") == dungeonId && num(play, "floorId") == floorId;
		if (!playing && floorId != 1 && floorId > num(cd, "continueFloorId")) return error(GameServer.ERROR_INVALID_ARGUMENT, "floor not reached");
		if (floorRows("DungeonFloorPoints", dungeonId, floorId).Count == 0 || !floorOpen(ch, dungeonId, floorId)) return error(110, "floor requirements not met");
		cd["isAccepted"] = true;
		if (playing) return sections(c, "player", "dungeon");
		// the character's own group, which those invited join: the client takes the group's logs of any other character for a partner's
		ch["dungeonPlay"] = play = new Dictionary<string, object> {
			{ "dungeonId", dungeonId }, { "floorId", floorId }, { "pointId", 0u }, { "appearId", appearId },
			{ "groupId", c.account.playerId * CHARACTER_COUNT_MAX + (uint)chars(c.account.player).IndexOf(ch) }, { "inviteCode", c.account.inviteCode + "-" + dungeonId }, { "inviteCharacterCode", "" },
		};
		ch.Remove("dungeonEscape");
		ch["reflectedActionLogIds"] = new List<object>();
		clearTemps(ch);
		enterFloor(ch, play, floorId);
		// the dungeon's lost series (MasterDungeon seriesIds), which its information lists, are the player's to collect
		foreach (string id in _master.find("Dungeon/MasterDungeon", "dungeonId", dungeonId.ToString())["seriesIds"].Split('$')) {
			List<object> serieses = list(c.account.player, "serieses");
			if (id == "0" || serieses.Cast<Dictionary<string, object>>().Any(e => num(e, "seriesId").ToString() == id)) continue;
			serieses.Add(new Dictionary<string, object> { { "seriesId", uint.Parse(id) }, { "completed", false }, { "isCompleteViewed", false }, { "isNew", true } });
		}
		return sections(c, "player", "dungeon");
	}

	// a floor's requirements (MasterDungeonFloorRequire) of the kind the stand-in keeps: the level
	bool floorOpen(Dictionary<string, object> ch, uint dungeonId, uint floorId)
	{
		return _master.rows("Dungeon/MasterDungeonFloorRequire")
			.Where(q => ServerMaster.toUint(q, "dungeon_id") == dungeonId && ServerMaster.toUint(q, "floor_id") == floorId && ServerMaster.toUint(q, "require_type") == REQUIRE_LEVEL)
			.All(q => ServerMaster.toUint(q, "require_param0") <= num(ch, "level"));
	}

	void enterFloor(Dictionary<string, object> ch, Dictionary<string, object> play, uint floorId)
	{
		play["floorId"] = floorId;
		// where the floor starts (data/server DungeonFloorStarts)
		play["pointId"] = ServerMaster.toUint(_server.rows("DungeonFloorStarts").FirstOrDefault(r => ServerMaster.toUint(r, "dungeonId") == num(play, "dungeonId") && ServerMaster.toUint(r, "floorId") == floorId), "pointId");
		Dictionary<string, object> cd = characterDungeon(ch, num(play, "dungeonId"), num(play, "appearId"));
		cd["floors"] = new List<object> { newFloor(num(play, "dungeonId"), floorId) };
		cd["continueFloorId"] = Math.Max(num(cd, "continueFloorId"), floorId);
	}

	// the character's state of a floor: each point's event as the floor table places it
	Dictionary<string, object> newFloor(uint dungeonId, uint floorId)
	{
		List<object> points = new List<object>();
		foreach (Dictionary<string, object> row in floorRows("DungeonFloorPoints", dungeonId, floorId)) {
			Dictionary<string, object> point = new Dictionary<string, object> {
				{ "pointId", row["pointId"] }, { "attr", row.ContainsKey("attr") ? row["attr"] : 0u }, { "eventId", row["eventId"] },
				{ "eventValues", row["value"] }, { "eventEnabled", true },
			};
			uint condition;
			if (CONDITION_EVENTS.TryGetValue(num(point, "eventId"), out condition)) {
				point["eventParam"] = JsonSerializer.Serialize(new Dictionary<string, object> { { "condition", condition }, { "values", eventValues(point) } });
			}
			if (num(point, "eventId") == EVENT_TREASURE_BOX) {
				Dictionary<string, string> box = _master.find("TreasureBox/MasterTreasureBox", "type", eventValues(point).DefaultIfEmpty(0u).First().ToString());
				List<uint> values = eventValues(point);
				point["eventParam"] = JsonSerializer.Serialize(new Dictionary<string, object> {
					{ "treasures", treasures(values, BOX_DROP_START, i => ServerMaster.toUint(box, RANK_LUCK[i])) },
				});
			}
			points.Add(point);
		}
		return new Dictionary<string, object> { { "floorId", floorId }, { "points", points }, { "enemys", new List<object>() }, { "characters", new List<object>() } };
	}

	// the treasures that values name from start on (rank S to C, each type, id and count), sorted by
	// rank as the treasure dialogs list them; an empty slot (id or count 0) is none
	static List<Dictionary<string, object>> treasures(List<uint> values, int start, Func<int, uint> luck)
	{
		List<Dictionary<string, object>> ret = new List<Dictionary<string, object>>();
		for (int rank = 0; rank < 4; ++rank) {
			int at = start + rank * 3;
			if (values.Count < at + 3) break;
			uint type = values[at], id = values[at + 1], count = values[at + 2];
			if (count == 0 || (id == 0 && type != TREASURE_MONEY && type != TREASURE_STONE)) continue;
			ret.Add(new Dictionary<string, object> { { "rank", (uint)rank }, { "treasure_type", type }, { "treasure_id", id }, { "count", count }, { "sub_luck", luck(rank) } });
		}
		return ret;
	}

	List<Dictionary<string, object>> boxTreasures(Dictionary<string, object> point)
	{
		object param;
		if (!point.TryGetValue("eventParam", out param)) return new List<Dictionary<string, object>>();
		List<Dictionary<string, object>> ret = new List<Dictionary<string, object>>();
		foreach (JsonElement t in JsonDocument.Parse((string)param).RootElement.GetProperty("treasures").EnumerateArray()) {
			ret.Add(t.EnumerateObject().ToDictionary(p => p.Name, p => (object)p.Value.GetUInt32()));
		}
		return ret;
	}

	Dictionary<string, object> playFloor(Dictionary<string, object> ch, Dictionary<string, object> play)
	{
		object floors;
		Dictionary<string, object> cd = characterDungeon(ch, num(play, "dungeonId"), num(play, "appearId"));
		if (!cd.TryGetValue("floors", out floors)) return null;
		return ((List<object>)floors).Cast<Dictionary<string, object>>().FirstOrDefault(f => num(f, "floorId") == num(play, "floorId"));
	}

	Dictionary<string, object> floorPoint(Dictionary<string, object> ch, Dictionary<string, object> play, uint pointId)
	{
		Dictionary<string, object> floor = playFloor(ch, play);
		return floor == null ? null : list(floor, "points").Cast<Dictionary<string, object>>().FirstOrDefault(p => num(p, "pointId") == pointId);
	}

	// the point of the floor where the enemy of that appearance stands
	Dictionary<string, object> enemyPoint(Dictionary<string, object> ch, Dictionary<string, object> play, uint appearId)
	{
		Dictionary<string, object> floor = playFloor(ch, play);
		if (floor == null || appearId == 0) return null;
		return list(floor, "points").Cast<Dictionary<string, object>>().FirstOrDefault(p => num(p, "eventId") == EVENT_ENEMY
			&& eventValues(p).Count > ENEMY_APPEAR_ID && eventValues(p)[ENEMY_APPEAR_ID] == appearId);
	}

	static List<uint> eventValues(Dictionary<string, object> point)
	{
		object v;
		return point.TryGetValue("eventValues", out v) ? ((List<object>)v).Select(x => Convert.ToUInt32(x)).ToList() : new List<uint>();
	}

	static void clearEvent(Dictionary<string, object> point)
	{
		point["eventId"] = EVENT_NONE;
		point["eventValues"] = new List<object>();
		point.Remove("eventParam");
	}

	// an event request: the point is on the floor and holds an event of that kind (any event for 0)
	// that has not been used
	ApiResult atEvent(Call c, uint eventId, Func<Dictionary<string, object>, Dictionary<string, object>, Dictionary<string, object>, ApiResult> action)
	{
		return inDungeon(c, (ch, play) => {
			Dictionary<string, object> point = floorPoint(ch, play, c.getUint("point_id"));
			if (point == null || num(point, "eventId") == EVENT_NONE || (eventId != 0 && num(point, "eventId") != eventId)) {
				return error(GameServer.ERROR_INVALID_ARGUMENT, "no such event there");
			}
			object enabled;
			if (point.TryGetValue("eventEnabled", out enabled) && !(bool)enabled) return error(GameServer.ERROR_INVALID_OPERATION, "event used");
			return action(ch, play, point);
		});
	}

	// the battle log (BattleLog.serializeToJson): a list of entries, each holding what changed
	static Dictionary<string, object> battleLog(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try {
			JsonElement root = JsonDocument.Parse(json).RootElement;
			if (root.ValueKind != JsonValueKind.Array) return null;
			// the last value of each key is where the battle ended
			Dictionary<string, object> last = new Dictionary<string, object>();
			foreach (JsonElement entry in root.EnumerateArray()) {
				if (entry.ValueKind != JsonValueKind.Object) return null;
				foreach (JsonProperty p in entry.EnumerateObject()) {
					if (p.Value.ValueKind == JsonValueKind.Number) last[p.Name] = p.Value.GetDouble();
					else if (p.Value.ValueKind == JsonValueKind.True || p.Value.ValueKind == JsonValueKind.False) last[p.Name] = p.Value.GetBoolean();
				}
			}
			return last;
		} catch (JsonException) {
			return null;
		}
	}

	static uint logValue(Dictionary<string, object> log, string key, uint otherwise)
	{
		object v;
		return log.TryGetValue(key, out v) && v is double ? (uint)(double)v : otherwise;
	}

	static bool logFlag(Dictionary<string, object> log, string key)
	{
		object v;
		return !log.TryGetValue(key, out v) || !(v is bool) || (bool)v;
	}

	// a battle's gain of exp, money or luck: nothing where the battle made it ungettable, else the
	// ratio (percent, 100 unless the battle changed it) of the enemy's value
	static uint fix(uint value, Dictionary<string, object> log, string kind)
	{
		if (!logFlag(log, "gettable" + kind)) return 0;
		object ratio;
		double r = log.TryGetValue(kind.ToLowerInvariant() + "GetRatio", out ratio) && ratio is double ? (double)ratio : 100.0;
		return (uint)(value * (r / 100.0));
	}

	// Enemy.calcLvGrowthUInt: the base value and its growth for each level above 1
	static uint grow(Dictionary<string, string> enemy, string what, uint level)
	{
		return ServerMaster.toUint(enemy, what + "Base") + (level - 1) * ServerMaster.toUint(enemy, what + "Growth");
	}

	// exp and the level it reaches (MasterLevel: the highest level whose exp it has)
	void setExp(Dictionary<string, object> ch, uint exp)
	{
		ch["exp"] = exp;
		uint level = _master.rows("Player/MasterLevel").Where(r => ServerMaster.toUint(r, "exp") <= exp).Select(r => ServerMaster.toUint(r, "level")).DefaultIfEmpty(1u).Max();
		ch["level"] = Math.Max(num(ch, "level"), level);
	}

	uint hpMax(Dictionary<string, object> ch)
	{
		return ServerMaster.toUint(_master.find("Player/MasterLevel", "level", num(ch, "level").ToString()), "hp", num(ch, "hp"));
	}

	// the items used after a battle (a JSON list of item ids)
	void useItems(Call c, Dictionary<string, object> ch, string json)
	{
		if (string.IsNullOrEmpty(json)) return;
		foreach (JsonElement id in JsonDocument.Parse(json).RootElement.EnumerateArray()) useItem(c, ch, id.GetUInt32());
	}

	// one item used (Player.subItem), the character's dungeon items first
	void useItem(Call c, Dictionary<string, object> ch, uint itemId)
	{
		foreach (List<object> from in new[] { listOf(ch, "tempItems"), items(c) }) {
			Dictionary<string, object> item = from.Cast<Dictionary<string, object>>().FirstOrDefault(i => num(i, "itemId") == itemId && num(i, "count") > 0);
			if (item == null) continue;
			item["count"] = num(item, "count") - 1;
			if (num(item, "count") == 0) from.Remove(item);
			break;
		}
	}

	// what the battle log spent: the items used in the battle (BattleLog.UseItem: itemId, useCount) and
	// the cards found in the dungeon that it played (BattleLog.UseBurstCard: uid; PlayerCharacter.throwCard drops them)
	void spendLog(Call c, Dictionary<string, object> ch, string json)
	{
		if (battleLog(json) == null) return;
		foreach (JsonElement entry in JsonDocument.Parse(json).RootElement.EnumerateArray()) {
			string type = entry.TryGetProperty("logTypeName", out JsonElement t) ? t.GetString() : null;
			if (type == "useItem") {
				for (uint i = 0; i < entry.GetProperty("useCount").GetUInt32(); ++i) useItem(c, ch, entry.GetProperty("itemId").GetUInt32());
			} else if (type == "useBurstCard") {
				uint uid = entry.GetProperty("uid").GetUInt32();
				listOf(ch, "tempCards").RemoveAll(k => num((Dictionary<string, object>)k, "uid") == uid);
			}
		}
	}

	// what is found in a dungeon is the character's until it leaves (Treasure.TYPE)
	void giveTemp(Dictionary<string, object> ch, uint type, uint id, uint count)
	{
		switch (type) {
		case TREASURE_CARD:
			if (cardRow(id) == null) return;
			for (uint i = 0; i < count; ++i) listOf(ch, "tempCards").Add(new Dictionary<string, object> { { "uid", _nextTempUid++ }, { "cardId", id } });
			break;
		case TREASURE_ITEM: addCount(listOf(ch, "tempItems"), "itemId", id, count); break;
		case TREASURE_LOST_SERIES:
		case TREASURE_LOST_ENEMY: addCount(listOf(ch, "tempLosts"), "lostId", id, count); break;
		case TREASURE_MONEY: ch["tempMoney"] = num(ch, "tempMoney") + count; break;
		case TREASURE_STONE: ch["tempStone"] = num(ch, "tempStone") + count; break;
		}
	}

	static void addCount(List<object> entries, string idKey, uint id, uint count)
	{
		Dictionary<string, object> e = entries.Cast<Dictionary<string, object>>().FirstOrDefault(x => num(x, idKey) == id);
		if (e == null) entries.Add(e = new Dictionary<string, object> { { idKey, id }, { "count", 0u } });
		e["count"] = num(e, "count") + count;
	}

	static List<object> listOf(Dictionary<string, object> d, string key)
	{
		object v;
		if (!d.TryGetValue(key, out v) || v == null) d[key] = v = new List<object>();
		return (List<object>)v;
	}

	static Dictionary<string, object> dictOf(Dictionary<string, object> d, string key)
	{
		object v;
		if (!d.TryGetValue(key, out v) || v == null) d[key] = v = new Dictionary<string, object>();
		return (Dictionary<string, object>)v;
	}

	// a dungeon request's answer: the player and the dungeons; the current character's hp, exp and
	// luck only where the request set them, and what else the request gave it (extra)
	ApiResult dungeonAnswer(Call c, bool status, Action<Dictionary<string, object>> extra = null)
	{
		ApiResult r = sections(c, "player", "dungeon");
		Dictionary<string, object> player = new Dictionary<string, object>(c.account.player);
		string code = c.get("cccode");
		player["characters"] = chars(c.account.player).Cast<Dictionary<string, object>>().Select(ch => {
			if ((string)ch["characterCode"] != code) return (object)ch;
			Dictionary<string, object> copy = new Dictionary<string, object>(ch);
			if (!status) {
				copy.Remove("hp");
				copy.Remove("exp");
				copy.Remove("luck");
			}
			if (extra != null) extra(copy);
			return copy;
		}).ToList();
		r.body["player"] = new List<object> { player };
		return r;
	}

	// a card the character may play: one the player holds, one found in the dungeon, or one of the
	// cards every player has (CardFactory.createUniques: the struggle moves 1 and 2 and the
	// formations, whose card id is their uid)
	bool holdsCard(Call c, uint uid)
	{
		return findCard(c, uid) != null || findTemp(c, "tempCards", "uid", uid) != null || uid == 1 || uid == 2
			|| _master.has("Card/MasterCardFormationBase", "cardId", uid);
	}

	// tutorial/sub_hp: a tutorial step's damage, which leaves the character alive (TutorialEventTask,
	// ACTION.SUB_HP); the client takes it off its own hp
	ApiResult subHp(Call c)
	{
		Dictionary<string, object> ch = current(c);
		if (ch == null) return error(GameServer.ERROR_INVALID_OPERATION, "no character");
		uint hp = num(ch, "hp"), value = c.getUint("value");
		ch["hp"] = hp <= value ? Math.Min(hp, 1u) : hp - value;
		return dungeonAnswer(c, false);
	}

	// ------------------------------------------------------------
	// dungeon play
	static Dictionary<string, object> dungeonPlay(Dictionary<string, object> ch)
	{
		object play;
		return ch.TryGetValue("dungeonPlay", out play) ? (Dictionary<string, object>)play : null;
	}

	// the character's dungeon play while it is in a dungeon, else null
	static Dictionary<string, object> playing(Dictionary<string, object> ch)
	{
		Dictionary<string, object> play = dungeonPlay(ch);
		return play == null || num(play, "dungeonId") == 0 ? null : play;
	}

	Dictionary<string, object> characterDungeon(Dictionary<string, object> ch, uint dungeonId, uint appearId)
	{
		List<object> dungeons = list(ch, "dungeons");
		Dictionary<string, object> d = dungeons.Cast<Dictionary<string, object>>().FirstOrDefault(x => num(x, "dungeonId") == dungeonId);
		if (d == null) {
			dungeons.Add(d = new Dictionary<string, object> { { "dungeonId", dungeonId } });
		}
		d["appearId"] = appearId;
		return d;
	}

	ApiResult inDungeon(Call c, Func<Dictionary<string, object>, Dictionary<string, object>, ApiResult> action)
	{
		Dictionary<string, object> ch = current(c);
		Dictionary<string, object> play = ch == null ? null : playing(ch);
		if (play == null) return error(107, "not in a dungeon");	// DUNGEON_SESSION_EXPIRED
		return action(ch, play);
	}

	// what the client's dungeon rules changed (NetworkApiDungeonUpdateStatus): exp, hp and luck as
	// differences from the state before, hp up to the level's, the point where the character stands
	void updateStatus(Call c, Dictionary<string, object> ch, Dictionary<string, object> play)
	{
		if (c.get("exp") != null) setExp(ch, (uint)Math.Max(0L, num(ch, "exp") + (long)c.getInt("exp")));
		if (c.get("hp") != null) ch["hp"] = (uint)Math.Min(hpMax(ch), Math.Max(0L, num(ch, "hp") + (long)c.getInt("hp")));
		// the arrival luck that dungeon/move gave is in the client's luck already
		ch["luck"] = (uint)Math.Max(0L, num(ch, "luck") + (long)c.getInt("luck") - num(play, "arrivalLuck"));
		play["arrivalLuck"] = 0u;
		if (c.get("point_id") != null && floorPoint(ch, play, c.getUint("point_id")) != null) play["pointId"] = c.getUint("point_id");
	}

	// create_action_log: the action goes to the group's log, which the others of the group replay
	// (DungeonGroup "actionLogs"): who, what, the state before and what changed
	void addActionLog(Call c, Dictionary<string, object> ch, Dictionary<string, object> play)
	{
		List<object> logs = groupLogs(num(play, "dungeonId"), num(play, "groupId"));
		Dictionary<string, object> log = new Dictionary<string, object> {
			{ "logId", _nextActionLogId++ }, { "playerId", c.account.playerId }, { "characterCode", ch["characterCode"] },
			{ "type", c.getUint("type") }, { "pointId", num(play, "pointId") },
			{ "snapshot", new Dictionary<string, object> { { "lastActionLogId", num(ch, "lastActionLogId") }, { "exp", num(ch, "exp") }, { "hp", num(ch, "hp") }, { "luck", num(ch, "luck") }, { "pointId", num(play, "pointId") } } },
		};
		foreach (string key in new[] { "exp", "hp", "luck" }) if (c.get(key) != null) log[key] = (long)c.getInt(key);
		if (c.get("option") != null) log["option"] = c.get("option");
		if (c.get("opened_point_ids") != null) log["openedPointIds"] = c.getUints("opened_point_ids").Cast<object>().ToList();
		logs.Add(log);
		ch["lastActionLogId"] = log["logId"];
	}

	List<object> groupLogs(uint dungeonId, uint groupId)
	{
		string key = dungeonId + "-" + groupId;
		List<object> logs;
		if (!_actionLogs.TryGetValue(key, out logs)) _actionLogs[key] = logs = new List<object>();
		return logs;
	}

	Dictionary<string, List<object>> _actionLogs = new Dictionary<string, List<object>>();
	uint _nextActionLogId = 1;
	uint _nextTempUid = 1000000;	// the uids of the cards found in a dungeon, apart from the player's own

	// what a character carries in a dungeon goes with the play
	static void clearTemps(Dictionary<string, object> ch)
	{
		ch["tempCards"] = new List<object>();
		ch["tempItems"] = new List<object>();
		ch["tempLosts"] = new List<object>();
		ch["tempMoney"] = 0u;
		ch["tempStone"] = 0u;
	}

	// finish and escape take out what the character found, as far as the client names it ("id,count,...");
	// giving up leaves it all
	ApiResult leaveDungeon(Call c, bool keep)
	{
		return inDungeon(c, (ch, play) => {
			if (keep) {
				foreach (KeyValuePair<uint, uint> p in pairs(c.get("cards"))) takeOut(c, ch, "tempCards", "cardId", 4, p);
				foreach (KeyValuePair<uint, uint> p in pairs(c.get("items"))) takeOut(c, ch, "tempItems", "itemId", 3, p);
				foreach (KeyValuePair<uint, uint> p in pairs(c.get("losts"))) takeOut(c, ch, "tempLosts", "lostId", 5, p);
				give(c, 0, 0, num(ch, "tempMoney"));
				give(c, 1, 0, num(ch, "tempStone"));
			}
			characterDungeon(ch, num(play, "dungeonId"), num(play, "appearId")).Remove("floors");
			ch["dungeonPlay"] = new Dictionary<string, object> { { "dungeonId", 0u }, { "floorId", 0u }, { "pointId", 0u }, { "appearId", 0u } };
			clearTemps(ch);
			return sections(c, "player");
		});
	}

	// as many of what the client names as the character found (a card kind counts its cards)
	void takeOut(Call c, Dictionary<string, object> ch, string temps, string idKey, uint contentType, KeyValuePair<uint, uint> named)
	{
		List<Dictionary<string, object>> found = listOf(ch, temps).Cast<Dictionary<string, object>>().Where(t => num(t, idKey) == named.Key).ToList();
		uint have = contentType == 4 ? (uint)found.Count : found.Select(t => num(t, "count")).DefaultIfEmpty(0u).First();
		give(c, contentType, named.Key, Math.Min(have, named.Value));
	}

	static List<KeyValuePair<uint, uint>> pairs(string s)
	{
		List<KeyValuePair<uint, uint>> ret = new List<KeyValuePair<uint, uint>>();
		if (string.IsNullOrEmpty(s)) return ret;
		string[] parts = s.Split(',');
		for (int i = 0; i + 1 < parts.Length; i += 2) {
			uint id, count;
			if (uint.TryParse(parts[i], out id) && uint.TryParse(parts[i + 1], out count)) ret.Add(new KeyValuePair<uint, uint>(id, count));
		}
		return ret;
	}

	Dictionary<string, object> findInvite(string inviteCode)
	{
		if (string.IsNullOrEmpty(inviteCode)) return null;
		foreach (Account a in _accounts.Values) {
			foreach (Dictionary<string, object> ch in chars(a.player)) {
				Dictionary<string, object> play = playing(ch);
				if (play != null && (string)play["inviteCode"] == inviteCode) return ch;
			}
		}
		return null;
	}

	// every dungeon of the master, open through the stand-in's one period; the floors of a dungeon that
	// a character of this account plays are sent with it, their points and links as the server's
	// tables lay them out, and the action logs of the groups its characters play in, but those the
	// character has replayed
	List<object> dungeonSection(Call c)
	{
		List<object> dungeons = new List<object>();
		foreach (Dictionary<string, string> m in _master.rows("Dungeon/MasterDungeon")) {
			uint dungeonId = ServerMaster.toUint(m, "dungeonId");
			if (dungeonId == 0 || dungeons.Cast<Dictionary<string, object>>().Any(d => num(d, "dungeonId") == dungeonId)) continue;
			List<object> floors = new List<object>();
			List<object> groups = new List<object>();
			foreach (Dictionary<string, object> ch in chars(c.account.player)) {
				Dictionary<string, object> play = dungeonPlay(ch);
				if (play == null || num(play, "dungeonId") != dungeonId) continue;
				// the dungeon's floors: the one played, and those its goals lead to (Dungeon.getFloor)
				if (floors.Count == 0) {
					foreach (uint floorId in _server.rows("DungeonFloorPoints").Where(r => ServerMaster.toUint(r, "dungeonId") == dungeonId).Select(r => ServerMaster.toUint(r, "floorId")).Distinct()) {
						floors.Add(new Dictionary<string, object> {
							{ "floorId", floorId }, { "timestamp", now.ToString(TIME_FORMAT) }, { "points", floorRows("DungeonFloorPoints", dungeonId, floorId) }, { "links", floorRows("DungeonFloorLinks", dungeonId, floorId) },
						});
					}
				}
				List<object> reflected = listOf(ch, "reflectedActionLogIds");
				groups.Add(new Dictionary<string, object> {
					{ "groupId", play["groupId"] },
					{ "actionLogs", groupLogs(dungeonId, num(play, "groupId")).Where(l => !reflected.Contains(((Dictionary<string, object>)l)["logId"])).ToList() },
					{ "heritages", heritageSection(ch, play) },
				});
			}
			Dictionary<string, object> d = new Dictionary<string, object> {
				{ "dungeonId", dungeonId }, { "appearId", APPEAR_ID }, { "noticeTime", periodStart.ToString(TIME_FORMAT) },
				{ "startTime", periodStart.ToString(TIME_FORMAT) }, { "closeTime", periodEnd.ToString(TIME_FORMAT) }, { "floors", floors }, { "groups", groups },
				{ "missions", missionSection(dungeonId) },
			};
			if (heroDungeon(dungeonId) != null) d["hero"] = heroSection(dungeonId);
			dungeons.Add(d);
		}
		return dungeons;
	}

	// a floor's points or links: each row's cells by column name, whole numbers as numbers, a point's
	// event values ("value", '$'-separated) as a list, the rest as the text the client splits itself
	List<Dictionary<string, object>> floorRows(string table, uint dungeonId, object floorId)
	{
		List<Dictionary<string, object>> ret = new List<Dictionary<string, object>>();
		foreach (Dictionary<string, string> row in _server.rows(table)) {
			if (ServerMaster.toUint(row, "dungeonId") != dungeonId || ServerMaster.toUint(row, "floorId") != Convert.ToUInt32(floorId)) continue;
			Dictionary<string, object> save = new Dictionary<string, object>();
			foreach (KeyValuePair<string, string> cell in row) {
				uint n;
				if (cell.Key == "dungeonId" || cell.Key == "floorId") continue;
				if (cell.Key == "value") save[cell.Key] = cell.Value.Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries).Select(v => (object)uint.Parse(v)).ToList();
				else if (uint.TryParse(cell.Value, out n)) save[cell.Key] = n;
				else save[cell.Key] = cell.Value;
			}
			ret.Add(save);
		}
		return ret;
	}

	// ------------------------------------------------------------
	// hero dungeons: a dungeon that MasterDungeonRequire makes one (HERO_DUNGEON), its event as
	// data/server/HeroDungeons.csv holds it (its uid, the seconds between the audience's updates, the
	// characters entered as its heroes) and its questions to the audience (HeroQuestions.csv: the
	// question, its choices' values, and whether it is closed, when its votes are counted)
	const uint REQUIRE_HERO_DUNGEON = 5;

	Dictionary<string, string> heroDungeon(uint dungeonId)
	{
		if (!_master.rows("Dungeon/MasterDungeonRequire").Any(q => ServerMaster.toUint(q, "dungeon_id") == dungeonId && ServerMaster.toUint(q, "require_type") == REQUIRE_HERO_DUNGEON)) return null;
		return _server.rows("HeroDungeons").FirstOrDefault(r => ServerMaster.toUint(r, "dungeonId") == dungeonId);
	}

	// a character is a hero of the event when HeroDungeons names it, else of its audience
	// (HeroDungeonEntry); a hero dungeon is open to its heroes alone, and watched by its audience
	bool heroEntry(Dictionary<string, object> ch, uint dungeonId)
	{
		Dictionary<string, string> hero = heroDungeon(dungeonId);
		if (hero == null) return true;
		uint uid = ServerMaster.toUint(hero, "uid");
		bool entered = isHero(hero, ch);
		ch["heroDungeonEntry"] = new Dictionary<string, object> { { "uid", uid }, { "entryUid", entered ? uid : 0u }, { "audienceUid", entered ? 0u : uid } };
		// the audience is taken in to watch it (the world map's viewing button)
		if (!entered) characterDungeon(ch, dungeonId, APPEAR_ID)["isAccepted"] = true;
		return entered;
	}

	static bool isHero(Dictionary<string, string> hero, Dictionary<string, object> ch)
	{
		return hero["entrants"].Split('$').Contains((string)ch["characterCode"]);
	}

	static List<uint> choices(Dictionary<string, string> question)
	{
		return question["choices"].Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToList();
	}

	// HeroDungeon: the audience, the open question and the closed ones with their votes counted over
	// every character that answered them
	Dictionary<string, object> heroSection(uint dungeonId)
	{
		Dictionary<string, string> hero = heroDungeon(dungeonId);
		List<Dictionary<string, object>> all = _accounts.Values.SelectMany(a => chars(a.player).Cast<Dictionary<string, object>>()).ToList();
		uint audience = (uint)all.Count(ch => { Dictionary<string, object> play = dungeonPlay(ch); return play != null && num(play, "dungeonId") == dungeonId && !isHero(hero, ch); });
		Dictionary<string, object> section = new Dictionary<string, object> {
			{ "audienceCount", audience }, { "finishFlag", false }, { "updateTime", ServerMaster.toUint(hero, "updateTime") },
		};
		List<object> results = new List<object>();
		foreach (Dictionary<string, string> q in _server.rows("HeroQuestions").Where(r => ServerMaster.toUint(r, "dungeonId") == dungeonId)) {
			uint uid = ServerMaster.toUint(q, "uid");
			List<uint> values = choices(q);
			List<object> choiceList = new List<object>();
			for (int i = 0; i < values.Count; ++i) choiceList.Add(new Dictionary<string, object> { { "index", (uint)(i + 1) }, { "value", values[i] } });
			Dictionary<string, object> question = new Dictionary<string, object> { { "uid", uid }, { "questionId", ServerMaster.toUint(q, "questionId") }, { "displayNo", ServerMaster.toUint(q, "displayNo") }, { "choices", choiceList } };
			if (q["closed"] != "1") {
				section["question"] = question;
				continue;
			}
			List<object> votes = new List<object>();
			for (uint choice = 1; choice <= values.Count; ++choice) {
				uint count = (uint)all.Count(ch => num(dictOf(ch, "heroVotes"), uid.ToString()) == choice);
				votes.Add(new Dictionary<string, object> { { "id", choice }, { "value", count } });
			}
			results.Add(new Dictionary<string, object> { { "uid", uid }, { "question", question }, { "voteValues", votes }, { "characterCodes", new List<object>() } });
		}
		section["questionResults"] = results;
		// the number of the question open (the cockpit's and the question dialog's title), else of the questions run
		section["displayNo"] = section.ContainsKey("question") ? ((Dictionary<string, object>)section["question"])["displayNo"] : (uint)results.Count;
		return section;
	}
}
