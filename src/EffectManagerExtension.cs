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

    /// <summary>
    /// One group, so both battle pack types are requested together.
    /// </summary>
    private static readonly ResourceManagerExtension.PackTypeWithPostfix[] BATTLE_PACKS = new ResourceManagerExtension.PackTypeWithPostfix[] {
        new ResourceManagerExtension.PackTypeWithPostfix {packTypes = new PathDef.PACK_TYPE[]{
            PathDef.PACK_TYPE.EFF_BATTLE_COMMON_PREFABS,
            PathDef.PACK_TYPE.EFF_KICKER_HIT_EFFECT,
        }},
    };

    /// <summary>
    /// Plain pack types, not PackTypeWithPostfix groups: the enemy and eliminator helpers apply the
    /// caller's postfix to each one themselves.
    /// </summary>
    private static readonly PathDef.PACK_TYPE[] ENEMY_PACKS = {
        PathDef.PACK_TYPE.EFF_ENEMY,
        PathDef.PACK_TYPE.EFF_KICKER_ENEMY,
    };

    private static readonly PathDef.PACK_TYPE[] ELIMINATOR_PACKS = {
        PathDef.PACK_TYPE.EFF_ELIMINATOR,
        PathDef.PACK_TYPE.EFF_KICKER_ELIMINATOR,
    };

    /// <summary>
    /// EFF_RANKERS_BASE is also in the second IN_DUNGEON_PACKS group, so both sets name the same
    /// pack type.
    /// </summary>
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
        // The instance argument is not used; the packs live in the resource manager singleton, and
        // importance, priority and ignoreTerminalUnload pass through unchanged.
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
            // No callback is passed; the returned handle is the only way to follow or release the
            // load.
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
            // False as soon as one pack type is not loaded, so true means every type for this
            // postfix is loaded.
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
        // Forwards with no preEmit and no onFinished.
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

        // Reached only after tryGetResource succeeded; the assert flags a resource that was found
        // but is null.
        Sys.assert(obj != null, "effect cast failed. name : "+ effPath);
        // The GameObject itself is passed, so emit works from the loaded template rather than from
        // a path.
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
        // No effect parameter is passed; emit receives the path string instead of a loaded object.
        return instance.emit(path, parent, preEmit, onFinished, null, delay);
    }

    // キッカー名を指定してエフェクトを再生
    public static IHandle emitByKicker(this EffectManager instance, string kickerPath, Transform parent)
    {
        // As in emitByName, rm is used without a null check, so the resource manager must exist
        // before a kicker is played.
        var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

        AbstractEffectKicker kicker;
        // A missing kicker returns null without calling anything; the overload below also never
        // calls onFinished in that case.
        if (!rm.tryGetResource<AbstractEffectKicker>(PathDef.TYPE.EFFECT_KICKER, kickerPath, out kicker))
        {
            return null;
        }

        Sys.assert(kicker != null, "kicker cast failed. path : " + kickerPath);
        // Kicks without callbacks; use the overload below to learn when the effect ends.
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
        // preEmit and onFinished go to the kicker unchanged.
        return kicker.kick(parent, preEmit, onFinished);
    }
}
