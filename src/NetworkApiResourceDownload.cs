/// <summary>
/// Downloads one asset bundle from the CDN (or takes it from the engine's cache) by its cache path,
/// version and CRC. The response body is the AssetBundle.
/// </summary>
public class NetworkApiResourceDownload : AbstractNetworkApi
{
	public const int DEFAULT_TIMEOUT = NetworkRequest.DEFAULT_TIMEOUT;

	/// <summary>
	/// Timeout in seconds of every download that starts from now on.
	/// </summary>
	private static int _timeout = DEFAULT_TIMEOUT;
	public static int timeout {
		get { return _timeout; }
		set { _timeout = value; }
	}

	private string _path;
	private int _version;
	private uint _crc;
	private NetworkRequest.PRIORITY _priority;
	private NetworkProcessResourceDownload _process;

	/// <summary>
	/// path is the cache path under the CDN platform root, e.g. "jn/a_b_3.bin" (Resource.getCachePath).
	/// </summary>
	public NetworkApiResourceDownload(string path, int version, uint crc, NetworkRequest.PRIORITY priority) {
		_path = path;
		_version = version;
		_crc = crc;
		_priority = priority;
	}

	/// <summary>
	/// 0 until the request has been added, then the download's progress.
	/// </summary>
	public float progress {
		get { return (_process == null) ? 0f : _process.progress; }
	}

	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		request.url = NetworkConfig.URL_CDN_PLATFORM_ROOT + _path;
		request.priority = _priority;
		request.timeout = _timeout;
		return request;
	}

	protected override NetworkProcess createProcess() {
		_process = new NetworkProcessResourceDownload(_version, _crc);
		return _process;
	}
}
