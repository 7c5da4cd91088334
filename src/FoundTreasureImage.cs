/*
 * Concrete treasure image for found rewards. set switches on the treasure type, shows the card
 * object for cards and the icon texture otherwise, then forwards to a typed set. Cards are drawn
 * by updating the card object instantiated in Awake from the prefab and choosing its outline.
 * Other types unload the old texture and load a new one from the item or lost directory. A null
 * treasure hides both views.
 */
using UnityEngine;

/// <summary>
/// 報酬トレジャーの画像を動的に読み込むためのクラス
/// </summary>
public class FoundTreasureImage : AbstractTreasureImage
{
    [SerializeField]
    private CardObject _cardObjPrefab; //!< カードオブジェクトのプレハブ

    private CardObject _cardObject; //!< カードオブジェクト


    /// <summary>
    /// 表示する報酬トレジャーをセットする.
    /// </summary>
    /// <param name="treasure">表示する報酬トレジャー。nullなどの場合、非表示になる.</param>
    public void set(IFoundTreasureContent treasure, IMAGE_SIZE imageSize = IMAGE_SIZE.SMALL)
    {
        if (treasure == null)
        {
            setActive(false, false);
            return;
        }

        Treasure.TYPE type = treasure.treasureType;
        // カードは別枠を表示させる
        bool isCard = (type == Treasure.TYPE.CARD);
        // Exactly one of the two views is active for a non-null treasure.
        setActive(!isCard, isCard) ;

        switch (type)
        {
            case Treasure.TYPE.ITEM:
                set(treasure as AbstractItem, imageSize);
                break;
            case Treasure.TYPE.CARD:
                set(treasure as PossessionCard);
                break;
            // Both lost types load from the lost directory.
            case Treasure.TYPE.LOST_SERIES:
            case Treasure.TYPE.LOST_ENEMY:
                set(treasure as Lost, imageSize);
                break;
            case Treasure.TYPE.MONEY:
                set(treasure as FoundMoney, imageSize);
                break;
            case Treasure.TYPE.STONE:
                set(treasure as FoundStone, imageSize);
                break;
            default:
                // An unknown type keeps the visibility set above but loads nothing.
                Sys.assert(false, "Unknown type.");
                break;
        }
    }

    // カードが選択されたら呼ぶ
    public void changeSelectCard(bool selected)
    {
        _cardObject.changeSelect(selected);
    }

    // カードオブジェクトを作る
    protected override void instantiateCardObj(Transform parent)
    {
        // カードオブジェクト作成
        Sys.assert(_cardObjPrefab != null, "cardObjPrefab is null.");
        // The clone is parented with worldPositionStays false, so it keeps its prefab's local
        // transform under the given parent.
        GameObject obj = Instantiate(_cardObjPrefab.gameObject) as GameObject;

        // 作成したオブジェクトに親を設定
        obj.transform.SetParent(parent, false);

        _cardObject = obj.GetComponent<CardObject>();
        Sys.assert(_cardObject != null, "masterCardObject is null.");
    }

    // クラスの情報から、読み込むテクスチャのファイル名を取得
    private void set(AbstractItem item, IMAGE_SIZE imageSize)
    {
        // unloadTexture runs here and again inside loadImageFromItemDir; the second call finds the
        // handle already cleared.
        unloadTexture();
        loadImageFromItemDir(getImageName(item, imageSize));
    }

    // クラスの情報から、読み込むテクスチャのファイル名を取得
    private void set(Lost lost, IMAGE_SIZE imageSize)
    {
        unloadTexture();
        loadImageFromLostDir(getImageName(lost, imageSize));
    }

    // クラスの情報から、読み込むテクスチャのファイル名を取得
    private void set(PossessionCard card)
    {
        // Cards skip texture loading, and the outline sprite is derived from the card object's
        // frame base name.
        _cardObject.updateCardInfo(card);
        setCardOutline(_cardObject.getFrameNameBase());
    }

    // クラスの情報から、読み込むテクスチャのファイル名を取得
    private void set(FoundMoney money, IMAGE_SIZE imageSize)
    {
        unloadTexture();
        loadImageFromItemDir(getImageName(money, imageSize));
    }

    // クラスの情報から、読み込むテクスチャのファイル名を取得
    private void set(FoundStone stone, IMAGE_SIZE imageSize)
    {
        unloadTexture();
        loadImageFromItemDir(getImageName(stone, imageSize));
    }


    // カードオブジェクトの表示・非表示を切り替える
    protected override void setCardObjEnabled(bool enabled)
    {
        _cardObject.gameObject.SetActive(enabled);
    }

    // カードの色を変える
    protected override void setCardColor(Color color)
    {
        _cardObject.setCardColor(color);
    }
}
