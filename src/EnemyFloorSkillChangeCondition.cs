/// <summary>
/// Exposes a change-condition floor skill's settings by position in the master's values array: slot
/// 1 is read as a unit condition, and slots 2 to 5 are returned unchanged.
/// </summary>
public class EnemyFloorSkillChangeCondition : AbstractEnemyFloorSkillEffectUnit {
	public EnemyFloorSkillChangeCondition(MasterEnemyFloorSkill master) : base(master) {}
	public AbstractUnit.CONDITION condition { get { return (AbstractUnit.CONDITION)_m.values[1]; } }
	public uint range{ get { return _m.values[2]; } }
	public uint limit { get { return _m.values[3]; } }

	/**
	 * 発動条件.
	 */
	public uint conditionGroupId { get { return _m.values[4]; } }
	public uint conditionNo { get { return _m.values[5]; } }
}
