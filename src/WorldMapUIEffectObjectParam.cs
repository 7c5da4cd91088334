/// <summary>
/// Effect-prefab parameter type that adds no members to AbstractPrefabParam.
/// </summary>
public class WorldMapUIEffectObjectParam : AbstractPrefabParam
{
}
