/*
 * Hosts the binder's central panel: category buttons, count and sort labels, a card scroll view
 * and a detail window, plus Sort and Sale clicks forwarded to the BinderUI named in its parameter.
 * init starts a PrefabLoader, and isLoaded stays false until the loader finishes; the loaded
 * scroll view and window arrive through onCreatedPrefab. The scroll view's cells call back into
 * BinderUI for clicks, selection and deck state, so setParam must have supplied the BinderUI by
 * the time the cells are initialized. Its own task queue, run in Update, holds card info dialogs.
 */
using System;
using UnityEngine;

public class BinderUICenterObject : AbstractPrefab, IBinderUIObject
{
	[SerializeField]
    private PrefabLoader _prefabLoader;
    
	[SerializeField]
    private OrderChoicesButton _allCategoryButton;
	public OrderChoicesButton allCategoryButton { get { return _allCategoryButton; } }

	[SerializeField]
    private OrderChoicesButton[] _categoryButtons;
	public OrderChoicesButton[] categoryButtons { get { return _categoryButtons; } }

    [SerializeField]
    private UILabel _allCardCount;
    [SerializeField]
    private UILabel[] _categoryCount;

    [SerializeField]
    private UILabel _sortLabel;

	[SerializeField]
    private CardIcon _iconPrefab;

	private SavingObjectScrollView _scrollview;
	public SavingObjectScrollView scrollview { get { return _scrollview; } }

	private FoundTreasureWindow _window;
	public FoundTreasureWindow window { get { return _window; } }

	[SerializeField]
	private Vector2 _offset = new Vector2(140f, 140f);
	public Vector2 offset { get { return _offset; } }

	[SerializeField]
    private BinderUI.Button[] _buttons;
	public BinderUI.Button[] buttons { get { return _buttons; } }

	private BinderUICenterObjectParam _param;

	private TaskQueue _taskQ = new TaskQueue();

	public override bool isLoaded { get { return base.isLoaded && _prefabLoader.isLoaded; } }

	public override void init()
	{
		_prefabLoader.load();
	}

	/// <summary>
	/// Ends the base first, then unloads the loaded prefabs and ends any pending info dialog tasks.
	/// </summary>
	public override void end()
	{
		base.end();

		_prefabLoader.unload();

		_taskQ.end();
	}

	public void setSortLabel(string label)
    {
        _sortLabel.text = label;
    }

    /// <summary>
    /// 所持枚数と各カテゴリの枚数を更新.
    /// </summary>
    /// <param name="allCount">All count.</param>
    /// <param name="typeCounts">Type counts.</param>
    public void setCountLabel(int allCount, int[] typeCounts)
    {
        // allCount is the sum over all categories; typeCounts is indexed by BinderUI.TYPE, like
        // the count labels.
        _allCardCount.text = allCount.ToString();
        int end = Mathf.Max(_categoryCount.Length, typeCounts.Length);
        for (int i = 0; i < end; ++i) { _categoryCount[i].text = typeCounts[i].ToString(); }
    }

	public void onClickSort()
	{
        // The lambda's result goes to clickIconButtonProc; it is false when the parameter or the
        // BinderUI is missing.
        UIInteractionUtils.clickIconButtonProc(
            () => _param != null && _param.binderUI != null && _param.binderUI.selectSort(),
            null, null,
            SoundDef.SE_COMMON.CMN_STD_031,
            SoundDef.SE_COMMON.CMN_STD_030,
            SoundDef.SE_COMMON.CMN_STD_030);
	}

	public void onClickSale()
	{
        UIInteractionUtils.clickIconButtonProc(
            () => _param != null && _param.binderUI != null && _param.binderUI.selectSale(),
            null, null,
            SoundDef.SE_COMMON.CMN_STD_031,
            SoundDef.SE_COMMON.CMN_STD_030,
            SoundDef.SE_COMMON.CMN_STD_030);
	}

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		base.setParam(prefabParam);

		BinderUICenterObjectParam param = prefabParam as BinderUICenterObjectParam;
		if (param == null) { return; }

		_param = param;
	}

	public override void onCreatedPrefab(AbstractPrefab obj)
	{
		initUiObj(obj as SavingObjectScrollView);
		initUiObj(obj as FoundTreasureWindow);
    }

	/// <summary>
	/// Grid size: 5 columns by 4 rows gives a pool of 20 cells, laid out 5 per row and scrolling
	/// vertically.
	/// </summary>
	[SerializeField]
	private int _cellCountH = 5;
	[SerializeField]
	private int _cellCountV = 4;

	private void Start()
	{
		Sys.assert(_allCategoryButton != null, "allCategoryButtons is null.");
        Sys.assert(_categoryButtons != null, "categoryButtons is null.");
        // Category buttons and count labels are indexed by BinderUI.TYPE, so both arrays need one
        // entry per value.
        Sys.assert(_categoryButtons.Length == EnumExtension.Length<BinderUI.TYPE>(), "categoryButtons length error.");
        Sys.assert(_allCardCount != null, "allCardCount is null.");
        Sys.assert(_categoryCount != null, "categoryCount is null.");
        Sys.assert(_categoryCount.Length == EnumExtension.Length<BinderUI.TYPE>(), "categoryCount length error.");
        Sys.assert(_sortLabel != null, "sortLabel is null.");
	}

	private void Update()
	{
		_taskQ.execute();
	}

	private void initUiObj(SavingObjectScrollView scrollview)
	{
		if (scrollview == null) { return; }
		_scrollview = scrollview;

		Sys.assert(_scrollview != null, "scrollview is null.");
		_scrollview.init<CardIcon.Data, CardIcon>(_iconPrefab.gameObject, (uint)(_cellCountH * _cellCountV),
						 (uint)_cellCountH, UIScrollView.Movement.Vertical,
						(CardIcon cell, int i) =>
						 {
						 	// Info dialogs for a card are queued only while this panel's queue is
						 	// empty, so one dialog sequence runs at a time.
						 	cell.init(_param.binderUI.onClickCard,
											  (Card card) => (_taskQ.isEmpty) && (cell.addDispInfoDialogTasks(_taskQ, card)),
											  _param.binderUI.isSelected,
											  _param.binderUI.isDeckCard);
						 }, true);
    }

    private void initUiObj(FoundTreasureWindow window)
    {
        if (window == null) { return; }
        _window = window;
        
        Sys.assert(_window != null, "window is null.");
    }
}

public class BinderUICenterObjectParam : AbstractPrefabParam
{
    [SerializeField]
	private BinderUI _binderUI;
	public BinderUI binderUI { get { return _binderUI; } }
}
