/// <summary>
/// ダンジョン　リクエストをセットする.
/// </summary>
public class NetworkApiDungeonSetRequest : AbstractNetworkApiDungeon
{
	//
	// フィールド
	//
	
	/// <summary>
	/// リクエスト.
	/// </summary>
	private DungeonPlay.REQUEST _request;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/set_request"; }
	}
	
	/// <summary>
	/// request
	/// </summary>
    public DungeonPlay.REQUEST request 
	{
		get {
			return _request;
		}
		set {
			_request = value;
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
		// The enum is sent as its underlying number, so reordering or renumbering
		// DungeonPlay.REQUEST members changes what the server receives.
		request.setUrlParam("type", ((uint)_request).ToString());
		return request;
	}
}
