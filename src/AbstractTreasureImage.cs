/*
 * Base for treasure images (items, lost entries, money, stones and cards). Each one shows either
 * an icon texture or an instantiated card object with an outline sprite. Awake asks the subclass
 * to instantiate the card object under the serialized parent, so the card hooks work before any
 * set call. A subclass picks which view is visible with setActive and resolves a texture name
 * through the getImageName overloads by IMAGE_SIZE. It then starts the load from the item or lost
 * directory, and onLoaded shows the icon and assigns the texture. The noise overlay and colour
 * helpers act on the views directly.
 */
using UnityEngine;


/// <summary>
/// カードやアイテムの画像を動的に読み込むためのクラス
/// </summary>
abstract public class AbstractTreasureImage : AbstractImageLoader
{
    /// <summary>
    /// 画像の大きさ
    /// 大きさによって、読み込む場所が変わります。
    /// </summary>
    public enum IMAGE_SIZE
    {
        SMALL,
        /// <summary>
        /// NORMAL below has this same underlying value, so the switch cases on MIDDLE also handle
        /// NORMAL.
        /// </summary>
        MIDDLE,
        // Other names the callers use for the values above.
        NORMAL = MIDDLE,
    }


    [SerializeField]
    private Transform _cardObjParent; //!< カードオブジェクトの親

    [SerializeField]
    private UISprite _cardOutline; //!< カード用のフレーム画像

    [SerializeField]
    private UITexture _iconTexture; //!< アイコン用テクスチャー

    // 加工後に重ねるリソース類
    [SerializeField]
    private GameObject _noiseParent;  //!< loading画像.

    [SerializeField]
    private TweenersPlayer _noiseTpl; //!< lineTpl. 拡縮,alpha

    /// <summary>
    /// Appended to a frame name to form the outline sprite name; for example, a frame base "frameA"
    /// gives "frameA_outline".
    /// </summary>
    private string OUTLINE_SPRITE_POSTFIX = "_outline";


    /// <summary>
    /// ノイズの表示を切り替える.
    /// </summary>
    /// <param name="enabled">ノイズを表示する場合、true.</param>
    public void setNoiseEnabled(bool enabled)
    {
        // ラインパーツを表示する
        if (_noiseParent != null)
        {
            _noiseParent.SetActive(enabled);
        }

        if (_noiseTpl == null)
        {
            return;
        }

        // Playing or stopping the wait tween list follows the same flag that shows or hides the
        // noise parent.
        if (enabled)
        {
            _noiseTpl.playWaitTweenerList();
        }
        else
        {
            _noiseTpl.stopWaitTweenerList();
        }
    }


    /// <summary>
    /// 一括で色を変更する.
    /// </summary>
    /// <param name="color">色情報.</param>
    public void setColor(Color color)
    {
        // The icon colour is set directly, while the card colour goes through the subclass hook.
        setImageColor(color);
        setCardColor(color);
    }


    void Awake()
    {
        Sys.assert(_cardObjParent != null, "cardObjParent is null.");

        // Runs in Awake, so the card object exists before Start and before the card hooks are
        // used.
        instantiateCardObj(_cardObjParent);
    }

    void Start()
    {
        Sys.assert(_iconTexture != null, "iconTexture is null.");
    }


    // カードオブジェクトを初期化する
    protected abstract void instantiateCardObj(Transform parent);

    // カードオブジェクトの表示・非表示を切り替える
    protected abstract void setCardObjEnabled(bool enabled);
    
    // カード用のフレームの表示・非表示を切り替える
    protected void setActive(bool textureEnable, bool cardEnable)
    {
        // The two flags are independent. Callers pass (!isCard, isCard) so only one view shows,
        // and (false, false) hides both.
        _iconTexture.gameObject.SetActive(textureEnable);
        setCardObjEnabled(cardEnable);
        
        if (_cardOutline != null)
        {
            _cardOutline.gameObject.SetActive(cardEnable);
        }
    }
    
    // カードの色を変える
    protected abstract void setCardColor(Color color);

    // カードの枠をレアリティごとに変更する
    protected void setCardOutline(string frameName)
    {
        // The outline is optional; without it, the frame name is ignored.
        if (_cardOutline == null) {
            return;
        }
        _cardOutline.spriteName = frameName + OUTLINE_SPRITE_POSTFIX;
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(AbstractItem item, IMAGE_SIZE imageSize)
    {
        if (item == null)
        {
            return string.Empty;
        }
        // Delegates to the master-data overload through item.m, so a null item and a null master
        // both yield an empty name.
        return getImageName(item.m, imageSize);
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(MasterItem item, IMAGE_SIZE imageSize)
    {
        if (item == null)
        {
            return string.Empty;
        }
        // SMALL picks the icon name and MIDDLE (also NORMAL) picks the larger image name. Any
        // other value yields an empty name, which loadTexture treats as nothing to load.
        switch (imageSize)
        {
            case IMAGE_SIZE.SMALL:
                return item.iconName;
            case IMAGE_SIZE.MIDDLE:
                return item.imageName;
            default:
                return string.Empty;
        }
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(Lost lost, IMAGE_SIZE imageSize)
    {
        if (lost == null)
        {
            return string.Empty;
        }

        return getImageName(lost.m, imageSize);
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(IMasterLost lost, IMAGE_SIZE imageSize)
    {
        if (lost == null)
        {
            return string.Empty;
        }
        switch (imageSize)
        {
            case IMAGE_SIZE.SMALL:
                return lost.iconName;
            case IMAGE_SIZE.MIDDLE:
                return lost.imageName;
            default:
                return string.Empty;
        }
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(FoundMoney money, IMAGE_SIZE imageSize)
    {
        if (money == null)
        {
            return string.Empty;
        }
        // The as-cast yields null when the treasure is not a Money, and the next overload turns
        // that into an empty name.
        return getImageName(money.treasure as Money, imageSize);
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(Money money, IMAGE_SIZE imageSize)
    {
        if (money == null)
        {
            return string.Empty;
        }
        switch (imageSize)
        {
            case IMAGE_SIZE.SMALL:
                return money.iconName;
            case IMAGE_SIZE.MIDDLE:
                return money.imageName;
            default:
                return string.Empty;
        }
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(FoundStone stone, IMAGE_SIZE imageSize)
    {
        if (stone == null)
        {
            return string.Empty;
        }

        // The as-cast yields null when the treasure is not a Stone, and the next overload turns
        // that into an empty name.
        return getImageName(stone.treasure as Stone, imageSize);
    }

    // クラスの情報から読み込むテクスチャのファイル名を取得
    protected string getImageName(Stone stone, IMAGE_SIZE imageSize)
    {
        if (stone == null)
        {
            return string.Empty;
        }
        switch (imageSize)
        {
            case IMAGE_SIZE.SMALL:
                return stone.iconName;
            case IMAGE_SIZE.MIDDLE:
                return stone.imageName;
            default:
                return string.Empty;
        }
    }

    // テクスチャのロード後の処理
    protected override void onLoaded(Texture tex)
    {
        // オブジェクトが非アクティブであればアクティブにする
        if (!_iconTexture.gameObject.activeSelf)
        {
            // Reactivates the icon if setActive or the prefab left it hidden, so the loaded
            // texture becomes visible.
            _iconTexture.gameObject.SetActive(true);
        }

        // 読み込んだテクスチャを適用する
        _iconTexture.mainTexture = tex;
    }

    // 画像読み込みを開始
    protected void loadImageFromItemDir(string imageName)
    {
        // 読み込んでいたのをアンロードする
        unloadTexture();
        
        // アイテム用のディレクトリから読み込む
        loadTexture(PathDef.TYPE.ITEM_TEXTURE, imageName);
    }

    // 画像読み込みを開始
    protected void loadImageFromLostDir(string imageName)
    {
        // 読み込んでいたのをアンロードする
        unloadTexture();

        // ロスト用のディレクトリから読み込む
        loadTexture(PathDef.TYPE.LOST_TEXTURE, imageName);
    }

    // 画像の色を変える
    private void setImageColor(Color color)
    {
        // Changes only the icon colour; the card colour is handled by setCardColor, and setColor
        // applies both.
        _iconTexture.color = color;
    }
}
