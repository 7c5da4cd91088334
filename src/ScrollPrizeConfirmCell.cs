/*
 * Shows one prize icon in a confirmation list and keeps its selected highlight in step with an
 * external check. Awake builds the icon from a prefab, and init wraps the icon's callbacks and
 * stores the check. Update, updateView and each wrapped callback all re-apply the check's result
 * to the icon. Because all of them call _checkCur, init must run before the cell is updated or
 * drawn.
 */
using System;
using UnityEngine;

/// <summary>
/// 戦利品の獲得確認画面用スクロールセル
/// </summary>
public class ScrollPrizeConfirmCell : AbstractScrollObject<IFoundTreasureContent>
{
    [SerializeField]
    private Transform _iconParent;
    [SerializeField]
    private FoundTreasureIcon _iconPrefab;

    private FoundTreasureIcon _icon;
    public FoundTreasureIcon icon
    {
        get
        {
            return _icon;
        }
    }

    private Func<IFoundTreasureContent, bool> _checkCur; // 現在所持しているか

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="callbacks"></param>
    /// <param name="checkCur"></param>
    public void init(FoundTreasureIcon.Callbacks callbacks, Func<IFoundTreasureContent, bool> checkCur)
    {
        // コールバックを差し替える
        callbacks.onTrigger = createCB(callbacks.onTrigger);
        callbacks.onClick = createCB(callbacks.onClick);
        callbacks.onLongPress = createCB(callbacks.onLongPress);

        // アイコン設定
        this._icon.init(callbacks);
        this._checkCur = checkCur;
    }

    private void Awake()
    {
        Sys.assert(_iconParent != null, "iconParent is null.");
        Sys.assert(_iconPrefab != null, "iconPrefab is null.");

        GameObject obj = Instantiate(_iconPrefab.gameObject) as GameObject;
        obj.transform.SetParent(_iconParent, false);

        _icon = obj.GetComponent<FoundTreasureIcon>();
        Sys.assert(_icon != null, "icon is null.");

        // Stores the UIDragScrollView found on the created icon in _dragScrollView.
        _dragScrollView = obj.GetComponent<UIDragScrollView>();
    }

    protected override void Start()
    {
        base.Start();
    }

    private void Update()
    {
        // The selection is re-applied every frame, so a change made elsewhere shows up without an
        // explicit refresh.
        changeSelect(_checkCur(data));
    }

    /// <summary>
    /// 更新。
    /// </summary>
    protected override void updateView()
    {
        updateView(data, _checkCur(data));
    }

    /// <summary>
    /// 再生成時の更新
    /// </summary>
    protected override void resetView()
    {
        base.resetView();
        // A regenerated cell is shown unselected until the next Update re-checks it.
        updateView(data, false);
    }

    private void updateView(IFoundTreasureContent treasure, bool isSelected)
    {
        _icon.set(treasure, null);
        changeSelect(isSelected);        
    }

    /// <summary>
    /// リストで選択されているかどうかをチェックする
    /// </summary>
    /// <returns></returns>
    private Predicate<FoundTreasureIcon> createCB(Predicate<FoundTreasureIcon> original)
    {
        if (original == null)
        {
            // A missing callback stays null instead of being wrapped.
            return original;
        }

        return (icon) =>
        {
            // The original callback runs first. The highlight is then refreshed from _checkCur for
            // the icon's current treasure, and the original's return value is passed back
            // unchanged.
            bool isBackDialog = original(icon);
            changeSelect(_checkCur(_icon.foundTreasure));
            return isBackDialog;
        };
    }
    
    /// <summary>
    /// 選択の切り替え処理
    /// </summary>
    public void changeSelect(bool selected)
    {
        _icon.changeSelect(selected);
    }
}
