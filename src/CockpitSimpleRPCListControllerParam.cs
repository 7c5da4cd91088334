/// <summary>
/// Adds no data to AbstractPrefabParam; the list controller reads only its localPosition.
/// </summary>
public class CockpitSimpleRPCListControllerParam : AbstractPrefabParam {
}
