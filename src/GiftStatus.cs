/// <summary>
/// ギフト選択肢用ステータス
/// </summary>
public class GiftStatus : IOrderChoices, ICategorySelectOrder<GiftBoxDialog.GIFT_STATUS>
{
    string _label;                              //!< 表示用文字列
    EnumBit32<GiftBoxDialog.GIFT_STATUS> _status; //!< ステータス

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="label"></param>
    /// <param name="status"></param>
    public GiftStatus(string label, EnumBit32<GiftBoxDialog.GIFT_STATUS> status)
    {
        _label = label;
        _status = status;
    }

    /// <summary>
    /// 表示用文字列
    /// </summary>
    public string label
    {
        get
        {
            // label and category return the same string.
            return this.category;
        }
    }

    /// <summary>
    /// 表示用文字列
    /// </summary>
    public string category
    {
        get
        {
            return _label;
        }
    }

    /// <summary>
    /// ステータス
    /// </summary>
    public EnumBit32<GiftBoxDialog.GIFT_STATUS> bits
    {
        get
        {
            return _status;
        }
    }

    /// <summary>
    /// 先頭で表示する表示区分か作る
    /// </summary>
    public bool isChangeSprite
    {
        get
        {
            // 強制対象の種別だった場合
            EnumBit32<GiftBoxDialog.GIFT_STATUS> forceType = new EnumBit32<GiftBoxDialog.GIFT_STATUS>(EnumExtension.Values<GiftBoxDialog.GIFT_STATUS>());
            // True only when every GIFT_STATUS bit is set, i.e. the choice that covers all
            // statuses; any subset gives false.
            return forceType.bits == _status.bits;
        }
    }
}
