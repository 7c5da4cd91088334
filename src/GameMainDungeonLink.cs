/*
 * Builds the stair link models for one dungeon link, starting one async prefab load per modelParam
 * entry. Each loaded prefab is placed at the pos and rot entries with the same index and given a
 * BoxCollider that is stretched upward. The objects and colliders are appended to lists under a
 * lock, and every load handle is kept so that destroy can unload it. The class also supplies icon
 * info to the cockpit: initGoalIcon sets the flags that choose the icon shape and badge.
 * createRequiredGoalEffect and stopRequiredGoalEffect drive a sealed-goal effect on the first
 * loaded object and mark the link released.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダンジョンのリンク(階段)の表示オブジェクト
/// </summary>
public class GameMainDungeonLink : IDungeonPointIconInfo
{
    /// <summary>
    /// Extra collider height added above the renderer bounds; half of it is also added to the
    /// collider centre.
    /// </summary>
    public const int COL_HEIGHT_DEFAULT = 100;
    const string REQUIRED_EFF_LOOP_RES_PATH = "ef_f_stairs_wall/ef_f_stairs_wall_B";
    const string REQUIRED_EFF_END_RES_PATH = "ef_f_stairs_wall/ef_f_stairs_wall_break";
    static readonly Color SEAL_EFFECT_COLOR = new Color(1f, 0f, 1f); // マゼンダ

    private GameMainScene _scene;
    private DungeonLink _data;
    private List<GameObject> _linkObjs = new List<GameObject>();
    private List<BoxCollider> _linkCols = new List<BoxCollider>();
    private CockpitIconSelectPoint _targetingPrefab;
    private IHandle _requiredGoalEffHdl;
    private bool _isRequired;
    private bool _isReleased;
    private bool _isTopFloor;
    private CockpitIconDungeonPoint _goalIcon;

    /// <summary>
    /// Guards _linkObjs and _linkCols, which the load callbacks append to and isFinishedLoading
    /// counts.
    /// </summary>
    private readonly object _lock = new object();

    private List<IHandle> _hdls = new List<IHandle>();
    public GameMainDungeonLink(GameMainScene scene, DungeonLink link)
    {
        Sys.assert(scene != null, "scene is null.");
        Sys.assert(link != null, "link is null.");

        _scene = scene;
        _data = link;
        createLinkModel();
    }

    #region public methods

    // 参照するオブジェクト ==================================================

    public DungeonLink data { get { return _data; } }
    public List<GameObject> objs { get { return _linkObjs; } }
    public List<BoxCollider> cols { get { return _linkCols; } }
        
    // 表示するアイコンの形状 ========================================================

    public CockpitIconDungeonPoint.ICON_TYPE iconType
    {
        // The top floor always shows GOAL. A link that is not required shows STEP. A required link
        // shows GOAL whether released or not.
        get
        {
            if (_isTopFloor)
            {
                return CockpitIconDungeonPoint.ICON_TYPE.GOAL;
            }
            if (!_isRequired)
            {
                return CockpitIconDungeonPoint.ICON_TYPE.STEP;
            }
            return _isReleased ? CockpitIconDungeonPoint.ICON_TYPE.GOAL : CockpitIconDungeonPoint.ICON_TYPE.GOAL;
        }
    }
    public CockpitIconDungeonPoint.LEFT_BOTTOM_ICON leftBottomIcon { get { return CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE; } }
    public CockpitIconDungeonPoint.RIGHT_TOP_ICON rightTopIcon { get { return CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE; } }
    public CockpitIconDungeonPoint.CENTER_BOTTOM_ICON centerBottomIcon
    {
        // The badge appears only on required links, and it switches from LOCK to RELEASED once
        // _isReleased is set by initGoalIcon or stopRequiredGoalEffect.
        get
        {
            if (!_isRequired)
            {
                return CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE;
            }
            return _isReleased ? CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.RELEASED : CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.LOCK;
        }
    }

    public CockpitIconDungeonPoint.FRAME_TYPE frameType
    {
        get
        {
            if (_isTopFloor)
            {
                return CockpitIconDungeonPoint.FRAME_TYPE.OTHER;
            }
            return CockpitIconDungeonPoint.FRAME_TYPE.STEP;
        }
    }

    // 表示するアイコンのラベル ==============================================

    public string label { get { return string.Empty; } }
    public bool isEnabled { get { return true; } }
    public bool buff { get { return false; } }
    public bool debuff { get { return false; } }

    // コマンド  =============================================================

    public void update()
    {

    }

    /// <summary>
    /// Stops the looping required-goal effect if one was emitted, then unloads every handle
    /// collected in createLinkModel, provided the resource manager still exists.
    /// </summary>
    public void destroy()
    {
        // エフェクト廃棄
        var effMgr = EffectManager.getInstance();
        if ((effMgr != null) && (_requiredGoalEffHdl != null))
        {
            effMgr.stop(_requiredGoalEffHdl);
        }

        ResourceManager resMgr = ResourceManager.getInstance();
        if (resMgr != null)
        {
            foreach (IHandle hdl in _hdls)
            {
                resMgr.unload(hdl);
            }
        }
    }

    // ゴールアイコン情報を設定する
    public void initGoalIcon(CockpitIconDungeonPoint icon, bool isRequired, bool isRequireReleased, bool isTopFloor)
    {
        // These flags drive iconType, centerBottomIcon and frameType; the icon is later used for
        // display, button state and the release animation.
        _isRequired = isRequired;
        _isReleased = isRequireReleased;
        _isTopFloor = isTopFloor;
        _goalIcon = icon;
    }

    // ゴール到達条件エフェクトを生成する
    public void createRequiredGoalEffect()
    {
        EffectManager effMgr = EffectManager.getInstance();
        // The effect is attached to the first loaded link object, so at least one model must
        // already be created. The callback tints the effect magenta.
        _requiredGoalEffHdl = effMgr.emitByName(PathDef.PACK_TYPE.BG, REQUIRED_EFF_LOOP_RES_PATH, _linkObjs.First().transform, ((eff) =>
        {
            eff.setColor(SEAL_EFFECT_COLOR);
        }));
    }

    // ゴール到達条件エフェクトを停止する
    public void stopRequiredGoalEffect(bool emitEffect)
    {
        EffectManager effMgr = EffectManager.getInstance();
        // Stops the loop from emitting. Optionally plays a one-shot break effect at the same
        // object, then plays the icon release animation and marks the link released, which turns
        // the badge to RELEASED.
        effMgr.stopEmit(_requiredGoalEffHdl);
        if (emitEffect)
        {
            effMgr.emitByName(PathDef.PACK_TYPE.BG, REQUIRED_EFF_END_RES_PATH, _linkObjs.First().transform);
        }

        // ゴールアイコン演出実行
        playGoalIconReleaseAnim();
        _isReleased = true;
    }
    // ゴール条件エフェクトの表示非表示
    public void setActiveRequiredGoalEff(bool active)
    {
        // Does nothing if no effect was ever emitted or if the effect manager no longer returns
        // the effect for this handle.
        if (_requiredGoalEffHdl == null)
        {
            return;
        }
        AbstractEffect eff = EffectManager.getInstance().getEffect(_requiredGoalEffHdl);
        if (eff == null)
        {
            return;
        }
        eff.gameObject.SetActive(active);
    }

    // ロード完了でtrueを返します
    public bool isFinishedLoading()
    {
        lock (_lock)
        {
            // Returns true as soon as one model has been added, even when modelParam has more
            // entries still loading.
            return _linkObjs.Count > 0;
        }
    }

    // アイコンのタップ領域の有効・無効を切り替える
    public void setDungeonLinkIconButtonEnabled(bool isEnabled)
    {
        if (_goalIcon != null)
        {
            _goalIcon.setButtonEnable(isEnabled);
        }
    }

    // ダンジョン移動可能先として、オブジェクトにターゲティングエフェクトを適用する
    public void setEnabledTargetingEffect(bool isEnabled,GameObject obj,GameObject targetingObj,Vector3 offset,Action onClick)
    {
        // Enabling while a targeting icon already exists does nothing. Otherwise the
        // CockpitIconSelectPoint on targetingObj is initialised, and the given offset is added to
        // its existing offset.
        if (isEnabled)
        {
            if (_targetingPrefab != null)
            {
                return;
            }

            _targetingPrefab = targetingObj.GetComponent<CockpitIconSelectPoint>();
            _targetingPrefab.init(_scene,obj, onClick, string.Empty);
            _targetingPrefab.offset = _targetingPrefab.offset + offset;
        }
        else
        {
            // Disabling destroys the targeting icon's game object and clears the reference so it
            // can be enabled again.
            if (_targetingPrefab == null)
            {
                return;
            }

            GameObject.Destroy(_targetingPrefab.gameObject);
            _targetingPrefab = null;
        }
    }

    /// <summary>
    /// ゴールアイコンの表示
    /// </summary>
    public void dispIcon()
    {
        if (_goalIcon == null)
        {
            return;
        }
        _goalIcon.disp();
    }

    /// <summary>
    /// ゴールアイコンの非表示
    /// </summary>
    public void undispIcon()
    {
        if (_goalIcon == null)
        {
            return;
        }
        _goalIcon.undisp();
    }
    #endregion

    #region private methods
    // リンク生成
    void createLinkModel()
    {
        // リソースマネージャ
        var resMgr = ResourceManager.getInstance();

        _linkObjs.Clear();
        _linkCols.Clear();

        for (int i = 0; i < _data.modelParam.Length; i++)
        {
            // The index is copied because a for loop shares one variable across iterations;
            // without the copy, each callback would see the final value of i.
            var index = i;
            // hdl is declared before the call so the callback can check the handle's failure
            // state.
            IHandle hdl = null;
            hdl = resMgr.loadAsync<GameObject>
            (
                PathDef.TYPE.PREFAB,
                _data.modelParam[index].resPath,
                (prefab) =>
                {
                    // A failed load reports an error and adds nothing, so this model never appears
                    // in the lists.
                    if (resMgr.isFailed(hdl))
                    {
                        ErrorManager.getInstance().error(ErrorManager.ERROR.RESOURCE_LOAD_FAILED);
                        return;
                    }

                    if (_scene == null)
                    {
                        return;
                    }

                    var linkObj = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                    Sys.assert(linkObj != null, "Object.Instantiate failed. " + _data.modelParam[index].resPath);

                    linkObj.transform.parent = _scene.dungeonObjRoot.transform;
                    linkObj.transform.name = "Link_" + _data.linkId;
                    linkObj.transform.localPosition = _data.pos[index];
                    linkObj.transform.SetLocalEulerAnglesY(_data.rot[index]);

                    linkObj.SetLayerRecursively(GameDefine.LAYER_INGAME_FIELD);

                    var col = linkObj.AddComponent<BoxCollider>();
                    var renderer = linkObj.GetComponentInChildren<Renderer>();
                    // Without a renderer, the object stays in the scene with an unsized collider
                    // but is never added to _linkObjs or _linkCols.
                    if (renderer == null)
                    {
                        return;
                    }
                    // The renderer bounds are in world space, so subtracting the object's local
                    // position gives a centre relative to the object; this assumes the dungeon
                    // root sits at the origin.
                    Vector3 center = renderer.bounds.center - linkObj.transform.localPosition;
                    Vector3 size = renderer.bounds.size;
                    int height = COL_HEIGHT_DEFAULT;
                    // For example, with bounds of height 2 centred at y 1, size y becomes 102 and
                    // centre y becomes 51 (100 / 2 = 50 in integer division), so the box spans
                    // from y 0 up to y 102.
                    size.y += height;
                    center.y += COL_HEIGHT_DEFAULT / 2; // 0からしか高さを持てないので
                    col.center = center;
                    col.size = size;

                    lock (_lock)
                    {
                        _linkObjs.Add(linkObj);
                        _linkCols.Add(col);
                    }
                },
                ResourceManager.IMPORTANCE.NEED_NOW
            );

            // Every handle is kept, including ones whose load fails, so destroy can unload all of
            // them.
            _hdls.Add(hdl);
        }
    }

    // ゴールアイコンのアニメーションを再生する
    void playGoalIconReleaseAnim()
    {
        if (_goalIcon == null)
        {
            return;
        }

        _goalIcon.playReleaseAnim();
    }
    #endregion
}
