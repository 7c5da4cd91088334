/// <summary>
/// Item ids that the treasure box looks up by number.
/// </summary>
public static class ItemID
{
	public const uint TBOX_KEY = MasterItemDriver.TREASURE_KEY_ID;
	public const uint TBOX_KEY_FRAGMENT = MasterItemDriver.TREASURE_KEY_FRAGMENT_ID;
}
