/// <summary>
/// アイテムガチャ.
/// </summary>
public class NetworkApiGachaEntry : AbstractNetworkGameApi
{
	/// API接続先のURLパス.
	public override string connectPath
	{
		get { return "app/api/gacha/entry"; }
	}
	
	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		// Sends only the parameters the base class adds; this endpoint takes no extra parameters
		// of its own.
		NetworkRequest request = base.createRequest();
		return request;
	}
}
