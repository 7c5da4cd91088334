/*
 * Lets the player mark cards for sale in a scrolling grid and keeps running labels for the sale
 * price, the marked count and the remaining possession count. Deciding queues a chain of dialog,
 * network and save tasks. Update drives the task queue each frame, and decide and dispCardInfo
 * refuse to act while the queue holds work, so only one chain runs at a time. Awake creates the
 * found-treasure window, and initDialog fills the scroll view and shows its first card in that
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardSaleDialog : AbstractDialog<CardSaleDialogParam>
{
	/// <summary>
	/// The scroll view's init receives the product of both counts as its cell count (4 × 4 = 16 by
	/// default) and the horizontal count as its second layout value.
	/// </summary>
	[SerializeField]
	private int _cellLayoutCountH = 4;

	[SerializeField]
	private int _cellLayoutCountV = 4;

	[SerializeField]
	private Transform _foundTreasureWindowParent;

	[SerializeField]
	private FoundTreasureWindow _foundTreasureWindowPrefab;

	[SerializeField]
	private SavingObjectScrollView _scrollview;

	[SerializeField]
	private UILabel _dustCount;

	[SerializeField]
	private UILabel _dustMax;

	[SerializeField]
	private UILabel _posessionCount;

	[SerializeField]
	private UILabel _posessionMax;

	[SerializeField]
	private UILabel _price;

	[SerializeField]
	private TreasureImage _moneyIcon;

	[SerializeField]
	private ScrollSaleCardIcon _cellPrefab;

	/// <summary>
	/// Offset applied to every cell as addDatas adds it.
	/// </summary>
	[SerializeField]
	private Vector2 _cellAlignmentOffset = Vector2.zero;

	private FoundTreasureWindow _foundTreasureWindow;

	/// <summary>
	/// Holds the chains queued by decide and dispCardInfo. Update runs it, and the No buttons of
	/// the sale dialogs call forceEnd on it.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();

	/// <summary>
	/// Marked cards of these rarities never raise the high-rarity warning; a marked card of any
	/// other rarity does.
	/// </summary>
	private static readonly EnumBit32<CardRarity.TYPE> HIDE_RARITY_BITS = new EnumBit32<CardRarity.TYPE>(CardRarity.TYPE.NORMAL, CardRarity.TYPE.RARE, CardRarity.TYPE.SRARE);

	public void onClickDecide()
	{
		UIInteractionUtils.clickDecideButtonProc(() => decide(), null, null, SoundDef.SE_COMMON.TOUCH_SWITCH_COMPLETE, SoundDef.SE_COMMON.TOUCH_SWITCH_NONE, SoundDef.SE_COMMON.TOUCH_SWITCH_NONE);
	}

	/// <summary>
	/// Returns false and does nothing while queued work is pending. It also returns false, after
	/// queueing an error notice, when no card is marked. Otherwise it queues the warning, confirm,
	/// sell request, local save and completion steps in that order and returns true.
	/// </summary>
	public bool decide()
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
		EnumBit32<CardRarity.TYPE> saleCheckBits = new EnumBit32<CardRarity.TYPE>();
		bool isDeckSet = false;
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		List<uint> allDeckUids = mine.getAllDeckCardUids();
		List<Card> saleCards = new List<Card>();
		uint salePrice = 0u;
		// The sale flags are read from the scroll view's entries, not from param.cards.
		List<ScrollSaleCardIcon.SaleCard> cards = _scrollview.getDatas<ScrollSaleCardIcon.SaleCard, ScrollSaleCardIcon>();
		cards.ForEach(delegate(ScrollSaleCardIcon.SaleCard data)
		{
			if (data.isSale)
			{
				Card card = data.card;
				saleCheckBits.up(card.m.rarity.type);
				// A single marked card found in any deck is enough to raise the deck warning.
				isDeckSet |= allDeckUids.Contains(data.card.uid);
				saleCards.Add(card);
				// For example, marking cards priced 100 and 250 gives a salePrice of 350 and two
				// sale cards.
				salePrice += card.m.price;
			}
		});
		// After NORMAL, RARE and SRARE are dropped, any remaining bit means a card of another
		// rarity was marked.
		saleCheckBits.drop(HIDE_RARITY_BITS);
		CommonDialogSingleButtonParam commonParam = new CommonDialogSingleButtonParam();
		// With nothing marked, only an error notice is queued and no sell request is made.
		if (saleCards.Count == 0)
		{
			TaskSystem.Tasks systemTasks = new TaskSystem.Tasks();
			commonParam.titleLabel = ml.get(LocaleDef.COMMON.TITLE_ERROR).msg;
			commonParam.contentLabel = string.Format(ml.get(LocaleDef.COMMON.NOT_SELECTED).msg, ml.get(LocaleDef.COMMON.CARD).msg, ml.get(LocaleDef.COMMON.CARD_SALE).msg);
			commonParam.button.label = ml.get(LocaleDef.COMMON.CLOSE).msg;
			systemTasks.Add(new GameMainWaitDialogTask(commonParam));
			_taskQ.add(systemTasks);
			return false;
		}
		TaskSystem.Tasks newTasks = new TaskSystem.Tasks();
		// The warning and confirm dialogs sit ahead of the sell request in the chain. A No in
		// either, which calls forceEnd, therefore comes before the network call is reached.
		addWarningDialogTasks(newTasks, saleCheckBits.bits != 0, isDeckSet);
		addConfirmDialogTask(newTasks, saleCards.Count, salePrice);
		NetworkApiCardSell api = new NetworkApiCardSell();
		api.cards.AddRange(saleCards);
		newTasks.Add(new NetworkApiTask(api));
		// Queued after the sell request, so the local save follows it in the same chain.
		newTasks.Add(new LocalSaveTask());
		commonParam.titleLabel = ml.get(LocaleDef.COMMON.TITLE_SALE).msg;
		commonParam.contentLabel = ml.get(LocaleDef.COMMON.COMMON_500301).msg;
		commonParam.button.label = ml.get(LocaleDef.COMMON.CLOSE).msg;
		// Closing the completion notice runs end.
		commonParam.button.callback = end;
		newTasks.Add(new GameMainWaitDialogTask(commonParam));
		_taskQ.add(newTasks);
		return true;
	}

	/// <summary>
	/// Instantiates the found-treasure window prefab under its parent. Passing false to SetParent
	/// keeps local rather than world placement. The component is stored for later set calls.
	/// </summary>
	private void Awake()
	{
		Sys.assert(_foundTreasureWindowParent != null, "foundTreasureWindowParent is null.");
		Sys.assert(_foundTreasureWindowPrefab != null, "foundTreasureWindowPrefab is null.");
		GameObject go = UnityEngine.Object.Instantiate(_foundTreasureWindowPrefab.gameObject) as GameObject;
		go.transform.SetParent(_foundTreasureWindowParent, false);
		_foundTreasureWindow = go.GetComponent<FoundTreasureWindow>();
		Sys.assert(_foundTreasureWindow != null, "foundTreasureWindow is null.");
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_scrollview != null, "scrollview is null.");
		Sys.assert(_dustCount != null, "dustCount is null.");
		Sys.assert(_dustMax != null, "dustMax is null.");
		Sys.assert(_posessionCount != null, "posessionCount is null.");
		Sys.assert(_posessionMax != null, "posessionMax is null.");
		Sys.assert(_price != null, "price is null.");
		Sys.assert(_moneyIcon != null, "moneyIcon is null.");
		Sys.assert(_cellPrefab != null, "cellPrefab is null.");
		_moneyIcon.set(new Money(), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		initScrollview();
		addDatas();
		List<ScrollSaleCardIcon.SaleCard> cards = _scrollview.getDatas<ScrollSaleCardIcon.SaleCard, ScrollSaleCardIcon>();
		PossessionCard firstPossession = null;
		// With an empty list, the window is set with null.
		if (cards.Count > 0)
		{
			ScrollSaleCardIcon.SaleCard firstCard = cards[0];
			firstPossession = new PossessionCard(firstCard.card, PossessionCard.TYPE.DECK);
		}
		_foundTreasureWindow.set(firstPossession);
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		// The price and the marked count start at 0 as text. onClickCell parses these labels back
		// into numbers, so they must hold plain integers.
		_price.text = 0.ToString();
		_posessionMax.text = player.cardPossessionCountMax.ToString();
		_posessionCount.text = player.cards.Count.ToString();
		_dustCount.text = 0.ToString();
		// The dust max copies the possession count at open and is not updated later. For example,
		// 120 cards held shows a max of 120.
		_dustMax.text = _posessionCount.text;
		yield break;
	}

	private void Update()
	{
		// Advances the queued dialog, network and save tasks once per frame.
		_taskQ.execute();
	}

	private void initScrollview()
	{
		// Each created cell receives onClickCell and dispCardInfo as its two callbacks.
		_scrollview.init<ScrollSaleCardIcon.SaleCard, ScrollSaleCardIcon>(_cellPrefab.gameObject, (uint)(_cellLayoutCountH * _cellLayoutCountV), (uint)_cellLayoutCountH, UIScrollView.Movement.Vertical, delegate(ScrollSaleCardIcon cell, int i)
		{
			cell.init(onClickCell, dispCardInfo);
		});
	}

	private void addDatas()
	{
		// Adds a new SaleCard for each parameter entry, carrying that entry's card and deck flag.
		param.cards.ForEach(delegate(ScrollSaleCardIcon.SaleCard data)
		{
			_scrollview.addData(new ScrollSaleCardIcon.SaleCard(data.card, data.isDeckSet), _cellAlignmentOffset);
		});
		// The scroll view is reset and repositioned once, after all entries are added.
		_scrollview.resetPosition();
		_scrollview.reposition();
	}

	/// <summary>
	/// Toggles the card's sale mark and updates the three counters by parsing the labels rather
	/// than stored numbers, always returning true. For example, with price 300, dust 1 and
	/// possession 50, marking a card priced 100 gives 400, 2 and 49; unmarking it reverses this.
	/// </summary>
	private bool onClickCell(ScrollSaleCardIcon.SaleCard saleCard)
	{
		_foundTreasureWindow.set(new PossessionCard(saleCard.card, PossessionCard.TYPE.DECK));
		saleCard.isSale = !saleCard.isSale;
		// Parsing relies on each label holding the plain number written by initDialog or by this
		// method.
		uint price = uint.Parse(_price.text);
		int dustCount = int.Parse(_dustCount.text);
		int possessionCount = int.Parse(_posessionCount.text);
		if (saleCard.isSale)
		{
			price += saleCard.card.m.price;
			dustCount++;
			possessionCount--;
		}
		else
		{
			price -= saleCard.card.m.price;
			dustCount--;
			possessionCount++;
		}
		_price.text = price.ToString();
		_dustCount.text = dustCount.ToString();
		_posessionCount.text = possessionCount.ToString();
		return true;
	}

	/// <summary>
	/// Adds nothing when neither flag is set. Otherwise the text joins the rarity warning, then the
	/// deck warning, then the general sell warning, with no separators between them.
	/// </summary>
	private void addWarningDialogTasks(TaskSystem.Tasks tasks, bool isSelectHighRarity, bool isSelectDeckSet)
	{
		if (isSelectHighRarity || isSelectDeckSet)
		{
			MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
			CommonDialogDoubleButtonParam commonParam = new CommonDialogDoubleButtonParam();
			commonParam.titleLabel = ml.get(LocaleDef.COMMON.TITLE_SALE).msg;
			string content = string.Empty;
			if (isSelectHighRarity)
			{
				content += ml.get(LocaleDef.COMMON.RARE_WARNING).msg;
			}
			if (isSelectDeckSet)
			{
				content += ml.get(LocaleDef.COMMON.IS_DECK_SET_WARNING).msg;
			}
			commonParam.contentLabel = content + ml.get(LocaleDef.COMMON.SELL_WARNING).msg;
			commonParam.rightButton.label = ml.get(LocaleDef.COMMON.NO).msg;
			commonParam.leftButton.label = ml.get(LocaleDef.COMMON.YES).msg;
			// No drops the queued sale; Yes is left to the common dialog's default handling, so
			// the queue moves on.
			commonParam.rightButton.callback = delegate
			{
				_taskQ.forceEnd();
			};
			tasks.Add(new GameMainWaitDialogTask(commonParam));
		}
	}

	/// <summary>
	/// string.Format receives the card count as argument 0 and the total price as argument 1, for
	/// example 2 and 350. The No button plays the cancel sound and calls forceEnd.
	/// </summary>
	private void addConfirmDialogTask(TaskSystem.Tasks tasks, int cardCount, uint salePrice)
	{
		MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
		CommonDialogDoubleButtonParam commonParam = new CommonDialogDoubleButtonParam();
		commonParam.titleLabel = ml.get(LocaleDef.COMMON.TITLE_SALE).msg;
		commonParam.contentLabel = string.Format(ml.get(LocaleDef.COMMON.COMMON_500226).msg, cardCount, salePrice);
		commonParam.rightButton.label = ml.get(LocaleDef.COMMON.NO).msg;
		commonParam.rightButton.se = SoundDef.SE_COMMON.DIALOG_SYSTEM_CANCEL;
		commonParam.leftButton.label = ml.get(LocaleDef.COMMON.YES).msg;
		commonParam.rightButton.callback = delegate
		{
			_taskQ.forceEnd();
		};
		tasks.Add(new GameMainWaitDialogTask(commonParam));
	}

	/// <summary>
	/// Returns false without queueing anything while any task is pending or when the card is null.
	/// Otherwise it queues a card info dialog with no grade and returns true.
	/// </summary>
	private bool dispCardInfo(Card card)
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		if (card == null)
		{
			return false;
		}
		_taskQ.add(new GameMainWaitDialogTask(new CardInfoDialogParam(card)));
		return true;
	}
}
