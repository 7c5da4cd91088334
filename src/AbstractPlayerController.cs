/*
 * Connects one character's data unit to its 3D model and turns game actions into tasks on a task
 * holder, so effects such as healing, killing, condition changes, look-at turns and card uniting
 * happen only when the queue runs them. Most `add...Tasks` methods queue a state-change task and
 * then, if asked, an action animation through `addActTasks` and `addPlayActAnimTasks`.
 * `_conEffHdls` maps each condition to the looping effect handle shown for it. The removal paths
 * stop that effect through `EffectManager` before they tell the unit to drop the condition.
 * `update` drives eye blinking and the shadow each frame, and `destroy` releases the model and
 * stops the stored effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class AbstractPlayerController : ISceneUnit
{
	protected const int BASE_ANIM_LAYER = 0;
	public const float ROTATE_SPEED = 10.0f;
	protected const float SHADOW_HEIGHT = 3.0f;
	/// <summary>
	/// Animation event keys that `addUniteTasks` registers callbacks for on the model's
	/// `AnimEventReceiver`.
	/// </summary>
	private const string PRE_NOT_MOVE_PROCESS_SE = "preNotMoveProcessSE";
	private const string SHOT_EFFECT = "shotEffect";

	/// <summary>
	/// Each value reaches the animator through `ANIM_FLAG_TBL` and `ANIM_PREFIX`. For example,
	/// `JOY` maps to "joy", which becomes the parameter "Act_joy".
	/// </summary>
	public enum FLAGED_ANIM
	{
		IDLE = 0,
		JOY,
		CHECK,
		UNITED,
		DEATH,
		APPEAL,
		DAMAGE,
		SEARCH,
		REPLY,
		G_JOB,
		P_IESTART,
		P_IEEND,
		R_IESTART,
		R_IEEND,
		IMMOTILE,
		REFUGE_ONE,
		REFUGE_TWO,
		REFUGE_THREE,
		REVIVAL,
		SIT,
		// A name the callers use, with a value of its own and a row in ANIM_FLAG_TBL below.
		OVERCGLOUDED = 20,
	}

	/// <summary>
	/// Full-path state hashes, compared with
	/// `GetCurrentAnimatorStateInfo(BASE_ANIM_LAYER).nameHash` to detect the idle, death and sit
	/// states.
	/// </summary>
	protected static readonly int IDLE_ANIM_HASH;
	protected static readonly int DEAD_ANIM_HASH;
	protected static readonly int SIT_ANIM_HASH;
	protected static readonly string ANIM_PREFIX;
	/// <summary>
	/// Keys are boxed `FLAGED_ANIM` values. `addActTasks` returns false for any value that has no
	/// row here.
	/// </summary>
	protected static readonly Hashtable ANIM_FLAG_TBL;
	protected static readonly Vector3 SHADOW_ROT_OFFSET;

	/// <summary>
	/// Local offsets passed into `AbstractEffect.Param` for the torch and rescue-request loop
	/// effects, which are emitted under `obj.transform`.
	/// </summary>
	private static readonly Vector3 TORCH_POS;
	private static readonly Vector3 RESQUE_POS;

	static AbstractPlayerController()
	{
		IDLE_ANIM_HASH = Animator.StringToHash("Base Layer.idle");
		DEAD_ANIM_HASH = Animator.StringToHash("Base Layer.death");
		SIT_ANIM_HASH = Animator.StringToHash("Base Layer.sit");
		ANIM_PREFIX = "Act_";

		ANIM_FLAG_TBL = new Hashtable() {
			{ FLAGED_ANIM.IDLE,        "idle" },
			{ FLAGED_ANIM.JOY,         "joy" },
			{ FLAGED_ANIM.CHECK,       "check" },
			{ FLAGED_ANIM.UNITED,      "united" },
			{ FLAGED_ANIM.DEATH,       "death" },
			{ FLAGED_ANIM.APPEAL,      "appeal" },
			{ FLAGED_ANIM.DAMAGE,      "damage" },
			{ FLAGED_ANIM.SEARCH,      "search" },
			{ FLAGED_ANIM.REPLY,       "reply" },
			{ FLAGED_ANIM.G_JOB,       "gjob" },
			{ FLAGED_ANIM.P_IESTART,   "p_iestart" },
			{ FLAGED_ANIM.P_IEEND,     "p_ieend" },
			{ FLAGED_ANIM.R_IESTART,   "r_iestart" },
			{ FLAGED_ANIM.R_IEEND,     "r_ieend" },
			{ FLAGED_ANIM.IMMOTILE,    "immotile" },
			{ FLAGED_ANIM.REFUGE_ONE,  "refuge01" },
			{ FLAGED_ANIM.REFUGE_TWO,  "refuge02" },
			{ FLAGED_ANIM.REFUGE_THREE,"refuge03" },
			{ FLAGED_ANIM.REVIVAL,     "revival" },
			{ FLAGED_ANIM.SIT,         "sit" },
			{ FLAGED_ANIM.OVERCGLOUDED, "overcglouded" }
		};

		SHADOW_ROT_OFFSET = new Vector3(90.0f, 0.0f, 0.0f);

		TORCH_POS = new Vector3(0, 140, 0);
		RESQUE_POS = new Vector3(0, 395, 0);
	}

	public GameObject obj
	{
		get { return _model != null ? _model.root : null; }
	}

	public CharacterModel model
	{
		get { return _model; }
	}

	public AbstractUnit unit
	{
		get { return _chara; }
	}

	public Dictionary<AbstractUnit.CONDITION, IHandle> conEffHdls
	{
		get { return _conEffHdls; }
	}

	protected AbstractPlayer data
	{
		get { return _player; }
	}

	/// <summary>
	/// Read by the constructor, so an override runs before the derived constructor body. It must
	/// not depend on fields that body sets.
	/// </summary>
	protected virtual CharacterModel.AdditionalResourceInfo addResInfo
	{
		get { return null; }
	}

	private AbstractPlayer _player;
	private AbstractCharacter _chara;
	/// <summary>
	/// Set while a look-at sequence from `addLookAtTask`s is running, so that a second sequence
	/// waits instead of turning the model at the same time.
	/// </summary>
	private bool _looking;

	protected CharacterModel _model;
	protected bool _isLoaded;
	protected GameObject _shadow;
	protected Transform _shadowAttachObj;
	/// <summary>
	/// Holds at most one handle per condition, because `addConditionEffectHandle` ignores a
	/// condition that is already present.
	/// </summary>
	protected Dictionary<AbstractUnit.CONDITION, IHandle> _conEffHdls = new Dictionary<AbstractUnit.CONDITION, IHandle>();

	public AbstractPlayerController(AbstractPlayer player, AbstractCharacter chara)
	{
		_player = player;
		_chara = chara;
		Sys.assert(_chara != null, "_chara is null.");

		// The model is created right after the null check on `_chara`, because the model takes its
		// name and avatar.
		_model = new CharacterModel(_chara.name, _chara.avatar, addResInfo);
	}

	public virtual void init()
	{
	}

	public virtual void update()
	{
		if (_model != null)
		{
			_model.updateEyeBlink();
		}

		updateShadow();
	}

	/// <summary>
	/// Stored effect handles are stopped and cleared only when an `EffectManager` instance exists.
	/// </summary>
	public virtual void destroy()
	{
		if (_model != null)
		{
			_model.destroy();
		}

		EffectManager effMng = SingletonBaseWithGameObject<EffectManager>.getInstance();
		if (effMng != null)
		{
			foreach (IHandle hdl in _conEffHdls.Values)
			{
				effMng.stop(hdl);
			}

			_conEffHdls.Clear();
		}
	}

	public virtual bool isFinishedLoading()
	{
		return _isLoaded;
	}

	public bool addActTasks(ITaskHolder tasks, FLAGED_ANIM anim, float? time = null)
	{
		if (!ANIM_FLAG_TBL.ContainsKey(anim))
		{
			return false;
		}
		return addPlayActAnimTasks(tasks, (string)ANIM_FLAG_TBL[anim], time);
	}

	/// <summary>
	/// The HP gain happens when the task runs, before the queued JOY animation, so the heal is
	/// applied before the reaction plays.
	/// </summary>
	public bool addHealTasks(TaskSystem.Tasks tasks, uint healVal, bool playAnim = true)
	{
		tasks.Add(new Task(() => _chara.addHp(healVal, false)));

		if (playAnim)
		{
			addActTasks(tasks, FLAGED_ANIM.JOY);
		}

		return true;
	}

	/// <summary>
	/// Returns false without queuing anything if the animator is already in the death state.
	/// Otherwise HP is cut by `hpMax` and every debuff is removed, and the death animation is
	/// capped at 1 second.
	/// </summary>
	public virtual bool addKillTasks(ITaskHolder tasks, bool playAnim = true)
	{
		if (isAlreadyAnimDead())
		{
			return false;
		}

		tasks.add(new Task(() =>
		{
			_chara.subHp(_chara.hpMax);
			_chara.removeAllDebuffs();
		}));

		if (playAnim)
		{
			addActTasks(tasks, FLAGED_ANIM.DEATH, 1.0f);
		}

		return true;
	}

	/// <summary>
	/// One task is queued per condition, so the removals run in list order when the queue reaches
	/// them. `obj` must exist whenever `playEffect` is true.
	/// </summary>
	public bool addRecoverDebuffTasks(TaskSystem.Tasks tasks, List<AbstractUnit.CONDITION> conditions, bool playAnim = true, bool playEffect = true)
	{
		if (playEffect)
		{
			Sys.assert(obj != null, "obj is null.");
			tasks.Add(new OneShotEffectTask(
				PathDef.PACK_TYPE.CMN,
				"ef_f_target_shot/ef_f_target_shot_heal",
				obj.transform
			));
		}

		conditions.ForEach(condition =>
		{
			tasks.Add(new Task(() => removeCondition(condition)));
		});

		if (playAnim)
		{
			addActTasks(tasks, FLAGED_ANIM.JOY);
		}

		return true;
	}

	public bool addRecoverAttrDebuffTasks(TaskSystem.Tasks tasks, List<BattleAttr.ATTR> attrs, bool playAnim = true, bool playEffect = true)
	{
		if (playEffect)
		{
			Sys.assert(obj != null, "obj is null.");
			tasks.Add(new OneShotEffectTask(
				PathDef.PACK_TYPE.CMN,
				"ef_f_target_shot/ef_f_target_shot_heal",
				obj.transform
			));
		}

		// `ToArray` runs inside the task, so `attrs` is read when the task executes, not when it
		// is queued.
		tasks.Add(new Task(() => _chara.removeAttrTolerance(attrs.ToArray())));

		if (playAnim)
		{
			addActTasks(tasks, FLAGED_ANIM.JOY);
		}

		return true;
	}

	public bool addConditonTasks(TaskSystem.Tasks tasks, AbstractUnit.CONDITION condition, FLAGED_ANIM anim, uint[] values, float? time, bool playAnim = true)
	{
		// The parameter is built now from `values`. The unit only receives it when the task runs.
		AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam(condition, values, 0);
		tasks.Add(new Task(() => _chara.addTurnContinueEffect(param)));

		if (playAnim)
		{
			addActTasks(tasks, anim, time);
		}
		return true;
	}

	public bool addRemoveConditionTasks(TaskSystem.Tasks tasks, AbstractUnit.CONDITION condition, bool playAnim = true, bool playEffect = true)
	{
		List<AbstractUnit.CONDITION> conditions = new List<AbstractUnit.CONDITION>();
		conditions.Add(condition);
		return addRecoverDebuffTasks(tasks, conditions, playAnim, playEffect);
	}

	public bool addClearConditionTasks(TaskSystem.Tasks tasks, bool playAnim = true, bool playEffect = true)
	{
		if (playEffect)
		{
			Sys.assert(obj != null, "obj is null.");
			tasks.Add(new OneShotEffectTask(
				PathDef.PACK_TYPE.CMN,
				"ef_f_target_shot/ef_f_target_shot_heal",
				obj.transform
			));
		}

		tasks.Add(new Task(() => clearConditions()));

		if (playAnim)
		{
			addActTasks(tasks, FLAGED_ANIM.JOY);
		}

		return true;
	}

	/// <summary>
	/// The first task returns RETRY while `_looking` is set, so it waits for any earlier look-at to
	/// clear the flag. The last task resets the flag after `LookAtTask` turns `obj` at
	/// `ROTATE_SPEED`.
	/// </summary>
	public bool addLookAtTasks(ITaskHolder tasks, Vector3 targetPos)
	{
		Sys.assert(obj != null, "obj is null.");

		tasks.add(new Task(null, () =>
		{
			if (_looking)
			{
				return TaskSystem.RESULT.RETRY;
			}

			_looking = true;
			return TaskSystem.RESULT.SUCCESS;
		}));
		tasks.add(new LookAtTask(this.obj, targetPos, ROTATE_SPEED));
		tasks.add(new Task(() =>
		{
			_looking = false;
		}));

		return true;
	}

	public void removeMakingEffects()
	{
		if (_model == null || _model.animReceiver == null)
		{
			return;
		}

		_model.animReceiver.removeMarkingEffects();
	}

	public void setColorDelegate(Func<Color> getColor)
	{
		if (_model == null || _model.animReceiver == null)
		{
			return;
		}

		_model.animReceiver.setColorDelegate(getColor);
	}

	public void initState()
	{
		clearConditions();
		_chara.initState();
	}

	/// <summary>
	/// The unit must be a `PlayerCharacter`. Conditions and their effects are cleared before the
	/// character leaves.
	/// </summary>
	public void exitDungeon()
	{
		clearConditions();
		PlayerCharacter player = unit as PlayerCharacter;
		Sys.assert(player != null, "invalid unit");

		player.exitDungeon();
	}

	/// <summary>
	/// Advances every condition listed in each `DEBUFF_CONDITION_LIST` entry, whose values are
	/// `CONDITION` arrays. Then it advances only the temporary attribute tolerances that are
	/// `WEAKNESS`, and removes each one whose turns have run out.
	/// </summary>
	public void updateDebuffConditionByTurnAll(uint turn)
	{
		foreach (System.Collections.DictionaryEntry item in AbstractUnit.DEBUFF_CONDITION_LIST)
		{
			foreach (AbstractUnit.CONDITION condition in (AbstractUnit.CONDITION[])item.Value)
			{
				updateDebuffConditionByTurn(condition, turn);
			}
		}

		List<AbstractUnit.AttrParam> attrs = unit.getTmpDebuffAttrTolerance();
		foreach (AbstractUnit.AttrParam attr in attrs)
		{
			if (attr.tolerance != BattleAttr.TOLERANCE.WEAKNESS)
			{
				continue;
			}
			attr.addTurn((int)turn);

			if (attr.isEndTurn)
			{
				unit.removeAttrTolerance(new BattleAttr.ATTR[] { attr.attr });
			}
		}
	}

	/// <summary>
	/// The turn count always advances. Removal happens only once `isEndTurn` is true, and the kind
	/// of removal is chosen by `paramType`: a condition goes through `removeCondition`, which also
	/// stops its effect, and an attribute tolerance goes straight to the unit.
	/// </summary>
	public void updateDebuffConditionByParam(AbstractUnit.AbstractTurnContinueEffectParam param, uint turn)
	{
		param.addTurn((int)turn);
		if (param.isEndTurn)
		{
			switch (param.paramType)
			{
				case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION:
					AbstractUnit.ConditionParam conditionParam = param as AbstractUnit.ConditionParam;
					removeCondition(conditionParam.type);
					break;
				case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE:
					AbstractUnit.AttrParam attrParam = param as AbstractUnit.AttrParam;
					unit.removeAttrTolerance(new BattleAttr.ATTR[] { attrParam.attr });
					break;
				default:
					Sys.assert(false, "invalid turn continue effect type.");
					break;
			}
		}
	}

	/// <summary>
	/// Does nothing when the unit does not currently have the condition.
	/// </summary>
	public void updateDebuffConditionByTurn(AbstractUnit.CONDITION condition, uint turn)
	{
		if (!unit.conditions.ContainsKey(condition))
		{
			return;
		}

		AbstractUnit.ConditionParam param = unit.conditions[condition];
		param.addTurn((int)turn);
		if (param.isEndTurn)
		{
			removeCondition(param.type);
		}
	}

	/// <summary>
	/// After the unit updates its conditions for the trigger, it collects the handles whose
	/// condition no longer holds. It stops and removes them in a second loop, because removing
	/// entries from a dictionary while enumerating it throws in .NET.
	/// </summary>
	public void updateConditionByTurn(MasterCondition.ELAPSED_TURN_TRIGGER trigger)
	{
		unit.updateConditionByTurn(trigger);

		List<AbstractUnit.CONDITION> removes = new List<AbstractUnit.CONDITION>();
		foreach (KeyValuePair<AbstractUnit.CONDITION, IHandle> item in _conEffHdls)
		{
			if (unit.isCondition(item.Key))
			{
				continue;
			}

			removes.Add(item.Key);
		}

		EffectManager effMng = SingletonBaseWithGameObject<EffectManager>.getInstance();
		foreach (AbstractUnit.CONDITION con in removes)
		{
			effMng.stop(_conEffHdls[con]);
			_conEffHdls.Remove(con);
		}
	}

	/// <summary>
	/// The unit is told to remove the condition even when no effect handle was stored for it.
	/// </summary>
	public void removeCondition(AbstractUnit.CONDITION condition)
	{
		if (_conEffHdls.ContainsKey(condition))
		{
			SingletonBaseWithGameObject<EffectManager>.getInstance().stop(_conEffHdls[condition]);
			_conEffHdls.Remove(condition);
		}
		unit.removeCondition(condition);
	}

	public void removeConditions(List<AbstractUnit.CONDITION> conditions)
	{
		conditions.ForEach(condition =>
		{
			removeCondition(condition);
		});
	}

	/// <summary>
	/// A nonzero buff category marks a condition as a buff. Keys are collected first so that the
	/// dictionary is not changed while it is enumerated.
	/// </summary>
	public void removeAllBuffs()
	{
		List<AbstractUnit.CONDITION> removes = new List<AbstractUnit.CONDITION>();
		foreach (AbstractUnit.CONDITION item in _conEffHdls.Keys)
		{
			if(AbstractUnit.getBuffCategory(item) != 0)
			{
				removes.Add(item);
			}
		}

		if(removes.Count > 0)
		{
			removes.ForEach(condition =>
			{
				if (_conEffHdls.ContainsKey(condition))
				{
					SingletonBaseWithGameObject<EffectManager>.getInstance().stop(_conEffHdls[condition]);
					_conEffHdls.Remove(condition);
				}
			});
		}

		unit.removeAllBuffs();
	}

	/// <summary>
	/// Same two-step pattern as `removeAllBuffs`, using a nonzero debuff category.
	/// </summary>
	public void removeAllDebuffs()
	{
		List<AbstractUnit.CONDITION> removes = new List<AbstractUnit.CONDITION>();
		foreach (AbstractUnit.CONDITION item in _conEffHdls.Keys)
		{
			if (AbstractUnit.getDebuffCategory(item) != 0)
			{
				removes.Add(item);
			}
		}

		if (removes.Count > 0)
		{
			removes.ForEach(condition =>
			{
				if (_conEffHdls.ContainsKey(condition))
				{
					SingletonBaseWithGameObject<EffectManager>.getInstance().stop(_conEffHdls[condition]);
					_conEffHdls.Remove(condition);
				}
			});
		}

		unit.removeAllDebuffs();
	}

	public void clearConditions()
	{
		if (_conEffHdls.Count > 0)
		{
			EffectManager effMng = SingletonBaseWithGameObject<EffectManager>.getInstance();
			foreach (IHandle hdl in _conEffHdls.Values)
			{
				effMng.stop(hdl);
			}
		}

		_conEffHdls.Clear();

		unit.clearConditions();
	}

	/// <summary>
	/// If a handle is already stored for the condition, the new handle is not kept and this method
	/// does not stop it.
	/// </summary>
	public void addConditionEffectHandle(AbstractUnit.CONDITION condition, IHandle handle)
	{
		if (_conEffHdls.ContainsKey(condition))
		{
			return;
		}

		_conEffHdls.Add(condition, handle);
	}

	/// <summary>
	/// The torch handle is checked both when queuing and when running. A task queued earlier may
	/// add the effect in between, or `obj` may be gone by run time. The sound plays only when a new
	/// loop effect is emitted.
	/// </summary>
	public void addTorchEffectTasks(ITaskHolder tasks)
	{
		if (_conEffHdls.ContainsKey(AbstractUnit.CONDITION.TORCH))
		{
			return;
		}

		tasks.add(new Task(() =>
		{
			if (_conEffHdls.ContainsKey(AbstractUnit.CONDITION.TORCH) || obj == null)
			{
				return;
			}

			SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_DUNGEON_PLAYER.E149);

			IHandle hdl = SingletonBaseWithGameObject<EffectManager>.getInstance().emitByName(
				PathDef.PACK_TYPE.CMN,
				"ef_f_Wotw/ef_f_Wotw_S_loop",
				obj.transform,
				null,
				null,
				new AbstractEffect.Param(TORCH_POS, Vector3.zero, Vector3.one, string.Empty, true, true, true, false, false)
			);
			addConditionEffectHandle(AbstractUnit.CONDITION.TORCH, hdl);
		}));
	}

	/// <summary>
	/// Same double check as the torch, using the blue loop effect at `RESQUE_POS`.
	/// </summary>
	public void addResqueRequestEffectTasks(ITaskHolder tasks)
	{
		if (_conEffHdls.ContainsKey(AbstractUnit.CONDITION.RESCUE_REQUEST))
		{
			return;
		}

		tasks.add(new Task(() =>
		{
			if (_conEffHdls.ContainsKey(AbstractUnit.CONDITION.RESCUE_REQUEST) || obj == null)
			{
				return;
			}

			SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_DUNGEON_PLAYER.E149);

			IHandle hdl = SingletonBaseWithGameObject<EffectManager>.getInstance().emitByName(
				PathDef.PACK_TYPE.CMN,
				"ef_f_Wotw/ef_f_Wotw_S_Blue_loop",
				obj.transform,
				null,
				null,
				new AbstractEffect.Param(RESQUE_POS, Vector3.zero, Vector3.one, string.Empty, true, true, true, false, false)
			);
			addConditionEffectHandle(AbstractUnit.CONDITION.RESCUE_REQUEST, hdl);
		}));
	}

	/// <summary>
	/// Returns false when there is no model. Otherwise it reports whether the base layer is
	/// currently in the death state.
	/// </summary>
	public bool isAlreadyAnimDead()
	{
		if (_model == null)
		{
			return false;
		}

		return _model.anim.GetCurrentAnimatorStateInfo(BASE_ANIM_LAYER).nameHash == DEAD_ANIM_HASH;
	}

	/// <summary>
	/// Returns an empty string when the personality has no entries for the avatar's gender.
	/// Otherwise it returns one random entry.
	/// </summary>
	public string getRandExcInfoThanks()
	{
		AbstractCharacter.Avatar avatar = _chara.avatar;
		string[] exInfos = avatar.personality.getExcInfoThanks(avatar.gender);
		if (exInfos.Length <= 0)
		{
			return string.Empty;
		}

		return exInfos.Rand();
	}

	public string getRandExcInfoRes()
	{
		AbstractCharacter.Avatar avatar = _chara.avatar;
		string[] exInfos = avatar.personality.getExcInfoRes(avatar.gender);
		if (exInfos.Length <= 0)
		{
			return string.Empty;
		}

		return exInfos.Rand();
	}

	/// <summary>
	/// Brings condition effects in line with the unit. A present condition queues its effect. A
	/// missing condition whose handle is still stored is removed at once rather than through the
	/// queue.
	/// </summary>
	public bool addConditionEffectTasks(ITaskHolder tasks)
	{
		if (_chara.isCondition(AbstractUnit.CONDITION.TORCH))
		{
			addTorchEffectTasks(tasks);
		}
		else if (_conEffHdls.ContainsKey(AbstractUnit.CONDITION.TORCH))
		{
			removeCondition(AbstractUnit.CONDITION.TORCH);
		}

		if (_chara.isCondition(AbstractUnit.CONDITION.RESCUE_REQUEST))
		{
			addResqueRequestEffectTasks(tasks);
		}
		else if (_conEffHdls.ContainsKey(AbstractUnit.CONDITION.RESCUE_REQUEST))
		{
			removeCondition(AbstractUnit.CONDITION.RESCUE_REQUEST);
		}

		return true;
	}

	protected void setBattle(bool isBattle)
	{
		if (_model == null)
		{
			return;
		}

		_model.anim.SetBool("isBattle", isBattle);
	}

	/// <summary>
	/// Returns false unless the card is a `MasterDungeonCard` and a model exists. The two event
	/// callbacks are registered when this method is called and removed by the last queued task, so
	/// they stay live until the queue passes the UNITED animation. The shot effect is tinted only
	/// when `isShotColorChange` is set.
	/// </summary>
	protected bool addUniteTasks(ITaskHolder tasks, MasterCard card)
	{
		MasterDungeonCard dCard = card as MasterDungeonCard;
		if (dCard == null || _model == null)
		{
			return false;
		}

		EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();
		AnimEventReceiver receiver = _model.animReceiver;

		IHandle seCBHandle = null;
		IHandle shotCBHandle = null;
		if (receiver != null)
		{
			seCBHandle = receiver.addCB(PRE_NOT_MOVE_PROCESS_SE, () =>
			{
				SingletonBaseWithGameObject<SoundManager>.getInstance().playSEByKey(dCard.shotSEKey);
			});

			shotCBHandle = receiver.addCB(SHOT_EFFECT, () =>
			{
				em.emitByName(PathDef.PACK_TYPE.CMN, dCard.shotEffectPath, _model.animReceiver.transform, (AbstractEffect eff) =>
				{
					if (!dCard.isShotColorChange)
					{
						return;
					}
					eff.setColor(card.effectColor);
				});
			});
		}

		tasks.add(new Task(() =>
		{
			_model.effectColor = card.effectColor;
		}));
		addActTasks(tasks, FLAGED_ANIM.UNITED);
		tasks.add(new Task(() =>
		{
			if (receiver != null)
			{
				receiver.rmCB(seCBHandle);
				receiver.rmCB(shotCBHandle);
			}
		}));

		return true;
	}

	/// <summary>
	/// The camera moves near `obj`'s position as it is at run time. The unite tasks come next,
	/// although their false result is ignored, and the scene's card landing tasks follow.
	/// </summary>
	protected bool addPreNotMoveProccessTasks(ITaskHolder tasks, GameMainScene scene, CardFunc.Target target, MasterCard card)
	{
		GameMainCamera cCtrl = scene.cameraCtrl;
		tasks.add(new Task(() =>
		{
			if (obj == null)
			{
				return;
			}

			cCtrl.setTarget(obj.transform.position, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR, AbstractCameraController.Target.TYPE.LERP);
		}));
		addUniteTasks(tasks, card);

		scene.addCardEffectLandingTasks(tasks, target, card);

		return true;
	}

	/// <summary>
	/// Without `time`, the task ends once the "Act_" bool has been reset and the base layer is back
	/// in idle or sit. With `time`, it ends by elapsed time. For example, the kill path passes
	/// 1.0f, so that task finishes after 1 second whatever the death animation is doing.
	/// </summary>
	private bool addPlayActAnimTasks(ITaskHolder tasks, string act, float? time)
	{
		if (_model == null)
		{
			return false;
		}

		Sys.assert(_model.anim != null, string.Format("anim is null in {0}.addPlayActAnimTasks. name:{1}", this, _chara.name));

		PlayAnimTask.EndJudge onEndJudge = null;
		if (!time.HasValue)
		{
			// アニメーションの再生が終了したら、終了
			onEndJudge = (elapsedTime) =>
			{
				AnimatorStateInfo currentStateInfo = _model.anim.GetCurrentAnimatorStateInfo(BASE_ANIM_LAYER);
				return !_model.anim.GetBool(ANIM_PREFIX + act) && (currentStateInfo.nameHash == IDLE_ANIM_HASH || currentStateInfo.nameHash == SIT_ANIM_HASH);
			};
		}
		else
		{
			// 指定のアニメーション再生時間が経過したら、終了
			onEndJudge = (elapsedTime) => time.HasValue && elapsedTime >= time.Value;
		}

		tasks.add(new PlayAnimTask(_model.anim, ANIM_PREFIX + act, onEndJudge));
		return true;
	}

	/// <summary>
	/// Runs only when the shadow, its attach transform and `obj` all exist. The shadow is hidden
	/// while `obj` is above y = 0, and otherwise follows the attach object's local x and z at the
	/// fixed height `SHADOW_HEIGHT`.
	/// </summary>
	protected void updateShadow()
	{
		if (_shadow != null && _shadowAttachObj != null && obj != null)
		{
			// ジャンプ中は影を非表示にする
			if (obj.transform.position.y > 0)
			{
				_shadow.SetActive(false);
			}
			else if (!_shadow.activeSelf)
			{
				_shadow.SetActive(true);
			}

			_shadow.transform.localPosition = new Vector3(
				_shadowAttachObj.localPosition.x,
				SHADOW_HEIGHT,
				_shadowAttachObj.localPosition.z
			);
		}
	}
}
