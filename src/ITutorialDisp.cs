/// <summary>
/// Tutorial display that exposes a single close call.
/// </summary>
public interface ITutorialDisp
{
	void close();
}
