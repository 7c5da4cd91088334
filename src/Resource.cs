/*
 * Loads one asset, identified by a managed path, from a downloaded bundle, a bundle shipped in the
 * app, or the Resources folder, and releases it again. Callers queue Request objects; each run of
 * the calc coroutine waits until no other run is active and a request exists, handles the front
 * request, calls its onEnd and dequeues it. Load results end in _state: LOADED with obj set, or
 * FAILED, both of which count as isLoaded. Subclasses override the load and unload steps to extend
 * what is kept.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Resource {
  public const string ASSET_BUNDLE_EXT = ".bin";
  public const string PATH_SEPARATOR = "/";
  public const string FILE_SEPARATOR = "_";

  public class Request {
    public enum TYPE {
      LOAD_EXTERNAL,      // 外部アセットから読み込む
      LOAD_IN_APP,        // APP内アセットから読み込む
      LOAD_RES,           // Resフォルダから読み込む
      UNLOAD_LOOSE,       // AssetBundleのみ開放
      UNLOAD_ALL,         // AssetBundleと読み込んだオブジェクトを開放
      // Other names the callers use for the values above.
      UNLOAD_ASSETS_LOOSE = UNLOAD_LOOSE,
      UNLOAD_ASSETS_STRICT = UNLOAD_ALL,
    }

    public TYPE type;
    public Action onEnd;
  }

  public enum STATE {
    NONE,
    LOADED,
    FAILED,
  }

  //=============================================================================
  // インスタンス変数
  //=============================================================================
  private bool _processing;

  protected AssetBundle _asset;
  private IHandle _resHdl;

  protected Resource.STATE _state;
  private string _managedPath;
  private int _version;
  private uint _crc;
  private NetworkRequest.PRIORITY _priority = NetworkRequest.PRIORITY.MIDDLE0;
  private UnityEngine.Object _obj;

  protected float _progress = 0f;
  private int _refCnt = 0;

  private Queue<Resource.Request> _queue = new Queue<Resource.Request>();



  //=============================================================================
  // プロパティ
  //=============================================================================
  public string managedPath{get{return _managedPath;}}
  public int version{get{return _version;}}
  public uint crc{get{return _crc;}}
  public NetworkRequest.PRIORITY priority{get{return _priority;}}
  public UnityEngine.Object obj{get{return _obj;}}

  /// <summary>
  /// Clamped so decrements below zero leave it at 0; the class itself never reads it.
  /// </summary>
  public int refCnt{
    get{return _refCnt;}
    set{
      _refCnt = value;
      if(_refCnt < 0) _refCnt = 0;
    }
  }
  public bool hasReq{get{return (_queue.Count > 0);}}

  public virtual bool isInit{get{return _state == STATE.NONE;}}
  /// <summary>
  /// True on failure as well, meaning loading has finished; check isFailed to tell the outcomes
  /// apart.
  /// </summary>
  public virtual bool isLoaded{get{return _state == STATE.LOADED || _state == STATE.FAILED;}}
  public virtual bool isFailed{get{return _state == STATE.FAILED;}}
  public virtual float progress{
    get{
      if(_state == STATE.LOADED) return 1f;
      return _progress;
    }
  }

  //=============================================================================
  // public
  //=============================================================================
  static public string getExternalPath(string managedPath, int version){
    if(string.IsNullOrEmpty(managedPath)) return string.Empty;

    return managedPath.Replace(PATH_SEPARATOR, FILE_SEPARATOR) + FILE_SEPARATOR + version;
  }

  static public string getInternalPath(string managedPath){
    if(string.IsNullOrEmpty(managedPath)) return string.Empty;

    return ApplicationConfig.INT_RES_FULL_PATH_ROOT + managedPath + ASSET_BUNDLE_EXT;
  }

  /// <summary>
  /// Continues that example as "jn/ui_icon_3.bin", the name passed to the download request.
  /// </summary>
  static public string getCachePath(string managedPath, int version){
    string path = getExternalPath(managedPath, version);
    path = "jn" + PATH_SEPARATOR + path + ASSET_BUNDLE_EXT;
    return path;
  }

  public Resource(string resourceManagedPath){
    _managedPath = resourceManagedPath;
  }

  public void setLoaded(UnityEngine.Object resourceObj){
    _obj = resourceObj;
    _state = STATE.LOADED;
  }

  public void setLoadInfo(int resourceVersion, uint resourceCrc, NetworkRequest.PRIORITY loadPriority = NetworkRequest.PRIORITY.MIDDLE0){
    _version = resourceVersion;
    _crc = resourceCrc;
    _priority = loadPriority;
  }

  /// <summary>
  /// Releases only the bundle; obj and the LOADED state stay, so objects already taken from it
  /// remain usable.
  /// </summary>
  public void looseUnloadAsset(){
    if(_asset == null) return;

    _asset.Unload(false);
    _asset = null;
  }

  public void forceUnloadAsset(){
    unload(true);
  }

  public void request(Resource.Request r){
    _queue.Enqueue(r);
  }

  /// <summary>
  /// Handles exactly one request per run, so it must be run again for each queued request;
  /// _processing keeps concurrent runs from taking the same request.
  /// </summary>
  public IEnumerator calc(){
    while(_processing || _queue.Count <= 0) yield return null;
    _processing = true;

    IEnumerator itr = null;
    Resource.Request req = _queue.Peek();
    Resource.Request.TYPE t = req.type;
    // Unloads only when this is the last queued request; with later requests pending the unload is
    // skipped, but it is still dequeued and its onEnd still called.
    if( t == Resource.Request.TYPE.UNLOAD_LOOSE && _queue.Count <= 1){
      unload(false);
    }
    else if( t == Resource.Request.TYPE.UNLOAD_ALL && _queue.Count <= 1){
      unload(true);
    }
    else if(_state != STATE.LOADED){
      switch(t){
        case Resource.Request.TYPE.LOAD_EXTERNAL:
          itr = loadExternal();
          break;

        case Resource.Request.TYPE.LOAD_IN_APP:
          itr = loadInApp();
          break;

        case Resource.Request.TYPE.LOAD_RES:
          itr = loadByRes();
          break;
      }
      if(itr != null){
        while(itr.MoveNext()) yield return itr.Current;
      }
    }
    // onEnd runs before dequeuing, so hasReq is still true inside it.
    if(req.onEnd != null) req.onEnd();
    _queue.Dequeue();
    _processing = false;
  }

  //=============================================================================
  // protected
  //=============================================================================
  // キャッシュからの読みだしに失敗したらDLを試みる。
  protected virtual IEnumerator loadExternal(){
    if(_state == STATE.LOADED) yield break; // ロード済み

    // An empty path fails at once without a network request.
    if(string.IsNullOrEmpty(_managedPath)){
      _state = STATE.FAILED;
      yield break;
    }

    var p = getCachePath(_managedPath, _version);

    // Both callbacks clear loading, but only success assigns _asset; a null bundle afterwards ends
    // in FAILED.
    NetworkApiResourceDownload api = new NetworkApiResourceDownload(p, _version, _crc, _priority);
    bool loading = true;
    api.successConnectCallback = (NetworkRequest req, NetworkResponse res) => {
      _asset = res.body as AssetBundle;
      Sys.assert(_asset != null, "response body is not asset bundle. path : " + _managedPath);
      loading = false;
    };
    api.failConnectCallback = (NetworkRequest req, NetworkResponse res) => {
      loading = false;
    };
    _progress = 0f;
    api.addRequest();
    // Mirrors the request's progress each frame until a callback fires.
    while(loading){
      _progress = api.progress;
      yield return null;
    }
    _progress = 1f;

    if(_asset == null){
      _state = STATE.FAILED;
      yield break;
    }
    _obj = _asset.mainAsset;
    _state = STATE.LOADED;
  }

  // キャッシュにない時はAPPフォルダから読みだす
  protected virtual IEnumerator loadInApp(){
    if(_state == STATE.LOADED) yield break; // ロード済み

    _progress = 0f;
    FileManager fMgr = FileManager.getInstance();
    string p = getInternalPath(_managedPath);
    bool reading = true;
    // readByWWW reports progress through the second callback and passes null on error, which
    // becomes FAILED.
    fMgr.readByWWW(p, _version, _crc, (AssetBundle a) => {
      _asset = a;
      reading = false;
    }, (float prog) => {
      _progress = prog;
    });
    while(reading) yield return null;

    if(_asset == null){
      _state = STATE.FAILED;
      yield break;
    }
    _obj = _asset.mainAsset;
    _state = STATE.LOADED;
  }

  // assetbundleに入っていない時はResourceのフォルダから読みだす
  protected virtual IEnumerator loadByRes(){
    if(_state == STATE.LOADED) yield break; // ロード済み
    // Loads "jn/" + managedPath through ResourcesAdapter; the handle is kept so unload can release
    // it.
    string p = "jn" + PATH_SEPARATOR + _managedPath;
    bool loading = true;
    _resHdl = ResourcesAdapter.getInstance().loadAsync<UnityEngine.Object>(p, (UnityEngine.Object o) => {
      _obj = o;
      loading = false;
    });
    while(loading) yield return null;

    if(_obj == null){
      _state = STATE.FAILED;
      yield break;
    }
    _state = STATE.LOADED;
  }

  /// <summary>
  /// Releases both sources, the Resources handle and the bundle, and returns to NONE so a later
  /// load request loads again; the flag goes to AssetBundle.Unload to also destroy objects loaded
  /// from it.
  /// </summary>
  protected virtual void unload(bool unloadAllLoadedObjs){
    _obj = null;
    if(_resHdl != null){
      ResourcesAdapter a = ResourcesAdapter.getInstance();
      if(a != null){
        a.unload(_resHdl);
      }
      _resHdl = null;
    }

    if(_asset != null){
      _asset.Unload(unloadAllLoadedObjs);
      _asset = null;
    }
    _state = STATE.NONE;
  }
}
