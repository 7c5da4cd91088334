/// <summary>
/// First-load UI contract with a load flag and an end call.
/// </summary>
public interface IFirstLoadUIObject
{
	bool isLoaded { get; }
	void end();
}
