/*
 * Loads the prefabs listed in inspector-set PrefabCreateParam entries through ResourceManager,
 * then places an instance of each under its attach object, applies its parameters and initializes
 * it. load starts one async load per entry. Once MultipleAction reports all of them finished, a
 * coroutine creates the instances over several frames, and isLoaded turns true when that coroutine
 * ends. unload destroys the instances and releases the recorded handles, and the owner prefab, if
 * set, is told about every initialized AbstractPrefab.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレハブを生成し自動ロード
/// </summary>
[Serializable]
public class PrefabCreateParam
{
    /// <summary>
    /// メモ
    /// </summary>
    [SerializeField] string _memo;

    /// <summary>
    /// 張る場所
    /// </summary>
    [SerializeField] GameObject _attachGo;

    /// <summary>
    /// 使用するプレハブ
    /// </summary>
    [SerializeField] AbstractPrefabParam _param;

    /// <summary>
    /// 参照するパス
    /// </summary>
    [SerializeField] string _path = string.Empty;
    public string path
    {
        get { return _path; }
    }

    /// <summary>
    /// プレハブ貼る用
    /// </summary>
    public GameObject attachGo
    {
        get { return _attachGo; }
    }

    /// <summary>
    /// プレハブの情報
    /// </summary>
    public AbstractPrefabParam prefabParam
    {
        get { return _param; }
    }
}

/// <summary>
/// プレハブローダー
/// </summary>
public class PrefabLoader : MonoBehaviour {

    /// <summary>
    /// 生成するプレハブ
    /// </summary>
    [SerializeField, Tooltip("生成するプレハブ")]
    private AbstractPrefab _prefabOwner;

    /// <summary>
    /// Each entry's path is a resource key, and several entries may share one path.
    /// </summary>
    [SerializeField]
    private PrefabCreateParam[] _prefabCreateParams;			// ロードしていくプレハブのリスト

    /// <summary>
    /// Keyed by path, so entries sharing a path keep only the first handle recorded; the others
    /// are unloaded as they arrive.
    /// </summary>
    private Dictionary<string, IHandle> _uiResourceHdls = new Dictionary<string, IHandle>();	// key: path	value: IHandle
    private List<GameObject> _createdGos = new List<GameObject>();	                                            // 生成したプレハブ
    private bool _isLoadedPrefabResources = false;
    /// <summary>
    /// True from load until unload; while it is false, isLoaded reports true without waiting.
    /// </summary>
    private bool _bLoading = false;

    #region Get/Set
    /// <summary>
    /// ローディング完了したか
    /// </summary>
    public bool isLoaded
    {
        get
        {
            // Before any load, after a completed unload, or when the entry array is null, nothing
            // is pending, so this returns true.
            if (_bLoading == false)
                return true;
            return _isLoadedPrefabResources;
        }
    }
    #endregion

    #region Function (Public)

	public void load()
	{
        loadPrefab();
	}

	/// <summary>
	/// 解放する
	/// </summary>
	public void unload()
	{
        unloadPrefab();
	}
	
	#endregion
	#region Function (Private)

    /// <summary>
    /// プレハブのロード開始
    /// </summary>
    private void loadPrefab()
    {
        // With no entry array, loading never starts and isLoaded keeps returning true.
        if (_prefabCreateParams == null) return;

        _bLoading = true;
        _isLoadedPrefabResources = false;

        var resMgr = ResourceManager.getInstance();
        MultipleAction maction = new MultipleAction();

        List<System.Action<System.Action>> loadActions = new List<Action<System.Action>>();
        foreach (PrefabCreateParam prefabInfo in _prefabCreateParams)
        {
            // 1個プレハブロードしたら、コールバックで次の処理へ
            var localPrefabInfo = prefabInfo;
            loadActions.Add((Action onFinishedOne) =>
            {
                string path = localPrefabInfo.path;

                IHandle hdl = null;
                // The callback captures hdl and reads it when the load finishes, so it records or
                // releases the handle of this load.
                hdl = resMgr.loadAsync<UnityEngine.Object>(path, (UnityEngine.Object prefab) =>
                {
                    Sys.assert(prefab != null, "load failed prefab . " + path);

                    // ロードした物を記録しておく
                    if (!this._uiResourceHdls.ContainsKey(path))
                    {
                        this._uiResourceHdls.Add(path, hdl);
                    }
                    else
                    {
                        // The recorded handle holds the resource; this load's reference is given back.
                        resMgr.unload(hdl);
                    }
                    // Called for duplicate paths too, so every action reports completion exactly
                    // once.
                    onFinishedOne();
                }, ResourceManager.IMPORTANCE.REQUIRED);
            });
        }

        // 全読み込み終わったらプレハブ生成へ
        maction.execute(loadActions, onLoadedPrefab);
    }

    /// <summary>
    ///　プレハブのロード終了
    /// </summary>
    private void unloadPrefab()
    {
        // 破棄
        foreach (GameObject go in _createdGos)
        {
            // Instances already destroyed elsewhere compare equal to null in Unity and are
            // skipped.
            if (go == null) continue;
            UnityEngine.Object.Destroy(go);
        }
        _createdGos.Clear();


        var resMgr = ResourceManager.getInstance();
        // Without a ResourceManager the handles are kept and _bLoading stays true, so isLoaded
        // still reflects the last load.
        if (resMgr == null)
        {
            return;
        }

        // ロードした分を解放
        foreach (IHandle hdl in _uiResourceHdls.Values)
        {
            resMgr.unload(hdl);
        }
        _uiResourceHdls.Clear();


        _bLoading = false;
    }

    /// <summary>
    /// プレハブのロードが終わったら呼ばれる
    /// </summary>
    private void onLoadedPrefab()
    {
        StartCoroutine(_onLoadedPrefab());
    }

    /// <summary>
    /// プレハブのロードが終わったら呼ばれる
    /// </summary>
    private IEnumerator _onLoadedPrefab()
    {
        PrefabCreateParam[] prefabInfos = _prefabCreateParams;

        // 生成しアタッチしていく
        List<PrefabCreateParam> listPrefab = new List<PrefabCreateParam>();
        List<AbstractPrefab> listUI = new List<AbstractPrefab>();
        foreach (PrefabCreateParam prefabInfo in prefabInfos)
        {
            if (prefabInfo == null)
            {
                listPrefab.Clear();
                listUI.Clear();
                listPrefab = null;
                listUI = null;
                yield break;
            }

            // 生成場所取得
            var attachGo = prefabInfo.attachGo;
            // Entries without an attach object or a loaded prefab are skipped without stopping the
            // others.
            if (attachGo == null) continue;

            // プレハブ取得
            UnityEngine.Object prefab = getPrefab(prefabInfo);
            if (prefab == null) continue;

            // インスタンス
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            if (go == null) continue;

            // 後始末用に記録
            _createdGos.Add(go);

            // 配置
            go.transform.SetParentKeepingLocalWithoutLayer(attachGo.transform);

            // UIプレハブのスクリプト取得
            AbstractPrefab ui = go.GetComponent<AbstractPrefab>();
            // Instances with no AbstractPrefab stay created and parented but get no setParam, init
            // or owner callback.
            if (ui == null) continue;

            // UIの情報のセット
            listPrefab.Add(prefabInfo);
            listUI.Add(ui);

            // Unity treats a yielded value that is not a yield instruction as a one-frame wait, so
            // each set-up instance costs one frame.
            yield return 3;
        }

        // One more frame passes before any instance is initialized.
        yield return 3;

        // プレハブの起動
        for (int i = 0; i < listPrefab.Count; ++i)
        {
            // setParam runs before init, so init sees the position from the entry's prefabParam; a
            // null prefabParam leaves the position unchanged.
            listUI[i].setParam(listPrefab[i].prefabParam);
            listUI[i].init();

            onCreatedPrefab(listUI[i]);
        }
        listPrefab.Clear();
        listUI.Clear();
        listPrefab = null;
        listUI = null;

        // Set only after every instance has been initialized and announced.
        _isLoadedPrefabResources = true;
    }

    /// <summary>
    /// プレハブ取得
    /// </summary>
    /// <param name="pathInfo">取得するプレハブの情報</param>
    private UnityEngine.Object getPrefab(PrefabCreateParam pathInfo)
    {
        string path = pathInfo.path;
        // Looks the prefab up by path, so entries sharing a path are instantiated from the same
        // loaded resource.
        Sys.assert(_uiResourceHdls.ContainsKey(path) && _uiResourceHdls[path] != null, "unknown ui resource " + path);

        return ResourceManager.getInstance().getResource<UnityEngine.Object>(_uiResourceHdls[path]);
    }

    /// <summary>
    /// プレハブ生成時に呼ばれる.
    /// </summary>
    private void onCreatedPrefab(AbstractPrefab obj)
    {
        // Nullなら呼ばなくてよい
        if (_prefabOwner == null) return;

        _prefabOwner.onCreatedPrefab(obj);
    }

    #endregion

}
