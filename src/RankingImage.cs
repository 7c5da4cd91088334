/*
 * Loads ranking images and shows them either on a UI texture (RankingImage2D) or on a mesh
 * material (RankingImage3D). The shared set picks an image name from the MasterRanking by TYPE and
 * a directory by TYPE: MEDAL uses the medal directory and every other type uses the ranking
 * texture directory. It skips the reload when the name equals the texture currently shown, as
 * reported by the subclass's getCurImageName; otherwise it unloads and loads again. The subclasses
 * differ only in where the loaded texture goes and where its name is read back.
 */
using UnityEngine;

/// <summary>
/// ランキングの画像を動的に読み込ために使うクラス.
/// </summary>
abstract public class AbstractRankingImage : AbstractImageLoader
{
    /// <summary>
    /// 読み込みに使われるプレハブのタイプ.
    /// </summary>
    public enum TYPE
    {
        SMALL,  //!< パーティーに表示されるようなやつ
        MIDDLE, //!< ランキング、リーダー選択に表示されるようなやつ
        LARGE,  //!< バトルシーンで表示されるようなやつ
        MEDAL,  //!< ミニゲーム中に表示されるようなやつ　
    }


    // 現在読み込まれている画像の名称を返す.
    protected abstract string getCurImageName();


    /// <summary>
    /// 表示するクラスを変える.
    /// </summary>
    /// <param name="ranking">表示するランキング情報。nullなどの場合、非表示になる.</param>
    /// <param name="type">表示するプレハブのタイプ</param>
    public void set(MasterRanking ranking, TYPE type = TYPE.MIDDLE)
    {
        string imageName = getImageName(ranking, type);

        // 表示されているテクスチャと同じなら処理しない
        if (imageName == getCurImageName())
        {
            return;
        }

        // 読み込んでいたのをアンロードする
        unloadTexture();

        // 各パスで画像読み込む
        loadTexture(getPathType(type), imageName);
    }

    // プレハブの種類によって、読み込む画像のパスを変える.
    private PathDef.TYPE getPathType(TYPE type)
    {
        if (type == TYPE.MEDAL)
        {
            return PathDef.TYPE.RANKING_MEDAL;
        }
        return PathDef.TYPE.RANKING_TEXTURE;
    }

    // プレハブの種類によって、読み込む画像を変える.
    private string getImageName(MasterRanking mr, TYPE type)
    {
        if (mr == null)
        {
            return string.Empty;
        }

        switch (type)
        {
            case TYPE.SMALL:
                return mr.iconNameS;

            case TYPE.MIDDLE:
                return mr.iconNameM;

            case TYPE.LARGE:
                return mr.iconNameL;

            case TYPE.MEDAL:
                return mr.mastermedalName;

            default:
                return string.Empty;
        }
    }
}

public class RankingImage2D : AbstractRankingImage
{
    [SerializeField]
    private UITexture _texture; //!< 画像


    void Start()
    {
        Sys.assert(_texture != null, "texture is null.");
    }

    // テクスチャのロード後の処理
    protected override void onLoaded(Texture tex)
    {
        // オブジェクトが非アクティブであればアクティブにする
        if (!_texture.gameObject.activeSelf)
        {
            _texture.gameObject.SetActive(true);
        }

        // 読み込んだテクスチャを適用する
        _texture.mainTexture = tex;
    }

    protected override string getCurImageName()
    {
        if (_texture.mainTexture == null)
        {
            return string.Empty;
        }

        return _texture.mainTexture.name;
    }
}

public class RankingImage3D : AbstractRankingImage
{
    [SerializeField]
    private MeshRenderer _renderer; //!< 画像

    void Start()
    {
        Sys.assert(_renderer != null, "renderer is null.");
    }

    // テクスチャのロード後の処理
    protected override void onLoaded(Texture tex)
    {
        // Reading material returns this renderer's own material instance, so the texture change
        // affects only this renderer.
        if (_renderer.material == null)
        {
            return;
        }

        Material mat = _renderer.material;
        mat.mainTexture = tex;
    }

    protected override string getCurImageName()
    {
        if (_renderer.material == null)
        {
            return string.Empty;
        }

        if (_renderer.material.mainTexture == null)
        {
            return string.Empty;
        }

        return _renderer.material.mainTexture.name;
    }
}
