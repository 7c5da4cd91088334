/*
 * Builds the task sequences for the dungeon scene's goal, give-up, cut-in, message and
 * condition-change presentations, along with camera helpers and network-then-save bundles. Most
 * methods only append Task objects to a caller's list or holder and return, so nothing visible
 * happens until the task system runs them in order. State that must pass from one step to the next
 * lives in captured locals that earlier tasks write and later tasks read. The goal flow starts
 * with addGoalTasks, whose Yes-button callback builds the next-floor or forced-escape tasks and
 * hands them back through pushAfter. The cut-in helpers are built on addCutInTasks, which emits
 * the effect, runs any in-between tasks, then waits for the effect's end callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class GameMainSceneUtils
{
	#region Constant
	/// <summary>
	/// Added to the player's world position for both the fixed and the followed camera targets;
	/// e.g. a player at (10, 0, 5) gives a target of (10, 70, 5).
	/// </summary>
	public static readonly Vector3 PLAYER_CAMERA_TARGET_OFFSET = new Vector3( 0.0f, 70.0f, 0.0f );
	/// <summary>
	/// Effect path inside the dungeon effect pack, emitted at the player's position when the last
	/// floor is cleared.
	/// </summary>
	private const string GOAL_EFF_NAME = "ef_f_escape_point/ef_f_escpe_use";
	#endregion

	/// <summary>
	/// イベント発生判定.
	/// </summary>
	/// <returns>The occur event.</returns>
	/// <param name="point">Point.</param>
	/// <param name="isLast">If set to <c>true</c> is last.</param>
	public static bool isOccurEvent( CharacterDungeonPoint point, bool isLast )
	{
		// Points without an event, or whose event is disabled, never stop the player.
		if( point.isExistsEvent == false )    return	false;
		if( point.eve.isEnabled == false )    return	false;

		// FORCE and OPTION stop types trigger wherever the point lies on the path.
		if( point.eve.m.stopType == AbstractMasterDungeonEvent.STOP_TYPE.FORCE ||
			point.eve.m.stopType == AbstractMasterDungeonEvent.STOP_TYPE.OPTION )
		{
			return true;
		}
		
		// Any other stop type triggers only when this is the final point.
		if( isLast == true )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// ゴールタスクを追加.
	/// </summary>
	/// <returns>The goal tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="scene">Scene.</param>
	/// <param name="point">Point.</param>
	/// <param name="pushAfter">Push after.</param>
	public static bool addGoalTasks(
		TaskSystem.Tasks tasks,
		GameMainScene scene,
		GameMainDungeonPoint point,
		System.Action<TaskSystem.Tasks>	pushAfter
	)
	{
		MasterLocaleDriver	ml	= SingletonBase<DataManager>.getInstance().masterLocale;
		GameMainPlayer		pCtrl = scene.unitCtrl.playerCtrl;

		// キャラクターデータ取得.
		PlayerCharacter charaData = pCtrl.player.getCurrentPlayerCharacter();
		
		// An already escaped character returns true with nothing added, so no camera move or
		// dialog follows.
		if( charaData.playerDungeon.isEscape == true )
		{
			return true;
		}
		
		// カメラ.
		tasks.Add( new Task(
			()=>
			{
				// Targets the raw player position without PLAYER_CAMERA_TARGET_OFFSET, unlike
				// setCameraTargetPlayer.
				scene.cameraCtrl.setTarget(			// 現状はそのままの変更で問題なさそう.
					pCtrl.obj.transform.position,
					GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR,
					AbstractCameraController.Target.TYPE.LERP
				);
			}
		) );
		// Queued between the set-target task and the follow task, so tracking starts from a
		// settled camera.
		tasks.Add( scene.cameraCtrl.createWaitCameraFixTask() );
		
		// カメラ追尾タスクを追加.
		tasks.Add( new Task(
			()=>
			{
				followCameraPlayer( scene, GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR );
			}
		) );

		// ダンジョンデータ.
		Dungeon				dungeon = charaData.getPlayingDungeon();
		CharacterDungeonFloor floor	= charaData.getPlayingDungeonFloor();
		
		// 全てのフロアをクリアしているかの確認.
		uint	nextFloorId		= dungeon.getNextFloorId( floor.data.floorId );// nextFloorIdは MasterConstLimit.DUNGEON_FLOOR_COUNT + 1 になりうる.
		// e.g. with floorCount 5, the last floor gives a next id of 6 and counts as all cleared;
		// floor 3 gives 4, and the next floor's requirements are checked.
		bool	isClearAllFloor	= nextFloorId > dungeon.m.floorCount;
		
		// 次フロア移動
		bool isRequired					= false;	// ロック(要求条件残あり)区分.
		// isRequireReleased stays true unless some requirement is unreleased; together with
		// isRequired it chooses between the locked (escape) path and the normal goal path.
		bool isRequireReleased			= true;		// 解放区分.
		MessageWindowParam messageParam = null;		// フロア情報.
		if( isClearAllFloor == false )
		{
			// Each requirement of the next floor adds its own info dialog to tasks right away,
			// ahead of the Yes/No dialog, whether or not it is released.
			List<DungeonRequire> dungeonRequires = dungeon.getFloor( nextFloorId ).getRequires();
			
			dungeonRequires.ForEach(
				(DungeonRequire require)=>
				{
					// マスターデータ.
					MasterDungeonFloorRequire mFloorRequire
						= SingletonBase<DataManager>.getInstance().masterDungeonFloorRequire.get( dungeon.m.dungeonId, nextFloorId, require.requireType );
					
					Sys.assert( mFloorRequire != null, "masteRequire is null." );
					
					string title	= UIDungeonFloorRequire.getTitle( require.requireType );
					string content	= UIDungeonFloorRequire.getRequire					// 条件詳細.
										( mFloorRequire, dungeon ) + "\n";
					// A released requirement shows the unlock text on the second line; otherwise
					// the remaining amount from UIDungeonFloorRequire is shown.
					content += require.isDungeonReleased									// "解放"項目の判定.
								? MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON_FLOOR_REQUIRE.UNLOCK ).msg
								: UIDungeonFloorRequire.getRemaining( mFloorRequire, require );
					
					CommonDialogSingleButtonParam	param = new CommonDialogSingleButtonParam();
						param.titleLabel	= title;
						param.contentLabel	= content;
						param.button.label	= MasterLocaleDriverExtension.get( ml, LocaleDef.COMMON.BUTTON_CLOSE ).msg;
					
					tasks.Add( new GameMainWaitDialogTask( param ) );

					// ForEach runs synchronously, so both flags are final before the content
					// selection below and before the button callback captures them.
					isRequired = true;
					if( require.isDungeonReleased == false )
					{
						isRequireReleased = false;
					}
				}
			);
		}

		// ゴールの演出修正対応 モーダルダイアログ採用.
		CommonDialogDoubleButtonParam	param_d = new CommonDialogDoubleButtonParam();
			param_d.titleLabel			= MasterLocaleDriverExtension.get( ml, LocaleDef.COMMON.WINDOW_INFORMATION ).msg;
			param_d.rightButton.label	= MasterLocaleDriverExtension.get( ml, LocaleDef.COMMON.BUTTON_YES ).msg;
			param_d.leftButton.label	= MasterLocaleDriverExtension.get( ml, LocaleDef.COMMON.BUTTON_NO ).msg;

		// One unreleased requirement is enough for the locked text; this branch sets no onClose
		// and no outro message.
		if( isRequired == true && isRequireReleased == false )
		{
			param_d.contentLabel			= MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON.MENU_FLOOR_RESISTING_FINISH ).msg;
		}
		else
		{
			if( isClearAllFloor == true )
			{
				// The localized text is a format string that receives the dungeon name.
				param_d.contentLabel			= string.Format( MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON.MENU_FLOOR_FINISH ).msg, dungeon.m.name );
			}
			else
			{
				param_d.contentLabel			= MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON.MENU_COMPLETE_FINISH ).msg;
			}
			
			// コールバック(close)
			param_d.onClose = () =>
			{
				SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
			};
			
			// 退却メッセージを出す.
			AbstractDungeonMessage msg = null;
			// 初クリア判定.
			if( pCtrl.player.dungeonInfo.getFloor( charaData.dungeon.dungeonId, charaData.dungeon.floorId ).isCleared == false )
			{
				// The floor's isCleared flag picks the fixed first outro or a random one; the Yes
				// callback sets that flag only in a task queued after this read.
				msg = scene.dungeonCtrl.dungeon.getFloor( charaData.dungeon.floorId ).firstOutro;
			}
			else
			{
				msg = scene.dungeonCtrl.dungeon.getFloor( charaData.dungeon.floorId ).getOutroWithRandom();
			}
			// With no outro, messageParam stays null and the dialog is built without a message
			// window.
			if( msg != null )
			{
				messageParam = new MessageWindowParam();
				
				MessageParam mp = new MessageParam();
					mp.name				= msg.name;
					mp.contentString	= msg.message;
					mp.faceSpriteName	= msg.faceImageName;
					mp.voice			= msg.voice;
				
				messageParam.messageParamQueue.Enqueue( mp );
			}
		}
		bool isTriggerTiming	= scene.tutorial.isTriggerCheckTiming( TutorialDef.LOCATION._7_ADVENTURE, TutorialDef.TIMING._15_INFORMATION_DISP, true );
		bool isItemTiming		= scene.tutorial.isItemCheckTiming( TutorialDef.LOCATION._7_ADVENTURE, TutorialDef.TIMING._15_INFORMATION_DISP );
		// The Yes/No dialog is queued only when both tutorial checks pass; otherwise tasks hold
		// just the camera steps and any requirement dialogs, and pushAfter is not called from
		// here.
		if( isTriggerTiming && isItemTiming )
		{
		tasks.Add( new GameMainDoubleButtonDialogTask( param_d,
			(GameMainDoubleButtonDialogTask.BUTTON selectedButton ) =>
			{
				// Follow-up tasks go into a new list that is handed to pushAfter rather than
				// appended to tasks.
				TaskSystem.Tasks tasksWork = new TaskSystem.Tasks();
				
				//	ゴールタスクを追加する.
				if( selectedButton == GameMainDoubleButtonDialogTask.BUTTON.RIGHT )
				{
					// Uses the same locked condition as the dialog text, so Yes under the locked
					// message leads to the forced escape, and otherwise to the floor move or clear
					// sequence.
					if( isRequired == true && isRequireReleased == false )
					{
						addEscapeTasks( tasksWork, scene, point, pushAfter );
					}
					else
					{
						addMoveNextFloorTasks( tasksWork, scene, point, pushAfter );
					}
					// 初回クリアフラグを立てる.
					tasksWork.Add( new Task(
						()=>
						{
							// Queued after the move or escape tasks were built, so
							// addMoveNextFloorTasks still read the old flag when choosing
							// first-clear messages.
							pCtrl.player.dungeonInfo.getFloor( charaData.dungeon.dungeonId, charaData.dungeon.floorId ).isCleared = true;
						}
					) );
				}
				
				// Called for both buttons; after No the list is empty.
				pushAfter( tasksWork );
			},
			messageParam
		) );
		}
		
		// Returns true on every path, including the early exit for an escaped character.
		return true;
	}
	
	/// <summary>
	/// 逃げるタスクを追加.
	/// </summary>
	/// <returns>The give up tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="scene">Scene.</param>
	public static bool addGiveUpTasks( ITaskHolder tasks, GameMainScene scene )
	{
		MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
		
		DataManager	dMng = SingletonBase<DataManager>.getInstance();
		
		// プレイヤーデータ取得.
		Player playerData = dMng.player.getMine();
		
		PlayerCharacter			chara			= playerData.getCurrentPlayerCharacter();
		List<PossessionCard>	tempPossCards	= chara.getTempPosCards();
		Dictionary<uint, AbstractItem>	tempItems		= chara.getTempItems();
		Dictionary<uint, Lost>			tempLosts		= chara.getTempLosts();
		
		// Temporary cards, items and lost entries all count; e.g. 1 card, 0 items and 2 losts give
		// 3, and the warning dialog is shown.
		int	tempCount = tempPossCards.Count + tempItems.Count + tempLosts.Count;

		// 逃げるボタンがレアドロップ対象でイベントクリアした場合にクリックできてしまう問題
		// イベントクリアしている場合は、逃げる確認ダイアログは表示しないように修正
		if( chara.playerDungeon.isEscape == false )
		{
			// The warning appears only when the character has not escaped and something is held;
			// the scene's own give-up tasks are appended in every case.
			if( tempCount > 0 )
			{
				//ダンジョンを逃げる際のダイアログを表示する
				CommonDialogSingleButtonParam	param = new CommonDialogSingleButtonParam();
					param.titleLabel	= MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON.MENU_ESCAPE ).msg;
					param.contentLabel	= MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON.MENU_ESCAPE_REW_WARNING ).msg;
					param.button.label	= MasterLocaleDriverExtension.get( ml, LocaleDef.COMMON.BUTTON_CLOSE ).msg;

				tasks.add( new GameMainWaitDialogTask( param ) );
			}
		}

		scene.addGiveUpTasks( tasks );
		return true;
	}
	
	/// <summary>
	/// UIシネマティックカットインタスクを追加.
	/// </summary>
	/// <returns>The adventure cut in tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="scene">Scene.</param>
	/// <param name="prefabName">Prefab name.</param>
	/// <param name="initCutIn">Init cut in.</param>
	/// <param name="zoomObj">Zoom object.</param>
	public static bool addAdventureCutInTasks<T>( ITaskHolder tasks, GameMainScene scene, string prefabName, System.Action<T> initCutIn = null, GameObject zoomObj = null  ) where T : AdventureCutIn
	{
		// Collects the emit, poll and cut-out steps from addCutInTasks so they can sit between the
		// two countdown tasks.
		TaskSystem.Tasks	amongTasks	= new TaskSystem.Tasks();
		
		// These locals are shared by the init callback and both countdown tasks, and they hold 0.0
		// until the callback copies the cut-in's values.
		float	beforeWaitTime	= 0.0f;// tempCutInのbeforeWaitTime代入用.
		float	afterWaitTime	= 0.0f;// tempCutInのafterWaitTime代入用.
		AdventureCutIn	tempCutIn = null;
		
		addCutInTasks<T>(
			amongTasks, scene, prefabName,
			( cutIn ) =>
			{
				if( initCutIn != null )
				{
					initCutIn( cutIn );
				}
				// Stored for the poll task below, which calls update on this instance.
				tempCutIn		= cutIn;
				beforeWaitTime	= tempCutIn.beforeWaitTime;
				afterWaitTime	= tempCutIn.afterWaitTime;
				cutIn.init();
			},
			new TaskSystem.Tasks
			{
				new Task(
					null,
					()=>
					{
						// The among step ends on whatever result the cut-in's own update returns.
						return	tempCutIn.update();
					}
				)
			},
			zoomObj
		);
		
		// beforeWaitTimeが経過するまでスキップ出来る.
		tasks.add(
			new Task(
				null,
				()=>
				{
					// Counts down by frame time; e.g. 0.5 s at 60 fps (deltaTime about 0.0167)
					// succeeds after about 30 frames, and a value already at or below zero
					// succeeds on the first tick.
					beforeWaitTime -= Time.deltaTime;
					if( beforeWaitTime <= 0.0f )
					{
						return	TaskSystem.RESULT.SUCCEED;
					}
					return	TaskSystem.RESULT.ALIVE;
				}
			)
		);
		
		// カットインタスク
		tasks.add( amongTasks );
		
		// afterWaitTimeが経過するまでスキップ出来る.
		tasks.add(
			new Task(
				null,
				()=>
				{
					// The same countdown for afterWaitTime, which runs after the cut-in steps.
					afterWaitTime -= Time.deltaTime;
					if( afterWaitTime <= 0.0f )
					{
						return	TaskSystem.RESULT.SUCCEED;
					}
					return	TaskSystem.RESULT.ALIVE;
				}
			)
		);
		
		return	true;
	}

	/// <summary>
	/// カットインタスク追加.
	/// </summary>
	/// <returns>The cut in tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="scene">Scene.</param>
	/// <param name="prefabName">Prefab name.</param>
	/// <param name="initCutIn">Init cut in.</param>
	/// <param name="amongTasks"></param>
	/// <param name="zoomObj"></param>
	public static bool addCutInTasks<T>( ITaskHolder tasks, GameMainScene scene, string prefabName, System.Action<T> initCutIn, TaskSystem.Tasks amongTasks, GameObject zoomObj = null, System.Action<IHandle> receiveHdl = null ) where T : AbstractCutInEffect
	{
		//cut in時にdetail camera移行
		if( zoomObj != null )
		{
			// Moves the camera to zoomObj and waits for it to settle before the effect is emitted.
			tasks.add(
				new Task(
					()=>
					{
						scene.cameraCtrl.setTarget(			// 現状はそのままの変更で問題なさそう.
							zoomObj.transform.position,
							GameMainCamera.CAMERA_DISTANCE_TYPE.NEAR,
							AbstractCameraController.Target.TYPE.LERP
						);
					}
				)
			);
			tasks.add( scene.cameraCtrl.createWaitCameraFixTask() );
		}
		
		// Per-call closure state: the effect's load callback sets cutIn, its end callback sets
		// isEnd, and the final task reads both.
		bool	isEnd		= false;
		T		cutIn		= null;
		tasks.add(
			new Task(
				()=>
				{
					// The effect is emitted under playerObjRoot; the first callback receives the
					// spawned object, fetches its T component and passes it to initCutIn.
					IHandle handle = EffectManager.getInstance().emitScreen(
						PathDef.PACK_TYPE.PACK_EFFECT_COMMON,
						prefabName,
						scene.playerObjRoot.transform,
						( o ) =>
						{
							cutIn = o.GetComponent<T>();
							initCutIn( cutIn );
						},
						()=>
						{
							isEnd = true;
						}
					);

					// Lets the caller keep the handle returned by emitScreen.
					if( receiveHdl != null )
					{
						receiveHdl( handle );
					}
				}
			)
		);
		
		// Caller-supplied tasks run after the emit step and before the cut-out.
		if( amongTasks != null )
		{
			tasks.add( amongTasks );
		}
		
		tasks.add(
			new Task(
				()=>
				{
					// cutOut is requested once when the task starts, and the task then stays alive
					// until the end callback sets isEnd; if no cut-in was loaded, cutOut is
					// skipped but the wait still applies.
					if( cutIn != null )
					{
						cutIn.cutOut();
					}
				},
				()=>
				{
					if( isEnd == true )
					{
						// 終了.
						return	TaskSystem.RESULT.SUCCEED;
					}
					return	TaskSystem.RESULT.ALIVE;
				}
			)
		);
		
		return	true;
	}

	/// <summary>
	/// メッセージダイアログタスクを追加する.
	/// </summary>
	/// <returns>The game message tasks.</returns>
	/// <param name="param">Parameter.</param>
	public static bool addDungeonFloorMessageTasks( ITaskHolder tasks, List<AbstractDungeonMessage> messages )
	{
		MasterLocaleDriver	ml	= SingletonBase<DataManager>.getInstance().masterLocale;
		
		// ダイアログ表示.
		bool	isDialogEnabled	= !string.IsNullOrEmpty( messages[ 0 ].title ) && !string.IsNullOrEmpty( messages[ 0 ].content );
		
		CommonDialogSingleButtonParam	dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.titleLabel		= messages[ 0 ].title;
			dialogParam.contentLabel	= messages[ 0 ].content;
			dialogParam.button.label	= MasterLocaleDriverExtension.get( ml, LocaleDef.COMMON.BUTTON_CLOSE ).msg;
		
		// メッセージ表示.
		MessageWindowParam	messageParam = new MessageWindowParam();
			messageParam.turnEnabled	= true;
		
		// Entries with neither text nor a face image are skipped; e.g. three messages where the
		// middle one has both empty produce two queued pages.
		foreach( AbstractDungeonMessage message in messages )
		{
			// メッセージが空の場合を除外する.
			if( string.IsNullOrEmpty( message.message )
				&& string.IsNullOrEmpty( message.faceImageName ) )
			{
				continue;
			}
			
			MessageParam	mp		= new MessageParam();
				mp.name				= message.name;
				mp.contentString	= message.message;
				mp.faceSpriteName	= message.faceImageName;
				mp.voice			= message.voice;
			
			messageParam.messageParamQueue.Enqueue( mp );
		}
		bool	isMessageEnabled	= messageParam.messageParamQueue.Count > 0;
		
		// タスクの追加.
		if( isDialogEnabled )
		{
			tasks.add( new GameMainWaitDialogTask( dialogParam, messageParam ) );
		}
		else if( isMessageEnabled )
		{
			tasks.add( new GameMainWaitDialogTask( messageParam ) );
		}
		return	true;
	}

	/// <summary>
	/// カメラターゲットをプレイヤーに設定.
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="targetDistanceType">Target distance type.</param>
	public static void setCameraTargetPlayer( GameMainScene scene, GameMainCamera.CAMERA_DISTANCE_TYPE targetDistanceType )
	{
		// Reads the player's position once at call time and passes it as a fixed point, whereas
		// followCameraPlayer passes the player object itself.
		Vector3 playerPosition = scene.unitCtrl.playerCtrl.obj.transform.position + PLAYER_CAMERA_TARGET_OFFSET;
		scene.cameraCtrl.setTarget(
			playerPosition,
			targetDistanceType,
			AbstractCameraController.Target.TYPE.LERP
		);
	}
	
	/// <summary>
	/// Same as the overload above, but with an explicit distance instead of a distance type.
	/// </summary>
	public static void setCameraTargetPlayer( GameMainScene scene, float targetDistance )
	{
		Vector3 playerPosition = scene.unitCtrl.playerCtrl.obj.transform.position + PLAYER_CAMERA_TARGET_OFFSET;
		scene.cameraCtrl.setTarget(
			playerPosition,
			targetDistance,
			AbstractCameraController.Target.TYPE.LERP
		);
	}
	
	/// <summary>
	/// カメラをプレイヤー追尾.
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="targetDistanceType">Target distance type.</param>
	public static void followCameraPlayer( GameMainScene scene, GameMainCamera.CAMERA_DISTANCE_TYPE targetDistanceType )
	{
		// Passes the player object and the offset separately instead of a precomputed position.
		scene.cameraCtrl.followTarget(
			scene.unitCtrl.playerCtrl.obj,
			PLAYER_CAMERA_TARGET_OFFSET,
			targetDistanceType,
			AbstractCameraController.Target.TYPE.LERP
		);
	}

	/// <summary>
	/// Explicit-distance variant of the follow above.
	/// </summary>
	public static void followCameraPlayer( GameMainScene scene, float targetDistance )
	{
		scene.cameraCtrl.followTarget(
			scene.unitCtrl.playerCtrl.obj,
			PLAYER_CAMERA_TARGET_OFFSET,
			targetDistance,
			AbstractCameraController.Target.TYPE.LERP
		);
	}
	
	/// <summary>
	/// conditionまたはattribute変化時のcoditionのカットインを追加.
	/// </summary>
	/// <returns>The condition delta cut in tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="scene">Scene.</param>
	/// <param name="delta">Delta.</param>
	public static bool addConditionDeltaCutInTasks(
		ITaskHolder tasks,
		GameMainScene scene,
		DungeonActionLog.DeltaData delta
	)
	{
		// Returns false when there is nothing to show, and no tasks are added; true means at least
		// one cut-in was queued.
		if( delta == null )	return false;
		
		List<AbstractUnit.ConditionDelta> conditionDeltas	= delta.turnChangedConditions;//バフデバフ
		List<AbstractUnit.ConditionDelta> attributeDeltas	= delta.turnChangedAttrs;
		
		if( conditionDeltas.Count <= 0 && attributeDeltas.Count <= 0 )
		{
			return false;
		}
		
		List<AbstractUnit.ConditionDelta>	deltas;
		List<AbstractUnit.ConditionDelta>	dDeltas	= new List<AbstractUnit.ConditionDelta>();
		deltas = new List<AbstractUnit.ConditionDelta>();
		// Condition and attribute changes are pooled and split only by whether the state before
		// the change was a debuff; e.g. two condition deltas (one a debuff) plus one attribute
		// buff give two buff entries and one debuff entry.
		foreach( AbstractUnit.ConditionDelta v in conditionDeltas )
		{
			if( v.before.isDebuff )
			{
				dDeltas.Add( v );
			}
			else
			{
				deltas.Add( v );
			}
		}
		foreach( AbstractUnit.ConditionDelta v in attributeDeltas )
		{
			if( v.before.isDebuff )
			{
				dDeltas.Add( v );
			}
			else
			{
				deltas.Add( v );
			}
		}
		
		int	count = deltas.Count;
		if( count > 0 )
		{
			AbstractUnit.AbstractTurnContinueEffectParam[]	buffAfters = new AbstractUnit.AbstractTurnContinueEffectParam[ count ];
			
			int i = 0;
			foreach( AbstractUnit.ConditionDelta v in deltas )
			{
				// Applies dTurn to a clone of the before-state to get the value shown after the
				// change.
				var buffAfter = v.before.clone();
				buffAfter.addTurn( v.dTurn );
				buffAfters[ i ] = buffAfter;
				i++;
			}
			
			// The first entry's description and turnMax fill the cut-in text; the other entries
			// appear only through the array.
			AbstractUnit.AbstractTurnContinueEffectParam firstBuff = buffAfters.First();
			// No among tasks and no zoom, so the cut-out starts right after the emit step.
			addCutInTasks<CockpitConditionCutIn>(
				tasks, scene, "ConditionCutInBuff",
				( cutIn ) =>
				{
					cutIn.setCutInInfo( buffAfters, true, Color.white, scene.cockpitCtrl.conditionButtonBuff, firstBuff.battleDesc, firstBuff.turnMax.ToString() );
				},
				null, null
			);
			// バフ表示停止解除.
			tasks.add(
				new Task(
					()=>
					{
						// Queued after the buff cut-in's end wait, so the buff display resumes
						// once the cut-in has closed.
						scene.cockpitCtrl.setStopUpdateBuff( false );
					}
				)
			);
		}

		int	dCount = dDeltas.Count;
		if( dCount > 0 )
		{
			// Debuff deltas go to the cure cut-in as they are, without any turn adjustment.
			addCutInTasks<CockpitConditionCureCutIn>(
				tasks, scene, "ConditionDecreaseCutIn",
				( cutIn ) =>
				{
					cutIn.setCutInInfo( dDeltas.ToArray(), Color.white, scene.cockpitCtrl.conditionButtonDebuff );
				},
				null, null
			);
			// デバフ表示停止解除.
			tasks.add(
				new Task(
					()=>
					{
						// Resumes the debuff display after the cure cut-in has finished.
						scene.cockpitCtrl.setStopUpdateDebuff( false );
					}
				)
			);
		}
		return	true;
	}

	#region Network
	/// <summary>
	/// APIと保存処理のタスクを追加.
	/// </summary>
	/// <returns>The network API and local save tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="api">Api.</param>
	/// <param name="parallelTasks">Parallel tasks.</param>
	public static bool addNetworkApiAndLocalSaveTasks(
		ITaskHolder		tasks,
		AbstractNetworkApi	api,
		params ITask[]	parallelTasks
	)
	{
		// One API call followed by a local save, in that order, bundled with parallelTasks in one
		// TaskSystem that is added to tasks as a single entry.
		TaskQueue	tq1 = new TaskQueue();
		tq1.add( new NetworkApiTask( api ) );
		tq1.add( new LocalSaveTask() );

		TaskSystem	ts1	= new TaskSystem();
		ts1.add( tq1 );
		ts1.add( parallelTasks );

		tasks.add( ts1 );

		return true;
	}

	/// <summary>
	/// APIと保存処理のタスクを追加.
	/// </summary>
	/// <returns>The network API and local save tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="apis">Apis.</param>
	/// <param name="parallelTasks">Parallel tasks.</param>
	public static bool addNetworkApiAndLocalSaveTasks(
		TaskSystem.Tasks			tasks,
		List<AbstractNetworkApi>	apis,
		params ITask[]			parallelTasks
	)
	{
		TaskQueue	tq1 = new TaskQueue();

		// Each API gets its own save right after it; e.g. [A, B] queues A, save, B, save, and an
		// empty list leaves the queue empty.
		foreach( var api in apis )
		{
			tq1.add( new NetworkApiTask( api ) );
			tq1.add( new LocalSaveTask() );
		}

		TaskSystem	ts1	= new TaskSystem();
		ts1.add( tq1 );
		ts1.add( parallelTasks );
		
		tasks.Add( ts1 );
		
		return true;
	}
	#endregion

	/// <summary>
	/// フロア脱出タスクを追加する.
	/// </summary>
	/// <returns>The game main clear tasks.</returns>
	/// <param name="tasks">Tasks.</param>
	private static bool addMoveNextFloorTasks(
		TaskSystem.Tasks tasks,
		GameMainScene scene,
		GameMainDungeonPoint point,
		System.Action<TaskSystem.Tasks>	pushAfter
	)
	{
		GameMainPlayer	pCtrl = scene.unitCtrl.playerCtrl;
		
		// キャラクターデータ取得.
		PlayerCharacter charaData = pCtrl.player.getCurrentPlayerCharacter();
		
		// ダンジョンデータ.
		Dungeon				dungeon	= charaData.getPlayingDungeon();
		CharacterDungeonFloor floor	= charaData.getPlayingDungeonFloor();
		
		// 全てのフロアをクリアしているかの確認.
		bool isAllClear	= floor.nextFloorId > dungeon.m.floorCount;
		
		// 移動位置決定.
		List<Vector3> pos = new List<Vector3>();
		// The walk path has two points: the first object of the goal link, then its child named
		// "end", or the same position again when that child is missing.
		GameMainDungeonLink	link	= point.findGoalLink();
		Sys.assert( link != null, "link is null." );
		GameObject obj = link.objs.First();
		pos.Add( obj.transform.position );
		
		Transform end = obj.transform.FindChild( "end" );
		if( end == null )
		{
			end = obj.transform;
		}
		pos.Add( end.position );
		
		// 移動タスクを追加.
		tasks.Add( new Task(
			()=>
			{
				// SE.
				SoundManager.getInstance().playSE( SoundDef.SE_DUNGEON.DUNGEON_GOAL_OPEN );
			}
		)
		);
		// The walking tasks follow the SE and come before the floor move or the clear sequence.
		pCtrl.addMoveTasks( tasks, pos, GameMainPlayer.MOVE_TYPE.WALKING );

		// フロア移動タスクの追加.
		if( isAllClear == false )
		{
			// When floors remain, the transition is left to the scene.
			tasks.Add( new Task(
				()=>
				{
					// フロア遷移先の初期化を行うためScene側に遷移させます.
					scene.moveNextFloor( floor.nextFloorId );
				}
			)
			);
		}
		else
		{
			// 英雄の塔をクリアしたらフラグを立てておく
			if( SingletonBase<DataManager>.getInstance().masterDungeonRequire.isHeroDungeon( charaData.dungeon.dungeonId ) )
			{
				// For hero dungeons a finish API call is queued before the clear effects.
				tasks.Add( new NetworkApiTask( new NetworkApiHeroDungeonFinish() ) );
			}

			// ゴールのクリア演出を追加.
			tasks.Add( new Task(
				()=>
				{
					// A holder object parented to the opened goal object carries the effect at the
					// player's position.
					var effectObj = new GameObject();
					effectObj.transform.parent = point.openedObj.transform;
					effectObj.name = "ExeEff_Clear";
					effectObj.transform.position = scene.unitCtrl.playerCtrl.obj.transform.position;
					EffectManager	eMng = SingletonBaseWithGameObject<EffectManager>.getInstance();
					eMng.emitByName(
						PathDef.PACK_TYPE.PACK_EFFECT_DUNGEON, GOAL_EFF_NAME, effectObj.transform
					);
				}
			) );
			
			// プレイヤー非表示.
			tasks.Add( new Task(
				()=>
				{
					// The player is hidden after the effect starts, followed by a 0.5 s wait, the
					// fanfare and the cut-in.
					scene.unitCtrl.playerCtrl.obj.SetActive(false);
				}
			) );
			
			// 少しの間待つ.
			tasks.Add( new WaitTimeTask( 0.5f ) );
			
			// SE.
			tasks.Add(
				new Task(
					()=>
					{
						// SE.
						SoundManager.getInstance().playSE( SoundDef.SE_COMMON.FANFARE_01 );
					}
				)
			);

			// カットイン
			GameMainSceneUtils.addAdventureCutInTasks<AdventureCutIn>(
				tasks, scene, "AdventureClear"
				);
			
			// クリアメッセージ表示.
			PlayerCharacter	character = pCtrl.chara;		// 悪戯防止クロージャ用.
			
			MasterLocaleDriver	ml	= SingletonBase<DataManager>.getInstance().masterLocale;

			// クリアメッセージを出す.
			List<AbstractDungeonMessage> msgs = null;
			// 初クリア判定.
			if( pCtrl.player.dungeonInfo.getFloor( charaData.dungeon.dungeonId, charaData.dungeon.floorId ).isCleared == false )
			{
				// isCleared is read here before the Yes callback's flag task runs, so a first goal
				// visit gets firstClearMsgs.
				msgs = scene.dungeonCtrl.dungeon.m.firstClearMsgs;
			}
			else
			{
				msgs = scene.dungeonCtrl.dungeon.m.getClearMsgWithRandom();
			}
			// Without messages a generic clear dialog is shown instead.
			if( msgs != null && msgs.Count > 0 )
			{
				addDungeonFloorMessageTasks( tasks, msgs );
			}
			else
			{
				CommonDialogSingleButtonParam	param = new CommonDialogSingleButtonParam();
					param.titleLabel			= MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON.MENU_CLEAR ).msg;
					param.contentLabel			= MasterLocaleDriverExtension.get( ml, LocaleDef.DUNGEON.MENU_CLEAR_DIALOG ).msg;
					param.button.label			= MasterLocaleDriverExtension.get( ml, LocaleDef.COMMON.BUTTON_CLOSE ).msg;
					param.onClose = () =>
					{
						SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
					};
					
					tasks.Add( new GameMainWaitDialogTask( param ) );
			}

			// The result request is sent with isFinish set; once it connects, the callback builds
			// the exit and clear tasks and passes them to pushAfter instead of the current list.
			NetworkApiDungeonGetResult api = new NetworkApiDungeonGetResult();
			api.isFinish = true;
			api.postConnectCallback =
				(NetworkRequest request)=>
				{
					TaskSystem.Tasks nextTasks = new TaskSystem.Tasks();
					
					// ダンジョンクリア演出の追加.
					scene.cockpitCtrl.addDungeonExitTasks( nextTasks, character );
					
					// フロアクリア関連の追加.
					scene.addClearDungeonTasks( nextTasks );

					pushAfter( nextTasks );
				};

			tasks.Add( new NetworkApiTask( api ) );
		}

		// Tutorial tasks are appended in both the next-floor and the clear branch.
		scene.tutorial.addTutorialEventTasks( tasks, TutorialDef.LOCATION._7_ADVENTURE, TutorialDef.TIMING._21_DUNGEON_CLEAR_INFO_DISP );

		return true;
	}

	/// <summary>
	/// 強制脱出タスクを追加.
	/// </summary>
	/// <returns>The game main require tasks.</returns>
	/// <param name="tasks">タスク.</param>
	private static bool addEscapeTasks(
		TaskSystem.Tasks tasks,
		GameMainScene scene,
		GameMainDungeonPoint point,
		System.Action<TaskSystem.Tasks>	pushAfter
	)
	{
		// 非同期で動かされる可能性がある（古い）ので改良.
		TaskQueue	taskQ = new TaskQueue();

		// ミッションクリアによるアニメーション後の脱出要求があった場合のたに先に別のイベントに切り替えておく.
		taskQ.add(
			new Task(
				() =>
				{
					// UnLockする頃にはクリア強制モードになっておいておく.
					point.clearEvent( true, 1.0f );
					// The new event replaces the cleared one on the same point, so eve below is
					// read back from point.
					point.setNewEvent( AbstractMasterDungeonEvent.EVENT_ID.ESCAPE_MODE_ONLY_EXIT, 0,
						new List<uint>() );

					GameMainDungeonEventEscapeModeOnlyExit eve = point.eve as GameMainDungeonEventEscapeModeOnlyExit;
					eve.requireExit = true;
					TaskSystem.Tasks tasksWork = new TaskSystem.Tasks();
					// The execute tasks are built at run time, once the new event exists, and
					// appended to taskQ, so they run after this task in the same queue.
					eve.addExecuteTasks( tasksWork, scene, point, true );

					taskQ.add( tasksWork );
				}
			)
		);
		// Only the queue goes into tasks; it gains its remaining steps while it runs.
		tasks.Add( taskQ );

		return true;
	}

}
