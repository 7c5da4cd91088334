/// <summary>
/// ダンジョンのフロア開放条件のマスターデータ.
/// </summary>
public class MasterDungeonFloorRequire : AbstractMasterDungeonRequire
{
	//=========================================================================
	// プロパティ.
	//=========================================================================
	/// <summary>
	/// ダンジョンのID.
	/// </summary>
	private uint _dungeonId;

	/// <summary>
	/// フロアのID.
	/// </summary>
	private uint _floorId;

	//=========================================================================
	/// <summary>
	/// ダンジョンのIDと、開放条件の種類を指定して、初期化します.
	/// </summary>
	/// <param name="dungeonId">ダンジョンのID.</param>
	/// <param name="floorId">フロアのID.</param>
	/// <param name="requireType">ダンジョンの開放条件.</param>
	public MasterDungeonFloorRequire( uint dungeonId, uint floorId, REQUIRE_TYPE requireType )
		: base( requireType )
	{
		// Zero is treated as invalid for both the dungeon ID and the floor ID.
		Sys.assert( dungeonId != 0, "dungeonId is invalid." );
		Sys.assert( floorId != 0, "floorId is invalid." );

		this._dungeonId = dungeonId;
		this._floorId = floorId;
	}

	/// <summary>
	/// ダンジョンのIDを取得します.
	/// </summary>
	public uint dungeonId
	{
		get{ return this._dungeonId; }
	}

	/// <summary>
	/// フロアのIDを取得します.
	/// </summary>
	public uint floorId
	{
		get{ return this._floorId; }
	}
}
