/*
 * Holds the state of an eliminator enemy on top of the Enemy data: its form, kill count, seal
 * turns, open-point flag and special attacks. Local saves write this state together with appearId
 * and enemyId. On load, the state is applied only when the saved appearId matches this instance.
 * Server saves provide the kill count and merge special attacks by uid. Seal handling works as a
 * pair: setSealTurn restarts the count when the new duration is longer than what remains, and
 * updateByTurnEnd advances the count once per turn.
 */
using System.Collections.Generic;

/// <summary>
/// エリミネーターデータ.
/// </summary>
public class Eliminator : Enemy
{
	/// <summary>
	/// Appear IDs from FAMILY_APPEAR_ID_MIN to FAMILY_APPEAR_ID_MAX, inclusive, mark a family
	/// member, as isFamily checks.
	/// </summary>
	public const uint INVALID_APPEARANCE_ID = 0;
	public const uint FAMILY_APPEAR_ID_MIN = 1;
	public const uint FAMILY_APPEAR_ID_MAX = 100;

	public enum FORM
	{
		INITIAL,
		NOTICE,
		APPEAR,
		ESCAPE,
		VANISH,
	}

	public class SpecialAttack : IServerSaveData
	{
		private uint _uid;
		private uint _damage;

		public SpecialAttack( uint uid )
		{
			_uid = uid;
		}

		public uint uid { get { return _uid; } }
		public uint damage { get { return _damage; } }

		public void deserializeServerSave( Dictionary<string, object> data )
		{
			DataParser.parse<uint>( data, "damage", delegate ( uint v )
			{
				_damage = v;
			} );
		}
	}

	private FORM _form;
	private uint _killedNum;
	private uint _parentAppearId;
	private bool _isOpenPoint;
	private uint _sealTurnCount;
	private uint _sealTurnLimit;
	private Dictionary<uint, SpecialAttack> _specialAttacks = new Dictionary<uint, SpecialAttack>();

	public Eliminator( uint appearId, MasterEliminator master ) : base( appearId, master )
	{
		_appearId = appearId;
	}

	public MasterEliminator mEliminator { get { return _m as MasterEliminator; } }
	public FORM form { get { return _form; } set { _form = value; } }
	public uint killedNum { get { return _killedNum; } }
	public uint sealTurnCount { get { return _sealTurnCount; } }
	public uint sealTurnLimit { get { return _sealTurnLimit; } }
	/// <summary>
	/// The remaining turns are computed in uint and then cast to int. A count past the limit
	/// therefore wraps to a negative and reads as not sealed; for example, limit 3 and count 4 give
	/// -1, which is false.
	/// </summary>
	public bool isSeal { get { return (int)( _sealTurnLimit - _sealTurnCount ) > 0; } }
	public bool isFamily { get { return ( _appearId >= FAMILY_APPEAR_ID_MIN && _appearId <= FAMILY_APPEAR_ID_MAX ); } }
	public uint parentAppearId { get { return _parentAppearId; } set { _parentAppearId = value; } }
	public bool isOpenPoint { get { return _isOpenPoint; } set { _isOpenPoint = value; } }

	/// <summary>
	/// Kill count and special attacks are not written here; they come only from
	/// deserializeServerSave.
	/// </summary>
	public override void serializeLocalSave( Dictionary<string, object> dstData )
	{
		base.serializeLocalSave( dstData );

		dstData["appearId"] = _appearId;
		dstData["enemyId"] = _m.enemyId;
		dstData["form"] = (int) _form;
		dstData["sealTurnCount"] = _sealTurnCount;
		dstData["sealTurnLimit"] = _sealTurnLimit;
		dstData["pointId"] = _pointId;
		dstData["isOpenPoint"] = _isOpenPoint;
	}

	public override void deserializeLocalSave( Dictionary<string, object> srcData )
	{
		// The base state is applied before the appearId check, so it loads even when the rest of
		// this method is skipped.
		base.deserializeLocalSave( srcData );

		// If the parse callback is not invoked, this stays 0, and the remaining fields load only
		// when this instance's appearId is also 0.
		uint saveAppearId = 0;
		DataParser.parse<uint>( srcData, "appearId", delegate ( uint saveValue )
		{
			saveAppearId = saveValue;
		} );

		// 別の出現データなら読み込まない
		if ( saveAppearId != _appearId ) return;

		DataParser.parse<int>( srcData, "form", delegate ( int saveValue )
		{
			_form = (FORM) saveValue;
		} );

		DataParser.parse<uint>( srcData, "sealTurnCount", delegate ( uint saveValue )
		{
			_sealTurnCount = saveValue;
		} );

		DataParser.parse<uint>( srcData, "sealTurnLimit", delegate ( uint saveValue )
		{
			_sealTurnLimit = saveValue;
		} );

		DataParser.parse<uint>( srcData, "pointId", delegate ( uint saveValue )
		{
			_pointId = saveValue;
		} );

		DataParser.parse<bool>( srcData, "isOpenPoint", delegate ( bool saveValue )
		{
			_isOpenPoint = saveValue;
		} );
	}

	public override void deserializeServerSave( Dictionary<string, object> data )
	{
		base.deserializeServerSave( data );

		DataParser.parse<uint>( data, "totalCharacterDead", delegate ( uint v )
		{
			_killedNum = v;
		} );

		DataParser.parse<List<object>>( data, "specialAttacks", delegate ( List<object> specialAttackSaves )
		{
			foreach ( object specialAttackSave in specialAttackSaves )
			{
				// Each entry is cast directly to a dictionary, and any other type throws
				// InvalidCastException.
				Dictionary<string, object> specialAttackData = (Dictionary<string, object>) specialAttackSave;
				DataParser.parse<uint>( specialAttackData, "uid", delegate ( uint uid )
				{
					// Entries merge by uid: an existing SpecialAttack is updated in place, and
					// attacks missing from this data are kept.
					if ( _specialAttacks.ContainsKey( uid ) == false )
					{
						_specialAttacks.Add( uid, new SpecialAttack( uid ) );
					}
					_specialAttacks[uid].deserializeServerSave( specialAttackData );
				} );
			}
		} );
	}

	public void setSealTurn( uint turn )
	{
		// A longer duration restarts the count. With limit 5 and count 2, 3 turns remain:
		// setSealTurn(4) sets count 0 and limit 4, while setSealTurn(2) changes nothing. The
		// comparison mixes uint and int, so when the remainder is negative, any turn value,
		// including 0, passes.
		int remainTurn = (int)( _sealTurnLimit - _sealTurnCount );
		if ( turn > remainTurn )
		{
			_sealTurnCount = 0;
			_sealTurnLimit = turn;
		}
	}

	public void updateByTurn()
	{
	}

	public void updateByTurnEnd()
	{
		// The count increases with no upper check; once it passes the limit, isSeal becomes false
		// as described there.
		_sealTurnCount++;
	}
}
