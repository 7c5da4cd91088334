/*
 * Queues the work for stepping onto a luck-reducing trap area, tinted yellow, with empty execute
 * and disable effect names. No condition is checked. When isNetworkRequest is true, the server
 * request is placed in tasks first. A separate list then lowers luck, calls the callback, plays
 * the damage motion and a one-shot effect, and is passed with tasks to addCutInTasks.
 */
using UnityEngine;

/// <summary>
/// エリア運ダウンイベントクラス.
/// </summary>
public class GameMainDungeonEventLuckDownArea : AbstractGameMainDungeonEventEffect
{
	/// <summary>
    /// コンストラクタ.
    /// </summary>
    public GameMainDungeonEventLuckDownArea( DungeonEventLuckDownArea eveData ) : base( eveData ){
    }

	/// <summary>
	/// エリアスタート時のエフェクト名.
	/// </summary>
	protected override string startEffName{ get{ return "ef_f_trap_point/ef_f_trap_under_devised_rack"; } }

	/// <summary>
	/// エリアループエフェクト名.
	/// </summary>
	protected override string loopEffName{ get{ return "ef_f_trap_point/ef_f_trap_under_rack"; } }

	/// <summary>
	/// エリア実行時のエフェクト名.
	/// </summary>
	protected override string executeEffName{ get{ return string.Empty; } }

	/// <summary>
	/// OFF時のエフェクト名.
	/// </summary>
	protected override string disableEffName{ get{ return string.Empty; } }

	/// <summary>
	/// OFF時に非表示にするオブジェクト名.
	/// </summary>
	protected override string[] disableObjNames
	{ get{ return new string[]{ "ef_heal_cylinder00", "ef_heal_cylinder00_B", "PS_under", "PS_under_ring" }; } }	

	/// <summary>
	/// エフェクトの色.
	/// </summary>
	protected override Color effColor{ get{ return Color.yellow; } }

	/// <summary>
	/// ダンジョンイベントエリアLUCKデータ.
	/// </summary>
	protected DungeonEventLuckDownArea ldaData{ get{ return data as DungeonEventLuckDownArea; } }

	/// <summary>
	///  追加実行タスクを取得.
	/// </summary>
	protected override bool addExecTasks
	(
		TaskSystem.Tasks tasks,
		GameMainScene scene,
		GameMainDungeonPoint point,
		System.Action executeObj,
		bool isNetworkRequest
	)
	{
		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		Sys.assert( pCtrl != null, "player contraller is null." );

		// The request is queued in tasks before the cut-in tasks, so it precedes the local luck
		// change.
		if( isNetworkRequest ){
    		var newApi = new NetworkApiDungeonEventLuckDownArea( point.data.data );
			tasks.Add( new NetworkApiTask( newApi ) );
		}
		
    	// This holds the stat change, motion and effect that addCutInTasks receives alongside
    	// tasks.
    	TaskSystem.Tasks addTasks = new TaskSystem.Tasks();
    	// 状態変化.
    	addTasks.Add( new Task(
    		() =>{
    			SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.NERF );
    			// Luck is lowered only when the task executes, and the caller's executeObj
    			// follows.
    			pCtrl.chara.subLuck( ldaData.luckDownVal );
				executeObj();
    		}
    	));

    	// pl悲しみモーション.
		pCtrl.addActTasks
		(
			addTasks,
			AbstractPlayerController.FLAGED_ANIM.DAMAGE,
			0.0f
		);

    	// 状態変化エフェクト.
    	addTasks.Add( new OneShotEffectTask
		(
			PathDef.PACK_TYPE.EFFECT_3D_WORLD_UI,
			"ef_f_target_shot/ef_f_target_shot_e",
			pCtrl.obj.transform,
			null,
			0.0f,
			effColor
		));

    	// カットイン.
		addCutInTasks
		( 
    		tasks, 
    		scene, 
    		( cutIn ) => {
    			// The cut-in shows luckDownVal unchanged, so a value of 5 displays "5".
    			cutIn.setEventCut
    			( 
    				ldaData.m, 
    				effColor,
    				ldaData.luckDownVal.ToString()
    			);
			},
    		addTasks
		);

		return true;
	}
}
