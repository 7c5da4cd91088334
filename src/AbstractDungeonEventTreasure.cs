/// <summary>
/// Base for treasure events. createTreasure returns null when the type and item pair is invalid or
/// the count is zero, and otherwise returns a filled Treasure.
/// </summary>
public abstract class AbstractDungeonEventTreasure : AbstractDungeonEvent {
	public AbstractDungeonEventTreasure(AbstractMasterDungeonEvent master) : base(master) { }


	protected Treasure createTreasure(Treasure.RANK rank, Treasure.TYPE type, uint itemId, uint count, uint needLuck) {
		if(Treasure.isInvalid(type, itemId) || count == 0u) {
			return null;
		}

		Treasure treasure = new Treasure();
		treasure.setTreasure(type, itemId, rank, count, needLuck);
		return treasure;
	}
}
