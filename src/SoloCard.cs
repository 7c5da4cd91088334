/// <summary>
/// ソロカード
/// </summary>
public class SoloCard : DungeonCard
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="uid">固有ID</param>
	/// <param name="master">基礎となるマスター</param>
	/// <param name="randomValues">ランダム値リスト</param>
	public SoloCard(uint uid, MasterCard master, uint[] randomValues = null) : 
        base(uid, master, randomValues)
	{
		// Only a master of type SOLO may be wrapped by this class; any other type fails the
		// assert.
		Sys.assert(master.type == MasterCard.TYPE.SOLO, "type is invalid. " + master.type.ToString());
	}

////////////////////
// プロパティ
////////////////////

	/// <summary>
	/// カテゴリー（解析できない場合は0）
	/// </summary>
	public uint category
	{
		get
		{
			uint result;
			// The category comes from the first display value, and any text that is not a uint
			// gives 0.
			if(uint.TryParse(this.dispValues[0], out result))
			{
				return result;
			}
			return 0;
		}
	}
}
