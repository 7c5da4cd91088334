// ユーロ
public class Money : AbstractData, ITreasureContent
{
	private uint _price;

	// 表示名
	public string name
	{
		// The display name is looked up in the locale master each time it is read, so it follows
		// the current locale data.
		get { return SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.TREASURE.ID_00745).msg; }
	}

	// アイコン名
	public string iconName
	{
		// Returns a fixed small-icon asset name. imageName returns the medium-size one.
		get { return "omega_icon_it_euro_s"; }
	}

	// 画像名
	public string imageName
	{
		get { return "omega_icon_it_euro_m"; }
	}

	// お宝種別
	public Treasure.TYPE treasureType
	{
		get { return Treasure.TYPE.MONEY; }
	}

	// プレート名前
	public string plateName
	{
		// This plate constant has the same value as the stone and empty-slot plates in Treasure.
		get { return Treasure.PLATE_NAME_MONEY; }
	}

	// 値段
	public uint price
	{
		get
		{
			// Defaults to 0 when created through Treasure.getTreasureContent, which passes no
			// price.
			return _price;
		}
	}

	//========================================
	// メソッド
	//========================================
	public Money(uint price = 0)
	{
		// The price is stored as given, with no range check.
		_price = price;
	}

}
