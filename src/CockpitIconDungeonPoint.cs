/*
 * Floating cockpit icon for one dungeon point. It holds at most one info per ICON_TYPE and shows
 * one of them at a time in a cell created in Awake. Callers add and remove infos, and each change
 * rebuilds the enumerator that marks the current info. An icon left with no infos undisps and is
 * destroyed on its next Update. With several infos, tween-finished callbacks and updateWaitAnim
 * cycle the cell through them whenever every tween has ended, while a single info plays its own
 * single-icon tweens. When enabled through setButtonEnable, a click queues a dialog listing every
 * info.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CockpitIconDungeonPoint : AbstractCockpitIcon {
    // 状態アイコン.
    // ※ DungeonPoint.ViewParam.CENTER_BOTTOM_ICONを参照.
    public enum CENTER_BOTTOM_ICON : int {
        NONE = 0,

        LOCK,

        /// <summary>
        /// RELEASED below shares this value, 2.
        /// </summary>
        UNLOCK,
        // Other names the callers use for the values above.
        RELEASED = UNLOCK,
    }

    // 色付きアンダー枠の種別.
    // ※ DungeonPoint.ViewParam.FRAME_TYPEを参照.
    public enum FRAME_TYPE : int {
        NEGATIVE = 0,

        POSITIVE,

        UNLOCK,

        OTHER,

        STEP
    }

    // アイコン種別.
    // ※ DungeonPoint.ViewParam.CONTENT_TYPEを参照.
    public enum ICON_TYPE : int {
        NONE = 0,

        // 雑魚敵(戦闘).
        ENEMY,

        // 中ボス(戦闘).
        MEDIUM_BOSS,

        // 階層exit.
        STEP_EXIT,

        // ワナ(HP減少).
        TRAP_HP,

        // ワナ(運減少)
        TRAP_LUCK,

        // ワナ(属性力減少)
        TRAP_ATTR,

        // ワナ(行動力減少).
        TRAP_ACT,

        // ワナ(封印).
        TRAP_SEAL,

        // ワナ(気絶).
        TRAP_DOWN,

        // 回復(HP).
        HEAL_HP,

        // 回復(異常解除)
        HEAL_STATUS,

        // 回復(運)
        HEAL_LUCK,

        // 回復(リロード).
        HEAL_RELOAD,

        // ギミック.
        GIMMICK,

        // イベント(カットインイベント).
        EVENT,

        // 碑石.
        MONOLITH,

        // イベント(探索(ミッション報告)).
        SEACH,

        // 宝箱.
        TREASURE_BOX,

        // 珍宝箱.
        TREASURE_BOX_RARE,

        // 金の宝箱.
        TREASURE_BOX_GOLD,

        // プラチナの宝箱.
        TREASURE_BOX_PLATINUM,

        // ロストの宝箱.
        TREASURE_BOX_LOST,

        // 鍵付き宝箱.
        TREASURE_BOX_KEY,

        // 鍵付き宝箱・金色.
        TREASURE_BOX_KEY_LV_2,

        // 鍵付き宝箱・プラチナ.
        TREASURE_BOX_KEY_LV_3,

        // デコイ.
        DECOY,

        // 封鎖ギミック.
        LOCKED,

        // 解除ギミック.
        UNLOCKED,

        // 体力Lobo.
        HP_LOBO,

        // 墓標.
        GRAVEPOST,

        // 行動力ランプ.
        LAMP,

        // 戦闘後の集合演出ギミック.
        RALLY,

        // 気絶したキャラによるデバフ.
        CARE_DEBUF,

        // 気絶したキャラによるバフ.
        BUFF,

        // 逃走だけ.
        ESCAPE_MODE_ONLY_EXIT,

        // バフ(体力)
        BUFF_HP,

        // バフ(景品率)
        BUFF_BONUS,

        // バフ(当選率)
        BUFF_RATE,

        // バフ(回避率)
        BUFF_AVOID,

        // バフ(ダメージ耐性)
        BUFF_DEFENCE,

        // 非探索マス(進む).
        STEP,

        // 非探索マス(逃走).
        STEP_SEAL,

        // 非探索マス(逃走モードの場合は進む、それ意外は逃走).
        STEP_ESCAPE_MODE,

        GOAL,

        // ギミック解除 レベル1 ※ロボ専用.
        LOCK_LV_1,

        // ギミック解除 レベル2 ※ロボ専用.
        LOCK_LV_2,

        // ギミック解除 レベル3 ※ロボ専用.
        LOCK_LV_3,

        // ギミック解除 レベル4 ※ロボ専用.
        LOCK_LV_4,

        // ギミック解除 レベル5 ※ロボ専用.
        LOCK_LV_5,
    }

    // 下部左アイコン.
    // ※ DungeonPoint.ViewParam.LEFT_TOP_ICONを参照.
    public enum LEFT_BOTTOM_ICON : int {
        NONE = 0,

        // 砂時計
        HOURGLASS,

        // クローバー
        LUCK,

        // 足跡
        FIRST_ARRIVAL
    }

    // 上部右アイコン.
    // ※ DungeonPoint.ViewParam.RIGHT_TOP_ICONを参照.
    public enum RIGHT_TOP_ICON : int {
        NONE = 0,

        // リボン.
        RIBBON,
    }

    [SerializeField]
    CockpitIconDungeonPointCell _cellPrefab;

    [SerializeField]
    Vector3 _offset4x4 = Vector3.zero;

    [SerializeField]
    Vector3 _offset7x7 = Vector3.zero;

    [SerializeField]
    TweenersPlayer _singleIconTp;

    [SerializeField]
    Transform _cellParent;

    /// <summary>
    /// Keyed by ICON_TYPE, so a second info of the same type replaces the first. A Hashtable's
    /// iteration order is unspecified, so the cycling order is too.
    /// </summary>
    Hashtable _icons = new Hashtable();
    CockpitIconDungeonPointCell _cell;
    CharacterDungeonPoint _data;
    /// <summary>
    /// Enumerator over _icons positioned on the info shown in the cell. It is rebuilt by
    /// resetCurIcon after every change, because modifying a Hashtable invalidates its enumerators.
    /// </summary>
    IDictionaryEnumerator _curIcon;
    bool _isHidden;
    /// <summary>
    /// False by default, so clicks open nothing until setButtonEnable(true).
    /// </summary>
    bool _clickable;

    public override Vector3 offset {
        get {
            // Without loaded model data the base offset is used. Otherwise 4x4 and 7x7 point
            // models use their own serialized offsets and other types fall back to the base.
            if (_data == null || _data.data == null || _data.data.modelParam == null) {
                return base.offset;
            }

            switch (_data.data.modelParam.type)
			{
				case DungeonPoint.ModelParam.TYPE.SQUARE_4X4:
					return _offset4x4;
				case DungeonPoint.ModelParam.TYPE.SQUARE_7X7:
					return _offset7x7;
				default:
					return base.offset;
			}
        }

        set {
            {
                // Writes to the same slot the getter reads for the current model type.
                switch (_data.data.modelParam.type) {
                    case DungeonPoint.ModelParam.TYPE.SQUARE_4X4:
                        _offset4x4 = value;
                        break;
                    case DungeonPoint.ModelParam.TYPE.SQUARE_7X7:
                        _offset7x7 = value;
                        break;
                    default:
                        base.offset = value;
                        break;
                }
            }
        }
    }

    public CockpitIconDungeonPointCell cell {
        get {
            return _cell;
        }
    }

    /// <summary>
    /// The base init takes the scene and follow object. The cell, created in Awake, receives the
    /// point data and dispIconInfo as a callback.
    /// </summary>
    public void init(GameObject followObj, CharacterDungeonPoint data, GameMainScene scene, DungeonPoint.ModelParam.TYPE size) {
        init(scene, followObj);

        this._data = data;

        _cell.init(data, dispIconInfo);
    }

    public override void start() {
        // When not displayed, the hidden flag is set so the first sprite change is held back. When
        // displayed, the single-icon tweens are stopped before the base start runs.
        if (!dispFlg) {
            _isHidden = true;
        } else {
            _singleIconTp.stopStartTweenerList();
        }

        base.start();
    }

    public override void undisp() {
        if (dispFlg) {
            _singleIconTp.stopStartTweenerList();
        }

        base.undisp();
    }

    public void add(IDungeonPointIconInfo dungeonIconInfo) {
        // Null or NONE adds nothing; it only undisps an icon that has no infos.
        if (dungeonIconInfo == null || dungeonIconInfo.iconType == ICON_TYPE.NONE) {
            if (_icons.Count < 1) {
                undisp();
            }

            return;
        }

        ICON_TYPE key = dungeonIconInfo.iconType;
        // If the type is already present, the same instance is ignored, while a different one
        // replaces it and the cycle restarts from the first entry.
        if (_icons.ContainsKey(key)) {
            if (_icons[key] == dungeonIconInfo) {
                return;
            }
            _icons[key] = dungeonIconInfo;
            resetCurIcon();
            return;
        }

        // A new type shows the icon and becomes the current entry. If it is the only entry, or the
        // icon is hidden, the cell switches to it at once without advancing.
        disp();
        _icons[key] = dungeonIconInfo;
        resetCurIcon(dungeonIconInfo);

        if (_icons.Count == 1 || _isHidden) {
            changeSprite(false);
        }
    }

    public void remove(IDungeonPointIconInfo dungeonIconInfo) {
        if (dungeonIconInfo == null) {
            return;
        }

        // Removal goes by type, so whatever info is stored under that type is removed, even if it
        // is a different instance.
        ICON_TYPE key = dungeonIconInfo.iconType;
        if (!_icons.ContainsKey(key)) {
            return;
        }

        _icons.Remove(key);
        resetCurIcon();

        if (_icons.Count == 0) {
            undisp();
        }
    }

    public void setButtonEnable(bool isEnabled) {
        this._clickable = isEnabled;
    }

    public void onClick() {
        UIInteractionUtils.clickIconButtonProc(() => { return dispIconInfo(); });
    }

    protected override void Awake() {
        base.Awake();

        Sys.assert(_cellPrefab != null, "cellPrefab is null.");
        Sys.assert(player != null, "player is null.");
        Sys.assert(_singleIconTp != null, "singleIconTp is null.");
        Sys.assert(_cellParent != null, "cellParent is null.");

        instantiateCell(_cellPrefab);

        // After the start tweens, several infos play the wait tweens, each jumped to its midpoint
        // with tweenFactor 0.5. With one info nothing is played here.
        player.onStartTweenerFinished.Add(new EventDelegate(() => {
            if (_icons.Count > 1) {
                player.playWaitTweenerList();
                foreach (UITweener tweener in player.waitTweenerList) {
                    tweener.tweenFactor = 0.5f;
                }
            }
        }));

        // After the wait tweens the icon counts as hidden, and a single info then plays the
        // single-icon start tweens instead of cycling.
        player.onWaitTweenerFinished.Add(new EventDelegate(() => {
            this._isHidden = true;
            if (_icons.Count == 1) {
                _singleIconTp.playStartTweenerList();
            }
        }));

        // If more infos were added while the single-icon tweens ran, the multi-info wait cycle
        // starts when those tweens finish.
        _singleIconTp.onStartTweenerFinished.Add(new EventDelegate(() => {
            if (_icons.Count > 1) {
                player.playWaitTweenerList();
                foreach (UITweener tweener in player.waitTweenerList) {
                    tweener.tweenFactor = 0.5f;
                }
            }
        }));
    }

    protected override void Update() {
        base.Update();

        // Any Update that finds no infos destroys the object; remove itself only undisps it.
        if (_icons.Count == 0) {
            // ひとまずごみ箱に入れる。
            GameObject.Destroy(gameObject);
            return;
        }

        updateWaitAnim();

        // The flag is cleared after each check, so a hide set by start or a tween callback blocks
        // at most one sprite change in updateWaitAnim.
        this._isHidden = false;
    }

    void updateWaitAnim() {
        if (!dispFlg) {
            return;
        }

        // Advances only when every tween and the cell's wait animation have finished, so the shown
        // info changes between cycles rather than mid-tween.
        if (!_isHidden && player.isStartTweenerListEnded() && player.isWaitTweenerListEnded() && _singleIconTp.isStartTweenerListEnded() && _cell.isWaitAnimEnded()) {
            changeSprite();
        }
    }

    void changeSprite(bool resettingCurIcon = true) {
        if (resettingCurIcon && _icons.Count > 1) {
            // Past the last entry MoveNext returns false and resetCurIcon wraps to the first, so
            // three infos show 1, 2, 3, 1.
            if (!_curIcon.MoveNext()) {
                resetCurIcon();
            }
        }

        // With a single info the enumerator is not advanced, so the same info is set again.
        _cell.set((IDungeonPointIconInfo)_curIcon.Value);

        if (!dispFlg) {
            return;
        }

        // With several infos and all tweens ended, the wait tweens restart for the next cycle.
        // Setting _isHidden holds off further changes until the next Update clears it.
        if (!_isHidden && _icons.Count > 1 && player.isStartTweenerListEnded() && player.isWaitTweenerListEnded() &&
            _singleIconTp.isStartTweenerListEnded()) {
            player.playWaitTweenerList();
            this._isHidden = true;
        }
    }

    void resetCurIcon(IDungeonPointIconInfo dungeonIconInfo = null) {
        // A fresh enumerator is taken because any change to _icons invalidates the previous one.
        _curIcon = _icons.GetEnumerator();

        if (dungeonIconInfo == null) {
            _curIcon.MoveNext();
        }
        else {
            // Stops on the given info. If that info is not in the table, it falls back to the
            // first entry.
            while (_curIcon.MoveNext()) {
                if (_curIcon.Value == dungeonIconInfo) {
                    return;
                }
            }
            resetCurIcon();
        }
    }

    public void playReleaseAnim() {
        if (_cell.info == null) {
            return;
        }

        IDungeonPointIconInfo key = null;

        foreach (IDungeonPointIconInfo info in _icons.Values) {
            // Entries are keyed by type, so there is at most one STEP_SEAL info. The cell switches
            // to it before playing the release animation.
            if (info.iconType != ICON_TYPE.STEP_SEAL) {
                continue;
            }
            key = info;
            break;
        }

        if (key == null) {
            return;
        }

        _cell.set(key);
        _cell.playReleaseAnim();
    }

    bool dispIconInfo() {
        if (!this._clickable) {
            return false;
        }

        // The dialog receives the info currently shown, every info held and the point's data.
        IconInfoDialogParam param = new IconInfoDialogParam(scene, (IDungeonPointIconInfo)_curIcon.Value, _icons.Values, _data);
        return addTasks(false, new ITask[] {
            new GameMainWaitDialogTask(param)
        });
    }

    bool instantiateCell(CockpitIconDungeonPointCell prefab) {
        // The cell is created at most once; an existing one counts as success.
        if (_cell != null) {
            return true;
        }

        if (prefab == null) {
            return false;
        }

        GameObject cellObj = Instantiate(prefab.gameObject) as GameObject;
        if (cellObj == null) {
            return false;
        }

        cellObj.transform.SetParentKeepingLocalWithoutLayer(_cellParent);
        // Returns false if the instantiated prefab has no cell component.
        _cell = cellObj.GetComponent<CockpitIconDungeonPointCell>();

        return _cell != null;
    }
}
