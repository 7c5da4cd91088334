/*
 * One item row of the master data, filled by deserializeMaster from a CSV row looked up by header
 * name. Besides text and image keys it holds an effect type and eight integer effect parameters
 * whose meaning depends on that type. healValue reads index 1, and EFFECT_PARAM_IDX names index 2
 * for master medals. It also serves as treasure content of type ITEM with a fixed plate name and a
 * price of 0.
 */
using UnityEngine;

/**
 * マスターデータ項目.
 */
public class MasterItem : AbstractData, IMasterData, ITreasureContent {
	/// <summary>
	/// Zero is reserved, and the constructor rejects it.
	/// </summary>
	public const uint INVALID_ITEM_ID = 0;
	/// <summary>
	/// Size of effectParams; deserializeMaster fills indices 0 to 7 from columns value0 to value7.
	/// </summary>
	public const int EFFECT_PARAMS_COUNT_MAX = 8;
	/** effectParams の添字. */
	public enum EFFECT_PARAM_IDX {
		/// <summary>
		/// An index into effectParams, so the ranking ID comes from column value2.
		/// </summary>
		MASTER_MEDAL_RANKING_ID = 2,	// マスターメダルのランキングID.
	}
    private const string BIT_UP     = "True";
    private const string BIT_DOWN   = "False";

	//===================================
	// public get
	//===================================
	/**
	 * 効果の種類 
	 */
	public enum EFFECT_TYPE : int {
  		NONE = 0,
		HEAL_HP = 1,			//HP回復
		TREASURE_UNLOCK = 2,	//宝箱開錠
		TREASURE_FRAGMENT = 3,  //宝箱破片
  		CLASS_TICKET = 4, 		//クラスチケット
  		REVIVAL = 5 ,			//復活
  		DUNGEON_RETRY_TICKET = 6, //ダンジョンをはじめから
  		MASTER_MEDAL = 7,		//マスターメダル
  		HEAL_LUCK = 8,		    //ラック(幸運)回復
		HEAL_HP_SUB_LUCK = 9,   //HP回復はラック減少。
		ADD_CHARACTER = 10      // +キャラクター
		,EXECUTE_GACHA  = 11    // 抽選券
		,HEAL_LUCK_IGNORE_LIMIT = 12    // ラック上限を超えて回復
	}

    //===================================
    // public static
    //===================================
    public static readonly EnumBit32<EFFECT_TYPE> HIDE_DEBUG_MENU_EFFECT_TYPE = new EnumBit32<EFFECT_TYPE>(
            EFFECT_TYPE.CLASS_TICKET,
            EFFECT_TYPE.MASTER_MEDAL,
            EFFECT_TYPE.NONE
        );

	//===================================
	// public get
	//===================================
	public uint itemId {
		get { return _itemId; }
	}
	public MasterItem.EFFECT_TYPE effectType {
		get { return _effectType; }
	}
	/// <summary>
	/// Returns the backing array itself, so writes through it change this master row.
	/// </summary>
	public int[] effectParams {
		get { return _effectParams; }
	}
	public string name {
		get { return _name; }
	}
	public string desc {
		get { return _desc; }
	}
	public string imageName {
		get { return _imageName; }
	}
	public string iconName {
		get { return _iconName; }
	}
	public string battleCutName {
		get { return _battleCutName; }
	}
	/// <summary>
	/// Fixed for every item, whatever its effect type.
	/// </summary>
	public Treasure.TYPE treasureType {
		get { return Treasure.TYPE.ITEM; }
	}
	public string plateName {
		get { return "item_plate_02"; }
	}
	public uint price {
		// アイテムは0で良い.
		get { return 0; }
	}
    public bool enableUseInHeroDungeon {
        get { return _enableUseInHeroDungeon; }
    }
	/**
	 * 表示では利用する回復値.
	 */
	public int healValue {
		// Reads effectParams[1]; a value1 cell of 300 gives 300, and an empty cell gives 0.
		get { return _effectParams[1]; }
	}


	//===================================
	// public
	//===================================
	public MasterItem( uint itemId ) {
		Sys.assert( itemId != INVALID_ITEM_ID, "item id is invalid." );
		_itemId = itemId;
	}	

	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data ) {
		// Both rows are asserted non-null before any column is read.
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		HeaderCSVObj.find( header, data, "itemId", (string itemId)=>{
			// The itemId column replaces the ID passed to the constructor; uint.Parse throws on an
			// empty, negative or non-numeric cell.
			_itemId = uint.Parse( itemId );
		});
		HeaderCSVObj.find( header, data, "name", (string name)=>{
			_name = name;
		});
		HeaderCSVObj.find( header, data, "desc", (string desc)=>{
			_desc = desc;
		});
		HeaderCSVObj.find( header, data, "effectType", (string effectType)=>{
			// Any integer is accepted and cast to EFFECT_TYPE, so an unlisted number such as 13 is
			// kept as is.
			_effectType = (EFFECT_TYPE)int.Parse( effectType );
		});
		HeaderCSVObj.find( header, data, "imageName", (string imageName)=>{
			_imageName = imageName;
		});
		HeaderCSVObj.find( header, data, "iconName", (string iconName)=>{
			_iconName = iconName;
		});
		HeaderCSVObj.find( header, data, "battleCutName", (string battleCutName)=>{
			_battleCutName = battleCutName;
		});
		HeaderCSVObj.find( header, data, "value0", (string value0)=>{
			// An empty cell becomes 0 instead of throwing, but other text still goes through
			// int.Parse, so a non-numeric cell throws FormatException.
			_effectParams[0] = string.IsNullOrEmpty( value0 ) ? 0 : int.Parse( value0 );
		});
		HeaderCSVObj.find( header, data, "value1", (string value1)=>{
			_effectParams[1] = string.IsNullOrEmpty( value1 ) ? 0 : int.Parse( value1 );
		});
		HeaderCSVObj.find( header, data, "value2", (string value2)=>{
			_effectParams[2] = string.IsNullOrEmpty( value2 ) ? 0 : int.Parse( value2 );
		});
		HeaderCSVObj.find( header, data, "value3", (string value3)=>{
			_effectParams[3] = string.IsNullOrEmpty( value3 ) ? 0 : int.Parse( value3 );
		});
		HeaderCSVObj.find( header, data, "value4", (string value4)=>{
			_effectParams[4] = string.IsNullOrEmpty( value4 ) ? 0 : int.Parse( value4 );
		});
		HeaderCSVObj.find( header, data, "value5", (string value5)=>{
			_effectParams[5] = string.IsNullOrEmpty( value5 ) ? 0 : int.Parse( value5 );
		});
		HeaderCSVObj.find( header, data, "value6", (string value6)=>{
			_effectParams[6] = string.IsNullOrEmpty( value6 ) ? 0 : int.Parse( value6 );
		});
		HeaderCSVObj.find( header, data, "value7", (string value7)=>{
			_effectParams[7] = string.IsNullOrEmpty( value7 ) ? 0 : int.Parse( value7 );
		});
        HeaderCSVObj.find(header, data, "enableUseInHeroDungeon", (string v) => {
            // The flag is true only when the cell equals BIT_UP exactly; Equals compares
            // ordinally, so "true", "TRUE" or "1" read as false.
            _enableUseInHeroDungeon = v.Equals(BIT_UP);
        });
	}

	//===================================
	// private
	//===================================
	private uint _itemId;
	private EFFECT_TYPE _effectType;
	private string _name;
	private string _desc;
	private string _imageName;
	private string _iconName;
	private string _battleCutName;
	private bool _enableUseInHeroDungeon;
	/// <summary>
	/// Allocated with eight zeros, so any parameter not assigned from a column stays 0.
	/// </summary>
	private int[] _effectParams = new int[EFFECT_PARAMS_COUNT_MAX];
}
