/*
 * Shows the treasures a character holds temporarily, split into categories with an All button and
 * per-category count labels. initDialog builds a 5 × 4 cell scroll view and one CategorySelect per
 * category, plus one CategorySelect that covers every category. It then calls changeView with all
 * bits set. changeView clears the view, refills it from the current character for each selected
 * bit, and keeps or resets the selection held in _curTreasure. Selecting a cell shows it in the
 * window; the detail callback queues a card info dialog on _taskQ for cards only, and Update runs
 * that queue every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宝物獲得ダイアログ
/// </summary>
public class PrizeDialog : AbstractDialog<PrizeDialogParam> {
	private const uint VIEW_OBJ_COUNT_H = 5;
	private const uint VIEW_OBJ_COUNT_V = 4;
	/// <summary>
	/// 5 × 4 gives 20 pooled cells, laid out 5 per row.
	/// </summary>
	private const uint VIEW_OBJ_COUNT = VIEW_OBJ_COUNT_H * VIEW_OBJ_COUNT_V;
	private enum VIEW_CATEGORY {
		ITEM,
		CARD,
		LOST,
		STONE,
		EURO,
	}
	/// <summary>
	/// Maps each category to the locale key of its button label. initDialog casts the looked-up
	/// value back to LocaleDef.COMMON.
	/// </summary>
	private static readonly Hashtable VIEW_LABELS = new Hashtable() {
		{VIEW_CATEGORY.ITEM,	LocaleDef.COMMON.ITEM},
		{VIEW_CATEGORY.CARD,	LocaleDef.COMMON.CARD},
		{VIEW_CATEGORY.LOST,	LocaleDef.COMMON.LOST},
		{VIEW_CATEGORY.STONE,	LocaleDef.COMMON.STONE},
		{VIEW_CATEGORY.EURO,	LocaleDef.COMMON.EURO},
	};
	/// <summary>
	/// Data for one category button: its label text plus the bit mask that changeView receives when
	/// the button is chosen. Both label and category return the label text.
	/// </summary>
	private class CategorySelect : IOrderChoices, ICategorySelectOrder<VIEW_CATEGORY> {
		private string					_label		= string.Empty;
		private EnumBit32<VIEW_CATEGORY>	_category	= new EnumBit32<VIEW_CATEGORY>();
		
		public CategorySelect(string label, EnumBit32<VIEW_CATEGORY> bits) {
			_label		= label;
			_category	= bits;
		}
		public string label {
			get {
				return	category;
			}
		}
		public string category {
			get {
				return	_label;
			}
		}
		public EnumBit32<VIEW_CATEGORY>	bits {
			get {
				return	_category;
			}
		}
		public bool	isChangeSprite {
			get {
				return	false;
			}
		}
	}

	#region SerializeField
	[SerializeField] private Transform _foundTreasureWindowParent = null;
	[SerializeField] private FoundTreasureWindow _foundTreasureWindowPrefab = null;
	[SerializeField] private OrderChoicesCell _allButton = null;
	[SerializeField] private OrderChoicesCell[] _buttons = null;
	[SerializeField] private SavingObjectScrollView _scrollview = null;
	[SerializeField] private UILabel _allCount = null;
	[SerializeField] private UILabel _itemCount = null;
	[SerializeField] private UILabel _cardCount = null;
	[SerializeField] private UILabel _lostCount = null;
	[SerializeField] private GameObject _cellPrefab = null;
	#endregion	// SerializeField

	#region serialize variable
	/// <summary>
	/// Added to every cell's position by addData.
	/// </summary>
	[SerializeField] private Vector2 _cellOffset = Vector2.zero;
	#endregion	// serialize variable

	#region member variable
	private FoundTreasureWindow _foundTreasureWindow = null;
	private CategorySelectChoicesController<VIEW_CATEGORY> _categoryCtrl = null;
	/// <summary>
	/// Treasure shown in the window. Cells compare against it, and changeView resets it when the
	/// new view no longer contains it.
	/// </summary>
	private IFoundTreasureContent _curTreasure = null;
	
	// 長押したときにタスクキューで会話を挿む
	private TaskQueue _taskQ = new TaskQueue(null);
	#endregion	// member variable

	/// <summary>
	/// Forwards to the category controller, which exists only after initDialog has run.
	/// </summary>
	public void	execCategorySelectCtrl() {
		_categoryCtrl.exec();
	}
	private void	Awake() {
		Sys.assert(_foundTreasureWindowParent != null, "foundTreasureWindowParent is null.");
		Sys.assert(_foundTreasureWindowPrefab != null, "foundTreasureWindowPrefab is null.");

		var	obj = Instantiate(_foundTreasureWindowPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_foundTreasureWindowParent, false);
		_foundTreasureWindow = obj.GetComponent<FoundTreasureWindow>();
		Sys.assert(_foundTreasureWindow != null, "foundTreasureWindow is null.");
	}
	/// <summary>
	/// ダイアログを初期化する.(継承先で実装すること)
	/// </summary>
	protected override IEnumerator	initDialog() {
		Sys.assert(_allButton != null, "allButton is null.");
		Sys.assert(_buttons != null, "buttons is null.");
		Sys.assert(_buttons.Length != EnumExtension.Length<VIEW_CATEGORY>() - 1, "buttons length error");
		Sys.assert(_scrollview != null, "scrollview is null.");
		Sys.assert(_allCount != null, "allCount is null.");
		Sys.assert(_itemCount != null, "itemCount is null.");
		Sys.assert(_cardCount != null, "cardCount is null.");
		Sys.assert(_lostCount != null, "lostCount is null.");
		Sys.assert(_cellPrefab != null, "cellPrefab is null.");

		// ScrollPrizeConfirmCellを使うのでここで初期化
		_scrollview.init<IFoundTreasureContent, ScrollPrizeConfirmCell>(
			_cellPrefab, VIEW_OBJ_COUNT, VIEW_OBJ_COUNT_H,
			UIScrollView.Movement.Vertical,
			(cell, i) => {
				// Cells get viewInfo and viewDetailInfo in the second and third callback slots,
				// plus a predicate that is true only for the treasure in _curTreasure.
				cell.init(new FoundTreasureIcon.Callbacks(
					null,
					viewInfo,
					viewDetailInfo), (treasure) => _curTreasure == treasure);
			});

		var	master = SingletonBase<DataManager>.getInstance().masterLocale;
		// Choosing a button passes its bit mask to changeView.
		_categoryCtrl = new CategorySelectChoicesController<VIEW_CATEGORY>(
			false,
			(select) => changeView(select)
		);
		EnumBit32<VIEW_CATEGORY> allBits = new EnumBit32<VIEW_CATEGORY>();
		var	categories = EnumExtension.Values<VIEW_CATEGORY>();
		// Each category gets a one-bit mask on the button indexed by its enum value, and its bit
		// is also raised in allBits. After the loop, all five bits are set.
		for(int i = 0;i < categories.Length;i++) {
			var	category = categories[i];
			var	idx = (int)category;
			var	categorySelect = new CategorySelect(
				master.get((LocaleDef.COMMON)VIEW_LABELS[category]).msg,
				new EnumBit32<VIEW_CATEGORY>(category));
			_categoryCtrl.init(_buttons[idx]);
			_buttons[idx].setData(categorySelect);
			allBits.up(category);
		}

		// 全てカテゴリ
		var	allSelect = new CategorySelect(
			master.get(LocaleDef.COMMON.ALL).msg,
			allBits);
		// The All button selects every category at once.
		_categoryCtrl.init(_allButton);
		_allButton.setData(allSelect);
		
		var	character = param.character;
		// Counts come from the parameter's character.
		setCountLabels(
			getTmpItemCount(character),
			getTmpCardCount(character),
			getTmpLostCount(character));
		// Starting with all bits shows every category.
		changeView(allBits);
		
		// 先頭にスクロール移動した時のために
		// 初期値として一個目を設定しておきます
		var	objs = _scrollview.getObjs<IFoundTreasureContent, ScrollPrizeConfirmCell>();
		var	obj = objs[0];
		viewInfo(obj.icon);
		yield break;
	}
	private	void	Update() {
		_taskQ.execute();
	}
	/// <summary>
	/// 終了
	/// </summary>
	override protected void	onEnd() {
		base.onEnd();
		_taskQ.end();
	}
	
	private void	changeView(EnumBit32<VIEW_CATEGORY> categories) {
		// Reads the current player character from DataManager on every call.
		var	character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		
		_scrollview.clear();
		// タイプで検索してプレハブのpoolに入れる
		if(categories.isUp(VIEW_CATEGORY.ITEM)) {
			// isItemEnabled filters out items whose count is 0.
			addDatas(character.getTempItems().Values,
				isItemEnabled);
		}
		if(categories.isUp(VIEW_CATEGORY.CARD)) {
			addDatas(character.tempPosCards);
		}
		if(categories.isUp(VIEW_CATEGORY.LOST)) {
			addDatas(character.getTempLosts().Values);
		}
		// 一時管理だから持っているかチェックしておかないと別キャラと取り合いになる
		if(categories.isUp(VIEW_CATEGORY.STONE) && character.tempStones > 0) {
			// Stones and money are single amounts, wrapped as one entry each only when positive;
			// for example, tempStones of 0 adds nothing.
			addData(new FoundStone(new Stone(character.tempStones)));
		}
		if(categories.isUp(VIEW_CATEGORY.EURO) && character.tempMoney > 0) {
			addData(new FoundMoney(new Money(character.tempMoney)));
		}
		_scrollview.reposition();

		// 検索して同じなのがない場合は初期化
		if(_scrollview.findIndex<IFoundTreasureContent, ScrollPrizeConfirmCell>(v => _curTreasure == v) == -1) {
			// For example, with a card selected, switching to ITEM finds no match, so the first
			// cell becomes the selection.
			viewInfo(_scrollview.getObjs<IFoundTreasureContent, ScrollPrizeConfirmCell>()[0].icon);
		}
	}
	private void	addDatas<T>(IEnumerable<T> enumarable, Func<T, bool> check = null) where T : IFoundTreasureContent {
		foreach(var treasure in enumarable) {
			addData(treasure, check);
		}
	}
	private void	addData<T>(T treasure, Func<T, bool> check = null) where T : IFoundTreasureContent {
		Sys.assert(treasure != null, "treasure is null.");
		// When a check is given, entries that fail it are skipped.
		if(check != null && !check(treasure)) {
			return;
		}

		_scrollview.addData<IFoundTreasureContent>(treasure, _cellOffset);
	}
	/// <summary>
	/// 宝物情報を表示
	/// </summary>
	private bool	viewInfo(FoundTreasureIcon treasureIcon) {
		IFoundTreasureContent	treasure = null;
		// A null icon yields a null treasure, which is still stored and passed to the window.
		if(treasureIcon != null) {
			treasure = treasureIcon.foundTreasure;
		}
		return viewInfo(treasure);
	}
	/// <summary>
	/// 宝物情報を表示
	/// </summary>
	private bool	viewInfo(IFoundTreasureContent treasure) {
		_curTreasure = treasure;
		_foundTreasureWindow.set(treasure);
		return true;
	}
	/// <summary>
	/// 宝物詳細情報を表示
	/// </summary>
	private bool	viewDetailInfo(FoundTreasureIcon treasureIcon) {
		if(treasureIcon == null) {
			return false;
		}
		var	treasure = treasureIcon.foundTreasure;
		if(treasure == null) {
			return false;
		}
		// Only cards open a detail view. Other types return false, as does a failed PossessionCard
		// cast.
		switch(treasure.treasureType) {
			// カードのみ表示できる
			case Treasure.TYPE.CARD: {
				return viewCardDetail(treasure as PossessionCard);
			}
		}
		return false;
	}
	/// <summary>
	/// カード詳細を表示
	/// </summary>
	private bool	viewCardDetail(PossessionCard card) {
		// Ignores the request while a card info task is already queued, so at most one is pending.
		if(!_taskQ.isEmpty) {
			return false;
		}
		if(card == null) {
			return false;
		}
		_taskQ.add(
			new GameMainWaitDialogTask(new CardInfoDialogParam(card.data))
		);
		return true;
	}
	private void	setCountLabels(int item, int card, int lost) {
		// All is the sum of the three counts; for example, 2 items, 3 cards and 1 lost give 6.
		_allCount.text = (item + card + lost).ToString();
		_itemCount.text = item.ToString();
		_cardCount.text = card.ToString();
		_lostCount.text = lost.ToString();
	}
	/// <summary>
	/// 一時的なアイテムの数を返す
	/// </summary>
	private	int	getTmpItemCount(PlayerCharacter character) {
		// 表示可能なものだけの数を数える
		var itemCount = 0;
		// Uses the same isItemEnabled test as the ITEM view, so the label counts only items with a
		// nonzero count.
		character.getTempItems().ToValueList().ForEach((item) => {
			itemCount += isItemEnabled(item) ? 1 : 0;
		});
		return	itemCount;
	}
	/// <summary>
	/// 一時的なカードの数を返す
	/// </summary>
	private	int	getTmpCardCount(PlayerCharacter character) {
		return	character.getTempCards().Count;
	}
	/// <summary>
	/// 一時的なロストの数を返す
	/// </summary>
	private	int	getTmpLostCount(PlayerCharacter character) {
		return	character.getTempLosts().Count;
	}
	private bool	isItemEnabled(AbstractItem item) {
		// Any nonzero count, including a negative one, counts as enabled.
		return	item.count != 0;
	}
}
