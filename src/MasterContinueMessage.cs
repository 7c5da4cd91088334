/// <summary>
/// Adds nothing to AbstractMasterExRankerMessage; the separate type only keeps this master apart
/// from the others.
/// </summary>
public class MasterContinueMessage : AbstractMasterExRankerMessage
{
	
}
