using System;
using System.Collections;

/// <summary>
/// カードのレアリティ定義クラスです。
/// </summary>
public class CardRarity {
  /// <summary>
  /// レアリティ毎の下3桁の値
  /// </summary>
  public const int RARITY_TO_INT = 100;
  /// <summary>
  /// 各レアリティ別の文字列表現定義
  /// </summary>
  private static readonly Hashtable TYPE_STRS = new Hashtable() {
    { TYPE.NORMAL , "N" },
    { TYPE.RARE   , "R" },
    { TYPE.SRARE  , "SR" },
    { TYPE.SSRARE , "SSR" },
    { TYPE.URARE  , "UR" }
  };
  /// <summary>
  /// 各レアリティ別の所属ローカル定義
  /// </summary>
  private static readonly Hashtable LOCALES = new Hashtable() {
    { TYPE.NORMAL , LocaleDef.COMMON.RARITY_NORMAL },
    { TYPE.RARE   , LocaleDef.COMMON.RARITY_RARE },
    { TYPE.SRARE  , LocaleDef.COMMON.RARITY_SRARE },
    { TYPE.SSRARE , LocaleDef.COMMON.RARITY_SSRARE },
    { TYPE.URARE  , LocaleDef.COMMON.RARITY_URARE }
  };

  /// <summary>
  /// レアリティ種別
  /// </summary>
  public enum TYPE {
    /// <summary>
    /// ノーマルレアリティ
    /// </summary>
    NORMAL = 101,
    /// <summary>
    /// レアレアリティ
    /// </summary>
    RARE = 201,
    /// <summary>
    /// Sレアリティ
    /// </summary>
    SRARE = 301,
    /// <summary>
    /// SSレアリティ
    /// </summary>
    SSRARE = 401,
    /// <summary>
    /// UR(アルティメットレア)レアリティ
    /// </summary>
    URARE = 501
  }

  /// <summary>
  /// Static initializers run in textual order, so these instances must stay below TYPE_STRS and
  /// LOCALES; moved above them, the constructor's lookups would run before the tables are filled.
  /// </summary>
  public static readonly CardRarity NORMAL = new CardRarity(TYPE.NORMAL);
  public static readonly CardRarity RARE = new CardRarity(TYPE.RARE);
  public static readonly CardRarity SRARE = new CardRarity(TYPE.SRARE);
  public static readonly CardRarity SSRARE = new CardRarity(TYPE.SSRARE);
  public static readonly CardRarity URARE = new CardRarity(TYPE.URARE);

  /// <summary>
  /// カードレアリティ種別
  /// </summary>
  private TYPE _type;

  /// <summary>
  /// カードレアリティ種別
  /// </summary>
  public TYPE type {
    get { return _type; }
  }

  /// <summary>
  /// コンストラクタ。
  /// </summary>
  /// <param name="type">カードレアリティ種別</param>
  private CardRarity(TYPE type) {
    // The enum values are not contiguous, so an integer cast to TYPE can name no grade; this
    // rejects such values before anything is stored.
    Sys.assert(Enum.IsDefined(typeof(TYPE), type), "type is invalid.");

    _type = type;

    // Every grade must appear in both tables, so ToString and getLocale never look up a missing
    // key on a constructed instance.
    Sys.assert(TYPE_STRS.ContainsKey(type), "type is not found in TYPE_STRS. : " + type);
    Sys.assert(LOCALES.ContainsKey(type), "type is not found in LOCALES. : " + type);
  }

  /// <summary>
  /// 文字列表現を返します。
  /// </summary>
  /// <returns>文字列表現</returns>
  public override string ToString() {
    // The constructor's check guarantees the key, so this cast never sees a missing entry.
    return (string)TYPE_STRS[_type];
  }

  /// <summary>
  /// 所属ローカルを返します。
  /// </summary>
  /// <returns>ローカル</returns>
  public LocaleDef.COMMON getLocale() {
    return (LocaleDef.COMMON)LOCALES[_type];
  }

  /// <summary>
  /// インスタンス取得。
  /// </summary>
  /// <param name="type">カードレアリティ種別</param>
  /// <returns>カードレアリティクラスのインスタンス</returns>
  public static CardRarity getInstance(TYPE type) {
    // The five shared instances are the only ones ever created, so callers may compare rarities by
    // reference.
    switch(type) {
    case TYPE.NORMAL: return NORMAL;
    case TYPE.RARE:   return RARE;
    case TYPE.SRARE:  return SRARE;
    case TYPE.SSRARE: return SSRARE;
    case TYPE.URARE:  return URARE;
    default:
      Sys.assert(false, "unknown type. " + type.ToString());
      return null;
    }
  }

  /// <summary>
  /// レアリティ別の所属ローカルを返します。
  /// </summary>
  /// <param name="type">カードレアリティ種別</param>
  /// <returns>ローカル</returns>
  public static LocaleDef.COMMON getLocale(TYPE type) {
    // A value with no grade goes through the assert in getInstance before any locale is read.
    return getInstance(type).getLocale();
  }
}
