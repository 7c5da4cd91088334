/// <summary>
/// Shop update request whose only added parameter is the native session id from DataManager's auth
/// data; createRequest asserts that the id is present before adding it.
/// </summary>
public class NetworkApiShopUpdate : AbstractNetworkGameApi
{
    public NetworkApiShopUpdate() : base()
    {
    }

    public override string connectPath
    {
        get {
            return "app/api/shop/update";
        }
    }

    protected override NetworkRequest createRequest()
    {
        NetworkRequest request = base.createRequest();
        
        DataManager dataManager = SingletonBase<DataManager>.getInstance();
        Auth authData = dataManager.auth.get();
        Sys.assert(authData.nativeSessionId != null, "nativeSessionId is null.");
        request.setUrlParam<string>("native_session_id", authData.nativeSessionId);
        return request;
    }
}
