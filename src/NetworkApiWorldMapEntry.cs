/// <summary>
/// World-map entry request. createRequest adds urlScheme as the "url_scheme" parameter only when it
/// is neither null nor empty; otherwise the request carries only what the base class builds.
/// </summary>
public class NetworkApiWorldMapEntry : AbstractNetworkGameApi
{
    private string _urlScheme;

    public NetworkApiWorldMapEntry() : base()
    {
    }

    public override string connectPath
    {
        get {
            return "app/api/world_map/entry";
        }
    }

    public string urlScheme
    {
        get
        {
            return _urlScheme;
        }
        set
        {
            _urlScheme = value;
        }
    }

    protected override NetworkRequest createRequest()
    {
        NetworkRequest request = base.createRequest();

        if (!string.IsNullOrEmpty(_urlScheme))
        {
            request.setUrlParam<string>("url_scheme", _urlScheme);
        }
        return request;
    }
}
