/*
 * Shows one prize in a disposal selection list, where triggering the icon toggles whether the
 * prize is marked for sale. The toggle state lives on the Data object, so updateView redraws it
 * for whatever Data the cell is bound to. init wraps only the icon's onTrigger. The wrapper flips
 * the flag, reports the Data to _onSelect, recolours the widgets and plays the check animation,
 * and then calls the original callback.
 */
using System;
using UnityEngine;

/// <summary>
/// 戦利品の処分選択画面専用スクロールセル
/// </summary>
public class ScrollPrizeSelectionCell : AbstractScrollObject<ScrollPrizeSelectionCell.Data>
{
    public class Data
    {
        /// <summary>
        /// Marks whether this prize is to be disposed of by sale. It is false until the first
        /// toggle.
        /// </summary>
        private bool _isDisposalBySale;
        public bool isDisposalBySale
        {
            get
            {
                return _isDisposalBySale;
            }

            set
            {
                _isDisposalBySale = value;
            }
        }

        private IFoundTreasureContent _foundTreasure; 
        public IFoundTreasureContent foundTreasure
        {
            get
            {
                return _foundTreasure;
            }

            set
            {
                _foundTreasure = value;
            }
        }

        /// <summary>
        /// Only the treasure is set here, so the sale flag starts false.
        /// </summary>
        public Data(IFoundTreasureContent foundTreasure)
        {
            _foundTreasure = foundTreasure;
        }
    }

    /*************************************************************************/
    /* [NOTICE] >> Prefabの設定に合わせること                                  */
    /*************************************************************************/
    /*************************************************************************/
    /* Fields [SerializeField]                                                */
    /*************************************************************************/
    [SerializeField]
    private TweenersPlayer _checkPlayer;
    [SerializeField]
    private FoundTreasureIcon _icon;
    [SerializeField]
    private UISprite _plate;
    [SerializeField]
    private UISprite _checkIcon;
    [SerializeField]
    private UIWidget[] _changeColorWidgets;

    [SerializeField]
    private Color _selectColor = Color.gray;
    [SerializeField]
    private Color _unselectColor = Color.white;
    
    
    /// <summary>
    /// Receives the Data after each toggle. The wrapper calls it directly, so init must supply it
    /// before the icon can be triggered.
    /// </summary>
    private Action<Data> _onSelect;

    public FoundTreasureIcon icon
    {
        get
        {
            return _icon;
        }
    }

    public int height
    {
        get
        {
            return _plate.height;
        }
    }

    public int width
    {
        get
        {
            return _plate.width;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void init(FoundTreasureIcon.Callbacks callbacks, Action<Data> onSelect)
    {
        // コールバックを差し替える
        callbacks.onTrigger = createCheckIconCB(callbacks.onTrigger);

        // アイコン設定
        _icon.init(callbacks);

        _onSelect = onSelect;
    }

    protected override void Start()
    {
        base.Start();
        Sys.assert(_checkPlayer != null, "checkPlayer is null.");
        Sys.assert(_icon != null, "icon is null.");
        Sys.assert(_plate != null, "plate is null.");
        Sys.assert(_checkIcon != null, "chack icon is null.");
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected override void updateView()
    {
        // When data is null the icon is cleared, and changeSelect is skipped because it reads
        // data.isDisposalBySale.
        _icon.set((data == null ) ? null : data.foundTreasure, null);
        if (data != null)
        {
            changeSelect();
        }
    }

    /// <summary>
    /// リストで選択されているかどうかをチェックする
    /// </summary>
    /// <returns></returns>
    private Predicate<FoundTreasureIcon> createCheckIconCB(Predicate<FoundTreasureIcon> callback)
    {
        // 引数があるかチェック
        if (callback == null)
        {
            // No wrapper is made for a missing callback, so onTrigger stays null.
            return null;
        }

        return (icon) =>
        {
            // null判定
            if (data == null)
            {
                // With no data bound, the trigger changes nothing and reports false.
                return false;
            }

            // 選択切り替え
            data.isDisposalBySale = !data.isDisposalBySale;
            // The owner is told after the flip, so _onSelect sees the new value.
            _onSelect(data);
            changeSelect();

            // コールバック呼び出し
            if (callback != null)
            {
                return callback(icon);
            }

            return false;
        };
    }

    /// <summary>
    /// 選択切り替えを行う
    /// </summary>
    private void changeSelect()
    {
        // For example, a prize marked for sale gets _selectColor (gray by default) on every listed
        // widget, and an unmarked one gets _unselectColor (white).
        var keyColor = data.isDisposalBySale ? _selectColor : _unselectColor;
        
        foreach (UIWidget widget in _changeColorWidgets)
        {
            if (widget == null)
            {
                // Unset entries in the array are skipped.
                continue;
            }
            
            widget.color = keyColor;
            // The same colour also goes to the UIButton on the widget's GameObject, through
            // UIButtonUtils.
            UIButtonUtils.setAllColor(widget.GetComponent<UIButton>(), keyColor);
        }
        
        // アニメーション
        if (data.isDisposalBySale)
        {
            // Start tweeners play when the prize is marked and end tweeners play when it is
            // unmarked. Every redraw replays the animation for the current state.
            _checkPlayer.playStartTweenerList();
        }
        else
        {
            _checkPlayer.playEndTweenerList();
        }
    }
}
