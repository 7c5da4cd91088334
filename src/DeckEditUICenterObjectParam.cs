/// <summary>
/// Empty parameter type deriving from AbstractPrefabParam, with no members of its own.
/// </summary>
public class DeckEditUICenterObjectParam : AbstractPrefabParam {
}
