/*
 * Drives the card binder screen. It lists the player's cards in a scroll view grouped into five
 * categories, filters them with category buttons, sorts them, shows counts and passes the clicked
 * card to a detail window. Sub-prefabs register through onCreatedPrefab, which keeps every
 * IBinderUIObject and captures the header and the center object; both must be in place before
 * initUi runs. initUi first builds the category buttons and the per-category lists, then fills
 * those lists from the player's deck and cards. Sort and sale dialogs are queued on a task queue
 * that Update runs each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BinderUI : AbstractUIRoot
{
	/// <summary>
	/// Serializable pair that links a binder button key to its button component, as returned by
	/// IBinderUIObject.buttons.
	/// </summary>
	[Serializable]
    public class Button : IButton<MasterBinderUIButtonState.BUTTON>
    {
        [SerializeField]
        private MasterBinderUIButtonState.BUTTON _key;
        [SerializeField]
        private UIButtonCustom _button;

        public Button(MasterBinderUIButtonState.BUTTON key, UIButtonCustom button) { _key = key; _button = button; }
        public MasterBinderUIButtonState.BUTTON key { get { return _key; } }
        public UIButtonCustom button { get { return _button; } }
    }

	/// <summary>
	/// Describes one category button's choice: a display string and the set of category bits it
	/// selects. Both label and category return the string passed to the constructor, and
	/// isChangeSprite is false.
	/// </summary>
	public class CategorySelect : IOrderChoices, ICategorySelectOrder<TYPE>
	{
		private string _label = string.Empty;
		private EnumBit32<TYPE> _category = new EnumBit32<TYPE>();

		public CategorySelect(string label, EnumBit32<TYPE> bits) { _label = label; _category = bits; }

		public string label { get { return category; } }
		public string category { get { return _label; } }
		public EnumBit32<TYPE> bits { get { return _category; } }
		public bool isChangeSprite { get { return false; } }
	}

	/// <summary>
	/// Values double as indexes into _datas and into the center object's categoryButtons and count
	/// labels, so they have to stay 0-based and contiguous.
	/// </summary>
	public enum TYPE
	{
		MOVE = 0,
		SOLO = 1,
		COOP = 2,
		SKILL = 3,
		BURST = 4,
	}

	/// <summary>
	/// Maps each category to the locale key used for its button text.
	/// </summary>
	private static readonly Hashtable VIEW_LABELS = new Hashtable() {
		{TYPE.MOVE, LocaleDef.CARD.MOVE},
		{TYPE.SOLO, LocaleDef.CARD.SOLO},
		{TYPE.COOP, LocaleDef.CARD.COOP},
		{TYPE.SKILL, LocaleDef.CARD.SKILL},
		{TYPE.BURST, LocaleDef.CARD.BURST}};

	[SerializeField]
    private BinderScene _scene;

	/// <summary>
	/// Every registered sub-prefab that implements IBinderUIObject; isLoaded and end walk this
	/// list.
	/// </summary>
	private List<IBinderUIObject> _uiObjs = new List<IBinderUIObject>();

	private BinderUIHeader _header;
	private BinderUICenterObject _centerObj;

	private Deck _curDeck;
	private CategorySelectChoicesController<TYPE> _categoryController;
	/// <summary>
	/// One card list per category, indexed by (int)TYPE; for example, _datas[3] holds SKILL cards.
	/// initCategoryButtons creates the lists and initData refills them.
	/// </summary>
	private List<CardIcon.Data>[] _datas = new List<CardIcon.Data>[EnumExtension.Length<TYPE>()];
	/// <summary>
	/// Current sort. It starts at NAME with the enum's default order, and each sortCard call
	/// overwrites it.
	/// </summary>
	private CardSortOrder.SORT_CATEGORY _category = CardSortOrder.SORT_CATEGORY.NAME;
	private CardSortOrder.SORT_ORDER _order;
	/// <summary>
	/// Holds pending dialogs and is drained in Update. selectSale refuses to queue anything while
	/// the queue is not empty.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue(null, null);

	public override AbstractMasterUIButtonStateBase.TYPE uiType
    {
        get { return AbstractMasterUIButtonStateBase.TYPE.BINDER; }
    }

    /// <summary>
    /// Loaded only when the base root and every registered sub-object report loaded; with no
    /// registered objects, the base result decides.
    /// </summary>
    public override bool isLoaded
    {
        get
        {
            if (!base.isLoaded) { return false; }

            foreach (var uiObj in _uiObjs)
            {
                if (!uiObj.isLoaded) { return false; }
            }

            return true;
        }
    }

	/// <summary>
	/// Needs onCreatedPrefab to have captured the center object and header first. Category buttons
	/// go first because they create the _datas lists and the category controller that
	/// initScrollview reads.
	/// </summary>
	public void initUi()
	{
        initCategoryButtons();
        initScrollview();
    }

    /// <summary>
    /// Ends every registered sub-object before the root itself, then forgets them.
    /// </summary>
    public override void end()
    {
        foreach (var uiObj in _uiObjs) { uiObj.end(); }
        _uiObjs.Clear();
        
        base.end();
    }

	/// <summary>
    /// 並べ替え.
    /// </summary>
	public bool selectSort()
	{
        // Queues the sort dialog; the true result goes back to the center object's click handler.
        createSortDialog();
        return true;
	}

    /// <summary>
    /// 売却.
    /// </summary>
	public bool selectSale()
	{
		// Returns false while any task is queued, so a sale dialog is not stacked on a pending
		// dialog.
		if (!_taskQ.isEmpty) { return false; }

		// initData is handed to the sale dialog parameter; calling it rebuilds the category lists
		// from the player's current cards.
		CardSaleDialogParam param = new CardSaleDialogParam(initData);
		// Only the cards now in the scroll view, which are those of the selected categories, are
		// offered for sale, each with its deck-set flag.
		_centerObj.scrollview.getDatas<CardIcon.Data, CardIcon>().ForEach((CardIcon.Data data) =>
		{
			param.cards.Add(new ScrollSaleCardIcon.SaleCard(data.card, data.isDeckSet));
		});

		_taskQ.add(new ITask[]{ new GameMainWaitDialogTask(param) });

		return true;
	}

	/// <summary>
    /// ランカーズユニオン拠点.
    /// </summary>
	public bool selectRankersUnionBase()
	{
		// The scene's result goes back unchanged to the back button's click handler.
		return _scene.moveToRankersUnionBase();
	}

	/// <summary>
	/// The binder has no button-state or selection-icon behaviour; both overrides are empty.
	/// </summary>
	public override void setButtonState(AbstractMasterUIButtonStateBase data) { }
    public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd) { }

	public override void onCreatedPrefab(AbstractPrefab obj)
	{
		// Each created prefab is tested for all three roles: it is registered if it is an
		// IBinderUIObject, and kept as header or center object if it is one. The initUiObj
		// overloads ignore failed casts.
		IBinderUIObject uiObj = obj as IBinderUIObject;
        if (uiObj != null) { _uiObjs.Add(uiObj); }

		initUiObj(obj as BinderUIHeader);
		initUiObj(obj as BinderUICenterObject);
    }

	/// <summary>
    /// カードがクリックされた時.
    /// </summary>
	public bool onClickCard(Card card)
	{
		// A null card clears the detail window; otherwise the card is shown wrapped as a DECK-type
		// PossessionCard.
		_centerObj.window.set(card != null ? new PossessionCard(card, PossessionCard.TYPE.DECK) : null);
		return true;
	}

	/// <summary>
    /// 選択しているか.
    /// </summary>
	public bool isSelected(Card card)
	{
		// True only when the window shows a PossessionCard whose data is this same card reference;
		// an empty window means nothing is selected.
		if (_centerObj.window.foundTreasure == null) { return false; }
		return (_centerObj.window.foundTreasure as PossessionCard).data == card;
	}

	/// <summary>
    /// デッキにはセットされているか.
    /// </summary>
	public bool isDeckCard(Card card)
	{
		// Checks only the deck captured in initScrollview, unlike the isDeck flag that initData
		// builds from getAllDeckCardUids.
		return _curDeck.findDeckCard(card) != null;
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(_scene != null, "scene is null.");
	}

	protected override void Update()
	{
		base.Update();

		// Runs the queued dialog tasks every frame.
		_taskQ.execute();
	}

	private void initCategoryButtons()
	{
		// selectCategory is the callback the controller calls with the chosen category bits.
		_categoryController = new CategorySelectChoicesController<TYPE>(false, selectCategory, null, true);
		MasterLocaleDriver driver = SingletonBase<DataManager>.getInstance().masterLocale;

		EnumBit32<TYPE> maxBit = new EnumBit32<TYPE>();

		foreach (TYPE type in EnumExtension.Values<TYPE>())
		{
			int idx = (int)type;
			// Buttons are picked by enum value; for example, BURST (4) uses categoryButtons[4].
			// The center object's Start asserts that the array length matches TYPE.
			OrderChoicesButton categoryButton = _centerObj.categoryButtons[idx];

			_categoryController.init(categoryButton);

			CategorySelect select = new CategorySelect(driver.get((LocaleDef.CARD)VIEW_LABELS[type]).msg, new EnumBit32<TYPE>(type));
			categoryButton.setData(select);

			// maxBit collects every category, so the all-category button selects all five lists.
			maxBit.up(type);
			_datas[idx] = new List<CardIcon.Data>();
		}

		_categoryController.init(_centerObj.allCategoryButton);

		// The all-category button carries every bit, and its text comes from the COMMON.NONE
		// locale entry.
		CategorySelect maxSelect = new CategorySelect(driver.get(LocaleDef.COMMON.NONE).msg, maxBit);
		_centerObj.allCategoryButton.setData(maxSelect);
	}

	private void initScrollview()
	{
		SavingObjectScrollView scrollview = _centerObj.scrollview;

		// The current character's deck is captured here for isDeckCard.
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		_curDeck = player.getCurrentPlayerCharacter().curDeck;

		// initData already filters and sorts through selectCategory; the sort and reposition are
		// done again afterwards.
		initData();
		sortCard(_category, _order);

		scrollview.resetPosition();
		scrollview.reposition();

		List<CardIcon.Data> datas = scrollview.getDatas<CardIcon.Data, CardIcon>();
		// Shows the first listed card in the window when there is at least one; otherwise the
		// window is left as it is.
		if (1 <= datas.Count)
		{
			_centerObj.window.set(new PossessionCard(datas[0].card, PossessionCard.TYPE.DECK));
		}
	}

	private void initData()
	{
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();

		// Uids of deck cards, used to flag each card icon as deck-set.
		List<uint> allDeckUids = player.getAllDeckCardUids(null);
		// The lists are cleared rather than recreated, so repeated calls, such as one through the
		// sale dialog, do not duplicate cards.
		foreach (var type in EnumExtension.Values<TYPE>()) { _datas[(int)type].Clear(); }

		player.cards.ForEach((Card card) =>
		{
			bool isDeck = allDeckUids.Contains(card.uid);
			MasterCard.TYPE cardType = card.m.type;
            var data = new CardIcon.Data(card, isDeck);

			// Card types without a case here are not listed. Battle cards are split by battle card
			// type into SKILL or BURST, and other battle card types are dropped.
			switch (cardType)
			{
				case MasterCard.TYPE.MOVE: _datas[(int)TYPE.MOVE].Add(data); break;
				case MasterCard.TYPE.SOLO: _datas[(int)TYPE.SOLO].Add(data); break;
				case MasterCard.TYPE.COOP: _datas[(int)TYPE.COOP].Add(data); break;
				case MasterCard.TYPE.BATTLE:
					switch ((card as BattleCard).cm.battleCardType)
                    {
                        case MasterBattleCard.BATTLE_CARD_TYPE.SKILL:
                            _datas[(int)TYPE.SKILL].Add(data);
                            break;

                        case MasterBattleCard.BATTLE_CARD_TYPE.BURST:
                            _datas[(int)TYPE.BURST].Add(data);
                            break;
                    }
					break;
			}
		});

		// Refreshes the scroll view with the controller's current selection, then updates the
		// header and category counts.
		selectCategory(_categoryController.categories);
		setCountLabel();
	}

	/// <summary>
	/// Rebuilds the scroll view from the lists whose bits are raised, then applies the current
	/// sort. If the card shown in the window is still listed, the selection is kept; otherwise the
	/// first icon is handled as if clicked.
	/// </summary>
	private void selectCategory(EnumBit32<TYPE> categories)
	{
		SavingObjectScrollView scrollview = _centerObj.scrollview;
		Vector2 offset = _centerObj.offset;

		// Starts from an empty view so deselected categories disappear.
		scrollview.clear();

		foreach(var type in EnumExtension.Values<TYPE>())
		{
			if (!categories.isUp(type)) { continue; }
			_datas[(int)type].ForEach((CardIcon.Data card) =>
				{
					scrollview.addData(card, offset);
				});
		}

		sortCard(_category, _order);
        scrollview.resetPosition();
        scrollview.reposition();

		List<CardIcon.Data> datas = scrollview.getDatas<CardIcon.Data, CardIcon>();
		if (datas != null)
		{
			PossessionCard posCard = _centerObj.window.foundTreasure as PossessionCard;
			if (posCard != null)
			{
				Card curCard = posCard.data;
				// Compares by reference; finding the shown card ends the method without changing
				// the window.
				if (datas.Find((CardIcon.Data data) => {
                    return (data.card == curCard);
                }) != null)
				{
					return;
				}
			}
		}

		//スクロール先になるカードのコールバックを呼ぶ.
		CardIcon[] objs = scrollview.getObjs<CardIcon.Data, CardIcon>();
		if (objs != null && objs[0] != null)
		{
			onClickCard(objs[0].card);
		}
	}

	/// <summary>
	/// Stores the chosen sort so later filtering reuses it and asserts that SORT_FUNCS has a
	/// comparison for it. It then sorts the view twice, first by ID with the GREATER comparison and
	/// then by the chosen comparison. Finally it repositions the cells and refreshes the sort
	/// label.
	/// </summary>
	private void sortCard(CardSortOrder.SORT_CATEGORY category, CardSortOrder.SORT_ORDER order)
	{
		_category = category;
		_order = order;

		Sys.assert(CardSortOrder.SORT_FUNCS.ContainsKey(_category), "unknown category");
		// SORT_FUNCS maps each category to a table of order to Comparison<Card>.
		Hashtable funcs = (Hashtable)CardSortOrder.SORT_FUNCS[_category];
		Sys.assert(funcs.ContainsKey(_order), "unknown order");

		SavingObjectScrollView scrollview = _centerObj.scrollview;
		SavingObjectScrollView.IScrollViewController<CardIcon.Data, CardIcon> ctrl = scrollview.getCtrl<CardIcon.Data, CardIcon>();
		ctrl.sort(((CardIcon.Data a, CardIcon.Data b) =>
		{
			Hashtable mFuncs = (Hashtable)CardSortOrder.SORT_FUNCS[CardSortOrder.SORT_CATEGORY.ID];
			Comparison<Card> mFunc = mFuncs[CardSortOrder.SORT_ORDER.GREATER] as Comparison<Card>;
			return mFunc(a.card, b.card);
		}));
		ctrl.sort(((CardIcon.Data a, CardIcon.Data b) =>
		{
			Comparison<Card> func = funcs[_order] as Comparison<Card>;
			return func(a.card, b.card);
		}));
		scrollview.reposition();

		setSortLabel();
	}

	/// <summary>
	/// Totals the per-category list sizes regardless of the filter. For example, 10 MOVE and 3
	/// SKILL give 13 in the header, shown against the player's possession maximum, and [10,0,0,3,0]
	/// per category in the center object.
	/// </summary>
	private void setCountLabel()
	{
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();

		int sum = 0;
		int[] counts = new int[EnumExtension.Length<TYPE>()];
		foreach (var type in EnumExtension.Values<TYPE>())
		{
			int idx = (int)type;
			int count = _datas[idx].Count;
			counts[idx] = count;
			sum += count;
		}

		_header.setCountLabel((uint)sum, player.cardPossessionCountMax);
		_centerObj.setCountLabel(sum, counts);
	}

    /// <summary>
    /// Builds a single-choice sort dialog listing every category and order pair, with the current
    /// sort preselected, and asserts that each pair has a category name and an order string. The
    /// choice callback ignores a selection missing either part and otherwise re-sorts.
    /// </summary>
    private void createSortDialog()
	{
		MasterLocaleDriver driver = SingletonBase<DataManager>.getInstance().masterLocale;

		SortChoicesController<CardSortOrder.SORT_CATEGORY, CardSortOrder.SORT_ORDER> ctrl = new SortChoicesController<CardSortOrder.SORT_CATEGORY, CardSortOrder.SORT_ORDER>(
			(ec, eo) => {
				if (!ec.HasValue || !eo.HasValue) { return; }
				CardSortOrder.SORT_CATEGORY c = ec.Value;
				CardSortOrder.SORT_ORDER o = eo.Value;
				sortCard(c, o);
			}, _category, _order);
		CommonDialogOrderSelectParam param = new CommonDialogOrderSelectParam(ctrl);

		param.title = driver.get(LocaleDef.COMMON.ALIGNMENTCHANGE).msg;
		foreach(var category in EnumExtension.Values<CardSortOrder.SORT_CATEGORY>())
		{
			foreach (var order in EnumExtension.Values<CardSortOrder.SORT_ORDER>())
			{
				Sys.assert(CardSortOrder.SORT_CATEGPRY_NAME.ContainsKey(category), "Not defined category name : " + category);
				Sys.assert(CardSortOrder.SORT_ORDER_STRING.ContainsKey(category), "Not defined category order name : " + category);

				Hashtable orders = (Hashtable)CardSortOrder.SORT_ORDER_STRING[category];

				Sys.assert(orders.ContainsKey(order), "Not defined order name : " + order);

				param.addOrder(new CardSortOrder(category, order,
					driver.get((LocaleDef.COMMON)CardSortOrder.SORT_CATEGPRY_NAME[category]).msg,
					driver.get((LocaleDef.COMMON)orders[order]).msg));
			}
		}

		CommonDialogSingleOrderSelectParam dialogParam = new CommonDialogSingleOrderSelectParam(param);

		// Queued like the sale dialog, but without checking that the queue is empty.
		_taskQ.add(new ITask[]{ new GameMainWaitDialogTask(dialogParam, null)});
	}

	/// <summary>
	/// The label is the category name followed by the order symbol. A missing entry leaves that
	/// part out, and if both are missing the label is empty.
	/// </summary>
	private void setSortLabel()
	{
		MasterLocaleDriver driver = SingletonBase<DataManager>.getInstance().masterLocale;
		string label = string.Empty;

		if (CardSortOrder.SORT_CATEGPRY_NAME.ContainsKey(_category))
		{
			label = driver.get((LocaleDef.COMMON)CardSortOrder.SORT_CATEGPRY_NAME[_category]).msg;
		}
		if (CardSortOrder.SORT_ORDER_SYMBOL.ContainsKey(_order))
		{
			label += driver.get((LocaleDef.COMMON)CardSortOrder.SORT_ORDER_SYMBOL[_order]).msg;
		}

		_centerObj.setSortLabel(label);
	}

	/// <summary>
	/// Null means the created prefab was of another type; the stored header is kept.
	/// </summary>
	private void initUiObj(BinderUIHeader header)
	{
		if (header == null) { return; }
		_header = header;
	}
	private void initUiObj(BinderUICenterObject centerObj)
	{
		if (centerObj == null) { return; }
		_centerObj = centerObj;
	}
}
