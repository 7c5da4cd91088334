/*
 * Copies a Dictionary's keys or values into new Lists or arrays, or its entries into a new
 * SortedDictionary. Each result is a separate collection, so later changes to the source do not
 * show in it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DictionaryExtension
{
    /** Keyをリスト化したのを返す */
    public static List<T>ToKeyList<T, U>(this Dictionary<T, U>instance)
    {
        List<T>retList = new List<T>();
        foreach(T k in instance.Keys) {
            retList.Add(k);
        }
        return retList;
    }

    /** Valueをリスト化したのを返す */
    public static List<U>ToValueList<T, U>(this Dictionary<T, U>instance)
    {
        List<U>retList = new List<U>();
        foreach(U v in instance.Values) {
            retList.Add(v);
        }
        return retList;
    }

    /** Dictionaryをソート済み辞書型に反映する */
    public static SortedDictionary<T, U>ToSortedDictionary<T, U>(this Dictionary<T, U>instance)
    {
        // Ordering uses Comparer<T>.Default, so T must be comparable by it.
        return new SortedDictionary<T, U>(instance);
    }

    /** DictionaryのKeyから配列作成 */
    public static T[]ToKeyArray<T, U>(this Dictionary<T, U>instance)
    {
        var ret = new T[instance.Count];
        // Keys and Values enumerate in the same order, so the results of ToKeyArray and
        // ToValueArray pair up index by index.
        instance.Keys.CopyTo(ret, 0);
        return ret;
    }

    /** DictionaryのValueから配列作成 */
    public static U[]ToValueArray<T, U>(this Dictionary<T, U>instance)
    {
        var ret = new U[instance.Count];
        instance.Values.CopyTo(ret, 0);
        return ret;
    }
}
