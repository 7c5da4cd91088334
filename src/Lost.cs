/*
 * Tracks the player's holdings of one diggable master entry. The count comes from the server save
 * and changes through add and sub, while the new flag lives only in the local save. The master is
 * exposed as treasure content together with its treasure type.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * アイテムや箱といった発掘できるもの.
 */
public class Lost : AbstractData, ILocalSaveData, IServerSaveData, IFoundTreasureContent {
	private IMasterLost _m;
	private uint _count; 
	/// <summary>
	/// Starts true, so an entry with no local save shows as new until dropNewFlag is called.
	/// </summary>
	private bool _isNew = true;

	public Lost( IMasterLost master ) {
		Sys.assert( master != null, "master is null." );
		_m = master;
	}

	/*
	 * IFoundTreasureContent.
	 */
	public ITreasureContent treasure {
		get { return _m; }
	}
	public Treasure.TYPE treasureType {
		get { return _m.treasureType; }
	}

	//---------------------------------------------------
	// public.
	//---------------------------------------------------
	public IMasterLost m {
		get { return _m; }
	}
	public bool isNew {
		get { return _isNew; }
	}
	public uint count {
		get { return _count; }
	}

	//---------------------------------------------------
	// public IServerSaveData.
	//---------------------------------------------------
	/**
	 * サーバーから復元.
	 */
	public void deserializeServerSave( Dictionary<string,object> data ) {
		DataParser.parse( data, "count", (uint count)=>{
			_count = count;
		});
	}	

	//---------------------------------------------------
	// public ILocalSaveData.
	//---------------------------------------------------
	/**
	 * ローカルセーブ用のシリアライズ処理.
	 */
	public void serializeLocalSave( Dictionary<string,object> dstData ) {
		// Only isNew is written locally; the count is restored from the server instead.
		dstData[ "isNew" ] = _isNew;
	}
	/**
	 * ローカルセーブからデシリアライズ処理.
	 */
	public void deserializeLocalSave( Dictionary<string,object> srcData ) {
		DataParser.parse( srcData, "isNew", (bool isNew)=>{
			_isNew = isNew;
		});
	}

	/**
	 * 所持数を加算する.
	 */
	public void add( uint count ) {
		// Plain uint addition; in C#'s default unchecked context a sum past uint.MaxValue wraps
		// around.
		_count += count;
	}

	/**
	 * 所持数を減算する.
	 */
	public void sub( uint count ) {
		// 所持数より多く減算されることはローカルデータ、サーバーデータに不整合が起こっている証拠.
		// しかもアイテム等を減算するのはサーバー処理の後なので、無条件に減算する.
		Sys.assert( count <= _count, "invalid sub count. " + count );
		_count -= count;
	}

	/**
	 * 新規フラグを落とす.
	 */
	public void dropNewFlag() {
		_isNew = false;
	}
}
