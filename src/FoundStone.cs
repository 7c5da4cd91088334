// お宝情報(星あかり硬貨)
public class FoundStone : AbstractData, IFoundTreasureContent
{
	//========================================
	// 変数
	//========================================
	// 星あかり硬貨
	private Stone _stone;

	//========================================
	// プロパティ
	//========================================
	// お宝
	public ITreasureContent treasure
	{
		// Hands out the wrapped Stone through ITreasureContent, so callers read its name, icons
		// and price without knowing its concrete type.
		get { return _stone; }
	}

	// お宝種別
	public Treasure.TYPE treasureType
	{
		// Always STONE, matching Stone.treasureType.
		get { return Treasure.TYPE.STONE; }
	}

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public FoundStone(Stone stone)
	{
		// The Stone is stored as given, with no null check.
		_stone = stone;
	}
}
