/*
 * Holds one card's master data, filled from a single CSV row by deserializeMaster and read through
 * properties that hand out the stored arrays and lists themselves rather than copies. Subclasses
 * supply the abstract continuous flag. getPreDesc builds display text by chaining replaceRefStr,
 * updateEffectStr (with getFixRef as the resolver) and calcRpnAndReplace, so fix values, effect
 * tags and brace formulas are resolved in that order. Requirements appended during deserialization
 * feed two derived views, a distinct group set and priority-ordered buckets. Both views are
 * rebuilt whenever _isRequirementsDirty is set or no cached view exists yet.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using System.Text;

/**
 * カードマスター
 */
public abstract class MasterCard : AbstractData, IMasterData, ITreasureContent {
	
	/// <summary>
	/// Card kinds. BATTLE and FORMATION change how updateEffectStr reads effect values, because for
	/// them values[0] holds a CONDITION enum name instead of the group id.
	/// </summary>
	public enum TYPE
	{
		MOVE,
		SOLO,
		COOP,
		BATTLE,
		FORMATION,
	}
	
	/// <summary>
	/// NONE is -1 and is also the field default, so a card without a goodJobTarget column keeps
	/// NONE. The other members count up from 0 and are produced by casting the parsed int.
	/// </summary>
	public enum GOOD_JOB_TARGET
	{
		NONE = -1,
		ALL,
		PERSON,
		PEOPLE,
	}
	
	/// <summary>
	/// One card effect: its number, name, description and raw parameter strings. updateEffectStr
	/// resolves values entries through a reference function and then parses them as numbers.
	/// </summary>
	public class Effect
	{
		private uint _no;
		private string _name;
		private string _desc;
		private string[] _values;
		
		public Effect( uint effectNo, string effectName, string effectDesc, string[] effectValues ){
			_no		= effectNo;
			_name	= effectName;
			_desc	= effectDesc;
			_values = effectValues;
		}
		
		public uint no{
			get{ return _no; }
		}
		
		public string name{
			get{ return _name; }
		}
		
		public string desc{
			get{ return _desc; }
		}
		
		public string[] values{
			get{ return _values; }
		}
	};
	
	/// <summary>
	/// One entry of the used-card list. The weight is kept as the raw string.
	/// </summary>
	public class Rate
	{
		private uint	_groupNo;
		private string	_weight;
		private uint[]	_effectNos;
		private Hashtable _effectsHash;
		
		public Rate( uint groupNo, string weight, uint[] effectNos ){
			_groupNo	= groupNo;
			_weight		= weight;
			_effectNos	= effectNos;
			
			// The lookup table is built only when effectNos is non-null, so isExists returns false
			// for a null list. Duplicate numbers collapse into one key.
			if( effectNos != null ){
				_effectsHash = new Hashtable();
				
				foreach( uint effectNo in effectNos ){
					_effectsHash[effectNo] = effectNo;
				}
			}
		}
		
		public uint groupNo{
			get{ return _groupNo; }
		}
		
		public string weight{
			get{ return _weight; }
		}
		
		public uint[] effectNos{
			get{ return _effectNos; }
		}
		
		//指定の効果番号があるかチェック
		public bool isExists( uint effectNo ){
			if( _effectsHash == null ){
				return false;
			}
			
			return _effectsHash.ContainsKey(effectNo);
		}
	};

	/// <summary>
	/// One activation requirement row: group number, requirement text, priority and its parameter
	/// strings, kept exactly as deserializeMaster collected them.
	/// </summary>
	public class Requirement
	{
		private uint	_groupNo;
		private string _requirement;
		private int _priority;
		private string[]	_requimentValues;
		
		public Requirement( uint groupNo, string requirement, int priority, string[] requimentValues ){
			_groupNo	= groupNo;
			_requirement = requirement;
			_priority = priority;
			_requimentValues = requimentValues;
		}
		
		public uint groupNo{
			get{ return _groupNo; }
		}
		
		public string requirement {
			get { return _requirement; }
		}
		
		public int priority {
			get { return _priority; }
		}
		
		public string[] requimentValues {
			get{ return _requimentValues; }
		}
	};
	
	public const uint 	INVALID_CARD_ID = 0;			//無効なカードID
	public const int	RAND_COUNT_MAX = 8;				//カード効果数(ランダム)
	public const int	FIX_COUNT_MAX = 8;				//カード効果数(固定)
	public const uint 	INVALID_EFFECT_NO = 0;			//無効な効果番号
	public const uint 	INVALID_GROUP_NO = 0;			//無効なグループ番号
	public const int	EFFECT_COUNT_MAX = 20;			//カード効果最大数
	public const int	EFFECT_PARAM_COUNT_MAX = 8;		//カード効果パラメータ最大数
	public const int	SELECT_COUNT_MAX = 10;			//一覧表示最大数
	public const int	RATE_COUNT_MAX = 20;			//使用カードリスト最大数
	public const int	RATE_PARAM_COUNT_MAX = 5;		//使用カードリストパラメータ最大数
	public const int	REQUIREMENT_COUNT_MAX = 5;		//発動要件リスト最大数
	public const int	REQUIREMENT_PARAM_COUNT_MAX = 20;//発動要件パラメータ最大数
	public const int	DISP_PARAM_COUNT_MAX = 13;		//表示パラメータ数
	public const int	DISP_VALUE_COLOR = 7;			//カード文字色インデックス
	public const int	DISP_VALUE_MAX_LENGTH = 6;		//色最大桁数
	public const int	COLOR_RED_START = 0;			//Rそ開始位置
	public const int	COLOR_GREEN_START = 2;			//G開始位置
	public const int	COLOR_BLUE_START = 4;			//B開始位置
	public const float	COLOR_MAX = 255.0f;				//0から255のfloat値に変更
	public const int	COLOR_LEN = 2;					//方桁数
	public const int	HEX_16	= 16;					//16進
	private const int	DISP_VALUE_IDX_COOP_TARGET_RANGE = 0;	// 対戦対象値インデックス
	private const int	DISP_VALUE_IDX_SOLO_CATEGORY = 0;		// ソロカテゴリ値インデックス

	// 表示値インデックス (耐性の表示は、どのカードも使わない最後の表示値)
	public enum DISP_INDEX
	{
		/// <summary>
		/// Evaluates to 12 (13 - 1), the last slot of _dispValues.
		/// </summary>
		TOLERANCES = DISP_PARAM_COUNT_MAX - 1,
	}
	
	/// <summary>
	/// Prefix of fix-value reference names such as "f3". replaceRefStr expands them in the
	/// "&lt;&lt;f3&gt;&gt;" form, and getFixRef accepts the bare form.
	/// </summary>
	public const string FIX_PREFIX = "f";
	
	public const int EFFECT_GROUP_ID	= 0;		//効果群ID
	public const int EFFECT_GROUP_NO	= 1;		//効果連番

	
	//lotのidリスト参照
	protected uint _cardId;							//カードID
	protected TYPE _type;							//タイプ(TYPEを参照)
	protected string _name;							//名称
	protected string _desc;							//説明
	protected string _preDesc;
	protected string _image;						//画像パス
	protected string _iconName = "itemIcon06";		//アイコン画像ファイル名
	protected CardRarity _rarity = CardRarity.NORMAL;//レアリティ
	protected uint _price = 0;						//価値
	/// <summary>
	/// These arrays are preallocated at their fixed sizes so deserializeMaster can write by index.
	/// Slots whose columns are absent keep 0 or null.
	/// </summary>
	protected uint[] _randValuesMin = new uint[RAND_COUNT_MAX];//乱数最小
	protected uint[] _randValuesMax = new uint[RAND_COUNT_MAX];//乱数最大
	protected int[] _randValuesCor  = new int[RAND_COUNT_MAX]; //乱数補正
	protected uint _luckMaxBase = 0;				//乱数最大基本値
	protected string[] _fixValues = new string[FIX_COUNT_MAX];	//固定値参照群
	protected int[] _fixValuesCor = new int[FIX_COUNT_MAX];		//固定値補正
	protected string[] _dispValues = new string[DISP_PARAM_COUNT_MAX];	//表示値群
	protected string _reload;                       //破損後に変化するアイテム
	protected uint _emblemRate = 0;					//エンブレム換算値
	protected bool _disableTakeOut = false;			//取り出し禁止フラグ
	protected bool _forceDirection = false;			//効果発動強制フラグ
	protected string _reading = string.Empty; //読み
	protected GOOD_JOB_TARGET _goodJobTarget = GOOD_JOB_TARGET.NONE; //ｸﾞｯｼｮﾌﾞの際発動するかどうか
	
	protected List<Effect> _effects = new List<Effect>();			//効果一覧
	protected List<Rate> _rates = new List<Rate>();					//使用カードリスト
	protected List<Requirement> _requirements = new List<Requirement>();//効果発動要件
	
	// 動作条件
	protected EnumBit64<DungeonPlay.REQUEST> _request = new EnumBit64<DungeonPlay.REQUEST>();
	// 発動条件
	protected EnumBit64<AbstractUnit.CONDITION> _condition = new EnumBit64<AbstractUnit.CONDITION>();
	// ステータス異常耐性
	protected EnumBit32<BattleAttr.TOLERANCE> _tolerance = new EnumBit32<BattleAttr.TOLERANCE>();
	
	/// <summary>
	/// Starts true so the first call to either requirement getter builds its view.
	/// deserializeMaster sets it again after every appended requirement.
	/// </summary>
	protected bool _isRequirementsDirty = true;
	
	private HashSet<uint> _requirementTargetGroupsCache;
	private List<Dictionary<uint, List<Requirement>>> _sortedRequirementsCache;
	
	/**
	 * コンストラクタ
	 */
	public MasterCard( uint cardId, TYPE type ){
		// Card id 0 is reserved as invalid, so it is rejected at construction.
		Sys.assert( cardId != MasterCard.INVALID_CARD_ID, "card id is invalid." );
		_cardId = cardId;
		_type = type;
	}

	//継続フラグ取得
	public abstract bool continuous {
		get;
	}

	//lotのidリストでのid
	public uint cardId {
		get{ return _cardId; }
	}

	//タイプ取得
	public TYPE type {
		get{ return _type; }
	}

	//名称取得
	public string name {
		get{ return _name; }
	}

	//説明取得
	public string desc {
		get{ return _desc; }
	}

	//画像パス取得
	public string image {
		get{ return _image; }
	}

	//アイコン画像ファイル名取得
	public string iconName {
		get { return _iconName; }
	}

	//レアリティ取得
	public CardRarity rarity {
		get{ return _rarity; }
	}

	//価値取得
	public uint price {
		get{ return _price; }
	}
	
	//乱数最大値取得
	public uint luckMaxBase {
		get { return _luckMaxBase; }
	}
	
	//破損後に変化するアイテム
    public string reload
    {
        get { return _reload; }
    }
	
	//エンブレム換算値取得
	public uint emblemRate {
		get { return _emblemRate; }
	}
	
	//ランダム用最小値の参照を取得
	public uint[] randValuesMin {
		get{ return _randValuesMin; }
	}

	//ランダム用最大値の参照を取得
	public uint[] randValuesMax {
		get{ return _randValuesMax; }
	}

	//ランダム用最大値修正の参照を取得
	public int[] randValuesCor {
		get{ return _randValuesCor; }
	}

	//固定値の参照を取得
	public string[] fixValues {
		get{ return _fixValues; }
	}

	//固定値修正値の参照を取得
	public int[] fixValuesCor {
		get{ return _fixValuesCor; }
	}

	//表示用値リストの参照を取得
	public string[] dispValues {
		get{ return _dispValues; }
	}

	//取り出し禁止フラグ取得
	public bool disableTakeOut {
		get{ return _disableTakeOut; }
	}

	//効果発動強制フラグ取得
	public bool forceDirection {
		get{ return _forceDirection; }
	}

	//読みのゲッター
	public string reading {
		get{ return _reading; }
	}

	//グゥシェブの対象判定のゲッター
	public GOOD_JOB_TARGET goodJobTarget {
		get{ return _goodJobTarget; }
	}
	
	//効果リストの参照を取得
	public List<Effect> effects {
		get { return _effects; }
	}
	
	//使用カードリストの参照を取得
	public List<Rate> rates {
		get { return _rates; }
	}

	// トレジャー種別の取得
	public Treasure.TYPE treasureType {
		get { return Treasure.TYPE.CARD; }
	}

	// 背景プレートの取得
	public string plateName {
		get { return "item_plate_03"; }
	}
	// テキストに適用する文字色を取得する
	public Color effectColor {
		get {
			// Slot 7 of the display values must be six hex digits RRGGBB. Each pair is parsed base
			// 16 and divided by 255, so "FF8000" gives red 255→1.0, green 128→about 0.502 and blue
			// 0→0. Substring needs all six characters to be present.
			string colorFormat = this.dispValues[DISP_VALUE_COLOR];
			Sys.assert(colorFormat.Length == DISP_VALUE_MAX_LENGTH, "effect color is invalid");
			byte redVal = System.Convert.ToByte(System.Convert.ToInt32(colorFormat.Substring(COLOR_RED_START, COLOR_LEN), HEX_16));
			byte greenVal = System.Convert.ToByte(System.Convert.ToInt32(colorFormat.Substring(COLOR_GREEN_START, COLOR_LEN), HEX_16));
			byte blueVal = System.Convert.ToByte(System.Convert.ToInt32(colorFormat.Substring(COLOR_BLUE_START, COLOR_LEN), HEX_16));
			return new Color(redVal / COLOR_MAX, greenVal / COLOR_MAX, blueVal / COLOR_MAX);
		}
	}
	// リクエストスキルの取得
	public EnumBit64<DungeonPlay.REQUEST> request {
		get { return this._request; }
	}
	// ステータス異常状態の取得
	public EnumBit64<AbstractUnit.CONDITION> condition {
		get { return this._condition; }
	}
	// 耐性スキルの取得
	public EnumBit32<BattleAttr.TOLERANCE> tolerance {
		get { return this._tolerance; }
	}
	// コープカード対象範囲の取得
	public uint coopTargetRange {
		get {
			uint retVal = 0;
			// coopTargetRange and soloCategory both read display slot 0, so that slot's meaning
			// depends on the card type. A null or non-numeric value yields 0 because TryParse
			// fails.
			if (uint.TryParse(this.dispValues[DISP_VALUE_IDX_COOP_TARGET_RANGE], out retVal)) {
				return retVal;
			} else {
				return 0;
			}
		}
	}
	// ソロマナカード用のカテゴリID取得する
	public uint soloCategory {
		get {
			uint retVal = 0;
			if (uint.TryParse(this._dispValues[DISP_VALUE_IDX_SOLO_CATEGORY], out retVal)) {
				return retVal;
			} else {
				return 0;
			}
		}
	}
	/**
	 * csvからデータ取得
	 */
	public virtual void deserializeMaster( CSVObj.Row header, CSVObj.Row data ){
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );
		
		// The header row maps column names to indexes. The cardId column must exist, and the row's
		// id must equal the id given to the constructor.
		int cardIdIdx = header.findIndex( "cardId" );//cardIdのindex
		Sys.assert( cardIdIdx != -1, "cardIdIndex is invalid." );
		Sys.assert( 0 <= cardIdIdx, "cardIdIndex is out of range data.values." );
		
		Sys.assert( this._cardId == uint.Parse(data.values[cardIdIdx]), "not same cardId." );

		// type
		HeaderCSVObj.find( header, data, "type", value =>
		{
			HeaderCSVObj.find( header, data, "name", args =>
			{
				this._name = args;
			});
			
			HeaderCSVObj.find( header, data, "desc", args =>
			{
				this._desc = args;
			});

			HeaderCSVObj.find( header, data, "preDesc", args =>
			{
				this._preDesc = args;
			});
			
			HeaderCSVObj.find( header, data, "image", args =>
			{
				this._image = args;
			});
			
			HeaderCSVObj.find( header, data, "icon", args =>
			{
				this._iconName = args;
			});
			HeaderCSVObj.find( header, data, "reload", args =>
			{
				this._reload = args;
			});
			HeaderCSVObj.find( header, data, "disableTakeOut", args =>
			{
				// An empty value means false. Any non-zero number means true. A non-numeric value
				// makes uint.Parse throw.
				this._disableTakeOut = string.IsNullOrEmpty(args)? false : uint.Parse( args ) != 0;
			});
						
			HeaderCSVObj.find( header, data, "forceDirection", args =>
			{
				this._forceDirection = string.IsNullOrEmpty(args)? false : uint.Parse( args ) != 0;
			});
			
			HeaderCSVObj.find( header, data, "rarity", args =>
			{
				// The column is parsed as an int, cast to CardRarity.TYPE, and mapped to its
				// shared CardRarity instance.
				this._rarity = CardRarity.getInstance( (CardRarity.TYPE)int.Parse(args) );
			});

			HeaderCSVObj.find( header, data, "price", args =>
			{
				this._price = string.IsNullOrEmpty(args)? 0 : uint.Parse( args );
			});
			
			HeaderCSVObj.find( header, data, "emblemRate", args =>
			{
				this._emblemRate = string.IsNullOrEmpty(args)? 0 : uint.Parse( args );
			});
			
			// Reads columns randValuesMin0…7, randValuesMax0…7 and randValuesCor0…7 into the slot
			// with the same index. An empty cell stores 0.
			for( int i=0; i<RAND_COUNT_MAX; ++i ){
				HeaderCSVObj.find( header, data, "randValuesMin"+i, args =>
				{
					this._randValuesMin[i] = (string.IsNullOrEmpty(args))? 0: uint.Parse(args);
				});

				HeaderCSVObj.find( header, data, "randValuesMax"+i, args =>
				{
					this._randValuesMax[i] = (string.IsNullOrEmpty(args))? 0: uint.Parse(args);
				});

				HeaderCSVObj.find( header, data, "randValuesCor"+i, args =>
				{
					this._randValuesCor[i] = (string.IsNullOrEmpty(args))? 0: int.Parse(args);
				});
			}

			// Fix values are stored as raw strings because getFixRef and replaceRefStr substitute
			// them textually. Their corrections are parsed as ints, with empty meaning 0.
			for( int i=0; i<FIX_COUNT_MAX; ++i ){
				HeaderCSVObj.find( header, data, "fixValues"+i, args =>
				{
					this._fixValues[i] = args;
				});

				HeaderCSVObj.find( header, data, "fixValuesCor"+i, args =>
				{
					this._fixValuesCor[i] = (string.IsNullOrEmpty(args))? 0: int.Parse(args);
				});
			}

			// Reads columns dispValues0 to dispValues12 as raw strings. Slot 0 and slot 7 are
			// interpreted later by the properties above.
			for( int i=0; i<DISP_PARAM_COUNT_MAX; ++i ){
				HeaderCSVObj.find( header, data, "dispValues"+i, args =>
				{
					this._dispValues[i] = args;
				});
			}
			
			HeaderCSVObj.find( header, data, "luckMaxBase", args =>
			{
				this._luckMaxBase = string.IsNullOrEmpty(args)? 0 : uint.Parse( args );
			});
			
			HeaderCSVObj.find( header, data, "reading", args =>
			{
				this._reading = args;
			});
			
			
			HeaderCSVObj.find( header, data, "goodJobTarget", args =>
			{
				// The column value is cast directly, so "-1" gives NONE and "1" gives PERSON.
				this._goodJobTarget = (GOOD_JOB_TARGET)int.Parse(args);
			});
		});
		
		// requirement
		HeaderCSVObj.find ( header, data, "requirement", ( args ) => 
		{
			// Each row carrying a requirement value appends exactly one Requirement. groupNo stays
			// INVALID_GROUP_NO (0) without a groupNo column, priority stays 0 when the cell is
			// empty, and unfilled parameter slots stay null.
			uint groupNo = INVALID_GROUP_NO;
			string requirement = null;
			int priority = 0;
			string[] requirementValues = new string[REQUIREMENT_PARAM_COUNT_MAX];
			
			// group no
			HeaderCSVObj.find( header, data, "groupNo", ( arg_groupNo ) => 
			{
				groupNo = uint.Parse( arg_groupNo );
			} );
			
			// requirement
			requirement = args;
			
			HeaderCSVObj.find( header, data, "priority", (arg_pri) => 
			{
				if (!string.IsNullOrEmpty(arg_pri)) 
				{
					priority = int.Parse(arg_pri);
				}
			} );
			
			for( int i=0; i<REQUIREMENT_PARAM_COUNT_MAX; ++i )
			{
				HeaderCSVObj.find( header, data, "requirementValue"+i, ( arg ) => 
				{
					requirementValues[i] = arg;
				} );
			}
			
			this._requirements.Add( new Requirement( groupNo, requirement, priority, requirementValues ));
			// The cached requirement views are now stale and must be rebuilt by the getters.
			this._isRequirementsDirty = true;
		} );
	}

	// プレ効果の取得
	public string getPreDesc()
	{
		// 固定値の取り込み
		string tmp = this.replaceRefStr(this._preDesc);
		
		// プレ効果文字列の解析
		tmp = this.updateEffectStr(tmp, getFixRef);
		
		// 計算式の置き換え
		tmp = this.calcRpnAndReplace(tmp);
		
		// The order of the three passes matters. Fix values are inserted first, so text they
		// contain, including <<effect[..]>> tags and {..} formulas, is resolved by the later
		// passes. Formulas run last so that numbers substituted by the earlier passes can appear
		// inside them.
		return tmp;
	}
	// 参照文字列を置き換える
	public string replaceRefStr(string str)
	{
		// null or 空文字の場合はそのまま文字列を返す
		if (string.IsNullOrEmpty(str))
		{
			return str;
		}
		// Returns early when no "<<f" reference appears, skipping the StringBuilder work.
		if (!str.Contains("<<f"))
		{
			// 置き換え対象文字列を含んでいない場合
			return str;
		}
		
		// 文字列生成
		StringBuilder stringBuilder = new StringBuilder(str);
		// Replaces "<<f0>>" to "<<f7>>" with the matching fix value, so fixValues[2] = "30" turns
		// "<<f2>>%" into "30%". A null fix value makes StringBuilder.Replace remove the tag.
		for (int i = 0; i < FIX_COUNT_MAX; ++i)
		{
			string tempTarget = FIX_PREFIX + i.ToString();
			stringBuilder.Replace("<<" + tempTarget + ">>", this.getFixRef(tempTarget));
		}
		return stringBuilder.ToString();

	}

	// 固定値参照
	public string getFixRef(string v)
	{
		string retVal = v;
		// Only names of the form f followed by digits are looked up. The index is the single
		// character after 'f', and an index of 8 or more returns the name unchanged. Any other
		// input, such as a plain number, passes through as-is.
		if (Regex.IsMatch(v, @"^f\d+$"))
		{
			uint index = uint.Parse(v.Substring(1, 1));
			if (this._fixValues.Length <= index)
			{
				return retVal;
			}
			
			retVal = this._fixValues[index];
		}
		return retVal;
	}
	
	// プレ効果文字列の解析
	public string updateEffectStr(string str, System.Func<string, string> getRef)
	{
		// null or 空文字の場合はそのまま文字列を返す
		if(string.IsNullOrEmpty(str))
		{
			return str;
		}
		
		// A tag <<effect[G-V]>> names 1-based effect G and output slot V of the matched condition
		// spec. For example, "<<effect[2-0]>>" uses _effects[1] and conditionDetail.values[0].
		Regex regex = new Regex(@"<<effect\[(\d{1,})\-(\d{1,})\]>>");
		MatchCollection matches = regex.Matches(str);
		foreach(Match match in matches)
		{
			GroupCollection groups = match.Groups;
			Sys.assert(groups != null, string.Format("Card.updateEffectStr match groups is null. str : {0} cardId : {1}", str, this._cardId));
			Sys.assert(groups.Count == 3, string.Format("Card.updateEffectStr match groups is invalid. count : {0} str : {1} cardId : {2}", groups.Count, str, this._cardId));
			string matchStr = groups[0].Value;

			int grpNo = 0;
			string strGrpNo = groups[1].Value;
			if(!int.TryParse(strGrpNo, out grpNo))
			{
				// intにパースできないということはdataPack.txtがおかしい
				Sys.assert(false, string.Format("Card.updateEffectStr match value1 parse failed. value : {0} str : {1} cardId : {2}", strGrpNo, str, this._cardId));
				// On this and every later failure the loop stops, leaving the current tag and all
				// later tags unreplaced in the returned string.
				break;
			}

			int vIdx = 0;
			string strVIdx = groups[2].Value;
			if(!int.TryParse(strVIdx, out vIdx))
			{
				// intにパースできないということはdataPack.txtがおかしい
				Sys.assert(false, string.Format("Card.updateEffectStr match value2 parse failed. value : {0} str : {1} cardId : {2}", strVIdx, str, this._cardId));
				break;
			}

			// カードの効果取得
			Effect cardEffect = this._effects[grpNo-1];
			Sys.assert(cardEffect != null, string.Format("Card.updateEffectStr effect is null. effectNo : {0} str : {1} cardId : {2}", grpNo, str, this._cardId));
			
			uint idxOff = 0;
			AbstractUnit.CONDITION condition = AbstractUnit.CONDITION.NONE;
			// BATTLE and FORMATION cards parse values[0] as a CONDITION name and shift by one,
			// reading group id and number from values[1] and values[2]. Other types map the effect
			// name to a condition and read values[0] and values[1].
			if (this._type == MasterCard.TYPE.BATTLE || this._type == MasterCard.TYPE.FORMATION)
			{
				// 戦闘カードと編成カードは効果値0は条件なので効果値1から取得する
				idxOff = 1;
				condition = (AbstractUnit.CONDITION)System.Enum.Parse(typeof(AbstractUnit.CONDITION), cardEffect.values[0]);
			}
			else if (!CardFunc.getCondition(cardEffect.name, out condition))
			{
				// それ以外の場合は、効果値0から効果名に対応する条件値を取得する
				Sys.assert(false, string.Format("Card.updateEffectStr get condition failed. effect name : {0} str : {1} cardId : {2}", cardEffect.name, str, this._cardId));
				break;
			}
			
			// カード効果の効果値0から効果グループIDを取得
			uint groupId = 0;
			// getRef lets an effect value be a fix reference such as "f1". getPreDesc passes
			// getFixRef, so the referenced fix value is what gets parsed.
			string strGrpId = getRef(cardEffect.values[0 + idxOff]);
			if(!uint.TryParse(strGrpId, out groupId))
			{
				Sys.assert(false, string.Format("Card.updateEffectStr effect values group id parse failed. groupIdStr : {0} str : {1} cardId : {2}", strGrpId, str, this._cardId));
				break;
			}

			// カード効果の効果値1から効果グループ連番を取得
			uint groupNo = 0;
			string strGrpNo2 = getRef(cardEffect.values[1 + idxOff]);
			if(!uint.TryParse(strGrpNo2, out groupNo))
			{
				Sys.assert(false, string.Format("Card.updateEffectStr effect values group no parse failed. groupNoStr : {0} str : {1} cardId : {2}", strGrpNo2, str, this._cardId));
				break;
			}
			
			// マスターデータ『条件規定』から条件を出力
			MasterConditionSpec.ConditionSpecDetail conditionDetail = SingletonBase<DataManager>.getInstance().masterConditionSpec.get(groupId, condition, groupNo);
			Sys.assert(conditionDetail != null, string.Format("Card.updateEffectStr get condition spec returned null. groupId : {0} groupNo : {1} condition {2} str : {3} cardId : {4}", groupId, groupNo, condition, str, this._cardId));
			
			// vIdxで出力値を取得する
			uint val = conditionDetail.values[vIdx];
			// Replace swaps every occurrence of the tag text, so a repeated tag is filled in one
			// pass. The matches were collected from the original string, so the edit does not
			// disturb the iteration.
			str = str.Replace(matchStr, val.ToString());
		}
		return str;
	}

	// 計算処理解析
	public string calcRpnAndReplace(string str)
	{
		// null or 空文字の場合はそのまま文字列を返す
		if(string.IsNullOrEmpty(str))
		{
			return str;
		}

		// Each round takes the first '{' and the first '}' after it, evaluates the enclosed text
		// with RpnMath, and replaces every identical "{expr}" with the integer result. The loop
		// ends once no '{' remains or a '{' has no closing '}'.
		while(true)
		{
			int startIdx = str.IndexOf('{');
			if(startIdx < 0)
			{
				return str;
			}
			string tmpStr = str.Remove(0, startIdx + 1);

			int endIdx = tmpStr.IndexOf('}');
			if(endIdx < 0)
			{
				return str;
			}
			tmpStr = tmpStr.Remove(endIdx);

			RpnMath rpnMath = new RpnMath();
			rpnMath.set(tmpStr);
			int retVal = rpnMath.calc();

			str = str.Replace("{" + tmpStr + "}", retVal.ToString());
		}
	}

	/// <summary>
	///  発動要件に設定されるグループＩＤを重複なしの状態で返す	
	/// </summary>
	public HashSet<uint> getRequirementTargetGroups() {
		// Rebuilt into a new set when the flag is set or no cache exists. The returned set is the
		// cache itself, so changes made by a caller persist into later calls.
		if (_isRequirementsDirty || this._requirementTargetGroupsCache == null) { //ｷｬｯｼｭを生成
			HashSet<uint> ret = new HashSet<uint>();
			this._requirements.ForEach((Requirement r) => { 
				uint groupNo = r.groupNo;
				if (ret.Contains(groupNo)) {
					return;
				}
				ret.Add(groupNo);
			});
			this._requirementTargetGroupsCache = ret;
		}
		return this._requirementTargetGroupsCache;
	}
	
	/// <summary>
	/// プライオリティでソートされた要件リストを返す
	/// </summary>
	/// <returns>The priority sorted requirements.</returns>
	public List<Dictionary<uint, List<Requirement>>> getPrioritySortedRequirements() {
		if (_isRequirementsDirty || this._sortedRequirementsCache == null) { //ｷｬｯｼｭを生成
			// Requirements are bucketed by priority, then by group number, in a SortedDictionary
			// that ascends by priority. Within one group list, the order of _requirements is kept.
			SortedDictionary<int, Dictionary<uint, List<Requirement>>> tmp = new SortedDictionary<int, Dictionary<uint, List<Requirement>>>();
			this._requirements.ForEach( (r) => {
				int pri = r.priority;
				Dictionary<uint, List<Requirement>> dicTmp = null;
				if (tmp.ContainsKey(pri)) {
					dicTmp = tmp[pri];
				} else {
					dicTmp = new Dictionary<uint, List<Requirement>>();
					tmp[pri] = dicTmp;
				}
				uint groupNo = r.groupNo;
				List<Requirement> listTmp = null;
				if (dicTmp.ContainsKey(groupNo)) {
					listTmp = dicTmp[groupNo];
				} else {
					listTmp = new List<Requirement>();
					dicTmp[groupNo] = listTmp;
				}
				listTmp.Add(r);
			});
			//優先度の高い順に並び変
			List<Dictionary<uint, List<Requirement>>> ret = new List<Dictionary<uint, List<Requirement>>>();
			foreach(KeyValuePair<int, Dictionary<uint, List<Requirement>>> iter in tmp) {
				ret.Add(iter.Value);
			}
			// Reverses the ascending order so the highest priority comes first. For priorities 0,
			// 5, 5 with groups 1, 1, 2, the result is [{1:[second], 2:[third]}, {1:[first]}].
			ret.Reverse();
			this._sortedRequirementsCache = ret;
		}
		return this._sortedRequirementsCache;
	}
};
