using UnityEngine;

/// <summary>
/// Singleton of a behaviour: getInstance finds the one T in the scene or creates it as the
/// component of its own object, which is kept across scene loads. Destroying the object, or reset,
/// drops it so that the next getInstance creates it anew.
/// </summary>
public class SingletonBaseWithGameObject<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance = null;

	public static T instance {
		get { return getInstance(); }
	}

	public static T getInstance()
	{
		if (_instance == null) {
			// A T that is already there (also one whose Awake asks for itself while AddComponent
			// runs) is taken before a new one is made.
			_instance = FindObjectOfType<T>();
			if (_instance == null) {
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
		}
		return _instance;
	}

	/// <summary>
	/// The instance if it exists, without creating one (for teardown).
	/// </summary>
	public static T getInstanceOrNull()
	{
		return _instance;
	}

	public static void reset()
	{
		_instance = null;
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this) {
			_instance = null;
		}
	}
}
