/// <summary>
/// ダンジョンの開放条件のマスターデータ.
/// </summary>
public class MasterDungeonRequire : AbstractMasterDungeonRequire
{
	//=========================================================================
	// プロパティ.
	//=========================================================================
	/// <summary>
	/// ダンジョンのID.
	/// </summary>
	private uint _dungeonId;

	//=========================================================================
	/// <summary>
	/// ダンジョンのIDと、開放条件の種類を指定して、初期化します.
	/// </summary>
	/// <param name="dungeonId">ダンジョンのID.</param>
	/// <param name="requireType">ダンジョンの開放条件.</param>
	public MasterDungeonRequire( uint dungeonId, REQUIRE_TYPE requireType )
		: base( requireType )
	{
		// Zero is treated as an invalid dungeon ID.
		Sys.assert( dungeonId != 0, "dungeonId is invalid." );

		this._dungeonId = dungeonId;
	}

	/// <summary>
	/// ダンジョンのIDを取得します.
	/// </summary>
	public uint dungeonId
	{
		get{ return this._dungeonId; }
	}
}
