/// <summary>
/// 救済処理.
/// </summary>
public class NetworkApiRankersUnionBaseRecover : AbstractNetworkGameApi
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
		get { return "app/api/rankers_union_base/recover"; }
	}
}
