using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

//****************************************************************************
// EffectManager
//****************************************************************************
public static class EffectManagerExtension
{
    /// <summary>
    /// Two entries, so the common refs pack finishes loading before the second group is requested.
    /// </summary>
    private static readonly ResourceManagerExtension.PackTypeWithPostfix[] IN_DUNGEON_PACKS = new ResourceManagerExtension.PackTypeWithPostfix[] {
        new ResourceManagerExtension.PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.EFF_FIELD_COMMON_REFS}},
        new ResourceManagerExtension.PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{
            PathDef.PACK_TYPE.EFF_FIELD_COMMON_PREFABS,
            PathDef.PACK_TYPE.EFF_CAMERA,
            PathDef.PACK_TYPE.EFF_RANKERS_BASE,
            PathDef.PACK_TYPE.EFF_EX_RANKER,
            PathDef.PACK_TYPE.EFF_KICKER_COMMON,
            PathDef.PACK_TYPE.EFF_KICKER_PLAYER,
            PathDef.PACK_TYPE.EFF_KICKER_OTHER,
            PathDef.PACK_TYPE.EFF_KICKER_EX_RANKER,
        }},
    };

    private static readonly ResourceManagerExtension.PackTypeWithPostfix[] BATTLE_PACKS = new ResourceManagerExtension.PackTypeWithPostfix[] {
        new ResourceManagerExtension.PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{
            PathDef.PACK_TYPE.EFF_BATTLE_COMMON_PREFABS,
            PathDef.PACK_TYPE.EFF_KICKER_HIT_EFFECT,
        }},
    };

    private static readonly PathDef.PACK_TYPE[] ENEMY_PACKS = {
        PathDef.PACK_TYPE.EFF_ENEMY,
        PathDef.PACK_TYPE.EFF_KICKER_ENEMY,
    };

    private static readonly PathDef.PACK_TYPE[] ELIMINATOR_PACKS = {
        PathDef.PACK_TYPE.EFF_ELIMINATOR,
        PathDef.PACK_TYPE.EFF_KICKER_ELIMINATOR,
    };

    private static readonly ResourceManagerExtension.PackTypeWithPostfix[] RANKERS_BASE_PACKS = new ResourceManagerExtension.PackTypeWithPostfix[] {
        new ResourceManagerExtension.PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.EFF_RANKERS_BASE}},
    };

    private static readonly ResourceManagerExtension.PackTypeWithPostfix[] GACHA_PACKS = new ResourceManagerExtension.PackTypeWithPostfix[] {
        new ResourceManagerExtension.PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.EFF_GACHA, PathDef.PACK_TYPE.EFF_KICKER_GACHA}},
    };

    //================================================================================
    // InDungeon
    //================================================================================
    public static void loadInDungeonPacks(this EffectManager instance, ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT, NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0, bool ignoreTerminalUnload = false)
    {
        loadPacks(IN_DUNGEON_PACKS, importance, priority, ignoreTerminalUnload);
    }

    public static bool isLoadedInDungeonPacks(this EffectManager instance)
    {
        return isLoadedPacks(IN_DUNGEON_PACKS);
    }

    public static void unloadInDungeonPacks(this EffectManager instance)
    {
        unloadPacks(IN_DUNGEON_PACKS);
    }

    //================================================================================
    // BATTLE
    //================================================================================
    public static void loadBattlePacks(this EffectManager instance, ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT, NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0, bool ignoreTerminalUnload = false)
    {
        loadPacks(BATTLE_PACKS, importance, priority, ignoreTerminalUnload);
    }

    public static bool isLoadedBattlePacks(this EffectManager instance)
    {
        return isLoadedPacks(BATTLE_PACKS);
    }

    public static void unloadBattlePacks(this EffectManager instance)
    {
        unloadPacks(BATTLE_PACKS);
    }

    //================================================================================
    // ENEMY
    //================================================================================
    public static List<IHandle> loadEnemyPacks(this EffectManager instance, string postfix, ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT, NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0, bool ignoreTerminalUnload = false)
    {
        // Returns one handle per pack type in ENEMY_PACKS order. These handles are not recorded in
        // _packHdls, so isLoadedPacks and unloadPacks do not see them; the caller owns them.
        var ret = new List<IHandle>();

        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        // Without a resource manager the list is empty rather than null.
        if (rm == null)
        {
            return ret;
        }

        foreach (var type in ENEMY_PACKS)
        {
            var handle = rm.loadPackAsync<UnityEngine.Object>(type, postfix, null, importance, priority, ignoreTerminalUnload);
            ret.Add(handle);
        }

        return ret;
    }

    public static bool isLoadedEnemyPacks(this EffectManager instance, string postfix)
    {
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        if (rm == null)
        {
            return false;
        }

        // Checks with the same postfix used for loading; a different postfix names different
        // packs.
        foreach (var type in ENEMY_PACKS)
        {
            if (!rm.isLoaded(type, postfix))
            {
                return false;
            }
        }

        return true;
    }

    //================================================================================
    // ELIMINATOR
    //================================================================================
    public static List<IHandle> loadEliminatorPacks(this EffectManager instance, string postfix, ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT, NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0, bool ignoreTerminalUnload = false)
    {
        // Same contract as loadEnemyPacks, for the eliminator pack types.
        var ret = new List<IHandle>();

        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        if (rm == null)
        {
            return ret;
        }

        foreach (var type in ELIMINATOR_PACKS)
        {
            var handle = rm.loadPackAsync<UnityEngine.Object>(type, postfix, null, importance, priority, ignoreTerminalUnload);
            ret.Add(handle);
        }

        return ret;
    }

    public static bool isLoadedEliminatorPacks(this EffectManager instance, string postfix)
    {
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        if (rm == null)
        {
            return false;
        }

        foreach (var type in ELIMINATOR_PACKS)
        {
            if (!rm.isLoaded(type, postfix))
            {
                return false;
            }
        }

        return true;
    }

    //================================================================================
    // RANKERS_BASE
    //================================================================================
    public static void loadRankesBasePacks(this EffectManager instance, ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT, NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0, bool ignoreTerminalUnload = false)
    {
        loadPacks(RANKERS_BASE_PACKS, importance, priority, ignoreTerminalUnload);
    }

    public static bool isLoadedRankesBasePasks(this EffectManager instance)
    {
        return isLoadedPacks(RANKERS_BASE_PACKS);
    }

    public static void unloadRankesBasePacks(this EffectManager instance)
    {
        unloadPacks(RANKERS_BASE_PACKS);
    }

    //================================================================================
    // GACHA
    //================================================================================
    public static void loadGachaPacks(this EffectManager instance, ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT, NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0, bool ignoreTerminalUnload = false)
    {
        loadPacks(GACHA_PACKS, importance, priority, ignoreTerminalUnload);
    }

    public static bool isLoadedGachaPacks(this EffectManager instance)
    {
        return isLoadedPacks(GACHA_PACKS);
    }

    public static void unloadGachaPacks(this EffectManager instance)
    {
        unloadPacks(GACHA_PACKS);
    }

    /// <summary>
    /// Each helper does nothing, or returns false, when the resource manager singleton is missing.
    /// </summary>
    private static void loadPacks(ResourceManagerExtension.PackTypeWithPostfix[] packs, ResourceManager.IMPORTANCE importance, NetworkRequest.PRIORITY priority, bool ignoreTerminalUnload)
    {
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        if (rm == null)
        {
            return;
        }

        rm.loadPacks(packs, importance, priority, ignoreTerminalUnload);
    }

    private static bool isLoadedPacks(ResourceManagerExtension.PackTypeWithPostfix[] packs)
    {
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        if (rm == null)
        {
            return false;
        }

        return rm.isLoadedPacks(packs);
    }

    private static void unloadPacks(ResourceManagerExtension.PackTypeWithPostfix[] packs)
    {
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        if (rm == null)
        {
            return;
        }

        rm.unloadPacks(packs);
    }

    // テンプレートのpath指定でエフェクトを再生させる
    public static IHandle emitByName(this EffectManager instance, PathDef.PACK_TYPE type, string effPath, Transform parent, AbstractEffect.Param effectParam = null, float delay = 0.0f)
    {
        return emitByName(instance, type, effPath, parent, null, null, effectParam, delay);
    }

    // テンプレートのpath指定でエフェクトを再生させる
    public static IHandle emitByName(this EffectManager instance, PathDef.PACK_TYPE type, string effPath, Transform parent, Action<AbstractEffect> preEmit, AbstractEffect.Param effectParam = null, float delay = 0.0f)
    {
        return emitByName(instance, type, effPath, parent, preEmit, null, effectParam, delay);
    }

    // テンプレートのpath指定でエフェクトを再生させる
    public static IHandle emitByName(this EffectManager instance, PathDef.PACK_TYPE type, string effPath, Transform parent, Action<AbstractEffect> preEmit, Action onFinished, AbstractEffect.Param effectParam = null, float delay = 0.0f)
    {
        // Unlike the pack helpers, this has no null check on the resource manager.
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

        GameObject obj = null;
        // When the resource is not available, onFinished is still called, so callers that wait for
        // completion are released even though nothing plays and null is returned.
        if (!rm.tryGetResource<GameObject>(type, effPath, out obj))
        {
            if (onFinished != null)
            {
                onFinished();
            }
            return null;
        }

        Sys.assert(obj != null, "effect cast failed. name : "+ effPath);
        return instance.emit(obj, parent, preEmit, onFinished, effectParam, delay);
    }

    // ScreenEffect エフェクトを再生する.
    public static IHandle emitScreen(this EffectManager instance, PathDef.PACK_TYPE pack, string effectName, Transform parent = null, float delay = 0.0f)
    {
        return emitScreen(instance, pack, effectName, parent, null, null, delay);
    }

    // ScreenEffect エフェクトを再生する.
    public static IHandle emitScreen(this EffectManager instance, PathDef.PACK_TYPE pack, string effectName, Transform parent, Action<AbstractEffect> preEmit, Action onFinished = null, float delay = 0.0f)
    {
        // Builds the path from the pack source root with no postfix, plus the ScreenEffect folder
        // and the effect name; it is not checked for being loaded before emitting.
        string path = PathDef.getPackSrc(pack, null) + "ScreenEffect/" + effectName;
        return instance.emit(path, parent, preEmit, onFinished, null, delay);
    }

    // キッカー名を指定してエフェクトを再生
    public static IHandle emitByKicker(this EffectManager instance, string kickerPath, Transform parent)
    {
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

        AbstractEffectKicker kicker;
        // A missing kicker returns null without calling anything; the overload below also never
        // calls onFinished in that case.
        if (!rm.tryGetResource<AbstractEffectKicker>(PathDef.TYPE.EFFECT_KICKER, kickerPath, out kicker))
        {
            return null;
        }

        Sys.assert(kicker != null, "kicker cast failed. path : " + kickerPath);
        return kicker.kick(parent);
    }

    // キッカー名を指定してエフェクトを再生
    public static IHandle emitByKicker(this EffectManager instance, string kickerPath, Transform parent, Action<AbstractEffect> preEmit, Action onFinished = null)
    {
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

        AbstractEffectKicker kicker;
        if (!rm.tryGetResource<AbstractEffectKicker>(PathDef.TYPE.EFFECT_KICKER, kickerPath, out kicker))
        {
            return null;
        }

        Sys.assert(kicker != null, "kicker cast failed. path : " + kickerPath);
        return kicker.kick(parent, preEmit, onFinished);
    }
}


//****************************************************************************
// resourceManager
//****************************************************************************
public static class ResourceManagerExtension
{
    /// <summary>
    /// Maps pack path to its load handle, shared by every ResourceManager caller; the path from
    /// PathDef.getPackPath is the key, so the same type with a different postfix is a separate
    /// entry.
    /// </summary>
    private static Hashtable _packHdls = new Hashtable();

    /// <summary>
    /// A null postfix is passed through to PathDef.getPackPath unchanged.
    /// </summary>
    public class PackTypeWithPostfix
    {
        public PathDef.PACK_TYPE[] packTypes;
        public string postfix;
    }

    public static void loadPacks(this ResourceManager rm, PackTypeWithPostfix[] packTypesList, ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT, NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0, bool ignoreTerminalUnload = false)
    {
        // ロードを開始(同じタイプの場合、HandlerSetがあるのでロードは1回しか発生しない)
        var orderRoutine = orderLoadRoutine(rm, packTypesList, importance, priority, ignoreTerminalUnload);
        rm.StartCoroutine(orderRoutine);
    }

    /// <summary>
    /// False as soon as any path has no handle yet, so it returns false between the loadPacks call
    /// and the coroutine registering that path; an empty list returns true.
    /// </summary>
    public static bool isLoadedPacks(this ResourceManager rm, PackTypeWithPostfix[] packTypesList)
    {
        foreach (var packTypes in packTypesList)
        {
            var types = packTypes.packTypes;
            var postfix = packTypes.postfix;

            foreach (var type in types)
            {
                var path = PathDef.getPackPath(type, postfix);
                if (!_packHdls.ContainsKey(path))
                {
                    return false;
                }

                IHandle hdl = _packHdls[path] as IHandle;
                if (!rm.isLoaded(hdl))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Only checks that no registered handle has failed: a path still loading counts as success,
    /// while a path not yet registered counts as failure.
    /// </summary>
    public static bool isSuccessLoadPacks(this ResourceManager rm, PackTypeWithPostfix[] packTypesList)
    {
        foreach (var packTypes in packTypesList)
        {
            var types = packTypes.packTypes;
            var postfix = packTypes.postfix;

            foreach (var type in types)
            {
                var path = PathDef.getPackPath(type, postfix);
                if (!_packHdls.ContainsKey(path))
                {
                    return false;
                }

                IHandle hdl = _packHdls[path] as IHandle;
                if (rm.isFailed(hdl))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Releases entries in reverse list order, so packs loaded later are released first. Paths with
    /// no registered handle are skipped, so calling it twice or for never-loaded packs does
    /// nothing.
    /// </summary>
    public static void unloadPacks(this ResourceManager rm, PackTypeWithPostfix[] packTypesList)
    {
        var allPackTypesList = new List<PackTypeWithPostfix>(packTypesList);
        allPackTypesList.Reverse();
        foreach (var packTypes in allPackTypesList)
        {
            var types = packTypes.packTypes;
            var postfix = packTypes.postfix;

            foreach (var type in types)
            {
                var path = PathDef.getPackPath(type, postfix);
                if (!_packHdls.ContainsKey(path))
                {
                    continue;
                }

                var hdl = _packHdls[path] as IHandle;
                rm.unloadPack(hdl);

                // Removing the entry lets a later loadPacks request the same path again.
                _packHdls.Remove(path);
            }
        }
    }

    /// <summary>
    /// Order matters because loading proceeds entry by entry: statics first, then environment, then
    /// 2D, then 3D additive packs. A null or empty directory leaves its group out.
    /// </summary>
    public static PackTypeWithPostfix[] createInDungeonPacks(this ResourceManager rm, string environmentDir, string additive2DDir, string additive3DDir, bool withoutStatics = false)
    {
        List<PackTypeWithPostfix> ret = new List<PackTypeWithPostfix>();

        if (!withoutStatics)
        {
            ret.AddRange(createInDungeonStaticPacks(rm));
        }

        if (!string.IsNullOrEmpty(environmentDir))
        {
            ret.AddRange(createInDungeonEnvironmentPacks(rm, environmentDir));
        }

        if (!string.IsNullOrEmpty(additive2DDir))
        {
            ret.AddRange(createInDungeonAdditive2DPacks(rm, additive2DDir));
        }

        if (!string.IsNullOrEmpty(additive3DDir))
        {
            ret.AddRange(createInDungeonAdditive3DPacks(rm, additive3DDir));
        }

        return ret.ToArray();
    }

    /// <summary>
    /// Same list without the static packs, so static packs stay registered when only the
    /// per-dungeon packs are unloaded.
    /// </summary>
    public static PackTypeWithPostfix[] createInDungeonUnloadPacks(this ResourceManager rm, string environmentDir, string additive2DDir, string additive3DDir)
    {
        return createInDungeonPacks(rm, environmentDir, additive2DDir, additive3DDir, true);
    }

    public static PackTypeWithPostfix[] createInDungeonStaticPacks(this ResourceManager rm)
    {
        return new PackTypeWithPostfix[]{
        // ダンジョンで共通で使用している2dテクスチャ
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_ADD2D_TEXTURES},},
        // 背景設定プレハブ
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_ADD2D_BACK_GROUND}, postfix = "Common"},
        // 2Dエフェクト
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_ADD2D_PREFABS}, postfix = "Common"},
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_POINT_MATERIALS}, postfix = "ste_mass"},
    };
	}

    public static PackTypeWithPostfix[] createInDungeonEnvironmentPacks(this ResourceManager rm, string environmentDir)
    {
        return new PackTypeWithPostfix[]{
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_POINT_MATERIALS}, postfix = environmentDir},
    };
	}

    public static PackTypeWithPostfix[] createInDungeonAdditive2DPacks(this ResourceManager rm, string additive2DDir)
    {
        return new PackTypeWithPostfix[]{
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_ADD2D_BACK_GROUND}, postfix = additive2DDir},
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_ADD2D_PREFABS}, postfix = additive2DDir},
    };
	}

    public static PackTypeWithPostfix[] createInDungeonAdditive3DPacks(this ResourceManager rm, string additive3DDir)
    {
        return new PackTypeWithPostfix[]{
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_ADD3D_TEXTURES}, postfix = additive3DDir},
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.DUN_ADD3D_PREFABS}, postfix = additive3DDir},
    };
	}

    public static PackTypeWithPostfix[] createGachaPacks(this ResourceManager rm)
    {
        return new PackTypeWithPostfix[]{
        // ガチャアニメパック
                new PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{PathDef.PACK_TYPE.ANIM_GACHA},},
    };
	}

    /// <summary>
    /// Runs as a coroutine: loads each entry in order and waits for that entry's new handles to
    /// finish before starting the next, so an earlier entry is fully loaded before any later one
    /// begins. A path already in _packHdls is skipped, so a pack is requested only once until it is
    /// unloaded or clearHandle runs.
    /// </summary>
    static IEnumerator orderLoadRoutine(ResourceManager rm, PackTypeWithPostfix[] loadPackTypesList, ResourceManager.IMPORTANCE importance, NetworkRequest.PRIORITY priority, bool ignoreTerminalUnload)
    {
        List<IHandle> hdls = new List<IHandle>();
        // すべての読み込み終了待つ
        foreach (var packTypes in loadPackTypesList)
        {
            var types = packTypes.packTypes;
            var postfix = packTypes.postfix;

            foreach (var t in types)
            {
                var path = PathDef.getPackPath(t, postfix);
                if (!_packHdls.ContainsKey(path))
                {
                    var sliceCount = PathDef.getPackSliceCount(t);
                    var h = rm.loadPackAsync<UnityEngine.Object>(path, sliceCount, null, importance, priority, ignoreTerminalUnload);
                    _packHdls.Add(path, h);

                    hdls.Add(h);
                }
            }

            // Only handles created in this pass are awaited; a path that was already registered is
            // not waited on here, even if its load is still in progress.
            if (hdls.Count > 0)
            {
                foreach (var h in hdls)
                {
                    // Waits only on isLoaded, so a handle that never reports loaded keeps this
                    // coroutine yielding every frame.
                    while (!rm.isLoaded(h))
                    {
                        yield return null;
                    }
                }

                hdls.Clear();
            }
        }
    }

    /// <summary>
    /// Only forgets the handles and unloads nothing; loadPacks will then request every path anew.
    /// </summary>
    static public void clearHandle()
    {
        _packHdls.Clear();
    }
}

//****************************************************************************
// AbstractScrollObject
//****************************************************************************
public abstract class AbstractScrollObject<T> : UnityEngine.MonoBehaviour where T : class
{
    [SerializeField]
    protected UIDragScrollView _dragScrollView;     // 各Itemはドラッグスクロールビューを持つ
    private T _data;

    //----------------------------------------------------
    // property
    //----------------------------------------------------
    public T data { get { return _data; } }

    /// <summary>
    /// Hooks the item's drag view to the parent scroll view before reparenting. The layer falls
    /// back to the default here and has to be set again afterwards.
    /// </summary>
    public void setParent(UIScrollView parent)
    {
        Sys.assert(parent != null, "arg error.");
        _dragScrollView.scrollView = parent;

        transform.SetParentKeepingLocalWithoutLayer(parent.transform); //layerがデフォルトになるので、後で再度セットされる.
    }

    /// <summary>
    /// The data is stored even when checkUpdateData rejects it, so the data property can hold a
    /// value that the view does not show yet. Null clears the view through resetView instead.
    /// </summary>
    public void setData(T data)
    {
        _data = data;

        if (data != null)
        {
            if (!checkUpdateData(data))
            {
                return;
            }

            updateView();
        }
        else
        {
            resetView();
        }
    }

    public void setDragEnable(bool enable)
    {
        _dragScrollView.enabled = enable;
    }

    //============================================================
    // virtual
    //============================================================
    protected virtual void Start()
    {
        Sys.assert(_dragScrollView != null, "dragScrollview is null.");
    }

    protected virtual void resetView() { }
    /// <summary>
    /// Returning false skips updateView for that data.
    /// </summary>
    protected virtual bool checkUpdateData(T Data) { return true; }
    protected abstract void updateView();
}

//****************************************************************************
// EventNotificationButton
//****************************************************************************
public class EventNotificationButton : UIButtonColor
{
    const float DEFAULT_LONG_PRESS_DURATION = 0.5f;

    [SerializeField]
    bool _changeScaleFlg = false;
    [SerializeField]
    Vector3 _normalScale;
    [SerializeField]
    Vector3 _pressedScale;
    [SerializeField]
    Vector3 _disabledScale;
    [SerializeField]
    float _scaleTransition;

    [SerializeField]
    List<Action<bool>> _onPress = new List<Action<bool>>();         // ボタンが押された時のコールバック(OnPress)
    [SerializeField]
    List<Action<bool>> _onHover = new List<Action<bool>>();         // 押した後に非選択時のコールバック(OnHover)
    [SerializeField]
    List<Action> _onDragOver = new List<Action>();                  // 他の位置にカーソルが移動したときのコールバック(OnDragOver)
    [SerializeField]
    List<Action> _onDragOut = new List<Action>();                   // カーソルが別位置から戻った時のコールバック(OnDragOut)
    [SerializeField]
    List<Action<bool>> _onSelect = new List<Action<bool>>();        // 選択時のコールバック(OnSelect)
    [SerializeField]
    List<Action> _onLongPress = new List<Action>();                 // 一定時間押したら呼ばれるコールバック
    [SerializeField]
    float _longPressDuration = DEFAULT_LONG_PRESS_DURATION;

    /// <summary>
    /// float.MaxValue means no press is active; Time.time minus it never exceeds the duration, so
    /// Update stays idle.
    /// </summary>
    float _pressStartTime = float.MaxValue;

    public List<Action<bool>> onPress { get { return _onPress; } }
    public List<Action<bool>> onHover { get { return _onHover; } }
    public List<Action> onDragOver { get { return _onDragOver; } }
    public List<Action> onDragOut { get { return _onDragOut; } }
    public List<Action<bool>> onSelect { get { return _onSelect; } }
    public List<Action> onLongPress { get { return _onLongPress; } }
    public float longPressDucation { get { return _longPressDuration; } }

    //============================================================
    // callback function
    //============================================================
    void Update()
    {
        // Fires once per press: the reset stops it from repeating until the next press. With a
        // duration of 0.5 and a press at time 10.0, it fires on the first frame after 10.5.
        if (Time.time - _pressStartTime > _longPressDuration)
        {
            actionCall(_onLongPress);
            _pressStartTime = float.MaxValue;
        }
    }

    /// <summary>
    /// Scale is set instantly on enable and disable, so there is no tween left running on an object
    /// that is turning off.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        changeScale(_normalScale, true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        changeScale(_disabledScale, true);
    }

    /// <summary>
    /// Callbacks run before the scale change and before base handling, so listeners see the press
    /// before the tween starts.
    /// </summary>
    protected override void OnPress(bool isPressed)
    {
        actionCall(_onPress, isPressed);
        if (isPressed)
        {
            changeScale(_pressedScale);
            _pressStartTime = Time.time;
        }
        else
        {
            changeScale(_normalScale);
            // Release clears the timer, so a release before the duration means the long press
            // never fires.
            _pressStartTime = float.MaxValue;
        }

        base.OnPress(isPressed);
    }

    protected override void OnHover(bool isOver)
    {
        actionCall(_onHover, isOver);
        base.OnHover(isOver);
    }

    /// <summary>
    /// Dragging back onto the button restores the pressed scale but does not restart the long-press
    /// timer.
    /// </summary>
    protected override void OnDragOver()
    {
        actionCall(_onDragOver);
        base.OnDragOver();
        changeScale(_pressedScale);

    }

    protected override void OnDragOut()
    {
        actionCall(_onDragOut);
        base.OnDragOut();
        changeScale(_normalScale);
    }

    protected override void OnSelect(bool isSelected)
    {
        actionCall(_onSelect, isSelected);
        base.OnSelect(isSelected);
        changeScale(_normalScale);
    }

    /// <summary>
    /// Lists are iterated directly, so a callback that adds or removes listeners on the same list
    /// while it runs will throw.
    /// </summary>
    void actionCall(List<Action<bool>> actions, bool flag)
    {
        foreach (var action in actions)
        {
            action(flag);
        }
    }

    void actionCall(List<Action> actions)
    {
        foreach (var action in actions)
        {
            action();
        }
    }

    /// <summary>
    /// スケール変更
    /// </summary>
    /// <param name="scale">変更後のスケール</param>
    /// <param name="instantScale">瞬間的に変更するか</param>
    protected void changeScale(Vector3 scale, bool instantScale = false)
    {
        // Does nothing unless scaling is turned on and a tween target exists.
        if (!_changeScaleFlg || !tweenTarget)
        {
            return;
        }

        if (instantScale)
        {
            transform.localScale = scale;
        }
        else
        {
            // The scale is tweened on tweenTarget but set directly on this transform when instant,
            // so the two differ when tweenTarget is another object.
            TweenScale.Begin(tweenTarget, _scaleTransition, scale);
        }
    }
}
