/*
 * Holds one heritage record: a nonzero id fixed at construction, plus a point id and an optional
 * reward item that deserializeServerSave fills in from a server-side dictionary. Each key is read
 * through DataParser.parse with a callback that assigns one field. The nested "item" dictionary is
 * read the same way into an Item object. That Item is created the first time an item entry is
 * handled and is reused on later loads, so fields missing from a later payload keep their earlier
 * values.
 */
using System.Collections.Generic;

/// <summary>
/// 冒険の書に関するデータ.
/// </summary>
public class DungeonHeritage : AbstractData, IServerSaveData
{
	//=========================================================================
	// 定数.
	//=========================================================================
	/// <summary>
	/// 冒険の書のIDが無効である場合のID.
	/// </summary>
	public const uint INVALID_HERITAGE_ID = 0;

	//=========================================================================
	// プロパティ.
	//=========================================================================
	private uint _heritageId;										/** 冒険の書のID. */
	/// <summary>
	/// Stays 0 until a server payload supplies "pointId".
	/// </summary>
	private uint _pointId;											/** ポイントのID. */
	/// <summary>
	/// Null until the "item" callback first runs, so callers reading item must handle null.
	/// </summary>
	private DungeonHeritage.Item _item;								/** アイテム. */

	//=========================================================================
	/// <summary>
	/// 冒険の書のIDを指定して、初期化します.
	/// </summary>
	/// <param name="heritageId">冒険の書のID.</param>
	public DungeonHeritage( uint heritageId )
	{
		// The id 0 is reserved as INVALID_HERITAGE_ID, so a zero id fails this assertion.
		Sys.assert( heritageId != INVALID_HERITAGE_ID, "heritageId is invalid." );
		this._heritageId = heritageId;
	}

	/// <summary>
	/// 冒険の書のIDを取得します.
	/// </summary>
	public uint heritageId
	{
		get{ return this._heritageId; }
	}

	/// <summary>
	/// ポイントのIDを取得します.
	/// </summary>
	public uint pointId
	{
		get{ return this._pointId; }
	}

	/// <summary>
	/// アイテムを取得します.
	/// </summary>
	public DungeonHeritage.Item item
	{
		get{ return this._item; }
	}

	/// <summary>
	/// サーバーから受信したデータから、セーブデータを読み込みます.
	/// </summary>
	/// <param name="data">データ.</param>
	public void deserializeServerSave( Dictionary<string, object> data )
	{
		// ポイントのID.
		DataParser	.parse<uint>( data, "pointId", 
										((uint pointId) => { this._pointId = pointId; 	} ));

		// アイテムのデータ.
		DataParser	.parse<Dictionary<string, object>>( data, "item", 
										((Dictionary<string, object> item) =>
										{
											// データの受け皿がない場合は、用意する.
											if( this._item == null )
											{
												// Created lazily and kept across calls, so a second
												// load overwrites only the item fields that its
												// payload carries.
												this._item = new DungeonHeritage.Item();
											}

											// 宝箱の種類.
											DataParser	.parse<uint>( item, "treasureType", 
																			((uint treasureType) => { this._item.treasureType = (Treasure.TYPE)treasureType; 	} ));

											// 宝箱のID.
											DataParser	.parse<uint>( item, "treasureId", 
																			((uint treasureId) => { this._item.treasureId = treasureId; 	} ));
											
											// キャラクターの名前.
											DataParser	.parse<string>( item, "name", 
																			((string name) => { this._item.characterName = name; 	} ));
											
											// グレード.
											DataParser	.parse<uint>( item, "grade", 
																			((uint grade) => { this._item.rankingGrade = RankingGrade.getByServerValue( grade ); 	} ));
																			
										} ));
	}

	//=========================================================================
	/// <summary>
	/// 冒険の書の報酬のクラス.
	/// </summary>
	public class Item
	{
		/// <summary>
		/// Set from the server's numeric treasureType by a direct cast to Treasure.TYPE.
		/// </summary>
		private Treasure.TYPE _treasureType;	// 宝箱の種類.
		private uint _treasureId;				// 宝箱のID.
		private string _characterName;			// キャラクターの名前.
		/// <summary>
		/// Holds the object returned by RankingGrade.getByServerValue for the server's numeric
		/// grade, not the raw number.
		/// </summary>
		private RankingGrade _rankingGrade;		// グレード.

		//-------------------------------------------------------------------------
		/// <summary>
		/// 宝箱の種類を取得、または設定.
		/// </summary>
		public Treasure.TYPE treasureType
		{
			get{ return this._treasureType; 	}
			set{ this._treasureType = value; 	}
		}

		/// <summary>
		/// 宝箱のIDを取得、または設定.
		/// </summary>
		public uint treasureId
		{
			get{ return this._treasureId; 	}
			set{ this._treasureId = value; 	}
		}

		/// <summary>
		/// 夢限のキャラクターの名前を取得、または設定.
		/// </summary>
		public string characterName
		{
			get{ return this._characterName; 	}
			set{ this._characterName = value; 	}
		}
		
		/// <summary>
		/// グレードを取得、または設定.
		/// </summary>
		public RankingGrade rankingGrade
		{
			get{ return this._rankingGrade; 	}
			set{ this._rankingGrade = value; 	}
		}
	}
}
