/*
 * Base for components that load one texture asynchronously through ResourceManager and hand it to
 * a subclass through onLoaded. loadTexture records the requested name, shows the optional loading
 * indicator and starts the load. Its callback drops any result whose name no longer matches the
 * latest request. unloadTexture runs the preUnload hook and then releases the held handle, and
 * OnDestroy calls it so the handle is released along with the component. Subclasses call
 * unloadTexture before loadTexture, because loadTexture overwrites the handle field.
 */
using UnityEngine;

/// <summary>
/// 画像読み込みを行うクラスの基底.
/// </summary>
abstract public class AbstractImageLoader : MonoBehaviour
{
    [SerializeField]
    private CommonLoading _commonLoading; //!< ローディング

    private IHandle _hdl;         //!< リソース読み込みハンドル

    /// <summary>
    /// Compared with the loaded texture's name in the callback, so a late result from an earlier
    /// request is ignored.
    /// </summary>
    private string _curTextureName = string.Empty; //!< 現在読み込まれているテクスチャー


    void OnDestroy()
    {
        unloadTexture();
    }


    // テクスチャのロードが終わったら呼ばれる
    abstract protected void onLoaded(Texture tex);


    // テクスチャを読み込む
    protected void loadTexture(PathDef.TYPE pathType, string textureName)
    {
        // Set before the empty check, so an empty request also invalidates any load still in
        // flight.
        _curTextureName = textureName;

        if (string.IsNullOrEmpty(textureName))
        {
            return;
        }

        if (_commonLoading != null)
        {
            _commonLoading.gameObject.SetActive(true);
            _commonLoading.dispStart();
        }

        _hdl = ResourceManager.getInstance().loadAsync<Texture>(
            PathDef.getPath(pathType) + textureName,
            (Texture obj) =>
            {
                // Unity's overloaded comparison is true once the component is destroyed, so the
                // callback touches nothing after teardown.
                if (this == null) { return; }

                Texture tex = obj;
                if (tex == null) { return; }
                if (tex.name != _curTextureName) { return; }

                if (_commonLoading != null)
                {
                    _commonLoading.dispEnd();
                }

                onLoaded(tex);
            });
    }

    // テクスチャをアンロードする
    protected void unloadTexture()
    {
        // Runs even when no handle is held, so subclasses can clear what they display.
        preUnload();

        if (_hdl == null)
        {
            return;
        }

        ResourceManager resMng = ResourceManager.getInstance();
        if (resMng == null)
        {
            return;
        }

        resMng.unload(_hdl);
        _hdl = null;
    }
    
    // アンロード前に行う処理.
    virtual protected void preUnload()
    {

    }
}
