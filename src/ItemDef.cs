/// <summary>
/// Item definitions.
/// </summary>
public static class ItemDef
{
	/// <summary>
	/// Item ids that the survey event looks up by number.
	/// </summary>
	public enum ITEM_ID : uint
	{
		ITEM_KEY = MasterItemDriver.TREASURE_KEY_ID,							// 宝箱の鍵.
		TREASURE_COMPLETION = MasterItemDriver.TREASURE_KEY_FRAGMENT_ID,	// 鍵の欠片.
	}
}
