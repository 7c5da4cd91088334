/// <summary>
/// Request that only names its world-map endpoint; it adds no parameters and relies on the base
/// class's createRequest.
/// </summary>
public class NetworkApiWorldMapDeleteCheckMasterMedal : AbstractNetworkGameApi
{
    public NetworkApiWorldMapDeleteCheckMasterMedal() : base()
    {
    }

    public override string connectPath
    {
        get {
            return "app/api/world_map/delete_master_medal";
        }
    }
}
