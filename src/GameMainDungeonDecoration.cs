/*
 * Loads a decoration prefab asynchronously from the data's resource path as soon as the object is
 * constructed. When the load callback succeeds, it places an instance of the prefab under the
 * scene's dungeon object root at the data position, on the in-game field layer. isFinishedLoading
 * reports readiness by checking whether that instance exists, and it reads the instance under the
 * same lock the callback uses to write it. destroy removes the instance and unloads the resource
 * handle.
 */
using UnityEngine;

public class GameMainDungeonDecoration
{
    GameMainScene _scene;
    DungeonDecoration _data;

    GameObject _decorationObj;
    IHandle _decorationHdl;

    /// <summary>
    /// Guards _decorationObj, which createDecorationModel writes from the load callback and
    /// isFinishedLoading reads.
    /// </summary>
    private readonly object _lock = new object();

    public GameMainDungeonDecoration(GameMainScene scene, DungeonDecoration decoration)
    {
        Sys.assert(scene != null, "scene is null.");
        Sys.assert(decoration != null, "decoration is null.");

        _scene = scene;
        _data = decoration;

        loadDecorationModel();
    }

    #region public methods

    // 参照するオブジェクト ==================================================

    public DungeonDecoration data { get { return _data; } }
    public GameObject obj { get { return _decorationObj; } }

    // コマンド ==============================================================

    public void destroy()
    {
        // The instance is destroyed first. The handle is released and cleared only if a
        // ResourceManager instance still exists; otherwise the handle is kept.
        GameObject.Destroy(_decorationObj);
        _decorationObj = null;
        if (_decorationHdl != null)
        {
            var resMgr = ResourceManager.getInstance();
            if (resMgr != null)
            {
                resMgr.unload(_decorationHdl);
                _decorationHdl = null;
            }
        }
    }

    // 初期ロードが終わったかを返します.
    public bool isFinishedLoading()
    {
        lock (_lock)
        {
            if (_decorationObj == null)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region private methods
    void loadDecorationModel()
    {
        // リソースマネージャ
        var resMgr = ResourceManager.getInstance();
        // When called from the constructor, the handle is still null, so an async load starts. The
        // else branch reuses the resource of an already-held handle instead of loading it again.
        if (_decorationHdl == null)
        {
            _decorationHdl = resMgr.loadAsync<GameObject>(
                PathDef.TYPE.PREFAB,
                _data.resPath,
                (prefab) =>
                {
                    // On a failed load, a resource error is reported and no instance is created,
                    // so _decorationObj stays null and isFinishedLoading keeps returning false.
                    if (resMgr.isFailed(_decorationHdl))
                    {
                        ErrorManager.getInstance().error(ErrorManager.ERROR.RESOURCE_LOAD_FAILED);
                        return;
                    }
                    if (prefab == null)
                    {
                        return;
                    }

                    createDecorationModel(prefab);
                },
                ResourceManager.IMPORTANCE.NEED_NOW
            );
        }
        else
        {
            var prefab = resMgr.getResource<GameObject>(_decorationHdl);
            createDecorationModel(prefab);
        }
    }

    void createDecorationModel(GameObject prefab)
    {
        // Without a scene there is no root to parent under, so nothing is created and loading
        // never counts as finished.
        if (_scene == null)
        {
            return;
        }

        var decorationObj = Object.Instantiate(prefab) as GameObject;

        decorationObj.transform.name = "Decoration_" + _data.decorationId;
        decorationObj.transform.parent = _scene.dungeonObjRoot.transform;
        decorationObj.transform.localPosition = _data.pos;

        decorationObj.SetLayerRecursively(GameDefine.LAYER_INGAME_FIELD);

        lock (_lock)
        {
            _decorationObj = decorationObj;
        }
    }
    #endregion
}
