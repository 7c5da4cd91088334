/// <summary>
/// カードの種類の選択.
/// </summary>
public class CardTypeSelectOrder : IOrderChoices, ICategorySelectOrder<MasterCard.TYPE>
{
  //--------------------------------------------------------------------------.
  // 内部変数.

  // カテゴリ名.
  private string _category = string.Empty;

  // 種類のbit.
  private EnumBit32<MasterCard.TYPE> _bits = new EnumBit32<MasterCard.TYPE>();

  //--------------------------------------------------------------------------.
  // 初期化処理.

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="label">ラベル. </param>
  /// <param name="bits">bit情報. </param>
  public CardTypeSelectOrder(string label, EnumBit32<MasterCard.TYPE> bits)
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
  public EnumBit32<MasterCard.TYPE> bits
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
      EnumBit32<MasterCard.TYPE> bits = new EnumBit32<MasterCard.TYPE>(EnumExtension.Values<MasterCard.TYPE>());
      // This is true only when this choice covers every card type, meaning it is the "all" choice.
      return bits.bits == _bits.bits;
    }
  }
}
