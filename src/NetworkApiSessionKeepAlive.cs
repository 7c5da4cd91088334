/// <summary>
/// セッションを維持するAPI.
/// </summary>
public class NetworkApiSessionKeepAlive : AbstractNetworkGameApi
{
	/// <summary>
	/// Errors are skipped by default; pass false to the constructor to have them handled normally.
	/// </summary>
	private bool _skipError = true;

	/// <summary>
	/// NetworkApiSessionKeepAliveの新しいインスタンスを初期化.
	/// </summary>
	/// <param name="skipErr">If set to <c>true</c> skip error.</param>
	public NetworkApiSessionKeepAlive(bool skipErr = true)
	{
		_skipError = skipErr;
	}

	/// API接続先のURLパス.
	public override string connectPath
	{
		get { return "app/api/session/keep_alive"; }
	}

	/// エラー回避
	public override bool skipError 
	{
		get { return _skipError; }
	}
}
