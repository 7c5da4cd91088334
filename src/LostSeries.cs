/*
 * Tracks one series' collection state. Completion comes from the server save, while the
 * shown-presentation flag and the new flag are kept in the local save. At runtime the two local
 * flags change one way only: upCompleteViewedFlag only sets, dropNewFlag only clears.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * シリーズの入手状況. 
 */
public class LostSeries : AbstractData, ILocalSaveData, IServerSaveData {
	private MasterSeries _m;
	private bool _isCompleted;			// シリーズを集めたら立つフラグ. 
	private bool _isCompleteViewed;		// シリーズを集めて、シリーズゲット演出を表示したかフラグ.
	/// <summary>
	/// Starts true for a series that has no local save.
	/// </summary>
	private bool _isNew = true;

	public LostSeries( MasterSeries master ) {
		Sys.assert( master != null, "master is null." );
		_m = master;
	}

	//---------------------------------------------------
	// public.
	//---------------------------------------------------
	public MasterSeries m {
		get { return _m; }
	}
	public bool isCompleted {
		get { return _isCompleted; }
	}
	public bool isCompleteViewed {
		get { return _isCompleteViewed; }
	}
	public bool isNew {
		get { return _isNew; }
	}

	//---------------------------------------------------
	// public IServerSaveData.
	//---------------------------------------------------
	/**
	 * サーバーから復元.
	 */
	public void deserializeServerSave( Dictionary<string,object> data ) {
		// isCompleted is set only here; no method changes it locally.
		DataParser.parse( data, "completed", (bool isCompleted)=>{
			_isCompleted = isCompleted;
		});
	}

	//---------------------------------------------------
	// public ILocalSaveData.
	//---------------------------------------------------
	/**
	 * ローカルセーブ用のシリアライズ処理.
	 */
	public void serializeLocalSave( Dictionary<string,object> dstData ) {
		// Both local flags are written under the same two keys that deserializeLocalSave reads.
		dstData[ "isCompleteViewed" ] = _isCompleteViewed;
		dstData[ "isNew" ] = _isNew;
	}
	/**
	 * ローカルセーブからデシリアライズ処理.
	 */
	public void deserializeLocalSave( Dictionary<string,object> srcData ) {	
		DataParser.parse( srcData, "isCompleteViewed", (bool isCompleteViewed)=>{
			_isCompleteViewed = isCompleteViewed;
		});
		DataParser.parse( srcData, "isNew", (bool isNew)=>{
			_isNew = isNew;
		});
	}

	/**
	 * シリーズ完成演出を表示したかフラグを立てる.
	 */
	public void upCompleteViewedFlag() {
		// isCompleted is not checked before setting the flag.
		_isCompleteViewed = true;
	}

	/**
	 * 新規フラグを落とす.
	 */
	public void dropNewFlag() {
		_isNew = false;
	}
}
