/*
 * Lists the current character's temporary holdings (stones, money, items, lost-series entries and
 * cards) in a vertical scroll view, with buttons that depend on the param's type. initDialog
 * checks the serialized references, applies the button layout, then fills the list once. Each
 * button closes the dialog and then runs the matching param callback. Info dialogs opened from a
 * cell go through _taskQ. Update pumps that queue every frame and onEnd ends it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TempItemDialog : AbstractDialog<TempItemDialogParam>
{
	[SerializeField]
	private UILabel _labelTitle;

	[SerializeField]
	private UILabel _labelLeftButton;

	[SerializeField]
	private UILabel _labelRightButton;

	[SerializeField]
	private UIButtonCustom _closeButton;

	[SerializeField]
	private UIButtonCustom _leftButton;

	[SerializeField]
	private UIButtonCustom _rightButton;

	[SerializeField]
	private SavingObjectScrollView _scrollView;

	[SerializeField]
	private TempItemCell _cellPrefab;

	/// <summary>
	/// Categories to list, in this order. A type with no case in createTempItemCell is ignored, and
	/// a repeated type adds its entries twice.
	/// </summary>
	[SerializeField]
	private Treasure.TYPE[] _dispTreasureTypes;

	[SerializeField]
	private int _cellCountH = 5;

	/// <summary>
	/// Passed to addData as a negative y offset for every cell (-70 by default).
	/// </summary>
	[SerializeField]
	private float _cellOffset = 70f;

	private TaskQueue _taskQ = new TaskQueue();

	public enum TYPE
	{
		NORMAL,
		CONTINUE
	}

	/// <summary>
	/// NORMAL keeps only the close button. CONTINUE hides the close button and labels the left and
	/// right buttons instead. Any other value trips the assert and leaves the buttons as the prefab
	/// has them.
	/// </summary>
	public void setUpWithType()
	{
		switch (base.param.type)
		{
		case TYPE.NORMAL:
			setUpTypeNormal();
			break;
		case TYPE.CONTINUE:
			setUpTypeContinue();
			break;
		default:
			Sys.assert(false, "Invalid type. : " + base.param.type);
			break;
		}
	}

	public void setUpTypeNormal()
	{
		_rightButton.gameObject.SetActive(value: false);
		_leftButton.gameObject.SetActive(value: false);
		_labelTitle.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.DUNGEON.x1d1).msg;
	}

	public void setUpTypeContinue()
	{
		_closeButton.gameObject.SetActive(value: false);
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_labelTitle.text = masterLocale.get(LocaleDef.DUNGEON.x1d2).msg;
		_labelLeftButton.text = masterLocale.get(LocaleDef.DUNGEON.x1d5).msg;
		_labelRightButton.text = masterLocale.get(LocaleDef.DUNGEON.x1d6).msg;
	}

	public void onClickCloseButton()
	{
		// The param callback runs inside close's completion delegate, so it fires once the dialog
		// closes, not on the click itself.
		UIInteractionUtils.clickCloseButtonProc(() => close(delegate
		{
			callCallback(base.param.closeButtonCallback);
		}));
	}

	public void onClickLeftButton()
	{
		UIInteractionUtils.clickDecideButtonProc(() => close(delegate
		{
			callCallback(base.param.leftButtonCallback);
		}));
	}

	public void onClickRightButton()
	{
		UIInteractionUtils.clickCancelButtonProc(() => close(delegate
		{
			callCallback(base.param.rightButtonCallback);
		}));
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_labelTitle != null, "Label Title is null.");
		Sys.assert(_labelLeftButton != null, "Label Left Button is null.");
		Sys.assert(_labelRightButton != null, "Label Right Button is null.");
		Sys.assert(_closeButton != null, "Close Button is null.");
		Sys.assert(_leftButton != null, "Left Button is null.");
		Sys.assert(_rightButton != null, "Right Button is null.");
		Sys.assert(_scrollView != null, "Scrollview is null.");
		// The layout is set before the cells are built, and the list is filled only here.
		setUpWithType();
		createTempItemCell();
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	protected override void onEnd()
	{
		base.onEnd();
		_taskQ.end();
	}

	private void createTempItemCell()
	{
		// Each cell's info callback returns false without adding anything while _taskQ still has
		// work, so only one info-dialog chain runs at a time.
		_scrollView.init<TempItemCell.Data, TempItemCell>(_cellPrefab.gameObject, (uint)_cellCountH, 1u, UIScrollView.Movement.Vertical, delegate(TempItemCell cell, int i)
		{
			cell.init(new FoundTreasureIcon.Callbacks(null, (FoundTreasureIcon icon) => (!_taskQ.isEmpty) ? false : cell.addDispInfoDialogTasks(_taskQ, icon)));
		}, true);
		PlayerCharacter currentPlayerCharacter = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		Treasure.TYPE[] dispTreasureTypes = _dispTreasureTypes;
		// Entries are appended category by category in _dispTreasureTypes order, so that array
		// decides the grouping on screen.
		foreach (Treasure.TYPE treasureType in dispTreasureTypes)
		{
			switch (treasureType)
			{
			case Treasure.TYPE.STONE:
				createTempStone(currentPlayerCharacter);
				break;
			case Treasure.TYPE.MONEY:
				createTempMoney(currentPlayerCharacter);
				break;
			case Treasure.TYPE.ITEM:
				createTempItems(currentPlayerCharacter);
				break;
			case Treasure.TYPE.LOST_SERIES:
				createTempLosts(currentPlayerCharacter);
				break;
			case Treasure.TYPE.CARD:
				createTempCards(currentPlayerCharacter);
				break;
			}
		}
		// The list is laid out once, after every category has been added.
		_scrollView.reposition();
		_scrollView.resetPosition();
	}

	private void createTempCards(PlayerCharacter character)
	{
		// Sorting a copy leaves the character's own tempPosCards order untouched. The rarity sort
		// runs last and sets the shown order, highest rarity type first.
		List<PossessionCard> list = new List<PossessionCard>(character.tempPosCards);
		list.Sort(sortCardId);
		list.Sort(sortRarity);
		foreach (PossessionCard item in list)
		{
			addData(new TempItemCell.Data(item, character));
		}
	}

	private void createTempItems(PlayerCharacter character)
	{
		Dictionary<uint, AbstractItem> tempItems = character.getTempItems();
		foreach (AbstractItem value in tempItems.Values)
		{
			// Zero-count entries can sit in the dictionary but get no cell.
			if (value.count == 0)
			{
				continue;
			}
			addData(new TempItemCell.Data(value));
		}
	}

	private void createTempLosts(PlayerCharacter character)
	{
		Dictionary<uint, Lost> tempLosts = character.getTempLosts();
		foreach (Lost value in tempLosts.Values)
		{
			if (value.count == 0)
			{
				continue;
			}
			addData(new TempItemCell.Data(value));
		}
	}

	private void createTempStone(PlayerCharacter character)
	{
		// A total of zero adds no cell; otherwise the whole total becomes one cell.
		uint num = character.tempStones;
		if (num <= 0)
		{
			return;
		}
		addData(new TempItemCell.Data(new FoundStone(new Stone(num))));
	}

	private void createTempMoney(PlayerCharacter character)
	{
		uint num = character.tempMoney;
		if (num <= 0)
		{
			return;
		}
		addData(new TempItemCell.Data(new FoundMoney(new Money(num))));
	}

	/// <summary>
	/// Both comparers compute b minus a, so larger values come first.
	/// </summary>
	private static int sortCardId(PossessionCard a, PossessionCard b)
	{
		return (int)(b.data.m.cardId - a.data.m.cardId);
	}

	private static int sortRarity(PossessionCard a, PossessionCard b)
	{
		return (int)b.data.m.rarity.type - (int)a.data.m.rarity.type;
	}

	private void addData(TempItemCell.Data data)
	{
		_scrollView.addData(data, new Vector2(0f, 0f - _cellOffset));
	}
}
