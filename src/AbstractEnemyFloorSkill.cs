/// <summary>
/// 相手フロアスキル基底クラス.
/// </summary>
public abstract class AbstractEnemyFloorSkill : AbstractData
{
	/// <summary>
	/// Upper bound of the roll for RATE triggers; the roll runs from 0 through this value
	/// inclusive, giving 101 possible outcomes.
	/// </summary>
	public const int TRIGGER_PER_MAX = 100;
	protected MasterEnemyFloorSkill _m;

	public AbstractEnemyFloorSkill( MasterEnemyFloorSkill master )
	{
		Sys.assert( master != null, "master is null." );
		_m = master;
	}

	public MasterEnemyFloorSkill m { get { return _m; } }

	/// <summary>
	/// スキル発動をするか確認をする.
	/// </summary>
	/// <returns>The active.</returns>
	public bool isActive()
	{
		bool ret = false;
		// DIST_PLAYER always activates at this point; any other trigger value asserts and returns
		// false.
		switch ( _m.trigger )
		{
			case MasterEnemyFloorSkill.TRIGGER.DIST_PLAYER:
				ret = true;
				break;

			case MasterEnemyFloorSkill.TRIGGER.RATE:
				// Random.Range with int arguments excludes its upper bound, so the +1 makes 100
				// reachable. A triggerValue of 30 passes on rolls 0 to 29, which is 30 of the 101
				// outcomes.
				int rndValue = UnityEngine.Random.Range( 0, TRIGGER_PER_MAX + 1 );
				ret = rndValue < _m.triggerValue;
				break;

			default:
				Sys.assert( false, "Unknown timing." );
				break;
		}

		return ret;
	}
}
