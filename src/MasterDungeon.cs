/*
 * Master record for one dungeon. The constructor takes its random events, rewards, per-floor BGM
 * ranges and clear messages, and deserializeMaster then fills names, asset paths, series data and
 * floor settings from one CSV row. Clear messages are split once at construction into a
 * first-clear list and into groups keyed by messageId, from which getClearMsgWithRandom picks a
 * whole group. Series ids and levels are parallel arrays parsed from "$"-separated cells and must
 * have equal length, which getSeriesLevel relies on. BGM lookups fall back to the dungeon-wide
 * names unless a floor is given and a MasterDungeonBgm range covers it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダンジョンのマスターデータ.
/// </summary>
public class MasterDungeon : AbstractData, IMasterData
{
	//=========================================================================
	// 定数.
	//=========================================================================
	/// <summary>
	/// ダンジョンのIDが無効である場合のID.
	/// </summary>
	public const uint INVALID_DUNGEON_ID = 0;
	/// <summary>
	/// 宝箱取得時のパラメータ指定値.
	/// </summary>
	public const int TREASURE_PARAM_ALL = -1;
	/// <summary>
	/// リトライ無効に出来る時間が無効の場合の値.
	/// </summary>
	public const uint INVALID_DISABLE_RETRY_TIME = 0;

	//=========================================================================
	// プロパティ.
	//=========================================================================
	private uint _dungeonId;										// ダンジョンのID.
	/// <summary>
	/// Stored as given by the constructor; getRndEvent searches it linearly by uniqueId.
	/// </summary>
	private MasterDungeonRandomEvent[] _rndEvents;					// ランダムイベントのマスターデータ.
	private MasterDungeonReward[] _rewards;							// 報酬のマスターデータ.
	/// <summary>
	/// Messages whose firstDispFlg is true, kept in constructor input order; never null, even when
	/// no messages are given.
	/// </summary>
	private List<AbstractDungeonMessage> _firstClearMsgs = 			// 初回ダンジョンクリア後メッセージ.
		new List<AbstractDungeonMessage>();
	/// <summary>
	/// The remaining messages, grouped by messageId with each list in input order;
	/// getClearMsgWithRandom returns one of these lists.
	/// </summary>
	private Dictionary<uint, List<AbstractDungeonMessage>>			// ダンジョンクリア後メッセージのリスト.
		_clearMsgs = new Dictionary<uint, List<AbstractDungeonMessage>>();
	private string _name;											// ダンジョンの名称.
	private string _preName;										// 開放前に表示するダンジョンの名称.
	private string _subName;										// 補足の名称.
	private string _preSubName;										// 開放前に表示するダンジョンの補足の名称.
	private string _environmentDir;									// 背面部分となる背景やキャラクターのフォルダ.
	private string _additive2DDir;									// 前面部分となるエフェクトのフォルダ(Frontの省略形)(2D-PreHD版).
	private string _additive3DDir;									// 前面部分となるエフェクトのフォルダ(Frontの省略形)(3D-HD版).
	private string[] _additive2DPrefabs;							// 前面部分となるエフェクトのPrefab(2D).
	private string[] _additive3DPrefabs;							// 前面部分となるエフェクトのPrefab(3D).
	private string _backimageName; 									// マップ背景画像.
	private string _desc; 											// 説明文.
	private string _preDesc; 										// 開放前説明文.
	private string _prefabName; 									// ダンジョン選択画面用Prefab名.
	private string _disabledImageName; 								// 挑戦不可用の画像名.
	/// <summary>
	/// Parallel to _seriesLevels: the level at index i belongs to the series id at index i.
	/// </summary>
	private uint[] _seriesIds;										// 挑戦できるシリーズID用配列.
	private uint[] _seriesLevels;									// シリーズIDに対応した必要レベル用配列.
	/// <summary>
	/// A value of 0 equals INVALID_DISABLE_RETRY_TIME.
	/// </summary>
	private uint _disableRetryTime;									// リトライを無効に出来る場合の時間.
	private Vector2 _prefabPos = Vector2.zero;						// ダンジョン選択画面用prefabの位置.
	/// <summary>
	/// Defaults to 600. deserializeMaster never reads it, so within this class only setDebugParam
	/// changes it. appearTimeSec multiplies it by 60.
	/// </summary>
	private uint _appearTime = 600;									// ダンジョンの出現時期.
	/// <summary>
	/// Dungeon-wide default returned by getFieldBgmName when no floor range applies.
	/// </summary>
	private string _fieldBgmName;									// ダンジョン内フィールドで流すBGM名.
	/// <summary>
	/// Dungeon-wide default returned by getBattleBgmName when no floor range applies.
	/// </summary>
	private string _battleBgmName;									// ダンジョン内戦闘で流すBGM名.
	/// <summary>
	/// Parsed from the floorCount column and exposed through floorCount; no other method of this
	/// class reads it.
	/// </summary>
	private uint _floorCount;										// フロア数.
	private uint[] _rechallengeFloors;								// 再挑戦最終フロア用配列.
	private bool _dispFloorEnabled;									// フロア数表示が有効か.
	/// <summary>
	/// Starts at 1, which means no scaling. The CSV gives it as a percentage, which
	/// deserializeMaster divides by 100.
	/// </summary>
	private float _clearBonusRate = 1f;								// クリアボーナスの倍率用.
	/// <summary>
	/// Floor ranges that override the BGM; may be null, which every BGM lookup checks before
	/// iterating.
	/// </summary>
	private MasterDungeonBgm[] _bgms;								// フロアごとのBGM情報.

	//=========================================================================
	/// <summary>
	/// ダンジョンのIDと、各種データを指定して、初期化します.
	/// </summary>
	/// <param name="dungeonId">ダンジョンのID.</param>
	public MasterDungeon( uint dungeonId, MasterDungeonRandomEvent[] rndEvents, MasterDungeonReward[] rewards, AbstractDungeonMessage[] clearMsgs, MasterDungeonBgm[] bgms )
	{
		// Zero is INVALID_DUNGEON_ID and fails this assertion.
		Sys.assert( dungeonId != INVALID_DUNGEON_ID, "dungeon id is invalid." );
		this._dungeonId = dungeonId;
		this._rndEvents = rndEvents;
		this._rewards = rewards;
		this._bgms = bgms;

		// ダンジョンクリア後メッセージ.
		if( clearMsgs == null || clearMsgs.Length <= 0 )
		{
			// The event, reward and BGM arrays are already stored at this point, and both message
			// containers stay empty but non-null.
			return;
		}

		// Each message goes to exactly one container, decided by firstDispFlg.
		foreach( AbstractDungeonMessage clearMsg in clearMsgs )
		{
			// 初回の場合.
			if( clearMsg.firstDispFlg == true )
			{
				// First-clear messages go only to this list and are not placed in any group.
				this._firstClearMsgs.Add( clearMsg );
				continue;
			}
			
			// 存在しない場合は追加する.
			if( this._clearMsgs.ContainsKey( clearMsg.messageId ) == false )
			{
				// A new messageId starts an empty group before the add below.
				this._clearMsgs.Add( clearMsg.messageId, new List<AbstractDungeonMessage>() );
			}
			// Appends in input order, so a group keeps the order of the constructor's array.
			this._clearMsgs[ clearMsg.messageId ].Add( clearMsg );
		}
	}

	/// <summary>
	/// ダンジョンのIDを取得します.
	/// </summary>
	public uint dungeonId
	{
		get{ return this._dungeonId; }
	}

	/// <summary>
	/// ランダムイベントのマスターデータを取得します.
	/// </summary>
	public MasterDungeonRandomEvent[] rndEvents
	{
		get{ return this._rndEvents; }
	}

	/// <summary>
	/// 報酬のマスターデータを取得します.
	/// </summary>
	public MasterDungeonReward[] rewards
	{
		get{ return this._rewards; }
	}

	/// <summary>
	/// 初回ダンジョンクリア後メッセージを取得します.
	/// </summary>
	public List<AbstractDungeonMessage> firstClearMsgs
	{
		// Returns the internal list itself, so changes made by a caller change this dungeon's
		// data.
		get{ return this._firstClearMsgs; }
	}

	/// <summary>
	/// ダンジョンの名称を取得します.
	/// </summary>
	public string name
	{
		get{ return this._name; }
	}
	
	/// <summary>
	/// 開放前に表示するダンジョンの名称を取得します.
	/// </summary>
	public string preName
	{
		get{ return this._preName; }
	}
	
	/// <summary>
	/// 補足の名称を取得します.
	/// </summary>
	public string subName
	{
		get{ return this._subName; }
	}
	
	/// <summary>
	/// 開放前に表示するダンジョンの補足の名称を取得します.
	/// </summary>
	public string preSubName
	{
		get{ return this._preSubName; }
	}

	/// <summary>
	/// ダンジョンの出現時期を取得します.
	/// </summary>
	public uint appearTime
	{
		get{ return this._appearTime; }
	}

	/// <summary>
	/// ダンジョンの出現時期を秒数で取得します.
	/// </summary>
	public uint appearTimeSec
	{
		// Example: the default appearTime of 600 gives 36000.
		get{ return this.appearTime * 60; }
	}

	/// <summary>
	/// 背面部分となる背景やキャラクターのフォルダを取得します.
	/// </summary>
	public string environmentDir
	{
		get{ return this._environmentDir; }
	}

	/// <summary>
	/// 前面部分となるエフェクトのフォルダ(Frontの省略形)(2D-PreHD版)を取得します.
	/// </summary>
	public string additive2DDir
	{
		get{ return this._additive2DDir; }
	}

	/// <summary>
	/// 前面部分となるエフェクトのフォルダ(Frontの省略形)(3D-HD版)を取得します.
	/// </summary>
	public string additive3DDir
	{
		get{ return this._additive3DDir; }
	}
	
	/// <summary>
	/// 前面部分となるエフェクトのPrefab(2D)を取得します.
	/// </summary>
	public string[] additive2DPrefabs
	{
		get{ return this._additive2DPrefabs; }
	}
	
	/// <summary>
	/// 前面部分となるエフェクトのPrefab(3D)を取得します.
	/// </summary>
	public string[] additive3DPrefabs
	{
		get{ return this._additive3DPrefabs; }
	}

	/// <summary>
	/// マップ背景画像を取得します.
	/// </summary>
	public string backimageName
	{
		get{ return this._backimageName; }
	}

	/// <summary>
	/// 説明文を取得します.
	/// </summary>
	public string desc
	{
		get{ return this._desc; }
	}
	
	/// <summary>
	/// 開放前説明文を取得します.
	/// </summary>
	public string preDesc
	{
		get{ return this._preDesc; }
	}

	/// <summary>
	/// ダンジョン選択画面用Prefab名を取得します.
	/// </summary>
	public string prefabName
	{
		get{ return this._prefabName; }
	}
	
	/// <summary>
	/// 挑戦不可用の画像名を取得します.
	/// </summary>
	public string disabledImageName
	{
		get{ return this._disabledImageName; }
	}

	/// <summary>
	/// ダンジョン選択画面用prefabの位置を取得します.
	/// </summary>
	public Vector2 prefabPos
	{
		get{ return this._prefabPos; }
	}
	
	/// <summary>
	/// 挑戦できるシリーズID用配列を取得します.
	/// </summary>
	public uint[] seriesIds
	{
		// Returns the internal array; the matching levels are reached through getSeriesLevel.
		get{ return this._seriesIds; }
	}

	/// <summary>
	/// リトライを無効に出来る場合の時間を取得します.
	/// </summary>
	public uint disableRetryTime
	{
		// 0 here equals INVALID_DISABLE_RETRY_TIME, which is also the field's default.
		get{ return this._disableRetryTime; }
	}
	
	/// <summary>
	/// フロア数を取得します.
	/// </summary>
	public uint floorCount
	{
		get{ return this._floorCount; }
	}
	
	/// <summary>
	/// 再挑戦最終フロア用配列を取得します.
	/// </summary>
	public uint[] rechallengeFloors
	{
		get{ return this._rechallengeFloors; }
	}
	
	/// <summary>
	/// フロア数表示が有効かを取得します.
	/// </summary>
	public bool dispFloorEnabled
	{
		get{ return this._dispFloorEnabled; }
	}

	/// <summary>
	/// クリアボーナスの倍率を取得します.
	/// </summary>
	public float clearBonusRate
	{
		get{ return this._clearBonusRate; }
	}

	/// <summary>
	/// マスターデータのヘッダーと記録から、マスターデータを読み込みます.
	/// </summary>
	/// <param name="header">ヘッダー.</param>
	/// <param name="data">記録.</param>
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data )
	{
		// Both rows are required; each column below is looked up by name through the header row.
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		// Overwrites the id given to the constructor with the row's value.
		HeaderCSVObj.find( header, data, "dungeonId",			(( string dungeonId ) => { this._dungeonId = uint.Parse( dungeonId ); 								} ));
		HeaderCSVObj.find( header, data, "name",			 	(( string name ) => { this._name = name; 															} ));
		HeaderCSVObj.find( header, data, "preName",			 	(( string preName ) => { this._preName = preName; 													} ));
		HeaderCSVObj.find( header, data, "subName",			 	(( string subName ) => { this._subName = subName; 													} ));
		HeaderCSVObj.find( header, data, "preSubName",		 	(( string preSubName ) => { this._preSubName = preSubName; 											} ));
		HeaderCSVObj.find( header, data, "envDir",			 	(( string envDir ) => { this._environmentDir = envDir; 												} ));
		HeaderCSVObj.find( header, data, "stageDir",		 	(( string stageDir ) => { this._additive2DDir = stageDir; 											} ));
		HeaderCSVObj.find( header, data, "stage3DDir",		 	(( string stageDir ) => { this._additive3DDir = stageDir; 											} ));
		// Cells are "$"-separated lists, so "a$b" becomes ["a", "b"]; an empty cell gives a
		// one-element array holding an empty string.
		HeaderCSVObj.find( header, data, "additive2dPrefabs",	(( string additive2DPrefabs ) => { this._additive2DPrefabs = additive2DPrefabs.Split( '$' );		} ));
		HeaderCSVObj.find( header, data, "additive3dPrefabs",	(( string additive3DPrefabs ) => { this._additive3DPrefabs = additive3DPrefabs.Split( '$' ); 		} ));
		HeaderCSVObj.find( header, data, "backimageName",	 	(( string backimageName ) => { this._backimageName = backimageName; 								} ));
		HeaderCSVObj.find( header, data, "desc",			 	(( string desc ) => { this._desc = desc; 															} ));
		HeaderCSVObj.find( header, data, "preDesc",			 	(( string preDesc ) => { this._preDesc = preDesc; 													} ));
		HeaderCSVObj.find( header, data, "prefabName",		 	(( string prefabName ) => { this._prefabName = prefabName; 											} ));
		HeaderCSVObj.find( header, data, "disabledImageName",	(( string disabledImageName ) => { this._disabledImageName = disabledImageName; 					} ));
		HeaderCSVObj.find( header, data, "dungeonBGM",		 	(( string dungeonBgm ) => { this._fieldBgmName = dungeonBgm; 										} ));
		HeaderCSVObj.find( header, data, "battleBGM",		 	(( string battleBgm ) => { this._battleBgmName = battleBgm; 										} ));
		
		HeaderCSVObj.find( header, data, "floorCount",			 	(( string floorCount ) => { this._floorCount = uint.Parse( floorCount ); 						} ));
		// The cell is an integer percentage: "150" gives 1.5 and "100" gives 1.0. A value with a
		// decimal point fails uint.Parse.
		HeaderCSVObj.find( header, data, "clearBonusRate",			(( string clearBonusRate ) => { this._clearBonusRate = (float)uint.Parse( clearBonusRate ) * 0.01f; } ));
		
		// ダンジョン選択画面用prefabの位置.
		HeaderCSVObj.find( header, data, "prefabPos", 
								(( string prefabPos ) =>
								{
									// Expected as "x$y", so "120.5$-40" gives (120.5, -40); parts
									// after the second are ignored.
									string[] prefabPosArr = prefabPos.Split( '$' );
									Sys.assert( 1 < prefabPosArr.Length, "prefab pos is invalid." );
									
									// InvariantCulture makes '.' the decimal separator regardless
									// of the device locale.
									this._prefabPos = new Vector2( float.Parse( prefabPosArr[0], System.Globalization.CultureInfo.InvariantCulture ), float.Parse( prefabPosArr[1], System.Globalization.CultureInfo.InvariantCulture ) ); 										
								} ));
								
		// シリーズIDのデータを解析する.
		HeaderCSVObj.find( header, data, "seriesIds", 
								(( string seriesIds ) =>
								{
									// 値を分解する.
									string[] seriesIdsArr = seriesIds.Split( '$' );
									// Example: "1$4$7" gives [1, 4, 7]. Every part must be an
									// unsigned integer, or uint.Parse throws.
									List<uint> seriesIdList = new List<uint>();
									foreach( string seriesId in seriesIdsArr )
									{
										seriesIdList.Add( uint.Parse( seriesId ) );
									}
									
									// リストを配列に変換する.
									this._seriesIds = seriesIdList.ToArray();
								} ));


		// シリーズに対応したレベルのデータを解析する.
		HeaderCSVObj.find( header, data, "seriesLevels", 
								(( string seriesLevels ) =>
								{
									// 値を分解する.
									string[] levelArr = seriesLevels.Split( '$' );
									List<uint> levelList = new List<uint>();
									foreach( string level in levelArr )
									{
										levelList.Add( uint.Parse( level ) );
									}
									
									// リストを配列に変換する.
									this._seriesLevels = levelList.ToArray();
								} ));
		
		// Placed after both cells are parsed. getSeriesLevel indexes _seriesLevels with positions
		// found in _seriesIds, so the two lengths must agree.
		Sys.assert( this._seriesIds.Length == this._seriesLevels.Length, "seriesIds and seriesLevels is not match length." );
		
		// 再挑戦の最終フロアのデータを解析する.
		HeaderCSVObj.find( header, data, "rechallengeFloors", 
								(( string rechallengeFloors ) =>
								{
									// 値を分解する.
									string[] rechallengeFloorsArr = rechallengeFloors.Split( '$' );
									// Same "$"-separated unsigned-integer format as seriesIds.
									List<uint> rechallengeFloorList = new List<uint>();
									foreach( string rechallengeFloor in rechallengeFloorsArr )
									{
										rechallengeFloorList.Add( uint.Parse( rechallengeFloor ) );
									}
									
									// リストを配列に変換する.
									this._rechallengeFloors = rechallengeFloorList.ToArray();
								} ));
		
		// リトライ無効に出来る時間を設定.
		HeaderCSVObj.find( header, data, "disableRetryTime", 
								(( string disableRetryTime ) => { this._disableRetryTime = uint.Parse( disableRetryTime ); } ));
		
		// フロア数の表示が有効か.
		HeaderCSVObj.find( header, data, "dispFloorEnabled", 
								(( string dispFloorEnabled ) => { this._dispFloorEnabled = bool.Parse( dispFloorEnabled ); } ));
	}

	/// <summary>
	/// イベントIDを指定して、ランダムイベントのマスターデータを取得します.
	/// </summary>
	/// <param name="uniqueId">ユニークID.</param>
	public MasterDungeonRandomEvent getRndEvent( uint uniqueId )
	{
		// Returns the first event whose uniqueId matches; any duplicates after it are never
		// reached.
		foreach( MasterDungeonRandomEvent rndEvent in this._rndEvents )
		{
			if( rndEvent.uniqueId != uniqueId )
			{
				continue;
			}
			
			return rndEvent;
		}
		
		// When nothing matches, the assertion fires and callers receive null.
		Sys.assert( false, "event not found. " + uniqueId );
		return null;
	}

	/// <summary>
	/// デバッグ用のパラメーターを設定をします.
	/// </summary>
	public void setDebugParam( string name, string subName, uint appearTime, string[] additive2DPrefabs, string[] additive3DPrefabs,	
		string desc, string prefabName, Vector2 prefabPos )
	{
		// Overwrites display fields directly; the two arrays are stored as given, not copied.
		this._name = name;
		this._subName = subName;
		this._appearTime = appearTime;
		this._additive2DPrefabs = additive2DPrefabs;
		this._additive3DPrefabs = additive3DPrefabs;
		this._desc = desc;
		this._prefabName = prefabName;
		this._prefabPos = prefabPos;
	}
	
	//-------------------------------------------------------------------------
	/// <summary>
	/// シリーズIDから、次のシリーズIDを取得する.
	/// </summary>
	public uint getNextSeriesId( uint currentSeriesId )
	{
		// The result is 0 when currentSeriesId is absent or is the last entry. Example: with ids
		// [3, 5, 8], 3 gives 5, 5 gives 8, and 8 or 9 gives 0.
		uint nextSeriesId = 0;
		for( int i = 0; i < this._seriesIds.Length; i++ )
		{
			// 現在のシリーズのIDと違えば処理を行わない.
			if( this._seriesIds[i] != currentSeriesId )
			{
				continue;
			}

			// 最後のシリーズならば処理を行わない.
			if( ( this._seriesIds.Length <= ( i + 1 ) ) )
			{
				// For the last entry there is no next id, so the 0 set above is returned.
				break;
			}
			
			// 次のシリーズID.
			nextSeriesId = this._seriesIds[ i + 1 ];
			// Only the first occurrence of currentSeriesId is considered.
			break;
		}
		
		return nextSeriesId;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// ダンジョンのクリア後メッセージをランダムで取得する.
	/// </summary>
	public List<AbstractDungeonMessage> getClearMsgWithRandom()
	{
		// 存在しなければ終了.
		if( this._clearMsgs.Count <= 0 )
		{
			// There are no grouped messages; first-clear messages are not considered here.
			return null;
		}
		
		// キーを取得して、ランダム値の生成をする.
		List<uint> keys = new List<uint>();
		// Keys are copied into a list so that a random index can select one.
		foreach( KeyValuePair<uint, List<AbstractDungeonMessage>> pair in this._clearMsgs )
		{
			keys.Add( pair.Key );
		}
		
		// UnityEngine.Random.Range with int arguments excludes the upper bound, so the index runs
		// from 0 to keys.Count - 1, and each group is equally likely regardless of its size.
		int randomNum = UnityEngine.Random.Range( 0, keys.Count );
		// Returns the stored list itself, holding every message of the chosen messageId.
		return this._clearMsgs[ keys[ randomNum ] ];
	}
	
	//-------------------------------------------------------------------------
	/// <summary>
	/// シリーズIDから、シリーズのレベルを取得する.
	/// </summary>
	public uint getSeriesLevel( uint seriesId )
	{
		// Returns 0 for an unknown series id. Example: ids [3, 5] with levels [10, 20] give 20 for
		// 5 and 0 for 4.
		uint seriesLevel = 0;
		for( int i = 0; i < this._seriesIds.Length; i++ )
		{
			// 現在のシリーズのIDと違えば処理を行わない.
			if( this._seriesIds[i] != seriesId )
			{
				continue;
			}
			
			// 現在のシリーズに対応したレベル.
			seriesLevel = this._seriesLevels[i];
			break;
		}
		
		return seriesLevel;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// フロアIDを指定してフィールド上で流すBGM名を取得します.
	/// </summary>
	public string getFieldBgmName( uint floorId = 0 )
	{
		string bgmName = this._fieldBgmName;
		
		// ダンジョンのBGMが存在しないか、フロア指定が0の場合はダンジョンの初期設定を返す.
		if( this._bgms == null || floorId == 0 )
		{
			// Without an explicit floor or any ranges, the dungeon-wide field BGM is used.
			return bgmName;
		}
		
		// フロアの指定がある場合.
		foreach( MasterDungeonBgm bgm in this._bgms )
		{
			// 指定フロアが範囲外の場合は次に.
			if( bgm.startFloorId > floorId || bgm.endFloorId < floorId )
			{
				// Ranges are inclusive at both ends. Example: ranges 1-5 "A" and 6-10 "B" give "B"
				// for floor 7 and the default for floor 12.
				continue;
			}
			
			// データを設定してループを抜ける.
			bgmName = bgm.fieldBgmName;
			// When ranges overlap, the first covering range wins.
			break;
		}

		return bgmName;
	}

	/// <summary>
	/// フロアIDを指定してバトル中に流すBGM名を取得します.
	/// </summary>
	public string getBattleBgmName( uint floorId = 0 )
	{
		// Mirrors getFieldBgmName but reads battle names from the same floor ranges.
		string bgmName = this._battleBgmName;
		
		// ダンジョンのBGMが存在しないか、フロア指定が0の場合はダンジョンの初期設定を返す.
		if( this._bgms == null || floorId == 0 )
		{
			// Same fallback as the field lookup: with no ranges or with floor 0, the default is
			// returned.
			return bgmName;
		}
		
		// フロアの指定がある場合.
		foreach( MasterDungeonBgm bgm in this._bgms )
		{
			// 指定フロアが範囲外の場合は次に.
			if( bgm.startFloorId > floorId || bgm.endFloorId < floorId )
			{
				// Inclusive range test; floors outside every range keep the dungeon-wide battle
				// BGM.
				continue;
			}
			
			// データを設定してループを抜ける.
			bgmName = bgm.battleBgmName;
			break;
		}
		
		return bgmName;
	}

	/// <summary>
	/// すべてのBGM名を取得する.
	/// </summary>
	public List<string> getAllDungeonBgmName()
	{
		// Used as a set: each name is both key and value, so a name listed for several floors
		// appears only once.
		Hashtable table = new Hashtable();
		
		// 初期フィールドBGM名を取得.
		if( string.IsNullOrEmpty( this._fieldBgmName ) == false )
		{
			// Empty defaults are left out so the list holds only real names.
			table[ this._fieldBgmName ] = this._fieldBgmName;
		}

		// 初期バトルBGM名を取得.
		if( string.IsNullOrEmpty( this._battleBgmName ) == false )
		{
			table[ this._battleBgmName ] = this._battleBgmName;
		}
		
		// BGMデータが無い場合はここまでの情報を返す.
		if( this._bgms == null )
		{
			// Without floor ranges, only the two dungeon-wide names are returned, and only those
			// that are set.
			return table.ToKeyList<string>();
		}
		
		foreach( MasterDungeonBgm bgm in this._bgms )
		{
			// フィールドBGM名を取得.
			string fieldBgmName = bgm.fieldBgmName;
			if( string.IsNullOrEmpty( fieldBgmName ) == false )
			{
				// Null or empty names are skipped, since Hashtable keys cannot be null.
				table[ fieldBgmName ] = fieldBgmName;
			}
			
			// バトルBGM名を取得.
			string battleBgmName = bgm.battleBgmName;
			if( string.IsNullOrEmpty( battleBgmName ) == false )
			{
				table[ battleBgmName ] = battleBgmName;
			}
		}

		// The order of the returned names follows the Hashtable and need not match the order in
		// which they were added.
		return table.ToKeyList<string>();
	}
	
	//=========================================================================
	/// <summary>
	/// ダンジョン宝箱取得時に使用するパラメータ.
	/// </summary>
	public class MasterDungeonTreasureSearchParam
	{
		/** フロア. ・ */
		private uint _floor;
		/** 宝箱の種類. ・ */
		private MasterTreasureBox.TYPE _boxType;
		/** 宝箱のランク. ・ */
		private Treasure.RANK _rank = Treasure.RANK.C;
		/** 宝箱の種類. */
		private MasterDungeonTreasure.TREASURE_TYPE _treasureType;
		/** 敵のマスターデータ. */
		private MasterEnemy _masterEnemy;
		/** ポイントのレベル. */
		private uint _pointLevel;

		//-------------------------------------------------------------------------
		/// <summary>
		/// フロアを取得、または設定.
		/// </summary>
		public uint floor
		{
			get{ return this._floor; 	}
			set{ this._floor = value; 	}
		}

		/// <summary>
		/// 宝箱の種類を取得、または設定.
		/// </summary>
		public MasterTreasureBox.TYPE boxType
		{
			get{ return this._boxType; 	}
			set{ this._boxType = value; 	}
		}

		/// <summary>
		/// 宝箱のランクを取得、または設定.
		/// </summary>
		public Treasure.RANK rank
		{
			// Defaults to Treasure.RANK.C until a caller sets it; the other fields start at their
			// type defaults.
			get{ return this._rank; 	}
			set{ this._rank = value; 	}
		}

		/// <summary>
		/// 宝箱の種類を取得、または設定.
		/// </summary>
		public MasterDungeonTreasure.TREASURE_TYPE treasureType
		{
			get{ return this._treasureType; 	}
			set{ this._treasureType = value; 	}
		}
		
		/// <summary>
		/// 敵のマスターデータを取得、または設定.
		/// </summary>
		public MasterEnemy masterEnemy
		{
			get{ return this._masterEnemy; 	}
			set{ this._masterEnemy = value; 	}
		}

		/// <summary>
		/// ポイントのレベルを取得、または設定.
		/// </summary>
		public uint pointLevel
		{
			get{ return this._pointLevel; 	}
			set{ this._pointLevel = value; 	}
		}
	}

	//=========================================================================
	/// <summary>
	/// ダンジョンイベント取得パラメータ.
	/// </summary>
	public class MasterDungeonEventSearchParam
	{
		/** フロア. ・ */
		private uint _floor;

		//-------------------------------------------------------------------------
		/// <summary>
		/// フロアを取得、または設定.
		/// </summary>
		public uint floor
		{
			get{ return this._floor; 	}
			set{ this._floor = value; 	}
		}
	}
	
	/// <summary>
	/// ダンジョン内アイテム選抜パラメータ.
	/// </summary>
	public class MasterDungeonSurveyTreasureSearchParam
	{
		/// <summary>
		/// フロアID.
		/// </summary>
		private uint _floorId;
		
		/// <summary>
		/// 取得済みアイテム数.
		/// </summary>
		private uint _count;
		
		/// <summary>
		/// レベル.
		/// </summary>
		private uint	_level;

		/// <summary>
		/// ダンジョン内アイテム選抜パラメータのコンストラクタ.
		/// </summary>
		public MasterDungeonSurveyTreasureSearchParam( uint floorId, uint count, uint level )
		{
			// All three values are fixed here; the class exposes them read-only.
			this._floorId = floorId;
			this._count = count;
			this._level = level;
		}
		
		/// <summary>
		/// フロアIDを取得.
		/// </summary>
		public uint floorId
		{
			get { return this._floorId; }
		}
		
		/// <summary>
		/// 取得済みアイテム数を取得.
		/// </summary>
		public uint count
		{
			get
			{
				return this._count;
			}
		}
		
		/// <summary>
		/// レベルを取得する.
		/// </summary>
		public uint level
		{
			get { return this._level; }
		}
	}
}
