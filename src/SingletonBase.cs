/// <summary>
/// Singleton of a plain class: getInstance creates the one instance on first use, reset drops it
/// so that the next getInstance creates it anew.
/// </summary>
public class SingletonBase<T> where T : class, new()
{
	private static T _instance = null;

	public static T instance {
		get { return getInstance(); }
	}

	public static T getInstance()
	{
		if (_instance == null) {
			_instance = new T();
		}
		return _instance;
	}

	public static void reset()
	{
		_instance = null;
	}
}
