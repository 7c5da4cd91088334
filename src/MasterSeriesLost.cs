/**
 * コレクションのマスターデータ(シリーズ).
 */
public class MasterSeriesLost : AbstractData, IMasterData, IMasterLost, ITreasureContent {
	/// <summary>
	/// Also serves as the IMasterLost identity; the constructor's assert keeps it nonzero until the
	/// row sets it.
	/// </summary>
	private uint _lostId;		 	// シリアル ID.
	private MasterLostDriver.CATEGORY _category;	// (シリーズでは未使用)
	private uint _seriesId; 	 	// 属するシリーズを指定.
	private string _name;		 	// シリーズの名前.
	private string _desc; 			// シリーズの説明(未利用).
	private string _iconName;	 	// シリーズのアイコン名.
	private string _imageName;	 	// シリーズの画像名.
	private float _searchRate;		// 遺跡発掘で登場確率.
	//---------------------------------------------------
	// public.
	//---------------------------------------------------
	public MasterSeriesLost( uint lostId ) {
		// Zero is rejected here, but the lostId column later replaces this value.
		Sys.assert( lostId != 0, "lost id is invalid." );
		_lostId = lostId;
	}

	//---------------------------------------------------
	// public get.
	//---------------------------------------------------
	public uint lostId {
		get{ return _lostId; }
	}
	/**
	 * コレクションの種類.
	 */
	public MasterLostDriver.LOST_TYPE lostType {
		// Constant: every instance reports SERIES, whatever its row says.
		get { return MasterLostDriver.LOST_TYPE.SERIES; }
	}
	/**
	 * コレクションの用途.
	 */
	public MasterLostDriver.CATEGORY category {
		get { return _category; }
	}
	/**
	 * 属するシリーズの ID.
	 */
	public uint seriesId {
		get { return _seriesId; }
	}
	public float searchRate {
		get { return _searchRate; }
	}
	public string desc {
		get { return _desc; }
	}
	public string name {
		get { return _name; }
	}
	public string iconName {
		get { return _iconName; }
	}
	public string imageName {
		get { return _imageName; }
	}
	/**
	 * ITreasureContent.
	 */
	public Treasure.TYPE treasureType {
		// Fixed LOST_SERIES with plate item_plate_04, where MasterItem reports ITEM and
		// item_plate_02.
		get { return Treasure.TYPE.LOST_SERIES; }
	}
	public string plateName {
		get { return "item_plate_04"; }
	}
	public uint price {
		// アイテムは0で良い.
		get { return 0; }
	}
	//---------------------------------------------------
	// abstract IMasterData.
	//---------------------------------------------------
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data ) {
		// Both rows are asserted non-null before any lookup.
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		HeaderCSVObj.find( header, data, "lostId", (string value)=>{
			// uint.Parse throws on an empty, negative or non-numeric cell.
			_lostId = uint.Parse( value );
		});
		HeaderCSVObj.find( header, data, "category", (string value)=>{
			// The integer is cast to CATEGORY without a range check.
			_category = (MasterLostDriver.CATEGORY)int.Parse( value );
		});
		HeaderCSVObj.find( header, data, "seriesId", (string value)=>{
			// Parsed as uint, so an empty cell throws here as well.
			_seriesId = uint.Parse( value );
		});
		HeaderCSVObj.find( header, data, "name", (string value)=>{
			// Text columns are stored as read, with no parsing or checks.
			_name = value;
		});
		HeaderCSVObj.find( header, data, "desc", (string value)=>{
			_desc = value;
		});
		HeaderCSVObj.find( header, data, "iconName", (string value)=>{
			_iconName = value;
		});
		HeaderCSVObj.find( header, data, "imageName", (string value)=>{
			_imageName = value;
		});
		// A cell of 0.25 is stored as 0.25f, and no check keeps the value within 0 to 1.
		HeaderCSVObj.find( header, data, "searchRate", (string value)=>{
			// float.Parse uses the invariant culture, so decimal separators in the table must be
			// a dot. An empty cell throws.
			_searchRate = float.Parse( value, System.Globalization.CultureInfo.InvariantCulture );
		});
	}
}
