/*
 * Holds one enemy's master record: base and growth stats, drop and lost rates, resource names and
 * suffixes, eight floor skill slots and a tolerance for each battle attribute. The constructor
 * asserts a usable id and fills the tolerance table before anything else can reach it.
 * deserializeMaster then overwrites fields from a CSV row, matching each column by its header
 * name. Each field is assigned only inside a find callback, so it keeps its initializer value
 * unless that callback runs. Apart from deserializeMaster, setAttrTolerance is the only public
 * member that writes; everything else only reads.
 */
using System;
using System.Collections.Generic;

/**
 * エネミーマスタデータ.
 */
public class MasterEnemy : AbstractData, IMasterData, IMasterLost, ITreasureContent{
	/// <summary>
	/// The constructor asserts that the id it is given is not this value.
	/// </summary>
	public const uint INVALID_ENEMY_ID = 0;		// エネミーのIDとして不正な値.
	/// <summary>
	/// Sets the size of _floorSkillIds and the upper bound that getSkillId checks.
	/// deserializeMaster fills exactly eight columns, floorSkillId0 to floorSkillId7, so changing
	/// this count also means changing those column reads.
	/// </summary>
	public const int FLOOR_SKILL_NUM = 8;		// 1つのエネミーが持つことができるスキルの数

	/// <summary>
	/// 敵キャラクターのBattle上でのレアリティ　battle_Enemy_Rarity_Prefabフォルダに対応してます  value値=各レアリティ始まりのIDとなる
	/// </summary>
	public enum RARITY
	{
		NORMAL = 101,
		RARE	= 201,
		SRARE = 301,
		SSRARE 	= 401,
	}

	public enum TYPE
	{
		NORMAL = 0,     // 通常.
		ELIMINATOR = 1, // 壊し屋.
	}

	/**
	 * リアクション種別
	 */
	public enum BATTLE_CUT {
		/// <summary>
		/// Only APPEAR has an explicit value and each later member counts up from it, so IDLE is 1
		/// and BURST is 11. Inserting a member in the middle shifts every number after it.
		/// </summary>
		APPEAR = 0,				// 出現リアクション.
		IDLE,					// 待機
		RECEIVE_PLAYER,			// 受けリアクション(プレイヤーの攻撃に対する).
		MISS_PLAYER,			// 回避リアクション(プレイヤーの攻撃に対する).
		RECEIVE_ASSIST,			// 受けリアクション(誰かプレイヤーの味方の攻撃に対する).
		MISS_ASSIST,			// 回避リアクション(誰かプレイヤーの味方の攻撃に対する).
		ATTACK,					// 攻撃中リアクション.
		DEAD,					// 死亡リアクション.
		WIN,					// 勝利リアクション.
		SPECIAL_ATTACK,			// 必殺技リアクション.
		COUNTER,				// カウンター攻撃.
		BURST,					// バースト攻撃.
	}

	/// <summary>
	/// エネミーの素材の硬さ
	/// ここで指定した値によってバトル中エネミーにあたえる効果音の種類が変わる
	/// </summary>
	public enum SOUND_MATERIAL
	{
		/// <summary>
		/// deserializeMaster casts the soundMaterial column's int straight to this enum, so 0, 1
		/// and 2 give NORMAL, HARD and MECHANICAL. Any other int is kept as an unnamed value, with
		/// no error.
		/// </summary>
		NORMAL = 0,
		HARD,
		MECHANICAL,		//機械系
	}

	// プロパティ.
	protected uint _enemyId;
	protected MasterEnemy.SOUND_MATERIAL _soundMaterial;
	protected string _dungeonResPath;
	protected string _battleResPath;
	protected string _name;
	protected string _desc;
	protected string _iconName;
	protected string _imageName;
	protected uint _hpMaxBase;
	protected uint _attackBase;
	protected uint _defenseBase;
	protected uint _expBase;
	protected uint _moneyBase;
	protected uint _hpMaxGrowth;
	protected uint _attackGrowth;
	protected uint _defenseGrowth;
	protected uint _expGrowth;
	protected uint _moneyGrowth;
	protected uint _luck;
	protected uint _battleCardId;
	protected uint _itemDropRate;
	protected uint _lostDropRate;
	protected MasterLostDriver.CATEGORY _category;
	protected uint _seriesId;
	protected float _searchRate;
	/// <summary>
	/// No column and no setter in this class change this, so it stays NORMAL unless a derived class
	/// assigns it.
	/// </summary>
	protected RARITY _rarity = RARITY.NORMAL;
	protected string _motionPostfixMain = string.Empty;
	protected string _motionPostfixSub = string.Empty;
	protected string _fSndPostfixMain = string.Empty;         // フィールドでのサウンドのサフィックス.
	protected string _fSndPostfixSub = string.Empty;          // フィールドでのサウンドのサフィックス.
	protected string _bSndPostfixMain = string.Empty;         // バトル時のサウンドのサフィックス.
	protected string _bSndPostfixSub = string.Empty;          // バトル時のサウンドのサフィックス.
	protected string _battleBgmName = string.Empty;           // エネミー相手のバトル時BGM.
	protected string _effPostfixMain = string.Empty;          // バトルエフェクト(主).
	protected string _effPostfixSub = string.Empty;			  // バトルエフェクト(副).
	/// <summary>
	/// A slot whose column is never applied stays 0, the same value as
	/// MasterEnemyFloorSkill.INVALID_SKILL_ID.
	/// </summary>
	protected uint[] _floorSkillIds = new uint[FLOOR_SKILL_NUM];   // フロアスキルのID.
	/// <summary>
	/// Stays 100 unless the tryHealFaintDamageRateBase column is applied. The growth value beside
	/// it defaults to 0.
	/// </summary>
	protected float _tryHealFaintDamageRateBase = 100.0f;	// 怯み回復を試みる確率の基本値.
	protected float _tryHealFaintDamageRateGrowth;	// 怯み回復を試みる確率の成長値.
	/// <summary>
	/// The constructor puts a key for every attribute into this table, so the ContainsKey asserts
	/// in setAttrTolerance and getAttrTolence pass for any declared attribute.
	/// </summary>
	protected Dictionary<BattleAttr.ATTR, BattleAttr.TOLERANCE> _attrTolerance = new Dictionary<BattleAttr.ATTR, BattleAttr.TOLERANCE>();   // 属性耐性.
	/// <summary>
	/// Changes only when the iconType cell holds a value that TryParse accepts; otherwise it stays
	/// ENEMY.
	/// </summary>
	private CockpitIconDungeonPoint.ICON_TYPE _iconType = CockpitIconDungeonPoint.ICON_TYPE.ENEMY;	// アイコンの表示タイプ.
	private string _counterAttackName = string.Empty;		// カウンター攻撃の技名.

	/**
	 * コンストラクタ.
	 */
	public MasterEnemy(uint enemyId) {
		Sys.assert(enemyId != INVALID_ENEMY_ID, "enemy id is invalid.");
		_enemyId = enemyId;
		// Must run before any tolerance get or set, because both assert that the key is already
		// present.
		initAttrTolerance();
	}

	public uint enemyId { get { return _enemyId; } }
	/// <summary>
	/// The base class always reports NORMAL. The property is virtual so that a derived class can
	/// report another type.
	/// </summary>
	public virtual MasterEnemy.TYPE type { get { return TYPE.NORMAL; } }
	public string dungeonResPath { get { return _dungeonResPath; } }
	public string battleResPath { get { return _battleResPath; } }
	public uint battleCardId { get { return _battleCardId; } }
	public string name { get { return _name; } }
	public string desc { get { return _desc; } }
	public string iconName { get { return _iconName; } }
	public RARITY rarity {get { return _rarity; } }
	public uint hpMaxBase { get { return _hpMaxBase; } }
	public uint attackBase { get { return _attackBase; } }
	public uint defenseBase { get { return _defenseBase; } }
	public uint expBase { get { return _expBase; } }
	public uint moneyBase { get { return _moneyBase; } }
	public uint hpMaxGrowth { get { return _hpMaxGrowth; } }
	public uint attackGrowth { get { return _attackGrowth; } }
	public uint defenseGrowth { get { return _defenseGrowth; } }
	public uint expGrowth { get { return _expGrowth; } }
	public uint moneyGrowth { get { return _moneyGrowth; } }
	public uint luck { get { return _luck; } }
	public uint itemDropRate { get { return _itemDropRate; } }
	public uint lostDropRate { get { return _lostDropRate; } }
	// IMasterLost.
	public uint lostId { get { return _enemyId; } }
	public MasterLostDriver.CATEGORY category { get { return _category; } }
	/// <summary>
	/// Constant for every enemy. The lost id it goes with is the enemy id itself.
	/// </summary>
	public MasterLostDriver.LOST_TYPE lostType { get { return MasterLostDriver.LOST_TYPE.ENEMY; } }
	public uint seriesId { get { return _seriesId; } }
	public float searchRate { get { return _searchRate; } }
	public string motionPostfixMain { get { return _motionPostfixMain; } }
	public string motionPostfixSub { get { return _motionPostfixSub; } }
	public string fSndPostfixMain { get { return _fSndPostfixMain; } }
	public string fSndPostfixSub { get { return _fSndPostfixSub; } }
	public string bSndPostfixMain { get { return _bSndPostfixMain; } }
	public string bSndPostfixSub { get { return _bSndPostfixSub; } }
	public string battleBgmName { get { return _battleBgmName; } }
	public string effPostfixMain { get { return _effPostfixMain; } }
	public string effPostfixSub { get { return _effPostfixSub; } }
	
	// ITreasureContent
	public Treasure.TYPE treasureType { get { return Treasure.TYPE.LOST_ENEMY; } }
	/// <summary>
	/// Every enemy uses the same plate name, and the price below is always 0.
	/// </summary>
	public string plateName { get { return "item_plate_05"; } }
	public string imageName { get { return _imageName; } }
	public uint price { get { return 0; } }

	public MasterEnemy.SOUND_MATERIAL soundMaterial { get { return _soundMaterial; } }
	public CockpitIconDungeonPoint.ICON_TYPE iconType { get { return _iconType; } }

	public string counterAttackName { get { return _counterAttackName; } }
	public float tryHealFaintDamageRateBase { get { return _tryHealFaintDamageRateBase; } }
	public float tryHealFaintDamageRateGrowth { get { return _tryHealFaintDamageRateGrowth; } }

	/**
	 * 属性に対する耐久を設定
	 * @param BattleAttr.ATTR 属性.
	 * @param BattleAttr.TOLERANCE 属性に対する許容タイプ.
	 */
	public void setAttrTolerance(BattleAttr.ATTR attr, BattleAttr.TOLERANCE tolerance) {
		// Because initAttrTolerance adds every declared attribute, this fails only for an
		// attribute value outside the enum, such as an int that was cast to it.
		Sys.assert(_attrTolerance.ContainsKey(attr), "invalid attr. " + attr.ToString());
		_attrTolerance[attr] = tolerance;
	}
	
	/**
	 * 属性に対する耐久を取得
	 * @param BattleAttr.ATTR 属性.
	 * @param BattleAttr.TOLERANCE 属性に対する許容タイプ.
	 */
	public BattleAttr.TOLERANCE getAttrTolence(BattleAttr.ATTR attr) {
		// Same key rule as setAttrTolerance. The result is NORMAL for any attribute that no
		// tolerance column or setter has changed.
		Sys.assert(_attrTolerance.ContainsKey(attr), "invalid type. " + attr.ToString());
		return _attrTolerance[attr];
	}
	
	/**
	 * サーバーから取得したマスターデータからデシリアライズ.
	 */
	public virtual void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		// Both rows are needed, because each find call matches a column name in header to the cell
		// in data.
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		//headerの名前は、assetリソース側
		HeaderCSVObj.find(header, data, "enemyId", (string enemyId) => {
			// Replaces the id passed to the constructor with the row's value, and the
			// constructor's validity assert does not run again here.
			_enemyId = uint.Parse(enemyId);
		});

		HeaderCSVObj.find(header, data, "name", (string name) => {
			_name = name;
		});

		HeaderCSVObj.find(header, data, "desc", (string desc) => {
			_desc = desc;
		});

		HeaderCSVObj.find(header, data, "dungeonResPath", (string dungeonResPath) => {
			_dungeonResPath = dungeonResPath;
		});

		HeaderCSVObj.find(header, data, "battleResPath", (string battleResPath) => {
			_battleResPath = battleResPath;
		});

		HeaderCSVObj.find(header, data, "iconName", (string iconName) => {
			_iconName = iconName;
		});

		HeaderCSVObj.find(header, data, "imageName", (string imageName) => {
			_imageName = imageName;
		});

		HeaderCSVObj.find(header, data, "battleCardId", (string battleCardId) => {
			// uint.Parse throws FormatException on an empty or non-numeric cell and
			// OverflowException on a negative one. Unlike MasterEnemyFloorSkill, this class does
			// not map an empty cell to 0.
			_battleCardId = uint.Parse(battleCardId);
		});

		HeaderCSVObj.find(header, data, "hpMaxBase", (string hpMaxBase) => {
			_hpMaxBase = uint.Parse(hpMaxBase);
		});

		HeaderCSVObj.find(header, data, "attackBase", (string attackBase) => {
			_attackBase = uint.Parse(attackBase);
		});

		// The header must match these exact strings: this column is spelled defenceBase, while the
		// growth column below is defenseGrowth.
		HeaderCSVObj.find(header, data, "defenceBase", (string defenseBase) => {
			_defenseBase = uint.Parse(defenseBase);
		});

		HeaderCSVObj.find(header, data, "expBase", (string expBase) => {
			_expBase = uint.Parse(expBase);
		});

		HeaderCSVObj.find(header, data, "moneyBase", (string moneyBase) => {
			_moneyBase = uint.Parse(moneyBase);
		});

		HeaderCSVObj.find(header, data, "hpMaxGrowth", (string hpMaxGrowth) => {
			_hpMaxGrowth = uint.Parse(hpMaxGrowth);
		});

		HeaderCSVObj.find(header, data, "attackGrowth", (string attackGrowth) => {
			_attackGrowth = uint.Parse(attackGrowth);
		});

		HeaderCSVObj.find(header, data, "defenseGrowth", (string defenseGrowth) => {
			_defenseGrowth = uint.Parse(defenseGrowth);
		});

		HeaderCSVObj.find(header, data, "expGrowth", (string expGrowth) => {
			_expGrowth = uint.Parse(expGrowth);
		});

		HeaderCSVObj.find(header, data, "moneyGrowth", (string moneyGrowth) => {
			_moneyGrowth = uint.Parse(moneyGrowth);
		});

		HeaderCSVObj.find(header, data, "luck", (string luck) => {
			_luck = uint.Parse(luck);
		});

		// Each column maps to the slot with the same index, so a sheet missing floorSkillId3, for
		// example, leaves _floorSkillIds[3] at 0.
		HeaderCSVObj.find(header, data, "floorSkillId0", (string floorSkillId) => {
			_floorSkillIds[0] = uint.Parse(floorSkillId);
		});

		HeaderCSVObj.find(header, data, "floorSkillId1", (string floorSkillId) => {
			_floorSkillIds[1] = uint.Parse(floorSkillId);
		});

		HeaderCSVObj.find(header, data, "floorSkillId2", (string floorSkillId) => {
			_floorSkillIds[2] = uint.Parse(floorSkillId);
		});

		HeaderCSVObj.find(header, data, "floorSkillId3", (string floorSkillId) => {
			_floorSkillIds[3] = uint.Parse(floorSkillId);
		});

		HeaderCSVObj.find(header, data, "floorSkillId4", (string floorSkillId) => {
			_floorSkillIds[4] = uint.Parse(floorSkillId);
		});

		HeaderCSVObj.find(header, data, "floorSkillId5", (string floorSkillId) => {
			_floorSkillIds[5] = uint.Parse(floorSkillId);
		});

		HeaderCSVObj.find(header, data, "floorSkillId6", (string floorSkillId) => {
			_floorSkillIds[6] = uint.Parse(floorSkillId);
		});

		HeaderCSVObj.find(header, data, "floorSkillId7", (string floorSkillId) => {
			_floorSkillIds[7] = uint.Parse(floorSkillId);
		});

		// Each cell is parsed as an int and cast to TOLERANCE. An attribute with no column in this
		// list keeps the NORMAL that the constructor set.
		HeaderCSVObj.find(header, data, "attrToleranceNone", (string attrToleranceNone) => {
			_attrTolerance[BattleAttr.ATTR.NONE] = (BattleAttr.TOLERANCE)int.Parse(attrToleranceNone);
		});

		HeaderCSVObj.find(header, data, "attrToleranceFire", (string attrToleranceFire) => {
			_attrTolerance[BattleAttr.ATTR.FIRE] = (BattleAttr.TOLERANCE)int.Parse(attrToleranceFire);
		});

		HeaderCSVObj.find(header, data, "attrToleranceIce", (string attrToleranceIce) => {
			_attrTolerance[BattleAttr.ATTR.ICE] = (BattleAttr.TOLERANCE)int.Parse(attrToleranceIce);
		});

		HeaderCSVObj.find(header, data, "attrToleranceThunder", (string attrToleranceThunder) => {
			_attrTolerance[BattleAttr.ATTR.THUNDER] = (BattleAttr.TOLERANCE)int.Parse(attrToleranceThunder);
		});

		HeaderCSVObj.find(header, data, "attrToleranceEarth", (string attrToleranceEarth) => {
			_attrTolerance[BattleAttr.ATTR.EARTH] = (BattleAttr.TOLERANCE)int.Parse(attrToleranceEarth);
		});

		HeaderCSVObj.find(header, data, "attrToleranceWind", (string attrToleranceWind) => {
			_attrTolerance[BattleAttr.ATTR.WIND] = (BattleAttr.TOLERANCE)int.Parse(attrToleranceWind);
		});

		HeaderCSVObj.find(header, data, "soundMaterial", (string soundMaterial) => {
			_soundMaterial = (MasterEnemy.SOUND_MATERIAL)int.Parse(soundMaterial);
		});

		HeaderCSVObj.find(header, data, "itemDropRate", (string value) => {
			_itemDropRate = uint.Parse(value);
		});

		HeaderCSVObj.find(header, data, "lostDropRate", (string value) => {
			_lostDropRate = uint.Parse(value);
		});

		// Cast straight from the int in the cell. As with soundMaterial, a number the enum does
		// not name is stored as it is.
		HeaderCSVObj.find(header, data, "category", (string value) => {
			_category = (MasterLostDriver.CATEGORY)int.Parse(value);
		});

		HeaderCSVObj.find(header, data, "seriesId", (string value) => {
			_seriesId = uint.Parse(value);
		});
		
		HeaderCSVObj.find(header, data, "searchRate", (string value) => {
			// float.Parse uses the invariant culture, so the decimal separator is a dot whatever the
			// device locale.
			_searchRate = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		});
		
		HeaderCSVObj.find(header, data, "motionPostfixMain", (string value) => {
			_motionPostfixMain = value;
		});

		HeaderCSVObj.find(header, data, "motionPostfixSub", (string value) => {
			_motionPostfixSub = value;
		});
		HeaderCSVObj.find(header, data, "fSoundPostfixMain", (string value) => {
			_fSndPostfixMain = value;
		});
	
		HeaderCSVObj.find(header, data, "fSoundPostfixSub", (string value) => {
			_fSndPostfixSub = value;
		});

		HeaderCSVObj.find(header, data, "bSoundPostfixMain", (string value) => {
			_bSndPostfixMain = value;
		});
		
		HeaderCSVObj.find(header, data, "bSoundPostfixSub", (string value) => {
			_bSndPostfixSub = value;
		});

		HeaderCSVObj.find(header, data, "battleBgmName", (string value) => {
			_battleBgmName = value;
		});

		HeaderCSVObj.find(header, data, "effectPostfixMain", (string value) => {
			_effPostfixMain = value;
		});

		HeaderCSVObj.find(header, data, "effectPostfixSub", (string value) => {
			_effPostfixSub = value;
		});

		// Parsed with the same invariant culture as searchRate. This replaces the default of 100
		// only when the callback runs.
		HeaderCSVObj.find(header, data, "tryHealFaintDamageRateBase", (string value) => {
			_tryHealFaintDamageRateBase = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		});

		HeaderCSVObj.find(header, data, "tryHealFaintDamageRateGrowth", (string value) => {
			_tryHealFaintDamageRateGrowth = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		});

		// An empty cell, or a value that TryParse rejects, returns early and leaves _iconType as
		// it was instead of throwing.
		HeaderCSVObj.find(header, data, "iconType", (string value) => {
			if (string.IsNullOrEmpty(value)) {
				return;
			}
			// This initial value is never stored: the method either returns when TryParse fails or
			// stores the value TryParse sets in its out parameter.
			CockpitIconDungeonPoint.ICON_TYPE type = CockpitIconDungeonPoint.ICON_TYPE.ENEMY;
			if (!EnumExtension.TryParse<CockpitIconDungeonPoint.ICON_TYPE>(value, out type)) {
				return;
			}
			_iconType = type;
		});

		HeaderCSVObj.find(header, data, "counterAttackName", (string value) => {
			_counterAttackName = value;
		});
	}

	/// <summary>
	/// Valid ranks are 0 to FLOOR_SKILL_NUM - 1. Rank 8 fails the assert, and a slot that no column
	/// filled returns 0.
	/// </summary>
	public uint getSkillId(int rank) {
		Sys.assert(rank < _floorSkillIds.Length, "invalid rank. enemyId = " + enemyId + ": rank = " + rank);
		return _floorSkillIds[rank];
	}

	/**
	 * 属性耐久を初期化.
	 */
	private void initAttrTolerance() {
		// Enum.GetValues lists every declared attribute. Because of the ContainsKey branch,
		// calling this again resets an existing table to NORMAL instead of throwing on a duplicate
		// Add.
		foreach (BattleAttr.ATTR attr in Enum.GetValues(typeof(BattleAttr.ATTR))) {
			if (_attrTolerance.ContainsKey(attr)) {
				_attrTolerance[attr] = BattleAttr.TOLERANCE.NORMAL;
			} else {
				_attrTolerance.Add(attr, BattleAttr.TOLERANCE.NORMAL);
			}
		}
	}
}
