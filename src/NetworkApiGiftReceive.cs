/// <summary>
/// ギフトのアイテムを受け取る.
/// </summary>
public class NetworkApiGiftReceive : AbstractNetworkApiGiftOperate
{
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		// The gift IDs come from the base class.
		get { return "app/api/gift/receive"; }
	}
}
