/*
 * Holds one mission's user-side state: an ID fixed at construction, plus start time, time limit,
 * status and participant count restored from a server dictionary by deserializeServerSave. The
 * close time is derived from start time and limit, and the state can also be set directly from
 * outside.
 */
using System;
using System.Collections.Generic;

/**
 * ミッションのユーザーデータ.
 */
public class AbstractMission : AbstractData, IServerSaveData {
	public enum STATE {
		NONE,		// 無効.
		PROGRESS,	// 進行中.
		CLEAR,		// 完了.
		FAILED,		// 失敗.
	}

	protected uint _uid;	// 一意に割り振られる ID.
	protected STATE _state;

	protected uint _participantCount;
	protected DateTime _startTime = DateTime.MinValue;
	protected TimeSpan _limitTime = TimeSpan.MinValue;

	//=================================================
	// public 
	//=================================================
	public AbstractMission( uint uid ) {
		_uid = uid;
	}

	//---------------------------------------------------
	// public get.
	//---------------------------------------------------
	public uint uid {
		get { return _uid; }
	}
	public DateTime startTime {
		get { return _startTime; }
	}
	public DateTime closeTime {
		get { return _startTime + _limitTime; }
	}
	public STATE state {
		get { return _state; }
		set { _state = value; }
	}
	public uint participantCount {
		get { return _participantCount; }
	}

	//---------------------------------------------------
	// public IServerSaveData.
	//---------------------------------------------------
	virtual public void deserializeServerSave( Dictionary<string,object> data ) {
		DataParser.parse<string>( data, "startTime", (string v)=>{
			_startTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse(v);	// サーバーは UTC のみで返してくるので、.
		});
		DataParser.parse<int>( data, "limitTime", (int v)=>{
			// limitTime arrives as whole seconds, so a value of 3600 becomes a one-hour TimeSpan
			// and closeTime lands one hour after startTime.
			_limitTime = new TimeSpan( 0, 0, v );
		});
		DataParser.parse<int>( data, "status", (int v)=>{
			// The server's status integer is cast straight to STATE: 0 to 3 map to NONE, PROGRESS,
			// CLEAR and FAILED, and any other number is kept unnamed.
			_state = (STATE)v;
		});
		DataParser.parse<uint>( data, "totalCharacterJoin", (uint v)=>{
			_participantCount = v;
		});
	}

	/**
	 * デバッグ専用.
	 */
	public void setDebugTime(DateTime start, DateTime end) {
	}
}
