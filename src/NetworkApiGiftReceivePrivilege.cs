/// <summary>
/// ギフトのクラスを受け取る.
/// </summary>
public class NetworkApiGiftReceivePrivilege : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// 対象ギフト.
	/// </summary>
	private Gift _gift;
	
	/// <summary>
	/// ギフト取得したクラス.
	/// </summary>
	private MasterClass _receivedClass;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/gift/receive_privilege"; }
	}

	/// <summary>
	/// gift
	/// </summary>
    public Gift gift 
	{
		get { return _gift; }
		set { _gift = value; }
	}
	
	/// <summary>
	/// 受け取ったクラス
	/// </summary>
    public MasterClass receivedClass 
	{
		get { return _receivedClass; }
		set { _receivedClass = value; }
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
		
		// Both the gift and the chosen class are required. The class is sent as its type, its
		// grade cast to uint, and its pattern.
		Sys.assert(_gift != null, "gift is null.");
		Sys.assert(_receivedClass != null, "receivedClass is null.");
		
		request.setUrlParam("gift_id", _gift.giftId);
		request.setUrlParam("class_id", _receivedClass.type);
		request.setUrlParam("grade", (uint)_receivedClass.grade);
		request.setUrlParam("pattern", _receivedClass.pattern);
		
		return request;
	}
}
