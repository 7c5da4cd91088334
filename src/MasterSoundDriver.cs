/*
 * Maps sound names to resource pack types and builds type-prefixed keys for the sound master data.
 * The constructor inverts SoundDef.DEFS into _defRev. getResPackType uses that map to turn a name
 * into an id, then tests the id against SoundDef's category enums. getResPaths and the index-based
 * parseKey both follow TYPE order, with one sound master file per type.
 */
using System.Collections.Generic;

public class MasterSoundDriver : AbstractKeyValueDriver
{
	public enum TYPE
	{
		SE_COMMON,
		SE_WORLDMAP,
		SE_BATTLE_PLAYER,
		SE_BATTLE_ENEMY,
		SE_DUNGEON,
		SE_DUNGEON_PLAYER,
		SE_DUNGEON_ENEMY,
		VOICE,
		BGM
	}

	/// <summary>
	/// Reverse of SoundDef.DEFS, from sound name to numeric id. Dictionary.Add throws on a repeated
	/// name, so the names in DEFS must be distinct.
	/// </summary>
	private Dictionary<string, int> _defRev = new Dictionary<string, int>();

	/// <summary>
	/// Keyed by each TYPE's int, so the sorted Values come out in TYPE order.
	/// </summary>
	private static readonly SortedDictionary<int, string> FILE_NAMES = new SortedDictionary<int, string>(){
		{(int)TYPE.SE_COMMON,"MasterSeCommon"},
		{(int)TYPE.SE_WORLDMAP,"MasterSeWorldmap"},
		{(int)TYPE.SE_BATTLE_PLAYER,"MasterSeBattlePlayer"},
		{(int)TYPE.SE_BATTLE_ENEMY,"MasterSeBattleEnemy"},
		{(int)TYPE.SE_DUNGEON,"MasterSeDungeon"},
		{(int)TYPE.SE_DUNGEON_PLAYER,"MasterSeDungeonPlayer"},
		{(int)TYPE.SE_DUNGEON_ENEMY,"MasterSeDungeonEnemy"},
		{(int)TYPE.VOICE,"MasterVoice"},
		{(int)TYPE.BGM,"MasterBgm"}
	};

	public MasterSoundDriver()
	{
		foreach (System.Collections.DictionaryEntry e in SoundDef.DEFS)
		{
			_defRev.Add(e.Value as string, (int)e.Key);
		}
	}

	public override string[] getResPaths(string[] keys)
	{
		string[] paths = new string[FILE_NAMES.Count];
		int index = 0;
		foreach (string name in FILE_NAMES.Values)
		{
			paths[index++] = "Sound/" + name;
		}
		return paths;
	}

	public PathDef.PACK_TYPE? getResPackType(string key)
	{
		if (!_defRev.ContainsKey(key))
		{
			return null;
		}
		int id = _defRev[key];
		// The checks run in this order and the first enum that defines id wins. Dungeon and
		// dungeon-player share one pack, and worldmap shares the common pack. An id in none of
		// these seven enums gives null, as an unknown name does.
		if (System.Enum.IsDefined(typeof(SoundDef.SE_COMMON), id))
		{
			return PathDef.PACK_TYPE.SE_COMMON;
		}
		if (System.Enum.IsDefined(typeof(SoundDef.SE_DUNGEON), id))
		{
			return PathDef.PACK_TYPE.SE_DUNGEON_COMMON;
		}
		if (System.Enum.IsDefined(typeof(SoundDef.SE_DUNGEON_PLAYER), id))
		{
			return PathDef.PACK_TYPE.SE_DUNGEON_COMMON;
		}
		if (System.Enum.IsDefined(typeof(SoundDef.SE_DUNGEON_ENEMY), id))
		{
			return PathDef.PACK_TYPE.SE_DUNGEON_ENEMY;
		}
		if (System.Enum.IsDefined(typeof(SoundDef.SE_WORLDMAP), id))
		{
			return PathDef.PACK_TYPE.SE_COMMON;
		}
		if (System.Enum.IsDefined(typeof(SoundDef.SE_BATTLE_PLAYER), id))
		{
			return PathDef.PACK_TYPE.SE_BATTLE_COMMON;
		}
		if (System.Enum.IsDefined(typeof(SoundDef.SE_BATTLE_ENEMY), id))
		{
			return PathDef.PACK_TYPE.SE_BATTLE_ENEMY;
		}

		return null;
	}


	protected override string parseKey(int index, string key)
	{
		// Picks the TYPE by its position in Enum.GetValues. For example, index 2 with key "hit"
		// gives "SE_BATTLE_PLAYER_hit", and an index of 9 or more throws.
		TYPE type = (TYPE)System.Enum.GetValues(typeof(TYPE)).GetValue(index);
		return parseKey(type, key);
	}

	protected override AbstractValue createValue(int index, string key)
	{
		return new MasterSound(key);
	}

	private string parseKey(TYPE t, string key)
	{
		return (t.ToString() + "_" + key);
	}
}
