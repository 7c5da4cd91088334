/// <summary>
/// Inherits the exRankerId, imagePattern and voice columns unchanged; only the type sets it apart.
/// </summary>
public class MasterEscapeStartMessage : AbstractMasterExRankerMessage
{

}
