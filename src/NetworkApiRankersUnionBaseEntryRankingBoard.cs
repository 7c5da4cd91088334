/// <summary>
/// ランカーズユニオンランキング一覧ボード画面.
/// </summary>
public class NetworkApiRankersUnionBaseEntryRankingBoard : AbstractNetworkGameApi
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
		get { return "app/api/rankers_union_base/entry_ranking_board"; }
	}
}
