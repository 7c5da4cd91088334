/*
 * Extension methods on plain arrays: fill every slot, pick a random element, read the first or
 * last element, and shuffle in place with UnityEngine.Random.
 */
using UnityEngine;

public static class ArrayExtension
{
    public static void Fill<T>(this T[] arr, T value)
    {
        int len = arr.Length;
        for (int i = 0; i < len; ++i) {
            arr[i] = value;
        }
    }

    /**
     * 要素からランダムに取得
     * サイズが0の配列に対して呼んだ場合は例外が発生する 
     */
    public static T Rand<T>(this T[] arr)
    {
        int len = arr.Length;
        Sys.assert(len > 0, "Array length is zero.");
        // Integer Random.Range excludes its upper bound, so the index lies in 0..len-1.
        return arr[Random.Range(0, len)];
    }

    /** 先頭 */
    public static T First<T>(this T[] arr)
    {
        int len = arr.Length;
        Sys.assert(len > 0, "Array length is zero.");
        return arr[0];
    }
    /** 末尾 */
    public static T Last<T>(this T[] arr)
    {
        int len = arr.Length;
        Sys.assert(len > 0, "Array length is zero.");
        return arr[len - 1];
    }

    /** 内容シャッフル */
    public static void Shuffle<T>(this T[] arr)
    {
        int length = arr.Length;
        // Fisher-Yates from the end. For length 3, i=3 swaps index 2 with a random index in 0..2,
        // i=2 swaps index 1 with one in 0..1, and the loop stops at i=1. Arrays of length 0 or 1
        // are left unchanged.
        for (int i = length; i > 1; --i)
        {
            // from 0 ~ (i-1)
            int j = Random.Range(0, i);

            // value swap
            T tmp = arr[i - 1];
            arr[i - 1] = arr[j];
            arr[j] = tmp;
        }
    }
}
