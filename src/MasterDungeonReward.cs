/// <summary>
/// ダンジョンのクリア報酬のマスターデータ.
/// </summary>
public class MasterDungeonReward : AbstractData, IMasterData
{
	//=========================================================================
	// プロパティ.
	//=========================================================================
	private Gift.TYPE _type;	// 報酬の種類.
	private uint _id;			// 報酬の種類に対応したマスターのID.
	/// <summary>
	/// Only num is read from the CSV, from its "value" column; type and id come in through the
	/// constructor. num stays 0 when the column is absent.
	/// </summary>
	private uint _num;			// 報酬の名数.

	//=========================================================================
	/// <summary>
	/// 報酬の種類と、マスターのIDを指定して、初期化します.
	/// </summary>
	/// <param name="type">報酬の種類.</param>
	/// <param name="id">報酬の種類に対応したマスターのID.</param>
	public MasterDungeonReward( Gift.TYPE type, uint id )
	{
		this._type 		= type;
		this._id		= id;
	}
	
	/// <summary>
	/// 報酬の種類を取得します.
	/// </summary>
	public Gift.TYPE type
	{
		get{ return this._type; }
	}

	/// <summary>
	/// 報酬の種類に対応したマスターのIDを取得します.
	/// </summary>
	public uint id
	{
		get{ return this._id; }
	}

	/// <summary>
	/// 報酬の名数を取得します.
	/// </summary>
	public uint num
	{
		get{ return this._num; }
	}

	/// <summary>
	/// マスターデータのヘッダーと記録から、マスターデータを読み込みます.
	/// </summary>
	/// <param name="header">ヘッダー.</param>
	/// <param name="data">記録.</param>
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data )
	{
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );
		
		// Value値.
		HeaderCSVObj.find( header, data, "value", 
			(( string num ) => { this._num = uint.Parse( num ); } ));
	}
}
