/// <summary>
/// Exposes a read-only flag reporting whether the object has finished loading.
/// </summary>
public interface ILogoUIObject
{
    bool isLoaded { get; }
}
