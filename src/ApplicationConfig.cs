/*
 * Holds build constants and derives three values from them: a single integer app version, a
 * one-letter code for the running platform, and the streaming-assets root of internal resources
 * for the locale key.
 */
using System;
using UnityEngine;

/// <summary>
/// アプリケーションコンフィグ
/// </summary>
public static class ApplicationConfig
{
	/// <summary>
	/// SVNリビジョン
	/// </summary>
	public const string SVN_REV = "30955";

	/// <summary>
	/// SVNブランチ(ダミー値)
	/// </summary>
	public const string SVN_DIR = "";

	/// <summary>
	/// 端末のロケールを扱うためのキー
	/// </summary>
	public const string LOCALE_KEY = "jn";
	
	/// <summary>
	/// アプリケーションバージョン
	/// </summary>
	public const string APP_VER = "1.2.3";

	/// <summary>
	/// バンドルバージョン
	/// </summary>
    public const string BUNDLE_VER = "1.2.3";	
	
	/// <summary>
	/// ストアに乗せる用のバンドルバージョン
	/// </summary>
    public const string SHORT_BUNDLE_VER = "1.2.3";		
	
	/// <summary>
	/// バンドルバージョンコード
	/// </summary>
	public const int BUNDLE_VERSION_CODE = 22;

	/// <summary>
	/// 内部リソースのフルパスルートパス
	/// </summary>
	public static readonly string INT_RES_FULL_PATH_ROOT = Application.streamingAssetsPath + "/Internal/" + ApplicationConfig.LOCALE_KEY + "/";
	
	/// <summary>
	/// Packs APP_VER into one integer with two decimal digits per dot-separated part. For "1.2.3"
	/// the loop adds 1*100^2 + 2*100^1 + 3*100^0 = 10203, so later versions compare larger only
	/// while each part stays within 0 to 99; a non-numeric part makes int.Parse throw.
	/// </summary>
	public static int IN_APP_VER
	{
		get {
			int ver = 0;
			string[] s = APP_VER.Split(new char[]{'.'});
			for (int i = 0; i < s.Length; i++)
			{
				double sup = s.Length - 1 - i;
				ver += int.Parse(s[i]) * (int)Math.Pow(100, sup);
			}
			return ver;
		}
	}

	/// <summary>
	/// RuntimePlatform毎の定義
	/// </summary>
	public const string PLATFORM_WINDOWS = "w";
	public const string PLATFORM_MAC = "m";
	public const string PLATFORM_IOS = "i";
	public const string PLATFORM_ANDROID = "a";
	
	/// <summary>
	/// RuntimePlatform毎の定義
	/// </summary>
	public static string PLATFORM
	{
		get
		{
			// Only the Windows and macOS editors, the iOS player and Android map to a letter; any
			// other platform, such as a desktop standalone player, yields an empty string.
			switch (Application.platform)
			{
			case RuntimePlatform.WindowsEditor:		return PLATFORM_WINDOWS;
			case RuntimePlatform.OSXEditor:			return PLATFORM_MAC;
			case RuntimePlatform.IPhonePlayer:		return PLATFORM_IOS;
			case RuntimePlatform.Android:			return PLATFORM_ANDROID;
			default:				    			break;
			}
			
			return string.Empty;
		}
	}
	
	/// <summary>
	/// デフォルトのフレームレート.
	/// </summary>
	public const int DEFAULT_FRAME_RATE = 30;
}
