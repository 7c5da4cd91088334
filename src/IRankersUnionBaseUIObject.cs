/// <summary>
/// Base UI contract: load flag, frameIn, frameOut and undisp.
/// </summary>
public interface IRankersUnionBaseUIObject
{
	bool isLoaded { get; }
	void frameIn();
	void frameOut();
	void undisp();
}
