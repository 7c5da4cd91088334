/// <summary>
/// Builds the in-game wrapper for enemy floor skill data, chosen by data.m.type; null data or an
/// unlisted type yields null.
/// </summary>
public static class GameMainEnemyFloorSkillFactory {
	public static AbstractGameMainEnemyFloorSkill create( AbstractEnemyFloorSkill data ) {
		if( data == null ) {
			return null;
		}
		AbstractGameMainEnemyFloorSkill returnValue = null;
		switch( data.m.type ) {
			case MasterEnemyFloorSkill.SKILL_TYPE.CHANGE_CONDITION:
				// The as cast hands the constructor null when data's class doesn't match its type
				// value.
				returnValue = new GameMainEnemyFloorSkillChangeCondition( data as EnemyFloorSkillChangeCondition );
				break;
			case MasterEnemyFloorSkill.SKILL_TYPE.SET_EVENT:
				returnValue = new GameMainEnemyFloorSkillSetEvent( data as EnemyFloorSkillSetEvent );
				break;
			case MasterEnemyFloorSkill.SKILL_TYPE.WARP_PLAYER:
				returnValue = new GameMainEnemyFloorSkillWarpPlayer( data as EnemyFloorSkillWarpPlayer );
				break;
			default:
				return null;
		}
		return returnValue;
	}
}
