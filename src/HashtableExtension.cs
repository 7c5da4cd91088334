/*
 * Extends Hashtable with typed iteration, search and conversion helpers, and with a family of
 * Update overloads that load CSV rows into master-data tables. The HeaderCSVObj overloads walk the
 * rows and hand each one to a per-row overload. That overload gets a key from
 * HeaderCSVObj.parseValues, finds or creates the entry and lets it deserialize the row.
 * Single-name overloads wrap parseKey into the string[] form. Keys parsed as T[] address nested
 * Hashtables, one level per element, through getValue. The updateTable overloads store an inner
 * Hashtable per key for the caller to fill.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/** Hashtable拡張メソッド */
public static class HashtableExtension
{
    /** Keyを回す.
     * @param instance
     * @param action
     */
    public static void forEachKeys<T>(this Hashtable instance,Action<T>action)where T:class
    {
        if(action == null) {
            return;
        }

        foreach(DictionaryEntry item in instance) {
            // The as cast skips keys that are not a T, so a mixed table is iterated only over its
            // matching keys.
            var obj = item.Key as T;
            if(obj == null)
                continue;

            action(obj);
        }
    }

    /** 一致したValueを返す */
    public static T findInValues<T>(this Hashtable instance, Func<T, bool>match)where T:class
    {
        if(match == null) {
            return  null;
        }

        // Returns the first match in Hashtable enumeration order, which is unspecified, so with
        // several matches the one returned is not fixed. A null result means no match or no
        // predicate.
        foreach(DictionaryEntry item in instance) {
            var obj = item.Value as T;
            if(obj == null)
                continue;

            if(match(obj))
                return obj;
        }

        return null;
    }

    /** Valueを回す.
     @param instance Hashtableの定義.
     @param action 処理部分.
     */
    public static void forEachValues<T>(this Hashtable instance, Action<T>action)where T:class
    {
        if(action == null) {
            return;
        }

        foreach(DictionaryEntry item in instance) {
            // Values that are null or not a T are skipped, as in forEachKeys.
            var obj = item.Value as T;
            if(obj == null)
                continue;

            action(obj);
        }
    }

    /** KeyをList化 */
    public static List<T>ToKeyList<T>(this Hashtable instance)
    {
        List<T>retList = new List<T>();
        foreach(DictionaryEntry item in instance)
        {
            // Unlike the as-based helpers this is a hard cast, so a key that is not a T throws
            // InvalidCastException.
            retList.Add((T)item.Key);
        }
        return retList;
    }

    /** ValueをList化 */
    public static List<T>ToValueList<T>(this Hashtable instance)
    {
        List<T>retList = new List<T>();
        foreach(DictionaryEntry item in instance)
        {
            retList.Add((T)item.Value);
        }
        return retList;
    }

    /** Dictionaryに変換 */
    public static Dictionary<T, U>ToDictionary<T, U>(this Hashtable instance)
    {
        Dictionary<T, U>retDic = new Dictionary<T, U>();
        foreach(DictionaryEntry item in instance)
        {
            // Both casts are hard, so every key must be a T and every value a U.
            retDic.Add((T)item.Key, (U)item.Value);
        }
        return retDic;
    }

    public static void Update<T>(this Hashtable instance, string keyName, Func<string, T>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, Func<IMasterData, bool>condition, HeaderCSVObj csv)
    {
        // Wraps the single column name and parser into the string[] form, which reads only
        // keys[0].
        Update<T>(instance, new string[]{ keyName }, (keys) => parseKey(keys[0]), createData, condition, csv);
    }

    public static void Update<T>(this Hashtable instance, string keyName, Func<string, T>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, HeaderCSVObj csv)
    {
        Update<T>(instance, new string[]{ keyName }, (keys) => parseKey(keys[0]), createData, csv);
    }

    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, Func<IMasterData, bool>condition, HeaderCSVObj csv)
    {
        if(parseKey == null || createData == null || csv == null) {
            return;
        }

        var header = csv.header;
        var rows = csv.rows;
        var rowLen = rows.Length;
        // The loop starts at index 1, so rows[0] is never passed to the per-row update.
        for(int i = 1; i < rowLen; ++i) {
            var row = rows[i];
            instance.Update<T>(keyNames, parseKey, createData, condition, header, row);
        }
    }

    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, HeaderCSVObj csv)
    {
        if(parseKey == null || createData == null || csv == null) {
            return;
        }

        var header = csv.header;
        var rows = csv.rows;
        var rowLen = rows.Length;
        for(int i = 1; i < rowLen; ++i) {
            var row = rows[i];
            instance.Update<T>(keyNames, parseKey, createData, header, row);
        }
    }

    /// <summary>
    /// Overload for composite keys. parseKey yields T[], and the per-row call stores each row's
    /// data in nested tables, one level per key element.
    /// </summary>
    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T[]>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, HeaderCSVObj csv)
    {
        if(parseKey == null || createData == null || csv == null) {
            return;
        }

        var header = csv.header;
        var rows = csv.rows;
        var rowLen = rows.Length;
        for(int i = 1; i < rowLen; ++i) {
            var row = rows[i];
            instance.Update<T>(keyNames, parseKey, createData, header, row);
        }
    }

    public static void Update<T>(this Hashtable instance, string keyName, Func<string, T>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, CSVObj.Row header, CSVObj.Row row)
    {
        instance.Update<T>(new string[]{ keyName }, (keys) => parseKey(keys[0]), createData, header, row);
    }

    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, Func<IMasterData, bool>condition, CSVObj.Row header, CSVObj.Row row)
    {
        if(parseKey == null || createData == null || condition == null || header == null || row == null) {
            return;
        }

        var key = HeaderCSVObj.parseValues<T>(keyNames, parseKey, header, row);

        IMasterData data = null;
        // An existing entry is reused and updated in place. createData is called only for a key
        // not yet present, and it may return null to skip the row.
        if(instance.ContainsKey(key)) {
            data = instance[key] as IMasterData;
        } else {
            data = createData(header, row, key);
        }

        if(data == null) {
            return;
        }

        data.deserializeMaster(header, row);

        // The condition is checked after deserializing. An existing entry has therefore already
        // taken the row's values even when the condition rejects it; only a newly created object
        // is dropped.
        if(!condition(data)) {
            return;
        }

        // The key is added only for a new object; for an existing one this assigns the same
        // reference back.
        if(instance.ContainsKey(key)) {
            instance[key] = data;
        } else {
            instance.Add(key, data);
        }
    }

    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, CSVObj.Row header, CSVObj.Row row)
    {
        if(parseKey == null || createData == null || header == null || row == null) {
            return;
        }

        var key = HeaderCSVObj.parseValues<T>(keyNames, parseKey, header, row);

        // getValue adds a newly created object to the table before it deserializes, so a new entry
        // is stored whatever the row holds. The lambda adapts createData to the object-returning
        // signature that getValue expects.
        var data = instance.getValue<T>(key, (h, r, k) => createData(h, r, k), header, row) as IMasterData;
        if(data == null) {
            return;
        }
        data.deserializeMaster(header, row);
    }

    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T[]>parseKey,
                                 Func<CSVObj.Row, CSVObj.Row, T, IMasterData>createData, CSVObj.Row header, CSVObj.Row row)
    {
        if(parseKey == null || createData == null || header == null || row == null) {
            return;
        }

        var key = HeaderCSVObj.parseValues<T>(keyNames, parseKey, header, row);

        // With a T[] key this goes through the nested getValue. For keys {a, b}, the data lands at
        // instance[a][b], and instance[a] is created as an empty Hashtable if it is missing.
        var data = instance.getValue<T>(key, (h, r, k) => createData(h, r, k), header, row) as IMasterData;
        if(data == null) {
            return;
        }
        data.deserializeMaster(header, row);
    }

    // ---------- ---------- ---------- ---------- ----------
    // HashtableにHashtableありパース用
    // ---------- ---------- ---------- ---------- ----------

    public static void Update<T>(this Hashtable instance, string keyName, Func<string, T>parseKey,
                                 Action<CSVObj.Row, CSVObj.Row, T, Hashtable>updateTable, HeaderCSVObj csv)
    {
        Update<T>(instance, new string[]{ keyName }, (keys) => parseKey(keys[0]), updateTable, csv);
    }

    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T>parseKey,
                                 Action<CSVObj.Row, CSVObj.Row, T, Hashtable>updateTable, HeaderCSVObj csv)
    {
        if(parseKey == null || updateTable == null || csv == null) {
            return;
        }

        var header = csv.header;
        var rows = csv.rows;
        var rowLen = rows.Length;
        // Same row loop as the master-data overloads, starting at index 1.
        for(int i = 1; i < rowLen; ++i) {
            var row = rows[i];
            instance.Update<T>(keyNames, parseKey, updateTable, header, row);
        }
    }


    public static void Update<T>(this Hashtable instance, string keyName, Func<string, T>parseKey,
                                 Action<CSVObj.Row, CSVObj.Row, T, Hashtable>updateTable, CSVObj.Row header, CSVObj.Row row)
    {
        Update<T>(instance, new string[]{ keyName }, (keys) => parseKey(keys[0]), updateTable, header, row);
    }

    public static void Update<T>(this Hashtable instance, string[]keyNames, Func<string[], T>parseKey,
                                 Action<CSVObj.Row, CSVObj.Row, T, Hashtable>updateTable, CSVObj.Row header, CSVObj.Row row)
    {
        if(parseKey == null || updateTable == null || header == null || row == null) {
            return;
        }

        var key = HeaderCSVObj.parseValues<T>(keyNames, parseKey, header, row);
        // A missing key gets a fresh empty Hashtable from hashtableOx, stored under that key. An
        // existing value that is not a Hashtable gives null, and the row is ignored.
        var hash = instance.getValue<T>(key, hashtableOx<T>, header, row) as Hashtable;
        if(hash != null) {
            // updateTable receives the stored inner table itself, so its changes land directly
            // inside instance.
            updateTable(header, row, key, hash);
        }
    }

    // ---------- ---------- ---------- ---------- ----------
    // HashtableにHashtableありパース用を2段ネストまで
    // ---------- ---------- ---------- ---------- ----------

    static object getValue<T>(this Hashtable instance, T key, Func<CSVObj.Row, CSVObj.Row, T, object>createValue, CSVObj.Row header, CSVObj.Row row)
    {
        // Returns the stored value for key, or creates one with createValue and stores it. A null
        // from createValue is returned but not stored, so the next call for that key tries again.
        object obj = null;
        if(instance.ContainsKey(key)) {
            obj = instance[key];
        } else {
            obj = createValue(header, row, key);

            if(obj != null) {
                instance.Add(key, obj);
            }
        }

        return obj;
    }

    /// <summary>
    /// Walks keys as a path. Each element but the last selects an inner Hashtable, or creates and
    /// stores one, and the last element is resolved by the single-key getValue in the innermost
    /// table. For keys {a, b, c} the value ends up at instance[a][b][c]. An empty keys array
    /// returns null and changes nothing.
    /// </summary>
    static object getValue<T>(this Hashtable instance, T[]keys, Func<CSVObj.Row, CSVObj.Row, T, object>createValue, CSVObj.Row header, CSVObj.Row row)
    {
        object obj = null;

        var table = instance;
        for(int i = 0; i < keys.Length; ++i) {
            if(i >= keys.Length - 1) {
                obj = table.getValue<T>(keys[i], createValue, header, row);
            } else if(table.ContainsKey(keys[i])) {
                table = table[keys[i]] as Hashtable;
            } else {
                var tempTable = new Hashtable();
                table.Add(keys[i], tempTable);
                table = tempTable;
            }
        }

        return obj;
    }

    /// <summary>
    /// Ignores its arguments; it only matches the createValue delegate shape so getValue can create
    /// an inner table.
    /// </summary>
    static object hashtableOx<T>(CSVObj.Row h, CSVObj.Row r, T k)
    {
        return new Hashtable();
    }
}
