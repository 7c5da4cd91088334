/// <summary>
/// Empty parameter type for the top-right object; setParam does not cast to it.
/// </summary>
public class DeckEditUITopRightObjectParam : AbstractPrefabParam {
}
