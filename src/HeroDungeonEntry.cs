/*
 * Tracks one hero dungeon round, identified by a server-supplied uid. It combines server state
 * (whether the player has entered or holds audience status) with locally saved seen flags. Each
 * flag is stored as a uid rather than a bool and reads true only when it equals the current
 * nonzero uid. When the server reports a new uid, the old flags therefore read false without being
 * cleared. deserializeServerSave must supply the uid before any flag can read true.
 */
using System.Collections.Generic;

public class HeroDungeonEntry : AbstractData, ILocalSaveData, IServerSaveData {

	public uint uid { get { return _uid; } }

	// 現在エントリー中になって挑戦中
	public bool isEntry { get { return _uid > 0 && _uid == _isEntry; } }

	// 現在参加中の証を持っている
	public bool isAudience { get { return _uid > 0 && _uid == _isAudience; } }

	#region
	// エントリー時に見られるフラグ
	public bool lookedEntry {
		get { return _uid > 0 && _uid == _lookedEntry; }
		// Setting true stamps the current uid and setting false stores 0. For example, if it is
		// set while the uid is 5, the stored value is 5; once the server sends uid 6, the getter
		// returns false.
		set { _lookedEntry = value ? _uid : 0; }
	}
	// エントリーした時フィックス(固定)位置に見られるフラグ
	public bool lookedEntryFix {
		get { return _uid > 0 && _uid == _lookedEntryFix; }
		set { _lookedEntryFix = value ? _uid : 0; }
	}
	
	// 観客データ見てるかのフラグ(ついていない)
	public bool lookedAudience {
		get { return _uid > 0 && _uid == _lookedAudience; }
		set { _lookedAudience = value ? _uid : 0; }
	}
	// 観客データ見てるかのフラグ(ついてる)
	public bool lookedAudienceFix {
		get { return _uid > 0 && _uid == _lookedAudienceFix; }
		set { _lookedAudienceFix = value ? _uid : 0; }
	}
	
	// initFirst時にまずどっち表示するかのフラグ
	public bool lookedDefault {
		get { return _uid > 0 && _uid == _lookedDefault; }
		set { _lookedDefault = value ? _uid : 0; }
	}
	
	// 報酬を受け取った
	public bool lookedReward {
		get { return _uid > 0 && _uid == _lookedReward; }
		set { _lookedReward = value ? _uid : 0; }
	}
	#endregion

	private uint _uid = 0;
	private uint _isEntry = 0;
	private uint _isAudience = 0;

	private uint _lookedEntry = 0;
	private uint _lookedEntryFix = 0;
	private uint _lookedAudience = 0;
	private uint _lookedAudienceFix = 0;
	private uint _lookedDefault = 0;
	private uint _lookedReward = 0;

	//--------------------------------
	// シリアライズ/デシリアライズ
	//--------------------------------
	public void deserializeServerSave( Dictionary<string, object> data ) {
		DataParser.parse<uint>(data, "uid", (tempUid)=>{
			_uid = tempUid;
		});
		DataParser.parse<uint>(data, "entryUid", (entryUid)=>{
			_isEntry = entryUid;
		});
		DataParser.parse<uint>(data, "audienceUid", (audienceUid)=>{
			_isAudience = audienceUid;
		});
	}

	/// <summary>
	/// Writes the raw stamped uids rather than bools, so a later load can still tell which round
	/// each flag belonged to.
	/// </summary>
	public void serializeLocalSave( Dictionary<string, object> dstData ) {
		dstData["uid"]				= _uid;

		dstData["lookedEntry"]		= _lookedEntry;
		dstData["lookedEntryFix"]	= _lookedEntryFix;
		dstData["lookedAudience"]	= _lookedAudience;
		dstData["lookedAudienceFix"]= _lookedAudienceFix;
		dstData["lookedDefault"]	= _lookedDefault;
		dstData["lookedReward"]		= _lookedReward;
	}

	public void deserializeLocalSave( Dictionary<string, object> srcData ) {
		DataParser.parse<uint>(srcData, "uid", (tempUid)=>{
			if(_uid == tempUid){
				_uid = tempUid;
			}
		});

		// Stored values are restored as they are; a flag stamped for an older uid is kept but
		// reads false while a different uid is current.
		DataParser.parse<uint>(srcData, "lookedEntry", (tempLookedEntry)=>{
			_lookedEntry = tempLookedEntry;
		});

		DataParser.parse<uint>(srcData, "lookedEntryFix", (tempLookedEntryFix)=>{
			_lookedEntryFix = tempLookedEntryFix;
		});

		DataParser.parse<uint>(srcData, "lookedAudience", (tempLookedAudience)=>{
			_lookedAudience = tempLookedAudience;
		});

		DataParser.parse<uint>(srcData, "lookedAudienceFix", (tempLookedAudienceFix)=>{
			_lookedAudienceFix = tempLookedAudienceFix;
		});

		DataParser.parse<uint>(srcData, "lookedDefault", (tempLookedDefault)=>{
			_lookedDefault = tempLookedDefault;
		});

		DataParser.parse<uint>(srcData, "lookedReward", (tempLookedReward)=>{
			_lookedReward = tempLookedReward;
		});
	}
}
