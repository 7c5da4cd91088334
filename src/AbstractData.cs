/*
 * Base for data objects with a dirty flag that subclasses can raise but this class never clears.
 */
using UnityEngine;

public abstract class AbstractData
{
	protected AbstractData() { }
	
	private bool _dirty;
	public bool dirty { get { return _dirty; } }

	protected void upDirty() { _dirty = true; }
}
