/// <summary>
/// カードのレアリティを昇順選択する.
/// </summary>
public class CardRaritySelectOrder : IOrderChoices, ICategorySelectOrder<CardRarity.TYPE>
{
  //--------------------------------------------------------------------------.
  // 内部変数.

  // カテゴリ名.
  private string _category = string.Empty;

  // レアリティのbit.
  private EnumBit32<CardRarity.TYPE> _bits = new EnumBit32<CardRarity.TYPE>();

  //--------------------------------------------------------------------------.
  // 初期化処理.

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="label">ラベル. </param>
  /// <param name="bits">bit情報. </param>
  public CardRaritySelectOrder(string label, EnumBit32<CardRarity.TYPE> bits)
  {
    _category = label;
    _bits = bits;
  }

  //--------------------------------------------------------------------------.
  // IOrderChoices.

  /// <summary>
  /// 選択項目の名前.
  /// </summary>
  public string label
  {
    get { return category; }
  }

  /// <summary>
  /// カテゴリ.
  /// </summary>
  public string category
  {
    get { return _category; }
  }

  //--------------------------------------------------------------------------.
  // ICategorySelectOrder.

  /// <summary>
  /// bit情報.
  /// </summary>
  public EnumBit32<CardRarity.TYPE> bits
  {
    get { return _bits; }
  }

  /// <summary>
  /// スプライトの変更が必要かを返却.
  /// </summary>
  public bool isChangeSprite
  {
    get
    {
      EnumBit32<CardRarity.TYPE> bits = new EnumBit32<CardRarity.TYPE>(EnumExtension.Values<CardRarity.TYPE>());
      // This is true only when this choice covers every rarity value, meaning it is the "all"
      // choice.
      return bits.bits == _bits.bits;
    }
  }
}
