/*
 * Runs the data-driven tutorial steps. The public execTutorial reads the player's next tutorial id
 * and walks the master tutorial chain. It runs each entry whose timing matches and moves on to the
 * next id while entries succeed. Each entry's action either acts at once (button flags, screen
 * masks, hand cards) or builds a TaskSystem.Tasks list, which goes to the per-call AddTaskCb or
 * else to the one stored by init. Button waits show a cut-out mask, force one button clickable and
 * load a pointer icon; they poll _isSetEndWaitButton, which setEndWaitButton raises, and
 * endWaitButton tears everything down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewTutorialManager : SingletonBaseWithGameObject<NewTutorialManager> {
	/// <summary>
	/// Receives a finished task list to run. Actions that need one return false when neither the
	/// per-call callback nor the init-time callback is set.
	/// </summary>
	public delegate void AddTaskCb( TaskSystem.Tasks tasks );

	/// <summary>
	/// Degrees the model is turned about the world up axis around its own position after it is
	/// placed.
	/// </summary>
	private const float EX_RANKER_ROT = 135f;
	private const string SELECTION_ICON_NAME = "CommonSelectionTargetIcon";
	/// <summary>
	/// Indexed by the dungeon point's model type cast to int in getExRankerModelOffset, so only
	/// types 0 to 2 have an entry. The chosen offset is added to the point position.
	/// </summary>
	private static readonly Vector3[] EX_RANKER_POS_OFFSETS = new Vector3[] {
		new Vector3( -50f, 0f, 50f ),
		new Vector3( -150f, 0f, 150f ),
		new Vector3( -150f, 0f, 150f ) };
	/// <summary>
	/// Raises the close-up camera target above the model's placement position.
	/// </summary>
	private static readonly Vector3 EXRANKER_CAMERA_TARGET_OFFSET = new Vector3( 0, 70, 0 );

	private AbstractSceneRoot _scene;
	private AddTaskCb _addTaskCb;
	/// <summary>
	/// Used only by the WAIT_BUTTON_CLICK action. It is executed from Update and once right after
	/// that action enqueues.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();
	private TutorialMessageWindowParam.NotificationSpeakerExRanker _notificationSpeakerExRanker;
	private TutorialMessageWindowParam.SetTargetPointIcon _setTargetPointIcon;
	/// <summary>
	/// Set by the appear action's load callback and used by the appear tasks and later by the
	/// vanish tasks, so vanish depends on an earlier appear.
	/// </summary>
	private ExRankerModel _exRankerModel;
	private uint _shadowId;
	private IHandle _animHdl;
	/// <summary>
	/// Mask shown by DISP_SCREEN_MASK and kept until END_DISP_SCREEN_MASK. A non-null value means a
	/// mask is showing.
	/// </summary>
	private ScreenMask _screenMask;
	/// <summary>
	/// Reset at the start and end of each button wait. The wait's poll delegate reports SUCCEED
	/// once it is true.
	/// </summary>
	private bool _isSetEndWaitButton;

	/// <summary>
	/// The icon and speaker delegates are copied into every message window param. Releasing button
	/// control here clears any forced button or global click block left in place.
	/// </summary>
	public void init( GameSceneRoot scene, AddTaskCb addTaskCb, TutorialMessageWindowParam.SetTargetPointIcon setTargetPointIcon = null, TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = null ) {
		_scene = scene;
		_addTaskCb = addTaskCb;
		_notificationSpeakerExRanker = notificationSpeakerExRanker;
		_setTargetPointIcon = setTargetPointIcon;

		releaseButtonControl();
	}
	/// <summary>
	/// Returns true when there is no player yet or the tutorial is already over. Otherwise it
	/// returns the result of running the chain from nextTutorialId.
	/// </summary>
	public bool execTutorial( NewTutorialDef.TIMING timing, AddTaskCb addTaskCb = null ) {
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		Player player = dataMng.player.getMine();
		if ( player == null ) {
			//制作用の都合上、プレイヤー登録前はチュートリアルをしない
			return true;
		}
		var state = player.playerTutorialState;
		if ( state.isTutorialEnd ) {
			//既にチュートリアルは終わっている
			return true;
		}

		return execTutorial( timing, state.nextTutorialId, addTaskCb );
	}

	/// <summary>
	/// Yields 0 when val does not parse as an unsigned integer, e.g. "-1" or "abc".
	/// </summary>
	public uint tryParseToUint( string val, string failedMsg ) {
		uint iVal = 0;
		uint.TryParse( val, out iVal );
		return iVal;
	}

	/// <summary>
	/// Invariant culture makes "1.5" parse the same on every device locale, and AllowThousands lets
	/// "1,000.5" give 1000.5. Unparseable text gives 0.
	/// </summary>
	public float tryParseToFloat( string val, string failedMsg ) {
		float iVal = 0.0f;
		float.TryParse( val, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out iVal );
		return iVal;
	}

	/// <summary>
	/// Undoes both input restrictions the tutorial uses: the single forced-clickable button and the
	/// global onClick switch.
	/// </summary>
	public void releaseButtonControl(){
		UIButtonCustom.clearForceClickableButton();
		UIButtonCustom.validAllOnClick = true;
	}

	/// <summary>
	/// Raises the flag the button-wait tasks poll, so their next poll succeeds and their cleanup
	/// delegate runs.
	/// </summary>
	public void setEndWaitButton() {
		this._isSetEndWaitButton = true;
	}

	void Update() {
		this._taskQ.execute();
	}

	/// <summary>
	/// Walks the chain recursively. Example: ids 10 -&gt; 11 -&gt; 0. Entry 10 matches the timing
	/// and succeeds, so entry 11 is tried. If 11 has another timing and is skippable, id 0 is tried
	/// and returns false. The value returned is only entry 10's result; later results are
	/// discarded.
	/// </summary>
	private bool execTutorial( NewTutorialDef.TIMING timing, uint tutorialId, AddTaskCb addTaskCb = null ) {
		if ( tutorialId == 0 ) {
			//これ以上のチュートリアルはない
			return false;
		}

		DataManager dataMng = SingletonBase<DataManager>.getInstance();

		uint nextId = dataMng.masterTutorial.getNextTutorialId( tutorialId );
		//次のチュートリアルを取得
		MasterTutorial master = dataMng.masterTutorial.getData( tutorialId );
		// An entry for another timing stops the chain here, unless it is enableSkip and a next id
		// exists, in which case the next entry is tried. Either way this call reports false.
		if ( timing != master.timing ) {
			//指定のタイミングじゃない
			if ( master.enableSkip && nextId != 0 ) {
				execTutorial( timing, nextId, addTaskCb );
			}
			return false;
		}

		// A false result stops the chain, so later entries wait for a later call.
		bool isExec = execTutorial( master, addTaskCb );
		if ( isExec ) {
			//次のチュートリアルを呼び出す
			execTutorial( timing, nextId, addTaskCb );
		}

		return isExec;
	}

	private bool execTutorial( MasterTutorial master, AddTaskCb addTaskCb = null ) {
		bool result = false;
		// The per-call callback takes precedence over the one stored by init.
		var actAddTaskCb = (addTaskCb != null) ?addTaskCb :_addTaskCb;

		//チュートリアルアクション実行
		switch ( master.action ) {
			case NewTutorialDef.ACTION.NONE:
				// 何もしない
				result = true;
				break;
			case NewTutorialDef.ACTION.M_MESSAGE_WINDOW:
				// メッセージウィンドウ
				result = execMessageAction( master, actAddTaskCb );
				break;
			case NewTutorialDef.ACTION.CAMERA_MOVE:
				// カメラ移動
				result = execCameraMoveAction( master, actAddTaskCb );
				break;
			case NewTutorialDef.ACTION.ADD_HAND_CARD:
				// 前嬢を追加
				result = execAddHandCardAction( master );
				break;
			case NewTutorialDef.ACTION.WAIT_BUTTON_CLICK:
				// ボタンが押されるまで待つ
				result = execWaitButtonClickAction( master );
				break;
			case NewTutorialDef.ACTION.WAIT_BUTTON_CLICK_TO_MESSAGE:
				// ボタンが押されるまで待つ
				result = execWaitButtonClickTaskAction( master, actAddTaskCb );
				break;
			case NewTutorialDef.ACTION.EX_RANKER_APPEAR:
				// EXRANKERの登場
				result = execExRankerAppearAction( master, actAddTaskCb );
				break;
			case NewTutorialDef.ACTION.EX_RANKER_VANISH:
				// EXRANKERの退場
				result = execExRankerVanishAction( master, actAddTaskCb );
				break;
			case NewTutorialDef.ACTION.ALL_CARD_IN_DECK:
				// バトルに持ち込める前嬢が全てデッキに格納されているか
				result = execCheckAllCardInDeckAction( master, actAddTaskCb );
				break;
			case NewTutorialDef.ACTION.SET_FORMATION_CARD_TO_HAND_CARD:
				//待機中のフォーメーションのうち、トレーニング対象の前嬢を手札に配置する
				result = execSetFormationCardToHandCard( master );
				break;
			case NewTutorialDef.ACTION.DISP_SCREEN_MASK:
				//画面遮蔽を表示
				result = execDispScreenMaskAction();
				break;
			case NewTutorialDef.ACTION.END_DISP_SCREEN_MASK:
				//画面遮蔽を消す
				result = execEndDispScreenMaskAction();
				break;
			case NewTutorialDef.ACTION.SET_VALID_ALL_ONCLICK:
				//OnClickのすべて無効設定
				result = execSetValidAllOnClick( false );
				break;
			case NewTutorialDef.ACTION.UNSET_VALID_ALL_ONCLICK:
				//OnClickのすべて無効設定を解除
				result = execSetValidAllOnClick( true );
				break;
			case NewTutorialDef.ACTION.SET_ENABLE_BUTTON:
				//ボタンの有効
				result = execSetButtonEnebleAction( master, true );
				break;
			case NewTutorialDef.ACTION.SET_DISABLE_BUTTON:
				//ボタンの無効
				result = execSetButtonEnebleAction( master, false );
				break;
			default:
				//対応なし
				Sys.assert( false, "Unknown tutorial action. action = " + master.action );
				break;
		}

		//スルーガイド以外は実行したら完了
		if ( result && !master.enableSkip ) {
			// Only non-skippable entries that returned true are marked complete. A false result or
			// an enableSkip entry records nothing.
			Player player = SingletonBase<DataManager>.getInstance().player.getMine();
			player.playerTutorialState.complete( master.id );
		}

		return result;
	}

	/// <summary>
	/// actValues[0] holds the message pack id. Returns false without adding tasks when there is no
	/// callback or the id does not parse.
	/// </summary>
	private bool execMessageAction( MasterTutorial master, AddTaskCb addTaskCb ) {
		if ( addTaskCb == null ) {
			return false;
		}

		var tasks = new TaskSystem.Tasks();
		uint tutorialId = 0;
		if ( !uint.TryParse( master.actValues[0], out tutorialId ) ) {
			//文字列→数値変換失敗
			return false;
		}

		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		MasterTutorialMessagePack pack = dataMng.masterTutorialMessage.getTutorialMessagePack( tutorialId );

		//メッセージウィンドウ表示
		var param = new TutorialMessageWindowParam( pack );
		param.notificationSpeakerExRanker = _notificationSpeakerExRanker;
		param.setTargetPointIcon = _setTargetPointIcon;

		// Shown at once, when the action runs rather than when its tasks run. It is removed by the
		// task queued after the dialog task.
		var mask = SingletonBaseWithGameObject<OverlayManager>.getInstance().dispScreenMask( ScreenMaskDef.ID.TUTORIAL, AbstractScreenMask.ALPHA_TYPE.PALE, null, true );

		tasks.Add( new GameMainWaitDialogTask( param ) );
		tasks.Add(
			new Task(
				() => {
					SingletonBaseWithGameObject<OverlayManager>.getInstance().endDispScreenMask( mask );
				} ) );

		addTaskCb( tasks );

		return true;
	}

	/// <summary>
	/// actValues[0] is a point tag on the player's current floor, and the first point with that tag
	/// is used. The tasks show the dungeon icons, start a lerped camera move, then wait until the
	/// camera settles.
	/// </summary>
	private bool execCameraMoveAction( MasterTutorial master, AddTaskCb addTaskCb ) {
		if ( addTaskCb == null ) {
			return false;
		}
		var gmScene = _scene as GameMainScene;
		if ( gmScene == null ) {
			//移動できないシーンだった
			return false;
		}

		var tasks = new TaskSystem.Tasks();
		DungeonPlay dungeon = gmScene.unitCtrl.playerCtrl.chara.dungeon;
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		DungeonFloor floor = dataMng.dungeon.getFloor( dungeon.dungeonId, dungeon.floorId );
		List<DungeonPoint> points = floor.getPointsByTag( master.actValues[0] );
		// No point carries the tag, so the entry fails and the chain stops.
		if ( points.Count <= 0 ) {
			return false;
		}
		DungeonPoint data = points.First();
		GameMainDungeonPoint point = gmScene.dungeonCtrl.getPoint( data.pointId );

		tasks.Add(
			new Task(
				delegate () {
					//ダンジョンのアイコン表示
					gmScene.dungeonCtrl.dispAllDungeonIcons();
				} ) );
		tasks.Add(
			new Task(
				delegate () {
					//カメラを対象の位置に移動する
					gmScene.cameraCtrl.setTarget(
						point.data.data.pos,
						GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE,
						AbstractCameraController.Target.TYPE.LERP );
				} ) );
		tasks.Add( gmScene.cameraCtrl.createWaitCameraFixTask() );

		addTaskCb( tasks );
		return true;
	}

	/// <summary>
	/// Uses the internal queue instead of the callback. It refuses while that queue still holds
	/// tasks, so only one such wait is queued at a time. The button is looked up now by the
	/// actValues[0] tag.
	/// </summary>
	private bool execWaitButtonClickAction( MasterTutorial master ) {
		//タスクが実行中なら何もしない
		if ( !this._taskQ.isEmpty ) {
			return false;
		}

		UIButtonCustom targetButtom = SingletonBaseWithGameObject<UIButtonTagManager>.getInstance().getButton( master.actValues[0] );
		if ( targetButtom == null ) {
			return false;
		}

		var tasks = new TaskSystem.Tasks();
		IHandle hdl = null;
		var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		CutOutScreenMask mask = null;
		CommonSelectionTargetIcon icon = null;

		tasks.Add(
			new Task(
				delegate() {
					// Cleared at start so a flag raised before this wait began does not end it at
					// once.
					this._isSetEndWaitButton = false;
					BoxCollider collider = targetButtom.GetComponent<BoxCollider>();
					// Without a collider no mask, icon or forced button is set, but the task still
					// waits for the flag.
					if ( collider == null ) {
						return;
					}

					// The icon is created only if the wait has not ended and mask is already
					// assigned. Mask is assigned below, after loadAsync returns, so this holds
					// only when the load finishes after this delegate completes.
					hdl = rm.loadAsync<GameObject>( PathDef.PACK_TYPE.PRELOAD, SELECTION_ICON_NAME, ( obj ) => {
						if(this._isSetEndWaitButton) {
							return;
						}
						if(mask == null) {
							return;
						}
						GameObject inst = UnityEngine.Object.Instantiate( obj ) as GameObject;
						icon = inst.GetComponent<CommonSelectionTargetIcon>();

						targetIconInitDisp( master, icon, mask.transform, collider );
					} );

					//ほかのボタンをクリック無効にして、ターゲットボタンのを有効にする
					UIButtonCustom.setForceClickableButton( targetButtom );

					//遮蔽表示
					mask = om.dispCutOutScreenMask();
					mask.targetCollider = collider;
				},
				delegate() {
					if(this._isSetEndWaitButton) {
						return TaskSystem.RESULT.SUCCEED;
					}
					return TaskSystem.RESULT.NONE;
				},
				delegate() {
					endWaitButton(mask, icon, hdl);
				} ) );

		this.addTutorialTasks( tasks );
		// Runs the queue once right away instead of waiting for the next Update.
		this._taskQ.execute();
		return true;
	}

	/// <summary>
	/// Same wait as execWaitButtonClickAction, but the button is looked up when the task starts and
	/// the tasks go to the callback, with no busy check against the internal queue.
	/// </summary>
	private bool execWaitButtonClickTaskAction( MasterTutorial master, AddTaskCb addTaskCb ) {
		if ( addTaskCb == null ) {
			return false;
		}

		var tasks = new TaskSystem.Tasks();
		IHandle hdl = null;
		var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		CutOutScreenMask mask = null;
		CommonSelectionTargetIcon icon = null;

		tasks.Add(
			new Task(
				delegate() {
					this._isSetEndWaitButton = false;
					UIButtonCustom targetButtom = SingletonBaseWithGameObject<UIButtonTagManager>.getInstance().getButton( master.actValues[0] );
					if ( targetButtom == null ) {
						return;
					}
					BoxCollider collider = targetButtom.GetComponent<BoxCollider>();
					if ( collider == null ) {
						return;
					}

					hdl = rm.loadAsync<GameObject>( PathDef.PACK_TYPE.PRELOAD, SELECTION_ICON_NAME, ( obj ) => {
						if(this._isSetEndWaitButton) {
							return;
						}
						if(mask == null) {
							return;
						}
						GameObject inst = UnityEngine.Object.Instantiate( obj ) as GameObject;
						icon = inst.GetComponent<CommonSelectionTargetIcon>();

						targetIconInitDisp( master, icon, mask.transform, collider );
					} );

					//ほかのボタンをクリック無効にして、ターゲットボタンのを有効にする
					UIButtonCustom.setForceClickableButton( targetButtom );

					//遮蔽表示
					mask = om.dispCutOutScreenMask();
					mask.targetCollider = collider;
				},
				delegate() {
					if(this._isSetEndWaitButton) {
						return TaskSystem.RESULT.SUCCEED;
					}
					return TaskSystem.RESULT.NONE;
				},
				delegate() {
					endWaitButton(mask, icon, hdl);
				} ) );

		addTaskCb( tasks );

		return true;
	}

	/// <summary>
	/// Calling this while a mask is showing does nothing, so repeated DISP entries never stack
	/// masks.
	/// </summary>
	private bool execDispScreenMaskAction() {
		if ( _screenMask != null ) {
			return true;
		}
		var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		_screenMask = om.dispScreenMask( ScreenMaskDef.ID.TUTORIAL, AbstractScreenMask.ALPHA_TYPE.PALE, null, false );
		return true;
	}
	/// <summary>
	/// Ending with no mask showing still succeeds, so the entry completes.
	/// </summary>
	private bool execEndDispScreenMaskAction() {
		if ( _screenMask == null ) {
			return true;
		}
		var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		om.endDispScreenMask( _screenMask );
		_screenMask = null;
		return true;
	}

	/// <summary>
	/// actValues[0] is an int cast to MasterCard.TYPE, and actValues[1] is a card id. Only the
	/// first matching card that is not reloading becomes the hand card. The result is true even
	/// when no card matched.
	/// </summary>
	private bool execAddHandCardAction( MasterTutorial master ) {
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		PlayerCharacter chara = dataMng.player.getMine().getCurrentPlayerCharacter();
		int iFormationId = 0;
		if ( !int.TryParse( master.actValues[0], out iFormationId ) ) {
			//文字列→数値変換失敗
			return false;
		}

		uint cardId = 0;
		if ( !uint.TryParse( master.actValues[1], out cardId ) ) {
			//文字列→数値変換失敗
			return false;
		}

		// アクションに使うカード選択
		MasterCard.TYPE formationId = (MasterCard.TYPE)iFormationId;
		List<PossessionCard> tutorialCards = chara.curDeck.getCards( formationId );
		foreach ( PossessionCard card in tutorialCards ) {
			var now = card;
			if ( now.data.m.cardId != cardId ) {
				continue;
			}
			if ( now.isReloading ) {
				continue;
			}
			chara.playerDungeon.setTutorialHandCard( now );
			break;
		}

		return true;
	}

	/// <summary>
	/// actValues[0] is the model id. The animator controller load starts now, outside the task
	/// list, and a polling task holds later tasks until its callback sets animLoaded. Task order:
	/// model load, wait for the animation, create and place the model, show it, move the camera,
	/// then the player look-at tasks.
	/// </summary>
	private bool execExRankerAppearAction( MasterTutorial master, AddTaskCb addTaskCb ) {
		if ( addTaskCb == null ) {
			return false;
		}
		var gmScene = _scene as GameMainScene;
		if ( gmScene == null ) {
			//対象のシーンじゃない
			return false;
		}

		uint exRankerId = 0;
		if ( !uint.TryParse( master.actValues[0], out exRankerId ) ) {
			//文字列→数値変換失敗
			return false;
		}

		var tasks = new TaskSystem.Tasks();

		bool animLoaded = false;
		RuntimeAnimatorController ctrl = null;
		ExRankerModelUtils.addLoadModelTasks( tasks, exRankerId, ( ExRankerModel model ) => {
			_exRankerModel = model;
		} );
		_animHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<RuntimeAnimatorController>(
			PathDef.TYPE.EX_RANKER, "william_anim_tutorial", ( tCtrl ) => {
				ctrl = tCtrl;
				animLoaded = true;
			} );
		tasks.Add( new Task( null, () => {
			if ( animLoaded ) {
				return TaskSystem.RESULT.SUCCEED;
			}
			return TaskSystem.RESULT.NONE;
		} ) );

		//位置をポイントから取得する
		PlayerCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		GameMainDungeonPoint point = gmScene.dungeonCtrl.getPoint( chara.dungeon.pointId );
		// Computed when the action runs, from the player's point at that moment, not when the
		// tasks execute.
		Vector3 exRankerPos = point.data.data.pos + getExRankerModelOffset(point.data.data);
		//ウィリアムテール生成
		tasks.Add(
			new Task(
				delegate () {
					_exRankerModel.createModel( gmScene.playerObjRoot.transform, ctrl );

					//位置
					_exRankerModel.obj.transform.position = exRankerPos;
					// Rotating around the object's own position turns it in place by EX_RANKER_ROT
					// without moving it.
					_exRankerModel.obj.transform.RotateAround( _exRankerModel.obj.transform.position, Vector3.up, EX_RANKER_ROT );

					//レイヤー
					_exRankerModel.obj.SetLayerRecursively( Layer.TUTORIAL );
					_exRankerModel.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
					_exRankerModel.anim.applyRootMotion = false;

					//影をつける
					_exRankerModel.obj.SetActive( false );
					Transform hipsBone = _exRankerModel.obj.transform.FindRecursively( "Hips" );
					_shadowId = gmScene.shadowCtrl.addShadow( _exRankerModel.obj, hipsBone.gameObject, 90f );
				} ) );

		tasks.Add(
			new Task(
				delegate() {
					//表示演出
					_exRankerModel.obj.SetActive( true );
				} ) );

		tasks.Add(
			new Task(
				delegate () {
					gmScene.cameraCtrl.setTarget( exRankerPos + EXRANKER_CAMERA_TARGET_OFFSET, GameMainCamera.CAMERA_DISTANCE_TYPE.CLOSE_UP, AbstractCameraController.Target.TYPE.LERP );
				} ) );

		//プレイヤーがウィリアムを見る！
		gmScene.unitCtrl.playerCtrl.addLookAtTasks( tasks, exRankerPos );

		addTaskCb( tasks );
		return true;
	}

	/// <summary>
	/// Plays the end trigger, removes the shadow, waits one second, then destroys the model and
	/// unloads the animation. Each step relies on fields set by an earlier appear action.
	/// </summary>
	private bool execExRankerVanishAction( MasterTutorial master, AddTaskCb addTaskCb ) {
		if ( addTaskCb == null ) {
			return false;
		}
		var gmScene = _scene as GameMainScene;
		if ( gmScene == null ) {
			//対象のシーンじゃない
			return false;
		}

		var tasks = new TaskSystem.Tasks();

		tasks.Add(
			new Task(
				delegate () {
					if ( _exRankerModel == null ) {
						return;
					}
					_exRankerModel.anim.SetTrigger( "anim_end" );
				} ) );

		tasks.Add(
			new Task(
				delegate () {
					gmScene.shadowCtrl.removeShadow( _shadowId );
				} ) );

		// Gives the end animation one second before the model is destroyed.
		tasks.Add( new WaitTimeTask( 1f ) );

		tasks.Add(
			new Task(
				delegate () {
					if ( _exRankerModel == null ) {
						return;
					}

					_exRankerModel.destroy();
				} ) );

		tasks.Add(
			new Task(
				delegate () {
					if ( _animHdl == null ) {
						return;
					}
						
					SingletonBaseWithGameObject<ResourceManager>.getInstance().unload( _animHdl );
				} ) );
		
		addTaskCb( tasks );
		return true;
	}

	/// <summary>
	/// Example: a point whose model type is 1 puts the model at pos + (-150, 0, 150).
	/// </summary>
	private Vector3 getExRankerModelOffset(DungeonPoint point) {
		return EX_RANKER_POS_OFFSETS[(int)point.modelParam.type];
	}

	/// <summary>
	/// Compares the number of owned cards with the number in the current deck. When they differ,
	/// the message in actValues[0] is shown and false is returned, so the entry is not completed
	/// and is checked again on a later call.
	/// </summary>
	private bool execCheckAllCardInDeckAction( MasterTutorial master, AddTaskCb addTaskCb ) {
		if ( addTaskCb == null ) {
			return false;
		}
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		int havingCardCount = player.cards.Count;
		int storedCardCount = player.getCurrentPlayerCharacter().curDeck.getAllCards().Count;
		bool isAllCardInDeck = havingCardCount == storedCardCount;
		if ( !isAllCardInDeck ) {
			//全部は格納できてない
			execMessageAction( master, addTaskCb );
		}
		return isAllCardInDeck;
	}

	/// <summary>
	/// actValues[0] is the formation card id and actValues[1] the target card id. A value that does
	/// not parse is passed on as 0.
	/// </summary>
	private bool execSetFormationCardToHandCard( MasterTutorial master ) {
		uint formationCardId;
		bool ret = false;
		
		ret = uint.TryParse( master.actValues[0], out formationCardId );

		int targetCardID = 0;
		ret = int.TryParse( master.actValues[1], out targetCardID );

		// Works only in a battle scene; elsewhere the entry fails.
		BattleScene battleScene = this._scene as BattleScene;
		if ( battleScene == null ) {
			//対象のシーンじゃない
			return false;
		}
		//スワップコール
		battleScene.cockpitCtrl.switchFormationHandCard( formationCardId, targetCardID );

		return true;
	}

	/// <summary>
	/// actValues[1] holds nine '$'-separated floats: position, rotation, scale. With fewer than
	/// nine, the defaults stay as zero, zero and one. actValues[2] is "degrees$distance", which
	/// shifts the position in the XY plane, measured from +Y toward +X.
	/// </summary>
	private void getArrowTransform( MasterTutorial master, out CommonSelectionTargetIcon.transformData transformData ) {
		transformData.pos = Vector3.zero;
		transformData.rot = Vector3.zero;
		transformData.scale = Vector3.one;

		// transformDataへの変換
		string[] transformDataStrings = master.actValues[1].Split( '$' );

		if ( transformDataStrings.Length >= 9 ) {
			transformData.pos.x = tryParseToFloat( transformDataStrings[0], string.Format( "pos x parse error (float). {0}", transformDataStrings[0] ) );
			transformData.pos.y = tryParseToFloat( transformDataStrings[1], string.Format( "pos y parse error (float). {0}", transformDataStrings[1] ) );
			transformData.pos.z = tryParseToFloat( transformDataStrings[2], string.Format( "pos z parse error (float). {0}", transformDataStrings[2] ) );

			transformData.rot.x = tryParseToFloat( transformDataStrings[3], string.Format( "rot x parse error (float). {0}", transformDataStrings[3] ) );
			transformData.rot.y = tryParseToFloat( transformDataStrings[4], string.Format( "rot y parse error (float). {0}", transformDataStrings[4] ) );
			transformData.rot.z = tryParseToFloat( transformDataStrings[5], string.Format( "rot z parse error (float). {0}", transformDataStrings[5] ) );

			transformData.scale.x = tryParseToFloat( transformDataStrings[6], string.Format( "scale x parse error (float). {0}", transformDataStrings[6] ) );
			transformData.scale.y = tryParseToFloat( transformDataStrings[7], string.Format( "scale y parse error (float). {0}", transformDataStrings[7] ) );
			transformData.scale.z = tryParseToFloat( transformDataStrings[8], string.Format( "scale y parse error (float). {0}", transformDataStrings[8] ) );
		}

		transformDataStrings = master.actValues[2].Split( '$' );
		if ( transformDataStrings.Length >= 2 ) {
			float degree = tryParseToFloat( transformDataStrings[0], string.Format( "deg parse error (float). {0}", transformDataStrings[0] ) );
			float dist = tryParseToFloat( transformDataStrings[1], string.Format( "dist parse error (float). {0}", transformDataStrings[1] ) );

			// Example: "90$10" gives sin 90° × 10 = 10 and cos 90° × 10 ≈ 0, so (10, 0, 0) is
			// added; "0$10" adds (0, 10, 0).
			float rad = degree * Mathf.Deg2Rad;
			Vector3 distnace = new Vector3( Mathf.Sin( rad ) * dist, Mathf.Cos( rad ) * dist, 0f );
			transformData.pos += distnace;
		}
	}

	private void targetIconInitDisp( MasterTutorial master, CommonSelectionTargetIcon icon, Transform transform, BoxCollider collider ) {
		CommonSelectionTargetIcon.transformData transformData = new CommonSelectionTargetIcon.transformData();
		transformData.pos = Vector3.zero;
		transformData.rot = Vector3.zero;
		transformData.scale = Vector3.zero;

		// getArrowTransform overwrites every field, so the zero scale set above never reaches the
		// icon.
		getArrowTransform( master, out transformData );

		// The icon goes under the mask so it is drawn with the mask and closed alongside it.
		icon.transform.SetParentKeepingLocalWithoutLayer( transform );
		icon.init( collider, transformData );
	}

	private bool execSetValidAllOnClick( bool value ) {
		UIButtonCustom.validAllOnClick = value;
		return true;
	}

	/// <summary>
	/// actValues[0] is the button tag. Fails when no button has that tag.
	/// </summary>
	private bool execSetButtonEnebleAction( MasterTutorial master, bool value ) {
		UIButtonCustom targetButtom = SingletonBaseWithGameObject<UIButtonTagManager>.getInstance().getButton( master.actValues[0] );
		if ( targetButtom == null ) {
			return false;
		}

		targetButtom.isEnabled = value;

		return true;
	}

	/// <summary>
	/// Empty lists are ignored, so the queue only receives work.
	/// </summary>
	private void addTutorialTasks( TaskSystem.Tasks tasks ) {
		if ( tasks.Count <= 0 ) {
			return;
		}

		this._taskQ.add( tasks );
	}

	/// <summary>
	/// Ends the mask and closes the icon when each exists. The load handle is unloaded only from
	/// the icon's close callback. Clearing the forced button restores clicks for the other buttons;
	/// the global onClick switch is left unchanged.
	/// </summary>
	private void endWaitButton( CutOutScreenMask mask, CommonSelectionTargetIcon icon, IHandle hdl ) {
		var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		if ( mask != null ) {
			om.endDispCutOutScreenMask( mask );
		}
		if ( icon != null ) {
			icon.close(delegate () {
				if(hdl != null) {
					rm.unload(hdl);
				}
			});
		}

		//フラグをオフにしておく
		this._isSetEndWaitButton = false;
		// のこりのボタンをクリックできるようにする
		UIButtonCustom.clearForceClickableButton();
	}
}
