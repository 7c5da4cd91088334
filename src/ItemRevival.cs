/*
 * Revival item: using it clears a unit's debuffs, sets its HP from the heal value and takes the
 * used count from the current character's stock. addDirection builds the field presentation in one
 * TaskQueue. The ranker model load tasks go first, then a single task whose body reads the loaded
 * model through a captured local. That body appends camera, vanish, player turn, ranker animation,
 * cleanup and reappear steps to the same queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemRevival : ItemHealHp {
	/// <summary>
	/// Turn direction for the player: position plus this vector minus position is always (1,0,1),
	/// so LookRotation gives a 45-degree yaw between +X and +Z wherever the player stands.
	/// </summary>
	private readonly Vector3 PLAYER_DIC_VEC = new Vector3(1.0f, 0.0f, 1.0f);
    //===================================
    // public
    //===================================
    public ItemRevival( MasterItem m ) : base( m ) {}

	/*
	 * アイテムページで使用する攻略ランカーのID.
	 */
	public override uint exRankerId {
		get { return 2; }
	}

	public override bool addDirection( ITaskHolder tasks, GameMainScene scene, Transform target ) {
		// A zero ID means there is no ranker to show, so nothing is queued and false is returned;
		// this class returns 2.
		if( exRankerId == 0 ) {
			return false;
		}

		//----------------------------------------
		// 攻略ランカーのモデルを生成.
		//----------------------------------------
		ExRankerModel exRankerModel = null;
		TaskQueue taskQ = new TaskQueue();
		ExRankerModelUtils.addLoadModelTasks( taskQ, exRankerId, (ExRankerModel model)=>{
			exRankerModel = model;
		});

		//----------------------------------------
		// タスク.
		//----------------------------------------
		taskQ.add( new Task( ()=>{
			// カメラ位置を変更.
			taskQ.add( new Task( ()=>{
				GameMainSceneUtils.setCameraTargetPlayer( scene, (float)exRankerModel.data.fieldCameraDist );
			}));
			// Steps added here are appended to the very queue this body belongs to, while plain
			// statements below, such as model creation, run immediately inside this body.
			taskQ.add( scene.cameraCtrl.createWaitCameraFixTask() );

			PlayerCharacter pc = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
			List<ISceneUnit> exCharacters = scene.unitCtrl.realCtrl.getUnits( pc.dungeon.pointId );
			// foreach with an explicit type casts each ISceneUnit, so a unit of another type
			// throws InvalidCastException; null entries pass the cast and are skipped.
			foreach( GameMainRealPlayerUnit exCharacter in exCharacters ) {
				if( exCharacter == null ) {
					continue;
				}
				exCharacter.addVanishTasks( taskQ );
			}

			//----------------------------------------
			// 攻略ランカーのモデルを生成.
			//----------------------------------------
			exRankerModel.createModel( target.parent.transform );
			exRankerModel.obj.transform.localPosition = target.localPosition;
			exRankerModel.obj.SetLayerRecursively( Layer.ALL_3D );
			// アニメーション設定.
			exRankerModel.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			exRankerModel.anim.applyRootMotion = false;
			// 影の生成.
			exRankerModel.obj.SetActive( false );
			Transform shadowTf = exRankerModel.obj.transform.FindRecursively( shadowAttachObjName );
			// shadowId stays 0 when no child named shadowAttachObjName exists, and that 0 is still
			// passed to removeShadow later.
			uint shadowId = (shadowTf != null) ? scene.shadowCtrl.addShadow( exRankerModel.obj, shadowTf.gameObject, 90.0f ) : 0;

			//----------------------------------------
			// プレイヤーのアニメーション単体再生.
			//----------------------------------------
			Animator playerAnim = scene.unitCtrl.playerCtrl.model.anim;
			Sys.assert( playerAnim != null, "anim is not found." );

			//------------------------------
			// ボスがいたら、プレイヤーが攻撃された時の挙動をする.
			//------------------------------
			bool hasBossEliminator = false;
			Dictionary<uint,GameMainEliminatorUnit> eliminators = scene.unitCtrl.eliCtrl.getAllEliminators();
			foreach( GameMainEliminatorUnit eliminator in eliminators.Values ) {
				// One nearby eliminator is enough to choose the blow branch, so the loop stops at
				// the first match.
				if( !eliminator.isNearPlayerCharacter() ) {
					continue;
				}
				hasBossEliminator = true;
				break;
			}

			taskQ.add( new WaitTimeTask( 0.5f ) );

			//------------------------------
			// フェードアウト → 方向転換 → フェードインするタスク.
			//------------------------------
			TaskQueue fadeQ = new TaskQueue();
			TaskQueue reviveQ = new TaskQueue();
			{
				TaskSystem.Tasks tasks2 = new TaskSystem.Tasks();
				scene.unitCtrl.playerCtrl.addActTasks( tasks2, AbstractPlayerController.FLAGED_ANIM.REVIVAL, 0.0f );
				fadeQ.add( tasks2 );
				fadeQ.add( new GameMainFadeAlphaTask( scene.unitCtrl.playerCtrl.model, 1.0f, 0.0f, 0.2f ) );
				fadeQ.add( new Task( ()=>{
					// プレイヤーの向きを変更.
					Vector3 lookAt = scene.unitCtrl.playerCtrl.obj.transform.position + PLAYER_DIC_VEC;
					Vector3 lookAtVect = lookAt - scene.unitCtrl.playerCtrl.obj.transform.position;
					Quaternion rot = Quaternion.LookRotation( lookAtVect );
					scene.unitCtrl.playerCtrl.obj.transform.rotation = rot;
				} ) );
				fadeQ.add( new GameMainFadeAlphaTask( scene.unitCtrl.playerCtrl.model, 0.0f, 1.0f, 0.2f ) );
			}

			// ダンジョン退場をしてから復活演出.
			reviveQ.add( new Task( ()=>{
				exRankerModel.obj.SetActive( true );
			}));

			// With an eliminator near, the ranker's Act_useBlow animation and a timeline share one
			// TaskSystem: after 5.5 s the camera moves to FAR, and after 1.0 s more all
			// eliminators get blow tasks, 6.5 s in total.
			if( hasBossEliminator ) {
				TaskQueue mainActQ = new TaskQueue();
				TaskQueue bossActQ = new TaskQueue();
				mainActQ.add( new PlayAnimTask( exRankerModel.anim, "Act_useBlow",
					(float elapsedTime)=>{
						AnimatorStateInfo stateInfo = exRankerModel.anim.GetCurrentAnimatorStateInfo( 0 );
						if( !stateInfo.IsName( "Base Layer.use_blow" ) ) {
							return false;
						}
						// Ends once the layer-0 state is use_blow, the Act_useBlow bool is false
						// again and normalizedTime has reached 1.0, one full play. The state check
						// keeps an earlier, already finished state from ending the task.
						return !exRankerModel.anim.GetBool( "Act_useBlow" ) && stateInfo.normalizedTime >= 1.0f;
					} ));
				bossActQ.add( new WaitTimeTask( 5.5f ) );
				bossActQ.add( new Task( ()=>{
					// カメラ位置を広く.
					GameMainSceneUtils.setCameraTargetPlayer( scene, GameMainCamera.CAMERA_DISTANCE_TYPE.FAR );
				} ) );
				bossActQ.add( new WaitTimeTask( 1.0f ) );
				TaskSystem.Tasks eliminatorTasks = new TaskSystem.Tasks();
				scene.unitCtrl.eliCtrl.addBlowAllEliminatorsTasks( eliminatorTasks );
				bossActQ.add( eliminatorTasks );
				TaskSystem actSys = new TaskSystem();
				actSys.add( mainActQ );
				actSys.add( bossActQ );
				
				reviveQ.add( actSys );
			} else {
				reviveQ.add( new PlayAnimTask( exRankerModel.anim, "Act_useNormal",
					(float elapsedTime)=>{
						AnimatorStateInfo stateInfo = exRankerModel.anim.GetCurrentAnimatorStateInfo( 0 );
						if( !stateInfo.IsName( "Base Layer.use_normal" ) ) {
							return false;
						}
						return !exRankerModel.anim.GetBool( "Act_useNormal" ) && stateInfo.normalizedTime >= 1.0f;
					} ));
			}
			// 影削除.
			reviveQ.add( new Task( ()=>{
				scene.shadowCtrl.removeShadow( shadowId );
			}));
			// フェードアウトして削除.
			reviveQ.add( new GameMainFadeAlphaTask( exRankerModel, 1.0f, 0.0f, 1.0f ) );
			reviveQ.add( new Task( exRankerModel.destroy ) );

			//------------------------------
			// タスクを追加.
			//------------------------------
			TaskSystem sys = new TaskSystem();
			// fadeQ and reviveQ are grouped in one TaskSystem that enters taskQ as a single step,
			// so the look-at and later steps are queued behind both.
			sys.add( fadeQ );
			sys.add( reviveQ );
			taskQ.add( sys );

			//====================
			// プレイヤーの方向変更.
			//====================	
			scene.unitCtrl.playerCtrl.addLookAtTasks( taskQ, scene.cameraCtrl.camera.transform.position );

			// プレイヤー戦闘開始.
			GameMainDungeonPoint point = scene.dungeonCtrl.getPoint( pc.dungeon.pointId );
			// The preceding look-at step received the camera position as read when this body ran,
			// as a Vector3 copy, so later camera moves do not change its target.
			taskQ.add( new Task( point.updateRealPlayerProd ) );

			//====================
			// 攻略ランカーが表示されて出現演出させる.
			//====================
			foreach( GameMainRealPlayerUnit exCharacter in exCharacters ) {
				if( exCharacter == null ) {
					continue;
				}
				exCharacter.addAppearTasks( taskQ );
			}
		}, null, null));


		tasks.add( new ITask[]{
			taskQ,
		});
		return true;
	}

	//===================================
	// protected
	//===================================
	override protected void useItem( AbstractData data, uint useCount, bool playingSe ) {
		AbstractUnit unit = data as AbstractUnit;
		Sys.assert( unit != null, "data is cannot cast to AbstractUnit." );
		unit.removeAllDebuffs();
		// Debuffs are cleared first, then HP is set to getHealHpValue for useCount items, and only
		// then is the stock reduced by useCount.
		unit.setHp( getHealHpValue( unit, useCount ) );
		DataManager.getInstance().player.getMine().subItemCurrentCharacter( m.itemId, useCount );
	}
}
