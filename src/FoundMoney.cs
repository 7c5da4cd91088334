// お宝情報(ユーロ)
public class FoundMoney : AbstractData, IFoundTreasureContent
{
	//========================================
	// 変数
	//========================================
	// ユーロ
	private Money _money;

	//========================================
	// プロパティ
	//========================================
	// お宝
	public ITreasureContent treasure
	{
		// Hands out the wrapped Money through ITreasureContent, so callers read its name, icons
		// and price without the concrete type.
		get { return _money; }
	}

	// お宝種別
	public Treasure.TYPE treasureType
	{
		// Always MONEY, matching Money.treasureType.
		get { return Treasure.TYPE.MONEY; }
	}

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public FoundMoney(Money money)
	{
		// The Money is stored as given, with no null check.
		_money = money;
	}
}
