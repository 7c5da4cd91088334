/*
 * Holds every player known from server saves and maps character codes to the player that owns
 * them. The player whose entry carries an owner field is marked as the local player.
 * updateFromServerSave creates or updates players and extends the character-code cache. The
 * local-save methods write or read only the local player, so a server save that includes the owner
 * must come first. clearRealPlayers drops every other player but keeps the local player and its
 * characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PlayerDriver:AbstractDriver, IServerSaveDriver, ILocalSaveDriver {

	public string saveKey { get { return "player"; } }

	Player _mine;
	Hashtable _players = new Hashtable ();
	/// <summary>
	/// Maps each characterCode to the player that owns it, filled from each player's enabled
	/// characters.
	/// </summary>
	Hashtable _playersCharacterCodeCache = new Hashtable ();

    public PlayerDriver() : base(DRIVER_TYPE.SERVER_SAVE, DRIVER_TYPE.LOCAL_SAVE) {
		
	}
	public override List<AbstractData> getDatas(){
		List<AbstractData> ret = new List<AbstractData> ();
		foreach (AbstractPlayer player in _players.Values) {
			ret.Add (player);
		}
		return ret;
	}

	// sever save driver
	public void updateFromServerSave(object response){
		// A response that is not a List<object> is ignored. Each element must be a
		// Dictionary<string, object>, because the foreach casts it to that type.
		List<object> playersData = response as List<object>;
		if (playersData == null)
			return;

		foreach (Dictionary<string, object> player in playersData) {
			player.parse ("playerId", (uint playerId) => {

				AbstractPlayer playerTarget = null;
				// A player seen for the first time becomes the local Player if its entry has an
				// owner key, and a RealPlayer otherwise. Later entries for the same id update the
				// stored object.
				if (!_players.ContainsKey (playerId)) {
					if (player.ContainsKey ("owner")) {
						_mine = new Player (playerId);
						playerTarget = _mine;
					} else {
						playerTarget = new RealPlayer (playerId);
					}
					_players.Add (playerId, playerTarget);
				
				} else {
					playerTarget = get (playerId);
				}

				playerTarget.deserializeServerSave (player);

				// A code that is already cached keeps its first owner, so a later player with the
				// same code is not recorded.
				foreach(AbstractCharacter character in playerTarget.getEnableCharacters() ){
					if(_playersCharacterCodeCache.ContainsKey(character.characterCode)){
					}else{
						_playersCharacterCodeCache.Add(character.characterCode, playerTarget);
					}
				}

			});
		}

	}

	// local save driver
	public IEnumerator updateToLocalSave(Dictionary<string, object> datas){
		if (_mine == null)
			yield break;
		
		_mine.serializeLocalSave(datas);
	}

	public IEnumerator updateFromLocalSave(Dictionary<string, object> datas){
		// Requires updateFromServerSave to have set the local player first.
		Sys.assert (_mine != null, "mine is null.");

		_mine.deserializeLocalSave (datas);

		yield break;
	}

	public bool isExist(string characterCode){
		return _playersCharacterCodeCache.ContainsKey (characterCode);
	}

	public AbstractPlayer get(uint playerId){
		Sys.assert (_players.ContainsKey (playerId), "unknown playerId. " + playerId);
		return (AbstractPlayer) _players [playerId];
	}
	public AbstractPlayer get(string characterCode){

		if (!_playersCharacterCodeCache.ContainsKey (characterCode)) {
			
			string str = "Not Found CharacterCode\nArg characterCode : " + characterCode + "\n\n";
			foreach (string key in _playersCharacterCodeCache.Keys) {
				AbstractPlayer player = _playersCharacterCodeCache[key] as AbstractPlayer;
				str += "Key : " + key + "\n";
				for(uint i= 0u; i<player.getEnableCharaCount(); ++i){
					AbstractCharacter c = player.getCharacter(i);
					str += "\t" + c.characterId + "\t" + c.name + "\t" + c.characterCode + "\n";
				}
				str += "\n";
			}
		}
		Sys.assert (_playersCharacterCodeCache.ContainsKey (characterCode), "unknown characterCode. " + characterCode);
		return (AbstractPlayer) _playersCharacterCodeCache [characterCode];
	}
	public Dictionary<uint, AbstractPlayer> getAll() {
		return _players.ToDictionary<uint, AbstractPlayer> ();
	}

	public Player getMine(){
		return _mine;
	}
	public RealPlayer getRealPlayer(uint playerId){
		return get (playerId) as RealPlayer;
	}
	/// <summary>
	/// A player is kept only when every non-null filter returns true; with no filters, every player
	/// is returned.
	/// </summary>
	public List<AbstractPlayer> getPlayers(params Func<AbstractPlayer, bool>[] filters){

		List<AbstractPlayer> players = new List<AbstractPlayer> ();

		foreach (AbstractPlayer player in _players.Values) {
			bool add = true;
			foreach (Func<AbstractPlayer, bool> filter in filters) {
				if (filter == null) continue;
				if(!filter(player)){
					add = false;
					break;
				}
			}
			if (add) {
				players.Add (player);
			}
		}

		return players;
	}
	public List<AbstractCharacter> getCharacters(params Func<AbstractCharacter, bool>[] filters){

		List<AbstractCharacter> characters = new List<AbstractCharacter> ();

		foreach (AbstractPlayer player in _players.Values) {
			foreach (AbstractCharacter character in player.getEnableCharacters()) {
				bool add = true;
				foreach (Func<AbstractCharacter, bool> filter in filters) {
					if (filter == null) continue;
					if(!filter(character)){
						add = false;
						break;
					}
				}
				if (add) {
					characters.Add (character);
				}
			}
		}

		return characters;
	}
	/// <summary>
	/// The filter reads mine.playerId, so calling this while players are loaded but no local player
	/// is set throws.
	/// </summary>
	public List<AbstractPlayer> getRealPlayers(){
		Player mine = getMine ();
		return getPlayers (new Func<AbstractPlayer, bool>[] {
			(AbstractPlayer player)=>{
				return player.playerId != mine.playerId;
			}
		});
	}

	/// <summary>
	/// Rebuilds both tables so that they hold only the local player. Hashtable.Add throws if two of
	/// its enabled characters share a code.
	/// </summary>
	public void clearRealPlayers(){
		_players.Clear ();
		_playersCharacterCodeCache.Clear ();
		Player mine = getMine ();
		if (mine != null) {
			_players.Add (mine.playerId, mine);
			var charas = mine.getEnableCharacters();
			if(charas != null){
				charas.ForEach ((AbstractCharacter c) => {
					_playersCharacterCodeCache.Add(c.characterCode, mine);
				});
			}
		}
	}
}
