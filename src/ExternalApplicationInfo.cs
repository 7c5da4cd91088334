/// <summary>
/// Another application on the device: its package name and the URL scheme that opens it.
/// </summary>
public class ExternalApplicationInfo {
	private string _packageName;
	private string _urlScheme;

	public ExternalApplicationInfo(string packageName, string urlScheme) {
		_packageName = packageName;
		_urlScheme = urlScheme;
	}

	public string packageName { get { return _packageName; } }
	public string urlScheme { get { return _urlScheme; } }
}
