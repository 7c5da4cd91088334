/// <summary>
/// Marker subclass of AbstractPrefabParam that adds no members of its own.
/// </summary>
public class BattleHandCardControllerParam : AbstractPrefabParam {}
