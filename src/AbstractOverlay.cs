/*
 * Base for overlay components: onStart stores an optional end callback, and onEnd, reached through
 * forceEnd or from subclasses, invokes it with this overlay.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractOverlay : MonoBehaviour
{
	private System.Action<AbstractOverlay> _endCallback;
	private List<UIPanel> _uiPanels = new List<UIPanel>();

	public abstract void end();

	public List<UIPanel> uiPanels
	{
		set
		{
			_uiPanels = value;
		}
		get { return _uiPanels; }
	}

	public virtual void onStart(System.Action<AbstractOverlay> endCallback = null)
	{
		_endCallback = endCallback;
	}

	public virtual void forceEnd()
	{
		onEnd();
	}

	protected virtual void onEnd()
	{
		if (_endCallback != null) _endCallback(this);
	}
}
