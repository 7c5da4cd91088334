/*
 * Lets the player choose a floor at which to re-enter a dungeon. initDialog sets up a recycling
 * scroll view whose cells use selectFloor to pick a floor and isEnableRetry to decide whether a
 * floor can be picked; updateDatas fills the list. Picking a floor queues a confirm window, and
 * accepting it closes this dialog and calls the param's entryDungeon callback. The shop and item
 * buttons open other dialogs through the same _taskQ, and every action is refused while the queue
 * is busy. Update runs the queue and refreshes the retry timer label and gauge every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
* ダンジョン再挑戦ダイアログ.
*/
public class DungeonReChallengeDialog : AbstractDialog<DungeonReChallengeDialogParam> {
	//=========================================================================
	// Private
	//=========================================================================
	/** 表示可能なセル数. */
	private const int VIEW_OBJ_COUNT = 3;

	/** 再挑戦開場可能フロア. */
	private static readonly List<uint> CHARRENGE_ENABLED_FLOOR = new List<uint>{ 1 };

	/** 利用可能アイテム効果.  */
	private static readonly EnumBit32<MasterItem.EFFECT_TYPE> PERMIT_ITEM_EFFECT_TYPES = new EnumBit32<MasterItem.EFFECT_TYPE>(
		MasterItem.EFFECT_TYPE.DUNGEON_RETRY_TICKET);

	/** スクロールビュー. */
	[SerializeField]
	private SavingObjectScrollView _scrollView;

	/** アイテム使用ボタン. */
	[SerializeField]
	private UIButtonCustom _useItemButton;

	/** ショップ移行ボタン. */
	[SerializeField]
	private UIButtonCustom _shopButton;

	/** 再挑戦時間ラベル. */
	[SerializeField]
	private UILabel _timeLabel;

	/** 再挑戦残り時間ゲージ. */
	[SerializeField]
	private GameObject _timeBar;

	/** セルプレハブ. */
	[SerializeField]
	private GameObject _cellPrefab;

	/** 利用可能なアイテム. */
	private List<AbstractItem> _usableItems = new List<AbstractItem>();

	/** タスク。. */
	private TaskQueue _taskQ = new TaskQueue();

	//=========================================================================
	// public
	//=========================================================================
	/**
	* ショップボタンクリック.
	*/
	public void onClickShop()
	{
		UIInteractionUtils.clickDecideButtonProc(() => {
			return dispShop();
		});
	}

	/**
	* ショップ画面へ.
	*/
	public bool dispShop()
	{
		// Refused after the dialog has closed or while another task is queued.
		if(closed || !_taskQ.isEmpty) {
			return false;
		}

		// ショップ情報を設定.
		var dialogParam = new ShopDialogParam(
			0,
			5,
			6,
			ShopDialog.TYPE.NON_BILLING,
			this.setUseButtonEnable
		);

		// The shop is shown as a waiting dialog task, so _taskQ stays busy until it closes.
		// setUseButtonEnable is given to the shop dialog as its callback.
		_taskQ.add(
			new GameMainWaitDialogTask(dialogParam)
		);

		return true;
	}

	/**
	* アイテム使用ボタンクリック.
	*/
	public void onClickUseItem()
	{
		UIInteractionUtils.clickDecideButtonProc(() => {
			return dispItem();
		});
	}

	/**
	* アイテム選択.
	*/
	public bool dispItem()
	{
		// Also refused when setUseButtonEnable found no retry ticket.
		if(closed || !_taskQ.isEmpty || _usableItems.Count == 0) {
			return false;
		}

		ItemDialogParam param = new ItemDialogParam(
			null,
			PERMIT_ITEM_EFFECT_TYPES,
			PERMIT_ITEM_EFFECT_TYPES,
			useItem => {
				var tasks = new TaskSystem.Tasks();
				useItem(new ItemDialogParam.AddUseTasksArgs(tasks, this.param.character, 1, () => {
					// 表示を更新.
					_scrollView.reposition();
				}));
				_taskQ.add(tasks);
			});

		_taskQ.add(new GameMainWaitDialogTask(param));

		return true;
	}

	//=========================================================================
	// implements AbstractDialog
	//=========================================================================
	/**
	* ダイアログ初期化.
	*/
	protected override IEnumerator initDialog()
	{
		Sys.assert(_scrollView != null, "scrollView is null.");
		Sys.assert(_useItemButton != null, "useItemButton is null.");
		Sys.assert(_shopButton != null, "shopButton is null.");
		Sys.assert(_timeLabel != null, "timeLabel is null.");
		Sys.assert(_timeBar != null, "timeBar is null.");
		Sys.assert(_cellPrefab != null, "callPrefab is null.");

		// Each recycled cell is given the selection callback and the retry check.
		_scrollView.init<ScrollFloorCell.Data, ScrollFloorCell>(_cellPrefab, VIEW_OBJ_COUNT, 1, UIScrollView.Movement.Vertical, (cell, i) => {
			cell.init(this.selectFloor, this.isEnableRetry);
		});

		setUseButtonEnable();

		// The shop is disabled in the training dungeon.
		_shopButton.isEnabled = !(param.characterDungeon.m.dungeonId == TutorialEventTask.TRAINING_DUNGEON_ID);

		this.updateDatas();

		yield break;
	}
	
	/**
	* 更新.
	*/
	private void Update()
	{
		_taskQ.execute();
		// Called every frame, so the remaining-time label and gauge follow the clock.
		this.updateTimeDisp();
	}

	/**
	* 破棄前の終了処理.
	*/
	protected override void onEnd()
	{
		base.onEnd();

		// Ends the task queue when the dialog ends, after the base end handling.
		_taskQ.end();		
	}

	/**
	* 開始前のセットアップ.
	*/
	protected override void preStartAnim()
	{
		// Runs the tutorial step tied to this dialog opening.
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.FLOOR_RESULT_RETRY_DIALOG_OPEN);
	}

	//-------------------------------------------------------------------------
	// 抽出.
	//-------------------------------------------------------------------------
	/**
	* フロア選択.
	*/
	private bool selectFloor(uint floorId)
	{
		if(closed) {
			return false;
		}
		
		// Ends any tutorial wait on a button before the confirm window is shown.
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();

		TaskSystem.Tasks resultTasks = new TaskSystem.Tasks();

		// 確認ウィンドウ
		if(!addEntryConfirmDialogTasks(resultTasks, floorId)) {
			return false;
		}

		_taskQ.add(resultTasks);
		return true;
	}

	/**
	* 再挑戦可能かチェック.
	*/
	private bool isEnableRetry(uint floor)
	{
		// Example: floor 1 always returns true; floor 5 returns the character's current
		// isEnableRetry.
		bool isTimeEnable = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().isEnableRetry;
		return CHARRENGE_ENABLED_FLOOR.Contains(floor) ? true : isTimeEnable;
	}

	//-------------------------------------------------------------------------
	// 抽出用のタスク.
	//-------------------------------------------------------------------------
	/**
	* アイテム使用確認ウィンドウタスクを追加.
	*/
	private bool addUseItemConfirmTasks(TaskSystem.Tasks tasks, AbstractItem item)
	{
		var dm		= SingletonBase<DataManager>.getInstance();
		var player	= dm.player.getMine();
		var character = player.getCurrentPlayerCharacter();
		var ml		= dm.masterLocale;

		// 確認ウィンドウ.
		CommonDialogDoubleButtonParam	confirmWindow = new CommonDialogDoubleButtonParam();
		confirmWindow.titleLabel		= ml.get(LocaleDef.COMMON.CONFIRM).msg;
		// The text shows the ticket count before and after using one, e.g. 3 and 2.
		confirmWindow.contentLabel		= UIFormat.replaceUseItemConfirm(
			ml.get(LocaleDef.ITEM.ITEM_RETRY_CONFIRM).msg,
			item.m.name,
			item.m.desc, item.count,
			item.count - 1);

		confirmWindow.rightButton.label		= ml.get(LocaleDef.COMMON.GO_IT).msg;
		// Accepting uses one ticket on the current character, then rebuilds the floor list.
		confirmWindow.rightButton.callback	= delegate {
			// アイテムを使用.
			item.use(character, 1, () => {
				// ダンジョンを更新.
				this.updateDatas();
			}, true);
		};

		confirmWindow.leftButton.label		= ml.get(LocaleDef.COMMON.BUTTON_CANCEL).msg;

		// タスクを追加.
		tasks.Add(new GameMainWaitDialogTask(confirmWindow));

		return true;
	}

	/**
	* スクロールビューを更新.
	*/
	private void updateDatas()
	{
		// Rebuilds the list from scratch. For a dungeon that is not the training dungeon, with
		// rechallengeFloors {1,5,10,15}, exitedFloor 12 and floorCount 20, the rows are 1, 5 and
		// 10 (the loop stops at 15), then 12. The early break relies on rechallengeFloors being in
		// ascending order.
		_scrollView.clear();

		var mDungeon = param.characterDungeon.m;
		uint exitedFloor = param.characterDungeon.exitedFloor;
		var addedFloors = new List<uint>();

		// 1階層があるなら追加候補
		bool isTraining = (mDungeon.dungeonId == TutorialEventTask.TRAINING_DUNGEON_ID);
		// The training dungeon lists floor 1 only before any floor has been exited. Every other
		// dungeon always lists floor 1.
		if(!isTraining || (exitedFloor == 0)) {
			// Each row is added with a 100-unit downward offset.
			_scrollView.addData(new ScrollFloorCell.Data(1), Vector3.up * -100);
			addedFloors.Add(1);
		}

		// 最終到達フロアとrechallengeFloorsの値でビューの要素を作る
		if(!isTraining) {
			foreach(var i in mDungeon.rechallengeFloors) {
				if(i == 1) {	//1はもう追加したので取得しない
					continue;
				}
				if(exitedFloor < i) {
					break;
				}
				addedFloors.Add(i);
				_scrollView.addData(new ScrollFloorCell.Data(i), Vector3.up * -100);
			}
		}

		// exitedFloorが追加されてなく最終フロアでもなかったら追加
		if(exitedFloor != 0 && exitedFloor != param.characterDungeon.m.floorCount && !addedFloors.Contains(exitedFloor)) {
			_scrollView.addData(new ScrollFloorCell.Data(exitedFloor), Vector3.up * -100);
		}

		// 更新
		_scrollView.reposition();
	}

	/**
	* 時間表示更新.
	*/
	private void updateTimeDisp()
	{
		// キャラクター取得.
		var player = SingletonBase<DataManager>.getInstance().player.getMine();
		var character = player.getCurrentPlayerCharacter();

		_timeLabel.text = UIFormat.formatRemainingTime(character.enableRetryTime);

		// currTime is the time left until enableRetryTime.
		var currTime = character.enableRetryTime - SingletonBaseWithGameObject<TimeManager>.getInstance().now();
		var limTime = param.characterDungeon.m.disableRetryTime;
		// A limit of 0 shows a full bar.
		if(limTime == 0) {
			_timeBar.transform.SetLocalScaleX(1.0f);
		}
		else {
			// 1分未満でも切り上げて1分とする
			_timeBar.transform.SetLocalScaleX(Mathf.Clamp01(1.0f - (float)Math.Ceiling(currTime.TotalMinutes) / limTime));
		}
	}

	/**
	* アイテムボタンの有効・無効を調整.
	*/
	private void setUseButtonEnable()
	{
		// Adds every owned item whose effect is DUNGEON_RETRY_TICKET to _usableItems. The item
		// button is enabled when the list is not empty.
		var items = SingletonBase<DataManager>.getInstance().player.getMine().getItems();
		foreach(AbstractItem i in items.Values) {
			if(i.m.effectType != MasterItem.EFFECT_TYPE.DUNGEON_RETRY_TICKET) {
				continue;
			}

			_usableItems.Add(i);
		}

		// ボタンを更新.
		_useItemButton.isEnabled = _usableItems.Count > 0;
	}

	/**
	* エントリー確認ウィンドウタスクを追加.
	*/
	private bool addEntryConfirmDialogTasks(TaskSystem.Tasks tasks, uint floorId)
	{
		// The confirm window is refused while another task is queued.
		if(!_taskQ.isEmpty) {
			return false;
		}

		var ml = SingletonBase<DataManager>.getInstance().masterLocale;

		// 確認ウィンドウ.
		var confirmWindow = new CommonDialogDoubleButtonParam();

		// タイトル
		confirmWindow.titleLabel = ml.get(LocaleDef.WORLD_MAP.RE_CHALLENGE_CONFIRM_TITLE).msg;
		// ダンジョン挑戦確認のメッセージの中のフロア番号を置き換えます
		confirmWindow.contentLabel = UIFormat.replaceFloor(ml.get(LocaleDef.WORLD_MAP.RE_CHALLENGE_CONFIRM_MSG).msg, floorId);

		confirmWindow.leftButton.label = ml.get(LocaleDef.COMMON.BUTTON_CANCEL).msg;

		confirmWindow.rightButton.label = ml.get(LocaleDef.COMMON.GO_IT).msg;
		// Ends the tutorial wait, closes this dialog, and then asks the caller to enter the chosen
		// floor.
		confirmWindow.rightButton.callback = delegate {
			SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();

			// ダイアログを閉じます
			this.end();
			// 呼び出し元のダンジョン入場を呼びます
			entryDungeon(floorId);
		};

		// タスクを追加.
		tasks.Add(new GameMainWaitDialogTask(confirmWindow));

		return true;
	}

	/**
	* エントリー.
	*/
	private void entryDungeon(uint floorId)
	{
		// Passes the dungeon id and the chosen floor id to the caller's entry action.
		param.entryDungeon(param.characterDungeon.m.dungeonId, floorId);
	}
}
