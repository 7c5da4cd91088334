/// <summary>
/// Item whose useItem does nothing; the base use path still sends the item-use request.
/// </summary>
public class ItemExecuteGacha : AbstractItem {

	public ItemExecuteGacha (MasterItem m) : base(m) {
	}

	protected override void useItem(AbstractData data, uint useCount, bool playingSe) {
	}
}
