/// <summary>
/// ネットワークコンフィグ
/// </summary>
public static class NetworkConfig
{
	/// <summary>
	/// Server root returned by URL_ROOT; its setter can replace it at runtime, and later readers
	/// see the new value.
	/// </summary>
	private static string _urlRoot = "http://game.title-server.example/";
	private static string _urlCdnRoot = "http://game.cache.title-server.example/";

    // 同意画面用
    private static string _urlBridgeRoot = "https://consent.partner-portal.example/";

    // 利用規約URL
	public const string URL_LAW_INFO = "http://www.partner-portal.example/";
	
	// 公式サイト遷移用
    public const string URL_OFFICIAL_SITE = "http://www.partner-portal.example/";

    // ポータルURL公開用(トップ用)
    public const string URL_BRIDGE = "http://www.partner-portal.example/";

    // SmartBeat用
    public const string SMART_BEAT_APP_KEY = "YOUR_SMARTBEAT_APP_KEY";

	/// <summary>
	/// ルートURL.
	/// </summary>
	public static string URL_ROOT
	{
		get { return _urlRoot; }
        set { _urlRoot = value; }
	}
	
    /// <summary>CDN環境のルートパス</summary>
	public static string URL_CDN_ROOT
	{
		get { return _urlCdnRoot; }
        set { _urlCdnRoot = value; }
	}
	
    /// <summary>プラットフォームごとのパスを含んだCDN環境のルートパス</summary>
    public static string URL_CDN_PLATFORM_ROOT
    {
        // Built on each read from the current CDN root and ApplicationConfig.PLATFORM, so a value
        // set through URL_CDN_ROOT shows here at once.
        get { return _urlCdnRoot + ApplicationConfig.PLATFORM + "/"; }
    }

    /// <summary>
    /// 同意画面のルートURL
    /// </summary>
    public static string URL_BRIDGE_ROOT {
        // Same settable pattern as URL_ROOT, for the consent screen root.
        get { return _urlBridgeRoot; } 
        set { _urlBridgeRoot = value; } 
    }

    /// <summary>本番リリースか？</summary>
    public static bool isProduct {
        // Fixed to true; nothing here switches it.
        get { return true; }
    }
}
