/// <summary>
/// A part of the public viewing cockpit, kept by the cockpit once created.
/// </summary>
public interface IPublicViewingCockpitPrefab
{
}
