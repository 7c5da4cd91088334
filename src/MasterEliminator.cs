/*
 * Master row for an eliminator enemy, extending the enemy master with a movement type, an attack
 * type, per-level tables for search area and move range, and a list of family ids.
 * deserializeMaster parses the base columns first and then its own columns. The three tables hold
 * MAX_MOVE_PARAM_NUM entries parsed from colon-separated cells, with missing entries padded. The
 * family ids come from a '$'-separated cell. The level getters index these tables by the value
 * DungeonPoint.getFairLevel returns, so any index of 4 or more throws IndexOutOfRangeException.
 */
using UnityEngine;
using System.Collections.Generic;

public class MasterEliminator : MasterEnemy
{
	public const int MAX_MOVE_PARAM_NUM = 4;
	private const char SEPARATOR = ':';

	public enum MOVE_TYPE
	{
		NONE,
		NORMAL,      // 移動
		JUMP,
		FLOAT,
		JUMP_ROT,
	}

	public enum ATTACK_TYPE
	{
		NONE,
		SHOT,
		STEAL,
		JUMP,
	}

	private MOVE_TYPE _moveType;
	private ATTACK_TYPE _attackType;
	private uint[] _searchTargetAreas = new uint[MAX_MOVE_PARAM_NUM];
	private uint[] _moveMins = new uint[MAX_MOVE_PARAM_NUM];
	private uint[] _moveMaxs = new uint[MAX_MOVE_PARAM_NUM];
	private List<uint> _familyIds = new List<uint>();

	public MasterEliminator(uint enemyId) : base(enemyId)
	{
	}

	public override MasterEnemy.TYPE type { get { return MasterEnemy.TYPE.ELIMINATOR; } }
	public MOVE_TYPE moveType { get { return _moveType; } }
	public ATTACK_TYPE attackType { get { return _attackType; } }
	public List<uint> familyIds { get { return _familyIds; } }

	public override void deserializeMaster( CSVObj.Row header, CSVObj.Row data )
	{
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		base.deserializeMaster( header, data );

		HeaderCSVObj.find( header, data, "moveType", ( string value ) =>
		{
			// int.Parse throws FormatException on a non-numeric cell, and the same holds for
			// attackType below.
			_moveType = (MOVE_TYPE) int.Parse( value );
		} );
		setArrayData( header, data, "searchTargetArea", _searchTargetAreas );
		setArrayData( header, data, "moveMin", _moveMins );
		setArrayData( header, data, "moveMax", _moveMaxs );
		HeaderCSVObj.find( header, data, "attackType", ( string value ) =>
		{
			_attackType = (ATTACK_TYPE) int.Parse( value );
		} );
		HeaderCSVObj.find( header, data, "familyIds", ( string value ) =>
		{
			// An empty cell leaves the family list unchanged; otherwise each '$'-separated id is
			// parsed and appended.
			if ( string.IsNullOrEmpty( value ) == true ) return;
			string[] splitDatas = value.Split( '$' );
			foreach ( string temp in splitDatas )
			{
				_familyIds.Add( uint.Parse( temp ) );
			}
		} );
	}

	public uint getSearchTargetArea( uint level )
	{
		return _searchTargetAreas[(int) DungeonPoint.getFairLevel( level )];
	}

	public uint getMoveMin( uint level )
	{
		return _moveMins[(int) DungeonPoint.getFairLevel( level )];
	}

	public uint getMoveMax( uint level )
	{
		return _moveMaxs[(int) DungeonPoint.getFairLevel( level )];
	}

	private void setArrayData( CSVObj.Row header, CSVObj.Row data, string key, uint[] array )
	{
		HeaderCSVObj.find( header, data, key, ( string value ) =>
		{
			// Extra values beyond the array length are ignored, and a shorter list is padded with
			// the last parsed value: "3:5" gives [3, 5, 5, 5]. An empty cell splits into a single
			// empty string, and uint.Parse throws on it.
			int setLastIndex = 0;
			string[] datas = value.Split( SEPARATOR );
			for ( int i = 0 ; i < datas.Length; i++ )
			{
				if ( i >= array.Length ) break;

				setLastIndex = i;
				array[i] = uint.Parse( datas[i] );
			}

			for ( int dummyIndex = setLastIndex+1; dummyIndex < array.Length; dummyIndex++ )
			{
				array[dummyIndex] = array[setLastIndex];
			}

		} );
	}
}
