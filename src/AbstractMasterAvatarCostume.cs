/*
 * Avatar master row extended with a list of PlayerSkill entries, empty at construction.
 */
using System.Collections.Generic;

public class AbstractMasterAvatarCostume : AbstractMasterAvatar
{
	public class PlayerSkill {
		public PlayerSkill()
		{
		}
	}

	public List<PlayerSkill>		skills = new List<PlayerSkill>();
}
