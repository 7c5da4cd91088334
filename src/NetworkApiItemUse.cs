using MiniJSON;

/// <summary>
/// アイテム使用.
/// </summary>
public class NetworkApiItemUse : AbstractNetworkGameApi
{
	//
	// フィールド
	//

	/// <summary>
	/// アイテム情報.
	/// </summary>
	private MasterItem _item;

	/// <summary>
	/// 個数.
	/// </summary>
	private uint _count;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/item/use"; }
	}
	
	/// <summary>
	/// item
	/// </summary>
    public MasterItem item 
	{
		get {
			return _item;
		}
		set {
			_item = value;
		}
	}
	
	/// <summary>
	/// count
	/// </summary>
    public uint count 
	{
		get {
			return _count;
		}
		set {
			_count = value;
		}
	}
	
	//
	// パブリックメソッド
	//
	
	// リクエストのパラメータを作る.
	
	/// <summary>
	/// リクエストのパラメータを作る.
	/// </summary>
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		
		// A null item and a count of 0 are both rejected before the item_id and count are sent.
		Sys.assert(_item != null, "item is null.");
		Sys.assert(_count != 0, "count is invalid.");
		
		request.setUrlParam("item_id", _item.itemId);
		request.setUrlParam("count", _count);

		return request;
	}
}
