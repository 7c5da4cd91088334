/*
 * Shows one received gift as a cell with a text label and either a treasure icon or a character
 * texture with a loading indicator. Awake builds the cell's own icon from the prefab under the
 * icon parent, so init (which re-parents the cell and wires the icon callbacks) has to run after
 * Awake. setData hands the view parts to a gift data object, and each subclass decides what to
 * show. ItemData fills the label and icon and hides the texture and loader; ClassData hides the
 * icon and shows the texture or the loader.
 */
using UnityEngine;

public class ReceivedGiftCell : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;

    [SerializeField]
    private FoundTreasureIcon _iconPrefab;

    [SerializeField]
    private GameObject _iconParent;

    [SerializeField]
    private UITexture _texture;

    [SerializeField]
    private CommonLoading _loadingIcon;

    private FoundTreasureIcon _icon;

    private AbstractReceivedGiftData _data;

    /// <summary>
    /// Uses _icon created in Awake, so this works only on a cell whose Awake has already run.
    /// </summary>
    public void init(Transform parent, FoundTreasureIcon.Callbacks callbacks)
    {
        transform.SetParentKeepingLocalWithoutLayer(parent);
        _icon.init(callbacks);
    }

    public void setData(AbstractReceivedGiftData data)
    {
        _data = data;
        // The data object does all the drawing, including which parts are active, so switching
        // data kinds means calling setData again.
        _data.updateView(_label, _icon, _texture, _loadingIcon);
    }

    private void Awake()
    {
        Sys.assert(_iconPrefab != null, "iconPrefab is null.");
        Sys.assert(_iconParent != null, "IconParent is null.");

        // Each cell instantiates its own icon, so icons are never shared between cells.
        GameObject go = Instantiate(_iconPrefab.gameObject) as GameObject;
        go.transform.SetParentKeepingLocalWithoutLayer(_iconParent.transform);
        Sys.assert(go != null, "go is null.");

        _icon = go.GetComponent<FoundTreasureIcon>();
        Sys.assert(_icon != null, "icon is null.");
    }

    private void Start()
    {
        Sys.assert(_label != null, "label is null.");
        Sys.assert(_texture != null, "texture is null.");
        Sys.assert(_loadingIcon != null, "loadingIcon is null.");
    }

    /// <summary>
    /// Each subclass turns one kind of gift into label text plus visibility of icon, texture and
    /// loader.
    /// </summary>
    public abstract class AbstractReceivedGiftData
    {
        public abstract void updateView(UILabel label, FoundTreasureIcon icon, UITexture texture, CommonLoading loadingIcon);
    }

    public class ItemData : AbstractReceivedGiftData
    {
        private IFoundTreasureContent _treasureContent;

        public ItemData(IFoundTreasureContent treasure)
        {
            _treasureContent = treasure;
        }

        public override void updateView(UILabel label, FoundTreasureIcon icon, UITexture texture, CommonLoading loadingIcon)
        {
            // Unmatched treasure types keep this key with a count of 0.
            LocaleDef.GIFT key = LocaleDef.GIFT.ITEM_DESC;
            uint count = 0;
            switch (_treasureContent.treasure.treasureType)
            {
                case Treasure.TYPE.ITEM:
                    key = LocaleDef.GIFT.ITEM_DESC;
                    // Only items report a stack count; lost and card gifts always pass 0.
                    count = (_treasureContent as AbstractItem).count;
                    break;

                case Treasure.TYPE.LOST_SERIES:
                case Treasure.TYPE.LOST_ENEMY:
                    key = LocaleDef.GIFT.LOST_ITEM_DESC;
                    count = 0;
                    break;

                case Treasure.TYPE.CARD:
                    key = LocaleDef.GIFT.CARD_DESC;
                    count = 0;
                    break;

                case Treasure.TYPE.MONEY:
                    key = LocaleDef.GIFT.MONEY_DESC;
                    // Money and stone show their price as the amount, e.g. a price of 500 fills
                    // the template's count with 500.
                    count = _treasureContent.treasure.price;
                    break;

                case Treasure.TYPE.STONE:
                    key = LocaleDef.GIFT.STONE_DESC;
                    count = _treasureContent.treasure.price;
                    break;

                default:
                    break;
            }

            // The locale template for the chosen key is filled with the treasure name and the
            // count from the switch.
            label.text = UIFormat.replaceGiftReceivedDisp(SingletonBase<DataManager>.getInstance().masterLocale.get(key).msg, _treasureContent.treasure.name, count);
            icon.set(_treasureContent, null);
            texture.gameObject.SetActive(false);
            loadingIcon.gameObject.SetActive(false);
        }
    }

    public class ClassData : AbstractReceivedGiftData
    {
        private GiftBoxDialog.ReceivedAvatarParam _receivedAvatarParam;
        /// <summary>
        /// Stays null until setTexture supplies the loaded character icon.
        /// </summary>
        private Texture _characterIcon;

        public ClassData(GiftBoxDialog.ReceivedAvatarParam receivedAvatarParam)
        {
            _receivedAvatarParam = receivedAvatarParam;
        }

        /// <summary>
        /// Only stores the texture; the cell shows it after updateView runs again.
        /// </summary>
        public void setTexture(Texture tex)
        {
            _characterIcon = tex;
        }

        public override void updateView(UILabel label, FoundTreasureIcon icon, UITexture texture, CommonLoading loadingIcon)
        {
            label.text = UIFormat.replaceGiftReceivedDisp(SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.GIFT.CLASS_DESC).msg, _receivedAvatarParam.mc.name, 0);
            icon.gameObject.SetActive(false);
            loadingIcon.gameObject.SetActive(true);

            // アイコン表示可能化.
            loadingIcon.disp(_characterIcon == null);
            texture.mainTexture = _characterIcon;
        }
    }
}
