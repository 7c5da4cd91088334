/*
 * Keeps WWW objects on a singleton list and calls Dispose on each one only after its isDone is
 * true.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UNITY側がAssetBundle読み込み完了後じゃないと開放してくれないので,
/// 開放してくれるまで静的オブジェクトにぶら下げるようのクラス.
/// </summary>
public class NetworkDisposer : SingletonBaseWithGameObject<NetworkDisposer> {
    private List<WWW> _disposeList  = new List<WWW>();


    public static void Dispose( WWW www ) {
        if( null != www ) {
            NetworkDisposer disp = SingletonBaseWithGameObject<NetworkDisposer>.getInstance();
            // If the singleton is not available, the object is not kept.
            if( null != disp ) disp._disposeList.Add( www );
        }
    }


    private void Update() {
        // Each frame removes at most one entry because of the break, so three finished entries
        // take three frames.
        for( int i = 0; i < _disposeList.Count; ++i ) {
            if( null == _disposeList[i] ) {
                _disposeList.RemoveAt( i );
                break;
            } else if( _disposeList[i].isDone ) {
                _disposeList[i].Dispose();
                _disposeList.RemoveAt( i );
                break;
            }
        }
    }

}
