/*
 * Builds the task sequence that runs when the player steps onto a healing area. The effect names,
 * the objects to hide and the green tint are supplied to the base event-effect class, and
 * addExecTasks queues the actual work. A diseased character gets a single-button dialog and the
 * event is broken off. Otherwise an optional server request is queued first. A separate list then
 * restores HP, plays the joy motion and a one-shot effect, and is handed to addCutInTasks.
 */
using UnityEngine;

/// <summary>
/// エリア回復イベントクラス.
/// </summary>
public class GameMainDungeonEventHealArea : AbstractGameMainDungeonEventEffect
{
	/// <summary>
    /// コンストラクタ.
    /// </summary>
    public GameMainDungeonEventHealArea( DungeonEventHealArea eveData ) : base( eveData ){
    }

	/// <summary>
	/// エリアスタート時のエフェクト名.
	/// </summary>
	protected override string startEffName{ get{ return "ef_f_heal_point/ef_f_heal_S_loop"; } }

	/// <summary>
	/// エリアループエフェクト名.
	/// </summary>
	protected override string loopEffName{ get{ return "ef_f_heal_point/ef_f_heal_loop"; } }

	/// <summary>
	/// エリア実行時のエフェクト名.
	/// </summary>
	protected override string executeEffName{ get{ return "ef_f_heal_point/ef_heal_start"; } }

	/// <summary>
	/// OFF時のエフェクト名.
	/// </summary>
	protected override string disableEffName{ get{ return null; } }

	/// <summary>
	/// OFF時に非表示にするオブジェクト名.
	/// </summary>
	protected override string[] disableObjNames
	{ get{ return new string[]{ "ef_heal_cylinder00", "ef_heal_cylinder00_B", "PS_under", "PS_under_ring", }; } }	

	/// <summary>
	/// エフェクトの色.
	/// </summary>
	protected override Color effColor{ get{ return new Color( 0.314f, 1.0f, 0.706f ); } }

	/// <summary>
	/// ダンジョンイベント回復エリアデータ.
	/// </summary>
	protected DungeonEventHealArea haData{ get{ return data as DungeonEventHealArea; } }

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
		PlayerCharacter curChara = pCtrl.chara;
		Sys.assert( pCtrl != null, "player contraller is null." );
		Sys.assert( curChara != null, "player current character is null.");

		// 病気状態なら終了.
		if( curChara.isCondition( AbstractUnit.CONDITION.DISEASE ) ){
			// When the character is diseased, the heal is refused. Only the OK dialog is queued,
			// executeBreak stops the event, and true is still returned, so no network request is
			// sent and HP does not change.
			MasterLocaleDriver locMas = DataManager.getInstance().masterLocale;
			var dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.titleLabel = locMas.get( LocaleDef.DUNGEON.EVENT_HEAL_AREA_CANCEL_TITLE ).msg;
			dialogParam.contentLabel = locMas.get( LocaleDef.DUNGEON.EVENT_HEAL_AREA_CANCEL_DESCRIPTION ).msg;
			dialogParam.button.label = locMas.get( LocaleDef.COMMON.WINCMD_OK ).msg;
			tasks.Add( new GameMainWaitDialogTask( dialogParam ) );
			executeBreak();
			return true;
		}

		// The server request goes into tasks before addCutInTasks adds anything, so it comes ahead
		// of the cut-in and the stat change.
		if( isNetworkRequest ){
    		var newApi = new NetworkApiDungeonEventHealArea( point.data.data );
			tasks.Add( new NetworkApiTask( newApi ) );
		}
		
    	// The HP change, joy motion and hit effect are collected here rather than in tasks, and
    	// this list is passed to addCutInTasks.
    	TaskSystem.Tasks addTasks = new TaskSystem.Tasks();
    	// 状態変化.
    	addTasks.Add( new Task(
    		() =>{
    			SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.BUFF );
				// The heal is applied only when this task runs, not while the list is built.
				// executeObj is called after the stat change.
				curChara.addHp( haData.healVal, false );
				executeObj();
    		}
    	));

    	// pl喜びモーション.
		pCtrl.addActTasks
		(
			addTasks,
			AbstractPlayerController.FLAGED_ANIM.JOY,
			0.0f
		);

    	// 状態変化エフェクト.
    	addTasks.Add( new OneShotEffectTask
		(
			PathDef.PACK_TYPE.EFFECT_3D_WORLD_UI,
			"ef_f_target_shot/ef_f_target_shot_heal",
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
    			// The cut-in shows the raw healVal, so a healVal of 30 displays "30". The luck-up
    			// area differs by converting its value first.
    			cutIn.setEventCut
    			( 
    				haData.m, 
    				effColor,
    				haData.healVal.ToString()
    			);
			},
    		addTasks
		);

		return true;
	}
}
