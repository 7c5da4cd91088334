/*
 * Converts raw numbers into battle attributes and maps attributes and tolerances to icon names,
 * priorities and damage multipliers, all through static tables with no instance state. Arrays here
 * are indexed by the integer value of an enum, so each array's order is tied to its enum's
 * declaration order. Callers combine tolerances by comparing priorities with getTolerancePriority
 * and scale values with calcEffectValue.
 */
using System.Collections;

/// <summary>
/// 属性定義用クラス
/// </summary>
public class BattleAttr
{
    //=========================================================================
    // 定数・定義
    //=========================================================================
    // ダメージ計算で使う属性
    public enum ATTR {
        /// <summary>
        /// The values run 0 to 5 in declaration order, and getIconName uses them directly as
        /// indices into ATTR_ICON_NAMES.
        /// </summary>
        NONE,
        FIRE,
        ICE,
        THUNDER,
        EARTH,
        WIND,
    }

    // サーバの属性耐性に合わせて並びを変えないようにすること
    public enum TOLERANCE {
        NORMAL     = 0, // 通常
        WEAKNESS   = 1, // 弱点
        HALF       = 2, // 半減
        INVALID    = 3, // 無効
        REFLECT    = 4, // 反射
        ABSORPTION = 5, // 吸収
    }

    // 耐性効果の優先度
    // 優先度が高い方が優先される
    public static readonly Hashtable TOLERANCE_PRIORITY = new Hashtable() {
        { TOLERANCE.WEAKNESS, 0 },
        { TOLERANCE.NORMAL, 1 },
        { TOLERANCE.HALF, 2 },
        { TOLERANCE.INVALID, 3 },
        { TOLERANCE.REFLECT, 4 },
        { TOLERANCE.ABSORPTION, 5 },
    };

    /// <summary>
    /// Indexed by (int)ATTR and holding six entries for the six ATTR values, so a new ATTR member
    /// needs a matching entry at the same position; for example, ICE (2) reads the third entry.
    /// </summary>
    private static readonly string[] ATTR_ICON_NAMES = {
        "Attribute_00",
        "Attribute_01",
        "Attribute_03",
        "Attribute_02",
        "Attribute_09",
        "Attribute_04"
    };

    // デバフ対象耐性
    public static readonly EnumBit32<TOLERANCE> DEBUFF_TOLERANCE = new EnumBit32<TOLERANCE>(
            TOLERANCE.WEAKNESS
        );

    // バフ対象耐性
    public static readonly EnumBit32<TOLERANCE> BUFF_TOLERANCE = new EnumBit32<TOLERANCE>(
            TOLERANCE.HALF,
            TOLERANCE.INVALID,
            TOLERANCE.REFLECT,
            TOLERANCE.ABSORPTION
        );

    // 耐性による効果の倍率
    // Hashtableを避けるために配列、TOLERANCE順
    public static readonly float[] TOLERANCE_EFFECT_RATE = {
        1.0f, // NORMAL,
        2.0f, // WEAKNESS,
        0.5f, // HALF,
        0.0f, // INVALID,
        0.0f, // REFLECT,
        -1.0f, // ABSORPTION,
    };

    //=========================================================================
    // 変数
    //=========================================================================
    // なし

    //=========================================================================
    // プロパティ
    //=========================================================================
    // なし

    //=========================================================================
    // 初期化
    //=========================================================================
    /// <summary>
    /// 数値から属性ID変換
    /// </summary>
    public static ATTR parse(uint v) {
        // Checks that the number is a declared ATTR before casting: 3 maps to THUNDER, while 6 is
        // not declared and fails the assertion.
        Sys.assert(System.Enum.IsDefined(typeof(ATTR),(int)v),"undefined attr. " + v);
        return (ATTR)v;
    }

    //=========================================================================
    // イベント
    //=========================================================================
    // なし

    //=========================================================================
    // 取得
    //=========================================================================
    /// <summary>
    /// 属性アイコンの名前を取得
    /// </summary>
    public static string getIconName(ATTR attr) {
        Sys.assert(System.Enum.IsDefined(typeof(ATTR),attr),"undefined attr. " + attr);
        // The icon name comes from the array position equal to the enum value, after an assertion
        // that the value is declared.
        return ATTR_ICON_NAMES[(int)attr];
    }

    //=========================================================================
    // 操作
    //=========================================================================
    /// <summary>
    /// 耐性効果の値を取得
    /// </summary>
    public static int calcEffectValue(int baseValue, AbstractUnit.AttrParam attrParam) {
        // The rate is looked up by the tolerance's integer value, and the product is truncated
        // toward zero by the int cast: a base of 101 with HALF gives 50.5 and then 50, WEAKNESS
        // gives 202, INVALID and REFLECT give 0, and ABSORPTION gives -101.
        float rate = TOLERANCE_EFFECT_RATE[(int)attrParam.tolerance];
        int resultValue = (int)(baseValue * rate);
        return resultValue;
    }

    /// <summary>
    /// 耐性優先度を取得
    /// </summary>
    /// <param name="tolerance">耐性</param>
    /// <returns>優先度</returns>
    public static int getTolerancePriority(TOLERANCE tolerance) {
        Sys.assert(System.Enum.IsDefined(typeof(TOLERANCE),tolerance),"undefined tolerance. " + tolerance);
        // Both assertions run before the unbox, because a missing key would make the indexer
        // return null and the (int) cast would then fail.
        Sys.assert(TOLERANCE_PRIORITY.ContainsKey(tolerance),"tolerance priority is not contain. " + tolerance);
        return (int)TOLERANCE_PRIORITY[tolerance];
    }
}
