/*
 * Dungeon point that, when executed, gives the player an attribute weakness lasting attrData.turn
 * turns. addExecTasks builds one action sequence (damage animation tasks, a hit effect, a task
 * playing the sound and applying the weakness, then a one-second wait) and hands it to
 * addCutInTasks together with the cut-in text.
 */
using System;
using UnityEngine;

public class GameMainDungeonEventAttrWeak : AbstractGameMainDungeonEventEffect
{
	public GameMainDungeonEventAttrWeak ( DungeonEventAttrWeak eveData )
		: base( eveData )
	{
	}

	protected override string startEffName { get { return "ef_f_trap_point/ef_f_trap_under_devised_weak"; } }
	protected override string loopEffName { get { return "ef_f_trap_point/ef_f_trap_under_weak"; } }
	protected override string executeEffName { get { return "ef_f_trap_point/ef_f_trap_start"; } }
	protected override string disableEffName { get { return null; } }
	protected override string[] disableObjNames { get { return new string[]{ "ef_heal_cylinder00_A", "ef_heal_cylinder00_B", "PS_under", "PS_cloud" }; } }

	protected override Color effColor { get { return new Color( 150f / 255f, 0f / 255f, 255f / 255f ); } }

	// ------------------------------------------
	// protected

	protected DungeonEventAttrWeak attrData { get { return data as DungeonEventAttrWeak; } }

	protected override bool addExecTasks ( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, Action executeObj, bool isNetworkRequest )
	{
		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		Sys.assert( pCtrl != null, "player contraller is null." );

		TaskSystem.Tasks actTasks = new TaskSystem.Tasks();
		// The parameter is built while tasks are being assembled, so it holds attr and turn as
		// read now; it is applied only when the queued task runs.
		AbstractUnit.AttrParam attrParam = new AbstractUnit.AttrParam( attrData.attr, BattleAttr.TOLERANCE.WEAKNESS, attrData.turn );

		scene.unitCtrl.playerCtrl.addActTasks(
			actTasks,
			AbstractPlayerController.FLAGED_ANIM.DAMAGE
		);
		
		actTasks.Add( new OneShotEffectTask( PathDef.PACK_TYPE.OUTGAME, "ef_f_target_shot/ef_f_target_shot_e", pCtrl.obj.transform, null, 0f, effColor ) );
		
		actTasks.Add( new Task(
			() => {
				SoundManagerExtension.playSE( SingletonBaseWithGameObject< SoundManager >.getInstance(), SoundDef.SE_DUNGEON.DUNGEON_EVENT_TO_NEGATIVE );
				pCtrl.unit.addTurnContinueEffect( attrParam );
			}
		) );
		
		actTasks.Add( new WaitTimeTask( 1.0f ) );
		
		// turn is copied to a local so the cut-in callback shows the value read here; a turn of 3
		// becomes the text "3".
		uint turn = attrData.turn;

		addCutInTasks( tasks, scene, ( EventCutIn cutIn ) =>
		{
			cutIn.setEventCut( attrData.m, effColor, turn.ToString() );
		}, actTasks );

		return true;
	}
}
