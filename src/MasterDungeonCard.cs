/*
 * Holds dungeon-card master data and fills it from CSV rows. deserializeMaster runs the base
 * parse, then reads three column groups through HeaderCSVObj.find callbacks. An "effect" value
 * yields an Effect and raises request and condition flags via upRequest and upCondition. A
 * "weight" value yields a Rate of five effect numbers. A "target" value yields a Select whose
 * target text getTargetNumber converts according to its targetType. The display getters read
 * dispValues slots 8 to 11 and fall back to the constant defaults when a slot is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// DungeonCardマスターデータ
/// </summary>
public class MasterDungeonCard : MasterCard
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="cardId">カードID</param>
	/// <param name="type">タイプ</param>
	public MasterDungeonCard(uint cardId, MasterCard.TYPE type) : base(cardId, type)
	{
		;
	}

	public const int AREA_ALL = 0;

	public static readonly uint DEFAULT_AND_STATUS = 0;

	/// <summary>
	/// EFFECT_NOの初期値
	/// </summary>
	public static readonly uint GENERIC_EFFECT_NO = 0;

	/// <summary>
	/// 歩数の可能性を示す最大値
	/// </summary>
	public static readonly uint STEP_MAX = 100;

	/// <summary>
	/// デバフ全てを示す値
	/// </summary>
	public static readonly uint DEBUFF_ALL = 0xFFFFFFFF;

	/// <summary>
	/// 分岐条件が UNIT or UNIT_DEBUFF の時のオリジン指示
	/// </summary>
	public enum UNIT : uint
	{
		ELI = 0,  // エリに
		REAL_PLAYER = 1,  // プレイヤーキャラクターに
		ENEMY = 2,  // 敵キャラクターに
		MINE = 3,  // 設置したキャラクターに
		NONE = 4  // 誰でもない
	}

	/// <summary>
	/// 分岐条件が IMPOSSIBLE の時の行動妨害条件
	/// </summary>
	public enum JUST : uint
	{
		ENABLE_LOOP = 0,  // ループ設定している場合
		AROUND = 1  // 周囲にいる場合
	}

	/// <summary>
	/// 表示値インデックス (対象範囲は協力カードの対戦対象値と同じ先頭)
	/// </summary>
	public new enum DISP_INDEX
	{
		DISP_TARGET_RANGE = 0,
		DISP_AREA = 1,
		DISP_AREA_CATEGORY = 2,
		DISP_EFFECT_TIME_LIMIT = 3,
	}

	/// <summary>
	/// 分岐条件が UNIT_CONDITION の時、状態を問わず居るユニットを指す条件
	/// </summary>
	public enum CONDITION : uint
	{
		SITTING = 0,  // 有効なポイントは全て対象
	}

	/// <summary>
	/// 分岐形態
	/// </summary>
	public enum TARGET_TYPE : uint
	{
		ALL = 0,
		OPEN = 1,
		EVENT_ID = 2,
		EVENT_CATEGORY = 3,
		UNIT = 4,
		UNIT_CONDITION = 5,
		UNIT_BUFF = 6,
		UNIT_DEBUFF = 7,
		JUST = 8,
		DISTANCE = 9,
		ATTR = 10,
	}

	/// <summary>
	/// イベントカテゴリー
	/// </summary>
	public enum EVENT_CATEGORY : uint
	{
		EMPTY = 0,
		BUFF = 1,
		DEBUFF = 2,
		UNLOCKED_TREASURE = 3
	}

	/// <summary>
	/// requestがALLの時に追加する要求の一覧
	/// </summary>
	public static readonly DungeonPlay.REQUEST[] REQUEST_DEBUFF_LIST = {
		DungeonPlay.REQUEST.HP,
		DungeonPlay.REQUEST.LUCK,
		DungeonPlay.REQUEST.ACT,
		DungeonPlay.REQUEST.SEAL,
		DungeonPlay.REQUEST.ATTR
	};

	/// <summary>
	/// UpConditionで使う属性指定の値
	/// </summary>
	private static readonly uint CONDITION_ATTR_TYPE = 5;


////////////////////
// メンバー
////////////////////

	protected List<Select> _selects = new List<Select>();
	public List<Select> selects { get {return _selects; } }

////////////////////
// プロパティ
////////////////////

	public override bool continuous { get { return false; } }

	/// <summary>
	/// True when slot 8 is empty, which is exactly when shotEffectPath falls back to
	/// DEFAULT_SHOT_EFFECT; isLandColorChange does the same for slot 10 and landEffectPath.
	/// </summary>
	public bool isShotColorChange{ get {return string.IsNullOrEmpty(this.dispValues[8]);} }
	public bool isLandColorChange{ get {return string.IsNullOrEmpty(this.dispValues[10]);} }

	/// <summary>
	/// ショットエフェクト名
	/// </summary>
	public string shotEffectPath{ get {return string.IsNullOrEmpty(this.dispValues[8])?DEFAULT_SHOT_EFFECT:this.dispValues[8];} }
	public const string DEFAULT_SHOT_EFFECT = @"ef_f_joint_shot/ef_f_joint_shot_normal";

	/// <summary>
	/// ショット効果音キー
	/// </summary>
	public string shotSEKey
	{
		get
		{
			// An empty slot 9 picks a default by card type: SOLO and COOP each get their own sound
			// key, while any other type returns slot 9 as it is, even if it is empty or null.
			if(string.IsNullOrEmpty(this.dispValues[9])
				&& this.type == TYPE.SOLO)
			{
				return DEFAULT_SOLO_SHOT_SE;
			}
			if(string.IsNullOrEmpty(this.dispValues[9])
				&& this.type == TYPE.COOP)
			{
				return DEFAULT_COOP_SHOT_SE;
			}
			return this.dispValues[9];
		}
	}
	public const string DEFAULT_SOLO_SHOT_SE = @"SE_DUNGEON_PLAYER_USE_SOLO_CARD";
	public const string DEFAULT_COOP_SHOT_SE = @"SE_DUNGEON_PLAYER_USE_COOP_CARD";

	/// <summary>
	/// 着弾エフェクト名
	/// </summary>
	public string landEffectPath{ get {return string.IsNullOrEmpty(this.dispValues[10])?DEFAULT_LAND_EFFECT:this.dispValues[10];} }
	public const string DEFAULT_LAND_EFFECT = @"ef_f_joint_shot/ef_f_joint_impact_normal";

	// 着弾効果音キー
	public string landSEKey{ get {return string.IsNullOrEmpty(this.dispValues[11])?DEFAULT_LAND_SE:this.dispValues[11];} }
	public const string DEFAULT_LAND_SE = @"SE_DUNGEON_PLAYER_SHARE_ACT";
////////////////////
// ファンクション
////////////////////

	/// <summary>
	/// マスターデータをデシリアライズ
	/// </summary>
	/// <param name="header">ヘッダ</param>
	/// <param name="data">データ</param>
	public override void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		// 親処理
		base.deserializeMaster(header, data);

		// For effect columns, weight is the matched value itself; effectNo keeps GENERIC_EFFECT_NO
		// and request and condition stay 0, meaning none, when their columns are absent.
		HeaderCSVObj.find(header, data, "effect", 
			(string value) => 
			{
				uint effectNo = GENERIC_EFFECT_NO;
				string weight = value;
				string desc = null;
				string[] effectValues = new string[8];
				uint request = 0;	// ALLは0xffffffff, 指定なしの時は0 - この値はDungeonPlay.REQUESTのindexを想定
				uint condition = 0;	// ALLは0xffffffff, 指定なしの時は0 - この値はAbstractUnit.DEBUFFのindexを想定

				HeaderCSVObj.find(header, data, "effectNo", 
					(string v)=>
					{
						effectNo = uint.Parse(v);
					}
				);
				HeaderCSVObj.find(header, data, "desc", 
					(string v)=>
					{
						desc = v;
					}
				);
				for(int i = 0; i < effectValues.Length; ++i)
				{
					HeaderCSVObj.find(header, data, @"effectValue" + i, 
						(string v)=>
						{
							effectValues[i] = v;
						}
					);
				}
				HeaderCSVObj.find(header, data, "request", 
					(string v)=>
					{
						// Empty text maps to 0, the literal "ALL" maps to DEBUFF_ALL, and anything
						// else must be a decimal uint or uint.Parse throws; condition below uses
						// the same mapping.
						request =
							string.IsNullOrEmpty(v)?0:
							"ALL".Equals(v)?DEBUFF_ALL:
								uint.Parse(v);
					}
				);
				HeaderCSVObj.find(header, data, "condition", 
					(string v)=>
					{
						condition =
							string.IsNullOrEmpty(v)?0:
							"ALL".Equals(v)?DEBUFF_ALL:
								uint.Parse(v);
					}
				);
				// Flags are raised before the Effect is stored; both helpers ignore 0 and expand
				// DEBUFF_ALL, so a request of "ALL" raises HP, LUCK, ACT, SEAL and ATTR.
				this.upRequest(request);
				this.upCondition(condition);

				this.effects.Add(new Effect(effectNo, weight, desc, effectValues));
			}
		);
		
		// For weight columns, each of the five effectNo slots starts at 0, and a slot whose text
		// fails uint.TryParse, including empty text, stays 0 instead of throwing.
		HeaderCSVObj.find(header, data, "weight", 
			(string value) => 
			{
				uint groupNo = 0;
				string weight = value;
				uint[] effectNos = new uint[5];

				HeaderCSVObj.find(header, data, "groupNo", 
					(string v)=>
					{
						groupNo = uint.Parse(v);
					}
				);
				for(int i = 0; i < effectNos.Length; ++i)
				{
					HeaderCSVObj.find(header, data, @"effectNo" + i, 
						(string v)=>
						{
							uint result = 0;
							effectNos[i] = 0;
							if( uint.TryParse(v, out result) )
							{
								effectNos[i] = result; 
							}
						}
					);
				}

				this.rates.Add(new Rate(groupNo, weight, effectNos));
			}
		);

		// For target columns, targetType defaults to ALL and must be read before getTargetNumber
		// runs, because the same target text is parsed against a different enum for each type.
		HeaderCSVObj.find(header, data, "target", 
			(string value) =>
			{
				uint effectNo = GENERIC_EFFECT_NO;
				TARGET_TYPE targetType = TARGET_TYPE.ALL;
				uint target = 0;
				string area = string.Empty;
				uint targetCount = 0;
				int andStatus = 0;

				HeaderCSVObj.find(header, data, "effectNo", 
					(string v)=>
					{
						effectNo = uint.Parse(v);
					}
				);

				HeaderCSVObj.find(header, data, "targetType", 
					(string v)=>
					{
						// Enum.Parse accepts a member name such as "UNIT_DEBUFF" or its number and
						// throws on unknown text.
						targetType = (TARGET_TYPE) Enum.Parse(typeof(TARGET_TYPE), v);
					}
				);
				target = getTargetNumber(targetType, value);

				HeaderCSVObj.find(header, data, "area", 
					(string v)=>
					{
						area = v;
					}
				);

				HeaderCSVObj.find(header, data, "targetCount", 
					(string v)=>
					{
						targetCount = uint.Parse(v);
					}
				);

				HeaderCSVObj.find(header, data, "andStatus", 
					(string v) =>
					{
						// An empty andStatus becomes 0, the same value as DEFAULT_AND_STATUS.
						andStatus = (string.IsNullOrEmpty(v)?0:int.Parse(v));
					}
				);

				this._selects.Add(new MasterDungeonCard.Select(effectNo, targetType, target, area, targetCount, andStatus));
			}
		);
	} // deserializeMaster()
	
	/// <summary>
	/// 文字列からターゲットの値を決めて返す
	/// </summary>
	private uint getTargetNumber(TARGET_TYPE targetType, string target)
	{
		// Each branch unboxes the Enum.Parse result to the enum's underlying type. UNIT,
		// EVENT_CATEGORY and JUST are declared uint here, so they unbox straight to uint; the
		// (uint)(int) branches unbox to int first, because unboxing to the wrong integer type
		// throws InvalidCastException.
		switch (targetType)
		{
		case TARGET_TYPE.ALL:
			// Under ALL, an empty target becomes UNIT.NONE (4); otherwise the text must name a
			// UNIT member, so "ENEMY" gives 2.
			return string.IsNullOrEmpty(target)? (int)UNIT.NONE :
			              (uint) Enum.Parse(typeof(UNIT), target);
		case TARGET_TYPE.OPEN:
			return (uint) Enum.Parse(typeof(DungeonPoint.OPEN), target);
		case TARGET_TYPE.EVENT_ID:
			return (uint)(int) Enum.Parse(typeof(AbstractMasterDungeonEvent.EVENT_ID), target);
		case TARGET_TYPE.EVENT_CATEGORY:
			return (uint)Enum.Parse(typeof(EVENT_CATEGORY), target);
		case TARGET_TYPE.UNIT:
			return (uint) Enum.Parse(typeof(UNIT), target);
		case TARGET_TYPE.UNIT_CONDITION:
			return (uint)(int) Enum.Parse(typeof(AbstractUnit.CONDITION), target);
		case TARGET_TYPE.UNIT_BUFF:
			return (uint)(int) Enum.Parse(typeof(AbstractUnit.BUFF), target);
		case TARGET_TYPE.UNIT_DEBUFF:
			// A name defined in AbstractUnit.DEBUFF gives that member's value; any other text,
			// such as an attribute entry, gives the member count that EnumExtension.Length returns
			// instead.
			return (Enum.IsDefined(typeof(AbstractUnit.DEBUFF), target)?
					(uint)(int) Enum.Parse(typeof(AbstractUnit.DEBUFF), target) : // ATTR以外
			        (uint) EnumExtension.Length<AbstractUnit.DEBUFF>()); // ATTR
		case TARGET_TYPE.JUST:
			return (uint) Enum.Parse(typeof(JUST), target);
		case TARGET_TYPE.DISTANCE:
			// DISTANCE carries no target value and always yields 0.
			return 0;
		case TARGET_TYPE.ATTR:
			return (uint)(int) Enum.Parse(typeof(DungeonPointAttr.TYPE), target);
	  default:
		// An undefined targetType trips the assertion and then falls through to return 0.
		Sys.assert(false, "targetNumber invalid ! targetType:" + targetType.ToString() + " target:" + target.ToString());
		break;
		}
		return 0;
	}

	/// <summary>
	/// FF(ALL)か指定した要求を追加する
	/// </summary>
	/// <param name="request">Request.</param>
	private void upRequest(uint request)
	{
		// 指定なしの場合
		if(request == 0)
		{
			// 0 stands for no request, so nothing is raised; as a result, a REQUEST whose index is
			// 0 cannot be raised through this method.
			return;
		}

		// 全指定
		if(request == DEBUFF_ALL)
		{
			// Each of the five REQUEST_DEBUFF_LIST entries is raised unless it is already up, so
			// repeated ALL rows leave the set unchanged.
			foreach(DungeonPlay.REQUEST item in REQUEST_DEBUFF_LIST)
			{
				if(!this._request.isUp(item))
				{
					this._request.up(item);
				}
			}
			return;
		}

		// 要求指定
		if(!this._request.isUp((DungeonPlay.REQUEST)request))
		{
			// Any other value is taken directly as a DungeonPlay.REQUEST index.
			this._request.up((DungeonPlay.REQUEST)request);
		}
	} //up(uint request)

	/// <summary>
	/// FF(ALL)か指定したデバフを追加する
	/// </summary>
	/// <param name="type">AbstractUnit.DEBUFFのindex</param>
	private void upCondition(uint type)
	{
		// 指定なしの場合
		if(type == 0)
		{
			return;
		}

		// 全指定
		if(type == DEBUFF_ALL)
		{
			// デバフconditionのいずれかが成功すれば可
			foreach(DictionaryEntry item in AbstractUnit.DEBUFF_CONDITION_LIST)
			{
				// Every condition listed under every entry of DEBUFF_CONDITION_LIST is raised;
				// each entry value must be a CONDITION array or the cast throws.
				foreach(AbstractUnit.CONDITION condition in (AbstractUnit.CONDITION[]) item.Value)
				{
					if(!this._condition.isUp(condition))
					{
						this._condition.up(condition);
					}
				}
				// WEAKNESS is checked for every entry but raised only once, so it ends up set
				// whenever the list has at least one entry.
				if(!this._tolerance.isUp(BattleAttr.TOLERANCE.WEAKNESS))
				{
					this._tolerance.up(BattleAttr.TOLERANCE.WEAKNESS);
				}
			}
			return;
		}

		// 属性
		if(type == CONDITION_ATTR_TYPE)
		{
			// CONDITION_ATTR_TYPE (5) raises only the WEAKNESS tolerance and no unit conditions.
			if(!this._tolerance.isUp(BattleAttr.TOLERANCE.WEAKNESS))
			{
				this._tolerance.up(BattleAttr.TOLERANCE.WEAKNESS);
			}
			return;
		}

		// 条件を積み立てる
		AbstractUnit.CONDITION[] conditions = (AbstractUnit.CONDITION[]) AbstractUnit.DEBUFF_CONDITION_LIST[(AbstractUnit.DEBUFF)type];
		// Other values are cast to AbstractUnit.DEBUFF and used as a key into
		// DEBUFF_CONDITION_LIST; each condition in the matching array is raised unless it is
		// already up.
		foreach(AbstractUnit.CONDITION condition in conditions)
		{
			if(!this._condition.isUp(condition))
			{
				this._condition.up(condition);
			}
		}
	} //up(uint type)


	/// <summary>
	/// 効果を展開する対象を表す内部クラスです。
	/// </summary>
	public class Select
	{
		/// <summary>
		/// Select is a read-only record of one target row: the effect number it belongs to, the
		/// targetType that says how target was parsed, and the raw area text, target count and
		/// andStatus.
		/// </summary>
		private uint _effectNo;
		public uint effectNo { get { return this._effectNo; } }

		private TARGET_TYPE _targetType;
		public TARGET_TYPE targetType { get { return this._targetType; } }

		private uint _target;
		public uint target { get { return this._target; } }

		private string _area;
		public string area { get { return this._area; } }

		private uint _targetCount;
		public uint targetCount { get { return this._targetCount; } }

		private int _andStatus;
		public int andStatus { get { return this._andStatus; } }

		public Select(uint effectNo, TARGET_TYPE targetType, uint target, string area, uint targetCount, int andStatus)
		{
			this._effectNo = effectNo;
			this._targetType = targetType;
			this._target = target;
			this._area = area;
			this._targetCount = targetCount;
			this._andStatus = andStatus;
		}
	} // Select
}
