// Replaces TextMeshPro (TMPro). The game's files only name the namespace in a using line and use
// none of its types, so the namespace is all there is.
namespace TMPro
{
	static class NamespaceMark
	{
	}
}
