/*
 * Drives the cockpit UI of the public viewing screen. It builds task lists for questionnaire
 * results, the question-and-vote dialog, the end-of-viewing confirmation and opening the real
 * player list. These lists go to the shared _taskQ, and each user action refuses to start while
 * that queue still holds work. _bottomRightObj stays null until onCreatedPrefab meets a
 * PublicViewingCockpitBottomRightObject, and the question methods call it directly. init must run
 * with a non-null scene and assigned list controller and screen mask; it hooks this cockpit's
 * handlers into the scene's state entry and exit action tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//! 公開観戦 コックピット
public class PublicViewingCockpit : GameMainCockpit {
	/// <summary>
	///  PVに関するコックピットオブジェクト一覧.
	/// </summary>
	List<IPublicViewingCockpitPrefab> _pubViewCockpitObjs = new List<IPublicViewingCockpitPrefab>();

	//! 公開観戦用の下部右にあるコックピットオブジェクト
	private PublicViewingCockpitBottomRightObject _bottomRightObj = null;

	/// <summary>
	/// 前提処理タスク追加.
	/// </summary>
	/// <param name="tasks">Tasks.</param>
	public bool addQuestionPreProcessTasks( TaskSystem.Tasks tasks ) {
		// 必要な変数を用意する
		PlayerCharacter chara = _scene.unitCtrl.playerCtrl.chara;
		// The hero dungeon is fetched by the character's current dungeon id, and it is the source
		// of both the live label and the questionnaire results below.
		uint dungeonId = chara.dungeon.dungeonId;
		Dungeon dungeon = DataManager.getInstance().dungeon.get( dungeonId );
		HeroDungeon heroDungeon = dungeon.heroDungeon;

		// Wrapping the label update in a Task puts it in queue order, ahead of any result effects
		// added below.
		tasks.Add( new Task(
			delegate() {
				_bottomObj.setLiveInfoLabel( heroDungeon );
			},
			null, null
		) );

		// アンケート結果プレゼンタス確認
		var questionResults = heroDungeon.getAllQuestionResult();
		// For example, with results {1, 2} and character flags {1: true, 2: false}, only result 2
		// gets an effect and a dialog, and its flag becomes true.
		if( 0 < questionResults.Count ) {
			// キャラクターのダンジョンデータから、
			// まだ表示してないアンケート結果を検索して、
			// 結果表示演出を挟み込む
			CharacterDungeon charaDungeon = chara.getCharacterDungeon( dungeonId );
			var charaResults = charaDungeon.getQuestionResults();
			foreach( KeyValuePair<uint, QuestionResult> kv in questionResults ) {
				uint key = kv.Key;

				// キャラクター側のデータと同期が取れてなけば何もしない
				if( !charaResults.ContainsKey( key ) ) {
					continue;
				}

				// 既に表示している場合は何もしない
				if( charaResults[key] == true ) {
					continue;
				}

				// 結果画面用パラメーターを設定する
				HeroQuestionnaireResultDialogParam param = new HeroQuestionnaireResultDialogParam( kv.Value );

				// 結果表示にして、表示済みフラグを立てる
				tasks.Add( new ScreenEffectTask( PathDef.PACK_TYPE.PUBLIC_VIEWINGBT, "PublishResults", _scene.dungeonObjRoot.transform ) );
				tasks.Add( new GameMainWaitDialogTask( param ) );
				charaDungeon.setQuestionResult( key, true );
			}
			// A single save after the loop persists the flags; it is queued whenever any results
			// exist, even if every one was skipped.
			tasks.Add( new LocalSaveTask() );
			tasks.Add( new WaitTimeTask( 0.5f ) );
		}

		return true;
	}

	/// <summary>
	/// 後提処理.
	/// </summary>
	/// <param name="tasks">Tasks.</param>
	public bool addQuestionPostProcessTasks( TaskSystem.Tasks tasks ) {
		// The dialog task's success is ignored, so the post-process always reports true.
		addDispQuestionDialogTask( tasks );
		return true;
	}

	/// <summary>
	/// 投票時の処理.
	/// </summary>
	public void setVoteContent( uint questionNo, uint choiceNo ) {
		// This is the vote callback given to the question dialog; together with questionNo set
		// when the dialog is built, a non-zero choiceNo makes later question checks bail out.
		var pub = _scene as PublicViewingScene;
		pub.choiceNo = choiceNo;

		// ボタン非表示
		_bottomRightObj.roundTableSetActive( false );
	}

	// 質問ボタン押下
	public bool selectQuestion() {
		// Returns false without queuing anything while earlier cockpit tasks are still pending.
		if( !_taskQ.isEmpty ) {
			return false;
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// If no question can be shown, nothing is queued and the press reports failure.
		if( !addDispQuestionDialogTask( tasks ) ) {
			return false;
		}

		_taskQ.add( tasks );

		return true;
	}

	//! [公開終了]押下.
	public bool selectPublicViewing() {
		if( !_taskQ.isEmpty ) {
			return false;
		}

		DataManager dataMan = DataManager.getInstance();
		Player player = dataMan.player.getMine();
		PlayerCharacter actor = player.getCurrentPlayerCharacter();

		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;

		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		param.titleLabel = locale.get( LocaleDef.HERO.HERO_PUBLISHING_END ).msg;
		// The locale message's <<dungeonname>> placeholder is replaced with the master dungeon
		// name for the current character's dungeon.
		string message = locale.get( LocaleDef.HERO.HERO_PUBLISHING_END_MESSAGE ).msg.Replace(
			"<<dungeonname>>", DataManager.getInstance().masterDungeon.get( actor.dungeon.dungeonId ).name
		);
		param.contentLabel = message;
		param.leftButton.label = locale.get( LocaleDef.COMMON.BTN_CLOSE ).msg;
		param.rightButton.label = locale.get( LocaleDef.COMMON.BTN_END ).msg;
		// Only the right End button has a callback; it ends public viewing through the scene,
		// while the left Close button just dismisses the dialog.
		param.rightButton.callback = pvScene.endPublicViewing;

		_taskQ.add(
			new GameMainWaitDialogTask( param )
		);

		return true;
	}

	override public void playBottomStartTweenList() {
		_bottomObj.frameIn();
		_bottomRightObj.frameIn();
		_realPCListCtrl.frameIn();
	}

	override public void playBottomEndTweenList() {
		_bottomObj.frameOut();
		_bottomRightObj.frameOut();
		_realPCListCtrl.frameOut();
	}

	public bool isEmptyTaskQ() {
		return _taskQ.isEmpty;
	}

	/// <summary>
	/// The list is cleared before being refilled; if no list controller is assigned, nothing
	/// happens.
	/// </summary>
	public override void updateRealPCList() {
		if( _realPCListCtrl != null ) {
			_realPCListCtrl.clearRealPCList();
			_realPCListCtrl.updateRealPCList();
		}
	}

	public PublicViewingScene pvScene {
		get { return _scene as PublicViewingScene; }
	}

	public override void init( GameMainScene scene ) {
		Sys.assert( scene != null, "GameMainScene is null." );
		Sys.assert( _realPCListCtrl != null, "RealPCListController is null." );
		Sys.assert( _screenMask != null, "ScreenMask is null." );
		// _isInit stays false until the base init calls back with the delegate below.
		_isInit = false;

		base.init(
			delegate() {
				_isInit = true;
			}
		);

		// イベント、コマンド
		_scene = scene;
		{
			// Plays the end tweens so the cockpit starts hidden; exitLoading later slides it in.
			playEndTweenList();

			_screenMask.SetActive( false );
			scene.exitStateActionList[ ( int )GameMainScene.STATE.LOADING			]	= exitLoading;
			scene.entryStateActionList[ ( int )GameMainScene.STATE.IDLE				]	= entryIdle;
			// Entering a dungeon event or a battle only refreshes the real player list, unlike
			// entering idle.
			scene.entryStateActionList[ ( int )GameMainScene.STATE.DUNGEON_EVENT	]	= updateRealPCList;
			scene.entryStateActionList[ ( int )GameMainScene.STATE.BATTLE			]	= updateRealPCList;
		}

		//アイコン一括取得
		loadIcon();
	}

	/// <summary>
	/// Runs when loading ends: slides in both top and bottom panels and turns on the dungeon time
	/// and floor displays.
	/// </summary>
	protected override void exitLoading() {
		playTopStartTweenList();
		playBottomStartTweenList();
		_cockpitDungeonInfoDisp.dungeonTimeCtrl.enabled = true;
		_cockpitDungeonInfoDisp.dungeonFloorCtrl.enabled = true;
	}

	/// <summary>
	/// On entering idle the mission and real player lists are rebuilt, the saved view mode is
	/// restored, and the dungeon point, real player and eliminator icon buttons are enabled.
	/// </summary>
	protected override void entryIdle() {
		_realPCListCtrl.clearRealPCList();
		_realPCListCtrl.updateMissionList();
		_realPCListCtrl.updateRealPCList();
		_realPCListCtrl.missionDataOpenButtonCtl();
		_realPCListCtrl.changeList( _rightListViewMode );
		aggregationRequestsAndConditions();
		_scene.dungeonCtrl.setDungeonPointIconButtonsEnabled( true );
		setRealPlayerIconButtonsEnabled( true );
		setEliminatorIconButtonsEnabled( true );
	}

	override public bool? openRealPCList() {
		// Returns null, queuing nothing, while tasks are pending or the cockpit is in FOCUS state.
		if( !_taskQ.isEmpty ) {
			return null;
		}

		if( _state == STATE.FOCUS ) {
			return null;
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// リスト表示ON/OFF
		bool ret = ( _rightListViewMode == CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.MISSION_LIST && _realPCListCtrl.opened );
		// When the mission list is shown and open, it is first toggled with colliders off, the
		// reload window is toggled if open, and the task waits for the frame-in animation, then
		// for changeListInterval, before the real player list opens.
		if( ret ) {
			tasks.Add( new Task(
				delegate() {
					_realPCListCtrl.setCellsCollider( false );
					_realPCListCtrl.switchOpen();
					if( _reloadWindowCtrl.opened ) {
						_reloadWindowCtrl.switchOpen();
					}
				},
				delegate() {
					if( _realPCListCtrl.isStartFramin() ) {
						return TaskSystem.RESULT.RUNNING;
					}

					_realPCListCtrl.setCellsCollider( true );
					return TaskSystem.RESULT.END;
				},
				null
			) );
			tasks.Add( new WaitTimeTask( _realPCListCtrl.changeListInterval ) );
		}

		// 開く
		tasks.Add( new Task(
			delegate() {
				_rightListViewMode = CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.REALPC_LIST;
				_realPCListCtrl.changeList( _rightListViewMode );
				_realPCListCtrl.setCellsCollider( false );
				_realPCListCtrl.switchOpen();
			},
			delegate() {
				if( _realPCListCtrl.isStartFramin() ) {
					return TaskSystem.RESULT.RUNNING;
				}

				_realPCListCtrl.setCellsCollider( true );
				return TaskSystem.RESULT.END;
			},
			null
		) );

		_taskQ.add( tasks );

		// The result pairs ret with the list's opened flag as read here at return; for example a
		// closed list with mission mode gives false || true = true.
		return ret || !_realPCListCtrl.opened;
	}

	override protected void onCreatedPrefab( PrefabCreateParam prefabInfo, AbstractPrefab go ) {
		base.onCreatedPrefab( prefabInfo, go );

		// PV関連のコックピットオブジェクトを記録しておく
		IPublicViewingCockpitPrefab obj = go as IPublicViewingCockpitPrefab;
		// Every prefab implementing IPublicViewingCockpitPrefab is kept, while only the
		// bottom-right object also gets the special setup.
		if( obj != null ) {
			_pubViewCockpitObjs.Add( obj );
		}

		// コックピットの個別に照らしあわせた処理を行う
		AbstractPrefabParam prefabParam = prefabInfo.prefabParam;
		initCockpitObj( prefabParam, go as PublicViewingCockpitBottomRightObject );
	}

	/// <summary>
	/// コックピット共通オブジェクトの初期化.
	/// </summary>
	/// <param name="prefabParam">Prefab parameter.</param>
	/// <param name="bottomRightObj">Bottom right object.</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, PublicViewingCockpitBottomRightObject bottomRightObj ) {
		// The cast in the caller yields null for any other prefab type, which ends here.
		if( bottomRightObj == null ) {
			return;
		}

		// setParam hands the object its param, which carries the cockpit link its buttons use.
		_bottomRightObj = bottomRightObj;
		_bottomRightObj.setParam( prefabParam );
	}

	/// <summary>
	/// 質問かどうかを確認して、必要ならダイアログを生成する.
	/// </summary>
	/// <returns>ダイアログ生成の成功/失敗.</returns>
	/// <param name="tasks">Tasks.</param>
	private bool addDispQuestionDialogTask( TaskSystem.Tasks tasks ) {
		// 必要な変数の取得
		PlayerCharacter chara = _scene.unitCtrl.playerCtrl.chara;
		HeroDungeon heroDungeon = DataManager.getInstance().dungeon.get( chara.dungeon.dungeonId ).heroDungeon;

		// 質問の取得
		Question question = getVotableQuestion( heroDungeon );
		// Each of the three early exits hides the round-table button and returns false, so no
		// dialog is queued.
		if( question == null ) {
			_bottomRightObj.roundTableSetActive( false );
			return false;
		}

		// 既に受けた質問かどうか
		if( pvScene.questionNo != 0 && pvScene.choiceNo != 0 ) {
			// A non-zero questionNo and choiceNo mean a vote was already cast in this scene.
			_bottomRightObj.roundTableSetActive( false );
			return false;
		}

		// 結果発表が来てたら、阻害しないようにボタンを消す
		if( heroDungeon.finishFlag ) {
			_bottomRightObj.roundTableSetActive( false );
			return false;
		}

		// タスクキュー作成.
		TaskQueue taskQ = new TaskQueue();

		// 質問が可能かどうか、Questionがnullかどうかで判定している
		// 既に質問がセットされていた場合その質問を表示し、セットされていない場合次の質問をセットして表示する
		taskQ.add( new Task(
			delegate() {
				_bottomRightObj.roundTableSetActive( true );

				var pub = _scene as PublicViewingScene;
				// Recording the question uid on the scene is half of the already-answered check
				// above; setVoteContent supplies choiceNo.
				pub.questionNo = question.uid;

				QuestionChoiceDialogParam param = new QuestionChoiceDialogParam();
				// Choices are listed in the order the question's choices dictionary enumerates
				// them.
				List<QuestionChoice> items = new List<QuestionChoice>( question.choices.Values );
				param.question = question;
				param.choices = items;
				param.onVoteCB = setVoteContent;
				// The dialog task is added from inside the first task, into the same nested queue,
				// so it is built only when that task runs.
				taskQ.add( new GameMainWaitDialogTask( param ) );
			},
			null, null
		) );

		// The whole nested queue is appended to the caller's list as one entry.
		tasks.Add( taskQ );

		return true;
	}

	private Question getVotableQuestion( HeroDungeon heroDungeon ) {
		// 質問が来ているかどうか、結果発表かどうか
		Question q = heroDungeon.getQuestion();
		if( q == null ) {
			// まだ質問発表が来てて無いか、既に結果発表「だった」場合.
			return null;
		}

		// 投票したデータは残ったままになっているので、以前投票したかどうかを確認.
		PlayerCharacter chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// The vote record uses the player's current character from DataManager; a question is
		// returned only if its uid has no vote entry there.
		Dictionary<uint, uint> questionaireVotes = chara.getCharacterDungeon( chara.dungeon.dungeonId ).getQuestionVotes();
		if( questionaireVotes.ContainsKey( q.uid ) ) {
			// 既に投票している場合.
			return null;
		}

		return q;
	}
}
