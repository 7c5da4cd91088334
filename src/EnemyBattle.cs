/*
 * Holds the state of a single battle against an enemy. It records the current enemy and turn, the
 * cards chosen this turn, the risk bets, the reward ratios and gettable flags, the dialog flags,
 * and the running totals of stolen items. clear resets battle-wide state and then calls
 * clearTurnData and initDispDialogCondition; clearTurnData alone resets the per-turn selections
 * and hit flags. The getFix methods scale the enemy's rewards by percentage ratios. The steal
 * methods cap each item type's running total at a fixed limit.
 */
using System.Collections.Generic;
using System.Collections;

public class EnemyBattle : AbstractData
{
	public enum STEALABLE_ITEMS : uint
	{
		MONEY,
		LUCK,
		CARD,
	}

	public const int ONE_ASSIST_PLAYER_COUNT_MAX = 9;

	/// <summary>
	/// This is a non-generic Hashtable keyed by STEALABLE_ITEMS. getStealableItemNum unboxes the
	/// values with (uint), so they must be stored as uint, which is why the static constructor uses
	/// u suffixes.
	/// </summary>
	public static readonly Hashtable STEALABLE_ITEMS_LIMIT;

	public enum DISP_DIALOG_CONDITION
	{
		RISK_RELOAD_WAIT,	// バーストリスクMAX時にリスク再リールしたら
		THROW_HANDCARD,		// 手札を捨てた時に
		FORCE_SHUFFLE,		// 強制シャッフル発生時
		REMOVE_ASSIST,		// アシスト消失時
	}

	private Enemy _enemy;

	private List<PossessionCard> _selectedBurstCards = new List<PossessionCard>();
	private PossessionCard _selectedSkillCard;
	private List<RealAssistTurn> _realAssistTurns = new List<RealAssistTurn>();
	private uint _totalRiskBet;
	private uint _defenceRiskBet;
	private uint _prevRiskBet;
	private uint _turnRiskBet;
	private bool _isRemoveEnemyBurst;
	/// <summary>
	/// Reward ratios are percentages, and 100 means the full value.
	/// </summary>
	private uint _moneyGetRatio = 100;
	private uint _expGetRatio = 100;
	private uint _luckGetRatio = 100;
	private bool _gettableItem = true;
	private uint _turn = 1;

	private bool _isEnemyHpDamagedByPlayerAttack = false;
	private bool _isEnemyHpDamagedByPlayerBurstAttack = false;
	private bool _isEnemyHpHealedByPlayerAttack = false;
	private bool _isEnemyHpDamagedByFormationAttack = false;
	private bool _gettableMoney = true;
	private bool _gettableExp = true;
	private bool _gettableLuck = true;
	private EnumBit32<DISP_DIALOG_CONDITION> _dispDialogBits = new EnumBit32<DISP_DIALOG_CONDITION>();
	private string _executedSubSkillName;
	private string _executedSubSkillMessage;
	/// <summary>
	/// clear fills a zero for every enum value, and the steal methods' asserts rely on those keys
	/// being present.
	/// </summary>
	private Dictionary<STEALABLE_ITEMS, uint> _stealedItemsTotal = new Dictionary<STEALABLE_ITEMS, uint>();
	private List<MasterCard> _stealedCards = new List<MasterCard>();

	public class RealAssistTurn
	{
		private List<BattleAssist.RealPlayerUnit> _units = new List<BattleAssist.RealPlayerUnit>();
		private List<int> _effectValues = new List<int>();

		public List<BattleAssist.RealPlayerUnit> units { get { return _units; } set { _units = value; } }
		public List<int> effectValues { get { return _effectValues; } set { _effectValues = value; } }
	}

	public EnemyBattle()
	{
		// Calling clear here is what puts the steal-total keys in place before any steal call.
		clear();
	}

	static EnemyBattle()
	{
		Hashtable limit = new Hashtable();
		limit.Add( STEALABLE_ITEMS.MONEY, 10000000u );
		limit.Add( STEALABLE_ITEMS.LUCK, 999u );
		limit.Add( STEALABLE_ITEMS.CARD, 5u );
		STEALABLE_ITEMS_LIMIT = limit;
	}

	public Enemy enemy { get { return _enemy; } set { _enemy = value; } }
	public List<PossessionCard> selectedBurstCards { get { return _selectedBurstCards; } set { _selectedBurstCards = value; } }
	public PossessionCard selectedSkillCard { get { return _selectedSkillCard; } set { _selectedSkillCard = value; } }
	public uint totalRiskBet { get { return _totalRiskBet; } set { _totalRiskBet = value; } }
	public uint defenceRiskBet { get { return _defenceRiskBet; } set { _defenceRiskBet = value; } }
	public uint prevRiskBet { get { return _prevRiskBet; } set { _prevRiskBet = value; } }
	public uint turnRiskBet { get { return _turnRiskBet; } set { _turnRiskBet = value; } }
	public List<RealAssistTurn> realAssistTurns { get { return _realAssistTurns; } set { _realAssistTurns = value; } }
	public uint moneyGetRatio { get { return _moneyGetRatio; } set { _moneyGetRatio = value; } }
	public uint expGetRatio { get { return _expGetRatio; } set { _expGetRatio = value; } }
	public uint luckGetRatio { get { return _luckGetRatio; } set { _luckGetRatio = value; } }
	public bool gettableItem { get { return _gettableItem; } set { _gettableItem = value; } }
	public uint turn { get { return _turn; } set { _turn = value; } }
	public bool isRemoveEnemyBurst { get { return _isRemoveEnemyBurst; } set { _isRemoveEnemyBurst = value; } }
	public bool gettableMoney { get { return _gettableMoney; } set { _gettableMoney = value; } }
	public bool gettableExp { get { return _gettableExp; } set { _gettableExp = value; } }
	public bool gettableLuck { get { return _gettableLuck; } set { _gettableLuck = value; } }
	public bool isEnemyHpDamagedByPlayerAttack { get { return _isEnemyHpDamagedByPlayerAttack; } set { _isEnemyHpDamagedByPlayerAttack = value; } }
	public bool isEnemyHpDamagedByPlayerBurstAttack { get { return _isEnemyHpDamagedByPlayerBurstAttack; } set { _isEnemyHpDamagedByPlayerBurstAttack = value; } }
	public bool isEnemyHpHealedByPlayerAttack { get { return _isEnemyHpHealedByPlayerAttack; } set { _isEnemyHpHealedByPlayerAttack = value; } }
	public bool isEnemyHpDamagedByFormationAttack { get { return _isEnemyHpDamagedByFormationAttack; } set { _isEnemyHpDamagedByFormationAttack = value; } }
	public EnumBit32<DISP_DIALOG_CONDITION> dispDialogBits { get { return _dispDialogBits; } }
	public string executedSubSkillName { get { return _executedSubSkillName; } set { _executedSubSkillName = value; } }
	public string executedSubSkillMessage { get { return _executedSubSkillMessage; } set { _executedSubSkillMessage = value; } }
	public List<MasterCard> stealedCards { get { return _stealedCards; } }

	/// <summary>
	/// クリア.
	/// </summary>
	public void clear()
	{
		_enemy = null;
		_turn = 1;
		_moneyGetRatio = 100;
		_expGetRatio = 100;
		_luckGetRatio = 100;
		_gettableItem = true;
		_gettableMoney = true;
		_gettableExp = true;
		_gettableLuck = true;
		// The four risk-bet fields are not reset by this method.
		_isRemoveEnemyBurst = false;

		foreach ( STEALABLE_ITEMS key in System.Enum.GetValues( typeof( STEALABLE_ITEMS ) ) )
		{
			_stealedItemsTotal[key] = 0;
		}

		// A new list is assigned here, so a list obtained earlier from stealedCards keeps its old
		// contents.
		_stealedCards = new List<MasterCard>();

		clearTurnData();

		initDispDialogCondition();
	}

	public void clearTurnData()
	{
		_selectedSkillCard = null;
		// The burst-card list is cleared in place, so existing references see it empty, whereas
		// the assist-turn list below is replaced with a new one.
		_selectedBurstCards.Clear();
		_realAssistTurns = new List<RealAssistTurn>();
		_isRemoveEnemyBurst = false;
		_isEnemyHpDamagedByPlayerAttack = false;
		_isEnemyHpDamagedByPlayerBurstAttack = false;
		_isEnemyHpHealedByPlayerAttack = false;
		_isEnemyHpDamagedByFormationAttack = false;
		_executedSubSkillName = null;
		_executedSubSkillMessage = null;
	}

	public uint getFixMoney()
	{
		if ( _gettableMoney == true )
		{
			// The ratio becomes a float fraction and the product is truncated: money 250 at ratio
			// 150 gives 375, and money 3 at ratio 50 gives 1.5, which becomes 1.
			return ( _moneyGetRatio == 0 ) ? 0 : (uint) ( _enemy.money * ( _moneyGetRatio / 100.0f ) );
		}
		else
		{
			return 0;
		}
	}

	public uint getFixExp()
	{
		if ( _gettableExp == true )
		{
			return ( _expGetRatio == 0 ) ? 0 : (uint) ( _enemy.exp * ( _expGetRatio / 100.0f ) );
		}
		else
		{
			return 0;
		}
	}

	public uint getFixLuck()
	{
		if ( _gettableLuck == true )
		{
			// Luck comes straight from the master, without level growth.
			return ( _luckGetRatio == 0 ) ? 0 : (uint) ( _enemy.m.luck * ( _luckGetRatio / 100.0f ) );
		}
		else
		{
			return 0;
		}
	}

	public void addDispDialogCondition(DISP_DIALOG_CONDITION dialogCondition)
	{
		_dispDialogBits.up( dialogCondition );
	}

	public void removeDispDialogCondition(DISP_DIALOG_CONDITION dialogCondition)
	{
		_dispDialogBits.drop( dialogCondition );
	}

	public void initDispDialogCondition()
	{
		_dispDialogBits.clear();
	}

	public uint getStealedItemTotal(STEALABLE_ITEMS item)
	{
		Sys.assert( _stealedItemsTotal.ContainsKey(item), "steal item not found. key=" + item );
		return _stealedItemsTotal[item];
	}

	public uint getStealableItemNum(STEALABLE_ITEMS item)
	{
		Sys.assert( _stealedItemsTotal.ContainsKey(item), "steal item not found. key=" + item );

		uint total = getStealedItemTotal( item );
		// The unbox needs the stored value to be a boxed uint.
		uint limit = (uint)STEALABLE_ITEMS_LIMIT[item];
		if ( total > limit )
		{
			// A total above its limit is only logged; the method still returns 0.
			Sys.err( "total > limit. key=" + item );
		}
		// For CARD with limit 5 and a total of 3, two more can be stolen.
		uint num = ( total >= limit ) ? 0 : (limit - total);
		return num;
	}

	public uint addStealedItemNum(STEALABLE_ITEMS item, uint num)
	{
		Sys.assert( _stealedItemsTotal.ContainsKey(item), "steal item not found. key=" + item );

		uint addableNum = getStealableItemNum( item );
		if ( addableNum == 0 ) return 0;

		// Requests are clamped to the remaining room: with a total of 3 and a limit of 5, asking
		// for 4 adds and returns 2. A return of 0 means nothing was added.
		uint getNum = ( num > addableNum ) ? addableNum : num;
		_stealedItemsTotal[item] += getNum;
		return getNum;
	}
}
