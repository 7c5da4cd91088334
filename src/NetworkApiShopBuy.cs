/// <summary>
/// プレミアムショップでの購入処理.
/// </summary>
public class NetworkApiShopBuy : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// shop
	/// </summary>
	private MasterShop _shop;
	
	/// <summary>
	/// saleItem
	/// </summary>
	private MasterShopSaleItem _saleItem;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/shop/buy"; }
	}
	
	/// <summary>
	/// shop
	/// </summary>
    public MasterShop shop 
	{
		get {
			return _shop;
		}
		set {
			_shop = value;
		}
	}
	
	/// <summary>
	/// saleItem
	/// </summary>
    public MasterShopSaleItem saleItem 
	{
		get {
			return _saleItem;
		}
		set {
			_saleItem = value;
		}
	}
	
	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		// The native session ID comes from the shared DataManager auth data, not from this object,
		// so it must already be stored there before a purchase request is built.
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		Auth auth = dataManager.auth.get();
		Sys.assert(_shop != null, "shop is null.");
		Sys.assert(_saleItem != null, "saleItem is null.");
		Sys.assert(auth.nativeSessionId != null, "nativeSessionId is null.");
		request.setUrlParam("native_session_id", auth.nativeSessionId);
		// The shop and the sale item are sent by their IDs only, and both objects must be set
		// beforehand or the asserts above fail.
		request.setUrlParam("shop_id", _shop.shopId);
		request.setUrlParam("sale_item_id", _saleItem.saleItemId);
		
		return request;
	}
}
