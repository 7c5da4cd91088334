/*
 * Holds the data the re-challenge dialog needs: the character, its progress in one dungeon, and
 * the caller's entry action. The dialog calls that action with (dungeonId, floorId) once the
 * player confirms a floor.
 */
using System;

/**
* フロア選択ダイアログ用のパラメータ.
*/
public class DungeonReChallengeDialogParam : AbstractDialogParam {
	//=========================================================================
	// static private
	//=========================================================================

	/** キャラクター */
	private PlayerCharacter _character;

	/** ダンジョン進行データ. */
	private CharacterDungeon _characterDungeon;

	/** ダンジョン侵入処理. */
	private Action<uint, uint> _entryDungeon;

	//=========================================================================
	// プロパティ
	//=========================================================================
	/**
	* キャラクター.
	*/
	public PlayerCharacter character
	{
		get {
			return _character;
		}
	}

	/**
	* ダンジョン進行データ.
	*/
	public CharacterDungeon characterDungeon
	{
		get {
			return _characterDungeon;
		}
	}

	/**
	* ダンジョン侵入処理.
	*/
	public Action<uint, uint> entryDungeon
	{
		// The first argument is the dungeon id and the second is the floor id, as the dialog's
		// entryDungeon passes them.
		get {
			return _entryDungeon;
		}
	}

	//=========================================================================
	// public
	//=========================================================================
	//-------------------------------------------------------------------------
	// エントリ
	//-------------------------------------------------------------------------

	/**
	* コンストラクタ.
	*/
	public DungeonReChallengeDialogParam(PlayerCharacter character, CharacterDungeon characterDungeon, Action<uint, uint> entryDungeon)
	{
		// The values are stored as given and exposed only through the read-only properties above.
		_character = character;
		_characterDungeon = characterDungeon;
		_entryDungeon = entryDungeon;
	}
}
