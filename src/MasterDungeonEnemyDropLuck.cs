/*
 * Maps one level to the luck needed for drops at each Treasure.RANK. deserializeMaster fills the
 * level and four rank columns from a CSV row into fixed array slots, which callers read through
 * needLucks.
 */
using UnityEngine;

/// <summary>
/// ダンジョンの敵のドロップに必要な運の情報.
/// </summary>
public class MasterDungeonEnemyDropLuck : AbstractData, IMasterData
{
	//=========================================================================
	// プロパティ.
	//=========================================================================
	/** レベル. */
	private uint _level;
	/** ドロップに必要な運. */
	private uint[] _needLucks = new uint[ EnumExtension.Values<Treasure.RANK>().Length ];

	//=========================================================================
	/// <summary>
	/// レベルを指定して、初期化します.
	/// </summary>
	/// <param name="level">レベル.</param>
	public MasterDungeonEnemyDropLuck( uint level )
	{
		// レベル.
		this._level = level;
	}

	//=========================================================================
	/// <summary>
	/// レベルを取得します.
	/// </summary>
	public uint level
	{
		get{ return this._level; }
	}

	/// <summary>
	/// ドロップに必要な運を取得します.
	/// </summary>
	public uint[] needLucks
	{
		// Returns the internal array, so writes by a caller change the stored values.
		get{ return this._needLucks; }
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
		
		// Replaces the level passed to the constructor with the row's value.
		HeaderCSVObj.find( header, data, "level",		(( string v ) => { this._level = uint.Parse( v ); 				} ));
		// Slots 0 to 3 hold the S, A, B and C columns in that order, so Treasure.RANK must have at
		// least four values for the array to hold them.
		HeaderCSVObj.find( header, data, "sRankLuck",	(( string v ) => { this._needLucks[ 0 ] = uint.Parse( v ); 	} ));
		HeaderCSVObj.find( header, data, "aRankLuck",	(( string v ) => { this._needLucks[ 1 ] = uint.Parse( v ); 	} ));
		HeaderCSVObj.find( header, data, "bRankLuck",	(( string v ) => { this._needLucks[ 2 ] = uint.Parse( v ); 	} ));
		HeaderCSVObj.find( header, data, "cRankLuck",	(( string v ) => { this._needLucks[ 3 ] = uint.Parse( v ); 	} ));
	}
}
