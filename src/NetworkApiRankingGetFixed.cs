/// <summary>
/// ランキング確定情報.
/// </summary>
public class NetworkApiRankingGetFixed : AbstractNetworkApiRankingGet
{
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		// The ranking and rank range come from the base class.
		get { return "app/api/ranking/get_fixed"; }
	}
}
