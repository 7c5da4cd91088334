// Part of the game server's stand-in (see GameServer.cs): the others of a character's dungeon group.
// Each answer that hands the player hands, with a character's floor in a dungeon, the characters of
// the other accounts in its group on that floor (CharacterDungeonFloor "characters": where each
// stands, its hp, exp and luck and its last action log) and those accounts (PlayerDriver: the
// characters that GameMain's real players and their action logs are looked up by).
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ServerState
{
	void addCoopHandlers(Dictionary<string, Func<Call, ApiResult>> h)
	{
		addDungeonHandlers(h);
		foreach (string path in h.Keys.ToList()) {
			Func<Call, ApiResult> handler = h[path];
			h[path] = c => {
				ApiResult r = handler(c);
				if (c.session != null && r.body != null && r.body.ContainsKey("player")) addGroupMembers(c, r);
				return r;
			};
		}
	}

	void addGroupMembers(Call c, ApiResult r)
	{
		List<object> players = (List<object>)r.body["player"];
		foreach (Dictionary<string, object> ch in chars(c.account.player)) {
			Dictionary<string, object> play = playing(ch);
			Dictionary<string, object> floor = play == null ? null : playFloor(ch, play);
			if (floor == null) continue;
			List<object> snaps = new List<object>();
			foreach (Account other in _accounts.Values.Where(a => a != c.account)) {
				foreach (Dictionary<string, object> o in chars(other.player)) {
					Dictionary<string, object> op = dungeonPlay(o);
					if (op == null || num(op, "dungeonId") != num(play, "dungeonId") || num(op, "groupId") != num(play, "groupId") || num(op, "floorId") != num(play, "floorId")) continue;
					snaps.Add(new Dictionary<string, object> {
						{ "characterCode", o["characterCode"] }, { "lastActionLogId", num(o, "lastActionLogId") },
						{ "exp", num(o, "exp") }, { "hp", num(o, "hp") }, { "luck", num(o, "luck") }, { "pointId", num(op, "pointId") },
					});
					if (!players.Cast<Dictionary<string, object>>().Any(p => num(p, "playerId") == other.playerId)) players.Add(realPlayer(other));
				}
			}
			floor["characters"] = snaps;
		}
	}
}
