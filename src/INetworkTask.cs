/// <summary>
/// Request and response hooks in one type, both taking their argument by ref.
/// </summary>
public interface INetworkTask
{
	void preProcess(ref NetworkRequest request);
	void postProcess(ref NetworkResponse response);
}
