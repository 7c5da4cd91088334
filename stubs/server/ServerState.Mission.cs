// Part of the game server's stand-in (see GameServer.cs): a dungeon's missions. data/server/DungeonMissions.csv
// lays out the missions that a dungeon holds (the mission of Mission/MasterMission, its appear id,
// its time from the dungeon's start, its eliminator's appear id, and the count that its sub-mission
// requires); the rest comes from the master: the mission's sub-mission (MasterSubMissionDetail, the
// mission's first row) and its eliminator (MasterMission.eliminatorId, an enemy of Enemy/MasterEliminator).
// A sub-mission of the DEFEAT kind (MasterSubMission.TYPE "モンスター討伐") counts the enemies that the
// characters defeat (dungeon/kill_enemy) while it runs: it is CLEAR once they reach its required count
// (SubMission currentValue, requireValue), FAILED when its time is up before; one of another kind runs
// until its time is up. With no follow-up (MasterSubMissionDetail successSubMissionId, failedSubMissionId
// 0) the mission ends as its sub-mission does. A character meets the mission that runs while it plays a
// turn of the dungeon (PlayerDungeonPlay "dungeonMission": the mission, its sub-mission, whether the
// character took part by a defeat, and its turns in it, by which MasterMissionRewardDetail.TYPE.TURN
// picks its reward); once that sub-mission has ended, dungeon/exit_mission takes the character out of it,
// and out of a cleared one with that reward found (the treasures of Mission/MasterMissionReward).
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ServerState
{
	const uint MISSION_PROGRESS = 1, MISSION_CLEAR = 2, MISSION_FAILED = 3;	// AbstractMission.STATE
	const uint SUB_MISSION_DEFEAT = 3;	// MasterSubMission.TYPE.DEFEAT
	const uint REWARD_DETAIL_TURN = 0;	// MasterMissionRewardDetail.TYPE.TURN
	const int MISSION_REWARD_SLOTS = 5;	// MasterMissionReward(Detail).MAX_REWARD_COUNT

	void addMissionHandlers(Dictionary<string, Func<Call, ApiResult>> h)
	{
		h["app/api/dungeon/exit_mission"] = c => inDungeon(c, (ch, play) => {
			Dictionary<string, object> met = dictOf(ch, "dungeonMission");
			Dictionary<string, string> row = missionRow(num(met, "dungeonId"), num(met, "missionAppearId"));
			uint status = row == null ? 0 : missionStatus(row);
			if (status != MISSION_CLEAR && status != MISSION_FAILED) return error(GameServer.ERROR_INVALID_OPERATION, "no ended mission met");
			if (status == MISSION_CLEAR) giveMissionReward(ch, row, num(met, "missionRewardValue"));
			ch["dungeonMission"] = new Dictionary<string, object> { { "missionAppearId", 0u }, { "subMissionAppearId", 0u }, { "isEntry", false }, { "missionRewardValue", 0u } };
			return dungeonAnswer(c, false);
		});
	}

	List<object> missionSection(uint dungeonId)
	{
		List<object> missions = new List<object>();
		foreach (Dictionary<string, string> row in _server.rows("DungeonMissions").Where(r => ServerMaster.toUint(r, "dungeonId") == dungeonId)) {
			uint missionId = ServerMaster.toUint(row, "missionId");
			Dictionary<string, string> mission = _master.find("Mission/MasterMission", "missionId", row["missionId"]);
			Dictionary<string, string> sub = subMissionDetail(row);
			if (mission == null || sub == null) continue;
			uint limit = ServerMaster.toUint(row, "limitTime"), status = missionStatus(row);
			Dictionary<string, object> times = new Dictionary<string, object> { { "startTime", periodStart.ToString(TIME_FORMAT) }, { "limitTime", limit }, { "status", status } };
			Dictionary<string, object> subMission = new Dictionary<string, object>(times) {
				{ "subMissionAppearId", ServerMaster.toUint(sub, "subMissionId") }, { "subMissionId", ServerMaster.toUint(sub, "subMissionId") },
				{ "currentValue", (uint)missionTakers(row).Sum(r => (long)num(r, "defeats")) }, { "requireValue", ServerMaster.toUint(row, "requireValue") },
				{ "totalCharacterJoin", (uint)missionTakers(row).Count(r => num(r, "defeats") > 0) },
			};
			Dictionary<string, object> eliminator = new Dictionary<string, object> { { "appearId", ServerMaster.toUint(row, "eliminatorAppearId") }, { "enemyId", ServerMaster.toUint(mission, "eliminatorId") }, { "level", 1u } };
			missions.Add(new Dictionary<string, object>(times) {
				{ "missionAppearId", ServerMaster.toUint(row, "missionAppearId") }, { "missionId", missionId },
				{ "subMissions", new List<object> { subMission } }, { "eliminators", new List<object> { eliminator } },
			});
		}
		return missions;
	}

	// a turn played in the dungeon meets its running mission; a defeat there counts toward a DEFEAT one
	void missionTurn(Dictionary<string, object> ch, Dictionary<string, object> play) { meetMission(ch, play, "turns"); }
	void missionDefeat(Dictionary<string, object> ch, Dictionary<string, object> play) { meetMission(ch, play, "defeats"); }

	void meetMission(Dictionary<string, object> ch, Dictionary<string, object> play, string counter)
	{
		uint dungeonId = num(play, "dungeonId");
		Dictionary<string, string> row = _server.rows("DungeonMissions").FirstOrDefault(r => ServerMaster.toUint(r, "dungeonId") == dungeonId && missionStatus(r) == MISSION_PROGRESS);
		Dictionary<string, string> sub = row == null ? null : subMissionDetail(row);
		if (sub == null) return;
		if (counter == "defeats" && !isDefeat(sub)) return;
		Dictionary<string, object> taken = dictOf(dictOf(ch, "missionValues"), dungeonId + "-" + row["missionAppearId"]);
		taken[counter] = num(taken, counter) + 1;
		ch["dungeonMission"] = new Dictionary<string, object> {
			{ "dungeonId", dungeonId }, { "missionAppearId", ServerMaster.toUint(row, "missionAppearId") }, { "subMissionAppearId", ServerMaster.toUint(sub, "subMissionId") },
			{ "isEntry", num(taken, "defeats") > 0 }, { "missionRewardValue", num(taken, "turns") },
		};
	}

	// a cleared mission's reward, as the clear's reward dialog (MissionClearBonusDialog) shows it to the
	// character: the sub-mission's MasterMissionRewardDetail picks the reward by the character's value,
	// TYPE.TURN by its turns (getTurnPassedRewardId: the slot of the highest threshold reached, else the
	// first of threshold 0); each Treasure of MasterMissionReward up to the first empty slot is found
	void giveMissionReward(Dictionary<string, object> ch, Dictionary<string, string> row, uint value)
	{
		Dictionary<string, string> detail = _master.find("Mission/MasterMissionRewardDetail", "rewardDetailId", subMissionDetail(row)["rewardDetailId"]);
		if (detail == null || ServerMaster.toUint(detail, "rewardDetailType") != REWARD_DETAIL_TURN) return;
		int slot = -1;
		for (int i = 0; i < MISSION_REWARD_SLOTS; ++i) {
			uint threshold = ServerMaster.toUint(detail, "value" + i);
			if (slot < 0 && threshold == 0) slot = i;
			else if (threshold > (slot < 0 ? 0 : ServerMaster.toUint(detail, "value" + slot)) && value >= threshold) slot = i;
		}
		Dictionary<string, string> reward = slot < 0 ? null : _master.find("Mission/MasterMissionReward", "rewardId", ServerMaster.toUint(detail, "rewardId" + slot).ToString());
		for (int i = 0; reward != null && i < MISSION_REWARD_SLOTS; ++i) {
			uint type = ServerMaster.toUint(reward, "rewardType" + i), id = ServerMaster.toUint(reward, "rewardId" + i), count = ServerMaster.toUint(reward, "rewardCount" + i);
			if (type == 0 && id == 0 && count == 0) break;
			giveTemp(ch, type, id, count);
		}
	}

	Dictionary<string, string> missionRow(uint dungeonId, uint missionAppearId)
	{
		return _server.rows("DungeonMissions").FirstOrDefault(r => ServerMaster.toUint(r, "dungeonId") == dungeonId && ServerMaster.toUint(r, "missionAppearId") == missionAppearId);
	}

	Dictionary<string, string> subMissionDetail(Dictionary<string, string> row)
	{
		return _master.rows("Mission/MasterSubMissionDetail").FirstOrDefault(r => r["missionId"] == row["missionId"]);
	}

	// a sub-mission of the DEFEAT kind (MasterSubMission.type)
	bool isDefeat(Dictionary<string, string> sub)
	{
		return ServerMaster.toUint(_master.find("Mission/MasterSubMission", "subMissionId", sub["subMissionId"]), "type") == SUB_MISSION_DEFEAT;
	}

	// what every character of every account took of a mission: its defeats and turns
	List<Dictionary<string, object>> missionTakers(Dictionary<string, string> row)
	{
		string key = row["dungeonId"] + "-" + row["missionAppearId"];
		return _accounts.Values.SelectMany(a => chars(a.player).Cast<Dictionary<string, object>>())
			.Where(ch => ch.ContainsKey("missionValues") && dictOf(ch, "missionValues").ContainsKey(key))
			.Select(ch => dictOf(dictOf(ch, "missionValues"), key)).ToList();
	}

	uint missionStatus(Dictionary<string, string> row)
	{
		Dictionary<string, string> sub = subMissionDetail(row);
		uint require = ServerMaster.toUint(row, "requireValue");
		if (sub != null && isDefeat(sub) && require > 0 && missionTakers(row).Sum(r => (long)num(r, "defeats")) >= require) return MISSION_CLEAR;
		return now < periodStart.AddSeconds(ServerMaster.toUint(row, "limitTime")) ? MISSION_PROGRESS : MISSION_FAILED;
	}
}
