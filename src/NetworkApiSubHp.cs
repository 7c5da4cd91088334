/// <summary>
/// Request for the tutorial sub-hp endpoint. The caller sets value, and createRequest adds it to
/// the base request as the "value" URL parameter, asserting it is not 0.
/// </summary>
public class NetworkApiSubHp : AbstractNetworkGameApi
{
    private uint _value;

    public NetworkApiSubHp() : base()
    {
    }

    public override string connectPath
    {
        get {
            return "app/api/tutorial/sub_hp";
        }
    }

    public uint value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
        }
    }

    protected override NetworkRequest createRequest()
    {
        NetworkRequest request = base.createRequest();

        Sys.assert(_value != 0, "value is 0.");
        request.setUrlParam<uint>("value", _value);
        return request;
    }
}
