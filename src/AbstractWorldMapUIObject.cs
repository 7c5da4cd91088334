/// <summary>
/// Base for world-map UI prefabs: exposes the serialized button array through IWorldMapUIObject,
/// and subclasses may override the virtual Start hook.
/// </summary>
public abstract class AbstractWorldMapUIObject : AbstractPrefab, IWorldMapUIObject
{
	#region Property
	[UnityEngine.SerializeField] protected WorldMapUI.Button[] _buttons;
	#endregion // Property

	#region IWorldMapUIObject
	public WorldMapUI.Button[] buttons { get { return _buttons; } }
	public void frameIn() {}
	public void frameOut() {}
	public void undisp() {}
	#endregion

	#region Method
	protected virtual void Start()
	{
	}
	#endregion // Method
}
