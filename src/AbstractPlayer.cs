/*
 * Base player record that keeps a fixed array of character slots and moves them between server
 * saves, local saves and lookup helpers. The constructor rejects id 0 and then calls the virtual
 * init, which runs before any derived constructor body. Server saves match characters by
 * characterCode and claim a slot with a null code for each new one. Local saves key each character
 * by characterId, which must equal its index in _characters. Neighbour lookups walk the array in
 * order and skip slots whose enabled flag is false.
 */
using System.Collections.Generic;

public abstract class AbstractPlayer : AbstractData, ILocalSaveData, IServerSaveData
{
	public const uint INVALID_PLAYER_ID = 0;

	/// <summary>
	/// Upper bound checked against the number of saved characters when local save data is loaded.
	/// </summary>
	public const int CHARACTER_COUNT_MAX = 5;

	protected uint _playerId;
	/// <summary>
	/// Starts null; the finders that check for null return null or 0 until it is assigned.
	/// </summary>
	protected AbstractCharacter[] _characters = null;

	public AbstractPlayer(uint playerId)
	{
		Sys.assert(INVALID_PLAYER_ID != playerId, "player id is invalid.");
		_playerId = playerId;

		// A virtual call from the base constructor: an override runs before the derived class's
		// constructor body, so it sees only that class's field initializers.
		init();
	}
	public uint playerId { get { return _playerId; } }

	public virtual void init()
	{
	}

	public virtual void deserializeServerSave(Dictionary<string, object> data)
	{
		// 所有キャラの取得
		DataParser.parse<List<object>>(data, "characters", (List<object> characters)=> {
			// Each entry must be a Dictionary<string, object>; the typed foreach casts it and
			// throws InvalidCastException otherwise.
			foreach(Dictionary<string, object> character in characters) {
				DataParser.parse<string>(character, "characterCode", (string characterCode)=> {
					AbstractCharacter findCharacter = findCharacterByCode(characterCode);
					if ( null == findCharacter) {	///< 未解禁のキャラの場合は新規で探す
						findCharacter = findEmptyCodeCharacter();
						if ( null == findCharacter ) {	///< 最大数集めているため新規に加えることができない
							return;
						}
					}
					findCharacter.deserializeServerSave(character);
				});
			}
		});
	}

	public virtual void serializeLocalSave(Dictionary<string, object> dstData)
	{
		Dictionary<string, object> characterData = new Dictionary<string, object>();
		foreach(AbstractCharacter chara in _characters) {
			// This id string is the key that deserializeLocalSave parses back with uint.Parse, so
			// ids and array indices must match.
			string key = chara.characterId.ToString();
			LocalSaveDataManager.serializeChild(characterData, key, chara);
		}
		dstData["characters"] = characterData;
	}

	public virtual void deserializeLocalSave(Dictionary<string, object> srcData)
	{
		DataParser.parse<Dictionary<string, object>>(srcData, "characters", (Dictionary<string, object> saveCharacters)=> {
			int characterCount = saveCharacters.Count;
			Sys.assert(characterCount <= CHARACTER_COUNT_MAX,  "characterCount is over.");
			foreach(KeyValuePair<string, object> characterPair in saveCharacters) {
				uint characterId = uint.Parse(characterPair.Key);
				Dictionary<string, object> characterSave = characterPair.Value as Dictionary<string, object>;
				// characterId is used directly as an array index; an id at or beyond
				// _characters.Length throws IndexOutOfRangeException.
				_characters[characterId].deserializeLocalSave(characterSave);
			}
		});
	}

	/**
	 * キャラクターインスタンスを取得
	 */
	public AbstractCharacter getCharacter(uint characterId)
	{
		Sys.assert(characterId < _characters.Length, "Out of index. characterId = " + characterId);
		return _characters[characterId];
	}

	public uint getPreCharacterId(uint characterId)
	{
		Sys.assert(characterId < _characters.Length, "Out of index. characterId = " + characterId);
		AbstractCharacter pre = getPreCharacter(_characters[characterId]);
		// uint.MaxValue signals that no enabled previous character exists, for example when
		// characterId is the first enabled slot or is disabled itself.
		return null == pre ? uint.MaxValue : pre.characterId;
	}

	public uint getNextCharacterId(uint characterId)
	{
		Sys.assert(characterId < _characters.Length, "Out of index. characterId = " + characterId);
		AbstractCharacter next = getNextCharacter(_characters[characterId]);
		return null == next ? uint.MaxValue : next.characterId;
	}

	public AbstractCharacter getPreCharacter(AbstractCharacter character)
	{
		// Example: with slots 0 to 3 and slot 1 disabled, the previous character of slot 2 is slot
		// 0, and that of slot 0 is null. A disabled character is never matched, so it also gets
		// null.
		AbstractCharacter previousCharacter = null;
		foreach(AbstractCharacter c in _characters) {
			if( false == c.enabled ) continue;
			
			if( c == character ) {
				return previousCharacter;
			}

			previousCharacter = c;
		}

		return null;
	}

	public AbstractCharacter getNextCharacter(AbstractCharacter character)
	{
		// Starts null, so passing null returns the first enabled character. Example: with slot 1
		// disabled, the next character of slot 0 is slot 2, and the last enabled slot gets null.
		AbstractCharacter previousCharacter = null;
		foreach(AbstractCharacter c in _characters) {
			if( false == c.enabled ) continue;
			
			if( previousCharacter == character ) {
				return c;
			}

			previousCharacter = c;
		}

		return null;
	}

	public AbstractCharacter findCharacterByCode(string characterCode)
	{
		if( null == _characters ) {
			return null;
		}
		foreach(AbstractCharacter character in _characters) {
			if( character.characterCode == characterCode ) {
				return character;
			}
		}

		return null;
	}

	public List<AbstractCharacter> getEnableCharacters()
	{
		if( null == _characters ) {
			return null;
		}
		List<AbstractCharacter> characters = new List<AbstractCharacter>();
		foreach(AbstractCharacter c in _characters) {
			if( false == c.enabled ) {
				continue;
			}
			characters.Add(c);
		}

		return characters;
	}

	public uint getEnableCharaCount()
	{
		if( null == _characters ) {
			return 0;
		}
		uint count = 0;
		foreach(AbstractCharacter c in _characters) {
			if( false == c.enabled ) {
				continue;
			}
			++count;
		}

		return count;
	}

	public uint getEmptyCodeCharacterID()
	{
		AbstractCharacter character = findEmptyCodeCharacter();
		// Asserts that a free slot exists, so callers need a free slot before asking for its id.
		Sys.assert(null != character, "character is null.");
		uint characterId = character.characterId;
		return characterId;
	}

	public AbstractCharacter findDisabledCharacter()
	{
		if( null == _characters ) {
			return null;
		}
		foreach(AbstractCharacter character in _characters) {
			if( false == character.enabled ) {
				return character;
			}
		}

		return null;
	}

	private AbstractCharacter findEmptyCodeCharacter()
	{
		if( null == _characters ) {
			return null;
		}
		foreach(AbstractCharacter character in _characters) {
			// Only a null code marks a free slot; any non-null code counts as taken.
			if( null == character.characterCode ) {
				return character;
			}
		}

		return null;
	}
}
