using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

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
