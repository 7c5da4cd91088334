/// <summary>
/// Hook given the network request by ref, so it may replace or change the caller's value.
/// </summary>
public interface INetworkPreTask
{
	void preProcess(ref NetworkRequest request);
}
