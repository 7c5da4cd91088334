/*
 * Enemy floor skill that applies a condition to the units in range of its user.
 * addEnemyFloorSkillTasks queues nothing and returns false when the skill is inactive or its user
 * is dead. Otherwise it queues a server call, a camera move to the user's point and a cut-in. The
 * cut-in's animation adds the condition to each target and plays a buff effect on it. The enemy is
 * marked as having used its skill while the tasks are being queued, not when they run.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMainEnemyFloorSkillChangeCondition : AbstractGameMainEnemyFloorSkill
{
	public GameMainEnemyFloorSkillChangeCondition(EnemyFloorSkillChangeCondition data) : base(data)
	{
	}

	public EnemyFloorSkillChangeCondition ccData { get { return _data as EnemyFloorSkillChangeCondition; } }

	public const float OPEN_POINT_TIME = 60.0f;

	public override bool addEnemyFloorSkillTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainEnemyUnit eUnit)
	{
		EnemyFloorSkillChangeCondition tmpCcData = ccData;
		if (tmpCcData.isActive() == false || eUnit.enemy.isDead())
		{
			return false;
		}

		Enemy enemy = eUnit.enemy;
		// A null list ends the call before anything is queued or marked as used. An empty list
		// still goes ahead, with no per-target steps.
		List<ISceneUnit> targets = tmpCcData.getTargetsWithCheckActive(scene, enemy, tmpCcData.range);
		if (targets == null)
		{
			return false;
		}

		tasks.Add(new NetworkApiTask(new NetworkApiEnemyFloorSkillBuff(enemy.appearId, tmpCcData.m.skillId, tmpCcData.condition, targets)));

		// カメラ
		tasks.Add(new Task(() =>
		{
			scene.cameraCtrl.setTarget(scene.dungeonCtrl.getPoint(enemy.pointId).openedObj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR, AbstractCameraController.Target.TYPE.LERP, null);
		}));
		tasks.Add(scene.cameraCtrl.createWaitCameraFixTask());

		// 敵アクションタスク
		// 使用済フラグ
		enemy.usedFloorSkill = true;

		// 使用者位置点
		GameMainDungeonPoint ownPoint = scene.dungeonCtrl.getPoint(enemy.pointId);

		// イベント演出化対象は使用者によって中身が同じなのでここで一括処理
		ownPoint.onUseEnemyFloorSkill();

		TaskSystem.Tasks animTasks = new TaskSystem.Tasks();
		eUnit.addActTasks(animTasks, GameMainEnemyUnit.FLAGED_ANIM.SKILL);

		// The condition's kind and values come from master data keyed by group, condition and
		// number. One ConditionParam is shared by every target.
		MasterConditionSpec.ConditionSpecDetail m = SingletonBase<DataManager>.getInstance().masterConditionSpec.get(tmpCcData.conditionGroupId, tmpCcData.condition, tmpCcData.conditionNo);
		AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam(m.kind, m.values);

		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		animTasks.Add(new Task(() =>
		{
			scene.cameraCtrl.setTarget(ownPoint.pointObj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.FAR, AbstractCameraController.Target.TYPE.LERP, null);
		}));
		animTasks.Add(scene.cameraCtrl.createWaitCameraFixTask());

		string effName = string.Empty;
		if (AbstractUnit.isDebuff(tmpCcData.condition))
		{
			effName = "ef_f_target_shot/ef_f_target_shot_bufu";
		}
		else
		{
			effName = "ef_f_target_shot/ef_f_target_shot_bufu";
		}

		SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		foreach (ISceneUnit t in targets)
		{
			ISceneUnit tmpUnit = t;
			// Only enemy targets get their point opened, for OPEN_POINT_TIME. Other kinds of unit
			// skip this step.
			animTasks.Add(new Task(() =>
			{
				GameMainEnemyUnit ene = tmpUnit as GameMainEnemyUnit;
				if (ene == null)
				{
					return;
				}

				ene.point.limitOpen(OPEN_POINT_TIME);
			}));

			animTasks.Add(new Task(() =>
			{
				tmpUnit.unit.addTurnContinueEffect(param);
			}));

			animTasks.Add(new Task(() =>
			{
				// A target whose object is missing or inactive still gets the condition, but no
				// sound or effect.
				if (tmpUnit.obj == null || tmpUnit.obj.activeSelf == false)
				{
					return;
				}

				soundMgr.playSE(SoundDef.SE_DUNGEON_ENEMY.BUFF);
				effMgr.emitByName(PathDef.PACK_TYPE.STAGE, effName, tmpUnit.obj.transform);
			}));

			animTasks.Add(new WaitTimeTask(0.05f));
		}

		// スキルが吸い込んでいる風の待ち時間
		animTasks.Add(new WaitTimeTask(0.5f + targets.Count * 0.05f));

		addCutInTasks(tasks, scene, (cutIn) =>
		{
			cutIn.setEventCut(tmpCcData.m);
		}, animTasks);

		return true;
	}
}
