/// <summary>
/// Request that reports a tutorial step to the server. The caller must set tutorialId to a nonzero
/// value; createRequest asserts this and sends it as the "tutorial" decimal string. It then adds
/// the native session id from DataManager's auth data, which must already exist.
/// </summary>
public class NetworkApiTutorialUp : AbstractNetworkGameApi
{
    private int _tutorialId;

    public NetworkApiTutorialUp() : base()
    {
    }

    public override string connectPath
    {
        get {
            return "app/api/tutorial/up_tutorial";
        }
    }

    public int tutorialId
    {
        get
        {
            return _tutorialId;
        }
        set
        {
            _tutorialId = value;
        }
    }

    protected override NetworkRequest createRequest()
    {
        NetworkRequest request = base.createRequest();

        Sys.assert(_tutorialId != 0, "invalid tutorial id.");
        request.setUrlParam<string>("tutorial", _tutorialId.ToString());
        DataManager dataManager = SingletonBase<DataManager>.getInstance();
        Auth authData = dataManager.auth.get();
        Sys.assert(authData.nativeSessionId != null, "nativeSessionId is null.");
        request.setUrlParam<string>("native_session_id", authData.nativeSessionId);
        return request;
    }
}
