/*
 * Heals HP like ItemHealHp and then takes luck away. The cost is read from effectParams[2] (type)
 * and effectParams[3] (value) and is computed against luckMax, separately from the heal type. Its
 * direction replaces the base model sequence. After a 0.2s wait it queues a damage act and a
 * consumption step (SE plus a tinted shot effect), then a heal step (joy act, heal SE, heal
 * effect). useItem optionally plays two SEs, runs the inherited heal with its SE flag off, and
 * then subtracts the luck cost.
 */
using System;
using UnityEngine;

/// <summary>
/// HPを回復させて、気力を消費するアイテム
/// </summary>
public class ItemHealHpSubLuck : ItemHealHp {

	/// <summary>
	/// Same numbering as HEAL_TYPE; the raw effectParams[2] value is cast to it.
	/// </summary>
	public enum SUB_LUCK_TYPE {
		NONE,
		RATIO,	// 割合回復.
		FIXED	// 固定数回復.
	}

	public ItemHealHpSubLuck(MasterItem m) : base(m) {
	}

	public SUB_LUCK_TYPE subLucktype {
		get { return (SUB_LUCK_TYPE)this.m.effectParams[2]; }
	}

	public int subLuckValue {
		get { return this.m.effectParams[3]; }
	}

	// 消費演出と回復演出
	public override bool addDirection(ITaskHolder tasks,GameMainScene scene,Transform target) {
		// The base addDirection is not called, so no ex-ranker model appears even though
		// exRankerId 5 is inherited.
		tasks.add (new WaitTimeTask(0.2f));

		var soundManager = SoundManager.getInstance ();

		// 消費演出
		var useHealDecreasedMindPointEffectTask = new TaskSystem ();
		var useHealDecreasedMindPointEffectTaskQ = new TaskQueue ();
		var sustainingTasks = new TaskSystem.Tasks();
		scene.unitCtrl.playerCtrl.addActTasks (tasks, AbstractPlayerController.FLAGED_ANIM.DAMAGE,0.0f);
		useHealDecreasedMindPointEffectTaskQ.add (sustainingTasks);

		// use_arrow_power.wav
		useHealDecreasedMindPointEffectTaskQ.add (new Task (()=>{
			soundManager.playSE (SoundDef.SE_DUNGEON.USE_ARROW_POWER);
		}));

		// 矢打ち込まれエフェクト
		// ef_f_target_shot_e: 気力減っている時
		useHealDecreasedMindPointEffectTaskQ.add(new OneShotEffectTask(PathDef.PACK_TYPE.AUTO, "ef_f_target_shot/ef_f_target_shot_e",scene.unitCtrl.playerCtrl.obj.transform, null, 0.0f, new Color(204.0f/255.0f, 255.0f/255.0f, 166.0f/255.0f)));
		// Wrapping the queue in its own TaskSystem keeps the SE and the effect in order within
		// this step.
		useHealDecreasedMindPointEffectTask.add (useHealDecreasedMindPointEffectTaskQ);
		tasks.add (useHealDecreasedMindPointEffectTask);


		// 消費演出のあと、回復演出
		var healEffectTask = new TaskSystem ();
		var healEffectTaskQ = new TaskQueue ();
		var healSustainingTasks = new TaskSystem.Tasks();
		// The joy act goes into the sustaining tasks at the head of the heal queue, so it comes
		// before the heal SE and effect.
		scene.unitCtrl.playerCtrl.addActTasks (healSustainingTasks, AbstractPlayerController.FLAGED_ANIM.JOY,0.0f);
		healEffectTaskQ.add (healSustainingTasks);

		healEffectTaskQ.add (new Task (()=>{
			soundManager.playSE (SoundDef.SE_DUNGEON.USE_HEAL);
		}));

		healEffectTaskQ.add(new OneShotEffectTask(PathDef.PACK_TYPE.AUTO, "ef_f_target_shot/ef_f_target_shot_heal",scene.unitCtrl.playerCtrl.obj.transform, null, 0.0f, new Color(80.0f/255.0f, 255.0f/255.0f, 180.0f/255.0f)));
		healEffectTask.add (healEffectTaskQ);
		tasks.add (healEffectTask);

		return false;
	}

	public uint getSubLuckValue(PlayerCharacter character, uint useCount) {
		Sys.assert(character != null, "character is null.");

		return this.getCalcSubLuckValue(useCount, character.luckMax);
	}

	/// <summary>
	/// The heal and the item subtraction happen in base.useItem before the luck cost is taken.
	/// </summary>
	protected override void useItem(AbstractData data, uint useCount, bool playingSe) {
		var character = data as PlayerCharacter;
		Sys.assert (character != null, "data is cannot cast to PlayerCharacter.");

		// SE
		if (playingSe) {
			SoundManager.getInstance ().playSE (SoundDef.SE_COMMON.START_HERB_PLAYED);
			SoundManager.getInstance ().playSE (SoundDef.SE_COMMON.MODAL_OPEN);
		}

		// 回復.
		base.useItem(data,useCount,false);
		character.subLuck (this.getSubLuckValue(character, useCount));
	}

	/// <summary>
	/// The ceiling is taken per use before multiplying. Example with RATIO: subLuckValue 10 and
	/// luckMax 105 give ceil(10.5) = 11 per use, so 2 uses cost 22, not 21.
	/// </summary>
	protected uint getCalcSubLuckValue(uint useCount, uint maxValue = 0) {
		uint usedLuckValue = 0;
		// The cost follows its own type, subLucktype, independent of the heal type.
		switch(this.subLucktype) {
		case SUB_LUCK_TYPE.RATIO:
			usedLuckValue = (uint)Math.Ceiling( maxValue * this.subLuckValue / 100.0f ) * useCount;
			break;
		case SUB_LUCK_TYPE.FIXED:
			usedLuckValue = (uint)(this.subLuckValue) * useCount;
			break;
		default:
			Sys.assert(false, "unknown sub luck type." + this.subLucktype);
			break;
		}
		return usedLuckValue;
	}
}
