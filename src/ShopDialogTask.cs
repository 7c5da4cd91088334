/*
 * Builds the data and scroll rows for the non-billing part of a shop dialog. ShopDialogParam looks
 * up the stone and euro shops in master data by id and carries display options and callbacks to
 * the dialog. ShopNonBillingCategoryCell and ShopNonBillingCell are scroll rows: the owning list
 * sets their Data, updateView renders it, and clicks go back through callbacks given to init,
 * which must run before the first click. ShopNonBillingCell pairs a stone-priced and a euro-priced
 * sale in one row, refreshes its countdown and buy button every frame, and cycles limited-sale
 * labels through a small state machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopDialogParam : AbstractDialogParam
{
	private MasterShop _stoneShop = null;
	private MasterShop _euroShop = null;
	private ShopDialog.TYPE _defaultShop = ShopDialog.TYPE.NON_BILLING;
	private uint _defaultItemShopCategoryId = 0;
	private bool _dispCategoryEnabled = true;
	private Func<TaskSystem.Tasks> _tutorialCallBack = null;

	public ShopDialogParam(uint billingShopId, uint stoneShopId, uint euroShopId, ShopDialog.TYPE defaultShop = ShopDialog.TYPE.NON_BILLING, Action onEnd = null)
	{
		// Each shop id is looked up on its own; an id that isn't in the master table leaves that
		// shop null, so consumers must handle a missing stone or euro shop.
		var shopDrv = SingletonBase<DataManager>.getInstance().masterShop;

		// ストーン購入
		if(shopDrv.isExist(stoneShopId)) _stoneShop = shopDrv.get(stoneShopId);
		// ユーロ購入
		if(shopDrv.isExist(euroShopId)) _euroShop = shopDrv.get(euroShopId);

		// デフォルト表示される課金orストーン購入
		_defaultShop = defaultShop;

		// ダイアログ終了後の最終手段の処理
		_onEnd = onEnd;
	}

	/// <summary>
	/// Copies the shop references and default tab, and gives each callback a new delegate via
	/// createCopyCB; the category id, category-button flag and tutorial callback are left at their
	/// field defaults.
	/// </summary>
	public ShopDialogParam(ShopDialogParam src)
	{
		_stoneShop = src._stoneShop;
		_euroShop = src._euroShop;
		_defaultShop = src._defaultShop;
		_onStart = createCopyCB(src._onStart);
		_onOpened = createCopyCB(src._onOpened);
		_onClose = createCopyCB(src._onClose);
		_onEnd = createCopyCB(src._onEnd);
	}

	/** ストーン購入所 */
	public MasterShop stoneShop
	{
		get { return _stoneShop; }
	}

	/** ユーロ購入所 */
	public MasterShop euroShop
	{
		get { return _euroShop; }
	}

	/** デフォルト表示される商品 */
	public ShopDialog.TYPE defaultShop
	{
		get { return _defaultShop; }
	}

	/** 道具屋カテゴリ(ItemPackCategory)をID指定して表示 */
	public uint defaultItemShopCategoryId
	{
		set { _defaultItemShopCategoryId = value; }
		get { return _defaultItemShopCategoryId; }
	}

	/** カテゴリボタン表示ON/OFFに使用 */
	public bool dispCategoryEnabled
	{
		set { _dispCategoryEnabled = value; }
		get { return _dispCategoryEnabled; }
	}

	/** 課金商品購入時のチュートリアルのコールバック */
	public Func<TaskSystem.Tasks> tutorialCallBack
	{
		set { _tutorialCallBack = value; }
		get { return _tutorialCallBack; }
	}

	/// <summary>
	/// Returns a new Action that invokes the same targets as origin; a null origin is returned as
	/// null rather than passed to the delegate constructor.
	/// </summary>
	private Action createCopyCB(Action origin)
	{
		if(origin == null) return null;

		return new Action(origin);
	}
}

public class ShopNonBillingCategoryCell : AbstractScrollObject<ShopNonBillingCategoryCell.Data>
{
	public class Data
	{
		private MasterShopItemPackCategory _category;

		public Data(MasterShopItemPackCategory category)
		{
			_category = category;
		}

		public MasterShopItemPackCategory category
		{
			get { return _category; }
		}
	}

	[SerializeField] private UILabel _name = null;
	[SerializeField] private ShopItemImage _image = null;

	private Action<MasterShopItemPackCategory> _selectCategory;

	public void init(Action<MasterShopItemPackCategory> selectCategory)
	{
		_selectCategory = selectCategory;
	}

	/// <summary>
	/// The first lambda gates the click on init having supplied a callback; only then is the row's
	/// category passed up.
	/// </summary>
	public void onClick()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _selectCategory != null, () =>
			{
				_selectCategory(data.category);
			});
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(_name != null, "name is null.");
		Sys.assert(_image != null, "image is null.");
	}

	/// <summary>
	/// Called when the row's data changes; data is dereferenced without a null check, then the
	/// category's name and image are written.
	/// </summary>
	protected override void updateView()
	{
		MasterShopItemPackCategory category = data.category;

		_name.text = category.name;
		_image.set(category);	
	}
}

public class ShopNonBillingCell : AbstractScrollObject<ShopNonBillingCell.Data>
{
	/// <summary>
	/// Either sale may be null: getSaleItem prefers the stone sale for shared details, and
	/// getPriceStr shows the sold-out text for a missing side.
	/// </summary>
	public class Data
	{
		private MasterShopSaleItem _stoneSaleItem;
		private MasterShopSaleItem _euroSaleItem;

		public Data(MasterShopSaleItem stoneSaleItem, MasterShopSaleItem euroSaleItem)
		{
			_stoneSaleItem = stoneSaleItem;
			_euroSaleItem = euroSaleItem;
		}

		public MasterShopSaleItem stoneSaleItem
		{
			get { return _stoneSaleItem; }
		}

		public MasterShopSaleItem euroSaleItem
		{
			get { return _euroSaleItem; }
		}
	}

	private class AnimData
	{
		private string _label = string.Empty;

		public AnimData(string label)
		{
			_label = label;
		}

		public string label
		{
			get { return _label; }
		}
	}

	/// <summary>
	/// Cycles the limited-sale badge text. START routes by label count: 0 goes to UNDISP, 1 to DISP
	/// (play the start tweens once, then stay in IDLE), and 2 or more to LOOP. LOOP waits for the
	/// wait tweens to end, then LOOP_IN swaps the label and replays them. The second value of each
	/// LinkedState is the state that fsm.next() moves to.
	/// </summary>
	private class LimitedSaleAnimController
	{
		public enum STATE
		{
			START = 0,
			DISP,
			IDLE,
			UNDISP,
			LOOP_IN,
			LOOP,
		}

		private TweenersPlayer _anim;
		private UILabel _label;
		private List<AnimData> _animData = new List<AnimData>();
		private int _curAnimDataIdx = 0;
		private FSMSystem _fsm = new FSMSystem();

		public LimitedSaleAnimController(TweenersPlayer anim, UILabel label)
		{
			_anim = anim;
			_label = label;

			_fsm.init(new Dictionary<STATE, FSMSystem.LinkedState<STATE>>
			{
				{ STATE.START, new FSMSystem.LinkedState<STATE>(new FSMState(entryStart, executeStart, exitStart), STATE.START) },
				{ STATE.DISP, new FSMSystem.LinkedState<STATE>(new FSMState(entryDisp, executeDisp, exitDisp), STATE.IDLE) },
				{ STATE.IDLE, new FSMSystem.LinkedState<STATE>(new FSMState(entryIdle, executeIdle, exitIdle), STATE.IDLE) },//エンドレスに待つ
				{ STATE.UNDISP, new FSMSystem.LinkedState<STATE>(new FSMState(entryUndisp, executeUndisp, exitUndisp), STATE.IDLE) },
				{ STATE.LOOP_IN, new FSMSystem.LinkedState<STATE>(new FSMState(entryLoopIn, executeLoopIn, exitLoopIn), STATE.LOOP) },
				{ STATE.LOOP, new FSMSystem.LinkedState<STATE>(new FSMState(entryLoop, executeLoop, exitLoop), STATE.LOOP_IN) },
			});
		}

		public void add(AnimData data)
		{
			_animData.Add(data);

			if(_anim.gameObject.activeSelf == false)
			{
				_anim.gameObject.SetActive(true);
			}
		}

		public void clear()
		{
			_animData.Clear();
			_anim.gameObject.SetActive(false);
		}

		public void start()
		{
			_fsm.setState(STATE.START);
		}

		/// <summary>
		/// With no labels the state machine isn't stepped at all, so an empty badge never reaches
		/// updateLabel's modulo by zero.
		/// </summary>
		public void update()
		{
			if(_animData.Count <= 0) return;

			_fsm.execute();
		}

		private void entryStart(FSMSystem fsm)
		{
			// For example, a sale that is both time-limited and count-limited has 2 labels and
			// goes to LOOP.
			STATE nextState = STATE.DISP;
			int dataSize = _animData.Count;

			if(dataSize <= 0)
			{
				nextState = STATE.UNDISP;
			}
			else if(dataSize > 1)
			{
				nextState = STATE.LOOP;
			}

			_fsm.setState(nextState);
		}

		private FSMSystem.ACTION executeStart(FSMSystem fsm)
		{
			return FSMSystem.ACTION.NONE;
		}

		private void exitStart(FSMSystem fsm){}

		private void entryDisp(FSMSystem fsm)
		{
			updateLabel();

			_anim.playStartTweenerList();
		}

		/// <summary>
		/// Holds until the start tweens finish, then advances to IDLE, returning SKIP_NEXT_FRAME on
		/// the frame it advances, as the other waiting states do.
		/// </summary>
		private FSMSystem.ACTION executeDisp(FSMSystem fsm)
		{
			if(_anim.isStartTweenerListEnded() == false) return FSMSystem.ACTION.NONE;

			fsm.next();

			return FSMSystem.ACTION.SKIP_NEXT_FRAME;
		}

		private void exitDisp(FSMSystem fsm){}

		private void entryIdle(FSMSystem fsm){}

		private FSMSystem.ACTION executeIdle(FSMSystem fsm)
		{
			return FSMSystem.ACTION.NONE;
		}

		private void exitIdle(FSMSystem fsm){}

		private void entryUndisp(FSMSystem fsm){}

		private FSMSystem.ACTION executeUndisp(FSMSystem fsm)
		{
			if(_anim.isEndTweenerListEnded() == false) return FSMSystem.ACTION.NONE;

			fsm.next();

			return FSMSystem.ACTION.SKIP_NEXT_FRAME;
		}

		private void exitUndisp(FSMSystem fsm){}

		private void entryLoopIn(FSMSystem fsm)
		{
			updateLabel();

			_anim.playWaitTweenerList();
		}

		/// <summary>
		/// Leaves for LOOP on its first step, so the label swap and tween restart in entryLoopIn
		/// happen once per cycle.
		/// </summary>
		private FSMSystem.ACTION executeLoopIn(FSMSystem fsm)
		{
			fsm.next();

			return FSMSystem.ACTION.SKIP_NEXT_FRAME;
		}

		private void exitLoopIn(FSMSystem fsm){}

		private void entryLoop(FSMSystem fsm){}

		/// <summary>
		/// Each time the wait tweens end, moves to LOOP_IN, which shows the next label; with 2
		/// labels the text alternates every wait-tween cycle.
		/// </summary>
		private FSMSystem.ACTION executeLoop(FSMSystem fsm)
		{
			if(_anim.isWaitTweenerListEnded() == false) return FSMSystem.ACTION.NONE;

			fsm.next();

			return FSMSystem.ACTION.SKIP_NEXT_FRAME;
		}

		private void exitLoop(FSMSystem fsm){}

		/// <summary>
		/// Advances the index before reading it, and clear() doesn't reset it. Starting at 0 with 2
		/// labels, the first label shown is index 1, then 0, then 1. With 1 label, (0+1)%1 is
		/// always 0.
		/// </summary>
		private void updateLabel()
		{
			_curAnimDataIdx = (_curAnimDataIdx + 1) % _animData.Count;

			AnimData data = _animData[_curAnimDataIdx];

			_label.text = data.label;
		}
	}

	[SerializeField] private UISprite _frameSprite = null;
	[SerializeField] private ShopItemImage _image = null;

	[SerializeField] private UILabel _name = null;
	[SerializeField] private UILabel _desc = null;
	[SerializeField] private UILabel _remainingTime = null;

	[SerializeField] private UILabel _stonePrice = null;
	[SerializeField] private UILabel _moneyPrice = null;

	[SerializeField] private TweenersPlayer _limitedSaleAnim = null;
	[SerializeField] private UILabel _limitedSaleLabel = null;

	[SerializeField] private GameObject _extendDispGo = null;
	[SerializeField] private BoxCollider _collider = null;

	[SerializeField] private UIButtonCustom _buyButton = null;

	[SerializeField] private TreasureImage _moneyIcon = null;
	[SerializeField] private TreasureImage _stoneIcon = null;

	[SerializeField] private Vector2 _normalFrameSize = Vector2.zero;
	[SerializeField] private Vector2 _normalAdditionalSize = Vector2.zero;

	[SerializeField] private Vector2 _extendFrameSize = Vector2.zero;
	[SerializeField] private Vector2 _extendAdditionalSize = Vector2.zero;

	private Func<Data, bool> _addBuyConfirmTasks;
	private LimitedSaleAnimController _limitedSaleAnimCtrl;

	/// <summary>
	/// The same frame-plus-additional sum that setFrameSize gives the collider, for the normal and
	/// extended layouts.
	/// </summary>
	public Vector2 normalOffset
	{
		get { return _normalFrameSize + _normalAdditionalSize; }
	}

	public Vector2 extendOffset
	{
		get { return _extendFrameSize + _extendAdditionalSize; }
	}

	public void init(Func<Data, bool> addBuyConfirmTasks)
	{
		_addBuyConfirmTasks = addBuyConfirmTasks;
	}

	/// <summary>
	/// The callback itself is the condition handed to the helper: it is called with this row's
	/// data, its bool result is what the helper gets, and no follow-up action is given. init must
	/// have run first.
	/// </summary>
	public void onClickBuy()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _addBuyConfirmTasks(data), null);
	}

	private void Awake()
	{
		_limitedSaleAnimCtrl = new LimitedSaleAnimController(_limitedSaleAnim, _limitedSaleLabel);
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(_image != null, "image is null.");
		Sys.assert(_name != null, "name is null.");
		Sys.assert(_desc != null, "desc is null.");
		Sys.assert(_remainingTime != null, "remainingTime is null.");
		Sys.assert(_stonePrice != null, "stonePrice is null.");
		Sys.assert(_moneyPrice != null, "moneyPrice is null.");
		Sys.assert(_limitedSaleAnim != null, "limitedSale is null.");
		Sys.assert(_moneyIcon != null, "moneyIcon is null.");
		Sys.assert(_stoneIcon != null, "stoneIcon is null.");

		// The currency icons are set once with zero amounts; per-row prices go into the text
		// labels in updateView.
		_moneyIcon.set(new Money(0), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		_stoneIcon.set(new Stone(0), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
	}

	/// <summary>
	/// Runs every frame, so the countdown text and the buy button's enabled state follow the clock
	/// and buy counts without a data refresh.
	/// </summary>
	private void Update()
	{
		_limitedSaleAnimCtrl.update();

		MasterShopSaleItem saleItem = getSaleItem();

		updateExtraInfoLabel(saleItem);

		//購入可否判定
		bool isBuyEnabled = ShopUtils.isBuyEnabled(saleItem);

		if(_buyButton != null) _buyButton.isEnabled = isBuyEnabled;
	}

	protected override void updateView()
	{
		MasterLocaleDriver mLocaleDriver = SingletonBase<DataManager>.getInstance().masterLocale;
		MasterShopSaleItem stoneSaleItem = data.stoneSaleItem;
		MasterShopSaleItem euroSaleItem = data.euroSaleItem;

		// A row with neither sale has nothing to show and keeps its previous contents.
		MasterShopSaleItem saleItem = getSaleItem();

		if(saleItem == null) return;

		MasterShopItemPack itemPack = saleItem.itemPack;

		_image.set(itemPack);
		_name.text = itemPack.name;
		_desc.text = itemPack.desc;

		updateExtraInfoLabel(saleItem);

		// The extended layout is chosen when the combined time/count text is non-empty, that is,
		// when the sale is date-limited or has a nonzero purchase limit.
		bool isDispExtend = !string.IsNullOrEmpty(_remainingTime.text);
		setFrameSize(isDispExtend);

		_extendDispGo.SetActive(isDispExtend);

		_stonePrice.text = getPriceStr(stoneSaleItem);
		_moneyPrice.text = getPriceStr(euroSaleItem);

		bool isDateLimited = saleItem.isDateLimited;
		bool isBuyCountLimited = saleItem.itemPack.isBuyCountLimited;

		// clear() below hides the badge and each add() shows it again, so in effect the badge is
		// visible exactly when at least one limited label is added, which matches this condition.
		_limitedSaleAnim.gameObject.SetActive(isDateLimited || isBuyCountLimited);

		_limitedSaleAnimCtrl.clear();

		if(isDateLimited) _limitedSaleAnimCtrl.add(new AnimData(mLocaleDriver.get(LocaleDef.SHOP.NON_BILLING_TIME_LIMIT).msg));
		if(isBuyCountLimited) _limitedSaleAnimCtrl.add(new AnimData(mLocaleDriver.get(LocaleDef.SHOP.NON_BILLING_COUNT_LIMIT).msg));

		_limitedSaleAnimCtrl.start();
	}

	private void updateExtraInfoLabel(MasterShopSaleItem saleItem)
	{
		if(saleItem == null) return;

		string remainingTimeStr = getRemainingTime(saleItem);
		string remainingCountStr = getRemainingCount(saleItem);

		// The separating space is added only after a time part: time T and count C give "T C", and
		// no time gives just "C".
		string space = string.IsNullOrEmpty(remainingTimeStr) ? string.Empty : " ";

		_remainingTime.text = remainingTimeStr + space + remainingCountStr;
	}

	private string getRemainingTime(MasterShopSaleItem saleItem)
	{
		if(saleItem.isDateLimited == false) return string.Empty;

		MasterLocaleDriver mLocaleDriver = SingletonBase<DataManager>.getInstance().masterLocale;

		// The countdown is measured to one minute after closeTime, then inserted into the
		// time-limit info template.
		DateTime closeTime = saleItem.closeTime.AddMinutes(1);
		string remainingTimeStr = UIFormat.formatRemainingTime(
			closeTime,
			mLocaleDriver.get(LocaleDef.COMMON.REMAINING_TIME_PRE_SEC).msg,
			mLocaleDriver.get(LocaleDef.COMMON.REMAINING_TIME_TIME_DAY).msg,
			mLocaleDriver.get(LocaleDef.COMMON.REMAINING_TIME_TIME_HOUR).msg,
			mLocaleDriver.get(LocaleDef.COMMON.REMAINING_TIME_TIME_MINUTE).msg);

		return UIFormat.replaceRemainingTime(mLocaleDriver.get(LocaleDef.SHOP.NON_BILLING_TIME_LIMIT_INFO).msg, remainingTimeStr);
	}

	private string getRemainingCount(MasterShopSaleItem saleItem)
	{
		// Builds the remaining-purchases text. For example, a limit of 3 with 1 recorded buy for
		// this saleItemId gives 2; with no record for the id, the full limit of 3 is shown.
		uint buyCountLimit = saleItem.itemPack.buyCountLimit;

		//購入回数制限が0なら、購入回数制限無し
		if(buyCountLimit == 0) return string.Empty;

		DataManager dataMng = SingletonBase<DataManager>.getInstance();

		//購入回数取得は課金ダイアログと同じで良い
		Dictionary<uint, uint> buyCounts = dataMng.player.getMine().getShopSaleItemBuyCounts();

		//購入回数が取得できていないと判定できない
		uint saleItemId = saleItem.saleItemId;
		
		if(buyCounts.ContainsKey(saleItemId))
		{
			//残購入可能回数を作る
			buyCountLimit -= buyCounts[saleItemId];
		}
		
		return UIFormat.replaceCount(dataMng.masterLocale.get(LocaleDef.SHOP.NON_BILLING_COUNT_LIMIT_INFO).msg, buyCountLimit);
	}

	/// <summary>
	/// Null means this currency has no sale for the row, so the localized sold-out text is shown
	/// instead of a price.
	/// </summary>
	private string getPriceStr(MasterShopSaleItem saleItem)
	{
		return saleItem != null ? saleItem.price.ToString() : SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.SHOP.SOLD_OUT).msg;
	}

	private void setFrameSize(bool isDispExtend)
	{
		// The sprite gets the frame size truncated to int, while the collider gets the frame size
		// plus the additional size.
		Vector2 frameSize = isDispExtend ? _extendFrameSize : _normalFrameSize;
		Vector2 addtionalSize = isDispExtend ? _extendAdditionalSize : _normalAdditionalSize;

		_frameSprite.width	= (int)frameSize.x;
		_frameSprite.height	= (int)frameSize.y;
		_collider.size = frameSize + addtionalSize;
	}

	/// <summary>
	/// The stone sale wins when both exist; the euro sale is the fallback, and the result is null
	/// when neither exists.
	/// </summary>
	private MasterShopSaleItem getSaleItem()
	{
		MasterShopSaleItem stoneSaleItem = data.stoneSaleItem;
		MasterShopSaleItem euroSaleItem = data.euroSaleItem;

		return stoneSaleItem != null ? stoneSaleItem : euroSaleItem;
	}
}
