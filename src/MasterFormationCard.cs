/*
 * Holds formation-card master data and fills it from CSV rows without calling the base parser.
 * deserializeMaster first asserts that the row's cardId matches this card, then reads four column
 * groups through HeaderCSVObj.find callbacks. A "type" value fills the card text, images,
 * formation type, attribute strings, paired class and grade lists, icon flags and 13 display
 * slots. An "effect" value adds an Effect with ten parameters. A "weight" value adds a
 * FormationRate carrying a cut name, chain group and hit-check flag. A "requirement" value adds a
 * Requirement and marks the requirement list dirty.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マスター編成カード
/// </summary>
public class MasterFormationCard : MasterCard
{
    /// <summary>
    /// Read from the numeric formationType column and cast without a range check, so a number
    /// outside 0 to 3 is stored as is.
    /// </summary>
    public enum FORMATION_TYPE
    {
        NONE = 0,  // 未定義
        ASSIST = 1,  // アシスト編成
        PARTY = 2,  // パーティ編成
        EXRANKER = 3  // 特殊ランカー編成
    }

    // 表示値インデックス (バトルカードと同じく 0 が効果値、2 が効果値マーク)
    public new enum DISP_INDEX
    {
        DISP_EFFECT_VALUE = 0,
        DISP_CLASS_EMBLEM = 1,
        DISP_EFFECT_VALUE_MARK = 2,
    }

	/// <summary>
	/// キャラクター数
	/// </summary>
	public const int MEMBER_COUNT_MAX = 7;

	/// <summary>
	/// 効果数
	/// </summary>
	private const int FORMATION_EFFECT_PARAM_COUNT_MAX = 10;

	/// <summary>
	/// アイコン数
	/// </summary>
	public const int ICON_COUNT_MAX = 6;

	/// <summary>
	/// DispValueのアイコンの判定変更
	/// </summary>
	public static readonly Hashtable ICON_DISP_DATA_TABLE = new Hashtable()
	{
		{1,"1"},
		{3,"2"},
		{5,"3"},
		{7,"4"},
	};

    //==========================================================================
    // メンバー

    //--------------------------------------
    // 総合

	/// <summary>
	/// 全キャラクターの職業タイプ
	/// </summary>
	private uint[] _classTypes;

	/// <summary>
	/// 全キャラクターのグレード
	/// </summary>
	private List<MasterClass.GRADE>[] _grades;

	/// <summary>
	/// Holds the attr column split on '$' in column order; the field stays null until a type row
	/// sets it.
	/// </summary>
	private string[] _attrStrs;

    /// <summary>
    /// 編成タイプ
    /// </summary>
    private FORMATION_TYPE _formationType;

	/// <summary>
	/// 枠画像
	/// </summary>
	private string _frameImageName;

    // --
    //--------------------------------------

    //--------------------------------------
    // アイコン
	/// <summary>
	/// キャラクターのアイコン
	/// </summary>
	private bool[] _icons = new bool[ICON_COUNT_MAX];
    // --
    //--------------------------------------
    //////////////////////////////////////////////////////////////////////////

    //==========================================================================
    // プロパティ

    //--------------------------------------
    // 総合
	/// <summary>
	/// 全キャラクターの職業タイプ
	/// </summary>
	public uint[] classTypes
	{
        get{ return _classTypes; }
	}
	/// <summary>
	/// 全キャラクターのグレード
	/// </summary>
	public List<MasterClass.GRADE>[] grades
	{
		get{ return _grades; }
	}
	/// <summary>
	/// キャラクターのアイコン
	/// </summary>
    public bool[] icons
	{
        get{ return _icons; }
	}
	public override bool continuous
	{
        get{ return false; }
	}
	/// <summary>
	/// 属性の文字列配列
	/// </summary>
    public string[] attrStrs
	{
        get{ return _attrStrs; }
	}

    /// <summary>
    /// 編成タイプ
    /// </summary>
    public FORMATION_TYPE formationType
    {
        get{ return _formationType; }
    }

	/// <summary>
	/// 枠画像
	/// </summary>
	public string frameImageName
	{
		get{ return _frameImageName; }
	}

    // --
    //--------------------------------------

    //////////////////////////////////////////////////////////////////////////

    //==========================================================================
    // メソッド

    //--------------------------------------------------------------------------
    public MasterFormationCard(uint cardId) : base(cardId, TYPE.FORMATION)
    {}
    // --
    //--------------------------------------------------------------------------

    //--------------------------------------------------------------------------
    // マスターデータをデシリアライズ

    public override void deserializeMaster(
            CSVObj.Row header
        ,   CSVObj.Row data
        )
    {
        // The cardId column must exist and its value must equal the id given to the constructor;
        // non-numeric text makes uint.Parse throw before the assertion is reached.
        Sys.assert(null != header, "header is null.");
        Sys.assert(null != data, "data is null.");

        int cardIdIndex = header.findIndex("cardId");
        Sys.assert(-1 != cardIdIndex, "cardIdIndex is invalid.");
        Sys.assert( 0 <= cardIdIndex, "cardIdIndex is out of range data.values.");
        Sys.assert( _cardId == uint.Parse(data.values[cardIdIndex]), "not same cardId.");

		// Only a row with a type value sets the descriptive fields; the effect, weight and
		// requirement groups below run independently on the same row.
		HeaderCSVObj.find(header, data, "type", 
			(string value) => 
			{
		        HeaderCSVObj.find(header, data, "name",
		                (string v)=>
		                {
		                    _name = v;
		                }
		            );
		        HeaderCSVObj.find(header, data, "desc",
		                (string v)=>
		                {
		                    _desc = v;
		                }
		            );

		        HeaderCSVObj.find(header, data, "image",
		                (string v)=>
		                {
		                    _image = v;
		                }
		            );
				HeaderCSVObj.find(header, data, "frame",
						(string v)=>
						{
							_frameImageName = v;
						}
					);
		        HeaderCSVObj.find(header, data, "icon",
		                (string v)=>
		                {
		                    _iconName = v;
		                }
		            );

                // 編成タイプ
                HeaderCSVObj.find(header, data, "formationType",
                        (string v)=>
                        {
	                        _formationType = (MasterFormationCard.FORMATION_TYPE)(int.Parse(v));
                        }
                    );

		        HeaderCSVObj.find(header, data, "attr",
		                (string v)=>
		                {
		                    // Split keeps empty pieces, so "a$$b" gives three strings with an
		                    // empty one in the middle.
		                    var splitAttrStrs = v.Split('$');
		                    List<string> list = new List<string>();
		                    foreach (var str in splitAttrStrs)
		                    {
		                        list.Add(str);
		                    }
		                    _attrStrs = list.ToArray();
		                }
		            );

                // クラスタイプ
                // グレード
				List<uint> classTypes = new List<uint>();
				// classTypes and grades are built in parallel, so index n of grades is meant to
				// belong to index n of classTypes.
				List<List<MasterClass.GRADE>> grades = new List<List<MasterClass.GRADE>>();

				// それぞれの値をリストに格納する
		        for(int i = 0; i < MEMBER_COUNT_MAX; ++i)
		        {
                    HeaderCSVObj.find(header, data, "class" + i,
		                    (string v) =>
		                    {
		                        // Empty, non-numeric or 0 class text leaves typeValue at 0 and the
		                        // slot is skipped, so classTypes is compacted: class0=3, class1
		                        // empty and class2=5 give [3, 5].
		                        uint typeValue = 0;
		                         
		                        uint.TryParse(v, out typeValue);
		                        if (typeValue == 0) { return; }

		                        classTypes.Add(typeValue);
		                    }
		                );
		            HeaderCSVObj.find(header, data, "grade" + i,
		                    (string v) =>
		                    {
								// A grade cell such as "1-2" yields one GRADE per piece, and a
								// piece that doesn't parse becomes GRADE value 0.
								var splitStrings = v.Split('-');
								var gradeList = new List<MasterClass.GRADE>();
								foreach (string splitString in splitStrings)
								{
									uint gradeValue = 0;
			                        uint.TryParse(splitString, out gradeValue);

			                        // classTypesが溜まっていない場合、格納されまていない
			                        if(classTypes.Count == grades.Count) { return; }
									
			                        // The count check above runs after class i's callback and
			                        // reads equal counts as "class i was skipped", dropping the
			                        // cell. For example, after a full class0/grade0 pair, an empty
			                        // class1 with grade1 "4" leaves both lists at length 1. A kept
			                        // class with no grade cell breaks this pairing, because the
			                        // next grade list then lands on that class's index.
			                        gradeList.Add((MasterClass.GRADE)gradeValue);
								}
								grades.Add(gradeList);
		                    }
		                );
		        }

		        // Both arrays are rebuilt from the local lists on each type row, replacing any
		        // earlier values.
		        _classTypes = classTypes.ToArray();
		        _grades = grades.ToArray();



		        for(int i = 0; i < ICON_COUNT_MAX; ++i)
		        {
		            HeaderCSVObj.find(header, data, "icon" + i,
		                    (string v) =>
		                    {
		                        bool isOn;

		                        // bool.TryParse accepts "true" or "false" in any letter case; any
		                        // other text gives false.
		                        bool.TryParse(v, out isOn);
		                        _icons[i] = isOn;
		                    }
		                );
		        }

		        // Display slots 0 to 12 are copied as raw strings into the inherited _dispValues
		        // array.
		        for(int i = 0; i < 13; ++i)
		        {
		            HeaderCSVObj.find(header, data, "dispValues" + i,
		                    (string v)=>
		                    {
		                        _dispValues[i] = v;
		                    }
		                );
		        }
			} //value
		);	// HeaderCSVObj.find type

		HeaderCSVObj.find(header, data, "effect", 
			(string value) => 
			{
			    uint effectNo = 0;
                string weight = value;
                string desc = null;
                // Formation effects read ten parameters, while dungeon cards read eight.
                string[] effectValues = new string[FORMATION_EFFECT_PARAM_COUNT_MAX];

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
				for(int i = 0; i < FORMATION_EFFECT_PARAM_COUNT_MAX; ++i)
				{
					HeaderCSVObj.find(header, data, @"effectValue" + i, 
						(string v)=>
						{
							effectValues[i] = v;
						}
					);
				}

                this.effects.Add(new Effect(effectNo, weight, desc, effectValues));
			}
		);

		HeaderCSVObj.find(header, data, "weight", 
			(string value) => 
			{
				uint groupNo = 0;
				string weight = value;
				// As in dungeon cards, an effectNo slot whose text doesn't parse stays 0.
				uint[] effectNos = new uint[5];
				string cutName = string.Empty;
				uint chainGroupNo = 0;
				bool isNeedHitCheck = false;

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
				HeaderCSVObj.find(header, data, @"cutName", 
					(string v)=>
					{
						cutName = v;
					}
				);
				HeaderCSVObj.find(header, data, @"chainGroupNo", 
					(string v)=>
					{
						// chainGroupNo and isNeedHitCheck use strict Parse, so text that isn't a
						// number or boolean throws, while an absent column keeps 0 and false.
						chainGroupNo = uint.Parse(v);
					}
				);
				HeaderCSVObj.find(header, data, @"isNeedHitCheck", 
					(string v)=>
					{
						isNeedHitCheck = bool.Parse(v);
					}
				);

				this.rates.Add(new FormationRate(groupNo, weight, effectNos, cutName, chainGroupNo, isNeedHitCheck));
			}
		);
		HeaderCSVObj.find(header, data, "requirement", 
			(string value) => 
			{
				uint groupNo = 0;
				string weight = value;
				int priority = 0;
				// Twenty requirement parameters are read into fixed slots, and any slot whose
				// column is absent stays null.
				string[] requimentValues = new string[20];

				HeaderCSVObj.find(header, data, "groupNo", 
					(string v)=>
					{
						groupNo = uint.Parse(v);
					}
				);
				weight = value;
				HeaderCSVObj.find(header, data, "priority", 
					(string v)=>
					{
						priority = int.Parse(v);
					}
				);
				for(int i = 0; i < 20; ++i)
				{
					HeaderCSVObj.find(header, data, @"requimentValue" + i, 
						(string v)=>
						{
							requimentValues[i] = v;
						}
					);
				}

				this._requirements.Add(new Requirement(groupNo, weight, priority, requimentValues));
				// Set after every added Requirement to mark _requirements as changed.
				this._isRequirementsDirty = true;
			}
		);
	} //deserializeMaster



    /// <summary>
    /// FormationRate extends Rate with the cut name, chain group number and hit-check flag read
    /// from the weight columns; all three are fixed at construction.
    /// </summary>
    public class FormationRate : Rate
    {
		private string _cutName;
		private uint _chainGroupNo;
		private bool _isNeedHitCheck;

        public FormationRate(uint groupNo, string weight, uint[] effectNos, string cutName, uint chainGroupNo, bool isNeedHitCheck) : base(groupNo, weight, effectNos)
        {
			_cutName = cutName;
			_chainGroupNo = chainGroupNo;
			_isNeedHitCheck = isNeedHitCheck;
        }

		public string cutName
		{
			get { return _cutName; }
		}

		public uint chainGroupNo
		{
			get { return _chainGroupNo; }
		}

		public bool isNeedHitCheck
		{
			get { return _isNeedHitCheck; }
		}
    } // FormationRate
    // --
    //--------------------------------------------------------------------------

    //////////////////////////////////////////////////////////////////////////
}
