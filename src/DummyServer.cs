/*
 * Builds canned server responses in the nested dictionary-and-list shape the client reads, without
 * contacting any server. createResponseGameMainEntry wraps one floor inside one dungeon under the
 * key "dungeon". createResponseWorldMapEntry builds one player with three characters. Where
 * DataManager's local player has a matching character code, that character's real data is used.
 * Awake, Update and updateRealPlayer have empty bodies.
 */
using System;
using System.Collections.Generic;

public class DummyServer : SingletonBaseWithGameObject<DummyServer>
{
    public DummyServer()
    {
    }

    /// <summary>
    /// Values here are strings, not numbers. Example: dungeonId 1 and floorId 3 give
    /// {"dungeon":[{"dungeonId":"1","floors":[{"floorId":"3","eliminators":[{"appearId":"1","enemyId":"20001","dropId":"100101"}]}]}]};
    /// any other pair leaves out "eliminators".
    /// </summary>
    public Dictionary<string, object> createResponseGameMainEntry(uint dungeonId, uint floorId)
    {
        Dictionary<string, object> response = new Dictionary<string, object>();
        response.Add("floorId", floorId.ToString());
        if (dungeonId == 1 && floorId == 3) {
            List<object> eliminators = new List<Object>();
            Dictionary<string, object> eliminator = new Dictionary<string, object>();
            eliminator.Add("appearId", 1.ToString());
            eliminator.Add("enemyId", 20001u.ToString());
            eliminator.Add("dropId", 100101.ToString());
            eliminators.Add(eliminator);
            response.Add("eliminators", eliminators);
        }
        List<object> floors = new List<object>();
        floors.Add(response);
        Dictionary<string, object> dungeon = new Dictionary<string, object>();
        dungeon.Add("dungeonId", dungeonId.ToString());
        dungeon.Add("floors", floors);
        List<object> dungeons = new List<object>();
        dungeons.Add(dungeon);
        Dictionary<string, object> ret = new Dictionary<string, object>();
        ret.Add("dungeon", dungeons);
        return ret;
    }

    /// <summary>
    /// Unlike the game entry response, ids, flags, level and hp are stored as numbers. Each
    /// character gets its own three-entry dungeon list with ids 1, 2 and uint.MaxValue, all opened
    /// and enabled.
    /// </summary>
    public Dictionary<string, object> createResponseWorldMapEntry()
    {
        List<object> characters = new List<object>();
        for (int i = 0; i < 3; i++) {
            List<object> dungeons = new List<Object>();
            Dictionary<string, object> dungeon = new Dictionary<string, object>();
            dungeon.Add("dungeonId", 1);
            dungeon.Add("isOpened", true);
            dungeon.Add("isEnabled", true);
            dungeons.Add(dungeon);
            dungeon = new Dictionary<string, object>();
            dungeon.Add("dungeonId", 2);
            dungeon.Add("isOpened", true);
            dungeon.Add("isEnabled", true);
            dungeons.Add(dungeon);
            dungeon = new Dictionary<string, object>();
            dungeon.Add("dungeonId", uint.MaxValue);
            dungeon.Add("isOpened", true);
            dungeon.Add("isEnabled", true);
            dungeons.Add(dungeon);

            Dictionary<string, object> character = new Dictionary<string, object>();
            // Looks up the codes "code0", "code1" and "code2" in the local player's data. A found
            // character supplies its real code, name, level and hp; otherwise placeholder values
            // with level 1 and hp 100 are used.
            AbstractCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().findCharacterByCode("code" + i);
            if (chara == null) {
                character.Add("characterCode", "code" + i);
                character.Add("name", "OMEGA-Chan" + i);
                character.Add("level", 1);
                character.Add("hp", 100);
            } else {
                character.Add("characterCode", chara.characterCode);
                character.Add("name", chara.name);
                character.Add("level", chara.level);
                character.Add("hp", chara.hp);
            }
            character.Add("dungeons", dungeons);
            characters.Add(character);
        }
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("playerId", 1);
        dictionary.Add("characters", characters);
        List<object> users = new List<object>();
        users.Add(dictionary);
        Dictionary<string, object> ret = new Dictionary<string, object>();
        ret.Add("player", users);
        return ret;
    }

    void Awake()
    {
    }

	void Update()
	{
	}

    private static void updateRealPlayer()
    {
    }
}
