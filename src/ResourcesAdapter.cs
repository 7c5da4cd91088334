/*
 * Wraps Unity's Resources loading behind IHandle objects. loadBlocking returns a handle holding
 * the object; loadAsync returns one holding a ResourceRequest, and waitLoad later moves the
 * finished asset into the handle and calls the callback. Queries and unload accept only handles
 * made here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ResourcesAdapter : SingletonBaseWithGameObject<ResourcesAdapter> {
  private class Handle : IHandle{
    private string _path;
    private ResourceRequest _req;
    private UnityEngine.Object _obj;

    public Handle(string resourcePath, UnityEngine.Object asset){
      _path = resourcePath;
      _obj = asset;
    }
    public Handle(string resourcePath, ResourceRequest request){
      _path = resourcePath;
      _req = request;
    }

    public string path{get{return _path;}}

    public UnityEngine.Object obj{get{return _obj;}}

    public float progress{
      get{
        if(_req != null) return _req.progress;
        return _obj == null ? 0f : 1f;
      }
    }

    /// <summary>
    /// Counts a finished request too, whereas the adapter's isLoaded checks only obj, which
    /// waitLoad sets.
    /// </summary>
    public bool isLoaded{
      get{
        if(_obj != null) return true;
        if(_req != null && _req.isDone) return true;
        return false;
      }
    }

    public void applyReqAsset(){
      Sys.assert(_req != null, "load request is null.");
      _obj = _req.asset;
      _req = null;
    }
  }

  //-------------------------------------
  // public
  //-------------------------------------
  public IHandle loadBlocking<T>(string path) where T : UnityEngine.Object{
    T o = Resources.Load<T>(path);
    IHandle hdl = new Handle(path, o);
    return hdl;
  }

  public IHandle loadAsync<T>(string path, Action<T> onLoaded=null) where T : UnityEngine.Object{
    IHandle hdl;
    var req = Resources.LoadAsync(path, typeof(T));
    hdl = new Handle(path, req);

    Action<UnityEngine.Object> invoker = (UnityEngine.Object obj) => {
      // The result is cast with as, so a wrong type reaches the callback as null.
      if(onLoaded != null) onLoaded(obj as T);
    };
    StartCoroutine(waitLoad(hdl as Handle, invoker));
    return hdl;
  }

  public float getProgress(IHandle h){return getHandle(h).progress;}

  /// <summary>
  /// Works on the handle's obj field; a handle still loading has no obj and is ignored.
  /// </summary>
  public void unload(IHandle h){
    var o = getHandle(h).obj;
    if(o == null) return;

    if(o is GameObject || o is ScriptableObject) return; // GameObjectはUnloadできない
    Resources.UnloadAsset(o);
  }

  public AsyncOperation unloadUnusedResources(){
    return Resources.UnloadUnusedAssets();
  }

  public bool isLoaded(IHandle h){return getHandle(h).obj != null;}

  public T getResource<T>(IHandle h) where T : UnityEngine.Object{
    return getHandle(h).obj as T;
  }

  #region privateMethods
  private IEnumerator waitLoad(Handle h, Action<UnityEngine.Object> onLoaded){
    // hdl.reqが初期化できていない可能性があるので1フレーム待つ
    yield return new WaitForEndOfFrame();

    while(!h.isLoaded) yield return null;
    // Moves the asset into the handle and drops the request, so progress then reads 1 or 0 from
    // obj.
    h.applyReqAsset();
    onLoaded(h.obj);
  }

  private Handle getHandle(IHandle h){
    Handle ret = h as Handle;
    Sys.assert(ret != null, "handle is not ResourcesAdapter.Handle.");

    return ret;
  }
  #endregion privateMethods
}
