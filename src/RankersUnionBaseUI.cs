/*
 * Drives the base screen's UI: its button handlers open dialogs or switch scenes, and each dialog
 * or multi-step sequence is pushed onto one task queue that Update runs every frame. Most entry
 * points do nothing unless clicks are enabled and that queue is empty, so new work is not stacked
 * on a busy queue. init starts asynchronous loads of one icon prefab per place-point type, and
 * createIcon later instantiates icons from those handles. isLoaded reports ready only once those
 * loads and every registered UI object are done. Prefab-creation callbacks register the menu
 * objects, the status frame and the banner window, which setButtonState and the frame-in/out
 * methods then act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 名工会(基地)UIコントローラー.
/// </summary>
public class RankersUnionBaseUI : AbstractUIRoot
{
	//=========================================================================
	// 定数、定義、ネストクラス
	//=========================================================================

	/// <summary>
	/// 使用エフェクト種別.
	/// </summary>
	private static readonly EnumBit32<MasterItem.EFFECT_TYPE> PERMIT_ITEM_EFFECT_TYPE = new EnumBit32<MasterItem.EFFECT_TYPE>(
		MasterItem.EFFECT_TYPE.HEAL_HP,
		MasterItem.EFFECT_TYPE.HEAL_LUCK,
		MasterItem.EFFECT_TYPE.HEAL_HP_SUB_LUCK
	);

	/// <summary>
	/// 表示できるインフォ.
	/// </summary>
	private static readonly EnumBit32<CockpitInfoDialog.INFO> DISP_ENABLE_INFOS = new EnumBit32<CockpitInfoDialog.INFO>(
		CockpitInfoDialog.INFO.RANKING,
		CockpitInfoDialog.INFO.HELP,
		CockpitInfoDialog.INFO.GIFT_CODE,
		CockpitInfoDialog.INFO.INVITATION_CODE,
		CockpitInfoDialog.INFO.OPTION,
		CockpitInfoDialog.INFO.STONE_BREAKDOWN,
		CockpitInfoDialog.INFO.TERMS_OF_USE,
		CockpitInfoDialog.INFO.CONTACT_US,
		CockpitInfoDialog.INFO.RIGHT_NOTATION,
		CockpitInfoDialog.INFO.REGISTER_BRIDGE
	);

	// アイコンのプレハブ名
	private static readonly Hashtable ICON_PREFAB_NAMES = new Hashtable {
		{ RankersUnionBaseCharacterPlacePoint.TYPE.MINE, "RankersUnionBaseUIIconPlayer" },
		{ RankersUnionBaseCharacterPlacePoint.TYPE.EX_RANKER, "RankersUnionBaseUIIconExRanker" },
		{ RankersUnionBaseCharacterPlacePoint.TYPE.PRIMARY_RIVAL, "RankersUnionBaseUIIconRankingRivalPrimary" },
		{ RankersUnionBaseCharacterPlacePoint.TYPE.OTHER_RIVAL, "RankersUnionBaseUIIconRankingRivalOther" },
		{ RankersUnionBaseCharacterPlacePoint.TYPE.PASSING, "RankersUnionBaseUIIconPassing" },
		{ RankersUnionBaseCharacterPlacePoint.TYPE.FRIEND, "RankersUnionBaseUIIconFriend" },
	};

	/// <summary>
	/// ボタン.
	/// </summary>
	[Serializable]
	public class Button : AbstractUIRoot.IButton<MasterRankersUnionBaseUIButtonState.BUTTON>
	{
		/// <summary>
		/// Identifies which master button-state entry this button maps to; setButtonState matches
		/// on it, for example to find RANKING.
		/// </summary>
		[SerializeField]
		private MasterRankersUnionBaseUIButtonState.BUTTON _key;
		public MasterRankersUnionBaseUIButtonState.BUTTON key { get { return _key; } }

		[SerializeField]
		private UIButtonCustom _button;
		public UIButtonCustom button { get { return _button; } }
	}


	//=========================================================================
	// public、protected メンバ変数
	//=========================================================================

	/// <summary>
	/// シーン.
	/// </summary>
	[SerializeField]
	private RankersUnionBaseScene _scene;

	/// <summary>
	/// ボタン一覧.
	/// </summary>
	[SerializeField]
	private Button[] _buttons;


	//=========================================================================
	// private メンバ変数
	//=========================================================================

	/// <summary>
	/// タスクキュー.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();

	/// <summary>
	/// UIObjects.
	/// </summary>
	private List<IRankersUnionBaseUIObject> _uiObjects = new List<IRankersUnionBaseUIObject>();

	/// <summary>
	/// アイコンのアセットハンドル.
	/// </summary>
	private Hashtable _iconHdls = new Hashtable();

	/// <summary>
	/// アイコン一覧.
	/// </summary>
	private List<AbstractRankersUnionBaseUIIcon> _icons = new List<AbstractRankersUnionBaseUIIcon>();

	/// <summary>
	/// クリック可能かどうか.
	/// </summary>
	private bool _clickable = true;

	/// <summary>
	/// バナーウィンドウ.
	/// </summary>
	private BannerWindow _bannerWindow;

	/// <summary>
	/// ステータス枠コントローラー.
	/// </summary>
	private StatusFrameController _statusFrameCtrl;



	//=========================================================================
	// public、protected メソッド
	//=========================================================================

	/// <summary>
	/// UI種別を取得.
	/// </summary>
	/// <returns></returns>
	public override AbstractMasterUIButtonStateBase.TYPE uiType { get { return AbstractMasterUIButtonStateBase.TYPE.RANKERS_UNION_BASE; } }

	/// <summary>
	/// クリック可能かどうか.
	/// </summary>
	public bool clickable { get { return _clickable; } }

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void init()
	{
		base.init();
		ResourceManager rm = ResourceManager.getInstance();
		// Each action starts one prefab load and calls its completion callback when the asset
		// arrives; ma.execute is given the list plus a callback that marks the icons as loaded.
		List<Action<Action>> action_list = new List<Action<Action>>();
		MultipleAction ma = new MultipleAction();
		foreach (DictionaryEntry de in ICON_PREFAB_NAMES) {
			var prefab_type = (RankersUnionBaseCharacterPlacePoint.TYPE)(int)de.Key;
			var prefab_name = (string)de.Value;
			action_list.Add((onFinishedOne) => {
				// The handle is kept so that createIcon can fetch the loaded prefab later and end
				// can unload it.
				var hdl = rm.loadAsync<GameObject>(PathDef.PACK_TYPE.COMMON, prefab_name, (go) => {
					onFinishedOne();
				});
				// Only the first handle per type is stored; ICON_PREFAB_NAMES is keyed by type, so
				// each type starts exactly one load.
				if (!_iconHdls.ContainsKey(prefab_type)) {
					_iconHdls.Add(prefab_type, hdl);
				}
			});
		}
		// isLoaded stays false until this completion callback has run.
		ma.execute(action_list, () => { _onLoadedIcon = true; });
	}

	/// <summary>
	/// 終了.
	/// </summary>
	public override void end()
	{
		base.end();
		ResourceManager rm = ResourceManager.getInstance();
		// Releases the icon prefab handles acquired in init before the table is cleared.
		foreach (IHandle hdl in _iconHdls.Values) {
			rm.unload(hdl);
		}
		_statusFrameCtrl.end();
		_iconHdls.Clear();
		// Stops any dialog or sequence still queued as part of teardown.
		_taskQ.forceEnd();
	}
	/// <summary>
	/// Set by the completion callback passed to ma.execute in init, and read by isLoaded.
	/// </summary>
	private bool _onLoadedIcon;				// アイコンの読み込み完了したかどうか.

	/// <summary>
	/// 読み込み済みかどうか.
	/// </summary>
	/// <returns></returns>
	public bool isLoaded()
	{
		// Ready requires icon prefabs loaded, then each registered UI object loaded, then the base
		// root loaded. An empty _uiObjects list passes the middle check.
		if (!_onLoadedIcon) return false;

		foreach (IRankersUnionBaseUIObject ui_object in _uiObjects) {
			if (!ui_object.isLoaded) return false;
		}

		return base.isLoaded;
	}

	/// <summary>
	/// インフォダイアログを表示.
	/// </summary>
	/// <returns></returns>
	public override bool dispInfoDialog()
	{
		// Guard shared by most entry points: clicks must be enabled and no dialog or task sequence
		// may be pending, otherwise the call returns false and does nothing.
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		// Copies the bits so that dropping RANKING affects only this request, not the static
		// DISP_ENABLE_INFOS set.
		var disp_infos = new EnumBit32<CockpitInfoDialog.INFO>(DISP_ENABLE_INFOS.bits);
		// The ranking entry is offered only while a current season exists.
		if (!DataManager.getInstance().ranking.isExistCurrentSeason()) disp_infos.drop(CockpitInfoDialog.INFO.RANKING);
		var param = new CockpitInfoDialogParam(disp_infos);
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}
		
	/// <summary>
	/// 休憩.
	/// </summary>
	/// <returns></returns>
	public bool dispRestDialog()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		NewTutorialManager.getInstance().setEndWaitButton();

		var master = DataManager.getInstance().masterLocale;
		var character = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		var param = new RestDialogParam(character);

		param.titleLabel = master.get(LocaleDef.RANKERS_UNION_BASE.UI_REST_CONFIRM_TITLE).msg;
		param.contentLabel = master.get(LocaleDef.RANKERS_UNION_BASE.UI_REST_CONFIRM_CONTENT).msg;

		param.leftButton.label = master.get(LocaleDef.COMMON.DIALOG_CANCEL).msg;
		param.rightButton.label = master.get(LocaleDef.COMMON.DIALOG_OK).msg;
		// Runs on OK: sends the recover request, and only on success queues the scene's
		// end-of-rest tasks, plays the sound and adds a finishing task.
		param.rightButton.callback = () => {
			NewTutorialManager.getInstance().setEndWaitButton();
			var api = new NetworkApiRankersUnionBaseRecover();
			api.successConnectCallback = (request, response) => {
				var tasks = new TaskSystem.Tasks();
				_scene.addOnEndRestTasks(tasks);
				_taskQ.add(tasks);
				SoundManager.getInstance().playSE(SoundDef.SE_COMMON.REJECT);
				// This task is polled every frame. It returns PROCESSING while the scene is still
				// executing tasks, and only then reloads the base scene and completes.
				_taskQ.add(new Task(null, () => {
					if (_scene.isExecTasks) return TaskSystem.RESULT.PROCESSING;

					_scene.moveScene(RankersUnionBaseScene.SCENE.RANKERS_UNION_BASE);
					return TaskSystem.RESULT.COMPLETE;
				}));
			};
			// The network task is queued from the OK callback, so it runs after the dialog task in
			// queue order; its success callback then appends the rest sequence behind it.
			_taskQ.add(new NetworkApiTask(api));
		};
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}

	/// <summary>
	/// 職業編成へ移動.
	/// </summary>
	/// <returns></returns>
	public bool moveToClassChange()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		// The result comes straight from moveScene, so false can also come from the scene.
		return _scene.moveScene(RankersUnionBaseScene.SCENE.AVATAR);
	}

	/// <summary>
	/// デッキ編成画面へ移動.
	/// </summary>
	/// <returns></returns>
	public bool moveToDeckEdit()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		return _scene.moveScene(RankersUnionBaseScene.SCENE.DECK_EDIT);
	}

	/// <summary>
	/// バインダーへ移動.
	/// </summary>
	/// <returns></returns>
	public bool moveToBinder()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		return _scene.moveScene(RankersUnionBaseScene.SCENE.BINDER);
	}

	/// <summary>
	/// 非課金ダイアモンドショップを表示。.
	/// </summary>
	/// <returns></returns>
	public bool dispNonBillingShopDialog()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;
		NewTutorialManager.getInstance().setEndWaitButton();

		// Both shop dialogs pass a close action that tells the scene to close the shop, and a
		// tutorial callback that builds a fresh task list from the scene's shop-opening tasks each
		// time it is invoked.
		Action at_close = () => {
			_scene.closeShop();
		};
		ShopDialogParam param = new ShopDialogParam(0, 1, 2, ShopDialog.TYPE.NON_BILLING, at_close);
		param.tutorialCallBack = () => { 
			var tasks = new TaskSystem.Tasks();
			_scene.addOpenShopTasks(tasks);
			return tasks;
		};
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}

	/// <summary>
	/// 期間限定ダイアモンドショップを表示。.
	/// </summary>
	/// <returns></returns>
	public bool dispBillingShopDialog()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		Action at_close = () => {
			_scene.closeShop();
		};
		ShopDialogParam param = new ShopDialogParam(0, 1, 2, ShopDialog.TYPE.BILLING, at_close);
		param.tutorialCallBack = () => { 
			var tasks = new TaskSystem.Tasks();
			_scene.addOpenShopTasks(tasks);
			return tasks;
		};
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}

	/// <summary>
	/// ガチャへ移動.
	/// </summary>
	/// <returns></returns>
	public bool moveToGacha()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		return _scene.moveScene(RankersUnionBaseScene.SCENE.GACHA);
	}

	/// <summary>
	/// マイランキング情報ダイアログを表示.
	/// </summary>
	/// <returns></returns>
	public bool dispMyRank()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		var driver = DataManager.getInstance();
		var param = new RankingDialogParam(driver.player.getMine(), driver.ranking.getCurrentSeason());
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}

	/// <summary>
	/// 全キャラクター一覧画面へ移動する.
	/// </summary>
	/// <returns></returns>
	public bool moveToSeriesLost()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) { return false; }

		return _scene.moveScene(RankersUnionBaseScene.SCENE.LOST_ARCHIVE);
	}

	/// <summary>
	/// ヘルプを表示.
	/// </summary>
	/// <returns></returns>
	public bool dispHelp()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		var param = new HelpDialogParam();
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}

	/// <summary>
	/// スタッフロールへ移動.
	/// </summary>
	/// <returns></returns>
	public bool moveToStaffRoll()
	{
		// Unlike the other scene moves, there is no clickable or queue check here.
		return _scene.moveScene(RankersUnionBaseScene.SCENE.STAFF_ROLL);
	}

	/// <summary>
	/// アイテムダイアログを表示.
	/// </summary>
	/// <returns></returns>
	public override bool dispItemDialog(EnumBit32<MasterItem.EFFECT_TYPE> dispEffectTypes=null)
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		// The caller's dispEffectTypes (null by default) is passed alongside
		// PERMIT_ITEM_EFFECT_TYPE, the fixed set of three HEAL types.
		var param = new ItemDialogParam(null, dispEffectTypes, PERMIT_ITEM_EFFECT_TYPE);
		param.playingSeOnUse = true;
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}

	/// <summary>
	/// ワールドマップボタンイベント.
	/// </summary>
	public void onClickWorldMap()
	{
		// The guard runs inside clickIconButtonProc's callback, and its boolean result goes back
		// to that helper, which is given DECISION and CANCEL sounds.
		UIInteractionUtils.clickIconButtonProc(() => {
			if (!_clickable) return false;
			if (!_taskQ.isEmpty) return false;
			NewTutorialManager.getInstance().setEndWaitButton();

			var driver = DataManager.getInstance();
			var player = driver.player.getMine();
			var character = player.getCurrentPlayerCharacter();
			// The warning task is queued with an action that forwards the click to the scene,
			// again through clickButtonProc, with the world-map background and cancel sounds.
			var task = new MoveSectionWarningTask(player, character, MoveSectionWarningTask.MOVE_TO.WORLD_MAP, () => {
				UIInteractionUtils.clickButtonProc(
					() => { return _scene.onClickWorldMap(); },
					null, null,
					SoundDef.SE_WORLDMAP.CLICK_BACKGROUND,
					SoundDef.SE_COMMON.CANCEL,
					SoundDef.SE_COMMON.CANCEL
				);
			});
			_taskQ.add(task);
			return true;
		}, null, null,
		SoundDef.SE_COMMON.DECISION,
		SoundDef.SE_COMMON.CANCEL,
		SoundDef.SE_COMMON.CANCEL);
	}

	/// <summary>
	/// プレイヤーアイコンを生成.
	/// </summary>
	/// <param name="player"></param>
	/// <param name="parent"></param>
	/// <param name="cameraCtrl"></param>
	/// <returns></returns>
	public RankersUnionBaseUIIconPlayer createIconPlayer(RankersUnionBasePlayerUnit player, Transform parent, RankersUnionBaseCamera cameraCtrl)
	{
		// Every create* method shares this shape: createIcon picks the prefab by place-point type
		// and returns null if anything is missing, and the icon is initialized only when one was
		// made.
		var ret = createIcon<RankersUnionBaseUIIconPlayer>(RankersUnionBaseCharacterPlacePoint.TYPE.MINE);
		if (ret == null) return null;

		ret.init(player, parent, cameraCtrl);
		return ret;
	}

	/// <summary>
	/// フレンドアイコンを生成.
	/// </summary>
	/// <param name="player"></param>
	/// <param name="parent"></param>
	/// <param name="cameraCtrl"></param>
	/// <returns></returns>
	public RankersUnionBaseUIIconFriend createIconFriend(RankersUnionBaseFriendUnit player, Transform parent, RankersUnionBaseCamera cameraCtrl)
	{
		var ret = createIcon<RankersUnionBaseUIIconFriend>(RankersUnionBaseCharacterPlacePoint.TYPE.FRIEND);
		if (ret == null) return null;

		ret.init(player, parent, cameraCtrl);
		return ret;
	}

	/// <summary>
	/// 通過点アイコンを生成.
	/// </summary>
	/// <param name="player"></param>
	/// <param name="parent"></param>
	/// <param name="cameraCtrl"></param>
	/// <returns></returns>
	public RankersUnionBaseUIIconPassing createIconPassing(RankersUnionBasePassingUnit player, Transform parent, RankersUnionBaseCamera cameraCtrl)
	{
		var ret = createIcon<RankersUnionBaseUIIconPassing>(RankersUnionBaseCharacterPlacePoint.TYPE.PASSING);
		if (ret == null) return null;

		ret.init(player, parent, cameraCtrl);
		return ret;
	}

	/// <summary>
	/// ランキングライバル(主)アイコンを生成.
	/// </summary>
	/// <param name="player"></param>
	/// <param name="parent"></param>
	/// <param name="cameraCtrl"></param>
	/// <returns></returns>
	public RankersUnionBaseUIIconPushRankingRival createIconPushRankingRival(RankersUnionBaseRankingRivalPushingUnit player, Transform parent, RankersUnionBaseCamera cameraCtrl)
	{
		var ret = createIcon<RankersUnionBaseUIIconPushRankingRival>(RankersUnionBaseCharacterPlacePoint.TYPE.PRIMARY_RIVAL);
		if (ret == null) return null;

		ret.init(player, parent, cameraCtrl);
		return ret;
	}

	/// <summary>
	/// ランキングライバル(その他)アイコンを生成.
	/// </summary>
	/// <param name="player"></param>
	/// <param name="parent"></param>
	/// <param name="cameraCtrl"></param>
	/// <returns></returns>
	public RankersUnionBaseUIIconOtherRankingRival createIconOtherRankingRival(RankersUnionBaseRankingRivalOtherUnit player, Transform parent, RankersUnionBaseCamera cameraCtrl)
	{
		var ret = createIcon<RankersUnionBaseUIIconOtherRankingRival>(RankersUnionBaseCharacterPlacePoint.TYPE.OTHER_RIVAL);
		if (ret == null) return null;

		ret.init(player, parent, cameraCtrl);
		return ret;
	}

	/// <summary>
	/// 特異点挑戦者アイコンを生成.
	/// </summary>
	/// <param name="exRanker"></param>
	/// <param name="parent"></param>
	/// <param name="cameraCtrl"></param>
	/// <param name="type"></param>
	/// <returns></returns>
	public RankersUnionBaseUIIconExRanker createExRankerIcon(RankersUnionBaseExRankerUnit exRanker, Transform parent, RankersUnionBaseCamera cameraCtrl, RankersUnionBaseExRankerUnit.TYPE type)
	{
		// The ex-ranker icon also receives the unit's TYPE.
		var ret = createIcon<RankersUnionBaseUIIconExRanker>(RankersUnionBaseCharacterPlacePoint.TYPE.EX_RANKER);
		if (ret == null) return null;

		ret.init(exRanker, parent, cameraCtrl, type);
		return ret;
	}

	/// <summary>
	/// 塔キャラクター選択ダイアログを作成(マイキャラ).
	/// </summary>
	/// <param name="playerCtrl"></param>
	public void onClickCharacter(RankersUnionBasePlayerUnit playerCtrl)
	{
		// The queue-empty check for this path is in createCharacterSelectDialog. A player that is
		// not a Player casts to null, and that helper ignores it.
		if (!_clickable) return;

		createCharacterSelectDialog(playerCtrl.player as Player);
	}

	/// <summary>
	/// フレンド一覧ダイアログを作成(秘書キャラ).
	/// </summary>
	/// <param name="exRankerCtrl"></param>
	public void onClickExRankerSecretary(RankersUnionBaseExRankerUnit exRankerCtrl)
	{
		if (!_clickable) return;

		createFriendListDialog(exRankerCtrl);
	}

	/// <summary>
	/// チュートリアル特異点挑戦者をクリックしたとき.
	/// </summary>
	/// <param name="exRankerCtrl"></param>
	public void onClickTutorialExRanker(RankersUnionBaseExRankerUnit exRankerCtrl)
	{
		if (!_clickable) return;

		var message_id = exRankerCtrl.getMessageId();
		// A message id of 0 means there is nothing to show, and a missing message pack also ends
		// the call silently.
		if (message_id == 0) return;

		var type = exRankerCtrl.getType();
		var message_pack = getExRankerMessagePack(type, message_id);
		if (message_pack == null) return;

		var param = new TutorialMessageWindowParam(message_pack);
		_taskQ.add(new GameMainWaitDialogTask(param));
	}

	/// <summary>
	/// フレンドプレイヤーをクリックしたとき.
	/// </summary>
	/// <param name="friendCtrl"></param>
	public void onClickFriend(RankersUnionBaseFriendUnit friendCtrl)
	{
		if (!_clickable) return;

		createFriendDetailDialog(friendCtrl.player, friendCtrl.character);
	}

	/// <summary>
	/// 通過点プレイヤーをクリックしたとき.
	/// </summary>
	/// <param name="passingCtrl"></param>
	public void onClickPassing(RankersUnionBasePassingUnit passingCtrl)
	{
		if (!_clickable) return;

		createFriendDetailDialog(passingCtrl.player, passingCtrl.character);
	}

	/// <summary>
	/// ランキングライバルプレイヤー(主)をクリックしたとき.
	/// </summary>
	/// <param name="rivalCtrl"></param>
	public void onClickPuchRankingRival(RankersUnionBaseRankingRivalPushingUnit rivalCtrl)
	{
		if (!_clickable) return;
		// A rankingId of 0 suppresses the rival detail dialog.
		if (rivalCtrl.rankingId == 0) return;

		createRivalDetailDialog(rivalCtrl.character, rivalCtrl.rankingId);
	}

	/// <summary>
	/// ランキングライバルプレイヤー(その他)をクリックしたとき.
	/// </summary>
	/// <param name="rivalCtrl"></param>
	public void onClickRankingRivalOther(RankersUnionBaseRankingRivalOtherUnit rivalCtrl)
	{
		if (!_clickable) return;
		if (rivalCtrl.rankingId == 0) return;

		createRivalDetailDialog(rivalCtrl.character, rivalCtrl.rankingId);
	}

	/// <summary>
	/// ランキングボードをクリック.
	/// </summary>
	public bool onClickRankingBoard()
	{
		if (!_clickable) return false;
		if (!_taskQ.isEmpty) return false;

		var driver = DataManager.getInstance().ranking;
		var is_last_season = true;
		// is_last_season is true only when a last season exists and is fixed; for example, an
		// unfixed last season yields false. The short-circuit keeps getLastSeason from being
		// called when no last season exists.
		if (!driver.isExistLastSeason() || !driver.getLastSeason().isFixed) is_last_season = false;

		var new_tasks = new TaskSystem.Tasks();
		// The scene fills new_tasks, which then runs as one queued unit.
		_scene.addClickRankingBoardTasks(new_tasks, is_last_season);
		_taskQ.add(new_tasks);
		return true;
	}

	/// <summary>
	/// ボタン状態を設定.
	/// </summary>
	/// <param name="data"></param>
	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
		var tutoDrv = TutorialManager.getInstance();

		var d = data as MasterRankersUnionBaseUIButtonState;
		// The master state is applied to this root's own buttons first.
		setButtonState<MasterRankersUnionBaseUIButtonState.BUTTON, MasterRankersUnionBaseUIButtonState, Button>(d, _buttons);
		// While the TO_RANKING tutorial is incomplete, RANKING buttons are disabled after the
		// master state is applied, so this is the last write to their enabled flag in this method.
		if( !tutoDrv.isCompleteTutorial(TutorialDef.ID.TO_RANKING) )
		{
			foreach(var btn in _buttons)
			{
				if( btn.key != MasterRankersUnionBaseUIButtonState.BUTTON.RANKING ) continue;
				btn.button.enabled = false;
			}
		}

		foreach (IRankersUnionBaseUIObject obj in _uiObjects) {
			// Only objects deriving from AbstractRankersUnionBaseUIObject expose a buttons list;
			// other registered objects are skipped.
			var ui_object = obj as AbstractRankersUnionBaseUIObject;
			if (ui_object == null) continue;

			setButtonState<MasterRankersUnionBaseUIButtonState.BUTTON, MasterRankersUnionBaseUIButtonState, Button>(d, ui_object.buttons);
			if( !tutoDrv.isCompleteTutorial(TutorialDef.ID.TO_RANKING) )
			{
				foreach(var btn in ui_object.buttons)
				{
					if( btn.key != MasterRankersUnionBaseUIButtonState.BUTTON.RANKING ) continue;
					btn.button.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// ボタン状態選択アイコンを設定.
	/// </summary>
	/// <param name="data"></param>
	/// <param name="onEnd"></param>
	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
	{
		instantiateSelectionIcons<MasterRankersUnionBaseUIButtonState.BUTTON, MasterRankersUnionBaseUIButtonState, Button>(data as MasterRankersUnionBaseUIButtonState, _buttons, onEnd);
	}

	/// <summary>
	/// ボタン一覧をフレームイン.
	/// </summary>
	public void frameInButtons()
	{
		foreach (IRankersUnionBaseUIObject obj in _uiObjects) {
			obj.frameIn();
		}
	}

	/// <summary>
	/// ボタン一覧をフレームアウト.
	/// </summary>
	public void frameOutButtons()
	{
		foreach (IRankersUnionBaseUIObject obj in _uiObjects) {
			obj.frameOut();
		}
	}

	/// <summary>
	/// ボタン一覧を非表示市にする.
	/// </summary>
	public void undispButtons()
	{
		foreach (IRankersUnionBaseUIObject obj in _uiObjects) {
			if (obj == null) continue;
			obj.undisp();
		}
	}

	/// <summary>
	/// クリックの可否.
	/// </summary>
	/// <param name="clickable"></param>
	public void setClickable(bool clickable)
	{
		_clickable = clickable;
	}

	/// <summary>
	/// プレハブが生成された時のコールバック.
	/// </summary>
	/// <param name="obj"></param>
	public override void onCreatedPrefab(AbstractPrefab obj)
	{
		// インスタンスを保管
		var ui_object = obj as IRankersUnionBaseUIObject;
		// Each prefab implementing IRankersUnionBaseUIObject joins _uiObjects, which drives
		// isLoaded, setButtonState and the frame in/out/undisp loops.
		if (ui_object != null) _uiObjects.Add(ui_object);

		// イベントを設定
		var statusframe = obj as StatusFrameController;
		if (statusframe != null) {
			// The buff and debuff condition buttons start hidden before the frame is stored and
			// filled from the current character.
			statusframe.conditionButtonBuff.SetActive(false);
			statusframe.conditionButtonDebuff.SetActive(false);
			_statusFrameCtrl = statusframe;
			initStatusFrameCtrl();
		} else {
			// Any prefab that is not a status frame is tried as a banner window. The cast gives
			// null for anything else, and initBannerWindow ignores null.
			initBannerWindow(obj as BannerWindow);
		}
	}

	/// <summary>
	/// アイコンの表示を更新.
	/// </summary>
	public void updateIocnDisp()
	{
		// Holds only icons created through createIcon; null entries are skipped.
		_icons.ForEach((icon) => {
			if (icon == null) return;
			icon.updateDisp();
		});
	}

	/// <summary>
	/// ダンジョン移動命令ダイアログ表示.
	/// </summary>
	/// <param name="player"></param>
	/// <param name="character"></param>
	public void dispMoveDungeonDialog(Player player, PlayerCharacter character)
	{
		// メッセージウィンドウを表示
		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		MasterLocaleDriver master = DataManager.getInstance().masterLocale;
		param.titleLabel = master.get(LocaleDef.COMMON.EXPLO_QUEST).msg;
		// Formats the confirm text with the character's name and the name of the character's
		// dungeon, looked up in the dungeon master.
		param.contentLabel = string.Format(master.get(LocaleDef.COMMON.EXPLO_QUEST_CONFIRM).msg, character.name, DataManager.getInstance().masterDungeon.get(character.dungeon.dungeonId).name);
		param.rightButton.label = master.get(LocaleDef.COMMON.DIALOG_OK).msg;
		// On OK the chosen character becomes current before the scene switches to the game main
		// scene.
		param.rightButton.callback = () => {
			player.setCurrentCharacterId(character.characterId);
			_scene.moveScene(RankersUnionBaseScene.SCENE.GAME_MAIN);
		};
		param.leftButton.label = master.get(LocaleDef.COMMON.DIALOG_CANCEL).msg;
		_taskQ.add(new GameMainWaitDialogTask(param));
	}

	/// <summary>
	/// ステータス枠コントローラーを初期化.
	/// </summary>
	public void initStatusFrameCtrl()
	{
		// Does nothing until onCreatedPrefab has stored a status frame.
		if (_statusFrameCtrl == null) return;

		_statusFrameCtrl.initByCurrentCharacter();
	}



	//=========================================================================
	// private、protected メソッド
	//=========================================================================

	/// <summary>
	/// Start.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		Sys.assert(_scene != null, "scene is null.");
		Sys.assert(_buttons != null, "buttons is null.");
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		// Advances the queued dialogs and task sequences once per frame; nothing added to _taskQ
		// runs without this call.
		_taskQ.execute();
	}

	/// <summary>
	/// 職業編成ダイアログをつくる.
	/// </summary>
	/// <param name="player"></param>
	private void createCharacterSelectDialog(Player player)
	{
		if (player == null) return;
		if (!_taskQ.isEmpty) return;

		// キャラクター選択ダイアログを作成
		var param = new CharacterSelectDialogParam(player, _scene.onSelectedCharacterCell, CharacterSelectDialog.DISPMODE.CHANGE);
		// The selection is reported to _scene.onSelectedCharacterCell, with the dialog in CHANGE
		// mode.
		_taskQ.add(new GameMainWaitDialogTask(param));
	}

	/// <summary>
	/// 特異点挑戦者がクリックされたときに行うフレンド一覧ダイアログをつくる
	/// </summary>
	private void createFriendListDialog(RankersUnionBaseExRankerUnit exRankerCtrl)
	{
		if (!_taskQ.isEmpty) return;

		var player = DataManager.getInstance().player.getMine();
		var exRanker = exRankerCtrl.exRanker;

		var param = new MessageWindowParam();

		var msgParam = new MessageParam();
		// A random entry from the ex-ranker's word list supplies the motion to play, the line, the
		// face image pattern and the voice.
		var exRankerWord = exRanker.words.Rand();

		exRankerCtrl.playAnim(exRankerWord.motion);
		msgParam.name = exRanker.name;
		// The <<CharaName>> placeholder is replaced with the name of the player's current
		// character.
		msgParam.contentString = exRankerWord.word.Replace("<<CharaName>>", player.getCurrentPlayerCharacter().name);
		msgParam.faceSpriteName = ExRankerUtils.getImagePatternName(exRanker.id, exRankerWord.imagePattern);
		msgParam.voice = exRankerWord.voice;
		param.messageParamQueue.Enqueue(msgParam);

		param.turnEnabled = true;
		_taskQ.add(new GameMainWaitDialogTask(param, null, true));
	}

	/// <summary>
	/// フレンドプレイヤーをクリックしたまたはアバターをクリックしたときに行うフレンド詳細ダイアログをつくる
	/// </summary>
	private void createFriendDetailDialog(AbstractPlayer player, AbstractCharacter character = null)
	{
		if (!_taskQ.isEmpty) return;

		// フレンド詳細ダイアログを作成
		var param = new FriendDetailDialogParam(player, character);
		_taskQ.add(new GameMainWaitDialogTask(param));
	}

	/// <summary>
	/// ライバル詳細ダイアログを生成
	/// </summary>
	/// <param name="rival"></param>
	private void createRivalDetailDialog(AbstractCharacter rival, uint rankingId)
	{
		if (!_taskQ.isEmpty) return;

		var param = new RivalDetailDialogParam(rival, rankingId);
		_taskQ.add(new GameMainWaitDialogTask(param));
	}

	/// <summary>
	/// プレハブが生成された時のコールバック.
	/// </summary>
	/// <param name="prefabParam"></param>
	/// <param name="go"></param>
	protected override void onCreatedPrefab(PrefabCreateParam prefabParam, AbstractPrefab go)
	{
		// Forwards the framework's creation callback to the public overload, so both paths
		// register prefabs the same way.
		onCreatedPrefab(go);
	}

	/// <summary>
	/// プレイヤーアイコンを生成する.
	/// </summary>
	/// <returns></returns>
	private T createIcon<T>(RankersUnionBaseCharacterPlacePoint.TYPE type) where T : AbstractRankersUnionBaseUIIcon
	{
		// Returns null when init stored no handle for the type, the entry is not an IHandle, the
		// resource manager returns no prefab, or instantiation yields nothing.
		if (!_iconHdls.ContainsKey(type)) return null;
		var hdl = _iconHdls[type] as IHandle;
		if (hdl == null) return null;

		var prefab = ResourceManager.getInstance().getResource<GameObject>(hdl);
		if (prefab == null) return null;

		var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go == null) return null;

		var ret = go.GetComponent<T>();
		// Only icons carrying component T are tracked for updateIocnDisp; otherwise the method
		// returns null.
		if (ret != null) _icons.Add(ret);

		return ret;
	}

	/// <summary>
	/// 特異点挑戦者のメッセージパックを取得.
	/// </summary>
	/// <param name="type"></param>
	/// <param name="messageId"></param>
	/// <returns></returns>
	private MasterTutorialMessagePack getExRankerMessagePack(RankersUnionBaseExRankerUnit.TYPE type, uint messageId)
	{
		var driver = DataManager.getInstance();
		switch (type) {
			case RankersUnionBaseExRankerUnit.TYPE.TUTORIAL:
				return driver.masterTutorialMessage.getTutorialMessagePack(messageId);
			case RankersUnionBaseExRankerUnit.TYPE.TIPS:
				// TIPS and STORY both read from the story message master; only TUTORIAL uses the
				// tutorial master.
				return driver.masterStoryMessage.getStoryMessagePack(messageId);
			case RankersUnionBaseExRankerUnit.TYPE.STORY:
				return driver.masterStoryMessage.getStoryMessagePack(messageId);
		}
		// Any other type hits this assertion and returns null, which onClickTutorialExRanker
		// treats as nothing to show.
		Sys.assert(false, "unknown type. " + type);		// ここに来たらダメです
		return null;
	}

	/// <summary>
	/// バナーウィンドウの初期化.
	/// </summary>
	/// <param name="bannerWindow"></param>
	private void initBannerWindow(BannerWindow bannerWindow)
	{
		if (bannerWindow == null) return;
		_bannerWindow = bannerWindow;
		// Every banner is passed in, with a callback the window uses to submit task lists: it
		// queues them only when the queue is empty and returns whether they were accepted.
		_bannerWindow.init(DataManager.getInstance().banner.getAll().ToValueArray<uint, Banner>(), (tasks) => {
			if (!_taskQ.isEmpty) return false;
			_taskQ.add(tasks);
			return true;
		}, new BannerWindow.TypeCommonUtil());
	}
}
