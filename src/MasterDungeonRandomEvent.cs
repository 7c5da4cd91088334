/*
 * Describes one random event a dungeon can raise: a unique id, a TYPE, an id into the master of
 * that type, eight numeric values, limits by floor and by level, and selection, rarity and display
 * settings. The constructor fixes the identity, and deserializeMaster fills the rest from one CSV
 * row, reading the values from columns value0 to value7. MasterDungeon holds these in an array and
 * finds one by uniqueId.
 */
using UnityEngine;

/// <summary>
/// ダンジョンのランダムイベントのマスターデータ.
/// </summary>
public class MasterDungeonRandomEvent : AbstractData, IMasterData
{
	//=========================================================================
	// 列挙型.
	//=========================================================================
	public enum TYPE : int
	{
		DUNGEON_EVENT = 0,	// ダンジョンランダムイベント.
		COOP_CARD = 1,		// 合戦カード
		ORIGINAL_EVENT = 2,	// 夢限ダンジョンランダムイベント.
	}

	/** 良し悪し (selection の値). 0 は良いイベント. */
	public enum SELECTION : uint
	{
		NEGA = 1,	// 悪いイベント.
	}
	
	//=========================================================================
	// 定数.
	//=========================================================================
	/** 値の数. */
	public const int VALUE_NUM	= 8;
	/** レアリティから整数に計算できるように100倍する. */
	public const int RARITY_TO_INT = 100;

	//=========================================================================
	// プロパティ.
	//=========================================================================
	/** イベントID. */
	private uint _uniqueId;
	/** イベントの種類. */
	private MasterDungeonRandomEvent.TYPE _type;
	/** イベントの種類に対応したマスターのID. */
	private uint _id;
	/** 各データの値. */
	private uint[] _values = new uint[ VALUE_NUM ];
	/** 発生確率の重み. */
	private uint _weight;
	/** 発生下限フロア. */
	private uint _lowerLimitFloor;
	/** 発生上限フロア. */
	private uint _upperLimitFloor;

	/** 発生にレベルの下限がある場合の下限(ドロップエリアのデータのイベント用). */
	private uint _lowerLimitLevel;
	/** 発生にレベルの上限がある場合の上限(ドロップエリアのデータのイベント用). */
	private uint _upperLimitLevel;
	
	/** 選択の種類1・2・3(ドロップエリアのデータのイベント用). */
	private uint _selection;
	/** レアリティ(ドロップエリアのデータのイベント用). */
	private uint _rarity;
	/** ダンジョン中に表示する文章(ドロップエリアのデータのイベント用). */
	private string _dispValue;
	/** 表示に使用するレベルか(ドロップエリアのデータのイベント用). */
	private uint _dispLevel;

	//=========================================================================
	/// <summary>
	/// イベントIDと、各種データを指定して、初期化します.
	/// </summary>
	/// <param name="uniqueId">イベントID.</param>
	/// <param name="type">イベントの種類.</param>
	/// <param name="id">イベントの種類に対応したマスターのID.</param>
	public MasterDungeonRandomEvent( uint uniqueId, MasterDungeonRandomEvent.TYPE type, uint id )
	{
		// uniqueId is the key that MasterDungeon.getRndEvent matches. deserializeMaster reads no
		// column for these three fields, so they stay as given here.
		this._uniqueId	= uniqueId;
		this._type		= type;
		this._id		= id;
	}

	/// <summary>
	/// ダンジョンのランダムイベントIDを取得します.
	/// </summary>
	public uint uniqueId
	{
		get{ return this._uniqueId; }
	}
	
	/// <summary>
	/// イベントの種類を取得します.
	/// </summary>
	public MasterDungeonRandomEvent.TYPE type
	{
		get{ return this._type; }
	}

	/// <summary>
	/// イベントの種類に対応したマスターのIDを取得します.
	/// </summary>
	public uint id
	{
		get{ return this._id; }
	}

	/// <summary>
	/// 各データの値を取得します.
	/// </summary>
	public uint[] values
	{
		// Returns the internal array of VALUE_NUM entries unless setDebugParam has replaced it;
		// callers can change it in place.
		get{ return this._values; }
	}
	
	/// <summary>
	/// 発生確率の重みを取得します.
	/// </summary>
	public uint weight
	{
		get{ return this._weight; }
	}
	
	/// <summary>
	/// 発生下限フロアを取得します.
	/// </summary>
	public uint lowerLimitFloor
	{
		get{ return this._lowerLimitFloor; }
	}

	/// <summary>
	/// 発生上限フロアを取得します.
	/// </summary>
	public uint upperLimitFloor
	{
		get{ return this._upperLimitFloor; }
	}

	/// <summary>
	/// 選択種類を取得します.
	/// </summary>
	public uint selection
	{
		// Raw value of the selection column; SELECTION.NEGA names the value 1.
		get{ return this._selection; }
	}

	/// <summary>
	/// レアリティを取得します.
	/// </summary>
	public uint rarity
	{
		get{ return this._rarity; }
	}

	/// <summary>
	/// ダンジョン中に表示する文章を取得します.
	/// </summary>
	public string dispValue
	{
		get{ return this._dispValue; }
	}

	/// <summary>
	/// 表示に使用するレベルかを取得します.
	/// </summary>
	public uint dispLevel
	{
		get{ return this._dispLevel; }
	}

	/// <summary>
	/// 発生にレベルの下限がある場合の下限を取得します.
	/// </summary>
	public uint lowerLimitLevel
	{
		get{ return this._lowerLimitLevel; }
	}

	/// <summary>
	/// 発生にレベルの上限がある場合の上限を取得します.
	/// </summary>
	public uint upperLimitLevel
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
		// Every column below is looked up by name through the header row. The numeric columns
		// other than value0 to value7 use uint.Parse, so a blank or negative cell throws.
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		// DispValue文.
		HeaderCSVObj.find( header, data, "dispValue",
								(( string dispValue ) => { this._dispValue = dispValue; } ));

		// Select識別子.
		HeaderCSVObj.find( header, data, "selection",
								(( string selection ) => { this._selection = uint.Parse( selection ); } ));

		// Rarity識別子.
		HeaderCSVObj.find( header, data, "rarity",
								(( string rarity ) => { this._rarity = uint.Parse( rarity ); } ));

		// 重み.
		HeaderCSVObj.find( header, data, "weight",
								(( string weight ) => { this._weight = uint.Parse( weight ); } ));
		
		// 表示レベル.
		HeaderCSVObj.find( header, data, "dispLevel",
								(( string dispLevel ) => { this._dispLevel = uint.Parse( dispLevel ); } ));

		// 下限のフロア.
		HeaderCSVObj.find( header, data, "lowerLimitFloor",
								(( string lowerLimitFloor ) => { this._lowerLimitFloor = uint.Parse( lowerLimitFloor ); } ));

		// 上限のフロア.
		HeaderCSVObj.find( header, data, "upperLimitFloor",
								(( string upperLimitFloor ) => { this._upperLimitFloor = uint.Parse( upperLimitFloor ); } ));
		
		// 下限のレベル.
		HeaderCSVObj.find( header, data, "lowerLimitLevel",
								(( string lowerLimitLevel ) => { this._lowerLimitLevel = uint.Parse( lowerLimitLevel ); } ));
		
		// 上限のレベル.
		HeaderCSVObj.find( header, data, "upperLimitLevel",
								(( string upperLimitLevel ) => { this._upperLimitLevel = uint.Parse( upperLimitLevel ); } ));

		// 値.
		for( int i = 0; i < MasterDungeonRandomEvent.VALUE_NUM; ++i )
		{
			// Builds the column names value0 through value7 and writes each cell to the slot with
			// the same index.
			HeaderCSVObj.find( header, data, "value" + i,
									(( string value ) => 
									{
										// A blank cell is skipped, so that slot keeps its current
										// value, which is 0 on a fresh object.
										if( string.IsNullOrEmpty( value ) == true )
										{
											return;	
										}
										// Example: a row with value0 "5", value1 blank and value2
										// "12" leaves values as [5, 0, 12, 0, 0, 0, 0, 0] on a
										// fresh object.
										this._values[ i ] = uint.Parse( value );
									} ));
		}
	}
	
	//=========================================================================
	/// <summary>
	/// デバッグ用のパラメーターを設定をします.
	/// </summary>
	public void setDebugParam( uint[] values, uint weight, uint lowerLimitFloor, uint upperLimitFloor )
	{
		// Replaces the whole array with the caller's own array, not a copy, so later changes by
		// the caller show through values.
		this._values = values;
		this._weight = weight;
		this._lowerLimitFloor = lowerLimitFloor;
		this._upperLimitFloor = upperLimitFloor;
	}
}
