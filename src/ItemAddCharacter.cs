/// <summary>
/// キャラクタ追加アイテム.
/// </summary>
public class ItemAddCharacter : AbstractItem {

	public ItemAddCharacter (MasterItem m) : base(m) {
	}

	/// <summary>
	/// Does nothing, so using this item runs only the base request and the callback.
	/// </summary>
	protected override void useItem(AbstractData data, uint useCount, bool playingSe) {
	}
}
