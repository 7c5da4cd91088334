/// <summary>
/// Request that registers the user's birth year and month with the shop endpoint. createRequest
/// appends the native session id from DataManager's auth data, asserting it is present, and sends
/// year and month as decimal strings. An unset field goes out as "0", and neither value is
/// range-checked.
/// </summary>
public class NetworkApiShopRegisterBirth : AbstractNetworkGameApi
{
    private uint _birthYear;
    private uint _birthMonth;

    public NetworkApiShopRegisterBirth() : base()
    {
    }

    public override string connectPath
    {
        get {
            return "app/api/shop/register_birth";
        }
    }

    public uint birthYear
    {
        get
        {
            return _birthYear;
        }
        set
        {
            _birthYear = value;
        }
    }

    public uint birthMonth
    {
        get
        {
            return _birthMonth;
        }
        set
        {
            _birthMonth = value;
        }
    }

    protected override NetworkRequest createRequest()
    {
        NetworkRequest request = base.createRequest();
        
        DataManager dataManager = SingletonBase<DataManager>.getInstance();
        Auth authData = dataManager.auth.get();
        Sys.assert(authData.nativeSessionId != null, "nativeSessionId is null.");
        request.setUrlParam<string>("native_session_id", authData.nativeSessionId);
        request.setUrlParam<string>("year", _birthYear.ToString());
        request.setUrlParam<string>("month", _birthMonth.ToString());
        return request;
    }
}
