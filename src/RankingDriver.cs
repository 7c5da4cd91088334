/*
 * Holds ranking seasons keyed by uint id, keeping only the newest (current) and next newest (last)
 * season ids seen from the server, with 0 meaning none. Server responses create or update season
 * objects and drop a last season that a newer one replaces. The local save writes every held
 * season under its id as a decimal string. Loading parses those keys back and fills in seasons
 * without setting the current or last ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------------------
//	ゲームシーン用ランキングデータドライバー.
//--------------------------------------------------------------------------------
public class RankingDriver : AbstractDriver, IServerSaveDriver, ILocalSaveDriver
{
	/// <summary>
	/// 0 means no current season; isExistCurrentSeason returns false and getCurrentSeason asserts
	/// in that case.
	/// </summary>
	uint _currentSeasonId;
	uint _lastSeasonId;
	Hashtable _seasons = new Hashtable();

	//----------------------------------------------------------------------------
	//	override.
	//----------------------------------------------------------------------------
	public RankingDriver() : base( new DRIVER_TYPE[] { DRIVER_TYPE.SERVER_SAVE, DRIVER_TYPE.LOCAL_SAVE } ) { }
	public string saveKey{ get{ return "ranking"; } }
	/// <summary>
	/// Order follows Hashtable enumeration and is not sorted by season id.
	/// </summary>
	public override List<AbstractData> getDatas()
	{
		var list = new List<AbstractData>();
		foreach( RankingSeason season in _seasons.Values ){ list.Add( season ); }
		return list;
	}
	public void updateFromServerSave( object response )
	{
		var seasons = response as List<object>;
		// A response that is not a list is ignored and leaves all state unchanged.
		if( seasons == null ){ return; }

		var unusedSeasonIds = new List<uint>();
		foreach( Dictionary<string, object> season in seasons )
		{
			// Example: starting empty, seasons 5, 3, 4 arrive in that order. 5 becomes current and
			// 3 becomes last. Then 4 beats last, so 3 is queued for removal and last becomes 4,
			// leaving seasons 5 and 4 held.
			DataParser.parse<uint>( season, "season", delegate( uint seasonId )
			{
				//現在/直前どちらのシーズンでもない場合、情報として保持しない.
				if( _currentSeasonId == 0u || seasonId > _currentSeasonId )
				{
					// A newer id pushes the old current down to last.
					_lastSeasonId = _currentSeasonId;
					_currentSeasonId = seasonId;
				}
				else if( seasonId < _currentSeasonId )
				{
					if( _lastSeasonId == 0u || seasonId > _lastSeasonId )
					{
						if( _lastSeasonId != 0 ){ unusedSeasonIds.Add( _lastSeasonId ); }
						_lastSeasonId = seasonId;
					}
				}
				// A repeat of the current or last id passes and updates the existing season; an id
				// older than last is skipped.
				if( seasonId != _currentSeasonId && seasonId != _lastSeasonId ){ return; }

				//追加or更新.
				if( !isExistSeason( seasonId ) ){ _seasons.Add( seasonId, new RankingSeason( seasonId ) ); }
				getSeason( seasonId ).deserializeServerSave( season );
			} );
		}

		// Removal waits until the loop ends, so a season added earlier in this call and then
		// replaced as last is dropped here.
		unusedSeasonIds.ForEach( delegate( uint seasonId )
		{
			_seasons.Remove( seasonId );
		} );
	}
	public IEnumerator updateToLocalSave( Dictionary<string, object> datas )
	{
		// The target is cleared first so ids no longer held are not left in the save.
		datas.Clear();
		foreach( RankingSeason season in _seasons.Values )
		{
			uint seasonId = season.seasonId;
			string key = seasonId.ToString();
			LocalSaveDataManager.serializeChild( datas, key, season );
		}
		yield break;
	}
	public IEnumerator updateFromLocalSave( Dictionary<string, object> datas )
	{
		foreach( var season in datas )
		{
			// uint.Parse throws on a key that is not a decimal number. A season already held is
			// reused rather than replaced.
			uint seasonId = uint.Parse( season.Key );
			if( !_seasons.ContainsKey( seasonId ) ){ _seasons.Add( seasonId, new RankingSeason( seasonId ) ); }
			getSeason( seasonId ).deserializeLocalSave( season.Value as Dictionary<string, object> );
		}
		yield break;
	}

	//----------------------------------------------------------------------------
	//	accessor.
	//----------------------------------------------------------------------------
	/// <summary>
	/// seasonIdに対応するシーズンランキングが保持されているか.
	/// </summary>
	public bool isExistSeason( uint seasonId ){ return _seasons.ContainsKey( seasonId ); }

	/// <summary>
	/// 現在のシーズンランキングが保持されているか.
	/// </summary>
	public bool isExistCurrentSeason()
	{
		if( _currentSeasonId == 0u ){ return false; }
		return isExistSeason( _currentSeasonId );
	}

	/// <summary>
	/// 直前のシーズンランキングが保持されているか.
	/// </summary>
	public bool isExistLastSeason()
	{
		if( _lastSeasonId == 0u ){ return false; }
		return isExistSeason( _lastSeasonId );
	}

	/// <summary>
	/// 対象のシーズンランキングを返却する.
	/// </summary>
	/// <returns>The season.</returns>
	/// <param name="seasonId">Season identifier.</param>
	public RankingSeason getSeason( uint seasonId )
	{
		// Asserts that the id is held; the current and last accessors also assert that their id is
		// non-zero.
		Sys.assert( _seasons.ContainsKey( seasonId ), "unknown seasonId. " + seasonId );
		return _seasons[ seasonId ] as RankingSeason;
	}

	/// <summary>
	/// 現在のシーズンランキングを返却する.
	/// </summary>
	public RankingSeason getCurrentSeason()
	{
		Sys.assert( _currentSeasonId != 0u, "no data current season." );
		return getSeason( _currentSeasonId );
	}

	/// <summary>
	/// 直前のシーズンランキングを返却する.
	/// </summary>
	public RankingSeason getLastSeason()
	{
		Sys.assert( _lastSeasonId != 0u, "no data last season." );
		return getSeason( _lastSeasonId );
	}

	//----------------------------------------------------------------------------
	//	public methods.
	//----------------------------------------------------------------------------
	/// <summary>
	/// 全てのシーズンランキングを破棄します。主にリセット時に使用.
	/// </summary>
	public void clear()
	{
		// Setting the ids to 0 makes both isExist checks return false until the next server
		// update.
		_seasons.Clear();
		_currentSeasonId = 0u;
		_lastSeasonId = 0u;
	}
}
