/// <summary>
/// What a manager hands out for something it loads or plays (a resource, a pack, an effect, a
/// sound, a scene); the caller gives it back to the manager that made it.
/// </summary>
public interface IHandle
{
}
