/*
 * Shows a dialog that describes one map icon at a time, taken from a linked list of entries, with
 * left and right buttons that step through the list and wrap around at either end. updateInfo
 * hides every optional part of the layout and then dispatches on the entry kind, and for dungeon
 * points on the icon type, to a method that fills in the title, one header layout, an icon and the
 * detail text from localized strings. Text that changes over time is produced by small nested task
 * objects that rewrite the detail label through a delegate. Each task runs once straight away and
 * stays in the task system only while it reports CONTINUE. Update drives the task system and then
 * the task queue, and the queue repeats the scroll view reset after each layout change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IconInfoDialog : AbstractDialog<IconInfoDialogParam> {
    /// <summary>
    /// Maps the dungeon point icon types handled by updateDungeonPointEventNormalInfo, plus
    /// STEP_EXIT, to their detail text ids. getLocale asserts and returns an empty string for any
    /// icon type that has no entry here.
    /// </summary>
    private static readonly Hashtable DUNGEON_POINT_DETAILS = new Hashtable() {
        { CockpitIconDungeonPoint.ICON_TYPE.MONOLITH,				  LocaleDef.DUNGEON.ICON_INFO_DETAIL_MONOLITH },
        { CockpitIconDungeonPoint.ICON_TYPE.SEACH,					  LocaleDef.DUNGEON.ICON_INFO_DETAIL_SEARCH },
        { CockpitIconDungeonPoint.ICON_TYPE.GRAVEPOST,				  LocaleDef.DUNGEON.ICON_INFO_DETAIL_GRAVEPOST },
        { CockpitIconDungeonPoint.ICON_TYPE.ESCAPE_MODE_ONLY_EXIT,	LocaleDef.DUNGEON.ICON_INFO_DETAIL_ESCAPE_MODE_ONLY_EXIT },
        { CockpitIconDungeonPoint.ICON_TYPE.STEP_EXIT,				  LocaleDef.DUNGEON.ICON_INFO_DETAIL_STEP_EXIT },
    };
    /// <summary>
    /// Maps treasure box types to their display name ids. LOCKED, LOCKED_LV_2 and LOCKED_LV_3 all
    /// resolve to the same locked name, so the header cannot tell the lock levels apart.
    /// </summary>
    private static readonly Hashtable TREASURE_BOX_NAMES = new Hashtable() {
        { MasterTreasureBox.TYPE.NORMAL,        LocaleDef.TREASURE_BOX.NAME_NORMAL },
        { MasterTreasureBox.TYPE.SILVER,        LocaleDef.TREASURE_BOX.NAME_SILVER },
        { MasterTreasureBox.TYPE.GOLD,          LocaleDef.TREASURE_BOX.NAME_GOLD },
        { MasterTreasureBox.TYPE.PLATINUM,      LocaleDef.TREASURE_BOX.NAME_PLATINUM },
        { MasterTreasureBox.TYPE.LOCKED,        LocaleDef.TREASURE_BOX.NAME_LOCKED },
        { MasterTreasureBox.TYPE.TIME_LIMIT,    LocaleDef.TREASURE_BOX.NAME_TIME_LIMIT },
        { MasterTreasureBox.TYPE.ORDER_ARRIVAL, LocaleDef.TREASURE_BOX.NAME_ORDER_ARRIVAL },
        { MasterTreasureBox.TYPE.LOST,          LocaleDef.TREASURE_BOX.NAME_LOST },
        { MasterTreasureBox.TYPE.LOCKED_LV_2,   LocaleDef.TREASURE_BOX.NAME_LOCKED },
        { MasterTreasureBox.TYPE.LOCKED_LV_3,   LocaleDef.TREASURE_BOX.NAME_LOCKED },
    };
    /// <summary>
    /// Detail text ids for each treasure box type, keyed the same way as TREASURE_BOX_NAMES. The
    /// three locked levels share one text. The resolved template gets the remaining time label as
    /// its {0} argument in addTreasureBoxDetails.
    /// </summary>
    private static readonly Hashtable TREASURE_BOX_DETAILS = new Hashtable() {
        { MasterTreasureBox.TYPE.NORMAL,			LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_NORMAL },
        { MasterTreasureBox.TYPE.SILVER,			LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_SILVER },
        { MasterTreasureBox.TYPE.GOLD,				  LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_GOLD },
        { MasterTreasureBox.TYPE.PLATINUM,			LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_PLATINUM },
        { MasterTreasureBox.TYPE.LOCKED,			  LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_LOCKED },
        { MasterTreasureBox.TYPE.TIME_LIMIT,		LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_TIME_LIMIT },
        { MasterTreasureBox.TYPE.ORDER_ARRIVAL,	LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_ORDER_ARRIVAL },
        { MasterTreasureBox.TYPE.LOST,			  	LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_LOST },
        { MasterTreasureBox.TYPE.LOCKED_LV_2,		LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_LOCKED },
        { MasterTreasureBox.TYPE.LOCKED_LV_3,		LocaleDef.DUNGEON.ICON_INFO_DETAIL_TREASURE_BOX_LOCKED },
    };
    /// <summary>
    /// Headers for the link icons that updateDungeonLinkNormalInfo handles. STEP_SEAL is left out
    /// because it is routed to updateDungeonLinkConditionalInfo, which builds its header from fixed
    /// ids instead.
    /// </summary>
    private static readonly Hashtable DUNGEON_LINK_HEADERS = new Hashtable() {
        { CockpitIconDungeonPoint.ICON_TYPE.STEP,					  LocaleDef.DUNGEON.ICON_INFO_HEADER_STEP },
        { CockpitIconDungeonPoint.ICON_TYPE.GOAL,					  LocaleDef.DUNGEON.ICON_INFO_HEADER_GOAL },
        { CockpitIconDungeonPoint.ICON_TYPE.STEP_ESCAPE_MODE,	LocaleDef.DUNGEON.ICON_INFO_HEADER_STEP_ESCAPE_MODE },
    };
    /// <summary>
    /// Detail text ids for the same three link icon types as DUNGEON_LINK_HEADERS; the two tables
    /// must keep the same keys.
    /// </summary>
    private static readonly Hashtable DUNGEON_LINK_DETAILS = new Hashtable() {
        { CockpitIconDungeonPoint.ICON_TYPE.STEP,					  LocaleDef.DUNGEON.ICON_INFO_DETAIL_STEP },
        { CockpitIconDungeonPoint.ICON_TYPE.GOAL,					  LocaleDef.DUNGEON.ICON_INFO_DETAIL_GOAL },
        { CockpitIconDungeonPoint.ICON_TYPE.STEP_ESCAPE_MODE,	LocaleDef.DUNGEON.ICON_INFO_DETAIL_STEP_ESCAPE_MODE },
    };
    /// <summary>
    /// Detail text ids for each request a real player can send, used by updateReuestInfo. It has
    /// fourteen entries; a request missing from it trips the assert in getLocale and shows an empty
    /// detail.
    /// </summary>
    private static readonly Hashtable REQUEST_DETAILS = new Hashtable() {
        { DungeonPlay.REQUEST.MISSION_PROGRESS,	LocaleDef.DUNGEON.REQUEST_DETAIL_MISSION_PROGRESS },
        { DungeonPlay.REQUEST.ELIMINATOR_VIGILANCE,	LocaleDef.DUNGEON.REQUEST_DETAIL_ELIMINATOR_VIGILANCE },
        { DungeonPlay.REQUEST.MASS_OPEN,		LocaleDef.DUNGEON.REQUEST_DETAIL_MASS_OPEN },
        { DungeonPlay.REQUEST.TREASURE_BOX_POS,	LocaleDef.DUNGEON.REQUEST_DETAIL_TREASURE_BOX_POS },
        { DungeonPlay.REQUEST.TRAP_POS,			LocaleDef.DUNGEON.REQUEST_DETAIL_TRAP_POS },
        { DungeonPlay.REQUEST.ENEMY_POS,		LocaleDef.DUNGEON.REQUEST_DETAIL_ENEMY_POS },
        { DungeonPlay.REQUEST.TRAP_RELEASE,		LocaleDef.DUNGEON.REQUEST_DETAIL_TRAP_RELEASE },
        { DungeonPlay.REQUEST.ENEMY_DISTURBED,	LocaleDef.DUNGEON.REQUEST_DETAIL_ENEMY_DISTURBED },
        { DungeonPlay.REQUEST.DYING,			LocaleDef.DUNGEON.REQUEST_DETAIL_DYING },
        { DungeonPlay.REQUEST.HP,				  LocaleDef.DUNGEON.REQUEST_DETAIL_HP },
        { DungeonPlay.REQUEST.LUCK,				LocaleDef.DUNGEON.REQUEST_DETAIL_LUCK },
        { DungeonPlay.REQUEST.ACT,				LocaleDef.DUNGEON.REQUEST_DETAIL_ACT },
        { DungeonPlay.REQUEST.SEAL,				LocaleDef.DUNGEON.REQUEST_DETAIL_SEAL },
        { DungeonPlay.REQUEST.ATTR,				LocaleDef.DUNGEON.REQUEST_DETAIL_ATTR },
    };
    /// <summary>
    /// Maps the five lock level icon types to the lock type name that updateDungeonPointLockInfo
    /// substitutes into both its header and its detail template.
    /// </summary>
    private static readonly Hashtable LOCK_TYPE_NAMES = new Hashtable() {
        { CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_1, LocaleDef.DUNGEON.LOCK_TYPE_LV_1 },
        { CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_2, LocaleDef.DUNGEON.LOCK_TYPE_LV_2 },
        { CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_3, LocaleDef.DUNGEON.LOCK_TYPE_LV_3 },
        { CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_4, LocaleDef.DUNGEON.LOCK_TYPE_LV_4 },
        { CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_5, LocaleDef.DUNGEON.LOCK_TYPE_LV_5 },
    };
    [SerializeField]
    private UILabel _title = null;
    [SerializeField]
    private UIScrollView _scrollView = null;
    [SerializeField]
    private UIWidget _scrollArea = null;
    [SerializeField]
    private UILabel _detail = null;
    [SerializeField]
    private UIButtonCustom _buttonLeft = null;
    [SerializeField]
    private UIButtonCustom _buttonRight = null;
    [SerializeField]
    private CockpitIconDungeonPointCell _iconDungeonPoint = null;
    [SerializeField]
    private CockpitIconEliminatorCell _iconEliminator = null;
    [SerializeField]
    private UITexture _textureRealPC = null;
    [SerializeField]
    private CockpitIconRequestCell _iconRequestEnemy = null;
    [SerializeField]
    private CockpitIconRequestCell _iconRequestMap = null;
    [SerializeField]
    private CockpitIconRequestCell _iconRequestBad = null;
    [SerializeField]
    private ConditionDialogSmallCatIcon _iconCondition = null;
    [SerializeField]
    private UILabel _headerNormal = null;
    [SerializeField]
    private UILabel _headerBig = null;
    [SerializeField]
    private UILabel _headerBigUpperMain = null;
    [SerializeField]
    private UILabel _headerBigUpperSub = null;
    [SerializeField]
    private UILabel _headerBigLowerMain = null;
    [SerializeField]
    private UILabel _headerBigLowerSub = null;
    [SerializeField]
    private UILabel _headerSubIconMain = null;
    [SerializeField]
    private UILabel _headerSubIconSub = null;
    /// <summary>
    /// Seconds between repeated icon refreshes in updateWaitAnim. Set in the inspector; at 0 the
    /// icon refresh runs on every frame.
    /// </summary>
    [SerializeField]
    private float _waitAnimDuration = 0.0f;

    /// <summary>
    /// Node of the entry on screen. Its List property gives the whole entry list, which the arrow
    /// handlers use both to wrap around and to count entries.
    /// </summary>
    private LinkedListNode<IIconInfo> _current = null;
    /// <summary>
    /// Time gathered toward _waitAnimDuration. updateInfo sets it back to zero so a new entry
    /// starts a full interval.
    /// </summary>
    private float _animCnt = 0.0f;

    /// <summary>
    /// Runs one-shot work from Update; updateInfo uses it to reset the scroll view again on a later
    /// frame.
    /// </summary>
    private TaskQueue _taskQueue = new TaskQueue(null, null);
    /// <summary>
    /// Holds the per-frame tasks of the entry on screen: the icon refresh and the detail task, if
    /// it returned CONTINUE on its first run.
    /// </summary>
    private TaskSystem _taskSystem = new TaskSystem(null, null);

    /// <summary>
    /// Steps to the previous entry, wrapping to the last one. With three entries and the first one
    /// shown, Previous is null, so the third is chosen. The guard lambda blocks the action once the
    /// dialog is closed or when there is only one entry.
    /// </summary>
    public void onClickLeft() {
        UIInteractionUtils.clickIconButtonProc(
            () => { return !closed && _current.List.Count > 1; },
            () => {
                LinkedList<IIconInfo> list = _current.List;
                _current = _current.Previous;
                if (_current == null) { _current = list.Last; }
                updateInfo();
            },
            null, SoundDef.SE_COMMON.WINDOW_CLOSE,
            SoundDef.SE_COMMON.IVLIS_CANCEL, SoundDef.SE_COMMON.IVLIS_CANCEL
        );
    }

    /// <summary>
    /// Mirror of onClickLeft: steps to the next entry and wraps from the last entry back to the
    /// first.
    /// </summary>
    public void onClickRight() {
        UIInteractionUtils.clickIconButtonProc(
            () => { return !closed && _current.List.Count > 1; },
            () => {
                LinkedList<IIconInfo> list = _current.List;
                _current = _current.Next;
                if (_current == null) { _current = list.First; }
                updateInfo();
            },
            null, SoundDef.SE_COMMON.WINDOW_CLOSE,
            SoundDef.SE_COMMON.IVLIS_CANCEL, SoundDef.SE_COMMON.IVLIS_CANCEL
        );
    }

    /// <summary>
    /// Resolves a table entry to its localized message. The key is boxed into the Hashtable lookup,
    /// and a boxed enum only equals a key of the same enum type and value, so each table must be
    /// queried with its own key type. A missing key asserts and, if execution goes on, gives an
    /// empty string. The stored value is read as an int and passed through LocaleDef.getValue
    /// before lookup.
    /// </summary>
    private static string getLocale<T>(MasterLocaleDriver ml, Hashtable table, T key) {
        Sys.assert(table.ContainsKey(key), "unknown key.    table:" + table + " key:" + key);
        if (!table.ContainsKey(key)) {
            return string.Empty;
        }

        return ml.get(LocaleDef.getValue((int) table[key])).msg;
    }

    private static string getDungeonPointDetail(MasterLocaleDriver ml, CockpitIconDungeonPoint.ICON_TYPE iconType) {
        return getLocale(ml, DUNGEON_POINT_DETAILS, iconType);
    }

    private static string getTreasureBoxName(MasterLocaleDriver ml, MasterTreasureBox.TYPE type) {
        return getLocale(ml, TREASURE_BOX_NAMES, type);
    }

    private static string getTreasureBoxDetail(MasterLocaleDriver ml, MasterTreasureBox.TYPE type) {
        return getLocale(ml, TREASURE_BOX_DETAILS, type);
    }

    private static string getDungeonLinkHeader(MasterLocaleDriver ml, CockpitIconDungeonPoint.ICON_TYPE iconType) {
        return getLocale(ml, DUNGEON_LINK_HEADERS, iconType);
    }

    private static string getDungeonLinkDetail(MasterLocaleDriver ml, CockpitIconDungeonPoint.ICON_TYPE iconType) {
        return getLocale(ml, DUNGEON_LINK_DETAILS, iconType);
    }

    private static string getRequestDetail(MasterLocaleDriver ml, DungeonPlay.REQUEST request) {
        return getLocale(ml, REQUEST_DETAILS, request);
    }

    private static string getLockTypeName(MasterLocaleDriver ml, CockpitIconDungeonPoint.ICON_TYPE iconType) {
        return getLocale(ml, LOCK_TYPE_NAMES, iconType);
    }

    #region AbstractDialog

    /// <summary>
    /// Checks every serialized reference, clears the reply avatar texture, and sets up the three
    /// request cells with a no-op action so they act only as display icons. It then fills in the
    /// first entry through init, and the coroutine ends without waiting a frame.
    /// </summary>
    protected override IEnumerator initDialog() {
        Sys.assert(_title != null, "title is null.");
        Sys.assert(_scrollView != null, "scrollView is null.");
        Sys.assert(_scrollArea != null, "scrollArea is null.");
        Sys.assert(_detail != null, "detail is null.");
        Sys.assert(_buttonLeft != null, "buttonLeft is null.");
        Sys.assert(_buttonRight != null, "buttonRight is null.");
        Sys.assert(_iconDungeonPoint != null, "iconDungeonPoint is null.");
        Sys.assert(_iconEliminator != null, "iconEliminator is null.");
        Sys.assert(_textureRealPC != null, "textureRealPC is null.");
        Sys.assert(_iconRequestEnemy != null, "iconRequestEnemy is null.");
        Sys.assert(_iconRequestMap != null, "iconRequestMap is null.");
        Sys.assert(_iconRequestBad != null, "iconRequestBad is null.");
        Sys.assert(_iconCondition != null, "iconCondition is null.");
        Sys.assert(_headerNormal != null, "headerNormal is null.");
        Sys.assert(_headerBig != null, "headerBig is null.");
        Sys.assert(_headerBigUpperMain != null, "headerBigUpperMain is null.");
        Sys.assert(_headerBigUpperSub != null, "headerBigUpperSub is null.");
        Sys.assert(_headerBigLowerMain != null, "headerBigLowerMain is null.");
        Sys.assert(_headerBigLowerSub != null, "headerBigLowerSub is null.");
        Sys.assert(_headerSubIconMain != null, "headerSubIconMain is null.");
        Sys.assert(_headerSubIconSub != null, "headerSubIconSub is null.");
        _textureRealPC.mainTexture = null;
        Action dummy = () => { };
        _iconRequestEnemy.init(dummy, null);
        _iconRequestMap.init(dummy, null);
        _iconRequestBad.init(dummy, null);
        init();
        yield break;
    }

    #endregion// AbstractDialog

    #region MonoBehaviour

    /// <summary>
    /// Advances the per-frame detail tasks first, then the queued one-shot work, once per frame.
    /// </summary>
    private void Update() {
        _taskSystem.update();
        _taskQueue.update();
    }

    #endregion// MonoBehaviour

    /// <summary>
    /// Shows the entry that the caller chose in param.current. The arrow buttons are hidden when
    /// param.count is 0 or 1. The click handlers also check the list size on their own, so they
    /// refuse to move even if the buttons were left shown.
    /// </summary>
    private void init() {
        _current = param.current;
        updateInfo();

        if (param.count <= 1) {
            _buttonLeft.gameObject.SetActive(false);
            _buttonRight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// These header setters each write one label layout. updateInfo deactivates every header label
    /// first, so the layout on screen is whichever one the chosen update method writes.
    /// </summary>
    private void setHeaderNormal(string text) {
        setLabel(_headerNormal, text);
    }

    private void setHeaderBig(string text) {
        setLabel(_headerBig, text);
    }

    private void setHeaderBigUpper(string mainText, string subText) {
        setLabel(_headerBigUpperMain, mainText);
        setLabel(_headerBigUpperSub, subText);
    }

    private void setHeaderBigLower(string mainText, string subText) {
        setLabel(_headerBigLowerMain, mainText);
        setLabel(_headerBigLowerSub, subText);
    }

    private void setHeaderSubIcon(string mainText, string subText) {
        setLabel(_headerSubIconMain, mainText);
        setLabel(_headerSubIconSub, subText);
    }

    private void setDetail(string text) {
        setLabel(_detail, text);
    }

    /// <summary>
    /// Shows the request cell for the request's category. REQUEST_TYPES gives a boxed value, which
    /// is read as an int and converted to the category enum. For example, a request in the ENEMY
    /// category fills and shows _iconRequestEnemy, while the other two cells stay hidden from
    /// updateInfo.
    /// </summary>
    private void setRequestIconsActive(DungeonPlay.REQUEST request) {
        object type = DungeonPlay.REQUEST_TYPES[request];
        DungeonPlay.REQUEST_TYPE requestType = (DungeonPlay.REQUEST_TYPE) (int) type;
        CockpitIconRequestCell reply = getReuestCell(requestType);
        if (reply == null) {
            return;
        }
        reply.gameObject.SetActive(true);
        reply.setData(new CockpitIconRequestCell.IconData(request, true));
    }

    /// <summary>
    /// Picks one of the three request cells by category. An unknown category asserts and returns
    /// null, and the caller then shows no request cell.
    /// </summary>
    private CockpitIconRequestCell getReuestCell(DungeonPlay.REQUEST_TYPE requestType) {
        switch (requestType) {
        case DungeonPlay.REQUEST_TYPE.ENEMY:
            return _iconRequestEnemy;
        case DungeonPlay.REQUEST_TYPE.MAP:
            return _iconRequestMap;
        case DungeonPlay.REQUEST_TYPE.DEBUFF:
            return _iconRequestBad;
        default:
            Sys.assert(false, "Unknown type: " + requestType);
            return null;
        }
    }

    #region UpdateInfo

    /// <summary>
    /// Rebuilds the whole dialog for _current. forceEnd runs on both task holders before this entry
    /// adds its own tasks. All optional parts are hidden and the detail is emptied, so a layout
    /// used by the previous entry cannot stay visible. The dispatch on the entry kind follows.
    /// </summary>
    private void updateInfo() {
        _taskSystem.forceEnd();
        _taskQueue.forceEnd();
        _animCnt = 0.0f;
        //非表示
        _iconDungeonPoint.gameObject.SetActive(false);
        _iconEliminator.gameObject.SetActive(false);
        _textureRealPC.gameObject.SetActive(false);
        _iconRequestEnemy.gameObject.SetActive(false);
        _iconRequestMap.gameObject.SetActive(false);
        _iconRequestBad.gameObject.SetActive(false);
        _iconCondition.gameObject.SetActive(false);
        _headerNormal.gameObject.SetActive(false);
        _headerBig.gameObject.SetActive(false);
        _headerBigUpperMain.gameObject.SetActive(false);
        _headerBigUpperSub.gameObject.SetActive(false);
        _headerBigLowerMain.gameObject.SetActive(false);
        _headerBigLowerSub.gameObject.SetActive(false);
        _headerSubIconMain.gameObject.SetActive(false);
        _headerSubIconSub.gameObject.SetActive(false);
        setDetail(string.Empty);
        //update
        IIconInfo info = _current.Value;
        switch (info.iconType) {
        case IconType.DUNGEON_POINT:
            updateDungeonPointInfo((DungeonPointIconInfo)info);
            break;
        case IconType.DUNGEON_LINK:
            break;
        case IconType.ELIMINATOR:
            updateEliminatorInfo((EliminatorIconInfo)info);
            break;
        case IconType.REAL_PLAYER:
            updateRealPlayerInfo((RealPlayerIconInfo)info);
            break;
        default:
            Sys.assert(false, "Unknown type: " + info.iconType);
            break;
        }
        // Sizes the scroll area so it reaches from its own top to the bottom of the detail label.
        // For example, an area at y 100 and a detail at y -20 with height 300 give 120 + 300 =
        // 420.
        _scrollArea.height = (int)(_scrollArea.transform.localPosition.y - _detail.transform.localPosition.y) + _detail.height;
        _scrollView.ResetPosition();
        _scrollView.UpdateScrollbars(true);
        //後処理
        _taskQueue.add(new Task( () => {
            _scrollView.ResetPosition();
            _scrollView.UpdateScrollbars(true);
        }, null, null));
    }

    /// <summary>
    /// Shows the point icon and refreshes it every _waitAnimDuration seconds through a task that
    /// always returns CONTINUE, so the refresh lasts until the next updateInfo. It then sends the
    /// icon type to the handler for its group. Icon types that are listed but have no handler, and
    /// unknown ones, only assert, and the dialog keeps just the icon and an empty detail.
    /// </summary>
    private void updateDungeonPointInfo(DungeonPointIconInfo iconInfo) {
        IDungeonPointIconInfo icon = iconInfo.icon;
        CharacterDungeonPoint dungeonPoint = iconInfo.dungeonPoint;
        CockpitIconDungeonPoint.ICON_TYPE type = icon.iconType;
        //アイコン
        _iconDungeonPoint.init(dungeonPoint, null);
        _iconDungeonPoint.set(icon);
        _iconDungeonPoint.gameObject.SetActive(true);
        _taskSystem.add(new Task(null, () => {
            updateWaitAnim(() => { _iconDungeonPoint.set(icon); });
            return TaskSystem.RESULT.CONTINUE;
        }, null));
        //Detail
        switch (type) {
        // The five trap types share one handler; their icon object is expected to be a
        // DungeonEventDebuff.
        case CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP:
        case CockpitIconDungeonPoint.ICON_TYPE.TRAP_LUCK:
        case CockpitIconDungeonPoint.ICON_TYPE.TRAP_ATTR:
        case CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT:
        case CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL:
            updateDungeonPointTrapInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.HEAL_HP:
        case CockpitIconDungeonPoint.ICON_TYPE.HEAL_STATUS:
        case CockpitIconDungeonPoint.ICON_TYPE.HEAL_LUCK:
        case CockpitIconDungeonPoint.ICON_TYPE.HEAL_RELOAD:
        case CockpitIconDungeonPoint.ICON_TYPE.CARE_DEBUF:
        case CockpitIconDungeonPoint.ICON_TYPE.BUFF:
        case CockpitIconDungeonPoint.ICON_TYPE.BUFF_HP:
        case CockpitIconDungeonPoint.ICON_TYPE.BUFF_BONUS:
        case CockpitIconDungeonPoint.ICON_TYPE.BUFF_RATE:
        case CockpitIconDungeonPoint.ICON_TYPE.BUFF_AVOID:
        case CockpitIconDungeonPoint.ICON_TYPE.BUFF_DEFENCE:
            updateDungeonPointGimmickInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.MONOLITH:
        case CockpitIconDungeonPoint.ICON_TYPE.SEACH:
        case CockpitIconDungeonPoint.ICON_TYPE.GRAVEPOST:
        case CockpitIconDungeonPoint.ICON_TYPE.ESCAPE_MODE_ONLY_EXIT:
            updateDungeonPointEventNormalInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.STEP_EXIT:
            updateDungeonPointEventConditionalInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.DECOY:
        case CockpitIconDungeonPoint.ICON_TYPE.LAMP:
        case CockpitIconDungeonPoint.ICON_TYPE.RALLY:
            updateDungeonPointEventTimeLimitInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX:
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_RARE:
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_GOLD:
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_PLATINUM:
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_LOST:
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY:
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY_LV_2:
        case CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY_LV_3:
            updateDungeonPointTreasureBoxInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.ENEMY:
        case CockpitIconDungeonPoint.ICON_TYPE.MEDIUM_BOSS:
            updateDungeonPointEnemyInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.STEP:
        case CockpitIconDungeonPoint.ICON_TYPE.STEP_SEAL:
        case CockpitIconDungeonPoint.ICON_TYPE.STEP_ESCAPE_MODE:
        case CockpitIconDungeonPoint.ICON_TYPE.GOAL:
            updateDungeonLinkInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_1:
        case CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_2:
        case CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_3:
        case CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_4:
        case CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_5:
            updateDungeonPointLockInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.TRAP_DOWN:
        case CockpitIconDungeonPoint.ICON_TYPE.GIMMICK:
        case CockpitIconDungeonPoint.ICON_TYPE.EVENT:
        case CockpitIconDungeonPoint.ICON_TYPE.LOCKED:
        case CockpitIconDungeonPoint.ICON_TYPE.UNLOCKED:
        case CockpitIconDungeonPoint.ICON_TYPE.HP_LOBO:
            Sys.assert(false, "Not Implemented Icon Type: " + type);
            break;
        default:
            Sys.assert(false, "Unknown Icon Type: " + type);
            break;
        }
    }

    /// <summary>
    /// Fills in a trap: a condition icon built from the debuff's condition and values, a header
    /// formatted with the event name and the condition's maximum turns, and the event description.
    /// Remaining time and the occurrence condition come from a task that keeps running while its
    /// helpers ask for updates.
    /// </summary>
    private void updateDungeonPointTrapInfo(DungeonPointIconInfo iconInfo) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        var eve = (DungeonEventDebuff)iconInfo.icon;
        AbstractUnit.CONDITION type = eve.condition;
        uint[] values = eve.values;
        ////トラップ///////////////////////////////
        var condition = new AbstractUnit.ConditionParam(type, values, 0);
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_TRAP).msg;
        var iconData = new ConditionDialogSmallCatIcon.IconData(true, condition);
        _iconCondition.setData(iconData);
        _iconCondition.gameObject.SetActive(true);
        //ヘッダ
        string subIconMainText = string.Format(ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_TRAP).msg, eve.m.name, condition.turnMax.ToString());
        //詳細
        string subIconSubText = eve.m.detailDesc;
        // The effect value goes into the description only for event ids listed in
        // EFF_VALUE_INDEX_TABLE. For DARKNESS, a second placeholder gets the condition's hit rate;
        // other ids keep the master text unchanged.
        var eventId = eve.m.eventId;
        if (DungeonEventDebuff.EFF_VALUE_INDEX_TABLE.ContainsKey(eventId)) {
            subIconSubText = UIFormat.replaceParam(subIconSubText, eve.effValue.ToString());
            if (type == AbstractUnit.CONDITION.DARKNESS) {
                uint hitRate = condition.darknessHitRate;
                subIconSubText = UIFormat.replaceParam2(subIconSubText, hitRate.ToString());
            }
        }
        setHeaderSubIcon(subIconMainText, subIconSubText);
        var task = new UpdateDungeonPointTrapInfoTask(eve, ml, setDetail);
        addInfoDetailTask(task);
    }


    /// <summary>
    /// Fills in a buff, heal or other gimmick. The header shows the master name and a description
    /// with the event's main number substituted. The switch chooses which field holds that number
    /// for each event id. Time limit and condition lines come from a task, as for traps.
    /// </summary>
    private void updateDungeonPointGimmickInfo(DungeonPointIconInfo iconInfo) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        var eve = (AbstractDungeonEvent)iconInfo.icon;
        //ギミック///////////////////////////////
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_GIMMICK).msg;
        string name = eve.m.name;
        string detailDesc = eve.m.detailDesc;
        var eventId = eve.m.eventId;
        uint value = 0;
        switch (eventId) {
        case AbstractMasterDungeonEvent.EVENT_ID.HEAL_AREA:
            value = ((DungeonEventHealArea)eve).healVal;
            detailDesc = UIFormat.replaceParam(detailDesc, value.ToString());
            break;
        case AbstractMasterDungeonEvent.EVENT_ID.LUCK_UP:
            value = ((DungeonEventLuckUpArea)eve).luckUpVal;
            detailDesc = UIFormat.replaceParam(detailDesc, value.ToString());
            break;
        case AbstractMasterDungeonEvent.EVENT_ID.CURE:
            value = ((DungeonEventCure)eve).turn;
            detailDesc = UIFormat.replaceParam(detailDesc, value.ToString());
            break;
        case AbstractMasterDungeonEvent.EVENT_ID.SHORTEN_RELOAD:
            value = ((DungeonEventShortenReload)eve).turn;
            detailDesc = UIFormat.replaceParam(detailDesc, value.ToString());
            break;
        case AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_TURN:
        case AbstractMasterDungeonEvent.EVENT_ID.HEAL_HP_MOVE:
        case AbstractMasterDungeonEvent.EVENT_ID.BONUS_LUCK:
        case AbstractMasterDungeonEvent.EVENT_ID.BONUS_ATTR:
        case AbstractMasterDungeonEvent.EVENT_ID.BONUS_BURST:
        case AbstractMasterDungeonEvent.EVENT_ID.UP_CRITICAL:
        case AbstractMasterDungeonEvent.EVENT_ID.UP_GRANT_DEBUFF:
        case AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_RELOAD:
        case AbstractMasterDungeonEvent.EVENT_ID.AVOIDANCE_DEBUFF:
        case AbstractMasterDungeonEvent.EVENT_ID.ENEMY_BURST:
        case AbstractMasterDungeonEvent.EVENT_ID.DOWN_DAMAGE:
            // For the generic buff ids, the value is read from the event's values array at the
            // index EFF_VALUE_INDEX_TABLE gives for the id. An id missing from the table leaves
            // the description unsubstituted.
            if (DungeonEventBuff.EFF_VALUE_INDEX_TABLE.ContainsKey(eventId)) {
                value = ((DungeonEventBuff)eve).values[(int)DungeonEventBuff.EFF_VALUE_INDEX_TABLE[eventId]];
                detailDesc = UIFormat.replaceParam(detailDesc, value.ToString());
            }
            break;
        // A random buff has no single value; its text is the description of its condition group
        // and replaces the master description entirely.
        case AbstractMasterDungeonEvent.EVENT_ID.BUFF_RANDOM:
            detailDesc = ((DungeonEventBuff)eve).conditionGroup.desc;
            break;
        case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_FIRE:
        case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_ICE:
        case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_THUNDER:
        case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_EARTH:
        case AbstractMasterDungeonEvent.EVENT_ID.WEAK_ATTR_WIND:
            value = ((DungeonEventAttrWeak)eve).turn;
            detailDesc = UIFormat.replaceParam(detailDesc, value.ToString());
            break;
        default:
            Sys.assert(false, "Unexpected eventId: " + eventId);
            break;
        }
        setHeaderBigUpper(name, detailDesc);
        var task = new UpdateDungeonPointGimmickInfoTask(eve, ml, setDetail);
        addInfoDetailTask(task);
    }

    /// <summary>
    /// Fills in events whose text does not change over time. GRAVEPOST gets a fixed header and is
    /// never cast to AbstractDungeonEvent; the other types show their master name. The detail comes
    /// from DUNGEON_POINT_DETAILS, which has an entry for every type routed here.
    /// </summary>
    private void updateDungeonPointEventNormalInfo(DungeonPointIconInfo iconInfo) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        CockpitIconDungeonPoint.ICON_TYPE iconType = iconInfo.icon.iconType;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_EVENT).msg;
        if (iconType == CockpitIconDungeonPoint.ICON_TYPE.GRAVEPOST) {
            setHeaderBig(ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_GRAVEPOST).msg);
        }
        else {
            var eve = (AbstractDungeonEvent)iconInfo.icon;
            setHeaderBig(eve.m.name);
        }
        setDetail(getDungeonPointDetail(ml, iconType));
    }

    /// <summary>
    /// Fills in the STEP_EXIT event: the master name and description as the header, and a task that
    /// shows either that retry is available or the time left until it is.
    /// </summary>
    private void updateDungeonPointEventConditionalInfo(DungeonPointIconInfo iconInfo) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        var eve = (AbstractDungeonEvent)iconInfo.icon;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_EVENT).msg;
        setHeaderBigUpper(eve.m.name, eve.m.detailDesc);
        if (eve.iconType == CockpitIconDungeonPoint.ICON_TYPE.STEP_EXIT) {
            var task = new UpdateDungeonPointEventConditionalInfoTask(eve, ml, setDetail);
            addInfoDetailTask(task);
        }
    }

    /// <summary>
    /// DECOY icons are decoy data rather than dungeon events, so they get fixed header texts and a
    /// decoy countdown task. LAMP and RALLY use their master name and description and a time limit
    /// task.
    /// </summary>
    private void updateDungeonPointEventTimeLimitInfo(DungeonPointIconInfo iconInfo) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_EVENT).msg;
        if (iconInfo.icon.iconType == CockpitIconDungeonPoint.ICON_TYPE.DECOY) {///デコイ
            var eve = (CharacterDungeonFloor.DecoyData)iconInfo.icon;
            string mainText = ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_DECOY).msg;
            string subText = ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_DECOY_SUB).msg;
            setHeaderBigUpper(mainText, subText);
            var task = new UpdateDecoyInfoTask(eve, ml, setDetail);
            addInfoDetailTask(task);
        }
        else {
            var eve = (AbstractDungeonEvent)iconInfo.icon;
            setHeaderBigUpper(eve.m.name, eve.m.detailDesc);
            var task = new UpdateDungeonPointEventLimitInfo(eve, ml, setDetail);
            addInfoDetailTask(task);
        }
    }

    /// <summary>
    /// The treasure box header and detail both depend on the remaining time, so the task builds
    /// both and gets setHeaderBig as a second label setter.
    /// </summary>
    private void updateDungeonPointTreasureBoxInfo(DungeonPointIconInfo iconInfo) {
        DataManager dataManager = DataManager.getInstance();
        MasterLocaleDriver ml = dataManager.masterLocale;
        var eve = (DungeonEventTreasureBox)iconInfo.icon;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_TREASURE_BOX).msg;
        var task = new UpdateDungeonPointTreasureBoxInfo(eve, ml, setDetail, setHeaderBig);
        addInfoDetailTask(task);
    }

    /// <summary>
    /// Fills in an enemy from either a dungeon event enemy or a live enemy unit; any other icon
    /// object fails the cast. The header shows name and level, with a rank text that is normal only
    /// for NORMAL rarity. The detail lists active buffs, debuffs and the number of real players at
    /// the enemy's point, joined by single newlines, or a no-condition line when none of them
    /// applies.
    /// </summary>
    private void updateDungeonPointEnemyInfo(DungeonPointIconInfo iconInfo) {
        IDungeonPointIconInfo icon = iconInfo.icon;
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        Enemy enemy = null;
        if (icon is DungeonEventEnemy) {
            enemy = ((DungeonEventEnemy)icon).enemy;
        }
        else {
            enemy = ((GameMainEnemyUnit)icon).enemy;
        }
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_ENEMY).msg;
        string enemyText = string.Format(ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_ENEMY).msg, enemy.m.name, enemy.level);
        LocaleDef.DUNGEON rankIdx = enemy.m.rarity == MasterEnemy.RARITY.NORMAL ? LocaleDef.DUNGEON.ICON_INFO_ENEMY_RANK_NORMAL : LocaleDef.DUNGEON.ICON_INFO_ENEMY_RANK_RARE;
        string rankText = ml.get(rankIdx).msg;
        setHeaderBigLower(enemyText, rankText);
        // The first line is always the condition heading; flag records whether any condition line
        // follows it.
        List<string> details = new List<string>();
        details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION).msg);
        bool flag = false;
        List<AbstractUnit.ConditionParam> buffList = enemy.getBuffConditionParams();
        if (buffList.Count > 0) {
            foreach (AbstractUnit.ConditionParam conditionParam in buffList) {
                uint critical = 0;
                string restTurn = conditionParam.restTurn.ToString();
                switch (conditionParam.type) {
                case AbstractUnit.CONDITION.UP_CRITICAL:
                    critical = conditionParam.upCriticalRate;
                    string detail = ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_UP_CRITICAL).msg;
                    detail = UIFormat.replaceParam(detail, critical.ToString());
                    detail = UIFormat.replaceTurn(detail, restTurn);
                    details.Add(detail);
                    break;
                default:
                    Sys.assert(false, "Unexpected type: " + conditionParam.type);
                    break;
                }
            }
            flag = true;
        }
        List<AbstractUnit.ConditionParam> debuffList = enemy.getDebuffConditionParams(null);
        // Set by a FAINT debuff; when true, the line with the count of real players at the enemy's
        // point is left out.
        bool weekAndNoCondition = false;
        if (debuffList.Count > 0) {
            foreach (AbstractUnit.ConditionParam conditionParam in debuffList) {
                uint weekSubHp = 0;
                string restTurn = conditionParam.restTurn.ToString();
                switch (conditionParam.type) {
                case AbstractUnit.CONDITION.WEAK:
                    weekSubHp = conditionParam.weakSubHpMaxVal;
                    string detail = ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_WEAK).msg;
                    detail = UIFormat.replaceParam(detail, weekSubHp.ToString());
                    detail = UIFormat.replaceTurn(detail, restTurn);
                    details.Add(detail);
                    break;
                case AbstractUnit.CONDITION.FAINT:
                    string faintDetail = ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_FAINT).msg;
                    faintDetail = UIFormat.replaceTurn(faintDetail, restTurn);
                    details.Add(faintDetail);
                        weekAndNoCondition = true;
                    break;
                default:
                    Sys.assert(false, "Unexpected type: " + conditionParam.type);
                    break;
                }
            }
            flag = true;
        }
        //酔拳情報
        if (!weekAndNoCondition) {
            // Counts units of type REAL at the enemy's point. For example, a count of 2 adds the
            // real player line formatted with "2" and marks flag; a count of 0 adds nothing.
            int drunkRaged = param.scene.unitCtrl.getUnits(GameMainUnit.TYPE.REAL, enemy.pointId).Count;
            if (drunkRaged > 0) {
                details.Add(string.Format(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_REAL_PLAYER).msg, drunkRaged.ToString()));
                flag = true;
            }
        }
        if (!flag) {
            details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_NONE).msg);
        }
        //Detail
        setDetail(string.Join("\n", details.ToArray()));
    }

    /// <summary>
    /// Shows the link icon again with this entry's point and sends STEP, STEP_ESCAPE_MODE and GOAL
    /// to the table-driven handler and STEP_SEAL to the requirement list. Other icon types fall
    /// through the switch and keep only the icon.
    /// </summary>
    private void updateDungeonLinkInfo(DungeonPointIconInfo iconInfo) {
        IDungeonPointIconInfo icon = iconInfo.icon;
        CharacterDungeonPoint dungeonPoint = iconInfo.dungeonPoint;
        //アイコン
        _iconDungeonPoint.init(dungeonPoint, null);
        _iconDungeonPoint.set(icon);
        _iconDungeonPoint.gameObject.SetActive(true);
        switch (icon.iconType) {
        case CockpitIconDungeonPoint.ICON_TYPE.STEP:
        case CockpitIconDungeonPoint.ICON_TYPE.STEP_ESCAPE_MODE:
        case CockpitIconDungeonPoint.ICON_TYPE.GOAL:
            updateDungeonLinkNormalInfo(iconInfo);
            break;
        case CockpitIconDungeonPoint.ICON_TYPE.STEP_SEAL:
            updateDungeonLinkConditionalInfo(iconInfo);
            break;
        }
    }

    private void updateDungeonLinkNormalInfo(DungeonPointIconInfo iconInfo) {
        IDungeonPointIconInfo icon = iconInfo.icon;
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_EVENT).msg;
        setHeaderBig(getDungeonLinkHeader(ml, icon.iconType));
        string detail = getDungeonLinkDetail(ml, icon.iconType);
        setDetail(detail);
    }

    /// <summary>
    /// Lists what is still needed to unlock the floor after the one being played. Each requirement
    /// becomes one line with its remaining amount, and the lines are separated by blank lines.
    /// </summary>
    private void updateDungeonLinkConditionalInfo(DungeonPointIconInfo iconInfo) {
        DataManager dataManager = DataManager.getInstance();
        MasterLocaleDriver ml = dataManager.masterLocale;
        PlayerCharacter character = dataManager.player.getMine().getCurrentPlayerCharacter();
        CharacterDungeonFloor current = character.getPlayingDungeonFloor();
        Dungeon dungeon = character.getPlayingDungeon();
        DungeonFloor next = dungeon.getNextFloor(current.data.floorId);
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_EVENT).msg;
        setHeaderBigUpper(ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_STEP_SEAL).msg, ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_STEP_SEAL_SUB).msg);
        List<string> list = new List<string>();
        // The loop stops at the first requirement that is disabled or whose dungeon is already
        // released, so only the leading run of open requirements is listed. If the first one stops
        // it, the detail is empty.
        foreach (DungeonRequire require in next.getRequires()) {
            if (!require.isEnabled) {
                break;
            }
            if (require.isDungeonReleased) {
                break;
            }
            // The master requirement is looked up by dungeon id, next floor id and requirement
            // type; a missing one asserts and is still passed to getRemaining.
            MasterDungeonFloorRequire mRequire = dataManager.masterDungeonFloorRequire.get(
                dungeon.m.dungeonId, next.floorId, require.requireType
            );
            Sys.assert(mRequire != null, "masterRequire is null.");
            string value = UIDungeonFloorRequire.getRemaining(mRequire, require);
            list.Add(string.Format(ml.get(LocaleDef.DUNGEON.ICON_INFO_DETAIL_REQUIRE).msg, value));
        }
        setDetail(string.Join("\n\n", list.ToArray()));
    }

    /// <summary>
    /// Fills in an eliminator: its icon with the sealed flag, and the icon label only when the sub
    /// mission is a DEFEAT mission. The header shows its name. The detail task reports decoy time
    /// and seal turns, read from the decoys of the floor being played.
    /// </summary>
    private void updateEliminatorInfo(EliminatorIconInfo iconInfo) {
        Eliminator eliminator = iconInfo.eliminator;
        SubMission subMission = iconInfo.subMission;
        DataManager dataManager = DataManager.getInstance();
        MasterLocaleDriver ml = dataManager.masterLocale;
        Player player = dataManager.player.getMine();
        var decoys = player.getCurrentPlayerCharacter().getPlayingDungeonFloor().decoys;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_ENEMY).msg;
        //アイコン
        _iconEliminator.init(eliminator, iconInfo.isSealed);
        _iconEliminator.gameObject.SetActive(true);
        _iconEliminator.dispIconLabel(subMission.m.type == MasterSubMission.TYPE.DEFEAT);
        //Header
        string subIconMainText = eliminator.m.name;
        string subIconSubText = ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_ELIMINATOR_SUB).msg;
        setHeaderBigLower(subIconMainText, subIconSubText);
        //Detail
        var task = new UpdateEliminatorInfoTask(eliminator, decoys, ml, setDetail);
        addInfoDetailTask(task);
    }

    /// <summary>
    /// Real player entries hold either a reply or a request; the runtime type chooses the handler,
    /// and any other type only asserts.
    /// </summary>
    private void updateRealPlayerInfo(RealPlayerIconInfo iconInfo) {
        CockpitIconRealPlayer.IIconInfo info = iconInfo.icon;
        if (info is CockpitIconRealPlayer.ReplyInfo) {
            updateReplyInfo((CockpitIconRealPlayer.ReplyInfo)info);
        }
        else if (info is CockpitIconRealPlayer.RequestInfo) {
            updateReuestInfo((CockpitIconRealPlayer.RequestInfo)info);
        }
        else {
            Sys.assert(false, "Unknown Type: " + info.GetType());
        }
    }

    /// <summary>
    /// Fills in a reply: the sender's avatar, a header with the sender's character name, and a
    /// detail built from the card's name, description and localized rarity.
    /// </summary>
    private void updateReplyInfo(CockpitIconRealPlayer.ReplyInfo icon) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        RealPlayerCharacter rpCharacter = icon.chara;
        Card card = icon.card;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_REPLY).msg;
        // The texture is cleared for each reply entry and the avatar of this entry's player is
        // requested. The callback sets the texture whenever the avatar arrives.
        _textureRealPC.mainTexture = null;
        AvatarIconManager avatarIconManager = AvatarIconManager.getInstance();
        avatarIconManager.create(rpCharacter, (Texture texture) => _textureRealPC.mainTexture = texture);
        _textureRealPC.gameObject.SetActive(true);
        string headerText = UIFormat.replaceCharacterName(ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_REPLY).msg, rpCharacter.name);
        setHeaderNormal(headerText);
        string detail = ml.get(LocaleDef.DUNGEON.ICON_INFO_DETAIL_REPLY).msg;
        setDetail(UIFormat.replaceGoodjobInfo(detail, card.m.name, card.desc, ml.get(card.m.rarity.getLocale()).msg));
    }

    /// <summary>
    /// Fills in a request: the request's display name from the request cell icon table as the main
    /// header, the matching request cell icon, and the detail text from REQUEST_DETAILS.
    /// </summary>
    private void updateReuestInfo(CockpitIconRealPlayer.RequestInfo icon) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        var dispData = (CockpitIconRequestCell.IconDispData) CockpitIconRequestCell.ICON_TABLE[icon.request];
        string subIconMainText = ml.get(dispData.localeDefName).msg;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_REQUEST).msg;
        setRequestIconsActive(icon.request);
        setHeaderBigLower(subIconMainText, ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_REQUEST_SUB).msg);
        string detail = getRequestDetail(ml, icon.request);
        setDetail(detail);
    }

    /// <summary>
    /// The same lock type name is substituted into both the header and the detail templates.
    /// </summary>
    private void updateDungeonPointLockInfo(DungeonPointIconInfo info) {
        MasterLocaleDriver ml = DataManager.getInstance().masterLocale;
        _title.text = ml.get(LocaleDef.DUNGEON.ICON_INFO_TITLE_LOCK).msg;
        string lockTypeText = getLockTypeName(ml, info.icon.iconType);
        setHeaderNormal(UIFormat.replaceLockType(ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_LOCK).msg, lockTypeText));
        setDetail(UIFormat.replaceLockType(ml.get(LocaleDef.DUNGEON.ICON_INFO_DETAIL_LOCK).msg, lockTypeText));
    }

    /// <summary>
    /// Calls callback once _animCnt reaches _waitAnimDuration, then resets the counter to zero and
    /// drops any overshoot. With a duration of 0.5 and frames of 0.2 seconds, the callback runs on
    /// the third frame (0.6) and the count starts again from 0.
    /// </summary>
    private void updateWaitAnim(Action callback) {
        _animCnt += Time.deltaTime;
        if (_animCnt >= _waitAnimDuration) {
            _animCnt = 0.0f;
            callback();
        }
    }

    #endregion //UpdateInfo

    /// <summary>
    /// Runs a detail task once right away, so its text is on screen in the same frame the entry is
    /// shown. The task is kept for later frames only if that first run returned something other
    /// than COMPLETE. A null task is ignored.
    /// </summary>
    private void addInfoDetailTask(ITask task) {
        if (task == null) {
            return;
        }
        if (task.update() == TaskSystem.RESULT.COMPLETE) {
            return;
        }
        _taskSystem.add(task);
    }

    #region Info
    /// <summary>
    /// The entry kind that updateInfo switches on; each IIconInfo class reports a fixed value.
    /// </summary>
    public enum IconType {
        DUNGEON_POINT = 0,
        DUNGEON_LINK = 1,
        ELIMINATOR = 2,
        REAL_PLAYER = 3,
    }

    public interface IIconInfo {
        IconType iconType { get; }
    }

    /// <summary>
    /// Pairs the icon shown on a dungeon point with that point's character data, which the point
    /// icon cell needs for init.
    /// </summary>
    public class DungeonPointIconInfo : IIconInfo {
        private IDungeonPointIconInfo _icon;
        private CharacterDungeonPoint _dungeonPoint;

        public DungeonPointIconInfo(IDungeonPointIconInfo icon, CharacterDungeonPoint data) {
            _icon = icon;
            _dungeonPoint = data;
        }

        public IconType iconType { get { return IconType.DUNGEON_POINT; } }

        public IDungeonPointIconInfo icon { get { return _icon; } }

        public CharacterDungeonPoint dungeonPoint { get { return _dungeonPoint; } }
    }

    /// <summary>
    /// Entry for an eliminator, with the sub mission that decides its icon label and whether it is
    /// sealed.
    /// </summary>
    public class EliminatorIconInfo : IIconInfo {
        private Eliminator _eliminator;
        private SubMission _subMission;
        private bool _isSealed;

        public EliminatorIconInfo(Eliminator eliminator, SubMission subMission, bool isSealed) {
            _eliminator = eliminator;
            _subMission = subMission;
            _isSealed = isSealed;
        }

        public IconType iconType { get { return IconType.ELIMINATOR; } }

        public Eliminator eliminator { get { return _eliminator; } }

        public SubMission subMission { get { return _subMission; } }

        public bool isSealed { get { return _isSealed; } }
    }

    /// <summary>
    /// Entry for a real player icon. The wrapped object is a reply or a request, and
    /// updateRealPlayerInfo tells them apart.
    /// </summary>
    public class RealPlayerIconInfo : IIconInfo {
        private CockpitIconRealPlayer.IIconInfo _icon;

        public RealPlayerIconInfo(CockpitIconRealPlayer.IIconInfo icon) {
            _icon = icon;
        }

        public IconType iconType { get { return IconType.REAL_PLAYER; } }

        public CockpitIconRealPlayer.IIconInfo icon { get { return _icon; } }
    }
    #endregion //Info

    /// <summary>
    /// Lets the nested tasks write to the dialog's labels without holding the dialog. setDetail and
    /// setHeaderBig are passed as method groups.
    /// </summary>
    private delegate void SetTextLabel(string text);

    #region Task

    /// <summary>
    /// Base for the detail tasks: holds the locale driver and the detail setter and leaves init and
    /// end empty. joinDetail puts lines of one block together with single newlines; joinDetails
    /// separates whole blocks with a blank line.
    /// </summary>
    private abstract class AbstractUpdateInfoTask : ITask {
        private MasterLocaleDriver _ml;
        private SetTextLabel _setDetail;

        protected AbstractUpdateInfoTask(MasterLocaleDriver ml, SetTextLabel setDetail) {
            _ml = ml;
            _setDetail = setDetail;
        }

        protected MasterLocaleDriver ml { get { return _ml; } }
        protected SetTextLabel setDetail { get { return _setDetail; } }

        public virtual void init() { }
        public abstract TaskSystem.RESULT update();
        public virtual void end() { }

        protected string joinDetail(List<string> strs) {
            return string.Join("\n", strs.ToArray());
        }

        protected string joinDetails(List<string> strs) {
            return string.Join("\n\n", strs.ToArray());
        }
    }

    /// <summary>
    /// Adds shared helpers for tasks about a dungeon event. Each helper appends text and returns
    /// whether the text still needs refreshing, and callers OR the results.
    /// </summary>
    private abstract class AbstractUpdateDungeonPointInfoTask : AbstractUpdateInfoTask {
        private AbstractDungeonEvent _eve;

        protected AbstractUpdateDungeonPointInfoTask(AbstractDungeonEvent eve, MasterLocaleDriver ml, SetTextLabel setDetail) : base(ml, setDetail) {
            _eve = eve;
        }

        protected AbstractDungeonEvent eve { get { return _eve; } }

        /// <summary>
        /// Adds the time limit line formatted with the event's label. No line is added, and false
        /// is returned, when there is no event, it is disabled, or its timeLimit is 0. Otherwise it
        /// returns the negation of isTimeLimit, which keeps the task running while that flag is
        /// false.
        /// </summary>
        protected bool addTimeLimitDetails(List<string> details, AbstractDungeonEvent eve, MasterLocaleDriver ml) {
            if (eve == null) {
                return false;
            }
            if (!eve.isEnabled) {
                return false;
            }
            if (eve.timeLimit == 0) {
                return false;
            }
            details.Add(string.Format(ml.get(LocaleDef.DUNGEON.ICON_INFO_DETAIL_TIME_LIMIT).msg, eve.label));
            return !eve.isTimeLimit;
        }

        /// <summary>
        /// Builds one block: the condition heading, then either the occurrence rate and time for a
        /// debuff event, a no-condition line for an enabled event, or a disabled line. It returns
        /// the negation of isExtTimeLimit, so the caller keeps refreshing while that flag is false.
        /// </summary>
        protected bool addCondition(List<string> details, AbstractDungeonEvent eve, MasterLocaleDriver ml) {
            List<string> _details = new List<string>();
            _details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION).msg);
            if (eve.debuff) {
                var extParam = eve.extParam;
                string incidence = extParam.incidence.ToString();
                string incidenceText = ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_INCIDENCE).msg;
                incidenceText = UIFormat.replaceParam(incidenceText, incidence);
                incidenceText = UIFormat.replaceTime(incidenceText, eve.label);
                _details.Add(incidenceText);
            }
            else if (eve.isEnabled) {
                _details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_NONE).msg);
            }
            else {
                _details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_DISABLED).msg);
            }
            details.Add(joinDetail(_details));
            return !eve.isExtTimeLimit;
        }
    }

    /// <summary>
    /// Refreshes trap time and condition text; it completes only when neither helper asks for more
    /// refreshes.
    /// </summary>
    private class UpdateDungeonPointTrapInfoTask : AbstractUpdateDungeonPointInfoTask {

        public UpdateDungeonPointTrapInfoTask(DungeonEventDebuff eve, MasterLocaleDriver ml, SetTextLabel setDetail)
            : base(eve, ml, setDetail)
        { }

        public override TaskSystem.RESULT update() {
            List<string> details = new List<string>();
            bool result = false;
            result |= addTimeLimitDetails(details, eve, ml);
            result |= addCondition(details, eve, ml);
            //Detail
            setDetail(joinDetails(details));
            return result ? TaskSystem.RESULT.CONTINUE : TaskSystem.RESULT.COMPLETE;
        }
    }

    /// <summary>
    /// Same refresh for gimmick events as the trap task.
    /// </summary>
    private class UpdateDungeonPointGimmickInfoTask : AbstractUpdateDungeonPointInfoTask {

        public UpdateDungeonPointGimmickInfoTask(AbstractDungeonEvent eve, MasterLocaleDriver ml, SetTextLabel setDetail) 
            : base(eve, ml, setDetail)
        { }

        public override TaskSystem.RESULT update() {
            List<string> details = new List<string>();
            bool result = false;
            result |= addTimeLimitDetails(details, eve, ml);
            result |= addCondition(details, eve, ml);
            //Detail
            setDetail(joinDetails(details));
            return result ? TaskSystem.RESULT.CONTINUE : TaskSystem.RESULT.COMPLETE;
        }
    }

    /// <summary>
    /// Shows whether retry is available; it completes once it is and otherwise counts down every
    /// frame.
    /// </summary>
    private class UpdateDungeonPointEventConditionalInfoTask : AbstractUpdateDungeonPointInfoTask {

        public UpdateDungeonPointEventConditionalInfoTask(AbstractDungeonEvent eve, MasterLocaleDriver ml, SetTextLabel setDetail)
            : base(eve, ml, setDetail)
        { }

        public override TaskSystem.RESULT update() {
            Player player = DataManager.getInstance().player.getMine();
            PlayerCharacter character = player.getCurrentPlayerCharacter();
            string detail = string.Empty;
            TaskSystem.RESULT result;
            if (character.isEnableRetry) {
                detail = ml.get(LocaleDef.DUNGEON.ICON_INFO_DETAIL_STEP_EXIT_ENABLED).msg;
                result = TaskSystem.RESULT.COMPLETE;
            }
            else {
                // Minutes round up when any seconds remain. For example, 1 hour 5 minutes 30
                // seconds left shows as 1 hour 6 minutes, and exactly 1 hour 5 minutes shows as 1
                // hour 5.
                TimeSpan timeSpan = character.enableRetryTime - TimeManager.getInstance().now();
                int hour = timeSpan.Hours;
                int minitu = timeSpan.Seconds > 0 ? timeSpan.Minutes + 1 : timeSpan.Minutes;
                detail = UIFormat.replaceTime(getDungeonPointDetail(ml, eve.iconType), hour, minitu, 0);
                result = TaskSystem.RESULT.CONTINUE;
            }
            setDetail(detail);
            return result;
        }
    }

    /// <summary>
    /// Shows only the time limit line and stops refreshing under the same rule as
    /// addTimeLimitDetails.
    /// </summary>
    private class UpdateDungeonPointEventLimitInfo : AbstractUpdateDungeonPointInfoTask {

        public UpdateDungeonPointEventLimitInfo(AbstractDungeonEvent eve, MasterLocaleDriver ml, SetTextLabel setDetail)
            : base(eve, ml, setDetail)
        { }

        public override TaskSystem.RESULT update() {
            List<string> details = new List<string>();
            bool result = addTimeLimitDetails(details, eve, ml);
            //Detail
            setDetail(joinDetail(details));
            return result ? TaskSystem.RESULT.CONTINUE : TaskSystem.RESULT.COMPLETE;
        }
    }

    /// <summary>
    /// Refreshes the header and detail of a treasure box on each run, since both include the
    /// remaining time label.
    /// </summary>
    private class UpdateDungeonPointTreasureBoxInfo : AbstractUpdateDungeonPointInfoTask {
        private SetTextLabel _setHeader;

        public UpdateDungeonPointTreasureBoxInfo(DungeonEventTreasureBox eve, MasterLocaleDriver ml, SetTextLabel setDetail, SetTextLabel setHeader)
            : base(eve, ml, setDetail)
        {
            _setHeader = setHeader;
        }

        /// <summary>
        /// Casts the stored event back to a treasure box. update completes at once if the cast
        /// gives null.
        /// </summary>
        private DungeonEventTreasureBox dungeonEventTreasureBox { get { return eve as DungeonEventTreasureBox; } }

        public override TaskSystem.RESULT update() {
            var eve = dungeonEventTreasureBox;
            if (eve == null) { return TaskSystem.RESULT.COMPLETE; }
            List<string> details = new List<string>();
            TreasureBox treasureBox = eve.treasureBox;
            MasterTreasureBox.TYPE boxType = treasureBox.m.type;
            bool isTime = boxType == MasterTreasureBox.TYPE.TIME_LIMIT;
            string remainingTime = eve.label;

            //Header
            setHeader(boxType, isTime, remainingTime);
            //Detail
            addTreasureBoxDetails(details, ml, boxType, remainingTime);
            //Condition
            addTreasureBoxConditionDetails(details, ml, eve);
            //まとめDetail
            setDetail(joinDetails(details));
            return isContinue(eve) ? TaskSystem.RESULT.CONTINUE : TaskSystem.RESULT.COMPLETE;
        }

        /// <summary>
        /// The header is the box name. For TIME_LIMIT boxes the name and remaining time go into a
        /// separate header template.
        /// </summary>
        private void setHeader(MasterTreasureBox.TYPE treasureBoxType, bool isTimeLimitTreasure, string remainingTime) {
            string name = getTreasureBoxName(ml, treasureBoxType);
            if (isTimeLimitTreasure) {
                name = string.Format(ml.get(LocaleDef.DUNGEON.ICON_INFO_HEADER_TREASURE_BOX_TIME_LIMIT).msg, name, remainingTime);
            }
            _setHeader(name);
        }

        private void addTreasureBoxDetails(List<string> details, MasterLocaleDriver ml, MasterTreasureBox.TYPE type, string remainingTime) {
            details.Add(string.Format(getTreasureBoxDetail(ml, type), remainingTime));
        }

        /// <summary>
        /// Like addCondition, but an occurrence rate above 0 decides whether the incidence line is
        /// shown, and the disabled case uses a treasure box specific text. It returns nothing,
        /// since isContinue makes the refresh decision.
        /// </summary>
        private void addTreasureBoxConditionDetails(List<string> details, MasterLocaleDriver ml, DungeonEventTreasureBox eve) {
            List<string> _details = new List<string>();
            uint incidence = eve.extParam.incidence;
            _details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION).msg);
            if (incidence > 0) {
                string incidenceText = ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_TREASURE_BOX_INCIDENCE).msg;
                incidenceText = UIFormat.replaceParam(incidenceText, incidence.ToString());
                incidenceText = UIFormat.replaceTime(incidenceText, eve.label);
                _details.Add(incidenceText);
            }
            else if (eve.isEnabled) {
                _details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_NONE).msg);
            }
            else {
                _details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_TREASURE_BOX_DISABLED).msg);
            }
            details.Add(joinDetail(_details));
        }

        /// <summary>
        /// Keeps refreshing while either time limit flag is false, and always for TIME_LIMIT boxes.
        /// It stops when the event or box is missing, or when both flags are true on any other box
        /// type.
        /// </summary>
        private bool isContinue(DungeonEventTreasureBox eve) {
            if (eve == null) { return false; }
            TreasureBox treasureBox = eve.treasureBox;
            if (treasureBox == null) { return false; }
            if (!eve.isTimeLimit) { return true; }
            if (!eve.isExtTimeLimit) { return true; }
            if (treasureBox.m.type == MasterTreasureBox.TYPE.TIME_LIMIT) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Shows a decoy's remaining time label. It returns CONTINUE on every run while the decoy
    /// exists, so it lasts until the next updateInfo.
    /// </summary>
    private class UpdateDecoyInfoTask : AbstractUpdateInfoTask {
        private CharacterDungeonFloor.DecoyData _decoy = null;

        public UpdateDecoyInfoTask(CharacterDungeonFloor.DecoyData decoy, MasterLocaleDriver ml, SetTextLabel setDetail)
            : base(ml, setDetail)
        {
            _decoy = decoy;
        }

        public override TaskSystem.RESULT update() {
            if (_decoy == null) { return TaskSystem.RESULT.COMPLETE; }
            //Detail
            setDetail(string.Format(ml.get(LocaleDef.DUNGEON.ICON_INFO_DETAIL_TIME_LIMIT).msg, _decoy.label));
            return TaskSystem.RESULT.CONTINUE;
        }
    }

    /// <summary>
    /// Rebuilds the eliminator's condition block each frame from the decoy list and seal state.
    /// </summary>
    private class UpdateEliminatorInfoTask : AbstractUpdateInfoTask {
        private Eliminator _eliminator;
        private List<CharacterDungeonFloor.DecoyData> _decoys = new List<CharacterDungeonFloor.DecoyData>();

        public UpdateEliminatorInfoTask(Eliminator eliminator, List<CharacterDungeonFloor.DecoyData> decoys, MasterLocaleDriver ml, SetTextLabel setDetail)
            : base(ml, setDetail)
        {
            _eliminator = eliminator;
            _decoys = decoys;
        }

        public override TaskSystem.RESULT update() {
            List<string> details = new List<string>();
            bool result = false;
            result |= addConditionDetails(details, _eliminator, _decoys);
            //まとめDetail
            setDetail(joinDetails(details));
            return result ? TaskSystem.RESULT.CONTINUE : TaskSystem.RESULT.COMPLETE;
        }

        /// <summary>
        /// Collects decoy and seal lines into one block, or a no-condition line when neither adds
        /// one. The task continues whenever at least one of those lines was added.
        /// </summary>
        private bool addConditionDetails(List<string> details, Eliminator eliminator, List<CharacterDungeonFloor.DecoyData> decoys) {
            bool result = false;
            var _details = new List<string>();
            result |= addDecoyInfos(_details, eliminator, decoys);
            result |= addSealInfos(_details, eliminator);
            //情報無しDetail
            result |= addNonConditionDetail(_details, result);
            details.Add(joinDetail(_details));
            return result;
        }

        private bool addDecoyInfos(List<string> details, Eliminator eliminator, List<CharacterDungeonFloor.DecoyData> decoys) {
            if (decoys.Count <= 0) {
                return false;
            }
            var decoy = getMaxTimeDecoy(decoys);
            details.Add(UIFormat.replaceTime(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_DECOY).msg, decoy.label));
            return true;
        }

        /// <summary>
        /// Adds the seal line with the turns left, sealTurnLimit minus sealTurnCount; for example,
        /// a limit of 5 with 2 turns counted shows 3.
        /// </summary>
        private bool addSealInfos(List<string> details, Eliminator eliminator) {
            if (!eliminator.isSeal) {
                return false;
            }
            int num = (int)(eliminator.sealTurnLimit - eliminator.sealTurnCount);
            details.Add(UIFormat.replaceTurn(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_SEAL).msg, num.ToString()));
            return true;
        }

        /// <summary>
        /// Adds the no-condition line only when nothing else was added, and always returns false,
        /// so it never keeps the task running.
        /// </summary>
        private bool addNonConditionDetail(List<string> details, bool result) {
            if (result) {
                return false;
            }
            details.Add(ml.get(LocaleDef.DUNGEON.ICON_INFO_CONDITION_NONE).msg);
            return false;
        }

        /// <summary>
        /// Returns the decoy with the most time left, timeLimit minus time. Ties go to the later
        /// one because only a strictly larger earlier value causes a skip. With remaining times 5,
        /// 8 and 8, the third is chosen. An empty list gives null, but the caller checks the count
        /// first.
        /// </summary>
        private CharacterDungeonFloor.DecoyData getMaxTimeDecoy(List<CharacterDungeonFloor.DecoyData> decoys) {
            CharacterDungeonFloor.DecoyData decoy = null;
            float time = float.MinValue;
            foreach (var d in decoys) {
                float t = d.timeLimit - d.time;
                if (time > t) {
                    continue;
                }
                time = t;
                decoy = d;
            }
            return decoy;
        }
    }
    #endregion// Task
}
