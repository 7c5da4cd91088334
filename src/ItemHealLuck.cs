/*
 * Restores luck. The amount comes from getCalcHealValue with luckMax as the ratio base, and the
 * used count is removed from the current character's items. The direction is a 0.2s wait, a joy
 * act, the luck SE and a tinted shot effect, with no ex-ranker model, and it returns false.
 * addUseTasks differs from the base: the local use is queued first, so it runs before the request,
 * and onFinished waits for API success or a later task.
 */
using System;

public class ItemHealLuck : AbstractItemHeal {

	public ItemHealLuck (MasterItem m) : base (m) {

	}

	public override bool addDirection(ITaskHolder tasks,GameMainScene scene, UnityEngine.Transform target) {

		tasks.add (new WaitTimeTask(0.2f));

		// メインの回復処理.
		{
			var	addLuckTask	= new TaskSystem();
			var addLuckTaskQ	= new TaskQueue();
			var sustainingTask = new TaskSystem.Tasks();
			scene.unitCtrl.playerCtrl.addActTasks(tasks, AbstractPlayerController.FLAGED_ANIM.JOY,0.0f);
			addLuckTaskQ.add(sustainingTask);

			// 効果音.
			// 気付き(用): use_luck.wav
			addLuckTaskQ.add(new Task(()=>{
				SoundManager.getInstance().playSE(SoundDef.SE_COMMON.USE_LUCK);
			}));

			// 矢打ち込まれエフェクト.
			// ef_f_target_shot_rack: 気力満タン時
			addLuckTaskQ.add(new OneShotEffectTask(PathDef.PACK_TYPE.AUTO, "ef_f_target_shot/ef_f_target_shot_rack",scene.unitCtrl.playerCtrl.obj.transform, null, 0.0f, new UnityEngine.Color(204.0f/255.0f, 255.0f/255.0f, 166.0f/255.0f)));
			addLuckTask.add(addLuckTaskQ);
			tasks.add(addLuckTask);
		}
		return false;
	}

	/// <summary>
	/// Unlike the base, useItem runs in its own task ahead of the API task, so the local luck and
	/// item count change before the server responds.
	/// </summary>
	public override bool addUseTasks(TaskSystem.Tasks tasks, AbstractData data, uint useCount, Action onFinished = null, TaskSystem.Tasks connectingTasks = null, bool useItemConnect = true, bool playingSe = false) {
		// 即消費.
		tasks.Add (new Task (()=>{
			this.useItem(data,useCount,playingSe);
		}));


		var useItemFunc = new Action ( () => {

			// 終了処理.
			if(onFinished != null) {
				onFinished();
			}
		});

		// API接続の用意.
		if(useItemConnect) {
			// API接続.
			NetworkApiItemUse api = this.createApi(data, useCount, useItemFunc);

			// タスクに追加.
			tasks.Add(new NetworkApiTask(api, connectingTasks));
		} else {
			// タスクに追加
			tasks.Add(new Task(()=> {
				useItemFunc();
			}));
		}
		return true;
	}

	public uint getHealLuckValue(PlayerCharacter character, uint useCount) {
		Sys.assert(character != null, "character is null.");

		return this.getCalcHealValue(useCount, character.luckMax);
	}

	protected override void useItem(AbstractData data, uint useCount, bool playingSe) {
		var character = data as PlayerCharacter;
		Sys.assert (character != null, "data is cannot cast to AbstractUnit.");

		// SE
		if (playingSe) {
			SoundManager.getInstance ().playSE (SoundDef.SE_COMMON.USE_LUCK);
		}

		// 回復.
		character.addLuck (this.getHealLuckValue(character, useCount), true, false);

		// アイテム使用.
		DataManager.getInstance().player.getMine().subItemCurrentCharacter (this.m.itemId, useCount);
	}
}
