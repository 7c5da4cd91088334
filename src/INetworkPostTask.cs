/// <summary>
/// Hook given the network response by ref, so it may replace or change the caller's value.
/// </summary>
public interface INetworkPostTask
{
	void postProcess(ref NetworkResponse response);
}
