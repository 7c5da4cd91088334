/*
 * Describes one inclusive floor range and the field and battle BGM names that MasterDungeon uses
 * for floors inside it. All values come from one CSV row through deserializeMaster; until then the
 * names are empty strings and the floor ids are 0.
 */
using System;

/// <summary>
/// ダンジョンのフロア毎のBGMのマスターデータ.
/// </summary>
public class MasterDungeonBgm : AbstractData, IMasterData
{
	//=========================================================================
	// プロパティ.
	//=========================================================================
	/** フロアID(開始). */
	private uint _startFloorId;
	/** フロアID(終了). */
	private uint _endFloorId;
	/** フィールドBGM名. */
	private string _fieldBgmName = string.Empty;
	/** バトルBGM名. */
	private string _battleBgmName = string.Empty;

	//=========================================================================
	/// <summary>
	/// フロア毎のBGMのデータを初期化します.
	/// </summary>
	public MasterDungeonBgm()
	{
	}

	/// <summary>
	/// フロアID(開始)を取得.
	/// </summary>
	public uint startFloorId
	{
		get { return this._startFloorId; }
	}
	
	/// <summary>
	/// フロアID(終了)を取得.
	/// </summary>
	public uint endFloorId
	{
		get { return this._endFloorId; }
	}
	
	/// <summary>
	/// フィールドBGM名を取得.
	/// </summary>
	public string fieldBgmName
	{
		get { return this._fieldBgmName; }
	}

	/// <summary>
	/// バトルBGM名を取得.
	/// </summary>
	public string battleBgmName
	{
		get { return this._battleBgmName; }
	}

	//=========================================================================
	/// <summary>
	/// マスターデータのヘッダーと記録から、マスターデータを読み込みます.
	/// </summary>
	/// <param name="header">ヘッダー.</param>
	/// <param name="data">記録.</param>
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data )
	{
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );
		
		// A blank cell gives 0 instead of throwing from uint.Parse. MasterDungeon treats the range
		// as inclusive, so start 3 and end 5 cover floors 3, 4 and 5.
		HeaderCSVObj.find( header, data, "startFloorId", ( ( string v ) => { this._startFloorId 	= String.IsNullOrEmpty( v ) ? 0 : uint.Parse( v ); } ) );
		HeaderCSVObj.find( header, data, "endFloorId", ( ( string v ) => { this._endFloorId 		= String.IsNullOrEmpty( v ) ? 0 : uint.Parse( v ); } ) );
		// The bgmName column fills the field name. The value is taken as is, and empty names are
		// skipped by MasterDungeon.getAllDungeonBgmName.
		HeaderCSVObj.find( header, data, "bgmName", ( ( string v ) => { this._fieldBgmName 	= v; } ) );
		HeaderCSVObj.find( header, data, "battleBgmName", ( ( string v ) => { this._battleBgmName 	= v; } ) );
	}
}
