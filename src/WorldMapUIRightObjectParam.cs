/// <summary>
/// Parameter type for WorldMapUIRightObject; its setParam reads the inherited localPosition.
/// </summary>
public class WorldMapUIRightObjectParam : AbstractPrefabParam
{
}
