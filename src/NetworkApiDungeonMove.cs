using System;
using System.Collections.Generic;

/// <summary>
/// ダンジョンの移動を実行する.
/// </summary>
public class NetworkApiDungeonMove : AbstractNetworkApiDungeon
{
	//
	// 定数
	//
	
	/// <summary>
	/// 複数ポイント指定時の区切り文字.
	/// </summary>
	public const string DELIMITER = ",";
	
	//
	// フィールド
	//
	
	/// <summary>
	/// 対象地点ID.
	/// </summary>
	private List<uint> _pointIds = new List<uint>();
	
	/// <summary>
	/// 撤退による移動かどうか.
	/// </summary>
	bool _isEscape = false;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/move"; }
	}
	
	/// <summary>
	/// pointIds
	/// </summary>
    public List<uint> pointIds 
	{
		get {
			return _pointIds;
		}
		set {
			_pointIds = value;
		}
	}
	
	/// <summary>
	/// isEscape
	/// </summary>
    public bool isEscape
	{
		get {
			return _isEscape;
		}
		set {
			_isEscape = value;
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
		
		// At least one point ID is required; the IDs are joined with commas and the trailing comma
		// is stripped, so [12, 15] is sent as "12,15".
		Sys.assert(_pointIds.Count > 0, "pointIds is empty.");
		string pointIds = string.Empty;
		_pointIds.ForEach(delegate(uint pointId){
			pointIds += (pointId.ToString() + DELIMITER);
		});
		
		request.setUrlParam("point_ids", pointIds.Substring( 0, pointIds.Length - DELIMITER.Length ));
		
		// Convert.ToInt32 maps false to 0 and true to 1, so is_escape is always sent as "0" or "1"
		// and is never omitted.
		int isEscapeInt = Convert.ToInt32(_isEscape);
		request.setUrlParam("is_escape", isEscapeInt.ToString());
		
		return request;
	}
}
