/// <summary>
/// Adds no columns of its own; it reads exactly what AbstractMasterExRankerMessage reads.
/// </summary>
public class MasterShopMessage : AbstractMasterExRankerMessage
{
	
}
