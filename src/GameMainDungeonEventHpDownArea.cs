using UnityEngine;

/// <summary>
/// エリアHPダウンイベントクラス.
/// </summary>
public class GameMainDungeonEventHpDownArea : AbstractGameMainDungeonEventEffect
{
	/// <summary>
    /// コンストラクタ.
    /// </summary>
    public GameMainDungeonEventHpDownArea( DungeonEventHpDownArea eveData ) : base( eveData ){
    }

	/// <summary>
	/// エリアスタート時のエフェクト名.
	/// </summary>
	protected override string startEffName{ get{ return "ef_f_trap_point/ef_f_trap_under_devised_HP"; } }

	/// <summary>
	/// エリアループエフェクト名.
	/// </summary>
	protected override string loopEffName{ get{ return "ef_f_trap_point/ef_f_trap_under_HP"; } }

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
	{ get{ return new string[]{ "ef_heal_cylinder00_A", "ef_heal_cylinder00_B", "PS_under", "PS_cloud" }; } }	

	/// <summary>
	/// エフェクトの色.
	/// </summary>
	protected override Color effColor{ get{ return Color.red; } }

	/// <summary>
	/// ダンジョンイベントエリアHPデータ.
	/// </summary>
	protected DungeonEventHpDownArea ldaData{ get{ return data as DungeonEventHpDownArea; } }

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
		// Queues the work for stepping onto an HP-reducing trap area, tinted red, with empty
		// execute and disable effect names. There is no condition check, and no network request is
		// ever added because isNetworkRequest is not read. A separate list subtracts HP and calls
		// the callback, then plays a damage or death motion and a one-shot effect, and is handed
		// with tasks to addCutInTasks.
		GameMainPlayer pCtrl = scene.unitCtrl.playerCtrl;
		Sys.assert( pCtrl != null, "player contraller is null." );

    	TaskSystem.Tasks addTasks = new TaskSystem.Tasks();
    	// 状態変化.
    	addTasks.Add( new Task(
    		() =>{
    			SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.NERF );
    			// The subtraction happens when this task runs. subHpVal is read from the event
    			// data at that time.
    			pCtrl.chara.subHp( ldaData.subHpVal );
				executeObj();
    		}
    	));

    	// pl悲しみモーション.
		if( pCtrl.chara.hp > ldaData.subHpVal ){
			pCtrl.addActTasks
			(
				addTasks,
				AbstractPlayerController.FLAGED_ANIM.DAMAGE,
				0.0f
			);
		}else{
			pCtrl.addActTasks
			(
				addTasks,
				AbstractPlayerController.FLAGED_ANIM.DEATH,
				0.0f
			);
		}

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
    			// The cut-in text is subHpVal itself, for example "20".
    			cutIn.setEventCut
    			( 
    				ldaData.m, 
    				effColor,
    				ldaData.subHpVal.ToString()
    			);
			},
    		addTasks
		);

		return true;
	}
}
