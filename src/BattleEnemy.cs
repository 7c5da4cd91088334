/*
 * Runs the enemy side of a battle scene. It takes the current enemy from the player's dungeon
 * state and loads that enemy's battle data asynchronously. When the data arrives it builds the
 * model under the scene's enemy root, and destroy releases the data again. Animation events are
 * routed by name to handlers that show damage numbers, queue condition tasks, run a protect
 * callback or spawn hit effects. startReceive sets the receive type that hit effects read to pick
 * a position and radius, and a private task queue, advanced by update each frame, plays those
 * effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleEnemy : AbstractBattleOneModelUnitController
{
	/// <summary>
	/// Chooses which battle data values updateHitEffect uses: SOLO takes the default hit position
	/// and radius, MULTI the formation ones, DEAD the dead ones.
	/// </summary>
	public enum RECEIVE_TYPE
	{
		SOLO,
		MULTI,
		DEAD
	}

	/// <summary>
	/// The three confusion weights sum to 100 (60 + 20 + 20), as do the two paralysis weights (70 +
	/// 30).
	/// </summary>
	public const int CONFUSION_WEIGHT_NOT_OCCURE = 60;

	public const int CONFUSION_WEIGHT_BEHAVIOR_INCAPACITY = 20;

	public const int CONFUSION_WEIGHT_DAMAGE = 20;

	public const int PARALYSIS_WEIGHT_NOT_OCCURE = 70;

	public const int PARALYSIS_WEIGHT_BEHAVIOR_INCAPACITY = 30;

	/// <summary>
	/// Keyed by the enemy's sound material; updateHitEffect unboxes the looked-up value to int, so
	/// every material that can reach it needs an entry here.
	/// </summary>
	private static readonly Hashtable HIT_SOUND_TABLE = new Hashtable
	{
		{ MasterEnemy.SOUND_MATERIAL.NORMAL, SoundDef.SE_BATTLE_PLAYER.HIT_NORMAL },
		{ MasterEnemy.SOUND_MATERIAL.HARD, SoundDef.SE_BATTLE_PLAYER.HIT_HARD },
		{ MasterEnemy.SOUND_MATERIAL.MECHANICAL, SoundDef.SE_BATTLE_PLAYER.HIT_MECHANICAL }
	};

	/// <summary>
	/// Passed with DEBUFF_HIT_EFFECT to emitEffectFromAttr, which receives both the per-attribute
	/// paths and the debuff path.
	/// </summary>
	public static readonly Hashtable HIT_EFFECT_TABLE = new Hashtable
	{
		{ BattleAttr.ATTR.NONE, "HitEffect/Normal_Hit" },
		{ BattleAttr.ATTR.FIRE, "HitEffect/Fire_Hit" },
		{ BattleAttr.ATTR.THUNDER, "HitEffect/Thunder_Hit" },
		{ BattleAttr.ATTR.ICE, "HitEffect/Ice_Hit" },
		{ BattleAttr.ATTR.WIND, "HitEffect/Wind_Hit" },
		{ BattleAttr.ATTR.EARTH, "HitEffect/Ground_Hit" }
	};

	public static readonly string DEBUFF_HIT_EFFECT = "HitEffect/Bad_Hit";

	/// <summary>
	/// Passed to createModel as shadow point names; common spellings and capitalisations are listed
	/// side by side.
	/// </summary>
	private static readonly string[] SHADOW_POINT_OBJECT_NAMES = new string[]
	{
		"Hip", "Hips", "hip", "hips", "Spine", "Spines", "spine", "spines", "Body", "body"
	};

	private Enemy _enemy;

	private Action _changeProtectState;

	private EnemyBattleDatas _enemyBattleDatas;

	/// <summary>
	/// Kept so destroy can unload the data, and nulled afterwards so a second destroy does not
	/// unload it again.
	/// </summary>
	private IHandle _enemyBattleDatasHandle;

	/// <summary>
	/// Set by startReceive and cleared by endReceive; while it is set, on2DEffect also emits the
	/// line-work screen effect.
	/// </summary>
	private bool _receivingFlg;

	private BattleEnemy.RECEIVE_TYPE _receiveType;

	private TaskQueue _hitEffectTaskQ = new TaskQueue(null, null);

	/// <summary>
	/// Every hit effect root made by updateHitEffect, so removeEffects can destroy them.
	/// </summary>
	private List<GameObject> _hitEffectRoots = new List<GameObject>();

	public Enemy enemy
	{
		get
		{
			return this._enemy;
		}
	}

	public override AbstractUnit unit
	{
		get
		{
			return this._enemy;
		}
	}

	public override bool isLoaded
	{
		get
		{
			// Stays false until the async load callback in init has stored the battle data.
			return base.isLoaded && this._enemyBattleDatas != null;
		}
	}

	public override void init(BattleScene scene)
	{
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		EnemyBattle enemyBattle = mine.getCurrentPlayerCharacter().playerDungeon.enemyBattle;
		// Assigned before base.init so the unit property already returns this enemy during base
		// initialisation.
		this._enemy = enemyBattle.enemy;
		base.init(scene);
		ResourceManager instance = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// The callback may run after init returns; it makes a holder named after the enemy id at
		// zero local position and rotation, builds the model with the data's model and shadow
		// scales, and sets the 3D layer on the whole hierarchy.
		this._enemyBattleDatasHandle = instance.loadAsync<EnemyBattleDatas>(PathDef.TYPE.BATTLE, this._enemy.m.battleResPath, delegate(EnemyBattleDatas ebd)
		{
			this._enemyBattleDatas = ebd;
			GameObject gameObject = new GameObject();
			gameObject.transform.name = "Enemy_" + this._enemy.m.enemyId;
			gameObject.transform.parent = scene.enemyObjRoot.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localEulerAngles = Vector3.zero;
			base.createModel(this._enemyBattleDatas.model, gameObject.transform, BattleEnemy.SHADOW_POINT_OBJECT_NAMES, Vector3.zero, Vector3.zero, Vector3.one * this._enemyBattleDatas.modelScale, this._enemyBattleDatas.shadowScale);
			gameObject.SetLayerRecursively(Layer.ALL_3D);
		}, ResourceManager.IMPORTANCE.DEFAULT, NetworkRequest.PRIORITY.LOW0, false);
		this.enemy.initCard();
	}

	public override void update()
	{
		base.update();
		this._hitEffectTaskQ.execute();
	}

	public override void destroy()
	{
		// The card is destroyed first, the data is unloaded only if the resource manager still
		// exists, and base teardown runs last.
		this.enemy.destroyCard();
		ResourceManager instance = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (instance != null && this._enemyBattleDatasHandle != null)
		{
			instance.unload(this._enemyBattleDatasHandle);
			this._enemyBattleDatasHandle = null;
		}
		base.destroy();
	}

	/// <summary>
	/// Returns the largest pending value, or 0 when there are none; values 120, 450 and 80 give
	/// 450.
	/// </summary>
	public uint getHighestDamage()
	{
		uint num = 0u;
		foreach (Battle2DEffectTask.ValueInfo current in this.effectViewInfos)
		{
			num = Math.Max(num, current.value);
		}
		return num;
	}

	public void on2DEffect()
	{
		// Handles both DamageEnemy and MissEnemy; it acts only during a playing cut that is not
		// idle and only when values are pending.
		if (!this.scene.isPlayingCut || this.scene.isIdle || this.effectViewInfos.Count <= 0)
		{
			return;
		}
		TaskSystem taskSystem = new TaskSystem(null, null);
		TaskQueue taskQueue = new TaskQueue(null, null);
		// Condition tasks are queued only when the enemy is not about to die and the received
		// attacks hit; otherwise the planned conditions are dropped.
		if (this.isJustBeforeDead() || !this.isHitReceivedAttacks())
		{
			this.clearConditionPlans();
		}
		else
		{
			this.addAllConditionTasks(taskQueue);
		}
		Battle2DEffectTask.ViewInfo viewInfo = new Battle2DEffectTask.ViewInfo();
		// Copied because effectViewInfos is cleared at the end, so the next event starts empty.
		viewInfo.valueInfos = new List<Battle2DEffectTask.ValueInfo>(this.effectViewInfos);
		if (this.isExistsCriticalDamage())
		{
			SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen(PathDef.PACK_TYPE.BATTLE, "BattleCriticalEffect", this.scene.effectObjRoot.transform, null, null, 0f);
		}
		if (this._receivingFlg)
		{
			SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen(PathDef.PACK_TYPE.BATTLE, "BattleLineWork", this.scene.effectObjRoot.transform, null, null, 0f);
		}
		// The number display and the condition queue go into one task system, which is added to
		// this controller's tasks as a single entry.
		taskSystem.add(new Battle2DEffectTask(viewInfo, this.scene, this.root));
		taskSystem.add(taskQueue);
		this.addTasks(new ITask[]
		{
			taskSystem
		});
		this.effectViewInfos.Clear();
	}

	public void onBuff()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// Tasks are added only when at least one condition task was built.
		if (this.addAllConditionTasks(tasks))
		{
			this.addTasks(tasks);
		}
	}

	public void onAssistProtect()
	{
		// Does nothing when no callback is set; endEnemyEffect clears it.
		if (this._changeProtectState == null)
		{
			return;
		}
		this._changeProtectState();
	}

	public void onHitEffect()
	{
		this.emitHitEffects();
	}

	public void emitHitEffects()
	{
		// Queues one effect step and a 0.01 s wait per damage entry, so three damages give three
		// effects about 0.01 s apart.
		for (int i = 0; i < base.getDamages().Count; i++)
		{
			this._hitEffectTaskQ.add(new Task(null, new Task.TaskUpdate(this.updateHitEffect), null));
			this._hitEffectTaskQ.add(new WaitTimeTask(0.01f, null));
		}
	}

	public void initParalysis()
	{
		this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.PARALYSIS);
	}

	public void initConfusion()
	{
		this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.CONFUSION);
	}

	public void initFaint()
	{
		this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.FAINT);
	}

	public void startPoison()
	{
		// Only a poisoned enemy takes poisonDamage as normal damage, is tinted for poison and gets
		// a condition-damage log entry.
		if (!this.enemy.isCondition(AbstractUnit.CONDITION.POISON))
		{
			return;
		}
		AbstractUnit.ConditionParam conditionParam = this.enemy.getConditionParam(AbstractUnit.CONDITION.POISON);
		base.receiveAttack(conditionParam.poisonDamage, Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE);
		this.effectSupporter.setColorByCondition(AbstractUnit.CONDITION.POISON);
		this.scene.battleLog.addLog(new BattleLog.EnemyConditionDamage(AbstractUnit.CONDITION.POISON));
	}

	public void setProtectStateDelegate(Action changeProtectState)
	{
		this._changeProtectState = changeProtectState;
	}

	public void endEnemyEffect()
	{
		this.setProtectStateDelegate(null);
	}

	public void startReceive(BattleEnemy.RECEIVE_TYPE receiveType)
	{
		this._receiveType = receiveType;
		this._receivingFlg = true;
	}

	public void endReceive()
	{
		this._receivingFlg = false;
		this.scene.cockpitCtrl.undispBalloonMonster();
	}

	public void clearEffectParams()
	{
		this.clearEffectAttrs();
		this.clearEffectConditions();
	}

	public void endTurn()
	{
		this.unit.clearCounterableCondition();
	}

	public override void removeEffects()
	{
		base.removeEffects();
		foreach (GameObject current in this._hitEffectRoots)
		{
			UnityEngine.Object.Destroy(current);
		}
	}

	public override bool addAllConditionTasks(ITaskHolder tasks)
	{
		// The monster balloon is shown only when the base call added tasks.
		if (base.addAllConditionTasks(tasks))
		{
			this.scene.cockpitCtrl.dispBalloonMonster(false);
			return true;
		}
		return false;
	}

	protected override Dictionary<string, Action> createAnimEventCBTable()
	{
		// Keys are animation event names; the player events go to the player controller, and
		// MissEnemy shares on2DEffect with DamageEnemy.
		return new Dictionary<string, Action>
		{
			{
				"DamagePlayer",
				new Action(this.scene.playerCtrl.on2DEffect)
			},
			{
				"DamageEnemy",
				new Action(this.on2DEffect)
			},
			{
				"BuffPlayer",
				new Action(this.scene.playerCtrl.onBuff)
			},
			{
				"BuffEnemy",
				new Action(this.onBuff)
			},
			{
				"MissEnemy",
				new Action(this.on2DEffect)
			},
			{
				"AssistProtect",
				new Action(this.onAssistProtect)
			},
			{
				"HitEffect",
				new Action(this.onHitEffect)
			}
		};
	}

	protected override uint getTryHealFaintDamageRate()
	{
		return this.enemy.tryHealFaintDamageRate;
	}

	protected override bool addConditionTasks(TaskSystem.Tasks tasks)
	{
		GameObject gameObject = this.scene.cockpitCtrl.balloonMonsterCtrl.buttonDetail.gameObject;
		// The same cut-in delegate and balloon detail button are passed in both paired argument
		// positions.
		BattleScene.AddConditionCutInTasks fnTask = new BattleScene.AddConditionCutInTasks(this.scene.addEnemyConditionCutInTasks);
		return base.addConditionTasks(tasks, fnTask, fnTask, gameObject, gameObject, null, null);
	}

	protected override bool addCureConditionTasks(TaskSystem.Tasks tasks)
	{
		GameObject gameObject = this.scene.cockpitCtrl.balloonMonsterCtrl.buttonDetail.gameObject;
		return base.addCureConditionTasks(tasks, gameObject);
	}

	private void updateConditionByTurn(MasterCondition.ELAPSED_TURN_TRIGGER trigger)
	{
		this.unit.updateConditionByTurn(trigger);
	}

	private TaskSystem.RESULT updateHitEffect()
	{
		// If the enemy object is inactive, the whole queue is force-ended so no remaining effects
		// spawn.
		if (!this.obj.activeSelf)
		{
			this._hitEffectTaskQ.forceEnd();
			return TaskSystem.RESULT.END;
		}
		Vector3 hitPos = Vector3.zero;
		float hitRadius = 0f;
		switch (this._receiveType)
		{
		case BattleEnemy.RECEIVE_TYPE.SOLO:
			hitPos = this._enemyBattleDatas.defaultHitPos;
			hitRadius = this._enemyBattleDatas.defaultHitRadius;
			break;
		case BattleEnemy.RECEIVE_TYPE.MULTI:
			hitPos = this._enemyBattleDatas.formationHitPos;
			hitRadius = this._enemyBattleDatas.formationHitRadius;
			break;
		case BattleEnemy.RECEIVE_TYPE.DEAD:
			hitPos = this._enemyBattleDatas.deadHitPos;
			hitRadius = this._enemyBattleDatas.deadHitRadius;
			break;
		default:
			// Any other value asserts and ends the step without an effect.
			Sys.assert(false, "invalid receive type.");
			return TaskSystem.RESULT.END;
		}
		GameObject gameObject = new GameObject("EnemyHitEffectRoot(Battle)");
		// Kept in the list so removeEffects can destroy the root later.
		this._hitEffectRoots.Add(gameObject);
		gameObject.transform.parent = this.scene.effectObjRoot.transform;
		Vector3 offset = default(Vector3);
		// Each axis gets its own offset within the radius, so the point lies in a cube, not a
		// sphere: radius 0.5 around (0, 1, 0) gives x and z between -0.5 and 0.5 and y between 0.5
		// and 1.5.
		offset.x = UnityEngine.Random.Range(-hitRadius, hitRadius);
		offset.y = UnityEngine.Random.Range(-hitRadius, hitRadius);
		offset.z = UnityEngine.Random.Range(-hitRadius, hitRadius);
		gameObject.transform.position = hitPos + offset;
		gameObject.transform.SetEulerAngles(0f, 0f, 0f);
		gameObject.transform.localScale = Vector3.one;
		this.effectSupporter.emitEffectFromAttr(gameObject.transform, BattleEnemy.HIT_EFFECT_TABLE, BattleEnemy.DEBUFF_HIT_EFFECT);
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE((SoundDef.SE_BATTLE_PLAYER)(int)BattleEnemy.HIT_SOUND_TABLE[this.enemy.m.soundMaterial]);
		return TaskSystem.RESULT.END;
	}
}
