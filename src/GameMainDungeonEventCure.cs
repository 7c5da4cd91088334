/*
 * Dungeon point whose execution calls updateDebuffConditionByTurnAll with cureData.turn.
 * addExecTasks snapshots the player's conditions immediately, queues the cure API call for network
 * requests and builds the action sequence. It then uses the snapshot's debuffs to choose between a
 * cure cut-in and a dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//****************************************************
// べんり屋(デバフ回復)ダンジョンポイント本体
////****************************************************
public class GameMainDungeonEventCure : AbstractGameMainDungeonEventEffect
{
	public GameMainDungeonEventCure ( DungeonEventCure eveData )
		: base( eveData )
	{
	}

	protected override string startEffName { get { return "ef_f_cure_point/ef_f_cure_S_loop"; } }
	protected override string loopEffName { get { return "ef_f_cure_point/ef_f_cure_loop"; } }
	protected override string executeEffName { get { return "ef_f_cure_point/ef_f_cure_start"; } }
	protected override string disableEffName { get { return null; } }
	protected override string[] disableObjNames { get { return new string[]{ "ef_heal_cylinder00", "ef_heal_cylinder00_B", "PS_under", "PS_under_ring" }; } }

	protected override Color effColor { get { return new Color( 64f / 255f, 255f / 255f, 160f / 255f ); } }

	// ------------------------------------------
	// protected

	protected DungeonEventCure cureData { get { return data as DungeonEventCure; } }

	protected override bool addExecTasks ( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest )
	{
		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		Sys.assert( pCtrl != null, "player contraller is null." );

		// Unlike the buff point, the snapshot is taken now, while tasks are being built, so it
		// reflects the state before any queued task runs.
		pCtrl.chara.playerDungeon.setPlayerConditionSnapShot( pCtrl.chara );

		if ( isNetworkRequest == true ) {
			NetworkApiDungeonEventCure apiSendEventCure = new NetworkApiDungeonEventCure( point.data.data );
			tasks.Add( new NetworkApiTask( apiSendEventCure ) );
		}

		//--------------

		TaskSystem.Tasks actTasks = new TaskSystem.Tasks();
		
		actTasks.Add( new Task(
			() => {
				// executeObj is invoked only here, inside actTasks.
				pCtrl.updateDebuffConditionByTurnAll( cureData.turn );
				executeObj();
				SoundManagerExtension.playSE( SingletonBaseWithGameObject< SoundManager >.getInstance(), SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_POSITIVE );
			}
		) );
		
		pCtrl.addActTasks(
			actTasks,
			AbstractPlayerController.FLAGED_ANIM.JOY
		);
		
		// The hit effect is appended after the JOY action tasks and tinted with effColor.
		actTasks.Add( new OneShotEffectTask( PathDef.PACK_TYPE.OUTGAME, "ef_f_target_shot/ef_f_target_shot_bufu", pCtrl.obj.transform, null, 0f, effColor ) );
		
		//--------------
		
		PlayerDungeonPlay.ConditionSnapShot snapShot = pCtrl.chara.playerDungeon.getPlayerConditionSnapShot();

		List<AbstractUnit.AbstractTurnContinueEffectParam> cureBuffList = snapShot.getDebuffTurnContinueEffects();

		// 恐怖の場合だけ対象外にする
		AbstractUnit.ConditionParam cureCond = null;
		// Only the first FEAR condition found is removed; entries that are not conditions are
		// skipped.
		foreach ( AbstractUnit.AbstractTurnContinueEffectParam param in cureBuffList )
		{
			if( param.paramType != AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION )
			{
				continue;
			}

			AbstractUnit.ConditionParam conditionParam = param as AbstractUnit.ConditionParam;

			if( conditionParam.type != AbstractUnit.CONDITION.FEAR )
			{
				continue;
			}
			cureCond = conditionParam;
			break;
		}
		if( cureCond != null )
		{
			cureBuffList.Remove( cureCond );
		}


		// actTasks are handed only to addConditionCureCutInTasks; in the dialog branch they are
		// never added to tasks, so the cure call, executeObj and the sound don't run. A snapshot
		// whose only debuff is FEAR ends up empty here and shows the dialog.
		if (cureBuffList.Count > 0) {
			pCtrl.addConditionCureCutInTasks(tasks, cureBuffList, cureData.turn, effColor, actTasks);
		} else {
			MasterLocaleDriver ml = SingletonBase< DataManager >.getInstance().masterLocale;
			CommonDialogSingleButtonParam dialog = new CommonDialogSingleButtonParam();
			dialog.titleLabel = ml.get( LocaleDef.COMMON.RESULT_TITLE ).msg;
			dialog.contentLabel = ml.get( LocaleDef.DUNGEON.CURE_AILMENT_INVALID ).msg;
			dialog.button.label = ml.get( LocaleDef.COMMON.OK ).msg;

			tasks.Add( new GameMainWaitDialogTask( dialog ) );
		}

		return true;
	}
}
