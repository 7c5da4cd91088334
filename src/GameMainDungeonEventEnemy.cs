/*
 * A dungeon enemy event that shows and runs nothing: every lifecycle hook is empty, and neither
 * task hook adds a task.
 */
using System;
using UnityEngine;

public class GameMainDungeonEventEnemy : AbstractGameMainDungeonEvent
{
	public GameMainDungeonEventEnemy(DungeonEventEnemy data) : base(data)
	{
	}

	protected override void onCreate(DungeonPoint point, bool playStartAnim, Transform parent)
	{
	}

	protected override void onDelete(bool playEndAnim, Transform parent)
	{
	}

	protected override void onExecute(Transform parent)
	{
	}

	protected override void onDisable(Transform parent)
	{
	}
	protected override void onSetDisp(bool disp)
	{
	}

	protected override bool addPreTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point)
	{
		// Calls executeBreak, then returns false without queueing any pre-task.
		executeBreak();
		return false;
	}

	/// <summary>
	/// Returns false and leaves tasks untouched.
	/// </summary>
	protected override bool addExecTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, System.Action executeObj, bool isNetworkRequest)
	{
		// ネットワーク通信ないので何もしません。
		return false;
	}
}
