using System.Collections.Generic;

/// <summary>
/// 返報を受け取る.
/// </summary>
public class NetworkApiDungeonReceiveReplys : AbstractNetworkApiDungeon
{
	//
	// 定数
	//
	
	/// <summary>
	/// 複数ID指定時の区切り文字.
	/// </summary>
	public const string DELIMITER = ",";
	
	//
	// フィールド
	//
	
	/// <summary>
	/// 対象返報リスト.
	/// </summary>
	private List<Reply> _replys = new List<Reply>();
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/receive_replys"; }
	}
	
	/// <summary>
	/// replys
	/// </summary>
    public List<Reply> replys 
	{
		get { return _replys; }
		set { _replys = value; }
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
		
		// Only the replyId of each Reply is sent; two replies with IDs 4 and 9 become "4,9" after
		// the trailing comma is removed.
		Sys.assert(_replys.Count > 0, "replys is empty.");
		string replyIds = string.Empty;
		_replys.ForEach(delegate(Reply reply){
			replyIds += (reply.replyId + DELIMITER);
		});
		
		request.setUrlParam("reply_ids", replyIds.Substring( 0, replyIds.Length - DELIMITER.Length ));

		return request;
	}
}
