/// <summary>
/// Builds master card objects for dungeon, battle and formation cards from a card id; only dungeon
/// cards also take a type.
/// </summary>
public static class MasterCardFactory
{
	public static MasterDungeonCard createDungeon(uint cardId, MasterCard.TYPE type)
	{
		return new MasterDungeonCard(cardId, type);
	}

	public static MasterBattleCard createBattle(uint cardId)
	{
		return new MasterBattleCard(cardId);
	}

	public static MasterFormationCard createFormation(uint cardId)
	{
		return new MasterFormationCard(cardId);
	}
}
