// 星あかり硬貨
public class Stone : AbstractData, ITreasureContent
{
	private uint _price;

	// 表示名
	public string name
	{
		// The name is fetched from the locale master on every read and is the same text
		// Treasure.getTreasureTypeName gives for STONE.
		get { return SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.TREASURE.ID_00748).msg; }
	}

	// アイコン名
	public string iconName
	{
		// Returns a fixed small-icon asset name. imageName returns the medium-size one.
		get { return "omega_icon_it_rock_money_s"; }
	}

	// 画像名
	public string imageName
	{
		get { return "omega_icon_it_rock_money_m"; }
	}

	// お宝種別
	public Treasure.TYPE treasureType
	{
		get { return Treasure.TYPE.STONE; }
	}

	// プレート名前
	public string plateName
	{
		// This shares its plate string with money and empty slots.
		get { return Treasure.PLATE_NAME_STONE; }
	}

	// 値段
	public uint price
	{
		get
		{
			return _price;
		}
	}

	//========================================
	// メソッド
	//========================================
	public Stone(uint price = 0)
	{
		// A Stone created by Treasure.getTreasureContent gets the default price 0.
		_price = price;
	}
}
