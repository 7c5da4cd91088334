/// <summary>
/// 迷い亡者完了フラグ更新.
/// </summary>
public class NetworkApiLostUpdateCompleted : AbstractNetworkGameApi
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
		get { return "app/api/lost/update_completed"; }
	}
}
