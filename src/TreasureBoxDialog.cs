/*
 * Shows a set of treasures as grid cells, lets the player pick one or cancel, and reports the
 * choice to param.selectTreasure when the dialog ends. For each treasure it works out how many
 * luck-healing items would close the gap between the character's luck and the treasure's needLuck.
 * It then offers to use owned items or opens the shop. Follow-up dialogs, tutorial steps and item
 * uses all run through _taskQ, which Update pumps each frame, and clicks wait until that queue is
 * empty. initDialog must build the cells before updateTreasuresInfo reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureBoxDialog : AbstractDialog<TreasureBoxDialogParam>
{
	public enum DIALOG_TYPE
	{
		NORMAL,
		SILVER,
		GOLD,
		LOCKED,
		TIME_LIMIT,
		ORDER_ARRIVAL,
		PLATINUM,
		LOST,
		LOCKED_LV_2,
		LOCKED_LV_3,
		BATTLE
	}

	public enum SELECTED_TYPE
	{
		FIRST_TREASURE,
		SECOND_TREASURE,
		THIRD_TREASURE,
		FOURTH_TREASURE,
		CANCEL = -1
	}

	/// <summary>
	/// Title locale for each dialog type. updateLabel asserts when a type is missing here.
	/// </summary>
	private static readonly Hashtable TREASURE_BOX_DIALOG_TITLE_LOCALES = new Hashtable
	{
		{
			DIALOG_TYPE.NORMAL,
			LocaleDef.TREASURE_BOX.x307
		},
		{
			DIALOG_TYPE.SILVER,
			LocaleDef.TREASURE_BOX.x308
		},
		{
			DIALOG_TYPE.GOLD,
			LocaleDef.TREASURE_BOX.x309
		},
		{
			DIALOG_TYPE.LOCKED,
			LocaleDef.TREASURE_BOX.x30A
		},
		{
			DIALOG_TYPE.TIME_LIMIT,
			LocaleDef.TREASURE_BOX.x30B
		},
		{
			DIALOG_TYPE.ORDER_ARRIVAL,
			LocaleDef.TREASURE_BOX.x30C
		},
		{
			DIALOG_TYPE.PLATINUM,
			LocaleDef.TREASURE_BOX.x30D
		},
		{
			DIALOG_TYPE.LOST,
			LocaleDef.TREASURE_BOX.x30E
		},
		{
			DIALOG_TYPE.LOCKED_LV_2,
			LocaleDef.TREASURE_BOX.x30F
		},
		{
			DIALOG_TYPE.LOCKED_LV_3,
			LocaleDef.TREASURE_BOX.x310
		},
		{
			DIALOG_TYPE.BATTLE,
			LocaleDef.TREASURE_BOX.x311
		}
	};

	/// <summary>
	/// Effect types that the item dialog opened from the item button may list and use.
	/// </summary>
	private static readonly EnumBit32<MasterItem.EFFECT_TYPE> PERMIT_ITEM_EFFECT_TYPE = new EnumBit32<MasterItem.EFFECT_TYPE>(MasterItem.EFFECT_TYPE.HEAL_LUCK, MasterItem.EFFECT_TYPE.HEAL_LUCK_IGNORE_LIMIT);

	[SerializeField]
	private UILabel _labelTitle;

	[SerializeField]
	private UILabel _labelCancelButton;

	[SerializeField]
	private UIButtonCustom _itemButton;

	[SerializeField]
	private UISprite _mainFrame;

	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private TreasureCell _cellPrefab;

	/// <summary>
	/// Indexed by SELECTED_TYPE value. setTreasuresInfo gives the cell at position i the i-th
	/// SELECTED_TYPE, and clickProcess and onClickItemProcess use (int)type as the index.
	/// </summary>
	private TreasureCell[] _treasureCells;

	private Treasure _selectedTreasure;

	/// <summary>
	/// Stays CANCEL, with _selectedTreasure null, unless a treasure click closes the dialog. onEnd
	/// reports this pair as it stands.
	/// </summary>
	private SELECTED_TYPE _selectedType = SELECTED_TYPE.CANCEL;

	private TaskQueue _taskQ = new TaskQueue();

	public override void onStart(Action<AbstractOverlay> endCallback = null)
	{
		base.onStart(endCallback);
		// Tutorial tasks from the param are queued first, then those from NewTutorialManager. An
		// empty task list is not queued.
		if (base.param.tutorialCallBack != null)
		{
			TaskSystem.Tasks tasks = base.param.tutorialCallBack();
			if (tasks.Count > 0)
			{
				_taskQ.add(tasks);
			}
		}
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.x1d, addTutorialTasks);
	}

	public void updateLabel()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		Sys.assert(_labelTitle != null, "Label Title is null.");
		Sys.assert(_labelCancelButton != null, "Label Cancel Button is null.");
		Sys.assert(TREASURE_BOX_DIALOG_TITLE_LOCALES.ContainsKey(base.param.dialogType), "unknown treasure box dialog title locale " + base.param.dialogType);
		_labelTitle.text = masterLocale.get((LocaleDef.TREASURE_BOX)(int)TREASURE_BOX_DIALOG_TITLE_LOCALES[base.param.dialogType]).msg;
		_labelCancelButton.text = masterLocale.get(LocaleDef.COMMON.x8).msg;
	}

	public void setTreasuresInfo(Treasure[] treasures)
	{
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		PlayerCharacter currentPlayerCharacter = mine.getCurrentPlayerCharacter();
		int num = 0;
		List<Treasure> list = new List<Treasure>();
		foreach (Treasure item in treasures)
		{
			list.Add(item);
		}
		// The rank sort runs last and sets the shown order, lowest rank first.
		list.Sort(sortDescNeedLuck);
		list.Sort(sortAscRank);
		SELECTED_TYPE[] array = new SELECTED_TYPE[4]
		{
			SELECTED_TYPE.FIRST_TREASURE,
			SELECTED_TYPE.SECOND_TREASURE,
			SELECTED_TYPE.THIRD_TREASURE,
			SELECTED_TYPE.FOURTH_TREASURE
		};
		_treasureCells = new TreasureCell[treasures.Length];
		// Tags number only the cells the character can already open, counting from 1 in display
		// order. Example: luck 10 with needLuck 0, 20 and 5 gives tags "1", none, "2".
		int tagNumber = 1;
		foreach (Treasure treasure in list)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(_cellPrefab.gameObject) as GameObject;
			gameObject.transform.SetParentKeepingLocalWithoutLayer(_grid.transform);
			gameObject.transform.localScale = Vector3.one;
			_treasureCells[num] = gameObject.GetComponent<TreasureCell>();
			_treasureCells[num].init(clickProcess, onClickItemProcess, array[num], addDialogTask);
			_treasureCells[num].setTreasure(treasure);
			if (currentPlayerCharacter.luck >= _treasureCells[num].treasure.needLuck)
			{
				_treasureCells[num].setButtonTag(tagNumber.ToString());
				tagNumber++;
			}
			num++;
		}
		_grid.Reposition();
		// The height is added rather than set, growing by one grid cell height per treasure.
		_mainFrame.height += (int)_grid.cellHeight * treasures.Length;
	}

	public void updateTreasuresInfo()
	{
		Sys.assert(_treasureCells[0] != null, "Treasure Cell is null.");
		DataManager instance = SingletonBase<DataManager>.getInstance();
		Player mine = instance.player.getMine();
		PlayerCharacter currentPlayerCharacter = mine.getCurrentPlayerCharacter();
		uint luck = currentPlayerCharacter.luck;
		// Counts use the heal value of the first master item with HEAL_LUCK_IGNORE_LIMIT. The
		// dummy item built from it serves only to ask checkUsable whether that many could be used.
		MasterItem masterItem = instance.masterItem.findFirstEffType(MasterItem.EFFECT_TYPE.HEAL_LUCK_IGNORE_LIMIT);
		int healValue = masterItem.healValue;
		UIItem.IUseItemConfirm useConfirm = UIItem.getUseConfirm(masterItem.itemId, mine, currentPlayerCharacter);
		AbstractItem dummy = ItemFactory.create(masterItem);
		TreasureCell[] treasureCells = _treasureCells;
		foreach (TreasureCell treasureCell in treasureCells)
		{
			uint needLuck = treasureCell.treasure.needLuck;
			int num = calcNeedHealLuckItemCount(luck, needLuck, healValue);
			bool canShow = useConfirm.checkUsable(dummy, (uint)num);
			treasureCell.updateButton(num, canShow);
		}
		_grid.Reposition();
	}

	public void onClickUseItem()
	{
		UIInteractionUtils.clickDecideButtonProc(() => dispItemDialog());
	}

	public void onClickCancel()
	{
		clickProcess(SELECTED_TYPE.CANCEL);
	}

	public void onClickFirstTreasure()
	{
		clickProcess(SELECTED_TYPE.FIRST_TREASURE);
	}

	public void onClickSecondTreasure()
	{
		clickProcess(SELECTED_TYPE.SECOND_TREASURE);
	}

	public void onClickThirdTreasure()
	{
		clickProcess(SELECTED_TYPE.THIRD_TREASURE);
	}

	public void onClickFourthTreasure()
	{
		clickProcess(SELECTED_TYPE.FOURTH_TREASURE);
	}

	public void onClose()
	{
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_labelTitle != null, "labelTitle is null.");
		Sys.assert(_labelCancelButton != null, "labelCancelButton is null.");
		Sys.assert(_itemButton != null, "itemButton is null.");
		Sys.assert(_mainFrame != null, "mainFrame is null.");
		Sys.assert(_grid != null, "grid is null.");
		Sys.assert(_cellPrefab != null, "cellPrefab is null.");
		// The cells must exist before updateLabel and updateTreasuresInfo, which asserts on
		// _treasureCells[0].
		setTreasuresInfo(base.param.treasures);
		updateLabel();
		updateTreasuresInfo();
		_itemButton.isEnabled = base.param.useItemEnabled;
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.x5);
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	protected override void onEnd()
	{
		// selectTreasure receives the choice after the base cleanup and before the queue is ended.
		base.onEnd();
		if (base.param.selectTreasure != null)
		{
			base.param.selectTreasure(_selectedType, _selectedTreasure);
		}
		_taskQ.end();
	}

	private bool dispItemDialog()
	{
		// Nothing opens while other tasks are still queued.
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		DataManager instance = SingletonBase<DataManager>.getInstance();
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		Player mine = instance.player.getMine();
		PlayerCharacter playerCharacter = mine.getCurrentPlayerCharacter();
		ShopDialogParam shopDialogParam = null;
		shopDialogParam = new ShopDialogParam(0u, 9u, 10u, ShopDialog.TYPE.NON_BILLING, null);
		// When the item dialog uses an item, this callback fills tasks for one use on the current
		// character, refreshes the cells when the use finishes, and queues those tasks on _taskQ.
		ItemDialogParam param = new ItemDialogParam(shopDialogParam, PERMIT_ITEM_EFFECT_TYPE, PERMIT_ITEM_EFFECT_TYPE, delegate(Action<ItemDialogParam.AddUseTasksArgs> callAddUseTasks)
		{
			callAddUseTasks(new ItemDialogParam.AddUseTasksArgs(tasks, playerCharacter, 1u, delegate
			{
				updateTreasuresInfo();
			}));
			_taskQ.add(tasks);
		}, null, base.param.useItemConnect);
		if (base.param.callUse != null)
		{
			// With a callUse hook, uses from the item dialog are forwarded to it with a count of 1
			// instead of being applied here.
			param.callUse = delegate(AbstractItem item, Action<AbstractData, uint, Action> callback)
			{
				Sys.assert(base.param.callUse != null, "callUse is null.");
				base.param.callUse(item, 1u, callback);
			};
		}
		_taskQ.add(new GameMainWaitDialogTask(param));
		return true;
	}

	private void clickProcess(SELECTED_TYPE type)
	{
		// CANCEL is -1, so only the four treasure values are valid. Valid and cancel clicks also
		// pass different sounds.
		bool isValid = type >= SELECTED_TYPE.FIRST_TREASURE;
		// Nothing closes while _taskQ has work. The selection is recorded in the close callback so
		// that onEnd sees it, and a treasure with a needLuck above zero plays an extra sound.
		UIInteractionUtils.clickButtonProc(() => _taskQ.isEmpty && close(delegate
		{
			if (isValid)
			{
				SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
				_selectedType = type;
				_selectedTreasure = _treasureCells[(int)type].treasure;
				if (_selectedTreasure.needLuck > 0)
				{
					SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.x15);
				}
			}
		}), null, null, isValid ? SoundDef.SE_COMMON.x0 : SoundDef.SE_COMMON.x1);
	}

	private void onClickItemProcess(SELECTED_TYPE type)
	{
		UIInteractionUtils.clickIconButtonProc(() => _taskQ.isEmpty, delegate
		{
			MasterItem.EFFECT_TYPE effectType = MasterItem.EFFECT_TYPE.HEAL_LUCK_IGNORE_LIMIT;
			Treasure treasure = _treasureCells[(int)type].treasure;
			DataManager instance = SingletonBase<DataManager>.getInstance();
			Player mine = instance.player.getMine();
			PlayerCharacter currentPlayerCharacter = mine.getCurrentPlayerCharacter();
			uint luck = currentPlayerCharacter.luck;
			MasterItem masterItem = instance.masterItem.findFirstEffType(effectType);
			int healValue = masterItem.healValue;
			uint needLuck = treasure.needLuck;
			// Items needed at the master heal value. Example: luck 10, needLuck 25 and healValue
			// 10 give 2.
			uint num = (uint)calcNeedHealLuckItemCount(luck, needLuck, healValue);
			MasterLocaleDriver masterLocale = instance.masterLocale;
			TaskSystem.Tasks tasks = new TaskSystem.Tasks();
			Dictionary<uint, AbstractItem> itemsCurrentCharacterByEffectType = mine.getItemsCurrentCharacterByEffectType(effectType);
			if (itemsCurrentCharacterByEffectType.Count > 0)
			{
				ItemHealLuckIgnoreLimit itemHealLuckIgnoreLimit = null;
				int bestHealValue = 0;
				// Picks the owned item with the highest heal value; on a tie the later one wins
				// because of >=. If no entry is an ItemHealLuckIgnoreLimit, the click queues
				// nothing.
				foreach (AbstractItem value in itemsCurrentCharacterByEffectType.Values)
				{
					MasterItem m = value.m;
					if (m.effectType != effectType)
					{
						continue;
					}
					ItemHealLuckIgnoreLimit luckItem = value as ItemHealLuckIgnoreLimit;
					if (luckItem == null)
					{
						continue;
					}
					int itemHealValue = m.healValue;
					if (itemHealValue >= bestHealValue)
					{
						bestHealValue = itemHealValue;
						itemHealLuckIgnoreLimit = luckItem;
					}
				}
				if (itemHealLuckIgnoreLimit == null)
				{
					return;
				}
				// With enough items owned, the use confirmation is queued and the method stops.
				// Otherwise the shop prompt names the shortfall, num minus the owned count.
				if (itemHealLuckIgnoreLimit.count >= num)
				{
					TaskSystem.Tasks tasks2 = new TaskSystem.Tasks();
					addDispUseLuckBoostConfirmTasks(tasks2, itemHealLuckIgnoreLimit, mine, currentPlayerCharacter, num);
					_taskQ.add(tasks2);
					return;
				}
				addDispShopConfirmDialogTasks(tasks, UIFormat.replaceItemName(UIFormat.replaceCount(masterLocale.get(LocaleDef.ITEM.x4B5).msg, num - itemHealLuckIgnoreLimit.count), masterItem.name));
			}
			else
			{
				// When none are owned, checkUsable may add its own tasks. The shop prompt is added
				// only when checkUsable returns true.
				UIItem.IUseItemConfirm useConfirm = UIItem.getUseConfirm(masterItem.itemId, mine, currentPlayerCharacter);
				AbstractItem item = ItemFactory.create(masterItem);
				if (useConfirm.checkUsable(item, num, tasks))
				{
					addDispShopConfirmDialogTasks(tasks, UIFormat.replaceItemName(masterLocale.get(LocaleDef.ITEM.x4B4).msg, masterItem.name));
				}
			}
			_taskQ.add(tasks);
		});
	}

	private void addDispUseLuckBoostConfirmTasks(TaskSystem.Tasks tasks, ItemHealLuckIgnoreLimit item, Player player, PlayerCharacter character, uint needCount)
	{
		// The confirmation goes into a private TaskQueue so that the use tasks, added to that same
		// queue on accept, run after it. The whole queue becomes one task in the caller's list.
		TaskQueue taskQ = new TaskQueue();
		TaskSystem.Tasks tasks2 = new TaskSystem.Tasks();
		UIItem.IUseItemConfirm useConfirm = UIItem.getUseConfirm(item.m.itemId, player, character);
		useConfirm.addUseConfirmTasks(tasks2, item, needCount, delegate
		{
			TaskSystem.Tasks useItemTasks = new TaskSystem.Tasks();
			// With callUse set, the hook gets the item and count and calls back with the target
			// data, a count and a continuation. The use tasks then run with those values and
			// invoke the continuation after refreshing the cells. Without the hook, the item is
			// used on the current character directly.
			if (base.param.callUse != null)
			{
				base.param.callUse(item, needCount, delegate(AbstractData d, uint c, Action a)
				{
					item.addUseTasks(useItemTasks, d, c, delegate
					{
						updateTreasuresInfo();
						if (a != null)
						{
							a();
						}
					}, null, base.param.useItemConnect);
				});
			}
			else
			{
				item.addUseTasks(useItemTasks, character, needCount, delegate
				{
					updateTreasuresInfo();
				}, null, base.param.useItemConnect);
			}
			taskQ.add(useItemTasks);
		}, null);
		taskQ.add(tasks2);
		tasks.Add(taskQ);
	}

	private void addDispShopConfirmDialogTasks(TaskSystem.Tasks tasks, string content)
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		CommonDialogDoubleButtonParam commonDialogDoubleButtonParam = new CommonDialogDoubleButtonParam();
		commonDialogDoubleButtonParam.titleLabel = masterLocale.get(LocaleDef.COMMON.x15).msg;
		commonDialogDoubleButtonParam.contentLabel = content;
		commonDialogDoubleButtonParam.rightButton.label = masterLocale.get(LocaleDef.COMMON.x7E).msg;
		// Accepting opens the non-billing shop on _taskQ with item shop category 10 preselected
		// and the category display turned off.
		commonDialogDoubleButtonParam.rightButton.callback = delegate
		{
			ShopDialogParam param = new ShopDialogParam(0u, 9u, 10u, ShopDialog.TYPE.NON_BILLING, null);
			param.defaultItemShopCategoryId = 10u;
			param.dispCategoryEnabled = false;
			_taskQ.add(new GameMainWaitDialogTask(param));
		};
		commonDialogDoubleButtonParam.leftButton.label = masterLocale.get(LocaleDef.COMMON.x3E).msg;
		tasks.Add(new GameMainWaitDialogTask(commonDialogDoubleButtonParam));
	}

	/// <summary>
	/// Ceiling of (needLuck - curLuck) / healVal, or 0 when the heal value is not positive or luck
	/// already suffices. Example: curLuck 10, needLuck 25, healVal 10 gives a gap of 15; 15 / 10 =
	/// 1, and the remainder 5 adds 1, so the result is 2.
	/// </summary>
	private int calcNeedHealLuckItemCount(uint curLuck, uint needLuck, int healVal)
	{
		if (healVal <= 0)
		{
			return 0;
		}
		if (needLuck <= curLuck)
		{
			return 0;
		}
		uint num = needLuck - curLuck;
		return (int)((long)num / (long)healVal + ((num % healVal > 0) ? 1 : 0));
	}

	/// <summary>
	/// Comparer for setTreasuresInfo: larger needLuck first.
	/// </summary>
	private static int sortDescNeedLuck(Treasure a, Treasure b)
	{
		return (int)(b.needLuck - a.needLuck);
	}

	/// <summary>
	/// Comparer for setTreasuresInfo: lower rank first; this sort runs last.
	/// </summary>
	private static int sortAscRank(Treasure a, Treasure b)
	{
		return (int)a.rank - (int)b.rank;
	}

	/// <summary>
	/// Given to each cell so it can queue dialogs on this dialog's _taskQ. A null task is refused
	/// with false.
	/// </summary>
	private bool addDialogTask(GameMainWaitDialogTask task)
	{
		if (task == null)
		{
			return false;
		}
		_taskQ.add(task);
		return true;
	}

	private void addTutorialTasks(TaskSystem.Tasks tasks)
	{
		if (tasks.Count > 0)
		{
			_taskQ.add(tasks);
		}
	}
}
