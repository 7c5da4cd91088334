using System.Collections.Generic;

/// <summary>
/// ギフトの操作をするAPIクラスの基底クラス.
/// </summary>
public abstract class AbstractNetworkApiGiftOperate : AbstractNetworkGameApi
{
	//
	// 定数
	//
	
	/// <summary>
	/// 複数ギフト指定時の区切り文字.
	/// </summary>
	public const string DELIMITER = ",";
	
	//
	// フィールド
	//
	
	/// <summary>
	/// 対象ギフトリスト.
	/// </summary>
	private List<Gift> _gifts = new List<Gift>();
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// gifts
	/// </summary>
    public List<Gift> gifts 
	{
		get { return _gifts; }
		set { _gifts = value; }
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
		
		// Subclasses only change the path; both delete and receive send the same comma-joined
		// gift_ids, for example "11,12".
		Sys.assert(_gifts.Count > 0, "gift count is zero.");
		string giftIds = string.Empty;
		_gifts.ForEach(delegate(Gift gift){
			giftIds += (gift.giftId + DELIMITER);
		});
		
		request.setUrlParam("gift_ids", giftIds.Substring( 0, giftIds.Length - DELIMITER.Length ));
		
		return request;
	}
}
