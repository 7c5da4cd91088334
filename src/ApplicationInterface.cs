using System;
using UnityEngine;

/// <summary>
/// Questions to the device about other applications.
/// </summary>
public static class ApplicationInterface {
	// インストールされているか(パッケージマネージャに問い合わせる)
	public static bool isInstalled(ExternalApplicationInfo info) {
		try {
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
			packageManager.Call<AndroidJavaObject>("getPackageInfo", info.packageName, 0);
			return true;
		} catch (Exception) {
			// getPackageInfo throws NameNotFoundException for a package that is not installed.
			return false;
		}
	}
}
