/*
 * Scroll list cell for one gift. updateView builds a Treasure from the gift type and passes its
 * item to a TreasureIcon instantiated in Awake. It also fills in the name, category, time, unread
 * mark and received state. Update refreshes the time text each frame and watches data.received.
 * When that changes after the cell was drawn, changePaidStatusView swaps the sprites and button
 * label, and the received tween plays. init must be called before onClick, because onClick invokes
 * the stored callback with the current gift.
 */
using System;
using UnityEngine;

public class GiftBoxCell : AbstractScrollObject<Gift>
{
    [SerializeField]
    private Transform _iconParent; //!< アイコンのペアレント

    [SerializeField]
    private TreasureIcon _iconPrefab; //!< アイコンのプレハブ

    [SerializeField]
    private UILabel _itemLabel; //!< 報酬ラベル

    [SerializeField]
    private UILabel _categoryLabel; //!< カテゴリラベル

    [SerializeField]
    private UILabel _timeLabel; //!< 付与時間

    [SerializeField]
    private UIWidget _newWidget; //!< 未読

    [SerializeField]
    private TweenersPlayer _newPlayer; //!< 未読

    [SerializeField]
    private UIWidget _paidWidget; //!< 受取済み

    [SerializeField]
    private TweenersPlayer _paidPlayer; //!< 受取済み

    [SerializeField]
    private UISprite _frameSprite; //!< カードの枠

    [SerializeField]
    private UISprite _buttonSprite; //!< ボタンのバックグラウンド

    [SerializeField]
    private UILabel _buttonLabel; //!< ボタンのラベル

    [SerializeField]
    private SpriteChanger[] _unreceiveds; //!< 未受取状態の際の置き換え

    [SerializeField]
    private SpriteChanger[] _receiveds; //!< 受取済み状態の際の置き換え

    private TreasureIcon _icon;

    private Action<Gift> _onClick; //!< ボタンクリック時のコールバック

    /// <summary>
    /// Last received state applied by changePaidStatusView; Update compares it with the gift to
    /// detect a change.
    /// </summary>
    private bool _isPaid; //!< 受取済みかどうか



    // 初期化処理
    public void init(Action<Gift> onClick)
    {
        _onClick = onClick;
    }

    public void onClick()
    {
        _onClick(data);
    }



    void Awake()
    {
        Sys.assert(_iconParent != null, "iconParent is null.");
        Sys.assert(_iconPrefab != null, "iconPrefab is null.");

        // Created once per cell and reused for every gift the cell shows.
        GameObject obj = Instantiate(_iconPrefab.gameObject) as GameObject;
        obj.transform.SetParent(_iconParent, false);

        _icon = obj.GetComponent<TreasureIcon>();
        Sys.assert(_icon != null, "icon is null.");
    }

    protected override void Start()
    {
        base.Start();

        Sys.assert(_itemLabel != null, "itemLabel is null.");
        Sys.assert(_categoryLabel != null, "categoryLabel is null.");
        Sys.assert(_timeLabel != null, "timeLabel is null.");
        Sys.assert(_newWidget != null, "newWidget is null.");
        Sys.assert(_newPlayer != null, "newPlayer is null.");
        Sys.assert(_paidWidget != null, "paidWidget is null.");
        Sys.assert(_paidPlayer != null, "paidPlayer is null.");
        Sys.assert(_frameSprite != null, "frameSprite is null.");
        Sys.assert(_buttonSprite != null, "buttonSprite is null.");
        Sys.assert(_buttonLabel != null, "buttonLabel is null.");
        Sys.assert(_dragScrollView != null, "dragScrollView is null.");
    }

    // 更新処理
    void Update()
    {
        if (data != null)
        {
            _timeLabel.text = data.time;
        }

        // 受け取り済み状態のフラグが変わっていたら
        if (data != null && _isPaid != data.received)
        {
            // The tween plays only when the gift has become received and the paid widget was
            // actually switched on by this call.
            bool isChanged = changePaidStatusView();
            if (_isPaid && isChanged)
            {
                // 受け取り済み状態のトゥイーンを再生
                _paidPlayer.playStartTweenerList();
            }
        }
    }

    // 表示内容の更新
    protected override void updateView()
    {
        // ビューが非表示状態なら
        if (!gameObject.activeSelf)
        {
            // 表示状態にする
            gameObject.SetActive(true);
        }

        DataManager dataMng = DataManager.getInstance();
        MasterLocaleDriver localeDriver = dataMng.masterLocale;

        // Only the type, id, rank C and count go into the treasure, so the icon can resolve what
        // to draw.
        Treasure treasure = new Treasure();
        string itemString = string.Empty;

        // トレジャー作成
        switch (data.type)
        {
            case Gift.TYPE.EURO:
                // Euro also builds a count-formatted label. Other types leave itemString empty,
                // and the label falls back to the gift name.
                treasure.setTreasure(Treasure.TYPE.MONEY, 0, Treasure.RANK.C, data.count, 0);
                itemString = UIFormat.replaceCount(localeDriver.get(LocaleDef.WORLD_MAP.GIFT_ITEM_EURO).msg, data.count);
                break;
            case Gift.TYPE.STONE:
                treasure.setTreasure(Treasure.TYPE.STONE, 0, Treasure.RANK.C, data.count, 0);
                break;
            case Gift.TYPE.PRIVILEGE:
                // PRIVILEGE and ITEM both build an ITEM treasure from the content id.
                treasure.setTreasure(Treasure.TYPE.ITEM, data.contentId, Treasure.RANK.C, data.count, 0);
                break;
            case Gift.TYPE.ITEM:
                treasure.setTreasure(Treasure.TYPE.ITEM, data.contentId, Treasure.RANK.C, data.count, 0);
                break;
            case Gift.TYPE.CARD:
                treasure.setTreasure(Treasure.TYPE.CARD, data.contentId, Treasure.RANK.C, data.count, 0);
                break;
            case Gift.TYPE.LOST:
                // Lost gifts map to LOST_SERIES.
                treasure.setTreasure(Treasure.TYPE.LOST_SERIES, data.contentId, Treasure.RANK.C, data.count, 0);
                break;
            default:
                // An unknown type keeps the default treasure, which is still passed to the icon.
                Sys.assert(false, "unknown gift type");
                break;
        }

        // The icon's set switches on the treasure type of the item it receives.
        _icon.set(treasure.item, AbstractTreasureImage.IMAGE_SIZE.SMALL);

        // アイテム名
        _itemLabel.text = string.IsNullOrEmpty(itemString) ? data.name : UIFormat.replaceItemName(itemString, data.name);
        // Adds a count suffix; for example, count 3 appends "×3" to the name. Euro skips it
        // because its count is already in the formatted text, and a count of 1 shows no suffix.
        if (data.type != Gift.TYPE.EURO && data.count > 1)
        {
            _itemLabel.text += ("×" + data.count);
        }

        // 種類
        _categoryLabel.text = data.getMessage();

        // 時間
        _timeLabel.text = data.time;

        // 未読かどうか
        _newWidget.gameObject.SetActive(!data.isRead);
        // The unread tween starts only for unread gifts; otherwise the widget is hidden.
        if (!data.isRead)
        {
            _newPlayer.playWaitTweenerList();
        }

        // 受取済み
        changePaidStatusView();

    }

    // 受取済みの場合の表示状態に変更する
    private bool changePaidStatusView()
    {
        DataManager dataMng = DataManager.getInstance();
        MasterLocaleDriver localeDriver = dataMng.masterLocale;

        _isPaid = data.received;
        GameObject paidObj = _paidWidget.gameObject;
        // Compared against the widget's actual state, so the result is true only when the widget
        // is switched. For example, a cell already drawn as received and refreshed again returns
        // false.
        bool isChanged = paidObj.activeSelf != _isPaid;
        if (isChanged)
        {
            paidObj.SetActive(_isPaid);
        }

        // The sprite changes are applied on every call, not only on a change, so a reused cell
        // shows the sprites of its current state.
        if (_isPaid)
        {
            // 受取済みの場合
            foreach (SpriteChanger receivedSprite in _receiveds)
            {
                // Null entries in the serialized arrays are skipped.
                if (receivedSprite == null)
                {
                    continue;
                }
                receivedSprite.change();
            }

            _buttonLabel.text = localeDriver.get(LocaleDef.WORLD_MAP.GIFT_BUTTON).msg;
        }
        else
        {
            // 未受取の場合
            foreach (SpriteChanger unreceviedSprite in _unreceiveds)
            {
                if (unreceviedSprite == null)
                {
                    continue;
                }
                unreceviedSprite.change();
            }

            _buttonLabel.text = localeDriver.get(LocaleDef.WORLD_MAP.GIFT_RECEIVE_BUTTON).msg;
        }

        return isChanged;
    }
}
