/*
 * Card effect that appends tasks to destTasks and returns its target dungeon points through
 * destTargets.
 */
using System.Collections.Generic;
using UnityEngine;
public interface IEffectCard
{
	bool addEffectTasks( TaskSystem.Tasks destTasks, out List<GameMainDungeonPoint> destTargets, GameMainScene scene, RealPlayer player, AbstractCardSelect.Result selectResult );
}
