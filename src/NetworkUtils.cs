using UnityEngine;

/// <summary>
/// ネットワーク関連のユーティリティー.
/// </summary>
public static class NetworkUtils
{
	/// <summary>
	/// ネットワーク接続の有無をチェックする.
	/// </summary>
	/// <returns>接続済みならtrue.</returns>
	public static bool isConnected()
	{
		// True on any carrier or local network. It does not confirm that a server can be reached.
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
