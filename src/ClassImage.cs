/*
 * Shows a class emblem. set releases the previous texture, then loads the given MasterClass's
 * emblem path from the ranking texture directory, and onLoaded shows it on the icon. A null class
 * gives an empty name, so nothing loads after the unload. preUnload clears the icon's texture so a
 * released texture does not stay on screen.
 */
using UnityEngine;

public class ClassImage : AbstractImageLoader
{
    [SerializeField]
    private UITexture _icon; //!< アイコン

    /// <summary>
    /// 表示するクラスを変える.
    /// </summary>
    /// <param name="mc">表示するクラス情報。nullなどの場合、非表示になる.</param>
    public void set(MasterClass mc)
    {
        // 読み込んでいたのをアンロードする
        unloadTexture();

        // 各パスで画像読み込む
        loadTexture(PathDef.TYPE.RANKING_TEXTURE, getTexturePath(mc));
    }


    void Start()
    {
        Sys.assert(_icon != null, "icon is null.");
    }

    // テクスチャのロード後の処理
    protected override void onLoaded(Texture tex)
    {
        // オブジェクトが非アクティブであればアクティブにする
        if (!_icon.gameObject.activeSelf)
        {
            _icon.gameObject.SetActive(true);
        }
        // 読み込んだテクスチャを適用する
        _icon.mainTexture = tex;
    }

    // アンロード前に行う処理.
    override protected void preUnload()
    {
        base.preUnload();
        _icon.mainTexture = null;
    }


    /// <summary>
    /// テクスチャのパスを取得
    /// </summary>
    /// <param name="mc">表示するクラス情報</param>
    /// <returns>テクスチャのパス</returns>
    private string getTexturePath(MasterClass mc)
    {
        if (mc == null)
        {
            return string.Empty;
        }

        return mc.iconPathEmblem;
    }
}
