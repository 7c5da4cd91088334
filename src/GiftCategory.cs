/// <summary>
/// ギフト選択肢用カテゴリ
/// </summary>
public class GiftCategory : IOrderChoices, ICategorySelectOrder<Gift.TYPE>
{
    string _label;                  //!< 表示用文字列
    EnumBit32<Gift.TYPE> _category; //!< カテゴリビット

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="label"></param>
    /// <param name="category"></param>
    public GiftCategory(string label, EnumBit32<Gift.TYPE> category)
    {
        _label = label;
        _category = category;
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
    /// カテゴリビット
    /// </summary>
    public EnumBit32<Gift.TYPE> bits
    {
        get
        {
            return _category;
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
            EnumBit32<Gift.TYPE> forceType = new EnumBit32<Gift.TYPE>(EnumExtension.Values<Gift.TYPE>());
            // True only when the stored bits equal the set of every Gift.TYPE value, i.e. the
            // "all" choice; a subset gives false.
            return forceType.bits == _category.bits;
        }
    }
}
