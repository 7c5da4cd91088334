/// <summary>
/// 新着情報一覧取得.
/// </summary>
public class NetworkApiNewsGetList : AbstractNetworkGameApi
{
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		// No parameters beyond those of the base class are added.
		get { return "app/api/news/get_list"; }
	}
}
