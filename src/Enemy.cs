/*
 * Represents an enemy unit whose stats are the master's base values grown linearly by level. The
 * constructor fills HP from hpMax and picks a floor skill from the rank of the current level. A
 * server save then sets the point, the level and the drop treasures, and re-picks the floor skill
 * for the new level. initCard picks a level-dependent battle card from a threshold table. Battle
 * math adapts the base unit: attacks scale by the attack stat, defense adds DOWN_DAMAGE bonuses,
 * and attribute tolerances can be overridden temporarily.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 相手データ.
/// </summary>
public class Enemy : AbstractUnit, ILocalSaveData, IServerSaveData
{
	public const uint INVALID_APPEAR_ID = 0;

	protected uint _appearId;
	protected MasterEnemy _m;
	protected uint _pointId;
	protected AbstractEnemyFloorSkill _floorSkill;
	protected BattleCard _card;

	protected bool _usedFloorSkill = false;

	protected bool _isEscape = false;

	protected EnemyDrop _drop = new EnemyDrop();
	protected List<AbstractCharacter> _inBattleCharacters = new List<AbstractCharacter>();

	public Enemy( uint appearId, MasterEnemy master )
	{
		Sys.assert( master != null, "master is null." );
		_appearId = appearId;
		_m = master;
		// HP starts at hpMax for the level and conditions held at construction time.
		_hp = hpMax;
		// deserializeServerSave runs this again once a level is parsed, so the skill follows the
		// saved level.
		setFloorSkill();
	}

	private class RankRequirement
	{
		private uint _lowerLevel;
		private uint _upperLevel;

		public RankRequirement( uint lowerLevel, uint upperLevel )
		{
			_lowerLevel = lowerLevel;
			_upperLevel = upperLevel;
		}
		public uint lowerLevel { get { return _lowerLevel; } }
		public uint upperLevel { get { return _upperLevel; } }
	}

	/// <summary>
	/// Inclusive level bands; the index of the band that contains the level is the rank, from 0 to
	/// 7. Levels 1 to 100 are covered.
	/// </summary>
	private static readonly RankRequirement[] RANK_REQUIREMENT = new RankRequirement[] {
		new RankRequirement( 1, 5 ),
		new RankRequirement( 6, 15 ),
		new RankRequirement( 16, 35 ),
		new RankRequirement( 36, 50 ),
		new RankRequirement( 51, 65 ),
		new RankRequirement( 66, 80 ),
		new RankRequirement( 81, 90 ),
		new RankRequirement( 91, 100 )
		 };

	/// <summary>
	/// initCard's card offset is the first index whose threshold is at least the level, or 7 past
	/// the last entry. For level 22, 5, 8 and 20 fail and 25 passes, so the offset is 3.
	/// </summary>
	public static readonly uint[] LEVEL_THRESHOLD_TABLE = new uint[] { 5, 8, 20, 25, 41, 45, 60 };

	public override UNIT_TYPE unitType { get { return UNIT_TYPE.ENEMY; } }
	public override string unitId { get { return appearId.ToString(); } }
	public uint appearId { get { return _appearId; } }
	public MasterEnemy m { get { return _m; } }
	public BattleCard card { get { return _card; } }
	public EnemyDrop drop { get { return _drop; } set { _drop = value; } }

	public uint pointId { get { return _pointId; } set { _pointId = value; } }
	public AbstractEnemyFloorSkill floorSkill { get { return _floorSkill; } set { _floorSkill = value; } }
	public bool usedFloorSkill { get { return _usedFloorSkill; } set { _usedFloorSkill = value; } }
	public bool isEscape { get { return _isEscape; } set { _isEscape = value; } }
	public List<AbstractCharacter> inBattleCharacters { get { return _inBattleCharacters; } }

	public override uint hpMax
	{
		get
		{
			// 弱体化適用
			if ( isCondition( CONDITION.WEAK ) == true )
			{
				uint value = _conditions[CONDITION.WEAK].weakSubHpMaxVal;
				// With base 50 and a subtraction of 60, the result is 1 rather than a wrapped
				// uint.
				uint result = ( hpMaxBase > value ) ? hpMaxBase - value : 1; // 最低でもHP1を保つ
				return result;
			}

			return hpMaxBase;
		}
	}

	public override uint hpMaxBase
	{
		get
		{
			// Level 1 yields the base value; level 10 with base 100 and growth 12 yields 100 + 9 ×
			// 12 = 208.
			return calcLvGrowthUInt( m.hpMaxBase, m.hpMaxGrowth );
		}
	}

	public uint attack
	{
		get
		{
			return calcLvGrowthUInt( m.attackBase, m.attackGrowth );
		}
	}

	public uint defense
	{
		get
		{
			return calcLvGrowthUInt( m.defenseBase, m.defenseGrowth );
		}
	}

	public uint exp
	{
		get
		{
			return calcLvGrowthUInt( m.expBase, m.expGrowth );
		}
	}

	public uint money
	{
		get
		{
			return calcLvGrowthUInt( m.moneyBase, m.moneyGrowth );
		}
	}

	public uint tryHealFaintDamageRate
	{
		get
		{
			// The float growth is floored before the cast to uint.
			return (uint)Mathf.FloorToInt( calcLvGrowthFloat( m.tryHealFaintDamageRateBase, m.tryHealFaintDamageRateGrowth ) );
		}
	}

	/// <summary>
	/// レベルにあったカードを作成.
	/// </summary>
	public void initCard()
	{
		uint index = 0;
		for ( ; index < LEVEL_THRESHOLD_TABLE.Length; index++ )
		{
			if ( level <= LEVEL_THRESHOLD_TABLE[index] ) break;
		}

		// The card id is the master's battleCardId plus the threshold index found above.
		MasterBattleCard masterCard = DataManager.getInstance().masterCard.getBattle( _m.battleCardId + index );

		// The as cast leaves the card null when the factory does not return a BattleCard.
		_card = CardFactory.create( masterCard.cardId, masterCard, null ) as BattleCard;
	}

	public void destroyCard()
	{
		_card = null;
	}

	public override void deserializeServerSave( Dictionary<string, object> data )
	{
		base.deserializeServerSave( data );

		DataParser.parse<uint>( data, "pointId", delegate ( uint pointId )
		{
			_pointId = pointId;
		} );

		DataParser.parse<uint>( data, "level", delegate ( uint level )
		{
			_level = level;
			setFloorSkill();
		} );

		// 報酬品データ
		DataParser.parse<List<object>>( data, "treasures", delegate ( List<object> treasures )
		{
			List<Treasure> dropTreasures = new List<Treasure>();
			// Each treasure entry is cast to a dictionary by the foreach. The resulting array
			// replaces the previous drop treasures entirely.
			foreach ( Dictionary<string, object> treasureData in treasures )
			{
				Treasure.TYPE treasureType = (Treasure.TYPE) DataParser.parse<int>( treasureData, "treasureType" );
				uint treasureId = DataParser.parse<uint>( treasureData, "treasureId" );
				uint count = DataParser.parse<uint>( treasureData, "count" );

				Treasure.RANK rank = (Treasure.RANK) DataParser.parse<int>( treasureData, "rank" );
				uint subLuck = DataParser.parse<uint>( treasureData, "subLuck" );

				Treasure treasure = new Treasure();
				treasure.setTreasure( treasureType, treasureId, rank, count, subLuck );
				dropTreasures.Add( treasure );
			}

			_drop.treasures = dropTreasures.ToArray();
		} );
	}

	public override uint calcDefence()
	{
		if ( isCondition( CONDITION.DOWN_DAMAGE ) == false ) return defense;

		ConditionParam param = getConditionParam( CONDITION.DOWN_DAMAGE );

		uint burstSubValue = 0;
		// The burst bonus is computed from the condition's value, and the result is defense plus
		// that value plus the bonus.
		burstSubValue = (uint) getBurstValue( (int) param.downDamageValue, null );

		clearRiskBet();	// 防御上昇でバーストは発生しない

		return defense + param.downDamageValue + burstSubValue;
	}

	public override uint calcDamage( AbstractUnit target, int atk, BattleAttr.ATTR attr, bool isAllWeakAttrAttack = false, bool isHpRatioAttack = false, bool isExcludeDefence = false, bool isEnableAttackerBurst = true, bool isConsumptionAttackerBurst = true )
	{
		// Outside HP-ratio attacks, atk is a percentage of the attack stat, rounded up: attack 150
		// with atk 35 gives 52.5, which becomes 53. HP-ratio attacks pass atk through unchanged.
		int atkValue = ( isHpRatioAttack == true ) ? atk : Mathf.CeilToInt( attack * atk * 0.01f );
		return base.calcDamage( target, atkValue, attr, isAllWeakAttrAttack, isHpRatioAttack, isExcludeDefence, isEnableAttackerBurst, isConsumptionAttackerBurst );
	}

	public override uint getRiskBet()
	{
		// The risk bet is zero unless the ENEMY_BURST condition is active.
		uint returnValue = 0;
		if ( isCondition( CONDITION.ENEMY_BURST ) == true )
		{
			ConditionParam param = getConditionParam( CONDITION.ENEMY_BURST );
			returnValue = param.enemyBurstRiskBet;
		}
		return returnValue;
	}

	public int getRank()
	{
		// The rank counts the bands passed before the matching one. For level 40, the bands 1–5,
		// 6–15 and 16–35 fail, 36–50 matches, and the result is 3. A level in no band asserts and
		// returns 0.
		int rank = 0;
		foreach ( RankRequirement requirement in RANK_REQUIREMENT )
		{
			if ( _level < requirement.lowerLevel || _level > requirement.upperLevel )
			{
				rank++;
			}
			else
			{
				return rank;
			}
		}
		Sys.assert( false, "cant get rank." );
		return 0;
	}

	public void setFloorSkill()
	{
		uint enemyFloorSkillId = _m.getSkillId( getRank() );
		// A skill id of 0 means none, and any floor skill already set is left as it is.
		if ( enemyFloorSkillId == 0 ) return;

		AbstractEnemyFloorSkill floorSkill = EnemyFloorSkillFactory.create( DataManager.getInstance().masterEnemyFloorSkill.get( enemyFloorSkillId ) );
		_floorSkill = floorSkill;
	}

	public override BattleAttr.TOLERANCE getAttrToleranceByAttr( BattleAttr.ATTR attr )
	{
		// A temporary tolerance for the attribute wins over the master value.
		if ( _tmpAttrTolerance.ContainsKey( attr ) == false )
		{
			return m.getAttrTolence( attr );
		}
		else
		{
			return _tmpAttrTolerance[attr].tolerance;
		}
	}

	public override List<BattleAttr.ATTR> findAttrByTolerances( BattleAttr.TOLERANCE tolerance )
	{
		// The first pass collects the temporary overrides that match the requested tolerance.
		List<BattleAttr.ATTR> list = new List<BattleAttr.ATTR>();
		foreach ( AttrParam attrParam in _tmpAttrTolerance.Values )
		{
			if ( attrParam.tolerance == tolerance )
			{
				list.Add( attrParam.attr );
			}
		}

		// Temporary tolerances override the master ones. An attribute that has an override is
		// not checked against the master.
		foreach ( BattleAttr.ATTR attr in System.Enum.GetValues( typeof( BattleAttr.ATTR ) ) )
		{
			// The Contains check keeps an attribute from being listed twice.
			if ( list.Contains( attr ) == true || _tmpAttrTolerance.ContainsKey( attr ) == true ) continue;

			if ( m.getAttrTolence( attr ) == tolerance )
			{
				list.Add( attr );
			}
		}

		return list;
	}

	private uint calcLvGrowthUInt( uint baseValue, uint growth )
	{
		return baseValue + ( _level - 1 ) * growth;
	}

	/// <summary>
	/// This is the float form of the same level formula, used for rates.
	/// </summary>
	private float calcLvGrowthFloat( float baseValue, float growth )
	{
		return baseValue + ( _level - 1 ) * growth;
	}
}
