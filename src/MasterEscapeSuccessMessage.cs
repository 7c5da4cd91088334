/// <summary>
/// Same columns as its AbstractMasterExRankerMessage base; the distinct type names a separate
/// master.
/// </summary>
public class MasterEscapeSuccessMessage : AbstractMasterExRankerMessage
{

}
