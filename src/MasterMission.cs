/**
 * コレクションのマスターデータ(ミッション).
 */
public class MasterMission : AbstractData, IMasterData {
	/// <summary>
	/// Reserved zero ID, rejected by the constructor's assert.
	/// </summary>
	public const uint INVALID_MISSION_ID = 0;

	private uint _missionId;		 	// シリアル ID.
	private uint _eliminatorId; 	 	// 属するエリミネーターを指定.

	//---------------------------------------------------
	// public.
	//---------------------------------------------------
	public MasterMission( uint missionId ) {
		Sys.assert( missionId != INVALID_MISSION_ID, "mission id is invalid." );
		// missionId is set only here; deserializeMaster reads no column for it.
		_missionId = missionId;
	}

	//---------------------------------------------------
	// public get.
	//---------------------------------------------------
	public uint missionId {
		get{ return _missionId; }
	}
	/**
	 * 属するエリミネーターの ID.
	 */
	public uint eliminatorId {
		get { return _eliminatorId; }
	}

	//---------------------------------------------------
	// abstract IMasterData.
	//---------------------------------------------------
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data ) {
		// Both rows are asserted non-null before any lookup.
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		// Only eliminatorId is taken from the row; uint.Parse throws on an empty, negative or
		// non-numeric cell.
		HeaderCSVObj.find( header, data, "eliminatorId", (string v)=>{
			_eliminatorId = uint.Parse( v );
		});
	}
}
