/*
 * Queues the work for stepping onto a luck-raising area, tinted pale green. A character already in
 * the bad-luck condition gets a single-button dialog and the event is broken off. Otherwise an
 * optional server request is queued first. A separate list then raises luck, calls the callback,
 * plays the joy motion and a one-shot effect, and is handed to addCutInTasks. The cut-in number is
 * converted through getLuckUpValue at build time.
 */
using UnityEngine;

/// <summary>
/// エリア運アップイベントクラス.
/// </summary>
public class GameMainDungeonEventLuckUpArea : AbstractGameMainDungeonEventEffect
{
	/// <summary>
    /// コンストラクタ.
    /// </summary>
    public GameMainDungeonEventLuckUpArea( DungeonEventLuckUpArea eveData ) : base( eveData ){
    }

	/// <summary>
	/// エリアスタート時のエフェクト名.
	/// </summary>
	protected override string startEffName{ get{ return "ef_f_rack_point/ef_f_rack_S_loop"; } }

	/// <summary>
	/// エリアループエフェクト名.
	/// </summary>
	protected override string loopEffName{ get{ return "ef_f_rack_point/ef_f_rack_loop"; } }

	/// <summary>
	/// エリア実行時のエフェクト名.
	/// </summary>
	protected override string executeEffName{ get{ return "ef_f_rack_point/ef_f_rack_start"; } }

	/// <summary>
	/// OFF時のエフェクト名.
	/// </summary>
	protected override string disableEffName{ get{ return null; } }

	/// <summary>
	/// OFF時に非表示にするオブジェクト名.
	/// </summary>
	protected override string[] disableObjNames
	{ get{ return new string[]{ "ef_heal_cylinder00", "ef_heal_cylinder00_B", "PS_under", "PS_under_ring" }; } }	

	/// <summary>
	/// エフェクトの色.
	/// </summary>
	protected override Color effColor{ get{ return new Color( 0.8f, 1.0f, 0.651f); } }

	/// <summary>
	/// ダンジョンイベントエリアLUCKデータ.
	/// </summary>
	protected DungeonEventLuckUpArea luaData{ get{ return data as DungeonEventLuckUpArea; } }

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

		// 逆運状態なら終了.
		if( curChara.isCondition( AbstractUnit.CONDITION.BAD_LUCK ) ){
			// With BAD_LUCK set, only the OK dialog is queued and executeBreak ends the event. It
			// returns true without a request or a luck change.
			MasterLocaleDriver locMas = DataManager.getInstance().masterLocale;
			var dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.titleLabel = locMas.get( LocaleDef.DUNGEON.EVENT_LUCK_UP_AREA_CANCEL_TITLE ).msg;
			dialogParam.contentLabel = locMas.get( LocaleDef.DUNGEON.EVENT_LUCK_UP_AREA_CANCEL_DESCRIPTION ).msg;
			dialogParam.button.label = locMas.get( LocaleDef.COMMON.WINCMD_OK ).msg;
			tasks.Add( new GameMainWaitDialogTask( dialogParam ) );
			executeBreak();
			return true;
		}

		// The server request sits in tasks ahead of everything addCutInTasks adds.
		if( isNetworkRequest ){
    		var newApi = new NetworkApiDungeonEventLuckUpArea( point.data.data );
			tasks.Add( new NetworkApiTask( newApi ) );
		}
		
    	// This list holds the luck change, joy motion and effect, and is passed to addCutInTasks.
    	TaskSystem.Tasks addTasks = new TaskSystem.Tasks();
    	// 状態変化.
    	addTasks.Add( new Task(
    		() =>{
    			SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.BUFF );
    			// The luck increase is applied when this task runs, and executeObj is called after
    			// it.
    			pCtrl.chara.addLuck( luaData.luckUpVal, false, false );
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
			"ef_f_target_shot/ef_f_target_shot_rack",
			pCtrl.obj.transform,
			null,
			0.0f,
			effColor
		));

		// This value is computed now, while the tasks are built, and is captured by the cut-in
		// lambda. The cut-in therefore shows getLuckUpValue's result rather than luckUpVal itself.
		uint effectVal = pCtrl.chara.getLuckUpValue( luaData.luckUpVal );

    	// カットイン.
		addCutInTasks
		( 
    		tasks, 
    		scene, 
    		( cutIn ) => {
    			cutIn.setEventCut
    			( 
    				luaData.m, 
    				effColor,
    				effectVal.ToString()
    			);
			},
    		addTasks
		);

		// Both the refused path and the normal path return true.
		return true;
	}
}
