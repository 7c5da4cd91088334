/*
 * Runs the in-game cockpit UI: it hooks the scene's state entry and exit callbacks, loads icon
 * prefabs asynchronously, and plays every hand-card animation as tasks in the shared `_taskQ`. The
 * open card list is tracked by `_state` (IDLE, one of the three DISP_ list states, or FOCUS) and
 * `_nextState`, and both change only inside task callbacks, so the state follows the animations
 * rather than the button presses. Most public actions refuse while `_taskQ` is not empty, which
 * keeps UI operations one at a time. The child controllers are captured in `onCreatedPrefab`
 * through the type-specific `initCockpitObj` overloads. `init`, `exitLoading` and `entryIdle`
 * dereference them, so those prefabs must exist before these run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// コックピットを管理する
/// </summary>
public class GameMainCockpit : AbstractCockpitController, IGameMainController
{
	/// <summary>
	/// Tells the base cockpit to use the IN_GAME category of button-state data.
	/// </summary>
	public override AbstractMasterUIButtonStateBase.TYPE uiType => AbstractMasterUIButtonStateBase.TYPE.IN_GAME;

	/// <summary>
	/// Maps only the three DISP_ list states to card types. IDLE and FOCUS have no entry, so
	/// `CARD_TYPE.ContainsKey(state)` also serves as a test for "a card list is open" in
	/// `updatePrizeNum`, `addFrameInTasks`, `addShuffleTask` and `addFadeInNumLabelTasks`.
	/// </summary>
	protected static readonly Hashtable CARD_TYPE = new Hashtable()
	{
		{ STATE.DISP_MOVE, MasterCard.TYPE.MOVE },
		{ STATE.DISP_SOLO, MasterCard.TYPE.SOLO },
		{ STATE.DISP_COOP, MasterCard.TYPE.COOP },
	};

	/// <summary>アイコンのプレハブ名</summary>
	private static readonly Hashtable ICON_NAMES = new Hashtable()
	{
		{ ICON_TYPE.PLAYER, "IconPlayer" },
		{ ICON_TYPE.REAL_PLAYER, "IconRealPlayer" },
		{ ICON_TYPE.DUNGEON_POINT, "IconCommonDungeon" },
		{ ICON_TYPE.SELECT_POINT, "IconSelectPoint" },
		{ ICON_TYPE.GOOD_JOB_LUCK, "IconGoodJobLock" },
		{ ICON_TYPE.ELIM_GATE_WINDOW, "IconElimGateWindow" },
		{ ICON_TYPE.ELIMINATOR, "IconEliminator" },
		{ ICON_TYPE.GOODJOB_RECEIVER, "IconGoodJobReceiver" },
		{ ICON_TYPE.REQUEST_WINDOW_INFO, "IconRequestWindowInfo" },
		{ ICON_TYPE.REQUEST_WINDOW_MAP, "IconRequestWindowMap" },
		{ ICON_TYPE.INFO_CHANGE_WINDOW_PLAYER, "IconInfoChangeWindowPlayer" },
		{ ICON_TYPE.INFO_CHANGE_WINDOW_REAL_PC, "IconInfoChangeWindowRealPc" },
		{ ICON_TYPE.REQUEST_WINDOW, "IconRequestWindow" },
		{ ICON_TYPE.COMMON_ARROW_LEFT_TOP, "IconCommonArrowLeftTop" },
		{ ICON_TYPE.COMMON_ARROW_RIGHT_BOTTOM, "IconCommonArrowRightBottom" },
		{ ICON_TYPE.COMMON_ARROW_LEFT_BOTTOM, "IconCommonArrowLeftBottom" },
		{ ICON_TYPE.COMMON_ARROW_RIGHT_TOP, "IconCommonArrowRightTop" },
	};

	/// <summary>
	/// Returns the scene stored by `init`; it is null until `init` has run.
	/// </summary>
	public GameMainScene scene { get { return _scene; } }
	/// <summary>
	/// Forwards to the bottom-left prefab. This throws if `onCreatedPrefab` has not yet captured
	/// that prefab, because `_cockpitBottomLeftObj` starts as null.
	/// </summary>
	public HandCardController handCardCtrl { get { return _cockpitBottomLeftObj.handCardCtrl; } }
	/// <summary>バフボタン</summary>
	public GameObject conditionButtonBuff { get { return _statusFrameCtrl.conditionButtonBuff; } }
	/// <summary>デバフボタン</summary>
	public GameObject conditionButtonDebuff { get { return _statusFrameCtrl.conditionButtonDebuff; } }
	/// <summary>アイコンの親</summary>
	public GameObject iconRoot { get { return _iconRoot; } }
	/// <summary>初期アニメーションが終了したか</summary>
	public bool isInitAnimEnded
	{
		// Reports whether the bottom-left frame's end animation has finished, so callers can wait
		// on it.
		get
		{
			// With no bottom-left prefab there is no animation to wait for. The property then
			// reports true, so a wait on it ends instead of stalling.
			if (_cockpitBottomLeftObj == null)
			{
				return true;
			}
			// Otherwise the bottom-left object's own end-animation flag decides.
			return _cockpitBottomLeftObj.isFinishedEndAnim;
		}
	}
	/// <summary>処理中のタスクがあるか</summary>
	public bool hasTasks { get { return !_taskQ.isEmpty; } }

	/// <summary>
	/// 生成アイコンタイプ
	/// </summary>
	public enum ICON_TYPE
	{
		/// <summary>プレイヤーアイコン</summary>
		PLAYER,                     // プレイヤーアイコン
		/// <summary>参加プレイヤーアイコン</summary>
		REAL_PLAYER,                // 参加プレイヤーアイコン
		/// <summary>ダンジョンポイントアイコン</summary>
		DUNGEON_POINT,              // ダンジョンポイントアイコン
		/// <summary>移動ポイントアイコン</summary>
		SELECT_POINT,               // 移動ポイントアイコン
		/// <summary>次回限定ボーナス アイテム「攻撃+3」アイコン</summary>
		GOOD_JOB_LUCK,              // 次回限定ボーナス アイテム「攻撃」「防御」「闘魂」「包囲+3」アイコン
		/// <summary>ゲートアイコン</summary>
		ELIM_GATE_WINDOW,           // ゲートアイコン
		/// <summary>消滅者アイコン</summary>
		ELIMINATOR,					// 消滅者アイコン
		/// <summary>他のプレイヤーの次回限定ボーナスレシーバ</summary>
		GOODJOB_RECEIVER,			// 他のプレイヤーの次回限定ボーナスレシーバ
		/// <summary>クエストオーダー確認アイコン</summary>
		REQUEST_WINDOW_INFO,        // クエスト確認アイコン
		/// <summary>クエスト位置確認アイコン</summary>
		REQUEST_WINDOW_MAP,		    // クエスト位置確認アイコン
		/// <summary>自分状態ウィンドウアイコン</summary>
		INFO_CHANGE_WINDOW_PLAYER,  // 自分状態ウィンドウアイコン
		/// <summary>他のプレイヤー状態ウィンドウアイコン</summary>
		INFO_CHANGE_WINDOW_REAL_PC, // 他のプレイヤー状態ウィンドウアイコン
		/// <summary>ほかウィンドウアイコン</summary>
		REQUEST_WINDOW,             // ほかウィンドウアイコン
		/// <summary>左上矢印アイコン</summary>
		COMMON_ARROW_LEFT_TOP,      // 左上矢印アイコン
		/// <summary>右下矢印アイコン</summary>
		COMMON_ARROW_RIGHT_BOTTOM,  // 右下矢印アイコン
		/// <summary>左下矢印アイコン</summary>
		COMMON_ARROW_LEFT_BOTTOM,   // 左下矢印アイコン
		/// <summary>右上矢印アイコン</summary>
		COMMON_ARROW_RIGHT_TOP,     // 右上矢印アイコン
		// Other names the callers use for the values above.
		CFT_LU = COMMON_ARROW_LEFT_TOP,
		/// <summary>
		/// Each alias shares the value of its target. A boxed `CFT_RD` key therefore equals
		/// `COMMON_ARROW_RIGHT_BOTTOM` and finds the same entry in `ICON_NAMES` and `_iconHdls`.
		/// </summary>
		CFT_RD = COMMON_ARROW_RIGHT_BOTTOM,
		CFT_LD = COMMON_ARROW_LEFT_BOTTOM,
		CFT_RU = COMMON_ARROW_RIGHT_TOP,
	};
	/// <summary>
	/// ステート
	/// </summary>
	protected enum STATE
	{
		/// <summary>待機</summary>
		IDLE,						// 待機
		/// <summary>移動カード選択</summary>
		DISP_MOVE,					// 移動カード選択
		/// <summary>ソロ助力カード選択</summary>
		DISP_SOLO,					// ソロ助力カード選択
		/// <summary>複数人助力カード選択</summary>
		DISP_COOP,					// 複数人助力カード選択
		/// <summary>カードフォーカス</summary>
		FOCUS,						// カードフォーカス
	};
	/// <summary>
	/// Pairs a button key with its UI button, so that inspector-assigned arrays can go to the base
	/// class's generic `setButtonState` and `instantiateSelectionIcons` helpers.
	/// </summary>
	[Serializable]
	public class Button : AbstractUIRoot.IButton<MasterGameMainCockpitUIButtonState.BUTTON>
	{
		/// <summary>ボタンキー</summary>
		[SerializeField]
		private MasterGameMainCockpitUIButtonState.BUTTON _key;

		/// <summary>ボタン</summary>
		[SerializeField]
		private UIButtonCustom _button = null;

		/// <summary>ボタンキー</summary>
		public MasterGameMainCockpitUIButtonState.BUTTON key { get { return _key; } }

		/// <summary>ボタン</summary>
		public UIButtonCustom button { get { return _button; } }

		/// <summary>コンストラクタ</summary>
		/// <param name="key">キー</param>
		/// <param name="button">ボタン</param>
		public Button(MasterGameMainCockpitUIButtonState.BUTTON key, UIButtonCustom button)
		{
			// Lets code build a key/button pair without serialized data.
			_key = key;
			_button = button;
		}
	}

	/// <summary>画面タップ グレイ背景</summary>
	[SerializeField]
	protected GameObject _screenMask = null;

	/// <summary>UI操作ボタン</summary>
	[SerializeField]
	protected Button[] _buttons = null;
	/// <summary>ダンジョン報酬順次表示フロー</summary>
	[SerializeField]
	private DungeonResultTreasureConfirmFlow _dungeonResultTreasureConfirmFlow = null;

	/// <summary>各種アイコン</summary>
	[SerializeField]
	protected GameObject _iconRoot = null;

	/// <summary>コックピット下(右)部分</summary>
	protected CockpitBottomRightObject _cockpitBottomRightObj = null;
	/// <summary>ダンジョンフロア表示などコントローラ</summary>
	protected CockpitDungeonInfoDispController _cockpitDungeonInfoDisp = null;
	/// <summary>説明文コントローラ</summary>
	protected DescriptionController _descriptionController = null;
	/// <summary>説明文ボタン</summary>
	protected CommonInfoButton _infoButton = null;
	/// <summary>依頼打ち上げリロードコントローラ</summary>
	protected CockpitReloadWindowController _reloadWindowCtrl = null;
	/// <summary>ステータスフレームコントローラ</summary>
	protected StatusFrameController _statusFrameCtrl = null;
	/// <summary>インフォメーションコントローラ</summary>
	protected InfomationController _infoCtrl = null;
	/// <summary>ステップコントローラ</summary>
	protected StepController _stepController = null;
	/// <summary>右枠リストコントローラ</summary>
	protected CockpitRealPlayerListController _realPCListCtrl = null;
	/// <summary>コックピット右下部分</summary>
	protected GameMainCockpitBottomLeftObject _cockpitBottomLeftObj = null;
	/// <summary>キャラクター選択コントローラ</summary>
	protected CommonDialogCharacterSelect _commonCharaSelect = null;
	/// <summary>公開コックピット下部</summary>
	protected PublicViewingCockpitBottomObject _bottomObj = null;
	/// <summary>シーンリテラル</summary>
	protected GameMainScene _scene = null;

	/// <summary>ステート</summary>
	protected STATE _state = STATE.IDLE;
	/// <summary>次ステート</summary>
	protected STATE _nextState = STATE.IDLE;
	/// <summary>次引きタイプ</summary>
	protected PossessionCard.TYPE _posType = PossessionCard.TYPE.DECK;
	/// <summary>スタンバイOKボタンが押されたか</summary>
	protected bool _isReplyButtonPressed = false;
	/// <summary>生成されたオブジェクトのリスト</summary>
	protected List<IGameMainCockpitPrefab> _cockpitObjs = new List<IGameMainCockpitPrefab>();
	/// <summary>依頼リスト</summary>
	protected EnumBit64<DungeonPlay.REQUEST> _requests = new EnumBit64<DungeonPlay.REQUEST>();
	/// <summary>状態異常フラグ</summary>
	protected EnumBit64<AbstractUnit.CONDITION> _conditions = new EnumBit64<AbstractUnit.CONDITION>();
	/// <summary>耐性フラグ</summary>
	protected EnumBit32<BattleAttr.TOLERANCE> _tolerances = new EnumBit32<BattleAttr.TOLERANCE>();
	/// <summary>アイコンハンド</summary>
	private Hashtable _iconHdls = new Hashtable();
	/// <summary>アイコンリスト</summary>
	private List<AbstractCockpitIcon> _icons = new List<AbstractCockpitIcon>();
	/// <summary>右枠リスト</summary>
	protected CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE _rightListViewMode = CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.REALPC_LIST;
	/// <summary>初期化済みフラグ</summary>
	protected bool _isInit = false;
	/// <summary>アイコンロードframeを切る時用フラグ</summary>
	private bool _isLoadedIcon = false;
	/// <summary>ボタン状態データ</summary>
	private AbstractMasterUIButtonStateBase _buttonStateData = null;
	/// <summary>ヒロインダンジョン初回フラグ</summary>
	private bool _opendHeroDungeonInfo = false;
	/// <summary>ミッションリスト開閉許可フラグ</summary>
	private bool _enableMissionListOpen = false;

	//============================================================
	// MonoBehaviour function.
	//============================================================
	/// <summary>初期化</summary>
	public virtual void init(GameMainScene scene)
	{
		// `_isInit` is cleared before `base.init` so that the completion callback is the last
		// writer of the flag, whether it runs at once or later. `isFinishedLoading` stays false
		// until that callback runs.
		_isInit = false;
		// The scene and the screen mask are dereferenced just below and by most later methods.
		Sys.assert(scene != null, "GameMainScene is null.");
		Sys.assert(_screenMask != null, "ScreenMask is null.");
		base.init(() =>
		{
			_isInit = true;
		});
		// `_scene` is set after `base.init` but before anything reads it. The callbacks registered
		// next, and every queued task, reach the scene through this field.
		_scene = scene;
		// The mask starts hidden. After this it is shown only while an animation task runs,
		// through `setScreenMaskActive`.
		_screenMask.SetActive(false);
		//============================================================
		// (1)コールバック登録
		//============================================================
		// シーン開始時のUIアニメーション終了
		scene.exitStateActionList[(int)GameMainScene.STATE.LOADING] = exitLoading;
		// 無操作を検知したら呼ばれる(だいたいTweenEndで呼ばれる)
		scene.entryStateActionList[(int)GameMainScene.STATE.IDLE] = entryIdle;
		// プレイヤープロセスを開始したら呼ばれる
		scene.entryStateActionList[(int)GameMainScene.STATE.PLAYER_PROCESS] = entryPlayerProcess;
		// プレイヤープロセスを終了したら呼ばれる
		scene.exitStateActionList[(int)GameMainScene.STATE.PLAYER_PROCESS] = exitPlayerProcess;
		// 参加型プロセスを開始したら呼ばれる
		scene.entryStateActionList[(int)GameMainScene.STATE.REAL_PROCESS] = entryRealProcess;
		// 参加型プロセスを終了したら呼ばれる
		scene.exitStateActionList[(int)GameMainScene.STATE.REAL_PROCESS] = exitRealProcess;
		// スタンバイOKプロセスを開始したら呼ばれる
		scene.entryStateActionList[(int)GameMainScene.STATE.REPLY_PROCESS] = entryReplyProcess;
		// スタンバイOKプロセスを終了したら呼ばれる
		scene.exitStateActionList[(int)GameMainScene.STATE.REPLY_PROCESS] = exitReplyProcess;

		//============================================================
		// (2)アイコンロード
		//============================================================
		loadIcon();

		// リロードウィンドウの使用可否チェック
		_reloadWindowCtrl.isUsable = (card, list) =>
		{
			// Rule for whether the reload window treats a card as usable: a missing card counts as
			// usable, and any other card is asked `isEffective` against the captured `scene`.
			// `init` dereferences `_reloadWindowCtrl` here, so that controller must already have
			// been captured by `onCreatedPrefab`.
			if (card == null) return true;
			// `exitLoading` installs the same rule on the hand-card controller, so both views
			// judge cards alike.
			return card.isEffective(scene, list);
		};
	}

	/// <summary>Update</summary>
	public void update()
	{
		// Advances `_taskQ`. Queued animations, icon loading, dialogs and deferred state changes
		// in this class make progress only through this call.
		_taskQ.execute();
	}

	/// <summary>削除</summary>
	public void destroy()
	{
		// Destruction is the same cleanup as `end`.
		end();
	}

	/// <summary>生成破棄した後に呼ばれる.Clear系は呼びたい側から呼ぶ</summary>
	public override void end()
	{
		// アイコン削除
		foreach( var icon in _icons )
		{
			// Entries already destroyed are skipped, so one dead icon does not stop the others
			// from being ended.
			if( icon == null ){ continue; }
			// Each live icon is ended immediately rather than through its normal finish.
			icon.forceEnd();
		}

		// アイコン削除
		_icons.Clear();
		// Each prefab registered by `onCreatedPrefab` gets its own end call before the list is
		// cleared.
		foreach (var obj in _cockpitObjs)
		{
			obj.end();
		}
		_cockpitObjs.Clear();
		// The base cockpit is torn down last, after the objects it created have been ended.
		base.end();
	}

	/// <summary>ロードが終了したか</summary>
	/// <returns>true...終了</returns>
	public bool isFinishedLoading()
	{
		// Loading counts as finished only when four things hold: the base init callback has fired,
		// `loadIcon`'s batch has completed, the base UI resources are loaded, and every cockpit
		// prefab reports `isLoaded`.
		if (!_isInit) return false;
		// Set by `loadIcon`'s completion callback once all requested icon prefabs have finished
		// loading.
		if (!_isLoadedIcon) return false;
		// `isLoadedUiResources` comes from the base cockpit.
		if (!isLoadedUiResources) return false;

		// With no prefabs registered yet, this loop adds no condition and the three flags above
		// decide alone.
		foreach (var obj in _cockpitObjs)
		{
			// A single prefab still loading is enough to report the whole cockpit as not loaded.
			if (!obj.isLoaded) return false;
		}
		// All checks passed.
		return true;
	}

	/// <summary>ロード完了時の呼出し処理</summary>
	public void onLoaded()
	{
		// Unity's object truth test skips this when the character-select prefab was never created
		// or has been destroyed.
		if (_commonCharaSelect)
		{
			// Routes picks in the character list to `selectCharacter`, which changes the scene's
			// character and reports the id back.
			_commonCharaSelect.init(selectCharacter);
		}
	}

	//============================================================
	// function.
	//============================================================
	/// <summary>プレイヤープロセスを開始したときに呼ばれる</summary>
	public void entryPlayerProcess()
	{
		// Puts the cockpit into the player-process layout: it hides the reply knob and the cancel
		// button, removes any focused card, and disables taps on map, player and eliminator icons
		// until `entryIdle` turns them back on.
		_cockpitBottomLeftObj.handCardCtrl.entryPlayerProcess();

		// つまみを見えなくする
		_cockpitBottomLeftObj.replyChargerCtrl.exit();

		// キャンセルボタンを非アクティブにする
		frameOutCancelButton();

		// The hand-card controller is notified of the end of the player process here as well as in
		// `exitPlayerProcess`.
		_cockpitBottomLeftObj.handCardCtrl.exitPlayerProcess();
		// While a card is focused, the cards are animated off by `addAfterFocusFrameOutTasks`,
		// which sets both states straight to IDLE. It does not return to the list state that
		// focusing stored in `_nextState`.
		if (_state == STATE.FOCUS)
		{
			// A fresh task list, so the frame-out runs as one queued unit.
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			// Only the focused case needs the extra animation.
			addAfterFocusFrameOutTasks(tasks);
			// Queued, not run at once; it plays as `update` advances the queue.
			_taskQ.add(tasks);
		}

		// ダンジョンポイントアイコンのタッチを設定
		_scene.dungeonCtrl.setDungeonPointIconButtonsEnabled(false);

		// 参加プレイヤーのアイコンタッチを設定
		setRealPlayerIconButtonsEnabled(false);

		// 消滅者アイコン操作停止
		setEliminatorIconButtonsEnabled(false);

		// ヒロインダンジョン情報
		openHeroDungeonInformation();
	}

	/// <summary>プレイヤープロセスを終了したときに呼ばれる</summary>
	public void exitPlayerProcess()
	{
		// The right list is emptied and reset to the requester view. `entryIdle` then shows that
		// view through `changeList(_rightListViewMode)`.
		_realPCListCtrl.clearRealPCList();
		// Resetting the mode here means a mission list left open during the turn comes back as the
		// requester list.
		_rightListViewMode = CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.REALPC_LIST;

		// Tells the hand-card controller that the player process has finished.
		_cockpitBottomLeftObj.handCardCtrl.exitPlayerProcess();

		// ステップスクロールを終了する
		setStepActive(false);
	}

	/// <summary>
	/// 移動アイテム選択プロセス 全体マップ ステートに遷移 メッセージウィンドウの遷移をフェードへ
	/// </summary>
	/// <returns>処理実行可否</returns>
	public bool selectMove()
	{
		// Opens, closes or switches to the move-card list, always starting from the deck pile.
		// `processByState` decides which of these applies.
		return processByState( STATE.DISP_MOVE, PossessionCard.TYPE.DECK );
	}

	/// <summary>
	/// 一人助力プロセス
	/// </summary>
	/// <returns>処理実行可否</returns>
	public bool selectSolo()
	{
		// Same as `selectMove`, for solo assist cards.
		return processByState( STATE.DISP_SOLO, PossessionCard.TYPE.DECK );
	}

	/// <summary>
	/// 全員助力プロセス
	/// </summary>
	/// <returns>処理実行可否</returns>
	public bool selectCoop()
	{
		// Same as `selectMove`, for co-op assist cards; only this state enables the class (skill)
		// button.
		return processByState( STATE.DISP_COOP, PossessionCard.TYPE.DECK );
	}

	/// <summary>
	/// デッキに切り替え
	/// </summary>
	/// <returns>処理実行可否</returns>
	public bool selectDeck()
	{
		// Switches the open list to the deck pile. `processByPosType` returns false when the deck
		// is already the current pile.
		return processByPosType( _state, PossessionCard.TYPE.DECK );
	}

	/// <summary>
	/// クラスに切り替え
	/// </summary>
	/// <returns>処理実行可否</returns>
	public bool selectClass()
	{
		// Switches the current list to class cards.
		return processByPosType( _state, PossessionCard.TYPE.CLASS );
	}

	/// <summary>
	/// プライズに切り替え
	/// </summary>
	/// <returns>処理実行可否</returns>
	public bool selectPrize()
	{
		// Switches the current list to prize cards.
		return processByPosType( _state, PossessionCard.TYPE.PRIZE );
	}

	/// <summary>
	/// カードリロード
	/// </summary>
	/// <returns>処理実行可否</returns>
	public bool selectShuffle()
	{
		// Reshuffling needs an idle queue and an open card list. From IDLE or FOCUS the call is
		// refused.
		if( !_taskQ.isEmpty )
		{
			// A queue that is not empty means an animation or dialog is still running.
			return false;
		}
		// Only the three list states have cards on screen to reshuffle.
		if( _state != STATE.DISP_MOVE && _state != STATE.DISP_SOLO && _state != STATE.DISP_COOP )
		{
			// No dialog is shown in this case.
			return false;
		}

		// The confirmation text comes from the locale master.
		var master = SingletonBase<DataManager>.getInstance().masterLocale;

		// Two-button confirmation; only the right (yes) button has a callback.
		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		// Title of the confirmation dialog.
		param.titleLabel = master.get( LocaleDef.COMMON.COCKPIT_CONFIRM_RESHUFFLE_TITLE ).msg;
		// Body text of the confirmation dialog.
		param.contentLabel = master.get( LocaleDef.COMMON.COCKPIT_CONFIRM_RESHUFFLE_BODY ).msg;
		// The left button is "no" and queues nothing.
		param.leftButton.label = master.get( LocaleDef.COMMON.COMMON_NO ).msg;
		// The right button is "yes" and triggers the reshuffle below.
		param.rightButton.label = master.get( LocaleDef.COMMON.COMMON_YES ).msg;
		// Runs only when the player confirms. `_state` and `_posType` are read at that moment, not
		// when the dialog opened.
		param.rightButton.callback = () =>
		{
			// The tasks form one unit: slide the cards out, reshuffle on the server, slide the new
			// cards in.
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			// `changePosType` is true so the hand treats this as a rewrite of the same list, and
			// the mask covers the swap.
			addFrameOutTasks( tasks, true, true );
			// Waits for the scene's shuffle call to succeed before the new cards are drawn.
			addShuffleTask( tasks, _state, _posType );
			// `isForce` is true so `addFrameInTasks` does not bail out on its own busy check while
			// the queue is in use.
			addFrameInTasks( tasks, _state, _posType, true, true, true );
			// Added from inside the dialog callback, behind whatever is already queued.
			_taskQ.add( tasks );
		};
		// The method returns true once the dialog is queued, whatever the player then answers.
		_taskQ.add( new GameMainWaitDialogTask( param ) );

		// True means the confirmation was queued, not that the shuffle happened.
		return true;
	}

	/// <summary>依頼人リストオープン</summary>
	/// <returns>処理実行結果</returns>
	public virtual bool? openRealPCList()
	{
		// リロードウィンドウがオープン中なら処理を行わない
		if( _reloadWindowCtrl.isStartFramin() )
		{
			// Null means the request was refused. A bool result means tasks were queued, with true
			// when the requester list is expected to end up open.
			return null;
		}
		// 処理中なら何もしない
		if (!_taskQ.isEmpty)
		{
			// Another operation is still animating.
			return null;
		}
		// フォーカス時なら何もしない
		if (_state == STATE.FOCUS)
		{
			// Lists cannot be switched while a card is focused.
			return null;
		}

		// Built in two phases: an optional close of the mission list, then the toggle of the
		// requester list.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// ミッションリストが開いている場合のみ
		bool isBeforeMissionListOpened = ( _rightListViewMode == CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.MISSION_LIST && _realPCListCtrl.opened );
		// リスト開く前にどちらのリストも閉じる必要がある
		if( isBeforeMissionListOpened )
		{
			// When the mission list is showing, it is closed first and a pause follows, so the
			// panel visibly closes before it reopens with different content. Cell colliders stay
			// off while the panel moves, so taps cannot land on moving cells.
			tasks.Add(new Task(
				init: () =>
				{
					// リストのコライダー設定
					_realPCListCtrl.setCellsCollider( false );
					//リスト閉じる
					_realPCListCtrl.switchOpen();
					// リロードウィンドウが開いていれば閉じる
					if( _reloadWindowCtrl.opened )
					{
						// Closing the reload window here keeps only one side panel open at a time.
						_reloadWindowCtrl.switchOpen();
					}
				},
				update: () =>
				{
					// The task stays current while the panel's frame animation is running.
					if (_realPCListCtrl.isStartFramin()) return TaskSystem.RESULT.RETRY;
		
					// リストのコライダー設定
					_realPCListCtrl.setCellsCollider( true );
					// The animation has finished, so the cells accept taps again.
					return TaskSystem.RESULT.NEXT;
				}));
			
			// 待ち時間
			tasks.Add( new WaitTimeTask( _realPCListCtrl.changeListInterval ) );
		}
		// `switchOpen` is used as a toggle. After the close above it reopens the panel. If the
		// requester list was already open, this same step closes it. If the panel was closed, it
		// opens.
		tasks.Add(new Task(
			init: () =>
			{
				// リストの内容を依頼人リストにする
				_rightListViewMode = CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.REALPC_LIST;
				// The list content is switched before the panel moves, so the panel opens with the
				// requester rows.
				_realPCListCtrl.changeList( _rightListViewMode );
				// リストのコライダー設定
				_realPCListCtrl.setCellsCollider( false );
				//リスト開く
				_realPCListCtrl.switchOpen();
				// リロードウィンドウが開いていれば閉じる
				if( _reloadWindowCtrl.opened )
				{
					// The reload window is closed again in case it opened between queuing and
					// running.
					_reloadWindowCtrl.switchOpen();
				}
			},
			update: () =>
			{
				// Wait for the open or close animation before re-enabling taps.
				if (_realPCListCtrl.isStartFramin()) return TaskSystem.RESULT.RETRY;

				// リストのコライダー設定
				_realPCListCtrl.setCellsCollider( true );
				// The requester list is now settled.
				return TaskSystem.RESULT.NEXT;
			}));

		// Both phases run in order as one queued unit.
		_taskQ.add( tasks );

		// Read as soon as the tasks are queued. The result is true when a mission list is being
		// replaced or the panel reads as closed (so the toggle opens it), and false when an open
		// requester list is about to be closed.
		return isBeforeMissionListOpened || !_realPCListCtrl.opened;
	}

	/// <summary>右下大枠非表示</summary>
	/// <param name="active">表示フラグ</param>
	public void setBottomLeftActive( bool active )
	{
		// Shows or hides the whole bottom-left object at once, with no frame animation and no
		// state change.
		_cockpitBottomLeftObj.gameObject.SetActive( active );
	}

	/// <summary>クエストオーダーリストオープン</summary>
	/// <returns>処理実行結果</returns>
	public bool? openMissionList()
	{
		// リロードウィンドウがオープン中なら処理を行わない
		if( _reloadWindowCtrl.isStartFramin() )
		{
			// Null means refused. The checks mirror `openRealPCList`, plus the mission-list
			// permission.
			return null;
		}
		// 処理中なら何もしない
		if (!_taskQ.isEmpty)
		{
			// Another operation is still in progress.
			return null;
		}
		// フォーカス時なら何もしない
		if (_state == STATE.FOCUS)
		{
			// Lists cannot be switched while a card is focused.
			return null;
		}
		// `addSetEnableMissionListOpenTasks` grants the permission and `entryIdle` withdraws it,
		// so the mission list opens only between those two points.
		if (!_enableMissionListOpen)
		{
			// Refused until a task has granted the permission.
			return null;
		}

		// Same two-phase shape as `openRealPCList`. When the requester list is showing, it is
		// closed and the pause runs before the panel toggles into the mission view.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// 依頼人リストが開いている場合のみ
		bool isBeforeRealPCListOpened = ( _rightListViewMode == CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.REALPC_LIST && _realPCListCtrl.opened );
		// リスト開く前にどちらのリストも閉じる必要がある
		if( isBeforeRealPCListOpened )
		{
			// Closes the open requester list and the reload window. Colliders stay disabled until
			// the animation ends.
			tasks.Add(new Task(
				init: () =>
				{
					// リストのコライダー設定
					_realPCListCtrl.setCellsCollider( false );
					//リスト閉じる
					_realPCListCtrl.switchOpen();
					// リロードウィンドウが開いていれば閉じる
					if( _reloadWindowCtrl.opened )
					{
						_reloadWindowCtrl.switchOpen();
					}
				},
				update: () =>
				{
					// Hold the queue until the close animation finishes.
					if (_realPCListCtrl.isStartFramin()) return TaskSystem.RESULT.RETRY;
		
					// リストのコライダー設定
					_realPCListCtrl.setCellsCollider( true );
					// Panel closed; cells are tappable again.
					return TaskSystem.RESULT.NEXT;
				}));
			
			// 待ち時間
			tasks.Add( new WaitTimeTask( _realPCListCtrl.changeListInterval ) );
		}
		// Switches the content to missions, then toggles the panel. This opens it after a close,
		// or closes an already-open mission list.
		tasks.Add(new Task(
			init: () =>
			{
				// リストの内容をミッションリストにする
				_rightListViewMode = CockpitRealPlayerListController.RIGHT_LIST_VIEW_MODE.MISSION_LIST;
				// The content changes before the panel moves.
				_realPCListCtrl.changeList( _rightListViewMode );
				// リストのコライダー設定
				_realPCListCtrl.setCellsCollider( false );
				//リスト開く
				_realPCListCtrl.switchOpen();
				// リロードウィンドウが開いていれば閉じる
				if( _reloadWindowCtrl.opened )
				{
					// Keeps the reload window from staying open beside the list.
					_reloadWindowCtrl.switchOpen();
				}
			},
			update: () =>
			{
				// Wait for the panel's animation to end.
				if (_realPCListCtrl.isStartFramin()) return TaskSystem.RESULT.RETRY;

				// リストのコライダー設定
				_realPCListCtrl.setCellsCollider( true );
				// The mission list is settled.
				return TaskSystem.RESULT.NEXT;
			}));

		// Queued as one unit.
		_taskQ.add( tasks );

		// True when a requester list is being replaced or the panel is closed. False when an open
		// mission list is about to be closed.
		return isBeforeRealPCListOpened || !_realPCListCtrl.opened;
	}

	/// <summary>他ウィンドウ ボタン</summary>
	/// <returns>処理実行結果</returns>
	public override bool? selectOpenReloadwindow()
	{
		// 枠ウィンドウにフォーカスがあれば、処理を行わない
		if( _realPCListCtrl.isStartFramin() )
		{
			// Refusals return false here, the same value as a request that closes the window.
			return false;
		}
		// 処理中なら何もしない
		if( !_taskQ.isEmpty )
		{
			// Another operation is in progress.
			return false;
		}
		// フォーカス時なら何もしない
		if (_state == STATE.FOCUS)
		{
			// The reload window cannot be toggled while a card is focused.
			return false;
		}

		// A single task: toggle the reload window, close the side list, and wait for the
		// animation.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// Colliders are off during the move. An open right-hand list is closed so the two panels
		// do not overlap.
		tasks.Add(new Task(
			init: () =>
			{
				// リストのコライダー設定
				_reloadWindowCtrl.setObjsCollider( false );
				// リストを開く
				_reloadWindowCtrl.switchOpen();
				// 枠のリストが開いていれば閉じる
				if( _realPCListCtrl.opened )
				{
					// Only toggled when it reads as open, so a closed list is not opened by
					// mistake.
					_realPCListCtrl.switchOpen();
				}
			},
			update: () =>
			{
				// Hold the queue while the reload window is animating.
				if (_reloadWindowCtrl.isStartFramin()) return TaskSystem.RESULT.RETRY;

				// リストのコライダー設定
				_reloadWindowCtrl.setObjsCollider( true );
				// Motion done; window objects accept taps again.
				return TaskSystem.RESULT.NEXT;
			}));

		_taskQ.add( tasks );

		// Read right after queuing: true when the window was closed, so the toggle is expected to
		// open it.
		return !_reloadWindowCtrl.opened;
	}

	/// <summary>アイテム選択ウィンドウオープン</summary>
	/// <param name="dispEffectTypes">ダイアログ表示効果対象</param>
	/// <returns>処理可否</returns>
	public override bool dispItemDialog(EnumBit32<MasterItem.EFFECT_TYPE> dispEffectTypes=null)
	{
		// Only item effects in the base class's `PERMIT_ITEM_EFFECT_TYPE` are allowed, optionally
		// narrowed to `dispEffectTypes`.
		ItemDialogParam param = new ItemDialogParam(
			null,
			dispEffectTypes,
			PERMIT_ITEM_EFFECT_TYPE,
			null,
			null,
			true
			);
		// Using an item is handed to the scene, along with the dialog's callback.
		param.callUse = ( item, callback ) =>
		{
			// The scene decides what the item does.
			scene.onUseItem( item, callback );
		};
		// On close, the bottom frame and the reply knob come back, reversing the hide tasks queued
		// below.
		param.onClose = () =>
		{
			// Bottom panels slide back in.
			playBottomStartTweenList();
			// The reply knob returns.
			_cockpitBottomLeftObj.replyChargerCtrl.entry();
		};
		// On end, button states are rebuilt from three sources, applied in order so later ones
		// override earlier ones. First the per-turn card-use counts (`setButtonState()`), then the
		// stored master button data, then the condition seals.
		param.onEnd = () =>
		{
			// リプレイボタンのアニメーションを戻す処理
			setButtonState();
			// Reapplies the last master button state, which may have been changed while the dialog
			// was open.
			setButtonState( _buttonStateData );
			// ボタン再操作可否データの反映
			buttonCtlByCondition();
		};

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// If the base class refuses the dialog, nothing is queued, including the hide tasks below.
		if( !addDispItemDialogTasks( tasks, param ) )
		{
			// Dialog not shown.
			return false;
		}

		// Waitの付け替え
		TaskSystem.Tasks addTasks = new TaskSystem.Tasks();
		// These hide tasks are queued before the dialog tasks, so the bottom frame and knob slide
		// out first.
		addTasks.Add(new Task(
			init: () =>
			{
				playBottomEndTweenList();
			}));
		// Separate task so the knob's exit follows the frame-out call.
		addTasks.Add(new Task(
			init: () =>
			{
				// The reply knob slides out.
				_cockpitBottomLeftObj.replyChargerCtrl.exit();
			}));
		// Open card lists are slid out too, with `changePosType` false because this is not a
		// rewrite of the list.
		bool isTargetState = ( _state == STATE.DISP_MOVE || _state == STATE.DISP_SOLO || _state == STATE.DISP_COOP );
		if( isTargetState )
		{
			// `addFrameOutTasks` adds nothing unless a list is open, so this is safe to call from
			// any list state.
			addFrameOutTasks( addTasks, false, true );
		}
		// Hide tasks first.
		_taskQ.add( addTasks );

		// Then the dialog tasks.
		_taskQ.add(tasks);

		// True means the dialog and its lead-in were queued.
		return true;
	}

	/// <summary>カクビットのアイコン生成</summary>
	/// <param name="iconType">種類</param>
	/// <param name="onCreated">生成された</param>
	public void cockpitIconCreate( ICON_TYPE iconType, Action<GameObject> onCreated )
	{
		// No handle recorded yet means `loadIcon`'s task has not started this type's load. The
		// call is re-queued as a task with the same arguments, so it is tried again when the queue
		// reaches it. Every `ICON_TYPE` value, aliases included, has an `ICON_NAMES` entry.
		if (!_iconHdls.ContainsKey(iconType))
		{
			// ロードが終わったら呼び直し
			_taskQ.add(new Task(init: () =>
			{
				// Same arguments, retried later; `onCreated` fires only from a successful pass.
				cockpitIconCreate(iconType, onCreated);
			}));
			// The caller gets nothing synchronously in this case.
			return;
		}


		// ハンドルを取得
		Sys.assert(_iconHdls.ContainsKey(iconType), "unknown icon prefab name. " + iconType);
		// The handle is stored when the load starts, so it can be present before the resource
		// finishes loading.
		IHandle handle = _iconHdls[iconType] as IHandle;
		// A missing handle ends the call quietly and `onCreated` is not called.
		if (handle == null) return;

		// ロードリソース取得
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// Fetches the loaded prefab for the handle.
		GameObject loadObj = rm.getResource<GameObject>(handle);
		// Asserts that the resource exists before it is instantiated.
		Sys.assert(loadObj != null, "failed getResource " + iconType);

		// 生成
		GameObject icon = UnityEngine.Object.Instantiate(loadObj) as GameObject;
		// Parented under the icon root, keeping its local transform and without changing its
		// layer.
		icon.transform.SetParentKeepingLocalWithoutLayer(_iconRoot.transform);
		AbstractCockpitIcon cockpitIcon = icon.GetComponent<AbstractCockpitIcon>();
		// Only instances carrying `AbstractCockpitIcon` are tracked. Plain objects are still
		// passed to `onCreated` but are not ended by `end()`.
		if (cockpitIcon != null)
		{
			// Tracked so `end()` can force-end it.
			_icons.Add(cockpitIcon);
			// The icon's end callback removes it from `_icons` through `onEndCockpitIcon`.
			cockpitIcon.onEndCB = onEndCockpitIcon;
			// Hands the icon this class's private `addTasks`, so it can push tasks into the
			// cockpit queue.
			cockpitIcon.setCB(addTasks);
		}

		// The created object goes to the caller even when it has no cockpit icon component.
		onCreated(icon);
	}

	/// <summary>スタンバイOKプロセスを開始したときに呼ばれる</summary>
	public void entryReplyProcess()
	{
		// 移動中は画面外へ
		bool isTargetState = ( _state == STATE.DISP_MOVE || _state == STATE.DISP_SOLO || _state == STATE.DISP_COOP );
		// During standby, an open card list is slid out first. The mask is shown by a later task,
		// because the frame-out's end step hides the mask again.
		if( isTargetState )
		{
			// Frame-out unit for the open list.
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			// `changePosType` false: the list is closing, not being rewritten.
			addFrameOutTasks( tasks, false, true );
			// Queued before the mask task.
			_taskQ.add( tasks );
		}
		// Runs after any queued frame-out, so the mask stays on for the whole reply process.
		_taskQ.add(new Task(init: () =>
		{
			// 暗幕オブジェクトをアクティブにする
			setScreenMaskActive( true );
			// The charger is told that the reply process started.
			_cockpitBottomLeftObj.replyChargerCtrl.onStartReplyProcess();
		}));
	}

	/// <summary>スタンバイOKプロセスを終了したときに呼ばれる</summary>
	public void exitReplyProcess()
	{
		// Deferred through the queue so it runs after pending animations. The charger is told
		// first, then the mask is removed.
		_taskQ.add(new Task(init: () =>
		{
			// The charger is told that the reply process ended.
			_cockpitBottomLeftObj.replyChargerCtrl.onEndReplyProcess();
			// 暗幕オブジェクトを非アクティブにする
			setScreenMaskActive( false );
		}));
	}

	/// <summary>スタンバイOKボタンを押したときに呼ばれる</summary>
	/// <returns>処理できたか</returns>
	public bool onPressReplyButton()
	{
		//書き換え終了していない場合は処理を行わない
		if (!_cockpitBottomLeftObj.isFrameInEnded()) return false;

		// まだ閉じる処理中の場合は処理をしない
		if (!_cockpitBottomLeftObj.isFrameOutEnded()) return false;

		// 処理中なら処理しない
		if (!_taskQ.isEmpty) return false;

		// 待機処理中でなければ何も行わない
		if (!_scene.isIdle) return false;

		// スタンバイOKボタンを押したときに押された判定になっていた場合は処理を行わない
		if (_isReplyButtonPressed) return false;

		// リプレイゲージがまだ出現中の場合は次の処理をしない
		if (!_cockpitBottomLeftObj.replyChargerCtrl.isEndGaugeEntryStart()) return false;

		// リプレイゲージがまだたまていない場合は処理を行わない
		if (!_cockpitBottomLeftObj.replyChargerCtrl.isEndGaugeEntryEnd()) return false;

		// Reached only after every guard above passes. The charger can still refuse the press, and
		// then nothing changes.
		if (!_cockpitBottomLeftObj.replyChargerCtrl.onPressButton())
		{
			// Press rejected by the charger.
			return false;
		}

		// Marks a press in progress. Further presses are refused until `onClickReplyButton` clears
		// this after a successful release.
		_isReplyButtonPressed = true;

		// The item and info buttons are disabled while the knob is held. `entryIdle` re-enables
		// the info button and, through `buttonCtlByCondition`, the item button.
		_cockpitBottomRightObj.setItemButtonEnabled( false );
 		// 説明文ボタン処理
		_infoButton.setInfoButtonEnabled(false);
		// Press accepted.
		return true;
	}

	/// <summary>スタンバイOKボタンを離したときに呼ばれる</summary>
	/// <returns>処理できたか</returns>
	public bool onClickReplyButton()
	{
		// A release counts only after an accepted press.
		if (!_isReplyButtonPressed) return false;

		// If the charger rejects the release, the pressed flag stays set, so new presses are
		// refused until a release succeeds.
		if (!_cockpitBottomLeftObj.replyChargerCtrl.onClickButton()) return false;

		// Ready for the next press.
		_isReplyButtonPressed = false;

		// Release accepted.
		return true;
	}

	/// <summary>フレームインリプレイゲージ</summary>
	public void frameInReplyButton()
	{
		// Brings the reply knob into view.
		_cockpitBottomLeftObj.replyChargerCtrl.entry();
	}

	/// <summary>ダンジョン報酬獲得演出を生成</summary>
	/// <param name="tasks">追加先</param>
	/// <param name="character">キャラクター</param>
	public void addDungeonExitTasks( TaskSystem.Tasks tasks, PlayerCharacter character )
	{
		//============================================================
		// (1)報酬獲得
		//============================================================
		tasks.Add( new GameMainDungeonResultPrizeConfirmTask( SingletonBase<DataManager>.getInstance().player.getMine(), character, _dungeonResultTreasureConfirmFlow ) );

		//============================================================
		// (2)ランキング報酬獲得
		//============================================================
		addRankingResultTasks( tasks );

		//============================================================
		// (3)ヒロインダンジョン報酬獲得
		//============================================================
		if( SingletonBase<DataManager>.getInstance().masterDungeonRequire.isHeroDungeon( character.dungeon.dungeonId ) )
		{
			// Hero-dungeon rewards come from master data for the character's dungeon. Each reward
			// becomes a `Treasure` and gets its own dialog, after the prize and ranking tasks
			// added above.
			MasterDungeonReward[] rewards = SingletonBase<DataManager>.getInstance().masterDungeon.get( character.dungeon.dungeonId ).rewards;
			// A dungeon with no reward array adds nothing.
			if( rewards != null )
			{
				// A nested queue holding one dialog task per reward, added to `tasks` as a single
				// entry.
				TaskQueue TaskQueue = new TaskQueue( null, null );
				// The dialog's dungeon name comes from the scene's player character, not from the
				// `character` argument.
				var dungeon = SingletonBase<DataManager>.getInstance().dungeon.get( _scene.unitCtrl.playerCtrl.chara.dungeon.dungeonId ).m;
				// One dialog per reward entry, in array order.
				foreach( var reward in rewards )
				{
					// Converts the reward's type, id and count into a treasure for display.
					Treasure treasure = Gift.exchangeGiftToTreasure( reward.type, reward.id, reward.num );
					// Queued in the nested queue.
					addHeroDungeonPrizeConfirmTasks( TaskQueue, treasure, dungeon.name );
				}

				// The nested queue goes after the ranking results.
				tasks.Add( TaskQueue );
			}
		}
	}

	/// <summary>キャラ選択リスト オープン</summary>
	/// <param name="isStartOpenCharacterUI">開始地点が演出を持つか</param>
	/// <returns>処理可否</returns>
	public bool characterListOpen( bool isStartOpenCharacterUI )
	{
		// 処理中は何もしない
		if( !_taskQ.isEmpty )
		{
			// The character list cannot open while another operation is running.
			return false;
		}

		// Only with the start-effect flag is the tutorial told about the idle timing, so it can
		// lift its overlay.
		if( isStartOpenCharacterUI )
		{
			// 表暗転を開ける処理(チュートリアル用)
			_scene.tutorial.addTiming( TutorialDef.LOCATION.GAME_MAIN_STATE_IDLE, TutorialDef.TIMING.GAME_MAIN_STATE_IDLE_03 );
		}

		// 移動カードが開いている場合閉じる
		playBottomEndTweenList();
		
		// リプレイボタンオブジェクト移動
		_cockpitBottomLeftObj.replyChargerCtrl.exit();

		// 移動カードが開いている場合閉じる
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// The card list is closed if open. The character list below is opened at once, while this
		// frame-out is only queued.
		addFrameOutTasks( tasks, false, true );
		// Queued frame-out.
		_taskQ.add( tasks );

		// キャラ選択リストを開く処理
		_commonCharaSelect.characterListOpen();

		// True once the list has been asked to open.
		return true;
	}

	/// <summary>キャラ選択リスト クローズ</summary>
	/// <param name="isStartCloseCharacterUI">開始地点が演出を持つか</param>
	/// <returns>処理可否</returns>
	public bool characterListClose( bool isStartCloseCharacterUI )
	{
		// Same tutorial hook as when opening, with the closing timing.
		if( isStartCloseCharacterUI )
		{
			// 表暗転を開ける処理(チュートリアル用)
			_scene.tutorial.addTiming( TutorialDef.LOCATION.GAME_MAIN_STATE_IDLE, TutorialDef.TIMING.GAME_MAIN_STATE_IDLE_04 );
		}
		
		// キャラ選択リストを閉じる処理
		_commonCharaSelect.characterListClose();

		// Closing has no busy check and reports success.
		return true;
	}

	/// <summary>キャラ選択リスト 選択</summary>
	/// <param name="selectIcon">アイコン</param>
	/// <param name="selectResult">処理結果コールバック</param>
	/// <returns>処理可否</returns>
	public bool selectCharacter( CommonDialogCharacterSelectIcon selectIcon, Action<uint> selectResult )
	{
		// A null pick returns false and `selectResult` is not called.
		if( selectIcon == null )
		{
			// Nothing selected.
			return false;
		}

		// キャラ変更 ここでキャラ変更処理も入れる
		_scene.characterChange( selectIcon.characterId );

		// Called synchronously after the scene has switched characters.
		selectResult( selectIcon.characterId );

		// Selection handled.
		return true;
	}

	/// <summary>プライズの枚数更新</summary>
	public void updatePrizeNum()
	{
		// Picks the card type from the current list state. In IDLE and FOCUS there is no entry, so
		// nothing updates.
		if( CARD_TYPE.ContainsKey( _state ) )
		{
			// Cast back from the untyped Hashtable value.
			updatePrizeNum( (MasterCard.TYPE)CARD_TYPE[ _state ] );
		}
	}

	/// <summary>プライズの枚数更新</summary>
	/// <param name="type">カードの種類</param>
	public void updatePrizeNum( MasterCard.TYPE type )
	{
		PlayerCharacter pc = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		// The displayed prize count is the number of temporary possession cards of that type held
		// by the current character.
		_cockpitBottomLeftObj.handCardCtrl.setPrizeCount( pc.getTempPosCards( type ).Count );
	}

	/// <summary>消滅者のアイコンのボタン機能を設定する</summary>
	public void setEliminatorIconButtonsEnabled(bool isEnabled)
	{
		// Each unit from `getUnits(0)` is cast to `GameMainEliminatorUnit` by the foreach. Any
		// other type in the list throws `InvalidCastException`.
		List<ISceneUnit> list = _scene.unitCtrl.eliCtrl.getUnits(0);
		foreach (GameMainEliminatorUnit eliminator in list)
		{
			CockpitIconEliminator eliminatorIcon = eliminator.icon;
			// Units without an icon are skipped.
			if (eliminatorIcon != null)
			{
				// Enables or disables taps on the icon.
				eliminatorIcon.setButtonEnable(isEnabled);
			}
		}
	}

	/// <summary>参加プレイヤーのアイコンのボタン機能を設定する</summary>
	public void setRealPlayerIconButtonsEnabled(bool isEnabled)
	{
		// Same pattern for real-player units, each cast to `GameMainRealPlayerUnit`.
		List<ISceneUnit> list = _scene.unitCtrl.realCtrl.getUnits();
		// Every real-player unit is visited.
		foreach (GameMainRealPlayerUnit realPlayer in list)
		{
			CockpitIconRealPlayer realPlayerIcon = realPlayer.icon;
			// Units without an icon are skipped.
			if (realPlayerIcon != null)
			{
				// Enables or disables taps on the icon.
				realPlayerIcon.setButtonEnable(isEnabled);
			}
		}
	}

	/// <summary>HP更新を止める</summary>
	/// <param name="stop">更新を止めるかどうか</param>
	public void setStopUpdateHp(bool stop)
	{
		// Without a status frame there is nothing to pause.
		if( _statusFrameCtrl == null )
		{
			// Nothing to do.
			return;
		}

		// Toggles whether the status frame updates HP.
		_statusFrameCtrl.stopUpdateHp = stop;
	}

	/// <summary>状態異常更新を止める</summary>
	/// <param name="stop">更新を止めるかどうか</param>
	public void setStopUpdateCondition(bool stop)
	{
		// Pausing conditions means pausing both buff and debuff updates.
		setStopUpdateBuff(stop);
		setStopUpdateDebuff(stop);
	}

	/// <summary>バフ更新を止める</summary>
	/// <param name="stop">更新を止めるかどうか</param>
	public void setStopUpdateBuff(bool stop)
	{
		// Guards against a missing status frame.
		if( _statusFrameCtrl == null )
		{
			// Nothing to do.
			return;
		}

		// Toggles whether the status frame updates buffs.
		_statusFrameCtrl.stopUpdateBuff = stop;
	}

	/// <summary>デバフ更新を止める</summary>
	/// <param name="stop">更新を止めるかどうか</param>
	public void setStopUpdateDebuff(bool stop)
	{
		// Guards against a missing status frame.
		if( _statusFrameCtrl == null )
		{
			// Nothing to do.
			return;
		}

		// Toggles whether the status frame updates debuffs.
		_statusFrameCtrl.stopUpdateDebuff = stop;
	}

	/// <summary>バフ 発動 演出</summary>
	public void onBuff()
	{
		// Unlike the setters above, this has no null guard and needs the status frame to exist.
		_statusFrameCtrl.onBuff();
	}

	/// <summary>デバフ 発動 演出</summary>
	public void onDebuff()
	{
		// Also needs the status frame to exist.
		_statusFrameCtrl.onDebuff();
	}

	/// <summary>タップで離した場合にReplyゲージを元の位置に戻す</summary>
	public void frameOutReplyCharger()
	{
		// Returns the charger to its resting position after a tap release.
		_cockpitBottomLeftObj.replyChargerCtrl.frameOut();
	}

	/// <summary>フォーカス中のキャンセルボタン押下</summary>
	/// <returns>処理実行可否</returns>
	public bool selectCancelButton()
	{
		// Cancel works only with an idle queue while a card is focused.
		if( !_taskQ.isEmpty )
		{
			// Busy.
			return false;
		}
		// Not focused.
		if( _state != STATE.FOCUS )
		{
			// Nothing to cancel.
			return false;
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		// With FOCUS already confirmed this adds the focus-out task. The hand unfocuses and the
		// step view closes immediately, while the animation runs from the queue.
		if( addFocusOutTasks( tasks ) )
		{
			// The hand drops its focused card now.
			_cockpitBottomLeftObj.handCardCtrl.cardFocusOut();

			// The step view closes without waiting for the animation.
			setStepActive(false);
		}
		// An empty task list is not queued.
		if( tasks.Count > 0 )
		{
			// Queued focus-out.
			_taskQ.add( tasks );
		}

		// True whenever the checks above passed.
		return true;
	}

	/// <summary>ボタン状態 の設定</summary>
	/// <param name="data">データ</param>
	public override void setButtonState( AbstractMasterUIButtonStateBase data )
	{
		// Null data is ignored and the previously stored state stays in effect.
		if( data == null )
		{
			// Keeps the old state.
			return;
		}

		// `as` gives null for data of another class, and that null is passed on to the helper.
		MasterGameMainCockpitUIButtonState state = data as MasterGameMainCockpitUIButtonState;
		// Applies the state to this cockpit's own buttons first.
		setButtonState<MasterGameMainCockpitUIButtonState.BUTTON, MasterGameMainCockpitUIButtonState, Button>( state, _buttons );

		// Then to the buttons of every registered cockpit prefab.
		foreach (var obj in _cockpitObjs)
		{
			// Each prefab exposes its own button array.
			setButtonState<MasterGameMainCockpitUIButtonState.BUTTON, MasterGameMainCockpitUIButtonState, Button>(state, obj.gameMainCockpitButtons);
		}

		// Stored so `processByState` and the item dialog's `onEnd` can reapply it after their
		// animations.
		_buttonStateData = data;
	}

	/// <summary>ボタンのチュートリアルマスク の設定</summary>
	/// <param name="data">データ</param>
	/// <param name="onEnd">インスタンシエイトコールバック</param>
	public override void setButtonSelectionIcon( AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd )
	{
		// Creates tutorial selection icons for this cockpit's buttons, then for each prefab's
		// buttons, passing the same `onEnd` to every call.
		instantiateSelectionIcons<MasterGameMainCockpitUIButtonState.BUTTON, MasterGameMainCockpitUIButtonState, Button>( data as MasterGameMainCockpitUIButtonState, _buttons, onEnd);

		// Each registered prefab's buttons get icons too.
		foreach (var obj in _cockpitObjs)
		{
			// Same data and callback per prefab.
			instantiateSelectionIcons<MasterGameMainCockpitUIButtonState.BUTTON, MasterGameMainCockpitUIButtonState, Button>(data as MasterGameMainCockpitUIButtonState, obj.gameMainCockpitButtons, onEnd);
		}
	}

	/// <summary>インフォメーション のテキストを設定</summary>
	/// <param name="infoString">表示したい文字列</param>
	public void setInfoCtrlString( string infoString )
	{
		// 空っぽだったら設定しない
		if( infoString.Equals( string.Empty ) )
		{
			// An empty string is dropped. A null argument throws at the `Equals` call above.
			return;
		}

		// Queued on the information controller.
		_infoCtrl.addInfomation( infoString );
	}

	/// <summary>上の大枠がフレームインする演出を再生する</summary>
	public override void playBottomStartTweenList()
	{
		// Plays the base bottom tweens, then slides in each bottom and side panel. Any
		// hero-dungeon banner is closed, because it shares that area.
		base.playBottomStartTweenList();

		// Bottom-right panel slides in.
		_cockpitBottomRightObj.frameIn();
		// Info button slides in.
		_infoButton.frameIn();
		// Reload window slides in.
		_reloadWindowCtrl.frameIn();
		// Right-hand list slides in.
		_realPCListCtrl.frameIn();
		// Bottom-left panel slides in.
		_cockpitBottomLeftObj.frameIn();

		// Only acts if the banner was opened; `openHeroDungeonInformation` brings it back during
		// the player process.
		closeHeroDungeonInformation();
	}

	/// <summary>上の大枠がフレームアウトする演出を再生する</summary>
	public override void playBottomEndTweenList()
	{
		// Reverse of `playBottomStartTweenList`, without touching the hero banner.
		base.playBottomEndTweenList();

		// Bottom-right panel slides out.
		_cockpitBottomRightObj.frameOut();
		// Info button slides out.
		_infoButton.frameOut();
		// Reload window slides out.
		_reloadWindowCtrl.frameOut();
		// Right-hand list slides out.
		_realPCListCtrl.frameOut();
		// Bottom-left panel slides out.
		_cockpitBottomLeftObj.frameOut();
	}

	/// <summary>
	/// ヒロインダンジョン情報
	/// </summary>
	public void openHeroDungeonInformation()
	{
		// Reads the dungeon of the scene's player character.
		uint dungeonId = _scene.unitCtrl.playerCtrl.chara.dungeon.dungeonId;
		// Outside a hero dungeon this method does nothing.
		bool isHeroDungeon = SingletonBase<DataManager>.getInstance().masterDungeonRequire.isHeroDungeon(dungeonId);

		// Only hero dungeons show the banner.
		if (isHeroDungeon)
		{
			// The first call frames the banner in and sets the flag. Later calls only refresh its
			// label.
			if (!_opendHeroDungeonInfo)
			{
				// Label filled before the frame-in, so the banner appears with current data.
				_bottomObj.setLiveInfoLabel(_scene.dungeonCtrl.dungeon.heroDungeon);
				// Slides the banner in.
				_bottomObj.frameIn();
				// Cleared again by `closeHeroDungeonInformation` and by prefab initialisation.
				_opendHeroDungeonInfo = true;
			}
			else
			{
				// Already shown: only the label is updated.
				_bottomObj.setLiveInfoLabel(_scene.dungeonCtrl.dungeon.heroDungeon);
			}
		}
	}

	/// <summary>
	/// ヒロインダンジョン情報を閉じる
	/// </summary>
	public void closeHeroDungeonInformation()
	{
		// Only a banner that was opened is framed out, so repeated calls are harmless.
		if (_opendHeroDungeonInfo)
		{
			// Slides the banner out.
			_bottomObj.frameOut();
			// Allows the next open to frame it in again.
			_opendHeroDungeonInfo = false;
		}
	}

	/// <summary>参加プレイヤーリストを更新する</summary>
	public virtual void updateRealPCList()
	{
	}

	/// <summary>ステータスフレームの初期化</summary>
	public void initStatusFrameCtrl()
	{
		// Guards against a missing status frame.
		if( _statusFrameCtrl == null )
		{
			// Nothing to initialise.
			return;
		}

		// Loads the status frame from the current player character.
		_statusFrameCtrl.initByCurrentCharacter();
	}

	/// <summary>右リストの表示を更新する</summary>
	/// <param name="tasks">ITaskHolder</param>
	public bool addRightListUpdateTasks(ITaskHolder tasks)
	{
		// The refresh is deferred until the task runs, so it follows whatever was queued in
		// `tasks` before it. The result is always true.
		tasks.add(new Task(init: () =>
		{
			// Mission rows first.
			_realPCListCtrl.updateMissionList();
			// Then requester rows.
			_realPCListCtrl.updateRealPCList();
		}));

		// Nothing here can fail.
		return true;
	}

	/// <summary>ミッションリストを開けるようにする</summary>
	/// <param name="tasks">ITaskHolder</param>
	public bool addSetEnableMissionListOpenTasks(ITaskHolder tasks)
	{
		// Permission is granted only when the task runs. `entryIdle` withdraws it again.
		tasks.add(new Task(init: () =>
		{
			// `openMissionList` checks this flag.
			_enableMissionListOpen = true;
		}));

		// Always true.
		return true;
	}

	/// <summary>アイコン ロード処理</summary>
	protected void loadIcon()
	{
		// One task whose init starts an asynchronous load for each `ICON_NAMES` entry that has no
		// handle yet. Its update holds the queue until the batch's completion callback sets
		// `_isLoadedIcon`.
		_taskQ.add(new Task(
			init: () =>
			{
				// ロードするリソースの取得
				ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

				// ロードリスト
				List<Action<Action>> loadList = new List<Action<Action>>();

				// マルチタスク
				MultipleAction multipleAction = new MultipleAction();
				// Hashtable enumeration order is unspecified, so loads start in no fixed order.
				foreach (DictionaryEntry pair in ICON_NAMES)
				{
					// Keys are boxed `ICON_TYPE` values.
					ICON_TYPE iconTypeKey = (ICON_TYPE)pair.Key;
					// Types already loaded or loading are skipped, so a second call does not start
					// duplicate loads.
					if (_iconHdls.ContainsKey(iconTypeKey)) continue;

					// Prefab name to load.
					string name = pair.Value as string;
					// Entries without a name are skipped and get no handle.
					if (String.IsNullOrEmpty(name)) continue;

					// Each action starts one load and records its handle at once, before the
					// resource arrives. This is why `cockpitIconCreate` can find a handle whose
					// resource is not ready.
					loadList.Add(onFinishedOne =>
					{
						// ロードを実行
						IHandle hdl = rm.loadAsync<GameObject>( PathDef.PACK_TYPE.GAME_MAIN_COCKPIT, name, obj =>
						{
							// Signals this item's completion to the `MultipleAction` batch.
							onFinishedOne();
						});

						// ハンドルを記録
						_iconHdls.Add(iconTypeKey, hdl);
					});
				}

				// マルチアクション実行
				multipleAction.execute(loadList, () =>
				{
					// Set only after every action in the list has reported completion.
					_isLoadedIcon = true;
				});
			},
			update: () =>
			{
				// The task stays current until the batch finishes.
				return ( _isLoadedIcon ) ? TaskSystem.RESULT.NEXT : TaskSystem.RESULT.RETRY;
			}));
	}

	/// <summary>ロード終了時に行う処理</summary>
	protected virtual void exitLoading()
	{
		// 手札カードの設定を行う
		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;
		// Installs the card tap and long-press handlers and the same usability rule as the reload
		// window: a null card is usable, otherwise `isEffective` decides.
		handCardCtrl.init( onClickCard, ( card, list ) =>
		{
			if( card == null )
			{
				// No card means nothing to restrict.
				return true;
			}
			// The card decides for itself.
			return card.isEffective( scene, list );
		}, onLongPressCard );

		// The second `init` overload gives the hand the description controller used for card text.
		handCardCtrl.init( _descriptionController );

		// キャンセルボタンを非アクティブにする
		setCancelButtonActive(false);

        // 上大枠をフレームインさせる
        playTopStartTweenList();

		// インフォメーションを有効にする
		_infoCtrl.enabled = true;

		// タイムコントローラを表示
		_cockpitDungeonInfoDisp.dungeonTimeCtrl.enabled = true;
		// フロアコントローラを表示
		_cockpitDungeonInfoDisp.dungeonFloorCtrl.enabled = true;

		// スタンバイOKコンポーネントを表示する
		_cockpitBottomLeftObj.replyChargerCtrl.enabled = true;
	}

	/// <summary>アイドルになったときに呼ばれる</summary>
	protected virtual void entryIdle()
	{
		// Restores the idle cockpit. It closes the step view, withdraws mission-list permission,
		// refreshes the right list and the request/condition filters, re-enables icon taps and the
		// info button, clears any focus, and slides the bottom frame back in.
		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;
		// ステップコントローラを終了
		setStepActive(false);

		// ミッションリストの表示許可を戻す
		_enableMissionListOpen = false;

		// クエストの数表示のON,OFF
		_realPCListCtrl.missionDataOpenButtonCtl();

		// Shows whichever right list mode is current. `exitPlayerProcess` has reset it to the
		// requester list.
		_realPCListCtrl.changeList( _rightListViewMode );

		// 依頼人出現状況から必要依頼の状況を確認し、リロードウィンドウに通知する
		aggregationRequestsAndConditions();

		// バフデバフの定期更新を有効にする
		_statusFrameCtrl.setConditionBittpmEnable(true);

		// ダンジョンポイントアイコンのタッチを設定
		_scene.dungeonCtrl.setDungeonPointIconButtonsEnabled(true);

		// 参加プレイヤーのアイコンタッチを設定
		setRealPlayerIconButtonsEnabled(true);

		// 消滅者アイコン操作再開
		setEliminatorIconButtonsEnabled(true);

		// キャンセルボタンを非アクティブにする
		setCancelButtonActive(false);

		// A card still focused at idle is cleared. `ctlClassButtonActive(FOCUS)` turns the skill
		// button off, the focus-out animation is queued, and the hand drops its focus at once.
		if( _state == STATE.FOCUS )
		{
			// 前回のスキルボタンの状態を消す
			ctlClassButtonActive( _state );

			// ステップその他を消す
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			// Restores `_state` to the list state saved in `_nextState` when the task finishes.
			addFocusOutTasks( tasks );
			// Queued focus-out.
			_taskQ.add( tasks );

			// カードのフォーカスアウト
			handCardCtrl.focusOutProcess();
		}

		// コックピットのイン
		playBottomStartTweenList();

		// リプレイボタンのオブジェクト移動
		_cockpitBottomLeftObj.replyChargerCtrl.entry();

		// ステート取起き部分 リロードボタンのアニメーションを戻す処理
		handCardCtrl.ctlShuffleButtonDisp( true, ( _state != STATE.IDLE ) );

		// カードの書き換え
		handCardCtrl.ctlChangePosTypeButtonDisp( ( _state != STATE.IDLE ) );

		// リプレイボタンのアニメーションを戻す処理
		setButtonState();

		// 手守りボタン周りのアニメーション再生
		handCardCtrl.setCoopButtonAnim();

		// ボタン再操作可否データの反映
		buttonCtlByCondition();

		// 説明文ボタン処理
		_infoButton.setInfoButtonEnabled(true);

		//ステート取起き部分
		closeHeroDungeonInformation();
	}

	/// <summary>参加型プロセスを開始したときに呼ばれる</summary>
	protected void entryRealProcess()
	{
	}

	/// <summary>参加型プロセスを終了したときに呼ばれる</summary>
	protected void exitRealProcess()
	{
	}

	/// <summary> ステート切り替え処理</summary>
	/// <param name="state">ステート</param>
	/// <param name="posType">次引きカードの種類</param>
	/// <returns>処理実行可否</returns>
	protected bool processByState( STATE state, PossessionCard.TYPE posType )
	{
		// Refuses while any animation or dialog is queued.
		if( !_taskQ.isEmpty )
		{
			// Busy.
			return false;
		}

		// Card lists cannot change while the player has a request open.
		if (scene.unitCtrl.playerCtrl.isRequestOpen)
		{
			// Request open.
			return false;
		}

		// Collects the transition for one queue entry.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// Valid from IDLE or a list state; FOCUS is refused.
		bool isCurrentValid = ( _state == STATE.IDLE || _state == STATE.DISP_MOVE || _state == STATE.DISP_SOLO || _state == STATE.DISP_COOP );
		if( !isCurrentValid )
		{
			// Focused; nothing changes.
			return false;
		}

		// 「とばす」チュートリアルコールバック削除
		// 表表表暗転（クリア）解除　ボタン or ダンジョンステップ のチュートリアル
		SingletonBaseWithGameObject < NewTutorialManager>.getInstance().setEndWaitButton();

		// Updated at once, before the queued animations run, so later reads of `_posType` see the
		// new pile.
		_posType = posType;
		// Opening from IDLE: the list slides in, the skill button is set for the new state, and
		// the hand-count label fades in.
		if( _state == STATE.IDLE )
		{
			// The queue was checked empty above, so the non-forced busy check passes.
			addFrameInTasks( tasks, state, posType );
			ctlClassButtonActive( state );
			addFadeInNumLabelTasks( tasks, state );
		}
		// 場合分けはつらいので、カードが開いていても開いていなくても同じ関数使う。
		else if( _state == state )
		{
			// 同じステートが選ばれた場合は閉じる
			addFadeOutNumLabelTasks( tasks );
			// Picking the open state again closes it. After the frame-in, `_nextState` is IDLE, so
			// the frame-out's end calls `toNextState` and `_state` becomes IDLE.
			// `addStateNoneTasks` then confirms IDLE and resets the hand.
			addFrameOutTasks( tasks );
			// Forces IDLE and tells the hand it has no list.
			addStateNoneTasks( tasks );
		}
		else
		{
			// カードが開いていた場合の遷移
			addFadeOutNumLabelTasks( tasks );
			// Switching lists. For example, from DISP_MOVE to DISP_SOLO the frame-out ends with
			// `_state` IDLE. The frame-in then sets both states to DISP_SOLO, and its end leaves
			// `_state` DISP_SOLO and `_nextState` IDLE.
			addFrameOutTasks( tasks, true );
			// Count label fades in for the new type.
			addFadeInNumLabelTasks( tasks, state );
			// `changePosType` true so the hand treats the new cards as a rewrite.
			addFrameInTasks( tasks, state, posType, true );
			// The skill button turns on only for DISP_COOP.
			ctlClassButtonActive( state );
		}

		// Runs after the transition so the stored master button state is applied to the buttons
		// now shown.
		tasks.Add(new Task(init: () =>
		{
			// ボタン再操作可否データの反映
			setButtonState( _buttonStateData );
		}));

		// One queued unit.
		_taskQ.add( tasks );

		// True means the transition was queued.
		return true;
	}

	/// <summary>次引き切り替え処理</summary>
	/// <param name="state">次引きカードの種類を取得するためのステート</param>
	/// <param name="posType">次引きカードの種類</param>
	/// <returns>処理実行可否</returns>
	protected bool processByPosType( STATE state, PossessionCard.TYPE posType )
	{
		// Same guards as `processByState`, plus a no-op check on the pile.
		if( !_taskQ.isEmpty )
		{
			// Busy.
			return false;
		}

		// Piles cannot change while the player has a request open.
		if( scene.unitCtrl.playerCtrl.isRequestOpen )
		{
			// Request open.
			return false;
		}

		// Task list for the pile change.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		bool isCurrentValid = ( _state == STATE.IDLE || _state == STATE.DISP_MOVE || _state == STATE.DISP_SOLO || _state == STATE.DISP_COOP );
		// FOCUS is refused.
		if( !isCurrentValid )
		{
			// Focused; nothing changes.
			return false;
		}

		// Choosing the pile already in use returns false and queues nothing.
		if( _posType == posType )
		{
			// Same pile.
			return false;
		}

		// Recorded before any animation runs.
		_posType = posType;

		// The callers pass `_state` as `state`. In IDLE, `state` is IDLE, which has no `CARD_TYPE`
		// entry, so `addFrameInTasks` adds nothing. Only `_posType` changes, and the call returns
		// true.
		if( _state == STATE.IDLE )
		{
			// 移動カードをオープンする処理
			addFrameInTasks( tasks, state, posType );
		}
		else if( _state == state )
		{
			// 移動カードを書き換える処理
			addFrameOutTasks( tasks, true );
			// With a list open, the cards slide out and back in as a rewrite using the new pile.
			addFrameInTasks( tasks, state, posType, true );
		}

		// Queued even when empty.
		_taskQ.add( tasks );

		// True once the pile was recorded.
		return true;
	}

	/// <summary>カードタップ時の処理</summary>
	/// <param name="index">インデックス</param>
	protected void onClickCard(int index)
	{
		// 処理中なら処理しない
		if (!_taskQ.isEmpty) return;

		// 待機中でなければ処理しない
		if (!_scene.isIdle)	return;

		// クエストオーダー中の場合は何も行わない
		if (scene.unitCtrl.playerCtrl.isRequestOpen)
		{
			// Cards cannot be focused while a request is open.
			return;
		}

		// Task list for the focus.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// Tapping while already focused is ignored.
		if (_state != STATE.FOCUS)
		{
			// From IDLE this adds nothing, so the tap ends at the empty-task check below. From a
			// list state the focus-in is queued, and the hand focuses the card at once.
			if (addFocusInTasks(tasks))
			{
				// A focused move card opens the step view before the focus animation ends, for the
				// tutorial.
				if( _cockpitBottomLeftObj.handCardCtrl.cardFocusIn( index ) == MasterCard.TYPE.MOVE )
				{
				    // チュートリアルのために先行してステップが開く
				    setStepActive(true);
				}
			}
		}
		else
		{
			// Already focused.
			return;
		}

		// 処理が無ければ実行しない
		if (tasks.Count == 0) return;

		// 「とばす」チュートリアルコールバック削除
		// 表表表暗転（クリア）解除　ボタン or ダンジョンステップ のチュートリアル
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();

		// The tutorial wait is released and the focus animation is queued.
		_taskQ.add(tasks);
	}

	/// <summary>カード長押し時の処理</summary>
	/// <param name="card">カード</param>
	/// <param name="grade">クラス表示時グレード表示用</param>
	protected void onLongPressCard(Card card, MasterClass.GRADE? grade)
	{
		// 処理中なら処理しない
		if (!_taskQ.isEmpty) return;

		//カード情報表示
		viewCardInfo(card, grade);
	}

	/// <summary>Stateなしのフレームアウトの演出を生成</summary>
	/// <param name="tasks">処理追加先</param>
	protected bool addStateNoneTasks( TaskSystem.Tasks tasks )
	{
		// Resets the hand to its no-list state and sets both states to IDLE when the task runs.
		tasks.Add(new Task(init: () =>
		{
			// Hand has no list.
			_cockpitBottomLeftObj.handCardCtrl.entryStateNone();
			// IDLE.
			_state = STATE.IDLE;
			// No pending state.
			_nextState = STATE.IDLE;
		}));

		// Always true.
		return true;
	}

	/// <summary>フレームインの演出を生成</summary>
	/// <param name="tasks">処理追加先</param>
	/// <param name="state">ステート</param>
	/// <param name="posType">次引きカードの種類</param>
	/// <param name="changePosType">切り替えタイプ</param>
	/// <param name="isSetScreenMask">暗幕セット</param>
	/// <param name="isForce">強制実行</param>
	/// <returns>成功</returns>
	protected bool addFrameInTasks( TaskSystem.Tasks tasks, STATE state, PossessionCard.TYPE posType, bool changePosType = false, bool isSetScreenMask = true, bool isForce = false )
	{
		// Only list states can be framed in. IDLE and FOCUS return false with nothing added.
		if( !CARD_TYPE.ContainsKey( state ) )
		{
			// Nothing added.
			return false;
		}

		// A forced call skips the busy check, for use from callbacks that run while the queue is
		// in use.
		if( !isForce )
		{
			// This checks the running queue, not the `tasks` list being filled.
			if( !_taskQ.isEmpty )
			{
				// Busy.
				return false;
			}
		}

		// The current character is captured when the tasks are built and is used later for the
		// seal check.
		PlayerCharacter pc = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;
		// First task: fill the hand for the type and pile, filtered by the aggregated requests,
		// conditions and tolerances as they stand when the task runs. It waits until the card
		// textures are loaded.
		tasks.Add(new Task(init: () =>
		{
			// フレームインする枚数はステートに依存する
			if (!CARD_TYPE.ContainsKey(state))
			{
				// State has no card type.
				return;
			}

			// Card type of the list being opened.
			MasterCard.TYPE type = (MasterCard.TYPE)CARD_TYPE[state];
			handCardCtrl.updateCardInfo( type, posType, _requests, _conditions, _tolerances);
		},
		update: () =>
		{
			// カードのデータがまだ入っていないなら処理を行わない
			if (!handCardCtrl.onLoadedMainTex()) return TaskSystem.RESULT.RETRY;

			// Textures ready.
			return TaskSystem.RESULT.NEXT;
		}));

		// Second task: start the slide-in under the mask and set both states to the target. The
		// end step hides the mask, applies tutorial-gated buttons, and calls `toNextState`,
		// leaving `_state` at the target and `_nextState` at IDLE.
		tasks.Add(new Task(init: () =>
			{
				// カードのフレームイン開始
				handCardCtrl.entryFrameIn(changePosType);

				// 暗幕オブジェクトをアクティブにする
				if (isSetScreenMask)
				{
					// Blocks taps while the cards move.
					setScreenMaskActive(true);
				}

				// ステート
				_state = state;
				// Both states equal the target during the slide-in.
				_nextState = state;
				// Init done.
				return;

			}, update: () =>
			{
				// カードの移動が終わるまで待つ
				if (!handCardCtrl.isEndFrameInCards()) return TaskSystem.RESULT.RETRY;

				// Cards in place.
				return TaskSystem.RESULT.NEXT;

			}, end: () =>
				{
					// ハンドコントローラを閉じる
					handCardCtrl.exitFrameIn();

					// 暗幕を非表示
					if (isSetScreenMask)
					{
						// Mask off after the slide-in.
						setScreenMaskActive(false);
					}

					// チュートリアル関係のことです
					bool isCompleteTutorial359 = SingletonBase<DataManager>.getInstance().player.getMine().playerTutorialState.isComplete(TutorialDef.ID.PLAY_359);
					// Only once tutorial PLAY_359 is complete do the class-button effect and the
					// shuffle button appear here.
					if (isCompleteTutorial359)
					{
						// 再帰だけど、お手と説得ボタンは再度このステートが開いたときにでる
						MasterCard.TYPE type = (MasterCard.TYPE)CARD_TYPE[state];

						// The class-button effect shows only when class cards of this type can be
						// used.
						_cockpitBottomLeftObj.handCardCtrl.ctlClassButtonEffect( handCardCtrl.isPosEnableCard( type, PossessionCard.TYPE.CLASS ) );
                        // The shuffle button shows unless the character has SEAL_RELOAD.
                        handCardCtrl.ctlShuffleButtonDisp(true, !pc.isCondition(AbstractUnit.CONDITION.SEAL_RELOAD));
					}

					// アイドルステートに移動する
					toNextState();
				}));

		// True means both tasks were added.
		return true;
	}

	/// <summary>フレームアウトの演出を生成</summary>
	/// <param name="tasks">処理追加先</param>
	/// <param name="changePosType">切り替えタイプ</param>
	/// <param name="isSetScreenMask">暗幕セット</param>
	/// <returns>成功</returns>
	protected bool addFrameOutTasks(TaskSystem.Tasks tasks, bool changePosType = false, bool isSetScreenMask = true)
	{
		// Only an open list can be framed out. Callers such as `characterListOpen` rely on this
		// being a no-op from IDLE.
		bool isCurrentValid = ( _state == STATE.DISP_COOP || _state == STATE.DISP_MOVE || _state == STATE.DISP_SOLO );
		if( !isCurrentValid )
		{
			// Nothing added.
			return false;
		}

		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;
		// Slide the cards out under an optional mask. At the end, `exitFrameOut` is told whether
		// this is a rewrite, and the state is resolved.
		tasks.Add(new Task(init: () =>
			{
				// カードオブジェクトフレームアウト開始
				handCardCtrl.entryFrameOut();

				// 暗幕オブジェクトをアクティブにする
				if( isSetScreenMask )
				{
					// Blocks taps during the move.
					setScreenMaskActive( true );
				}
			}, update: () =>
			{
				// カードが指定位置へ戻るまで待つ
				if (!handCardCtrl.isEndFrameOutCards()) return TaskSystem.RESULT.RETRY;

				// Cards home.
				return TaskSystem.RESULT.NEXT;
			}, end: () =>
			{
				// 暗幕を非表示
				if (isSetScreenMask)
				{
					// Mask off.
					setScreenMaskActive(false);
				}

				// `changePosType` tells the hand whether new cards will follow.
				handCardCtrl.exitFrameOut( changePosType );

				// 次状態が機能しているなら次状態へ遷移を行う
				if( _nextState != STATE.IDLE )
				{
	                // A pending state other than IDLE is entered directly. Otherwise `toNextState`
	                // runs: after a frame-in `_nextState` is IDLE, so `_state` also becomes IDLE.
	                _state = _nextState;
                }
				else
				{
					// Ordinary close.
					toNextState();
				}
			}));
			// Task added.
			return true;
		}

	/// <summary>シャッフルのタスクを追加</summary>
	/// <param name="tasks">タスク</param>
	/// <param name="state">ステート</param>
	/// <param name="posType">カードの種類</param>
	/// <returns>処理成功</returns>
	protected bool addShuffleTask( TaskSystem.Tasks tasks, STATE state, PossessionCard.TYPE posType )
	{
		// Only list states can be reshuffled.
		if( !CARD_TYPE.ContainsKey( state ) )
		{
			// Nothing added.
			return false;
		}

		// Asks the scene to reshuffle for the list's card type, using the `_posType` field as it
		// stands when the task runs; the `posType` argument is not read.
		tasks.Add(new Task(init: () =>
		{
			if( !CARD_TYPE.ContainsKey( state ) )
			{
				// State has no card type.
				return;
			}

			MasterCard.TYPE type = (MasterCard.TYPE)CARD_TYPE[state];
			// Server shuffle request.
			scene.shuffleHandCard( type, _posType );
		},
		update: () =>
		{
			// The task stays current until the scene reports that the shuffle call succeeded.
			if( !scene.isShuffleApiSuccess )
			{
				// Still waiting.
				return TaskSystem.RESULT.RETRY;
			}

			// Shuffle confirmed.
			return TaskSystem.RESULT.NEXT;
		},
		end: () =>
		{
			// データを受け取った後に数を再取得する
			_cockpitBottomLeftObj.handCardCtrl.executeReloadIcon();
		}));
		// Task added.
		return true;
	}

	/// <summary>フォーカス状態にするアニメーション</summary>
	/// <param name="tasks">処理追加先</param>
	/// <returns>成功</returns>
	protected bool addFocusInTasks(TaskSystem.Tasks tasks)
	{
		// IDLE状態からフォーカスイン時は処理しない
		if( _state == STATE.IDLE )
		{
			// Focus-in needs an open list.
			return false;
		}
		// フォーカス状態なら何もしない
		if (_state == STATE.FOCUS)
		{
			// Already focused.
			return false;
		}

		// Hand controller used by all three task steps.
		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;

		// バリデーションフラグ
		// フォーカスインと言うステートがある特定のステートで処理ができない
		// 使えないフォーカスになってしまわないための措置
		bool validation = true;

		// The state is checked again when the task runs, because earlier queued tasks may have
		// changed it. An invalid state clears `validation`, and update and end then do nothing.
		tasks.Add(new Task(init: () =>
			{
				// フォーカスインと言うステートがある特定のステートで処理ができない
				// 使えないフォーカスになってしまわないための措置
				if( _state == STATE.IDLE || _state == STATE.FOCUS )
				{
					// Marks the task as a no-op.
					validation = false;
					// Skip the focus setup.
					return;
				}

				// リプレイボタンの移動
				playBottomEndTweenList();

				// リプレイのつまみを戻す
				_cockpitBottomLeftObj.replyChargerCtrl.exit();

				// 表示カードのフレームイン
				handCardCtrl.entryFocusIn();

				// フォーカス時のキャンセルボタン
				frameInCancelButton();

				// 暗幕オブジェクトをアクティブにする
				setScreenMaskActive(true);

				// ステート設定
				_nextState = _state;
				// The list state is saved in `_nextState`, so focus-out's `toNextState` returns to
				// it. For example, DISP_COOP focused gives `_state` FOCUS and `_nextState`
				// DISP_COOP.
				_state = STATE.FOCUS;

	 			// 条件ビットのポーリングを停止する
				_statusFrameCtrl.setConditionBittpmEnable(false);

			}, update: () =>
			{
				// フォーカスインと言うステートがある特定のステートで処理ができない
				// 使えないフォーカスになってしまわないための措置
				if( !validation )
				{
					// Nothing to wait for.
					return TaskSystem.RESULT.NEXT;
				}

				// カードの移動が終わるまで待つ
				if (!handCardCtrl.isEndFocusInCards()) return TaskSystem.RESULT.RETRY;

				// Focus animation done.
				return TaskSystem.RESULT.NEXT;

			}, end: () =>
				{
					// フォーカスインと言うステートがある特定のステートで処理ができない
					// 使えないフォーカスになってしまわないための措置
					if( !validation )
					{
						// Nothing to tidy.
						return;
					}

					// ハンドコントローラを閉じる
					handCardCtrl.exitFocusIn();

					// 暗幕を非表示
					setScreenMaskActive(false);
				}));

		// True means the task was added, even if it later turns out to be a no-op.
		return true;
	}

	/// <summary>フォーカスを抜けるアニメーション</summary>
	/// <param name="tasks">処理追加先</param>
	/// <returns>成功</returns>
	protected bool addFocusOutTasks(TaskSystem.Tasks tasks)
	{
		// フォーカス以外の状態では、フォーカスアウトできない
		if (_state != STATE.FOCUS)
		{
			// Focus-out needs FOCUS.
			return false;
		}

		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;

		// バリデーションフラグ
		// フォーカスインと言うステートがある特定のステートで処理ができない
		// 使えないフォーカスになってしまわないための措置
		bool validation = true;

		// Checked again at run time. The knob returns, the cards animate out of focus, the skill
		// button is switched off (IDLE) and the cancel button slides away.
		tasks.Add(new Task(init: () =>
			{
				// フォーカスインと言うステートがある特定のステートで処理ができない
				// 使えないフォーカスになってしまわないための措置
				if( _state != STATE.FOCUS )
				{
					// State changed while queued.
					validation = false;
					// Skip the setup.
					return;
				}

				// リプレイボタンの移動
				_cockpitBottomLeftObj.replyChargerCtrl.entry();

				// 表示カードのフォーカスアウト
				handCardCtrl.entryFocusOut();

				// 暗幕オブジェクトをアクティブにする
				setScreenMaskActive(true);

				// スキルボタンの状態を戻す
				ctlClassButtonActive(STATE.IDLE);

				// キャンセルボタンを戻す
				frameOutCancelButton();

				// 不要なのかもしれないけど
				_state = STATE.FOCUS;

			}, update: () =>
			{
				// フォーカスインと言うステートがある特定のステートで処理ができない
				// 使えないフォーカスになってしまわないための措置
				if( !validation )
				{
					// Nothing to wait for.
					return TaskSystem.RESULT.NEXT;
				}

				// カードの移動が終わるまで待つ
				if (!handCardCtrl.isEndFocusOutCards()) return TaskSystem.RESULT.RETRY;

				// Cards settled.
				return TaskSystem.RESULT.NEXT;

			}, end: () =>
			{
				// フォーカスインと言うステートがある特定のステートで処理ができない
				// 使えないフォーカスになってしまわないための措置
				if( !validation )
				{
					// Nothing to tidy.
					return;
				}

				// The end step restores the saved list state. `toNextState` turns FOCUS/DISP_COOP
				// into DISP_COOP/IDLE, then the skill button is set for that state and the count
				// label plays again.
				handCardCtrl.exitFocusOut();

				// 暗幕を非表示
				setScreenMaskActive(false);

				// アイドルへ
				toNextState();

				// スキルボタンの状態をもどす
				ctlClassButtonActive( _state );

				// Prize枚数を戻す
				_cockpitBottomLeftObj.playStartChangePosNumLabelTp();
			}));

		// True means the task was added.
		return true;
		}

	/// <summary>FocusOut してFrameOutの演出をタスクに追加する</summary>
	/// <param name="tasks">タスク</param>
	/// <returns>成功</returns>
	protected bool addAfterFocusFrameOutTasks( TaskSystem.Tasks tasks )
	{
		// Removes the cards that are not focused and sets both states straight to IDLE. The list
		// state saved during focus is dropped, and no `toNextState` runs.
		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;

		tasks.Add(new Task(init: () =>
				{
					// 暗幕オブジェクトをアクティブにする
					handCardCtrl.entryAfterFocusFrameOut();
					// Mask covers the move.
					setScreenMaskActive( true );

					// No pending state.
					_nextState = STATE.IDLE;
					// IDLE immediately, before the animation ends.
					_state = STATE.IDLE;
				}, update: () =>
				{
					// カードの移動が終わるまで待つ
					if( !handCardCtrl.isEndFrameOutNotFocusCards() ) return TaskSystem.RESULT.RETRY;
					
					// Non-focused cards gone.
					return TaskSystem.RESULT.NEXT;
				}, end: () =>
				{
					// 暗幕を非表示
					setScreenMaskActive( false );
				}));

		// Always true.
		return true;
	}

	/// <summary>手残りのフェードインの演出を生成</summary>
	/// <param name="tasks">処理追加先</param>
	/// <param name="state">次ステート</param>
	/// <returns>成功</returns>
	protected bool addFadeInNumLabelTasks( TaskSystem.Tasks tasks, STATE state )
	{
		// Only list states have a count to show.
		if( !CARD_TYPE.ContainsKey( state ) )
		{
			// Nothing added.
			return false;
		}

		tasks.Add( new Task(init: () =>
		{
			// Card type of the list being shown.
			MasterCard.TYPE type = (MasterCard.TYPE)CARD_TYPE[state];
			// Updates the count before the label animates in.
			updatePrizeNum( type );

			// Label fades in.
			_cockpitBottomLeftObj.playStartChangePosNumLabelTp();
		}));

		// Task added.
		return true;
	}

	/// <summary>手残りのフェードアウトの演出を生成</summary>
	/// <param name="tasks">処理追加先</param>
	/// <returns>成功</returns>
	protected bool addFadeOutNumLabelTasks( TaskSystem.Tasks tasks )
	{
		// The fade-out has no state check and is added for any state.
		tasks.Add( new Task(init: () =>
		{
			// Label fades out.
			_cockpitBottomLeftObj.playEndChangePosNumLabelTp();
		}));

		// Always true.
		return true;
	}

	/// <summary>暗幕オブジェクトをアクティブにする</summary>
	/// <param name="active">アクティブフラグ</param>
	protected void setScreenMaskActive( bool active )
	{
		// The mask blocks screen taps while it is active.
		_screenMask.SetActive( active );
	}

	/// <summary>ステップをアクティブにする</summary>
	/// <param name="active">アクティブフラグ</param>
	protected void setStepActive( bool active )
	{
		// Shows or hides the step view.
		_stepController.setActive( active );
	}

	/// <summary>終了時の遷移を行う</summary>
	/// <param name="nextNextState">終了後に移動するステート</param>
	protected void toNextState( STATE nextNextState = STATE.IDLE )
	{
		// Moves the pending state into `_state` and makes the argument (default IDLE) the new
		// pending state. For example, DISP_MOVE/DISP_MOVE after a frame-in becomes DISP_MOVE/IDLE.
		_state = _nextState;
		// New pending state.
		_nextState = nextNextState;
	}

	/// <summary>ヒロインダンジョンプライズ確認演出を生成</summary>
	/// <param name="taskQ">タスクキュー</param>
	/// <param name="treasure">トレジャー</param>
	/// <param name="dungeonName">ダンジョン名</param>
	/// <param name="onEnd">演出完了時のコールバック</param>
	protected void addHeroDungeonPrizeConfirmTasks(TaskQueue taskQ, Treasure treasure, string dungeonName, Action onEnd = null)
	{
		// One dialog per treasure, titled with the dungeon name.
		HeroResultPrizeDialogParam param = new HeroResultPrizeDialogParam(treasure, dungeonName);
		// Optional callback for when the dialog ends.
		param.onEnd = onEnd;
		// Queued on the queue passed in, not on `_taskQ`.
		taskQ.add( new GameMainWaitDialogTask( param ) );
	}

	/// <summary>プリズムランキング 結果 を表示</summary>
	/// <param name="tasks">処理キュー</param>
	private void addRankingResultTasks( TaskSystem.Tasks tasks )
	{
		// Adds a clear-bonus dialog when one applies, then one ranking dialog from the character's
		// dungeon result.
		var dm = SingletonBase<DataManager>.getInstance();
		// Locale master for the dialog text.
		var master = dm.masterLocale;
		// The player's own data.
		Player player = dm.player.getMine();
		// The current character.
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		// Dungeon being exited.
		uint baseDungeonId = chara.dungeon.dungeonId;
		// No ranking results for the training dungeon or when no ranking season is current.
		if( baseDungeonId == TutorialEventTask.TRAINING_DUNGEON_ID
		|| !SingletonBase<DataManager>.getInstance().ranking.isExistCurrentSeason() )
		{
			// Nothing added.
			return;
		}

		// Invited players get no ranking results.
		if( chara.playerDungeon.isInvite )
		{
			// Nothing added.
			return;
		}

		ItemMasterMedal master_medal = null;
		List<AbstractItem> actives = player.getPossessionItemsByEffectType( MasterItem.EFFECT_TYPE.MASTER_MEDAL );
		if( actives.Count > 0 )
		{
			foreach( var i in actives )
			{
				if( i.count <= 0 ) continue;
				master_medal = i as ItemMasterMedal;
				Sys.assert( master_medal != null, "It is not MasterMedal." );
				break;
			}
		}

		// Without a dungeon result, no ranking dialog is added.
		DungeonResult result = chara.dungeonResult;
		if( result != null )
		{
			// Collects the rows for the ranking dialog.
			DungeonResultRankingDialogParam param = new DungeonResultRankingDialogParam();
			// May be null.
			MasterRanking primaryRanking = player.primaryRanking;
			// Stays 0 when there is no primary ranking.
			uint rankingId = 0;
            // Every ranking in display order.
            List<MasterRanking> rankingList = SingletonBase<DataManager>.getInstance().masterRanking.getAllSortedDispId();
			// Per-row value.
			uint currentValue = 0;
			// Per-row points.
			uint getPoint = 0;

			// Source of the clear check.
			GameMainDungeon dungeonCtrl = scene.dungeonCtrl;
			// Cleared means the current floor is the dungeon's last floor and the current point
			// links to the goal.
			bool isDungeonGoal = dungeonCtrl.dungeon.m.floorCount == dungeonCtrl.floor.data.floorId;
			// Point the character stands on.
			bool isGoalPoint = dungeonCtrl.floor.getPoint( chara.dungeon.pointId ).data.isLinkedGoal();
			// Both must hold.
			bool isDungeonCleard = ( isDungeonGoal && isGoalPoint );
			// Master dungeon data.
			MasterDungeon mdungeon = dungeonCtrl.dungeon.m;
			// The clear bonus rate applies only when cleared, otherwise 1. For example, a rate of
			// 1.5 on a cleared run shows the bonus dialog. An uncleared run gives 1 and shows
			// none.
			float bonus = ( isDungeonCleard ? mdungeon.clearBonusRate : 1 );
			// A rate of 1 or less adds no dialog.
			if( bonus > 1 )
			{
				// Single-button bonus notice.
				CommonDialogSingleButtonParam clearBonusParam = new CommonDialogSingleButtonParam();
				// Bonus dialog title.
				clearBonusParam.titleLabel = master.get( LocaleDef.DUNGEON_RESULT.CLEAR_BONUS_TITLE ).msg;
				// Body text is filled with the dungeon name and the rate.
				clearBonusParam.contentLabel = UIFormat.replaceDungeonClearBonus( master.get( LocaleDef.DUNGEON_RESULT.CLEAR_BONUS_SUMMARY ).msg, mdungeon.name, bonus );
				// Confirm button label.
				clearBonusParam.button.label = master.get( LocaleDef.DUNGEON_RESULT.CLEAR_BONUS_CONFIRM ).msg;
				// Queued before the ranking dialog.
				tasks.Add( new GameMainWaitDialogTask( clearBonusParam ) );
			}

			// The primary ranking row comes first and is flagged as primary (last argument true).
			if( primaryRanking != null )
			{
				// Remembered so the loop below skips it.
				rankingId = primaryRanking.rankingId;
				// Added only if the result has data for it.
				if( result.isExistsRanking( rankingId ) )
				{
					// The result's entry for the primary ranking.
					DungeonResult.Ranking ranking = result.getRanking( rankingId );
					// Current value.
					currentValue = ranking.current;
					// Points earned.
					getPoint = ranking.point;
					// Primary row.
					param.add( new ScrollDungeonResultRankingCell.Data( primaryRanking, currentValue, getPoint, isDungeonCleard, true ) );
				}
			}
			// The remaining rankings follow in display order, each only if the result has data for
			// it.
			foreach( var r in rankingList )
			{
				// Already added as the primary row.
				if( rankingId == r.rankingId ) continue;
				// No data for this ranking.
				if( !result.isExistsRanking( r.rankingId ) ) continue;
				// The result's entry.
				DungeonResult.Ranking ranking = result.getRanking( r.rankingId );
                // Current value.
                currentValue = ranking.current;
                // Points earned.
                getPoint = ranking.point;
                // Non-primary row.
                param.add( new ScrollDungeonResultRankingCell.Data( r, currentValue, getPoint, isDungeonCleard, false ) );
            }
            // Added even when no rows were collected.
            tasks.Add( new GameMainWaitDialogTask( param ) );
        }
    }

    /// <summary>コックピットが有効なときにプレイヤーが使用できる依頼・状態異常・耐性を集計する</summary>
    protected void aggregationRequestsAndConditions()
	{
		// Rebuilt from scratch each time. `entryIdle` calls this, and `addFrameInTasks` reads the
		// three sets as card filters.
		_requests.clear();
		// Conditions reset.
		_conditions.clear();
		// Tolerances reset.
		_tolerances.clear();

		// Every real-player unit, each cast to `GameMainRealPlayerUnit`.
		List<ISceneUnit> list = _scene.unitCtrl.realCtrl.getUnits();
		foreach (GameMainRealPlayerUnit unit in list)
		{
			// That unit's character.
			RealPlayerCharacter chara = unit.chara;
			// ORs in the request shown by each player.
			_requests.up(chara.dispRequest);
			// ORs in every debuff condition type.
			foreach (AbstractUnit.ConditionParam conditionParam in chara.getDebuffConditionParams())
			{
				// One bit per condition type.
				_conditions.up(conditionParam.type);
			}
			// Only a WEAKNESS tolerance on a temporary debuff is recorded.
			foreach (AbstractUnit.AttrParam attrParam in chara.getTmpDebuffAttrTolerance())
			{
				// Other tolerances are ignored.
				if (attrParam.tolerance == BattleAttr.TOLERANCE.WEAKNESS)
				{
					// One bit for any weakness.
					_tolerances.up(BattleAttr.TOLERANCE.WEAKNESS);
				}
			}
		}

		// NONE is removed from both sets, and FEAR is also removed from the conditions.
		_requests.drop(DungeonPlay.REQUEST.NONE);
		// NONE is not a condition.
		_conditions.drop(AbstractUnit.CONDITION.NONE);
		// FEAR is excluded.
		_conditions.drop(AbstractUnit.CONDITION.FEAR);
	}

	/// <summary>キャンセルボタンをアクティブにする</summary>
	/// <param name="active">アクティブフラグ</param>
	protected void setCancelButtonActive(bool active)
	{
		// Activates or deactivates the cancel button without animation.
		_cockpitBottomLeftObj.setActiveCancelButton( active );
	}

	/// <summary>キャンセルボタン フレームイン</summary>
	protected void frameInCancelButton()
	{
		// Activates the button first so its slide-in is visible.
		setCancelButtonActive( true );
		// Slides the button in.
		_cockpitBottomLeftObj.frameInCancelButton();
	}

	/// <summary>キャンセルボタン フレームアウト</summary>
	protected void frameOutCancelButton()
	{
		// Slides the button out but leaves it active. `exitLoading` and `entryIdle` deactivate it.
		_cockpitBottomLeftObj.frameOutCancelButton();
	}

	/// <summary>キャラクター状態によるボタンコントロール</summary>
	protected void buttonCtlByCondition()
	{
		// Applies the current character's seals. SEAL_ASSIST disables co-op, SEAL_ITEM disables
		// the item button, and SEAL_RELOAD or IDLE hides the shuffle button.
		PlayerCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Hand controller for the card buttons.
		HandCardController handCardCtrl = _cockpitBottomLeftObj.handCardCtrl;

		// Co-op button.
		handCardCtrl.setCoopButtonEnabled( !chara.isCondition( AbstractUnit.CONDITION.SEAL_ASSIST ) );
		// Item button.
		_cockpitBottomRightObj.setItemButtonEnabled( !chara.isCondition( AbstractUnit.CONDITION.SEAL_ITEM ) );
		// Shuffle shows only with a list open and no SEAL_RELOAD.
		handCardCtrl.ctlShuffleButtonDisp( true, ( !chara.isCondition( AbstractUnit.CONDITION.SEAL_RELOAD ) && _state != STATE.IDLE ) );
	}

	/// <summary>スキルボタンのコントロール</summary>
	/// <param name="state">ステート</param>
	private void ctlClassButtonActive( STATE state )
	{
		// 複数人助力カード選択時のみスキルボタンを有効にする
		_cockpitBottomLeftObj.handCardCtrl.ctlClassButtonActive( state == STATE.DISP_COOP );
	}

	/// <summary>ボタン状態設定</summary>
	private void setButtonState()
	{
		// Per-turn use counts per card type for the current character.
		var useCountInTurnDict = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon.cardUseCountInTurn;

		// The move button is always enabled. Solo and co-op are enabled only if that type has not
		// yet been used this turn, for example a count of 1 for SOLO disables solo.
		_cockpitBottomLeftObj.handCardCtrl.setButtonEnabled( true, ( useCountInTurnDict[ MasterCard.TYPE.SOLO ] == 0 ), ( useCountInTurnDict[ MasterCard.TYPE.COOP ] == 0 ) );
	}

	/// <summary>コックピット 内部生成時コールバック(Unit以外のGameObject)</summary>
	/// <param name="prefabInfo">生成時のパラメータ(継承先で拡張できます)</param>
	/// <param name="go">生成されたオブジェクト</param>
	protected override void onCreatedPrefab(PrefabCreateParam prefabInfo, AbstractPrefab go)
	{
		// Prefabs implementing `IGameMainCockpitPrefab` are tracked for `end`, the loading check
		// and button states.
		IGameMainCockpitPrefab cockpitPrefab = go as IGameMainCockpitPrefab;
		if (cockpitPrefab != null)
		{
			// Tracked.
			_cockpitObjs.Add(cockpitPrefab);
		}

		// Same parameters for whichever overload matches.
		AbstractPrefabParam prefabParam = prefabInfo.prefabParam;
		// The static type of each `as` cast selects the overload. Casts that do not match yield
		// null, that overload returns at once, and only the matching one captures the object.
		initCockpitObj( prefabParam, ( go as CockpitBottomRightObject ) );
		initCockpitObj( prefabParam, ( go as CockpitDungeonInfoDispController ) );
		initCockpitObj( prefabParam, ( go as DescriptionController ) );
		initCockpitObj( prefabParam, ( go as CommonInfoButton ) );
		initCockpitObj( prefabParam, ( go as CockpitReloadWindowController ) );
		initCockpitObj( prefabParam, ( go as StatusFrameController ) );
		initCockpitObj( prefabParam, ( go as InfomationController ) );
		initCockpitObj( prefabParam, ( go as StepController ) );
		initCockpitObj( prefabParam, ( go as CockpitRealPlayerListController ) );
		initCockpitObj( prefabParam, ( go as GameMainCockpitBottomLeftObject ) );
		initCockpitObj( prefabParam, ( go as CommonDialogCharacterSelect ) );
		initCockpitObj( prefabParam, ( go as PublicViewingCockpitBottomObject ) );
	}

	/// <summary>下の大きいウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="bottomRightObj">下のオブジェクト</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, CockpitBottomRightObject bottomRightObj )
	{
		if( bottomRightObj == null )
		{
			return;
		}

		// Captured for later use.
		_cockpitBottomRightObj = bottomRightObj;
		// Prefab parameters.
		_cockpitBottomRightObj.setParam( prefabParam );
		// Given this cockpit as owner.
		_cockpitBottomRightObj.init( this );
		// Starts off-screen until `playBottomStartTweenList` slides it in.
		_cockpitBottomRightObj.frameOut();
	}

	/// <summary>ダンジョンフロア・タイマー表示等の初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="dungeonInfoDisp">ダンジョンフロア・タイマー表示等</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, CockpitDungeonInfoDispController dungeonInfoDisp )
	{
		if( dungeonInfoDisp == null )
		{
			return;
		}

		// Captured.
		_cockpitDungeonInfoDisp = dungeonInfoDisp;
		// Prefab parameters.
		_cockpitDungeonInfoDisp.setParam( prefabParam );
	}

	/// <summary>説明文ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="descCtrl">説明文ウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, DescriptionController descCtrl )
	{
		if( descCtrl == null )
		{
			return;
		}

		// Captured.
		_descriptionController = descCtrl;
		// Prefab parameters.
		_descriptionController.setParam( prefabParam );
	}

	/// <summary>説明文 ボタン ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="infoButton">説明文ボタン ウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, CommonInfoButton infoButton )
	{
		if (infoButton == null)
		{
			return;
		}

		// Captured.
		_infoButton = infoButton;
		// Prefab parameters.
		_infoButton.setParam( prefabParam );
		// Given this cockpit as owner.
		_infoButton.init( this );
		// Starts off-screen.
		_infoButton.frameOut();
	}
	/// <summary>他ウィンドウ ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="reloadWindow">依頼打ち上げリロードウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, CockpitReloadWindowController reloadWindow )
	{
		if( reloadWindow == null )
		{
			return;
		}

		// Captured.
		_reloadWindowCtrl = reloadWindow;
		// Prefab parameters.
		_reloadWindowCtrl.setParam( prefabParam );
		// Starts off-screen.
		_reloadWindowCtrl.frameOut();
	}

	/// <summary>ステータスフレーム のウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="statusFrame">ステータスフレームウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, StatusFrameController statusFrame )
	{
		if( statusFrame == null )
		{
			return;
		}

		// Captured.
		_statusFrameCtrl = statusFrame;
		// Prefab parameters.
		_statusFrameCtrl.setParam( prefabParam );
	}

	/// <summary>インフォメーション ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="infoCtrl">インフォメーションウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, InfomationController infoCtrl )
	{
		if( infoCtrl == null )
		{
			return;
		}

		// Captured.
		_infoCtrl = infoCtrl;
		// Prefab parameters.
		_infoCtrl.setParam( prefabParam );
	}

	/// <summary>ステップ ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="stepController">ステップウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, StepController stepController )
	{
		if( stepController == null )
		{
			return;
		}

		// Captured.
		_stepController = stepController;
		// Prefab parameters.
		_stepController.setParam( prefabParam );
	}

	/// <summary>参加プレイヤーリスト ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="realPcList">参加プレイヤーリストウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, CockpitRealPlayerListController realPcList )
	{
		if( realPcList == null )
		{
			return;
		}

		// Captured.
		_realPCListCtrl = realPcList;
		// Prefab parameters.
		_realPCListCtrl.setParam( prefabParam );
	}

	/// <summary>コックピット下部分 ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="bottomLeftObj">コックピット右下部分ウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, GameMainCockpitBottomLeftObject bottomLeftObj )
	{
		if( bottomLeftObj == null )
		{
			return;
		}

		// Captured.
		_cockpitBottomLeftObj = bottomLeftObj;
		// Prefab parameters.
		_cockpitBottomLeftObj.setParam( prefabParam );
		// The bottom-left panel, its reply knob and its cancel button all start in their
		// off-screen positions.
		_cockpitBottomLeftObj.frameOut();
		// つまみの初期化
		_cockpitBottomLeftObj.replyChargerCtrl.frameOut();
		// キャンセルボタン下に初期配置する
		_cockpitBottomLeftObj.frameOutCancelButton();
	}

	/// <summary>キャラクター選択 ウィンドウの初期化</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="characterSelect">キャラクター選択ウィンドウ</param>
	private void initCockpitObj( AbstractPrefabParam prefabParam, CommonDialogCharacterSelect characterSelect )
	{
		if( characterSelect == null )
		{
			return;
		}

		// Captured.
		_commonCharaSelect = characterSelect;
		// Prefab parameters.
		_commonCharaSelect.setParam( prefabParam );
	}

	/// <summary>公開コックピット下部</summary>
	/// <param name="prefabParam">初期化に必要なパラメータ</param>
	/// <param name="bottomObj">公開コックピット下部</param>
	private void initCockpitObj(AbstractPrefabParam prefabParam, PublicViewingCockpitBottomObject bottomObj)
	{
		if (bottomObj == null)
		{
			return;
		}

		// Captured.
		_bottomObj = bottomObj;
		// Prefab parameters.
		_bottomObj.setParam(prefabParam);
		// Starts off-screen.
		_bottomObj.frameOut();
		// Cleared so the next `openHeroDungeonInformation` frames the banner in.
		_opendHeroDungeonInfo = false;
	}

	/// <summary>アイコン終了時に呼ばれるコールバック</summary>
	/// <param name="icon">アイコン</param>
	private void onEndCockpitIcon(AbstractCockpitIcon icon)
	{
		// Ignores null.
		if( icon == null )
		{
			// Nothing to remove.
			return;
		}
		// Ignores icons not tracked, such as ones already removed.
		if( !_icons.Contains( icon ) )
		{
			// Nothing to remove.
			return;
		}

		// Tracked icons are removed once they end.
		_icons.Remove( icon );
	}

	/// <summary>タスクを追加する</summary>
	/// <param name="forceAdd">無理矢理突っ込むか</param>
	/// <param name="tasks">タスク</param>
	/// <returns>タスクを突っ込んだとき内部で実行中の処理があったらfalse</returns>
	private bool addTasks( bool forceAdd, params ITask[] tasks )
	{
		// Unless `forceAdd` is set, nothing is queued while the queue is busy, and the call
		// returns false.
		if( !forceAdd )
		{
			// Busy.
			if( !_taskQ.isEmpty )
			{
				// Refused.
				return false;
			}
		}

		// All tasks passed in go to `_taskQ` in one call.
		_taskQ.add( tasks );

		// Queued.
		return true;
	}
}
