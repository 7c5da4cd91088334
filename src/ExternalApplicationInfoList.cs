/*
 * Static registry mapping each APP value to its external application info, filled once in the
 * static constructor with one entry. Callers check isExist before getExternalAppInfo, which
 * asserts that the key is present.
 */
using System.Collections;
using UnityEngine;

public static class ExternalApplicationInfoList {
    /// <summary>
    /// Non-generic Hashtable keyed by boxed APP values, so lookups cast the result back to
    /// ExternalApplicationInfo.
    /// </summary>
    private static readonly Hashtable EX_APP_INFOS;
    static ExternalApplicationInfoList() {
        Hashtable infos = new Hashtable();
        infos.Add(APP.FFRK, new ExternalApplicationInfo("jp.mbga.a12019103.lite", "ffrk://"));
        EX_APP_INFOS = infos;
    }
    /// <summary>
    /// 指定したキーが存在するかの判定
    /// </summary>
    /// <param name="app">対象アプリ</param>
    /// <returns>結果</returns>
    public static bool isExist(APP app) {
        return EX_APP_INFOS.ContainsKey(app);
    }
    /// <summary>
    /// リストから外部アプリケーション情報の取得
    /// </summary>
    /// <param name="app">対象アプリ</param>
    /// <returns>対象アプリの外部アプリケーションの情報</returns>
    public static ExternalApplicationInfo getExternalAppInfo(APP app) {
        Sys.assert(EX_APP_INFOS.ContainsKey(app), "unknown app. " + app);
        return (ExternalApplicationInfo)EX_APP_INFOS[app];
    }
    /// <summary>
    /// 外部アプリケーションEnum
    /// </summary>
    public enum APP {
        FFRK //ffrk
    }
}
