using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrizeSelectionDialog : AbstractDialog<PrizeSelectionDialogParam>
{
	public enum VIEW_TYPE
	{
		POSESSION,
		PRIZE,
	}

	private const int SCROLLVIEW_CELL_HORIZONTAL_COUNT = 3;
	private const int SCROLLVIEW_CELL_VERTICAL_COUNT = 4;
	private const int SCROLLVIEW_CELL_COUNT = SCROLLVIEW_CELL_HORIZONTAL_COUNT * SCROLLVIEW_CELL_VERTICAL_COUNT;

	public enum SORT_CATEGORY
	{
		GET_ORDER,
		RELOAD,
		RARITY,
	}

	public enum SORT_ORDER
	{
		GREATER,
		LESS,
	}

	static readonly System.Collections.Hashtable VIEW_TYPE_LABELS = new Hashtable()
	{
		{ VIEW_TYPE.POSESSION,	(int)LocaleDef.CARD.BOX_POSSESSIONS },
		{ VIEW_TYPE.PRIZE,		(int)LocaleDef.CARD.BOX_PRIZE },
	};
	static readonly System.Collections.Hashtable SORT_CATEGORY_LABELS = new Hashtable()
	{
		{ SORT_CATEGORY.GET_ORDER,	(int)LocaleDef.COMMON.SORT_GET_ORDER },
		{ SORT_CATEGORY.RELOAD,		(int)LocaleDef.COMMON.SORT_RELOAD },
		{ SORT_CATEGORY.RARITY,		(int)LocaleDef.COMMON.SORT_RARITY },
	};
	static readonly System.Collections.Hashtable SORT_ORDER_LABELS = new Hashtable()
	{
		{ SORT_ORDER.GREATER,	(int)LocaleDef.COMMON.INC },
		{ SORT_ORDER.LESS,		(int)LocaleDef.COMMON.DEC },
	};
	static readonly System.Collections.Hashtable CARD_TYPE_LABELS = new Hashtable()
	{
		{ MasterCard.TYPE.MOVE,		(int)LocaleDef.CARD.TYPE_MOVE },
		{ MasterCard.TYPE.SOLO,		(int)LocaleDef.CARD.TYPE_SOLO },
		{ MasterCard.TYPE.COOP,		(int)LocaleDef.CARD.TYPE_COOP },
		{ MasterCard.TYPE.BATTLE,	(int)LocaleDef.CARD.TYPE_BATTLE },
		{ MasterCard.TYPE.FORMATION,(int)LocaleDef.CARD.TYPE_FORMATION },
	};

	static readonly EnumBit32<MasterCard.TYPE> DISREGARD_CARD_TYPE_LISTS = new EnumBit32<MasterCard.TYPE>(new [] {
		MasterCard.TYPE.FORMATION,
	});

	[SerializeField]
	private UILabel _title = null;

	[SerializeField]
	private Transform _foundTreasureWindowParent = null;
	[SerializeField]
	private FoundTreasureWindow _foundTreasureWindowPrefab = null;

	[SerializeField]
	private SavingObjectScrollView _scrollView = null;
	[SerializeField]
	private int _cellLayoutCountH = 3;
	[SerializeField]
	private int _cellLayoutCountV = 4;
	[SerializeField]
	private int _cellAlignmentOffset = 100;

	[SerializeField]
	private UILabel _dustCount = null;
	[SerializeField]
	private UILabel _dustMax = null;
	[SerializeField]
	private UILabel _posessionCount = null;
	[SerializeField]
	private UILabel _posessionMax = null;
	[SerializeField]
	private UILabel _salePrice = null;

	[SerializeField]
	private ScrollPrizeSelectionCell _cellPrefab = null;
	[SerializeField]
	private ScrollFoundTreasureSimpleCell _foundTreasureCellPrefab = null;

	private List<ScrollPrizeSelectionCell.Data> _datas = new List<ScrollPrizeSelectionCell.Data>();
	private List<ScrollPrizeSelectionCell.Data> _posessions = new List<ScrollPrizeSelectionCell.Data>();
	private List<ScrollPrizeSelectionCell.Data> _prizes = new List<ScrollPrizeSelectionCell.Data>();

	private FoundTreasureWindow _foundTreasureWindow = null;

	private VIEW_TYPE _viewType = VIEW_TYPE.PRIZE;

	private EnumBit32<CardRarity.TYPE> _rarityType = new EnumBit32<CardRarity.TYPE>(EnumExtension.Values<CardRarity.TYPE>());
	private EnumBit32<MasterCard.TYPE> _cardType = new EnumBit32<MasterCard.TYPE>(EnumExtension.Values<MasterCard.TYPE>());
	private uint _sallCount = 0;
	private SORT_CATEGORY? _sortCategory = null;
	private SORT_ORDER? _sortOrder = null;

	private TaskQueue _taskQ = new TaskQueue(null, null);

	#region button callback
	public void onClickLeft()
	{
		UIInteractionUtils.clickIconButtonProc(
			() => true,
			() => {
				changeView(EnumExtension.Length<VIEW_TYPE>() - 1);
			},
			null,
			SoundDef.SE_COMMON.TAP, SoundDef.SE_COMMON.TAP_INVALID, SoundDef.SE_COMMON.TAP_INVALID
		);
	}
	public void onClickRight()
	{
		UIInteractionUtils.clickIconButtonProc(
			() => true,
			() => {
				changeView(1);
			},
			null,
			SoundDef.SE_COMMON.TAP, SoundDef.SE_COMMON.TAP_INVALID, SoundDef.SE_COMMON.TAP_INVALID
		);
	}
	public void onClickChangeDisp()
	{
		UIInteractionUtils.clickIconButtonProc(
			() => dispChangeDialog(),
			null,
			null,
			SoundDef.SE_COMMON.TAP, SoundDef.SE_COMMON.TAP_INVALID, SoundDef.SE_COMMON.TAP_INVALID
		);
	}

	public bool dispChangeDialog()
	{
		if(!_taskQ.isEmpty) { return false; }

		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

		var rarityChoiceController = new CategorySelectChoicesController<CardRarity.TYPE>(
			true,
			type => { _rarityType = type; },
			_rarityType
		);
		var orderSelectRarityParam = new CommonDialogOrderSelectParam(rarityChoiceController);
		orderSelectRarityParam.title = masterLocale.get(LocaleDef.COMMON.SORT_RARITY).msg;
		foreach(CardRarity.TYPE type in EnumExtension.Values<CardRarity.TYPE>()) {
			orderSelectRarityParam.addOrder(new CardRaritySelectOrder(masterLocale.get(CardRarity.getLocale(type)).msg, new EnumBit32<CardRarity.TYPE>(new [] { type })));
		}

		var cTypeChoiceController = new CategorySelectChoicesController<MasterCard.TYPE>(
			true,
			type => { _cardType = type; },
			_cardType
		);
		var orderSelectTypeParam = new CommonDialogOrderSelectParam(cTypeChoiceController);
		orderSelectTypeParam.title = masterLocale.get(LocaleDef.CARD.TYPE).msg;
		foreach(MasterCard.TYPE type in EnumExtension.Values<MasterCard.TYPE>()) {
			if(DISREGARD_CARD_TYPE_LISTS.isUp(type)) { continue; }
			orderSelectTypeParam.addOrder(new CardTypeSelectOrder(masterLocale.get((LocaleDef.CARD)(int)CARD_TYPE_LABELS[type]).msg, new EnumBit32<MasterCard.TYPE>(new [] { type })));
		}


		var sortChoiceController = new SortChoicesController<SORT_CATEGORY, SORT_ORDER>(
			(SORT_CATEGORY? category, SORT_ORDER? order) => {
				if(category == null || order == null) { return; }
				if(_sortCategory == category && _sortOrder == order) { return; }
				_sortCategory = category;
				_sortOrder = order;
			},
			_sortCategory,
			_sortOrder
		);
		var orderSelectSortParam = new CommonDialogOrderSelectParam(sortChoiceController);
		orderSelectSortParam.title = masterLocale.get(LocaleDef.COMMON.ORDER).msg;
		foreach(SORT_CATEGORY cat in EnumExtension.Values<SORT_CATEGORY>()) {
			var label = masterLocale.get((LocaleDef.COMMON)(int)SORT_CATEGORY_LABELS[cat]).msg;
			orderSelectSortParam.addOrder(new PrizeSelectionSortOrder(cat, SORT_ORDER.GREATER, label, masterLocale.get((LocaleDef.COMMON)(int)SORT_ORDER_LABELS[SORT_ORDER.GREATER]).msg));
			orderSelectSortParam.addOrder(new PrizeSelectionSortOrder(cat, SORT_ORDER.LESS   , label, masterLocale.get((LocaleDef.COMMON)(int)SORT_ORDER_LABELS[SORT_ORDER.LESS   ]).msg));
		}

		var playerChoiceParam = new CommonDialogTripleOrderSelectParam(
			orderSelectRarityParam,
			orderSelectTypeParam,
			orderSelectSortParam
		);
		playerChoiceParam.onEnd = () => changeView();
		_taskQ.add(new ITask[]{
			new GameMainWaitDialogTask(playerChoiceParam)
		});
		return true;
	}

	public void onClickDisposalBySale()
	{
		UIInteractionUtils.clickIconButtonProc(
			() => disposeBySale(),
			null,
			null,
			SoundDef.SE_COMMON.TAP, SoundDef.SE_COMMON.TAP_INVALID, SoundDef.SE_COMMON.TAP_INVALID
		);
	}

	public bool disposeBySale()
	{
		if(!_taskQ.isEmpty) { return false; }
		if(closed) { return false; }

		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

		List<IFoundTreasureContent> saleTargetsPrize = new List<IFoundTreasureContent>();
		List<IFoundTreasureContent> deltaTargetsPrize = new List<IFoundTreasureContent>();
		List<IFoundTreasureContent> saleTargetsPosession = new List<IFoundTreasureContent>();
		List<IFoundTreasureContent> deltaTargetsPosession = new List<IFoundTreasureContent>();
		foreach(var prize in _prizes) {
			if(prize.isDisposalBySale) {
				saleTargetsPrize.Add(prize.foundTreasure);
			} else {
				deltaTargetsPrize.Add(prize.foundTreasure);
			}
		}
		foreach(var posession in _posessions) {
			if(posession.isDisposalBySale) {
				saleTargetsPosession.Add(posession.foundTreasure);
			} else {
				deltaTargetsPosession.Add(posession.foundTreasure);
			}
		}
		var overCount = _posessions.Count + _prizes.Count - (int)param.posLimit;
		var saleCount = saleTargetsPrize.Count + saleTargetsPosession.Count;

		// 売却対象が存在しない
		if(saleCount <= 0) {
			if(overCount > 0) {
				dispOverMsgDialog(overCount);
			} else {
				end();
			}
			return true;
		}
		var scrollviewParam = new CommonDialogScrollViewDoubleButtonParam();
		scrollviewParam.titleLabel = masterLocale.get(LocaleDef.COMMON.SALE).msg;
		scrollviewParam.leftButton.label = masterLocale.get(LocaleDef.COMMON.UNDO).msg;
		scrollviewParam.leftButton.callback = () => {
			if(overCount > 0) {	dispOverMsgDialog(overCount);
			} else															{ end();}
		};
		scrollviewParam.rightButton.label = masterLocale.get(LocaleDef.COMMON.DETERMINE).msg;
		scrollviewParam.rightButton.callback = () => {
			param.sallCB(saleTargetsPosession, saleTargetsPrize);
			end();
		};
		scrollviewParam.rightButton.se = SoundDef.SE_COMMON.OK_LARGE;
		scrollviewParam.init = scrollview => {
			scrollview.init<IFoundTreasureContent, ScrollFoundTreasureSimpleCell>(
				_foundTreasureCellPrefab.gameObject,
				(uint)_cellLayoutCountV,
				1,
				UIScrollView.Movement.Vertical,
				null,
				true
			);
			saleTargetsPrize.ForEach(data => {
				scrollview.addData(
					data,
					new Vector2(0.0f, -_foundTreasureCellPrefab.height)
				);
			});
			saleTargetsPosession.ForEach(data => {
				scrollview.addData(
					data,
					new Vector2(0.0f, -_foundTreasureCellPrefab.height)
				);
			});
			scrollview.reposition();
		};

		_taskQ.add(new ITask[] {
			new GameMainWaitDialogTask(scrollviewParam)
		});
		return true;
	}
	#endregion
	void Awake()
	{
		Sys.assert(_foundTreasureWindowParent != null,"foundTreasureWindowParent is null.");
		Sys.assert(_foundTreasureWindowPrefab != null, "foundTreasureWindowPrefab is null.");
		var go = Instantiate(_foundTreasureWindowPrefab.gameObject) as GameObject;
		go.transform.SetParent(_foundTreasureWindowParent, false);
		_foundTreasureWindow = go.GetComponent<FoundTreasureWindow>();
		Sys.assert(_foundTreasureWindow != null, "foundTreasureWindow is null.");
	}
	#region initializing
	protected override IEnumerator initDialog()
	{
		Sys.assert(_title != null, "title is null,");
		Sys.assert(_scrollView != null, "scrollView is null,");
		Sys.assert(_cellPrefab != null, "cellPrefab is null,");
		Sys.assert(_foundTreasureCellPrefab != null, "foundTreasureCellPrefab is null,");
		Sys.assert(_salePrice != null, "salePrice is null");
		// 各種 Hashtableのサイズが変化してないかチェック.
		Sys.assert(VIEW_TYPE_LABELS.Count == EnumExtension.Length<VIEW_TYPE>(), "VIEW_TYPE_LABELS size error");
		Sys.assert(SORT_CATEGORY_LABELS.Count == EnumExtension.Length<SORT_CATEGORY>(), "SORT_CATEGORY_LABELS size error");
		Sys.assert(SORT_ORDER_LABELS.Count == EnumExtension.Length<SORT_ORDER>(), "SORT_ORDER_LABELS size error");
		Sys.assert(CARD_TYPE_LABELS.Count == EnumExtension.Length<MasterCard.TYPE>(), "CARD_TYPE_LABELS size error");

#if true	// アイテムのデータ登録.
		_scrollView.init<ScrollPrizeSelectionCell.Data, ScrollPrizeSelectionCell>(
			_cellPrefab.gameObject,
			(uint)(_cellLayoutCountH * _cellLayoutCountV),
			(uint)_cellLayoutCountH,
			UIScrollView.Movement.Vertical,
			(ScrollPrizeSelectionCell cellObj, int cnt) => {
				cellObj.init(
					new FoundTreasureIcon.Callbacks(onSelect, null, null),
					data => {
						if(data.isDisposalBySale) {
							_salePrice.text = (int.Parse(_salePrice.text) + data.foundTreasure.treasure.price).ToString();
							_sallCount += 1;
						} else{
							_salePrice.text = (int.Parse(_salePrice.text) - data.foundTreasure.treasure.price).ToString();
							_sallCount -= 1;
						}
						_dustCount.text = _sallCount.ToString();
					}
				);
			},
			true
		);
#endif
		foreach(var foundTreasure in param.tmpList) {
			var data = new ScrollPrizeSelectionCell.Data(foundTreasure);
			_prizes.Add(data);
		}
		param.posList.ForEach(treasure => {
			_posessions.Add(new ScrollPrizeSelectionCell.Data(treasure));
		});

		_viewType = (_prizes.Count > 0) ? VIEW_TYPE.PRIZE : VIEW_TYPE.POSESSION;
		changeView();
		initCountLabels();

		yield break;
	}
	#endregion
	#region update proc
	void Update()
	{
		_taskQ.execute();
	}
	protected override void onEnd()
	{
		base.onEnd();
		_taskQ.end();
	}
	#endregion
	#region local functions
	void addDataToScrollview(ScrollPrizeSelectionCell.Data data)
	{
		// 描画.
		_scrollView.addData(
			data,
			new Vector2(_cellAlignmentOffset, -_cellAlignmentOffset)
		);
	}

	bool onSelect(FoundTreasureIcon icon)
	{
		IFoundTreasureContent target = null;
		if(icon != null) {
			target = icon.foundTreasure;
		}
		_foundTreasureWindow.set(target);
		return true;
	}

	void changeView(int offset = 0)
	{
		_viewType = (VIEW_TYPE)((int)(_viewType + offset) % EnumExtension.Length<VIEW_TYPE>());
		_title.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.getValue((int)VIEW_TYPE_LABELS[_viewType])).msg;
		_datas.Clear();
		_scrollView.clear();
		switch(_viewType) {
			case VIEW_TYPE.POSESSION :
				addDatas(_posessions);
				break;
			case VIEW_TYPE.PRIZE :
				addDatas(_prizes);
				break;
		}
		if(_sortCategory != null && _sortOrder != null) {
			_scrollView.sort<ScrollPrizeSelectionCell.Data, ScrollPrizeSelectionCell>(
				(dataA, dataB) => {
					var cardA = dataA.foundTreasure as PossessionCard;
					var cardB = dataB.foundTreasure as PossessionCard;
					return (int)(cardA.data.m.cardId - cardB.data.m.cardId);
				}
			);
			Func<PossessionCard, PossessionCard, int> subStandard = (a, b) => (int)(a.data.m.cardId - b.data.m.cardId);
			switch(_sortCategory) {
				case SORT_CATEGORY.GET_ORDER:
					switch(_sortOrder) {
						case SORT_ORDER.GREATER: subStandard = (a, b) => (int)(a.data.uid - b.data.uid); break;
						case SORT_ORDER.LESS   : subStandard = (a, b) => (int)(b.data.uid - a.data.uid); break;
					}
					break;
				case SORT_CATEGORY.RARITY:
					switch(_sortOrder) {
						case SORT_ORDER.GREATER: subStandard = (a, b) => a.data.m.rarity.type - b.data.m.rarity.type; break;
						case SORT_ORDER.LESS   : subStandard = (a, b) => b.data.m.rarity.type - a.data.m.rarity.type; break;
					}
					break;
				case SORT_CATEGORY.RELOAD:
					switch(_sortOrder) {
						case SORT_ORDER.GREATER: subStandard = (a, b) => (int)(a.data.reload - b.data.reload); break;
						case SORT_ORDER.LESS   : subStandard = (a, b) => (int)(b.data.reload - a.data.reload); break;
					}
					break;
			}
			_scrollView.sort<ScrollPrizeSelectionCell.Data, ScrollPrizeSelectionCell>(
				(dataA, dataB) => {
					var cardA = dataA.foundTreasure as PossessionCard;
					var cardB = dataB.foundTreasure as PossessionCard;
					return subStandard(cardA, cardB);
				}
			);
		}
		_scrollView.resetPosition();
		_scrollView.reposition();
		{
			FoundTreasureIcon target = null;
			var cellObjs = _scrollView.getObjs<ScrollPrizeSelectionCell.Data, ScrollPrizeSelectionCell>();
			if(cellObjs != null){
				var cellObj = cellObjs[0];
				if(cellObj != null && cellObj.gameObject.activeSelf) {
					target = cellObj.icon;
				}
			}
			onSelect(target);
		}
	}

	void addDatas(
			List<ScrollPrizeSelectionCell.Data> datas,
			params Func<ScrollPrizeSelectionCell.Data, bool>[] exitConditions
		)
	{
		datas.ForEach(data => {
			var card = data.foundTreasure as PossessionCard;
			if(!_rarityType.isUp(card.data.m.rarity.type)) { return; }
			if(!_cardType.isUp(card.data.m.type)) { return; }
			foreach(var c in exitConditions) {
				if(c(data)) { return; }
			}
			_datas.Add(data);
			addDataToScrollview(data);
		});
	}

	void dispOverMsgDialog(int overCount)
	{
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		var item = new CommonDialogSingleButtonParam();
		item.titleLabel = masterLocale.get(LocaleDef.DUNGEON_RESULT._609).msg;
		item.contentLabel = string.Format(masterLocale.get(LocaleDef.DUNGEON_RESULT._610).msg, overCount);
		item.button.label = masterLocale.get(LocaleDef.COMMON.DETERMINE).msg;
		// ポップアップ.
		_taskQ.add(new ITask[] {
			new GameMainWaitDialogTask(item, null, true, false)
		});
	}
	
	void initCountLabels()
	{
		var max = param.posLimit;
		var count = param.posList.Count + param.tmpList.Count;
		_posessionMax.text = max.ToString();
		_posessionCount.text = count.ToString();
		_dustMax.text = (count - max).ToString();
		_dustCount.text = 0.ToString();
		_salePrice.text = "0";
	}

	#endregion
}
