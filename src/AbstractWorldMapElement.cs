/*
 * Base for world-map items drawn as one texture loaded by name. load fetches the texture named by
 * the subclass's imageName into the UITexture, keeping the image hidden until it arrives; end
 * releases it.
 */
using System;
using UnityEngine;

/// <summary>
/// 世界地図ィレメント.
/// </summary>
public abstract class AbstractWorldMapElement : AbstractWorldMapEntity
{
    [SerializeField]
    private UITexture _image;      //!< イメージ画像.

    private IHandle _hdl;          //!< Resourceハンドル.

    /// <summary>
    /// Resource名.
    /// </summary>
    protected abstract string imageName { get; }

    /// <summary>
    /// 幅取得.
    /// </summary>
    public override float width
    {
        get
        {
            return _image.width;
        }
    }

    /// <summary>
    /// 高さ取得.
    /// </summary>
    public override float height
    {
        get
        {
            return _image.height;
        }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void init()
    {
    }

    /// <summary>
    /// 終了.
    /// </summary>
    public void end()
    {
        unload();
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Start()
    {
        Sys.assert(_image != null, "image is null.");
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
    }

    /// <summary>
    /// ロード.
    /// </summary>
    protected void load(Action onEnd = null)
    {
        // A live handle means a load is already in flight or done, so repeated calls are ignored
        // and their onEnd is never called.
        if (_hdl != null)
        {
            return;
        }

        _image.enabled = false;
        _hdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(
            imageName,
            (Texture obj) =>
            {
                // Unity's overloaded == reports a destroyed component as null, so a callback
                // arriving after destruction does nothing.
                if(this == null)
                {
                    return;
                }

                Texture tex = obj;
                Sys.assert(tex != null, "not found " + imageName);
                
                _image.enabled = true;
                _image.mainTexture = tex;

                if (onEnd != null)
                {
                    onEnd();
                }
            }, ResourceManager.IMPORTANCE.MIDDLE);
    }

    /// <summary>
    /// アンロード.
    /// </summary>
    private void unload()
    {
        if (_hdl == null)
        {
            return;
        }

        // Clearing the handle allows a later load to fetch the texture again.
        _image.enabled = false;
        SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_hdl);
        _hdl = null;
    }
}
