// Stand-in for the Unity engine: the namespace UnityEngine.Assertions, which scripts import;
// none of its members is called.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
