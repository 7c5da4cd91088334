using UnityEngine;

/// <summary>
/// Base of a UI prefab that initializes itself once and can be shown or hidden.
/// </summary>
public abstract class AbstractUIObject : AbstractPrefab
{
	private bool _isInit = false;

	public bool isInit { get { return _isInit; } }

	/// <summary>
	/// Runs once; isInit is true afterwards.
	/// </summary>
	protected virtual void initialize()
	{
		_isInit = true;
	}

	public void setActive( bool isActive )
	{
		gameObject.SetActive( isActive );
	}
}
