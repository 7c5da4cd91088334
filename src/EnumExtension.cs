/*
 * Generic helpers over an enum type parameter E: count its names, list its values, parse a name,
 * test whether a value is defined and pick a random value. Each one checks with Sys.assert that E
 * really is an enum, since the generic constraints do not enforce it.
 */
using System;

/**
 * Enum拡張メソッド
 */
public static class EnumExtension
{
    /** 項目数を返す */
    public static int Length<E>() {
        Type enumType = typeof(E);
        Sys.assert(enumType.IsEnum, "E is not enum.");

        // Counts names, so two names that share one value count twice.
        return Enum.GetNames(enumType).Length;
    }

    /** 全値を返す */
    public static E[] Values<E>() {
        Type enumType = typeof(E);
        Sys.assert(enumType.IsEnum, "E is not enum");

        E[] values = Enum.GetValues(enumType) as E[];
        Sys.assert(values != null, "cast error");

        return values;
    }

    /** 文字列から列挙値を返す */
    public static E Parse<E>(string e) {
        Type enumType = typeof(E);
        Sys.assert(enumType.IsEnum, "E is not enum");
        // IsDefined with a string matches exact member names only, so numeric strings, which
        // Enum.Parse alone would accept, fail this check.
        Sys.assert(Enum.IsDefined(enumType, e), "unknown enum value  type:" + enumType + "value:" + e);
        return (E)Enum.Parse(enumType, e);
    }
    /** 文字列から列挙値を返す */
    public static bool TryParse<E>(string e, out E eo) {
        eo = default(E);
        Type enumType = typeof(E);
        if (!enumType.IsEnum) {
            return false;
        }
        // Uses the same name check as Parse, but a miss returns false with eo left at default(E)
        // instead of asserting.
        if (!Enum.IsDefined(enumType, e)) {
            return false;
        }
        eo = (E)Enum.Parse(enumType, e);
        return true;
    }

    /** 定義されているか？ */
    public static bool IsDefined<E>(E e) where E : IComparable {
        Type enumType = typeof(E);
        Sys.assert(enumType.IsEnum, "E is not enum");
        return Enum.IsDefined(enumType, e);
    }

    /** 全値からランダムに選んで返す */
    public static E Rand<E>() {
        Type enumType = typeof(E);
        Sys.assert(enumType.IsEnum, "E is not enum");
        E[] enums = Values<E>();
        return enums[UnityEngine.Random.Range(0, enums.Length)];
    }
}
