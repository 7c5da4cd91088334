/// <summary>
/// アイテム生成ファクトリー.
/// </summary>
public static class ItemFactory
{
	public static AbstractItem create(
		MasterItem master
	)
	{
		// A null master gives null.
		if( master == null )	return	null;
		
		AbstractItem	item	= null;
		// Each listed effect type maps to one item class built from the same master; e.g.
		// HEAL_LUCK yields an ItemHealLuck.
		switch( master.effectType )
		{
		case MasterItem.EFFECT_TYPE.HEAL_HP:
			item = new ItemHealHp( master );
			break;
		case MasterItem.EFFECT_TYPE.TREASURE_UNLOCK:
			item = new ItemTreasureUnlock( master );
			break;
		case MasterItem.EFFECT_TYPE.DUNGEON_RETRY_TICKET:
			item = new ItemDungeonRetry( master );
			break;
		case MasterItem.EFFECT_TYPE.REVIVAL:
			item = new ItemRevival( master );
			break;
		case MasterItem.EFFECT_TYPE.TREASURE_FRAGMENT:
			item = new ItemTreasureFragment( master );
			break;
		case MasterItem.EFFECT_TYPE.MASTER_MEDAL:
			item = new ItemMasterMedal( master );
			break;
		case MasterItem.EFFECT_TYPE.HEAL_LUCK:
			item = new ItemHealLuck( master );
			break;
		case MasterItem.EFFECT_TYPE.HEAL_HP_SUB_LUCK:
			item = new ItemHealHpSubLuck( master );
			break;
		case MasterItem.EFFECT_TYPE.ADD_CHARACTER:
			item = new ItemAddCharacter( master );
			break;
		case MasterItem.EFFECT_TYPE.EXECUTE_GACHA:
			item = new ItemExecuteGacha( master );
			break;
		case MasterItem.EFFECT_TYPE.HEAL_LUCK_IGNORE_LIMIT:
			item = new ItemHealLuckIgnoreLimit( master );
			break;
			
		}
		// An effect type without a case leaves item null, so callers get null for it just as for a
		// null master.
		return	item;
	}
}
