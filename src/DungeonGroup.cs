/*
 * Keeps one dungeon group's pending action logs, sorted by log ID, and its heritages keyed by
 * heritage ID, and merges both from server save data. deserializeServerSave adds logs it has not
 * seen and refreshes every listed one, but it never drops a log. Logs leave only through the pop
 * methods, each of which hands back one kind of log and takes it out of the store through
 * popActionLogs. Heritages, by contrast, are mirrored to the server's list: listed ones are
 * created or refreshed and all others are removed. getHeritage asserts the ID is present, so
 * isExistsHeritage is the check to use when an ID may be absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダンジョンのグループ情報
/// </summary>
public class DungeonGroup : AbstractData, IServerSaveData
{
	/// <summary>
	/// The constructor asserts that a group is never built with this value.
	/// </summary>
	public const uint INVALID_GROUP_ID = 0;
	/// <summary>
	/// Named subclass so every pop method shares one return type; enumerating it yields logs in
	/// ascending log ID order.
	/// </summary>
	public class SortedDungeonActLogs : SortedList<uint, DungeonActionLog>
	{
	}

	private uint _groupId;
	/// <summary>
	/// Swapped for a new collection on each non-empty pop rather than edited in place.
	/// </summary>
	private SortedDungeonActLogs _actionLogs = new SortedDungeonActLogs();
	/// <summary>
	/// Non-generic table whose keys are boxed uint heritage IDs, so a lookup must pass a uint, not
	/// an int, to find a match.
	/// </summary>
	private Hashtable _heritages = new Hashtable();

	public DungeonGroup( uint groupId )
	{
		Sys.assert( groupId != INVALID_GROUP_ID, "groupId is invalid." );

		_groupId = groupId;
	}

	/// <summary>
	/// グループID
	/// </summary>
	public uint groupId
	{
		get { return _groupId; }
	}

	// =========================================================================
	/// <summary>
	/// 指定キャラクターのアクションログを移動アクションログに絞り込んで取得
	/// 取得したアクションログは削除する
	/// </summary>
	/// <param name="removeCharaCode"></param>
	/// <returns></returns>
	public SortedDungeonActLogs popMoveActionLogs( string removeCharaCode )
	{
		SortedDungeonActLogs results = popActionLogs( delegate( DungeonActionLog log )
		{
			DungeonActionLog.DeltaData.TYPE logType = log.deltaData.type;
			return ( logType == DungeonActionLog.DeltaData.TYPE.USE_MOVE );
		}, removeCharaCode );
		return results;
	}

	/// <summary>
	/// 指定キャラクターのアクションログを協力アクションログに絞り込んで取得
	/// 取得したアクションログは削除する
	/// </summary>
	/// <param name="removeCharaCode"></param>
	/// <returns></returns>
	public SortedDungeonActLogs popCoopActionLogs( string removeCharaCode )
	{
		SortedDungeonActLogs results = popActionLogs( delegate( DungeonActionLog log )
		{
			DungeonActionLog.DeltaData.TYPE logType = log.deltaData.type;
			return ( logType == DungeonActionLog.DeltaData.TYPE.USE_COOP );
		}, removeCharaCode );
		return results;
	}

	/// <summary>
	/// 指定キャラクターのアクションログを脱出アクションログに絞り込んで取得
	/// 取得したアクションログは削除する
	/// </summary>
	/// <param name="removeCharaCode"></param>
	/// <returns></returns>
	public SortedDungeonActLogs popExitActionLogs( string removeCharaCode )
	{
		SortedDungeonActLogs results = popActionLogs( delegate( DungeonActionLog log )
		{
			DungeonActionLog.DeltaData.TYPE logType = log.deltaData.type;
			return ( logType == DungeonActionLog.DeltaData.TYPE.EXIT );
		}, removeCharaCode );
		return results;
	}

	/// <summary>
	/// Returns every log not of a kind handled elsewhere. MOVE and USE_MOVE are excluded, so
	/// USE_MOVE logs stay for popMoveActionLogs whichever of the two runs first.
	/// </summary>
	public SortedDungeonActLogs popUpdateActionLogs( string removeCharaCode )
	{
		SortedDungeonActLogs results = popActionLogs( delegate( DungeonActionLog log )
		{
			DungeonActionLog.DeltaData.TYPE logType = log.deltaData.type;
			// None of the pop filters in this class matches MOVE, so no pop method ever removes
			// MOVE logs from the store.
			return !( logType == DungeonActionLog.DeltaData.TYPE.MOVE ||
					  logType == DungeonActionLog.DeltaData.TYPE.USE_MOVE ||
					  logType == DungeonActionLog.DeltaData.TYPE.USE_COOP ||
					  logType == DungeonActionLog.DeltaData.TYPE.EXIT ||
					  logType == DungeonActionLog.DeltaData.TYPE.FINISH ||
					  logType == DungeonActionLog.DeltaData.TYPE.ELIMINATE ||
					  logType == DungeonActionLog.DeltaData.TYPE.QUESTION_RESULT );
		}, removeCharaCode );
		return results;
	}

	public SortedDungeonActLogs popQuestionResultActionLogs( string removeCharaCode )
	{
		SortedDungeonActLogs results = popActionLogs( delegate( DungeonActionLog log )
		{
			DungeonActionLog.DeltaData.TYPE logType = log.deltaData.type;
			return ( logType == DungeonActionLog.DeltaData.TYPE.QUESTION_RESULT );
		}, removeCharaCode );
		return results;
	}

	/// <summary>
	/// Declared with the base SortedList type, but the object returned is a SortedDungeonActLogs
	/// like the other pop methods return.
	/// </summary>
	public SortedList<uint, DungeonActionLog> popFinishActionLogs( string removeCharaCode )
	{
		SortedDungeonActLogs results = popActionLogs( delegate( DungeonActionLog log )
		{
			DungeonActionLog.DeltaData.TYPE logType = log.deltaData.type;
			return ( logType == DungeonActionLog.DeltaData.TYPE.FINISH );
		}, removeCharaCode );
		return results;
	}

	public SortedDungeonActLogs popEliminateActionLogs( string removeCharaCode )
	{
		SortedDungeonActLogs results = popActionLogs( delegate( DungeonActionLog log )
		{
			DungeonActionLog.DeltaData.TYPE logType = log.deltaData.type;
			return ( logType == DungeonActionLog.DeltaData.TYPE.ELIMINATE );
		}, removeCharaCode );
		return results;
	}

	// =========================================================================
	/// <summary>
	/// 指定したヘリテージを取得する
	/// </summary>
	/// <param name="heritageId"></param>
	/// <returns></returns>
	public DungeonHeritage getHeritage( uint heritageId )
	{
		Sys.assert( _heritages.ContainsKey( heritageId ), "unknown heritageId." );
		return ( DungeonHeritage )_heritages[ heritageId ];
	}

	/// <summary>
	/// 全てのヘリテージを取得する
	/// </summary>
	/// <returns></returns>
	public DungeonHeritage[] getAllHeritages()
	{
		// Array order follows Hashtable enumeration, not heritage ID order.
		DungeonHeritage[] results = new DungeonHeritage[ _heritages.Count ];
		_heritages.Values.CopyTo( results, 0 );
		return results;
	}

	public bool isExistsHeritage( uint heritageId )
	{
		return _heritages.ContainsKey( heritageId );
	}

	// =========================================================================

	public void deserializeServerSave( Dictionary<string, object> data )
	{
		DataParser.parse<List<object>>( data, "actionLogs", delegate( List<object> actionLogs )
		{
			// Each element is cast to a dictionary; an element of any other type throws
			// InvalidCastException.
			foreach( Dictionary<string, object> actionLog in actionLogs )
			{
				DataParser.parse<uint>( actionLog, "logId", delegate( uint logId )
				{
					// ローカルのログIDにログが存在しないなら新規ログを追加する
					if( !_actionLogs.ContainsKey( logId ) )
					{
						_actionLogs.Add( logId, new DungeonActionLog( logId ) );
					}

					// ローカルのログにサーバー側のシリアライズしたデータの内容を再現する
					getActionLog( logId ).deserializeServerSave( actionLog );
				} );
			}
		} );

		// Snapshot of the IDs held before the merge. Each ID the server sends is struck off below,
		// and whatever remains is removed at the end. If the heritages callback never runs, every
		// current heritage is removed.
		List<uint> vanishedHeritageIds = new List<uint>();
		DungeonHeritage[] currentHeritages = getAllHeritages();
		foreach( DungeonHeritage heritage in currentHeritages )
		{
			vanishedHeritageIds.Add( heritage.heritageId );
		}

		DataParser.parse<List<object>>( data, "heritages", delegate( List<object> heritages )
		{
			foreach( Dictionary<string, object> heritage in heritages )
			{
				DataParser.parse<uint>( heritage, "heritageId", delegate( uint heritageId )
				{
					if( !_heritages.ContainsKey( heritageId ) )
					{
						// ローカルのヘリテージIDにヘリテージが存在しないなら新規ヘリテージを追加する
						addHeritage( heritageId );
					}

					// ローカルのヘリテージにサーバー側のシリアライズしたデータの内容を再現する
					getHeritage( heritageId ).deserializeServerSave( heritage );

					// For an ID added just above this is a no-op, since it was not in the
					// snapshot.
					vanishedHeritageIds.Remove( heritageId );
				} );
			}
		} );

		// サーバー側から届いていない(存在しない)ヘリテージは消えたとみなして削除する
		vanishedHeritageIds.ForEach( delegate( uint heritageId )
		{
			removeHeritage( heritageId );
		} );
	}

	// =========================================================================
	private DungeonActionLog getActionLog( uint logId )
	{
		Sys.assert( _actionLogs.ContainsKey( logId ), "unknown logId. " + logId );
		return _actionLogs[ logId ];
	}

	/// <summary>
	/// Splits the store in one pass: logs the filter accepts go to the result, and the rest are
	/// kept. An accepted log whose characterCode equals a non-empty removeCharaCode goes to
	/// neither, so it is discarded. Example: with logs 1 (USE_MOVE by A), 2 (EXIT by B) and 3
	/// (USE_MOVE by B), popMoveActionLogs("A") returns {3}, drops 1 and leaves {2}.
	/// </summary>
	private SortedDungeonActLogs popActionLogs( Func<DungeonActionLog, bool> filter, string removeCharaCode )
	{
		SortedDungeonActLogs results = new SortedDungeonActLogs();

		// 該当のアクションログが無いなら何もしない
		if( _actionLogs.Count <= 0 )
		{
			// Returning here leaves _actionLogs untouched.
			return results;
		}
		
		// 残存アクションログ用のコレクション
		SortedDungeonActLogs logs = new SortedDungeonActLogs();
		
		// ログを走査する
		foreach( KeyValuePair<uint, DungeonActionLog> pair in _actionLogs )
		{
			// Survivors are gathered into a new list and swapped in after the loop, because
			// removing entries from _actionLogs while enumerating it would throw
			// InvalidOperationException.
			uint logId = pair.Key;
			DungeonActionLog log = pair.Value;

			// フィルタに該当したなら取得結果に追加する
			if( filter( log ) == true )
			{
				// 削除対象キャラでフィルタする
				if( !string.IsNullOrEmpty( removeCharaCode ) &&
					log.characterCode == removeCharaCode )
				{
					// A skipped log lands in neither collection, so the swap after the loop
					// deletes it.
					continue;
				}
				
				results.Add( logId, log );
			}
			// 絞り込めなかったなら残存アクションログに追加する
			else
			{
				logs.Add( logId, log );
			}
		}

		// ログのコレクションを差し替える
		_actionLogs = logs;

		return results;
	}

	private void addHeritage( uint heritageId )
	{
		_heritages.Add( heritageId, new DungeonHeritage( heritageId ) );
	}

	private void removeHeritage( uint heritageId )
	{
		_heritages.Remove( heritageId );
	}
}
