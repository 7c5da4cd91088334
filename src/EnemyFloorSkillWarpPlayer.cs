/// <summary>
/// Always targets the player, and takes its range from the master's trigger value, not from the
/// values array.
/// </summary>
public class EnemyFloorSkillWarpPlayer : AbstractEnemyFloorSkillEffectUnit{
	public EnemyFloorSkillWarpPlayer(MasterEnemyFloorSkill master) : base(master){
	}

	public override GameMainUnit.TYPE target{ get{ return GameMainUnit.TYPE.PLAYER;}}

	/**
	 * 効果範囲.
	 */
	public uint range { get { return _m.triggerValue; } }
}
