/*
 * Builds the floor skill object that matches a master record's skill type. Returns null for a null
 * record or for a type that has no case here.
 */
using UnityEngine;

public static class EnemyFloorSkillFactory
{
	public static AbstractEnemyFloorSkill create( MasterEnemyFloorSkill master )
	{
		if( master == null )			return null;
		
		AbstractEnemyFloorSkill skill = null;
		switch( master.type )
		{
			case MasterEnemyFloorSkill.SKILL_TYPE.SET_EVENT:
			{
				skill = new EnemyFloorSkillSetEvent( master );
			}	break;
			case MasterEnemyFloorSkill.SKILL_TYPE.CHANGE_CONDITION:
			{
				skill = new EnemyFloorSkillChangeCondition( master );
			}	break;
			case MasterEnemyFloorSkill.SKILL_TYPE.WARP_PLAYER:
			{
				skill = new EnemyFloorSkillWarpPlayer( master );
			}	break;
			default:{
				return null;
			}
		}
		return skill;
	}
}
