/*
 * Displays the local player's items as a selectable grid and lets the user use or buy the selected
 * one. createItemList merges the player's items with the current character's temporary items into
 * cells, and onSelectItem updates the detail window and the use button. Use-confirmation, shop and
 * restriction dialogs are all queued on _taskQ, which Update drives and onEnd ends. Using, buying
 * and closing are refused while that queue still has work. Item use takes one of three routes set
 * by the parameter object, and each route ends by closing the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static TaskSystem;

public class ItemDialog : AbstractDialog<ItemDialogParam> {
	[SerializeField]
	private UIButtonCustom _purchaseButton;
	
	[SerializeField]
	private UIButtonCustom _useButton;
	
	[SerializeField]
	private Transform _foundTreasureWindowParent;
	
	[SerializeField]
	private FoundTreasureWindow _foundTreasureWindowPrefab;

	[SerializeField]
	private SavingObjectScrollView _scrollview;
	
	[SerializeField]
	private ItemDialogCell _itemIconPrefab;
	
	[SerializeField]
	private int _cellCountH = 3;

	[SerializeField]
	private int _cellCountV = 4;
	
	[SerializeField]
	private float _cellOffset = 114;

	private FoundTreasureWindow _foundTreasureWindow;
	
	private AbstractItem _selectedItem;
	
	private TaskQueue _taskQ = new TaskQueue();

	//=========================================================================
	// 関数
	//=========================================================================
	public void createItemList() {
		// The list is rebuilt from scratch each time, so this is also called after the shop dialog
		// to reflect purchases.
		_scrollview.clear();

		// アイテムリスト作成
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		Player player = dataMng.player.getMine();
		Dictionary<uint, AbstractItem> items = player.getItems();
		// Temporary items belong to the current character, while `items` belongs to the player;
		// both feed the same list.
		Dictionary<uint, AbstractItem> tempItems = player.getCurrentPlayerCharacter().getTempItems();

		// 重複削除を行うため一度リストに入れてから作成します
		List<ItemDialogCell.Data> nextList = new List<ItemDialogCell.Data>();

		// Only items whose effect type bit is set in dispTypes are listed; by default every type
		// is set.
		EnumBit32<MasterItem.EFFECT_TYPE> enabledItemType = param.dispTypes;

		// Owned items go in first with a temporary count of 0, so the temporary pass below can
		// find them by item id.
		foreach(AbstractItem item in items.Values) {
			if(!enabledItemType.isUp(item.m.effectType)) {
				continue;
			}
			if(item.count <= 0) {
				continue;
			}
			nextList.Add(new ItemDialogCell.Data(item, 0));
		}

		// Example: the player owns 2 of an item and the character temporarily holds 1 of it, so a
		// single cell results with tmpCount 1. A temporary-only item gets a fresh instance from
		// its master data, with tmpCount equal to the held count.
		foreach(AbstractItem item in tempItems.Values) {
			if(!enabledItemType.isUp(item.m.effectType)) {
				continue;
			}
			if(item.count <= 0) {
				continue;
			}
			ItemDialogCell.Data data = nextList.Find(tmp => (tmp.treasure as AbstractItem).m.itemId == item.m.itemId);

			// 既にリストにある場合は一時所持数を加算
			if(data != null) {
				data.addTmp(item.count);
			}
			// リストに無い場合は一時所持分として追加
			else {
				nextList.Add(new ItemDialogCell.Data(ItemFactory.create(item.m), item.count));
			}
		}

		// Every cell gets the same offset pair, positive horizontally and negative vertically, so
		// the grid grows downward.
		foreach(ItemDialogCell.Data itemInfo in nextList) {
			_scrollview.addData(itemInfo, new Vector2(_cellOffset, -_cellOffset));
		}

		_scrollview.reposition();

		// 表示をトップへ
		_scrollview.resetPosition();

		// 先頭アイテムを選択状態に
		ItemDialogCell[] cells = _scrollview.getObjs<ItemDialogCell.Data, ItemDialogCell>();
		// The first cell is selected so that the detail window and the use button always reflect
		// an item once the list is built.
		onSelectItem(cells[0].icon);
	}

	/** アイテム選択時 */
	public bool onSelectItem(FoundTreasureIcon foundTreasureIcon) {
		// Returns false only when the icon carries no item; in that case the window is still
		// updated and the use button is disabled.
		Sys.assert(foundTreasureIcon != null, "Found treasure Icon is none.");

		// ウインドウ表示の修正
		_foundTreasureWindow.set(foundTreasureIcon.foundTreasure);

		// 現在、アイテムを持っていない場合。
		if(foundTreasureIcon.item == null) {
			_useButton.enabled = false;
			return false;
		}
					
		// The item is fetched again by id from the current character, so its count and state are
		// current rather than the icon's copy.
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		AbstractItem item = player.getItemCurrentCharacter(foundTreasureIcon.item.m.itemId);
		// The cells' selection predicates compare their item ids against this field every frame,
		// so changing it moves the highlight.
		_selectedItem = item;

		// 所持数、許可された効果の種類、ダンジョンでの使用可否を確認します
		_useButton.enabled = item.count != 0 && param.permitTypes.isUp(item.m.effectType) && unusableCheckHeroDungeon(item);



		// The checks below override the result above: until the item tutorial is completed, only
		// the item with id 4 can be used.
		PlayerTutorialState playerTutorialState = player.playerTutorialState;
		if(TutorialUtils.isCompletedItemTutorial(playerTutorialState) == false) {
			_useButton.enabled = item.m.itemId == 4;
		}

		return true;
	}


	//=========================================================================
	// ボタン
	//=========================================================================
	/** 購入ボタン */
	public void onClickPurchaseButton() {
		UIInteractionUtils.clickDecideButtonProc(
			() => dispShopDialog()
		);
	}
	
	/** 使用ボタン */
	public void onClickUseButton() {
		UIInteractionUtils.clickDecideButtonProc(
			() => useSelectedItem()
		);
	}

	/** 使用確認 */
	public bool useSelectedItem() {
		// While a confirmation or a shop task is pending, a second use request is ignored.
		if(_taskQ.isEmpty == false) {
			return false;
		}

		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		PlayerCharacter playerCharacter = player.getCurrentPlayerCharacter();

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// 使用確認ダイアログタスクを生成、タスクに追加
		UIItem.IUseItemConfirm itemConfirm = UIItem.getUseConfirm(_selectedItem.m.itemId, player, playerCharacter);
		// Items without a confirmation handler cannot be used from here.
		if(itemConfirm == null) {
			return false;
		}
		// One unit is used at a time; useItem runs on confirm and onCancelItem on cancel.
		itemConfirm.addUseConfirmTasks(tasks, _selectedItem, 1, useItem, onCancelItem);
		_taskQ.add(tasks);

		return true;
	}

	/** 閉じる */
	public override void onClickClose() {
		// Because of short-circuit evaluation, close() is only reached when closing is allowed and
		// no queued task is pending.
		UIInteractionUtils.clickCloseButtonProc(
			() => param.allowedClose && _taskQ.isEmpty && close()
		,	() => {
				if(param != null && param.onClose != null) {
					param.onClose();
				}
			}
		);
	}


	//=========================================================================
	// 内部処理
	//=========================================================================
	/** Awake. */
	void Awake() {
		// The detail window is created in Awake, before initDialog or onSelectItem can touch it.
		Sys.assert(_foundTreasureWindowParent != null, "foundTreasureWindowParent is null.");
		Sys.assert(_foundTreasureWindowPrefab != null, "foundTreasureWindowPrefab is null.");

		GameObject obj = Instantiate(_foundTreasureWindowPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_foundTreasureWindowParent, false);
		_foundTreasureWindow = obj.GetComponent<FoundTreasureWindow>();
		Sys.assert(_foundTreasureWindow != null, "foundTreasureWindow is null.");
	}

	protected override IEnumerator initDialog() {
		Sys.assert(_purchaseButton != null, "pruchaseButton is null.");
		Sys.assert(_useButton != null, "useButton is null.");
		Sys.assert(_scrollview != null, "scrollview is null.");
		Sys.assert(_itemIconPrefab != null, "itemIconPrefab is null.");
		

		// With the defaults, this passes 3 × 4 = 12 and 3. Each cell receives onSelectItem as its
		// click handler and a predicate that is true when its item id matches _selectedItem.
		_scrollview.init<ItemDialogCell.Data, ItemDialogCell>(
			_itemIconPrefab.gameObject, (uint)(_cellCountH * _cellCountV), (uint)_cellCountH
		,	UIScrollView.Movement.Vertical
		,	(ItemDialogCell cell, int i) => {
				// 独自の初期化処理
				cell.init(
					onSelectItem,
					(IFoundTreasureContent treasure) => {

						AbstractItem item = treasure as AbstractItem;
						// 変換できなかった
						if(item == null) {
							return false;//エラー
						}


						return _selectedItem.m.itemId == item.m.itemId;
					}
				);
			}
		,	true
		);

		// The purchase button is only shown when a shop parameter was supplied.
		_purchaseButton.gameObject.SetActive(param.buyEndbled);

		// リストを作成します
		createItemList();

		yield break;
	}

	/** アイテム使用画面を閉じます */
	protected override bool close(Action callback = null) {
		// Several use paths call close() more than once; this guard makes every repeated call a
		// no-op that returns false.
		if(closed) {
			return false;
		}

		// 引数に与えられたコールバックを呼びます
		callCallback(callback);

		// closed is set immediately after starting the end tweeners, so later close() calls return
		// false even while that animation is still playing.
		player.playEndTweenerList();
		// プレイヤーが閉じてから、大元のタスクが終了するので、
		// プレイヤーが最後までアニメーションするために遅延してタスクを終了させます
		closed = true;
		return true;
	}

	/** 終了 */
	protected override void onEnd() {
		// Ending the queue along with the dialog stops any confirmation or shop tasks that are
		// still pending.
		base.onEnd();

		// アイテム使用関連のタスク終了
		_taskQ.end();
	}

	/// <summary>
	/// The queue advances only while this component receives Update calls.
	/// </summary>
	void Update() {
		// アイテム使用関連の実行
		_taskQ.update();
	}


	/** キャンセル */
	void onCancelItem() {
	}
	/** アイテム購入 */
	void onPurchaseItem() {
		createItemList();
	}

	/** アイテム使用 */
	void useItem() {
		// The item is re-fetched by id so that it reflects the counts after confirmation.
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		PlayerCharacter playerCharacter = player.getCurrentPlayerCharacter();
		AbstractItem item = player.getItemCurrentCharacter(_selectedItem.m.itemId);

		// When callUse is set, it receives the item and a use delegate that it may call later,
		// with its own target data and count. The dialog closes right after handing that delegate
		// over, not when the use finishes.
		if(param.callUse != null) {
			param.callUse(item,
				(AbstractData data, uint count, Action callback) => {
					// If task-based use is also configured, the delegate's data and count are not
					// used; the parameter's task builder supplies its own.
					if(param.callAddUseTasks != null) {
						callAddUseTasksProc(item, callback);
					}
					else {
						item.use(
							data, count,
							() => {
								if(param.onUseItem != null) {
									param.onUseItem(item);
								}
								if(callback != null) {
									callback();
								}
							},
							param.useItemConnect,
							param.playingSeOnUse
						);
					}
				}
			);

			// 引数で渡されたアイテム使用処理を呼び出したら、
			// このダイアログは閉じます
			close();
		}
		else if(param.callAddUseTasks != null) {
			// Here the callback is null, so completion only runs onUseItem and the builder's
			// onFinished.
			callAddUseTasksProc(item, null);
		}
		else {
			// This is the default route: one unit, targeted at the current character, and the
			// dialog closes once the use completes.
			item.use(
				playerCharacter, 1,
				() => {
					if(param.onUseItem != null) {
						param.onUseItem(item);
					}

					// 単発使用はこのダイアログで完結するので、このダイアログは閉じます
					close();
				},
				param.useItemConnect,
				param.playingSeOnUse
			);
		}
	}


	/// <summary>
	/// The builder may invoke the callback it receives at any time, and each invocation adds the
	/// item's use tasks to the task list and connecting tasks it was given. On completion,
	/// onUseItem runs first, then the builder's onFinished, then this method's onFinished. The
	/// dialog is closed right after the builder is called, whether or not it has invoked the
	/// callback yet.
	/// </summary>
	void callAddUseTasksProc(AbstractItem item, Action onFinished) {
		Sys.assert(param.callAddUseTasks != null, "callAddUseTasks is null.");
		
		// パラメータに設定されているアイテム使用用タスク追加関数を呼び出します
		param.callAddUseTasks((arg) => {
			item.addUseTasks(
				arg.tasks, arg.data, arg.useCount,
				() => {
					if(param.onUseItem != null) {
						param.onUseItem(item);
					}
					// コールバックを呼んで、アイテム使用側の特殊処理を呼び出します
					// そしてそちらの処理が終了したら閉じます

					if(arg.onFinished != null) {
						arg.onFinished();
					}
					//終了
					if(onFinished != null) {
						onFinished();
					}
				},
				arg.connectingTasks,
				param.useItemConnect,
				param.playingSeOnUse
			);
		});

		// アイテムを使用するタスクを追加したので閉じます
		close();
	}


	/** ダンジョン、タワーで其のアイテムが使用出来るかのチェック */
	private bool unusableCheckHeroDungeon(AbstractItem item) {
		// Despite its name, this returns true when the item is usable on the current character's
		// dungeon and floor, which is why a true result enables the use button.
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		Player player = dataMng.player.getMine();
		PlayerCharacter playerCharacter = player.getCurrentPlayerCharacter();
		DungeonPlay dungeonPlay = playerCharacter.dungeon;
		uint dungeonId = dungeonPlay.dungeonId;
		uint floor = dungeonPlay.floorId;

		return ItemUtils.useItemEnabled(dungeonId, floor, item.m.itemId);
	}

	/** 購入ダイアログ表示 */
	private bool dispShopDialog() {
		// Like useSelectedItem, this refuses to open anything while earlier tasks are still
		// queued.
		if(_taskQ.isEmpty == false) {
			return false;
		}

		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		MasterLocaleDriver locale = dataMng.masterLocale;
		Player player = dataMng.player.getMine();
		PlayerCharacter playerCharacter = player.getCurrentPlayerCharacter();
		// A character whose item use is sealed gets only a single-button error dialog instead of
		// the shop.
		bool isSealItemCondition = playerCharacter.isCondition(AbstractUnit.CONDITION.SEAL_ITEM);

		//---------------------------------------------------------------
		// キャラが封印されてるなら、ショップで使えないのでメッセージ表示のみ
		//---------------------------------------------------------------
		if(isSealItemCondition) {
			CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.titleLabel = locale.get(LocaleDef.COMMON.ERROR).msg;
			dialogParam.contentLabel = locale.get(LocaleDef.ITEM.ITEM_DETAIL_PURCHASE_RESTRICTED).msg;
			dialogParam.button.label = locale.get(LocaleDef.COMMON.OK).msg;
			dialogParam.button.callback = onCancelItem;
			_taskQ.add(
				new GameMainWaitDialogTask(
					dialogParam,
					null,
					true
				)
			);
		}
		//---------------------------------------------------------------
		// 通常通りショップダイアログ表示
		//---------------------------------------------------------------
		else {
			// アイテム購入ダイアログを開く.
			ShopDialogParam param = new ShopDialogParam(this.param.shopDialogParam);
			// The rebuild task is queued after the shop dialog, so the list refreshes once that
			// dialog finishes. The local `param` is a new ShopDialogParam built from the dialog's
			// own shop parameter.
			_taskQ.add(new GameMainWaitDialogTask(param));
			_taskQ.add(new Task(()=>{ createItemList(); }, null, null));
		}

		return true;
	}
}
