/// <summary>
/// ダンジョンで選出されるアイテムのマスターデータ.
/// </summary>
public class MasterDungeonSurveyTreasure : AbstractData, IMasterData
{
	//=========================================================================
	// プロパティ.
	//=========================================================================
	/// <summary>
	/// 種別.
	/// </summary>
	private Treasure.TYPE _type;
	
	/// <summary>
	/// アイテムID.
	/// </summary>
	private uint _id;
	
	/// <summary>
	/// 名数.
	/// </summary>
	private uint _num;
	
	/// <summary>
	/// 確率の重み.
	/// </summary>
	private uint _weight;
	
	/// <summary>
	/// 下限のフロア.
	/// </summary>
	private int _lowerLimitFloor;
	
	/// <summary>
	/// 上限のフロア.
	/// </summary>
	private int _upperLimitFloor;
	
	/// <summary>
	/// 下限の取得数.
	/// </summary>
	private int _lowerLimitCount;
	
	/// <summary>
	/// 上限の取得数.
	/// </summary>
	private int _upperLimitCount;
	
	/// <summary>
	/// 下限のレベル.
	/// </summary>
	private int _lowerLimitLevel;
	
	/// <summary>
	/// 上限のレベル.
	/// </summary>
	private int _upperLimitLevel;

	//=========================================================================
	/// <summary>
	/// 種別と、アイテムIDを指定して、初期化します.
	/// </summary>
	/// <param name="type">種別.</param>
	/// <param name="id">アイテムID.</param>
	public MasterDungeonSurveyTreasure( Treasure.TYPE type, uint id )
	{
		this._type = type;
		this._id = id;
	}

	/// <summary>
	/// 種別を取得します.
	/// </summary>
	public Treasure.TYPE type
	{
		get{ return this._type; }
	}

	/// <summary>
	/// アイテムIDを取得します.
	/// </summary>
	public uint id
	{
		get{ return this._id; }
	}

	/// <summary>
	/// 名数を取得します.
	/// </summary>
	public uint num
	{
		get{ return this._num; }
	}

	/// <summary>
	/// 確率の重みを取得します.
	/// </summary>
	public uint weight
	{
		get{ return this._weight; }
	}

	/// <summary>
	/// 下限のフロアを取得します.
	/// </summary>
	public int lowerLimitFloor
	{
		get{ return this._lowerLimitFloor; }
	}

	/// <summary>
	/// 上限のフロアを取得します.
	/// </summary>
	public int upperLimitFloor
	{
		get{ return this._upperLimitFloor; }
	}

	/// <summary>
	/// 下限の取得数を取得します.
	/// </summary>
	public int lowerLimitCount
	{
		get{ return this._lowerLimitCount; }
	}

	/// <summary>
	/// 上限の取得数を取得します.
	/// </summary>
	public int upperLimitCount
	{
		get{ return this._upperLimitCount; }
	}

	/// <summary>
	/// 下限のレベルを取得します.
	/// </summary>
	public int lowerLimitLevel
	{
		get{ return this._lowerLimitLevel; }
	}

	/// <summary>
	/// 上限のレベルを取得します.
	/// </summary>
	public int upperLimitLevel
	{
		get{ return this._upperLimitLevel; }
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

		HeaderCSVObj.find( header, data, "num", 				(( string num ) => 				{ this._num = uint.Parse( num ); 	} ));
		HeaderCSVObj.find( header, data, "weight",				(( string weight ) => 			{ this._weight = uint.Parse( weight ); } ));
		// Floors are parsed as signed ints, so negative values are accepted.
		HeaderCSVObj.find( header, data, "lowerLimitFloor", 	(( string lowerLimitFloor ) => 	{ this._lowerLimitFloor = int.Parse( lowerLimitFloor ); } ));
		HeaderCSVObj.find( header, data, "upperLimitFloor", 	(( string upperLimitFloor ) => 	{ this._upperLimitFloor = int.Parse( upperLimitFloor ); } ));
		// CSV counts are 1-based and are stored here 0-based, so 1 becomes 0; a CSV value of 0
		// becomes -1, which is why these fields are int rather than uint.
		HeaderCSVObj.find( header, data, "lowerLimitNum", (( string lowerLimitCount ) => 	{ this._lowerLimitCount = int.Parse( lowerLimitCount ) - 1; } ));
		HeaderCSVObj.find( header, data, "upperLimitNum", (( string upperLimitCount ) => 	{ this._upperLimitCount = int.Parse( upperLimitCount ) - 1; } ));
		// Levels are shifted in the same way, so 10 in the CSV is stored as 9. Floor limits are
		// not shifted and keep their CSV value.
		HeaderCSVObj.find( header, data, "lowerLimitLevel",		(( string lowerLimitLevel ) => 	{ this._lowerLimitLevel = int.Parse( lowerLimitLevel ) - 1; } ));
		HeaderCSVObj.find( header, data, "upperLimitLevel",		(( string upperLimitLevel ) => 	{ this._upperLimitLevel = int.Parse( upperLimitLevel ) - 1; } ));
	}
}
