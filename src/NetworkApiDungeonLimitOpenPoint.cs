using System.Collections.Generic;

/// <summary>
/// ダンジョン　状態の公開制限を解除.
/// </summary>
public class NetworkApiDungeonLimitOpenPoint : AbstractNetworkApiDungeon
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
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/limit_open_point"; }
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
	
	//
	// パブリックメソッド
	//
	
	// リクエストのパラメータを作る.
	
	/// <summary>
	/// リクエストのパラメータを作る.
	/// </summary>
	protected override NetworkRequest createRequest()
	{
		// The list must hold at least one ID: the join below leaves a trailing delimiter that is
		// cut off, so IDs 3 and 7 build "3,7," and are sent as "3,7".
		NetworkRequest request = base.createRequest();
		Sys.assert(_pointIds.Count > 0, "pointIds is empty.");
		string pointIds = string.Empty;
		_pointIds.ForEach(delegate(uint pointId){
			pointIds += (pointId.ToString() + DELIMITER);
		});
		
		// The last DELIMITER.Length characters are dropped here, which is always the trailing
		// comma the loop added.
		request.setUrlParam("point_ids", pointIds.Substring( 0, pointIds.Length - DELIMITER.Length ));
		
		return request;
	}
}
