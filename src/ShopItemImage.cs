/*
 * Shows a shop image for an item pack, a pack category or a product. Each set overload resolves
 * the image name, unloads the previous texture and loads the new one from the item texture
 * directory, and onLoaded shows it on the icon. A null argument gives an empty name, so the old
 * texture is released and nothing new is loaded.
 */
using UnityEngine;

/// <summary>
/// ショップの商品画像を動的に読み込ために使うクラス.
/// </summary>
public class ShopItemImage : AbstractImageLoader
{
    [SerializeField]
    private UITexture _icon; //!< アイコン


    /// <summary>
    /// 表示する品をセットする.
    /// </summary>
    /// <param name="itemPack">表示するアイテムパック。nullなどの場合、非表示になる.</param>
    public void set(MasterShopItemPack itemPack)
    {
        // Calls the private one-argument loadTexture, which unloads first, not the base
        // two-argument version.
        loadTexture(getImageName(itemPack));
    }

    /// <summary>
    /// 表示する品をセットする.
    /// </summary>
    /// <param name="category">表示するアイテムのカテゴリー。nullなどの場合、非表示になる.</param>
    public void set(MasterShopItemPackCategory category)
    {
        loadTexture(getImageName(category));
    }

    /// <summary>
    /// 表示する品をセットする.
    /// </summary>
    /// <param name="product">表示する商品。nullなどの場合、非表示になる.</param>
    public void set(MasterProduct product)
    {
        loadTexture(getImageName(product));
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

    // 画像読み込みを開始
    private void loadTexture(string imageName)
    {
        // 読み込んでいたのをアンロードする
        unloadTexture();

        // 書く場所で画像読み込む
        loadTexture(PathDef.TYPE.ITEM_TEXTURE, imageName);
    }

    // クラスの情報から読み込むテクスチャのファイル名を返す.
    private string getImageName(MasterShopItemPack itemPack)
    {
        if (itemPack == null)
        {
            return string.Empty;
        }
        return itemPack.image;
    }

    // クラスの情報から読み込むテクスチャのファイル名を返す.
    private string getImageName(MasterShopItemPackCategory category)
    {
        if (category == null)
        {
            return string.Empty;
        }
        return category.image;
    }

    // クラスの情報から読み込むテクスチャのファイル名を返す.
    private string getImageName(MasterProduct product)
    {
        if (product == null)
        {
            return string.Empty;
        }
        // Products use imageName, while packs and categories use image.
        return product.imageName;
    }
}
