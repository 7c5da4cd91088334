// 敵のドロップ
public class EnemyDrop : AbstractData
{
	//========================================
	// 変数
	//========================================
	// 抽選確率
	private uint _rate;

	// 宝箱
	private Treasure[] _treasures;

	//========================================
	// プロパティ
	//========================================
	// 抽選確率
	public uint rate
	{
		// Returns the stored rate exactly as set. Neither accessor checks its range.
		get
		{
			return _rate;
		}

		set
		{
			_rate = value;
		}
	}

	// 宝箱
	public Treasure[] treasures
	{
		get
		{
			// Returns the stored array itself, which stays null until the setter assigns one.
			return _treasures;
		}

		set
		{
			_treasures = value;
		}
	}
}
