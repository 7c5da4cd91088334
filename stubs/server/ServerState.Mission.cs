// Part of the game server's stand-in (see GameServer.cs): a dungeon's missions. data/server/DungeonMissions.csv
// lays out the missions that a dungeon holds (the mission of Mission/MasterMission, its appear id,
// its time from the dungeon's start, and its eliminator's appear id); the rest comes from the master:
// the mission's sub-mission (MasterSubMissionDetail, the mission's first row) and its eliminator
// (MasterMission.eliminatorId, an enemy of Enemy/MasterEliminator). A mission runs until its time is up.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ServerState
{
	const uint MISSION_PROGRESS = 1, MISSION_FAILED = 3;	// AbstractMission.STATE

	List<object> missionSection(uint dungeonId)
	{
		List<object> missions = new List<object>();
		foreach (Dictionary<string, string> row in _server.rows("DungeonMissions").Where(r => ServerMaster.toUint(r, "dungeonId") == dungeonId)) {
			uint missionId = ServerMaster.toUint(row, "missionId");
			Dictionary<string, string> mission = _master.find("Mission/MasterMission", "missionId", row["missionId"]);
			Dictionary<string, string> sub = _master.rows("Mission/MasterSubMissionDetail").FirstOrDefault(r => ServerMaster.toUint(r, "missionId") == missionId);
			if (mission == null || sub == null) continue;
			uint limit = ServerMaster.toUint(row, "limitTime");
			uint status = DateTime.UtcNow < periodStart.AddSeconds(limit) ? MISSION_PROGRESS : MISSION_FAILED;
			Dictionary<string, object> times = new Dictionary<string, object> { { "startTime", periodStart.ToString(TIME_FORMAT) }, { "limitTime", limit }, { "status", status } };
			Dictionary<string, object> subMission = new Dictionary<string, object>(times) { { "subMissionAppearId", ServerMaster.toUint(sub, "subMissionId") }, { "subMissionId", ServerMaster.toUint(sub, "subMissionId") } };
			Dictionary<string, object> eliminator = new Dictionary<string, object> { { "appearId", ServerMaster.toUint(row, "eliminatorAppearId") }, { "enemyId", ServerMaster.toUint(mission, "eliminatorId") }, { "level", 1u } };
			missions.Add(new Dictionary<string, object>(times) {
				{ "missionAppearId", ServerMaster.toUint(row, "missionAppearId") }, { "missionId", missionId },
				{ "subMissions", new List<object> { subMission } }, { "eliminators", new List<object> { eliminator } },
			});
		}
		return missions;
	}
}
