/**
* ダンジョン情報ダイアログ用のパラメータ.
*/
public class DungeonInformationDialogParam : AbstractDialogParam {
	//=========================================================================
	// 変数
	//=========================================================================
	/** プレイヤーキャラ. */
	private PlayerCharacter _character;

	/** ダンジョン. */
	private Dungeon _dungeon;

	/** プレイしているダンジョン. */
	private PlayerDungeonPlay _dungeonPlay;

	/** ダンジョンフロア. */
	private CharacterDungeonFloor _dungeonFloor;

	//=========================================================================
	// プロパティ
	//=========================================================================
	/**
	* プレイヤーキャラ.
	*/
	public PlayerCharacter character
	{
		get {
			return _character;
		}
	}

	/**
	* ダンジョン.
	*/
	public Dungeon dungeon
	{
		get {
			return _dungeon;
		}
	}

	/** プレイしているダンジョン. */
	public DungeonPlay dungeonPlay
	{
		// The _dungeonPlay field has type PlayerDungeonPlay but is exposed here as DungeonPlay.
		get {
			return _dungeonPlay;
		}
	}

	/**
	* ダンジョンフロア.
	*/
	public CharacterDungeonFloor dungeonFloor
	{
		get {
			return _dungeonFloor;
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
	public DungeonInformationDialogParam(PlayerCharacter characrer)
	{
		// The character's getters are called once here. The fields keep whatever dungeon, play
		// data and floor objects those calls returned when the dialog param was built.
		_character = characrer;
		_dungeon = characrer.getPlayingDungeon();
		_dungeonPlay = characrer.playerDungeon;
		_dungeonFloor = characrer.getPlayingDungeonFloor();
	}
}
