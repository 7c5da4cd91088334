/*
 * Chest-unlock item: using it only reduces the current character's stock. addDirection queues the
 * ranker model load, then one task that hides the point's real-player units and creates the model
 * hidden at the target. That task also appends the reveal, the chest's Act_exOpen trigger, the
 * Act_use animation, fades, cleanup, camera return and reappearance, all in that single queue.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * 宝箱開錠アイテム.
 */
public class ItemTreasureUnlock : AbstractItem {
	public ItemTreasureUnlock( MasterItem m ) : base( m ) {}

	/*
	 * アイテムページで使用する攻略ランカーのID.
	 */
	public override uint exRankerId {
		get { return 4; }
	}

	public override bool addDirection( ITaskHolder tasks, GameMainScene scene, Transform target ) {
		// Zero would mean no ranker; this class returns 4, so the presentation is always queued
		// and true returned.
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
				GameMainSceneUtils.setCameraTargetPlayer( scene, exRankerModel.data.fieldCameraDist);
			}));
			taskQ.add( scene.cameraCtrl.createWaitCameraFixTask() );

			PlayerCharacter pc = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
			List<ISceneUnit> exCharacters = scene.unitCtrl.realCtrl.getUnits( pc.dungeon.pointId );
			// The explicit foreach type casts each ISceneUnit; null entries pass the cast and are
			// skipped.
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
			exRankerModel.obj.SetLayerRecursively(Layer.ALL_3D);
			// アニメーション設定.
			exRankerModel.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			exRankerModel.anim.applyRootMotion = false;
			// 影の生成.
			exRankerModel.obj.SetActive( false );
			Transform shadowTf = exRankerModel.obj.transform.FindRecursively( shadowAttachObjName );
			// The model stays inactive until the step after the 0.5 s wait; a missing attach
			// object leaves shadowId at 0, which is still passed to removeShadow.
			uint shadowId = (shadowTf != null) ? scene.shadowCtrl.addShadow( exRankerModel.obj, shadowTf.gameObject, 90.0f ) : 0;

			//----------------------------------------
			// 宝箱のアニメーションの設定.
			//----------------------------------------
			//アニメーション終了判定.
			PlayAnimTask.EndJudge endJudge = (float elapsedTime)=> {
				// The state name is checked as well, so a previous state that has already
				// finished playing does not end the task at once.
				AnimatorStateInfo stateInfo = exRankerModel.anim.GetCurrentAnimatorStateInfo( 0 );
				return stateInfo.IsName( "Base Layer.use" ) && stateInfo.normalizedTime >= 1.0f;
			};
			// The chest Animator comes from target itself, while the model hangs under
			// target.parent, so target needs both an Animator and a parent.
			Animator treasureAnim = target.gameObject.GetComponent<Animator>();
			Sys.assert( treasureAnim != null, "anim is not found." );

			//----------------------------------------
			// キャンディの投げアニメーション再生 → 開ける.
			//----------------------------------------
			taskQ.add( new WaitTimeTask( 0.5f ) );
			taskQ.add( new Task( ()=>{
				exRankerModel.obj.SetActive( true );
			} ) );
			taskQ.add( new Task( ()=>{
				// The chest trigger fires right after the model becomes visible and before the
				// ranker's Act_use task starts.
				treasureAnim.SetTrigger( "Act_exOpen" );
			} ) );
			taskQ.add( new PlayAnimTask( exRankerModel.anim, "Act_use", endJudge ) );
			taskQ.add( new GameMainFadeAlphaTask( exRankerModel, 0.0f, 1.0f, 0.5f ) );

			//----------------------------------------
			// タスク.
			//----------------------------------------
			// 影削除.
			taskQ.add( new Task( ()=>{
				scene.shadowCtrl.removeShadow( shadowId );
			}));
			// フェードアウトして削除.
			taskQ.add( new GameMainFadeAlphaTask( exRankerModel, 1.0f, 0.0f, 1.0f ) );
			taskQ.add( new Task( exRankerModel.destroy ) );
			// The camera return is queued after the model is destroyed, with the same
			// fieldCameraDist used when the presentation began.
			taskQ.add( new Task( ()=>{
				// カメラ位置を戻す.
				GameMainSceneUtils.followCameraPlayer( scene, exRankerModel.data.fieldCameraDist);
			}));

			// プレイヤー戦闘開始.
			GameMainDungeonPoint point = scene.dungeonCtrl.getPoint( pc.dungeon.pointId );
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

	/// <summary>
	/// Only the stock is reduced; the data argument is not read.
	/// </summary>
	override protected void useItem( AbstractData data, uint useCount, bool playingSe ) {
		//宝箱解放アイテムは現状フレンド用には表示されないが、もしも汎用処理だとしても他プレイヤーのアイテムは使用できないので注意
		DataManager.getInstance().player.getMine().subItemCurrentCharacter( m.itemId, useCount );
	}
}
