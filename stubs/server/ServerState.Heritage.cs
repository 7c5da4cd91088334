// Part of the game server's stand-in (see GameServer.cs): a dungeon's heritages. data/server/DungeonHeritages.csv
// lays out the heritages left on a dungeon's floors (DungeonGroup "heritages": its id, its point, and its item:
// the treasure's type and id, the name and grade of the character that left it); the group's answer hands
// those of the floor played that the character has not received (its "receivedDungeonHeritageIds", which PlayerDungeonPlay reads),
// and dungeon/receive_heritage (point_id) puts the heritage's item into the character's finds and its id
// among the received ones.
using System.Collections.Generic;
using System.Linq;

public partial class ServerState
{
	List<object> heritageSection(Dictionary<string, object> ch, Dictionary<string, object> play)
	{
		return floorHeritages(ch, play).Select(r => (object)new Dictionary<string, object> {
			{ "heritageId", ServerMaster.toUint(r, "heritageId") }, { "pointId", ServerMaster.toUint(r, "pointId") },
			{ "item", new Dictionary<string, object> {
				{ "treasureType", ServerMaster.toUint(r, "treasureType") }, { "treasureId", ServerMaster.toUint(r, "treasureId") },
				{ "name", r["name"] }, { "grade", ServerMaster.toUint(r, "grade") },
			} },
		}).ToList();
	}

	ApiResult receiveHeritage(Call c)
	{
		return inDungeon(c, (ch, play) => {
			Dictionary<string, string> row = floorHeritages(ch, play).FirstOrDefault(r => ServerMaster.toUint(r, "pointId") == c.getUint("point_id"));
			if (row == null) return error(GameServer.ERROR_INVALID_ARGUMENT, "no heritage on the point");
			giveTemp(ch, ServerMaster.toUint(row, "treasureType"), ServerMaster.toUint(row, "treasureId"), 1);
			listOf(ch, "receivedDungeonHeritageIds").Add(ServerMaster.toUint(row, "heritageId"));
			return dungeonAnswer(c, false);
		});
	}

	// the heritages of the floor played that the character has not received
	IEnumerable<Dictionary<string, string>> floorHeritages(Dictionary<string, object> ch, Dictionary<string, object> play)
	{
		List<object> received = listOf(ch, "receivedDungeonHeritageIds");
		return _server.rows("DungeonHeritages").Where(r => ServerMaster.toUint(r, "dungeonId") == num(play, "dungeonId")
			&& ServerMaster.toUint(r, "floorId") == num(play, "floorId") && !received.Contains(ServerMaster.toUint(r, "heritageId")));
	}
}
