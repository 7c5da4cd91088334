/*
 * Holds the dungeon, floor, point, appearId and group IDs, the invite code and inviting character,
 * and the current request. deserializeServerSave reads the IDs and invite from a nested
 * "dungeonPlay" record and the request from a nested "dungeonRequest" record. Each field is set
 * inside its own parse callback, so a field whose callback does not run keeps its earlier value.
 * REQUEST_TYPES places each request into a debuff, enemy or map category.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダンジョンプレイ情報
/// </summary>
public class DungeonPlay : AbstractData, IServerSaveData
{
	public enum REQUEST_TYPE
	{
		NONE = 0,
		DEBUFF,
		ENEMY,
		MAP
	}

	/// <summary>
	/// リクエストタイプ
	/// </summary>
	public enum REQUEST
	{
		NONE = 0,
		MISSION_PROGRESS,
		ELIMINATOR_VIGILANCE,
		MASS_OPEN,
		TREASURE_BOX_POS,
		TRAP_POS,
		ENEMY_POS,
		TRAP_RELEASE,
		ENEMY_DISTURBED,
		DYING,
		HP,
		LUCK,
		ACT,
		SEAL,
		ATTR,
	}
	/// <summary>
	/// Non-generic table: lookups return object, which must be cast to REQUEST_TYPE, and keys must
	/// be REQUEST values rather than ints to match. Every REQUEST member has an entry.
	/// </summary>
	public static readonly Hashtable REQUEST_TYPES = new Hashtable()
	{
		{ REQUEST.NONE, REQUEST_TYPE.NONE },
		{ REQUEST.MISSION_PROGRESS, REQUEST_TYPE.ENEMY },
		{ REQUEST.ELIMINATOR_VIGILANCE, REQUEST_TYPE.ENEMY },
		{ REQUEST.MASS_OPEN, REQUEST_TYPE.MAP },
		{ REQUEST.TREASURE_BOX_POS, REQUEST_TYPE.MAP },
		{ REQUEST.TRAP_POS, REQUEST_TYPE.MAP } ,
		{ REQUEST.ENEMY_POS, REQUEST_TYPE.MAP },
		{ REQUEST.TRAP_RELEASE, REQUEST_TYPE.MAP },
		{ REQUEST.ENEMY_DISTURBED, REQUEST_TYPE.MAP },
		{ REQUEST.DYING, REQUEST_TYPE.DEBUFF },
		{ REQUEST.HP, REQUEST_TYPE.DEBUFF },
		{ REQUEST.LUCK, REQUEST_TYPE.DEBUFF },
		{ REQUEST.ACT, REQUEST_TYPE.DEBUFF },
		{ REQUEST.SEAL, REQUEST_TYPE.DEBUFF },
		{ REQUEST.ATTR, REQUEST_TYPE.DEBUFF },
	};

	private uint _dungeonId;
	private uint _floorId;
	private uint _pointId;
	private uint _appearId;
	private uint _groupId;
	/// <summary>
	/// Empty rather than null so that isInvite starts out false.
	/// </summary>
	private string _inviteCode			= string.Empty;
	private string _inviteCharacterCode	= string.Empty;
	private REQUEST _request;

	// =========================================================================

	public DungeonPlay()
	{
	}

	public uint dungeonId // ダンジョンID
	{
		get { return _dungeonId; }
		set { _dungeonId = value; }
	}

	public uint floorId // フロアID
	{
		get { return _floorId; }
		set { _floorId = value; }
	}

	public uint pointId // ポイントID
	{
		get { return _pointId; }
		set { _pointId = value; }
	}

	public uint appearId // 配置ID
	{
		get { return _appearId; }
		set { _appearId = value; }
	}

	public uint groupId // グループID
	{
		get { return _groupId; }
		set { _groupId = value; }
	}

	public bool isInvite // 招待フラグ
	{
		// True for any non-empty code; a null code also reads as false.
		get { return !string.IsNullOrEmpty( _inviteCode ); }
	}

	public string inviteCode // 招待コード
	{
		get { return _inviteCode; }
	}

	public string inviteCharacterCode // 招待キャラクターコード
	{
		get { return _inviteCharacterCode; }
	}

	public REQUEST request // リクエストタイプ
	{
		get { return _request; }
		set { _request = value; }
	}

	public bool isPlaying // プレイフラグ
	{
		// True when any of the dungeon, floor, point or group IDs is non-zero. appearId is not
		// consulted, so a state where only appearId is set, for example to 5, still reads as not
		// playing.
		get { return !( _dungeonId == 0 && _floorId == 0 && _pointId == 0 && _groupId == 0 ); }
	}

	// =========================================================================
	public virtual void deserializeServerSave( Dictionary<string, object> data )
	{
		DataParser.parse<Dictionary<string, object>>( data, "dungeonPlay", delegate( Dictionary<string, object> dungeon )
		{
			DataParser.parse<uint>( dungeon, "dungeonId", delegate( uint dungeonId )
			{
				_dungeonId = dungeonId;
			} );
			
			DataParser.parse<uint>( dungeon, "floorId", delegate( uint floorId )
			{
				_floorId = floorId;
			} );
			
			DataParser.parse<uint>( dungeon, "pointId", delegate( uint pointId )
			{
				_pointId = pointId;
			} );
			
			DataParser.parse<uint>( dungeon, "appearId", delegate( uint appearId )
			{
				_appearId = appearId;
			} );
			
			DataParser.parse<uint>( dungeon, "groupId", delegate( uint groupId )
			{
				_groupId = groupId;
			} );

			DataParser.parse<string>( dungeon, "inviteCode", delegate( string inviteCode )
			{
				_inviteCode = inviteCode;
			} );

			DataParser.parse<string>( dungeon, "inviteCharacterCode", delegate( string inviteCharacterCode )
			{
				_inviteCharacterCode = inviteCharacterCode;
			} );
		} );

		DataParser.parse<Dictionary<string, object>>( data, "dungeonRequest", delegate( Dictionary<string, object> dungeon )
		{
			DataParser.parse<uint>( dungeon, "type", delegate( uint request )
			{
				// The uint is cast straight to REQUEST with no range check, so a value outside the
				// enum is stored as it is.
				_request = ( REQUEST )request;
			} );
		} );
	}
}
