// 宝箱
public class TreasureBox : AbstractData
{
	//========================================
	// 変数
	//========================================
	// マスタ
	private MasterTreasureBox _m;

	// 宝
	private Treasure[] _treasures;

	//========================================
	// プロパティ
	//========================================
	// マスタ
	public MasterTreasureBox m
	{
		// Gives access to the box master, where the type, lock state and per-rank luck thresholds
		// are read.
		get { return _m; }
	}

	// 宝
	public Treasure[] treasures
	{
		// Starts null and is filled only through the setter.
		get { return _treasures; }
		set { _treasures = value; }
	}

	//========================================
	// メソッド
	//========================================
	// コンストラクタ
	public TreasureBox(MasterTreasureBox m)
	{
		// A box always needs its master, because its type and luck data live there.
		Sys.assert(m != null, "master is null.");
		_m = m;
	}
}
