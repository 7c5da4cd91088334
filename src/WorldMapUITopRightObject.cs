/*
 * Drives the world map's top-right UI: the scale, gift, notice and clan search buttons, plus NEW
 * badges for gifts and notices. init stores the WorldMapUI and starts the entry tweens, and each
 * button forwards to the matching WorldMapUI method, whose result clickIconButtonProc judges. The
 * badge setters count unreceived gifts and unread news from DataManager and hand the count to a
 * NewNotificationIcon. That icon shows its badge only for a positive count. Serialized
 * WorldMapUITopRightObjectParam data repositions the object through setParam.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMapUITopRightObject : AbstractWorldMapUIObject
{
    [SerializeField]
    private NewNotificationIcon _giftNewNotification;

    [SerializeField]
    private NewNotificationIcon _infoNewNotification;

    [SerializeField]
    private List<TweenersPlayer> _startTps = new List<TweenersPlayer>();

    [SerializeField]
    private UnityEngine.GameObject[] _uiObjs;

    //----------------------------------

    // 上UIヘッダー.
    private WorldMapUI _ui;

    //-- プロパティ

    /// <summary>
    /// 初期化.
    /// </summary>
    public void init(WorldMapUI ui)
    {
        _ui = ui;
        // Each listed tweener player starts its start tweens when init runs; an empty list plays
        // nothing.
        foreach (var tp in _startTps)
        {
            tp.playStartTweenerList();
        }
    }

    /// <summary>
    /// クリックイベント : スケールボタン.
    /// </summary>
    public void onClickScale()
    {
        // No success callback is given, so WorldMapUI alone performs the scale change.
        UIInteractionUtils.clickIconButtonProc(() => { return _ui.onClickScale(); },

        successCB: null,

        successSE: SoundDef.SE_COMMON.OPEN,
        failSE: SoundDef.SE_COMMON.DECIDE,
        disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    /// <summary>
    /// クリックイベント : ギフトボタン.
    /// </summary>
    public void onClickGiftBox()
    {
        UIInteractionUtils.clickIconButtonProc(() => { return _ui.onClickGiftBox(); },

        successCB: null,

        successSE: SoundDef.SE_COMMON.OPEN,
        failSE: SoundDef.SE_COMMON.DECIDE,
        disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    /// <summary>
    /// クリックイベント : お知らせボタン.
    /// </summary>
    public void onClickNotice()
    {
        UIInteractionUtils.clickIconButtonProc(() => { return _ui.onClickNotice(); },

        successCB: null,

        successSE: SoundDef.SE_COMMON.OPEN,
        failSE: SoundDef.SE_COMMON.DECIDE,
        disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    /// <summary>
    /// クリックイベント : クラン検索ボタン.
    /// </summary>
    public void onClickInputClanId()
    {
        UIInteractionUtils.clickIconButtonProc(() => { return _ui.onClickInputClanId(); },
                                              successCB: null,
                                              successSE: SoundDef.SE_COMMON.OPEN,
                                              failSE: SoundDef.SE_COMMON.DECIDE,
                                              disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    /// <summary>
    /// ギフトボックスアイコンの更新.
    /// </summary>
    public void setGiftNewNotification()
    {
        // A missing badge makes this a no-op instead of throwing.
        if (_giftNewNotification == null)
        {
            return;
        }

        int newGiftCount = 0;

        List<Gift> gifts = SingletonBase<DataManager>.getInstance().player.getMine().getGifts();
        // Only unreceived gifts are counted; for example, 5 gifts with 2 received give a count of
        // 3.
        gifts.ForEach((Gift gift) =>
        {
            if (gift.received)
            {
                return;
            }

            newGiftCount++;
        });

        _giftNewNotification.setNewNotification(newGiftCount);
    }

    /// <summary>
    /// お知らせボタンの更新.
    /// </summary>
    public void setNoticeNewNotification()
    {
        // お知らせボタンのNEWマーク表示.
        if (_infoNewNotification == null)
        {
            return;
        }

        // Every stored news item is visited and the read ones are skipped, so 4 items with 1 read
        // give 3.
        int newNoticeCount = 0;

        // お知らせ確認.
        foreach (var news in SingletonBase<DataManager>.getInstance().news.getAll().Values)
        {
            if (news.isRead)
            {
                continue;
            }

            newNoticeCount++;
        }

        _infoNewNotification.setNewNotification(newNoticeCount);
    }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        // Only a WorldMapUITopRightObjectParam moves the object; null or any other type is
        // ignored.
        WorldMapUITopRightObjectParam param = prefabParam as WorldMapUITopRightObjectParam;
        if (param == null)
        {
            return;
        }

        transform.localPosition = param.localPosition;
    }

    /// <summary>
    /// UIの表示のon/off.
    /// </summary>
    public void setUiDisp(bool enabled)
    {
        // _uiObjs must be non-null; an empty array changes nothing.
        foreach (var obj in _uiObjs)
        {
            obj.SetActive(enabled);
        }
    }

    /// <summary>
    /// 開始関数.
    /// </summary>
    protected override void Start ()
    {
        // Both badges are asserted at start, while the setters still return early on null by
        // themselves.
        Sys.assert(_giftNewNotification != null, "giftNewNotification is null.");
        Sys.assert(_infoNewNotification != null, "infoNewNotification is null.");
    }

	void Destroy ()
    {
        end();
    }

    //-- ローカルクラス定義.
    /// <summary>
    /// New表示アイコンを配置したもの.
    /// </summary>
    [System.Serializable]
    class NewNotificationIcon
    {
        [SerializeField]
        private UnityEngine.GameObject _newObj;

        [SerializeField]
        private UILabel _newCount;

        /// <summary>
        /// New表示のセット.
        /// </summary>
        public void setNewNotification(int newCount)
        {
            // A zero count hides the badge object, but the label text is still set, for example to
            // 0.
            _newObj.SetActive(newCount > 0);
            _newCount.text = newCount.ToString();
        }
    }
}

/// <summary>
/// Adds nothing of its own; setParam reads only the localPosition it inherits from
/// AbstractPrefabParam.
/// </summary>
public class WorldMapUITopRightObjectParam : AbstractPrefabParam
{

}
