/*
 * Turns a trap or seal event on a dungeon point into a status condition on the player. Two static
 * tables map each event id to an EventDetail (condition, tint, animation) and to a sound effect.
 * The constructor picks this event's detail once, and the effect-name properties derive the start
 * and loop effects from the condition's debuff category. addExecTasks counts the hit, decides
 * whether the condition can be applied or refreshed, and queues a task that plays the sound, adds
 * the condition and runs executeObj. It then queues either the debuff cut-in or a notice dialog.
 */
using UnityEngine;
using System.Collections;

public class GameMainDungeonEventDebuff : AbstractGameMainDungeonEventEffect
{
	/// <summary>
	/// Keyed by event id. Each value is an EventDetail built with the two-argument constructor, so
	/// every entry gets time 1 and the DAMAGE animation.
	/// </summary>
	public static readonly Hashtable EVENT;
	/// <summary>
	/// Keyed by the same 24 event ids as EVENT, each mapped to a dungeon sound effect; addExecTasks
	/// asserts that its event id is present here.
	/// </summary>
	public static readonly Hashtable SE;

	/// <summary>
	/// Hashtable.Add throws on a repeated key, so adding a second entry for an existing event id
	/// makes the type initializer fail.
	/// </summary>
	static GameMainDungeonEventDebuff()
	{
		Hashtable eve = new Hashtable();
		// The tint comes from CATEGORY_COLOR for the same condition. If that table lacks the
		// condition, the lookup yields null and the (Color) unboxing throws during static
		// initialization.
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.WEAK_TRAP, new EventDetail(
			AbstractUnit.CONDITION.WEAK,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.WEAK]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.FRACTURE_TRAP, new EventDetail(
			AbstractUnit.CONDITION.FRACTURE,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.FRACTURE]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.POISON_TRAP, new EventDetail(
			AbstractUnit.CONDITION.POISON,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.POISON]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.DISEASE_TRAP, new EventDetail(
			AbstractUnit.CONDITION.DISEASE,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.DISEASE]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.JAM_TRAP, new EventDetail(
			AbstractUnit.CONDITION.JAM,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.JAM]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.PARALYSIS_TRAP, new EventDetail(
			AbstractUnit.CONDITION.PARALYSIS,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.PARALYSIS]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.FAINT_TRAP, new EventDetail(
			AbstractUnit.CONDITION.FAINT,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.FAINT]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.DARKNESS_TRAP, new EventDetail(
			AbstractUnit.CONDITION.DARKNESS,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.DARKNESS]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.CONFUSION_TRAP, new EventDetail(
			AbstractUnit.CONDITION.CONFUSION,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.CONFUSION]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.CURSE_TRAP, new EventDetail(
			AbstractUnit.CONDITION.CURSE,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.CURSE]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.CONSTRAINT_TRAP, new EventDetail(
			AbstractUnit.CONDITION.CONSTRAINT,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.CONSTRAINT]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.LESSER_GOOD_LUCK_TRAP, new EventDetail(
			AbstractUnit.CONDITION.LESSER_GOOD_LUCK,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.LESSER_GOOD_LUCK]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.BAD_LUCK_TRAP, new EventDetail(
			AbstractUnit.CONDITION.BAD_LUCK,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.BAD_LUCK]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.CALAMITY_TRAP, new EventDetail(
			AbstractUnit.CONDITION.CALAMITY,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.CALAMITY]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.AROUND_HEAVEN_TRAP, new EventDetail(
			AbstractUnit.CONDITION.AROUND_HEAVEN,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.AROUND_HEAVEN]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ITEM, new EventDetail(
			AbstractUnit.CONDITION.SEAL_ITEM,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_ITEM]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ASSIST, new EventDetail(
			AbstractUnit.CONDITION.SEAL_ASSIST,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_ASSIST]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_RELOAD, new EventDetail(
			AbstractUnit.CONDITION.SEAL_RELOAD,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_RELOAD]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_EXIT, new EventDetail(
			AbstractUnit.CONDITION.SEAL_EXIT,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_EXIT]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_FIRE, new EventDetail(
			AbstractUnit.CONDITION.SEAL_ATTR_FIRE,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_ATTR_FIRE]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_ICE, new EventDetail(
			AbstractUnit.CONDITION.SEAL_ATTR_ICE,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_ATTR_ICE]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_THUNDER, new EventDetail(
			AbstractUnit.CONDITION.SEAL_ATTR_THUNDER,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_ATTR_THUNDER]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_EARTH, new EventDetail(
			AbstractUnit.CONDITION.SEAL_ATTR_EARTH,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_ATTR_EARTH]
		));
		eve.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_WIND, new EventDetail(
			AbstractUnit.CONDITION.SEAL_ATTR_WIND,
			(Color)AbstractUnit.ConditionParam.CATEGORY_COLOR[AbstractUnit.CONDITION.SEAL_ATTR_WIND]
		));
		EVENT = eve;

		Hashtable se = new Hashtable();
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.WEAK_TRAP, SoundDef.SE_DUNGEON.C442);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.FRACTURE_TRAP, SoundDef.SE_DUNGEON.C442);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.POISON_TRAP, SoundDef.SE_DUNGEON.C442);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.DISEASE_TRAP, SoundDef.SE_DUNGEON.C442);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.JAM_TRAP, SoundDef.SE_DUNGEON.C442);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.PARALYSIS_TRAP, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.FAINT_TRAP, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.DARKNESS_TRAP, SoundDef.SE_DUNGEON.C444);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.CONFUSION_TRAP, SoundDef.SE_DUNGEON.C444);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.CURSE_TRAP, SoundDef.SE_DUNGEON.C444);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.CONSTRAINT_TRAP, SoundDef.SE_DUNGEON.C444);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.LESSER_GOOD_LUCK_TRAP, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.BAD_LUCK_TRAP, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.CALAMITY_TRAP, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.AROUND_HEAVEN_TRAP, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ITEM, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ASSIST, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_RELOAD, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_EXIT, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_FIRE, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_ICE, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_THUNDER, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_EARTH, SoundDef.SE_DUNGEON.C443);
		se.Add(AbstractMasterDungeonEvent.EVENT_ID.SEAL_ATTR_WIND, SoundDef.SE_DUNGEON.C443);
		SE = se;
	}

	/// <summary>
	/// Immutable description of how one event affects the player: the condition it applies, the
	/// player animation, a nullable time and the effect color.
	/// </summary>
	public class EventDetail
	{
		private AbstractUnit.CONDITION _condition;
		private AbstractPlayerController.FLAGED_ANIM _anim;
		/// <summary>
		/// Stored and exposed, but not read anywhere in this class.
		/// </summary>
		private float? _time;
		private Color _color;

		/// <summary>
		/// Defaults the time to 1 and the animation to DAMAGE; every entry in EVENT uses this
		/// overload.
		/// </summary>
		public EventDetail(AbstractUnit.CONDITION condition, Color color) : this(condition, color, 1f, AbstractPlayerController.FLAGED_ANIM.DAMAGE) { }
		public EventDetail(AbstractUnit.CONDITION condition, Color color, float? time, AbstractPlayerController.FLAGED_ANIM anim)
		{
			_condition = condition;
			_time = time;
			_anim = anim;
			_color = color;
		}

		public AbstractUnit.CONDITION condition
		{
			get
			{
				return _condition;
			}
		}
		public AbstractPlayerController.FLAGED_ANIM anim
		{
			get
			{
				return _anim;
			}
		}
		public float? time
		{
			get
			{
				return _time;
			}
		}
		public Color color
		{
			get
			{
				return _color;
			}
		}
	}

	/// <summary>
	/// Looked up once in the constructor, then read by the effect-name properties, effColor and
	/// addExecTasks.
	/// </summary>
	private EventDetail _detail;
	private bool _avoidanceDebuff = false;

	public GameMainDungeonEventDebuff(DungeonEventDebuff eveData) : base(eveData)
	{
		// The event id must be a key of EVENT. Otherwise the as-cast yields null, and every later
		// read of _detail throws.
		_detail = EVENT[this.data.m.eventId] as EventDetail;
	}

	protected override string startEffName
	{
		get
		{
			// The debuff category picks the variant suffix. For example, a SEAL-category condition
			// gives the _seal path, and a condition outside HP, ACT, LUCK and SEAL falls through
			// to the plain devised effect.
			var detail = _detail;
			if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.HP)
			{
				return "ef_f_trap_point/ef_f_trap_under_devised_HP";
			}
			else if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.ACT)
			{
				return "ef_f_trap_point/ef_f_trap_under_devised_action";
			}
			else if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.LUCK)
			{
				return "ef_f_trap_point/ef_f_trap_under_devised_rack";
			}
			else if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.SEAL)
			{
				return "ef_f_trap_point/ef_f_trap_under_devised_seal";
			}
			return "ef_f_trap_point/ef_f_trap_under_devised";
		}
	}
	protected override string loopEffName
	{
		get
		{
			// Uses the same category choice as startEffName, so the looping effect always matches
			// the start effect's variant.
			var detail = _detail;
			if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.HP)
			{
				return "ef_f_trap_point/ef_f_trap_under_HP";
			}
			else if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.ACT)
			{
				return "ef_f_trap_point/ef_f_trap_under_action";
			}
			else if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.LUCK)
			{
				return "ef_f_trap_point/ef_f_trap_under_rack";
			}
			else if (AbstractUnit.getDebuffCategory(detail.condition) == AbstractUnit.DEBUFF.SEAL)
			{
				return "ef_f_trap_point/ef_f_trap_under_seal";
			}
			return "ef_f_trap_point/ef_f_trap_under";
		}
	}
	protected override string executeEffName
	{
		get
		{
			return "ef_f_trap_point/ef_f_trap_start";
		}
	}
	protected override string disableEffName
	{
		get
		{
			return null;
		}
	}
	protected override string[] disableObjNames
	{
		get
		{
			// A new array is built on each read.
			return new string[] { "ef_heal_cylinder00_A", "ef_heal_cylinder00_B", "PS_under", "PS_cloud" };
		}
	}
	protected override Color effColor
	{
		get
		{
			// Tints the point effects with the condition's category color taken from EVENT.
			return _detail.color;
		}
	}

	protected DungeonEventDebuff debuffData
	{
		get
		{
			// The as-cast yields null if data is not a DungeonEventDebuff, and the condition,
			// values and effValue reads in addExecTasks would then throw.
			return data as DungeonEventDebuff;
		}
	}

	/// <summary>
	/// Appends to tasks the steps that run when the player triggers this event. Only the action
	/// counters and the canDebuff decision happen immediately, using the player's current
	/// conditions; everything else is deferred into tasks. Returns true on every path.
	/// </summary>
	protected override bool addExecTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, System.Action executeObj, bool isNetworkRequest)
	{
		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		// Execution assumes a player controller exists; the assert fires before any counter
		// changes.
		Sys.assert(pCtrl != null, "player contraller is null.");
		//アクションカウント
		var counter = pCtrl.chara.playerDungeon.actionCounterInDungeon;
		// Both counters rise on every trigger, whether or not the condition is finally applied or
		// refreshed.
		counter.countUp(ActionCounter.TYPE.HIT_TRAP);
		counter.countUp(ActionCounter.TYPE.HIT_DEBUFF_TRAP);

		_avoidanceDebuff = false;

		TaskSystem.Tasks retTasks = new TaskSystem.Tasks();

		// イベント情報設定
		AbstractUnit.ConditionParam param = new AbstractUnit.ConditionParam(debuffData.condition, debuffData.values, 0);
		// A condition the player does not have yet can always be applied.
		bool canDebuff = !pCtrl.chara.isCondition(debuffData.condition);
		// ターン数を比較
		if (!canDebuff)
		{
			var debuff = pCtrl.chara.getConditionParam(param.type);
			// An active condition is only refreshed when the new one lasts longer. With a new
			// turnMax of 5 and a restTurn of 3 the check passes. With a restTurn of 5 or more it
			// fails, and the notice dialog is queued instead of the cut-in.
			canDebuff = param.turnMax > debuff.restTurn;
		}

		// Runs when the task list reaches it, not now. It plays the event's sound, adds the
		// condition unless _avoidanceDebuff is set, then calls executeObj. It is queued even when
		// canDebuff is false, so addTurnContinueEffect still receives param in that case.
		retTasks.Add(new Task(delegate()
		{
			// SE
			Sys.assert(SE.ContainsKey(data.m.eventId), "Unknown SE");
			SoundManager.getInstance().playSE((SoundDef.SE_DUNGEON)(int)SE[data.m.eventId]);
			if (!_avoidanceDebuff)
			{
				pCtrl.chara.addTurnContinueEffect(param);
			}
			executeObj();
		}));
		if (canDebuff)
		{
			// The player animation and the target-shot effect in the detail's color come after the
			// delegate task. The sound and the condition therefore precede the hit animation.
			pCtrl.addActTasks(retTasks, _detail.anim, 0f);
			retTasks.Add(new OneShotEffectTask(PathDef.PACK_TYPE.IN_GAME, "ef_f_target_shot/ef_f_target_shot_e", pCtrl.obj.transform, null, 0f, _detail.color));
		}

		if (_avoidanceDebuff)
		{
			tasks.AddRange(retTasks);
			MasterLocaleDriver mLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.titleLabel = mLocale.get(LocaleDef.DUNGEON.D042).msg;
			dialogParam.contentLabel = mLocale.get(LocaleDef.DUNGEON.D043).msg.Replace("<<condition>>", AbstractUnit.getConditionName(debuffData.condition));
			dialogParam.button.label = mLocale.get(LocaleDef.COMMON.C005).msg;
			tasks.Add(new GameMainWaitDialogTask(dialogParam));
		}
		else
		{
			// ネットワークリクエスト
			if (isNetworkRequest)
			{
				// ステータス状態異常を登録するか
				tasks.Add(new NetworkApiTask(new NetworkApiDungeonEventCondition(point.data.data)));
			}

			//デバフ時の共通処理追加
			if (canDebuff)
			{
				// retTasks is handed to the cut-in helper, together with the condition and the
				// effect value as text, instead of being appended here.
				pCtrl.addConditionDebuffCutInTasks(tasks, param, debuffData.effValue.ToString(), _detail.color, retTasks);
			}
			else
			{
				// Here retTasks holds only the delegate task. The sound, condition call and
				// executeObj run first, and the list then waits on the dialog.
				tasks.AddRange(retTasks);
				MasterLocaleDriver mLocale = SingletonBase<DataManager>.getInstance().masterLocale;
				CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
				dialogParam.titleLabel = mLocale.get(LocaleDef.COMMON.C021).msg;
				dialogParam.contentLabel = mLocale.get(LocaleDef.DUNGEON.D213).msg;
				dialogParam.button.label = mLocale.get(LocaleDef.COMMON.C005).msg;
				tasks.Add(new GameMainWaitDialogTask(dialogParam));
			}

			// Poisoning also queues a tutorial entry.
			if (debuffData.condition == AbstractUnit.CONDITION.POISON)
			{
				scene.tutorial.add(TutorialDef.ID.BATTLE_INFO10);
			}
		}

		// Queued on every path, after the branch-specific tasks.
		scene.tutorial.addTiming(TutorialDef.LOCATION.READ_DUNGEON, TutorialDef.TIMING.READ_DUNGEON_V_EVENT_DEBUFF_DIALOG);

		return true;
	}
}
