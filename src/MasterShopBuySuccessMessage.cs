/// <summary>
/// Uses only the columns inherited from AbstractMasterExRankerMessage; the type exists to tell this
/// master apart.
/// </summary>
public class MasterShopBuySuccessMessage : AbstractMasterExRankerMessage
{

}
