/// <summary>
/// 購入確認.
/// </summary>
public class NetworkApiShopDepositCreate : AbstractNetworkGameApi
{
	/// 商品ID(sku)
	private string _productId = string.Empty;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/shop/deposit_create"; }
	}
	
	/// 商品ID(sku)
    public string productId
    {
		// This property is write-only; if it is never set, the product ID stays an empty string
		// and is still sent.
		set { _productId = value; }
	}
	
	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		// As in the purchase request, the native session ID is read from the DataManager auth data
		// and must not be null.
		Auth auth = dataManager.auth.get();
		Sys.assert(auth.nativeSessionId != null, "nativeSessionId is null.");
		request.setUrlParam("native_session_id", auth.nativeSessionId);
		request.setUrlParam("product_id", _productId);

		return request;
	}
}
