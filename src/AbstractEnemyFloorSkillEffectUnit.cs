/*
 * Base for enemy floor skills whose effect lands on units. It first runs the inherited activation
 * check. It then searches the dungeon outward from the enemy's point within a range and collects
 * units of the configured type on every floor the search reports. getTargetsWithCheckActive is the
 * public entry point. It returns null both when the skill does not fire and when no unit is found,
 * so a caller gets either null or a non-empty list.
 */
using System.Collections.Generic;

/// <summary>
/// 効果対象にユニットを取る場合の基底クラス.
/// </summary>
public abstract class AbstractEnemyFloorSkillEffectUnit : AbstractEnemyFloorSkill
{
	public AbstractEnemyFloorSkillEffectUnit( MasterEnemyFloorSkill master ) : base( master ) {}

	/// <summary>
	/// The unit type to hit is the first entry of the master's values, cast to the unit-type enum;
	/// subclasses may override it.
	/// </summary>
	public virtual GameMainUnit.TYPE target { get { return (GameMainUnit.TYPE)_m.values[0]; } }

	/// <summary>
	/// 効果対象を取得.
	/// </summary>
	/// <returns>The targets.</returns>
	public List<ISceneUnit> getTargetsWithCheckActive( GameMainScene scene, Enemy enemy, uint range )
	{
		if ( isActive() == false ) return null;

		List<ISceneUnit> targets = getTargets( scene, enemy, range );
		if ( targets.Count <= 0 ) return null;

		return targets;
	}

	/// <summary>
	/// 効果対象を取得.
	/// </summary>
	/// <returns>The targets.</returns>
	private List<ISceneUnit> getTargets( GameMainScene scene, Enemy enemy, uint range )
	{
		List<uint> floors = new List<uint>();
		List<uint> areas = new List<uint>();
		List<uint> floorIndexes = new List<uint>();

		List<uint> ignoreRouteNodeIds = new List<uint>();
		// The enemy's own point goes into the ignore list before the search starts.
		ignoreRouteNodeIds.Add( enemy.pointId );
		// The callback passed to the search returns true for points whose data is locked.
		scene.dungeonCtrl.searchArea( enemy.pointId, range, ignoreRouteNodeIds, out floors, out areas, out floorIndexes, delegate ( GameMainDungeonPoint p, uint s ) {
			return ( p.data.isLocked == true );
		} );

		List<ISceneUnit> targets = new List<ISceneUnit>();
		foreach ( uint floor in floors )
		{
			// Each floor the search returns adds every unit of the target type on that floor.
			targets.AddRange( scene.unitCtrl.getUnits( target, floor ) );
		}

		return targets;
	}
}
