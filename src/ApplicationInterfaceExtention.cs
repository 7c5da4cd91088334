/*
 * Reports whether an external app is installed, returning false for an app with no registered
 * entry before asking ApplicationInterface about its stored info.
 */
using UnityEngine;

public static class ApplicationInterfaceExtention {
	/// <summary>
	/// インストールされているか
	/// </summary>
    /// <param name="app">対象アプリ</param>
	public static bool isInstalled(ExternalApplicationInfoList.APP app) {
        if (!ExternalApplicationInfoList.isExist(app)) {
            return false;
        }
        ExternalApplicationInfo appInfo = ExternalApplicationInfoList.getExternalAppInfo(app);
        return ApplicationInterface.isInstalled(appInfo);
	}
}
