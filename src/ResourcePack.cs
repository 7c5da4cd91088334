/*
 * Extends Resource for bundles holding many assets listed in a ResourcePackHeader stored under the
 * name "header". After the base bundle load succeeds, the state is reset to NONE so loadPack
 * decides the final state: it loads the header, then every listed asset into objs, yielding after
 * every 8 loads. progress weights the bundle download at 50%, the header at 10% and the assets at
 * 40%.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ResourcePack : Resource{
  public const string PACK_HEADER_POSTFIX = "_header";
  public const string PACK_HEADER_NAME = "header";
  public const int LOAD_WAIT_CYCLE = 8;
  private ResourcePackHeader _header;
  private UnityEngine.Object[] _objs;
  float _progressHeader = 0f;
  float _progressAssets = 0f;

  //=============================================================================
  // プロパティ
  //=============================================================================
  public string[] mPaths{get{return _header == null ? null : _header.names;}}
  public UnityEngine.Object[] objs{get{return _objs;}}
  public override float progress{
    get{
      if(isLoaded) return 1f;
      // E.g. bundle done (1), header done (1) and half the assets (0.5) give 0.5 + 0.1 + 0.2 =
      // 0.8.
      return _progress * 0.5f + _progressHeader * 0.1f + _progressAssets * 0.4f;
    }
  }

  //=============================================================================
  // メソッド
  //=============================================================================
  static public string getSlicedPackPath(string path, int idx){
    if(path.IndexOf("1.2.3") >= 0)
      return path.Replace("1.2.3", idx + "_1.2.3");
    else if(path.IndexOf(ASSET_BUNDLE_EXT) >= 0)
      return path.Replace(ASSET_BUNDLE_EXT, "_" + idx + ASSET_BUNDLE_EXT);
    else
      return path + "_" + idx;
  }

  public ResourcePack(string resourceManagedPath) : base(resourceManagedPath){}

  protected override IEnumerator loadExternal(){
    if(_state == STATE.LOADED){
      yield break; // ロード済み
    }

    // バンドルをロードする
    IEnumerator baseItr = base.loadExternal();
    while(baseItr.MoveNext())yield return baseItr.Current;
    // The base load ends LOADED on success; reset to NONE so only loadPack can mark the pack
    // loaded.
    if(_state != STATE.FAILED){
      _state = STATE.NONE;
    }
    else{
      yield break;
    }

    // パックをロード
    IEnumerator packItr = loadPack();
    while(packItr.MoveNext())yield return packItr.Current;
  }

  protected override IEnumerator loadInApp(){
    if(_state == STATE.LOADED){
      yield break; // ロード済み
    }

    IEnumerator baseItr = base.loadInApp();
    while(baseItr.MoveNext())yield return baseItr.Current;
    if(_state != STATE.FAILED){
      _state = STATE.NONE;
    }
    else{
      yield break;
    }

    IEnumerator packItr = loadPack();
    while(packItr.MoveNext())yield return packItr.Current;
  }

  /// <summary>
  /// Clears pack data first, then the base releases the bundle.
  /// </summary>
  protected override void unload(bool unloadAllLoadedObjs){
    _header = null;
    _objs = null;

    base.unload(unloadAllLoadedObjs);
  }

  private IEnumerator loadPack(){
    if(_asset == null || _state == STATE.FAILED){
      yield break;
    }

    // Assets already loaded are reused without reading the bundle again.
    if(_objs != null){
      _state = STATE.LOADED;
      yield break;
    }

    _header = _asset.Load(PACK_HEADER_NAME, typeof(ResourcePackHeader)) as ResourcePackHeader;
    // A bundle without a header fails the whole pack.
    if(_header == null){
      _state = STATE.FAILED;
      yield break;
    }
    _progressHeader = 1f;
    yield return null;

    int len = _header.names.Length;
    float oneProgress = 1f / len;
    var objs = new UnityEngine.Object[len];
    for(int i = 0; i < len; ++i){
      var key = _header.names[i];
      var o = _asset.Load(key, typeof(UnityEngine.Object));
      objs[i] = o;
      _progressAssets += oneProgress;

      // Yields after indices 7, 15, 23 and so on, spreading the loads over frames.
      if( i % LOAD_WAIT_CYCLE == LOAD_WAIT_CYCLE - 1){
        yield return null;
      }
    }
    _objs = objs;
    _progressAssets = 1f;
    _state = STATE.LOADED;
  }
}
