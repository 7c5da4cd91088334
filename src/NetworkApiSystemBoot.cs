/// <summary>
/// Boot request built on the auth API base. createRequest adds a fixed app version and the Android
/// device type as its integer enum value. skipError returns the flag passed to the constructor,
/// which is false by default.
/// </summary>
public class NetworkApiSystemBoot : AbstractNetworkAuthApi
{
	private bool _skipError;

	public NetworkApiSystemBoot(bool skipErr = false) : base()
	{
		_skipError = skipErr;
	}

	public override string connectPath
	{
		get {
			return "app/api/system/boot";
		}
	}

	public override bool skipError
	{
		get {
			return _skipError;
		}
	}

	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		request.setUrlParam<string>(APPRI_VERSION_PARAM_KEY, "1.2.3");
		request.setUrlParam<string>(DEVICE_TYPE_PARAM_KEY, ((int)Device.TYPE.ANDROID).ToString());
		return request;
	}
}
