/*
 * Center panel that pages the notice lists. A SavingObjectScrollView arrives through
 * onCreatedPrefab and is set up with _cellCount NoticeListCell instances. changeDisp fills it with
 * up to _dispCount items from page idx onward and sets the page buttons, enabling only pages that
 * have items. Page clicks and cell taps go to the NoticeUI held in the parameter from setParam.
 */
using System.Collections.Generic;
using UnityEngine;


public class NoticeUICenterObject : AbstractPrefab, INoticeUIObject
{
    [SerializeField] NoticeListCell _cellPrefab = null;
    [SerializeField] int _cellCount = 0;
    [SerializeField] int _dispCount = 0;

    [SerializeField] Vector2 _normalCellOffset = Vector2.zero;
    [SerializeField] Vector2 _extraCellOffset = Vector2.zero;

    [SerializeField] UIButtonCustom[] _buttons = null;

    [SerializeField] PrefabLoader _prefabLoader = null;

    NoticeUICenterObjectParam _param;

    SavingObjectScrollView _scrollview;

    /// <summary>
    /// True only when both the base prefab and its own loader are loaded; NoticeUI's INIT state
    /// waits on this.
    /// </summary>
    public override bool isLoaded { get { return base.isLoaded && _prefabLoader.isLoaded; } }

    /// <summary>
    /// Page buttons are wired in initButtons and are not exposed for master button state.
    /// </summary>
    public NoticeUI.Button[] buttons { get { return null; } }

    public override void init()
    {
        base.init();

        _prefabLoader.load();
        initButtons();
    }

    public void setPanelDepth(int depth)
    {
        _scrollview.setPanelDepth(depth);
    }

    public void updateView()
    {
        _scrollview.reposition();
    }

    /// <summary>
    /// Example with _dispCount 5 and 12 items: buttons 0, 1 and 2 are enabled, since 0, 5 and 10
    /// are below 12, and button 3 is disabled. idx 2 then shows items 10 and 11 only.
    /// </summary>
    public void changeDisp(NoticeUI.STATE state, int idx, NoticeListCell.Data[] datas)
    {
        // ボタン.
        var b_i = 0;
        foreach (var button in _buttons)
        {
            // 選択可能にしておいて、対象はボタン状態が変化するように、全ボタンを選択状態にしておく.
            button.selected = true;
            // A disabled button stays selected; an enabled one is selected only when it is the
            // current page.
            button.isEnabled = (b_i * _dispCount < datas.Length) ? true : false;
            if (button.isEnabled)
            {
                button.selected = b_i == idx;
            }

            ++b_i;
        }

        _scrollview.clear();

        // お知らせ.
        var d_s = idx * _dispCount;
        var d_e = d_s + _dispCount;
        for (var d_i = d_s; d_i < d_e; ++d_i)
        {
            if (d_i >= datas.Length)
            {
                break;
            }

            var data = datas[d_i];
            // Extra rows are placed with their own offset.
            _scrollview.addData(data, data.isExtra ? _extraCellOffset : _normalCellOffset);
        }

        // 位置をリセットして、座標関連更新.
        _scrollview.resetPosition();
        _scrollview.reposition();
    }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        // 初期設定.
        base.setParam(prefabParam);

        NoticeUICenterObjectParam param = prefabParam as NoticeUICenterObjectParam;
        if (param == null)
        {
            return;
        }

        // パラメータを保持する.
        _param = param;
    }

    public override void onCreatedPrefab(AbstractPrefab obj)
    {
        base.onCreatedPrefab(obj);

        initUiObj(obj as SavingObjectScrollView);
    }

    void Start()
    {
        Sys.assert(_cellPrefab != null, "cellPrefab is null,");
        Sys.assert(_prefabLoader != null, "prefabLoader is null,");
    }

    /// <summary>
    /// Each button's click calls dispNoticesPage with that button's position in _buttons. Clicks
    /// return false until setParam has supplied a parameter holding a NoticeUI.
    /// </summary>
    void initButtons()
    {
        var buttonCount = _buttons.Length;
        var indices = new List<int>();
        for (var i = 0; i < buttonCount; ++i)
        {
            indices.Add(i);
        }

        indices.ForEach(i =>
        {
            var idx = i;
            var button = _buttons[idx];
            button.onClick.Add(new EventDelegate(() =>
            {
                UIInteractionUtils.clickIconButtonProc(
                () =>
                {
                    return (_param != null && _param.ui != null && _param.ui.dispNoticesPage(idx));
                },
                null, null, SoundDef.SE_COMMON.BUTTON_TAP, SoundDef.SE_COMMON.CANCEL, SoundDef.SE_COMMON.CANCEL);
            }));
        });
    }

    void initUiObj(SavingObjectScrollView scrollview)
    {
		if (scrollview == null)
        {
			return;
        }

        // パラメータを保持する.
        _scrollview = scrollview;

        // Each created cell gets dispNoticeDetail as its tap handler, so _param must hold the UI
        // by the time cells are created.
        _scrollview.init<NoticeListCell.Data, NoticeListCell>(
            _cellPrefab.gameObject,
            (uint)_cellCount, 1,
            UIScrollView.Movement.Vertical,
            (cell, i) =>
            {
                cell.init(_param.ui.dispNoticeDetail);
            },
			true
		);
    }
}
