/*
 * Keeps a game clock anchored to the last server timestamp and advanced by
 * Time.realtimeSinceStartup, with every DateTime shifted by a fixed hour offset read in Awake.
 * setServerTimestamp resets the anchor. now() recomputes from the anchor at most once per frame,
 * because Update marks the cached value dirty each frame. Before any server timestamp arrives, the
 * anchor is the device's UTC time plus the offset.
 */
using UnityEngine;
using System;
using System.Collections;


/// <summary>
/// サーバーとの通信による時刻の同期を行う。
/// </summary>
public class TimeManager : SingletonBaseWithGameObject<TimeManager> {
	private static readonly DateTime UNIX_TIME_START = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

	/// <summary>
	/// Hour offset applied to every DateTime this class produces; Awake reads the "jn" entry, which
	/// is 9.
	/// </summary>
	private static readonly Hashtable TIME_OFFSETS = new Hashtable() {
		{ "jn", 9 },
	};


	private DateTime _updatedTime = DateTime.Now;
	private float _updatedRealTime;
	
	private DateTime _currentTime = DateTime.Now;
	private bool _dirty;

	private int _timeOffset;

	#region API

	public void setServerTimestamp( uint timestamp ) {
        this._updatedTime = this.getUnixTimeStart().AddSeconds( timestamp );
		this._currentTime = this._updatedTime;
		this._updatedRealTime = Time.realtimeSinceStartup;
		// Clearing _dirty makes now() return the server time exactly until the next Update.
		this._dirty = false;
    }

	/// <summary>
	/// 現在時刻を取得する。
	/// </summary>
	/// <returns>The now.</returns>
	public DateTime now() {
		if ( !this._dirty ) {
			return this._currentTime;
		}

		// Real time is independent of Time.timeScale, so slow motion in the game does not slow
		// this clock.
		float elapsedSec = ( Time.realtimeSinceStartup - this._updatedRealTime );
		this._currentTime = this._updatedTime.AddSeconds( elapsedSec );
		this._dirty = false;

		return this._currentTime;
	}


	/// <summary>
	/// 現在時刻を UNIX時間で取得する。
	/// </summary>
	/// <returns>The now ts.</returns>
	public uint nowTs() {
		// The offset cancels out: after setServerTimestamp(1000) and 2.5 real seconds with an
		// Update in between, this returns 1002, with the fraction truncated.
		return ( uint )( this.now() - getUnixTimeStart() ).TotalSeconds;
	}

	/// <summary> UNIX時間の開始時刻を取得。</summary>
	public DateTime getUnixTimeStart() {
		return this.convLocalTime( UNIX_TIME_START );
	}

	public DateTime parse( string dateStr ) {
		// Results are plain UTC, without the _timeOffset shift that now() carries.
		return DateTime.Parse( dateStr, null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal );
	}
	public bool tryParse( string dateStr, out DateTime date ) {
		return DateTime.TryParse( dateStr, null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out date );
	}

	public DateTime convLocalTime( DateTime src ) {
		// Shifts by whole hours only; the DateTime Kind is kept, so a UTC-kind input stays
		// UTC-kind despite the shift.
		return src.AddHours( this._timeOffset );
	}


	#endregion

	#region MonoBehaviours



	void Awake() {
		this._timeOffset = ( int )TIME_OFFSETS[ "jn" ];

		DateTime now = this.nowLocal();
		this._updatedTime = now;
		this._currentTime = now;
		this._updatedRealTime = Time.realtimeSinceStartup;
		this._dirty = true;
	}

	void Update() {
		this._dirty = true;
	}

	#endregion

	#region member methods

	private DateTime nowLocal() {
		return this.convLocalTime( DateTime.UtcNow );
	}

	#endregion

    

}
