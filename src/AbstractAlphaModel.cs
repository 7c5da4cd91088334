/*
 * Fades a model by material alpha: a subclass fills _aModeCaches with each renderer and the
 * material array to put back later, setAlpha writes one alpha into every material color of the
 * cached renderers, and endAlphaMode restores the stored arrays and drops the cache.
 */
using UnityEngine;

public abstract class AbstractAlphaModel
{
	protected class AlphaModeCache
	{
		private Renderer	_ren;
		private Material[]	_mats;
		
		public AlphaModeCache(Renderer renderer, Material[] materials)
		{
			_ren	= renderer;
			_mats	= materials;
		}
		
		public Renderer	ren
		{
			get
			{
				return _ren;
			}
		}
		
		public Material[]	mats
		{
			get
			{
				return _mats;
			}
		}
	}

	protected GameObject			_root	= null;
	protected	AlphaModeCache[]	_aModeCaches;

	public GameObject root
	{
		get
		{
			return _root;
		}
	}

	abstract protected Transform target
	{
		get;
	}
	
	public abstract void destroy();

	public virtual void endAlphaMode()
	{
		if (null != _aModeCaches)
		{
			foreach (AlphaModeCache aModeCache in _aModeCaches)
			{
				if (null == aModeCache)
				{
					continue;
				}
				
				if (null == aModeCache.ren)
				{
					continue;
				}
				if (null == aModeCache.mats)
				{
					continue;
				}
				
				aModeCache.ren.materials	= aModeCache.mats;
			}

			// With the cache gone, setAlpha returns at once until a new cache is set.
			_aModeCaches	= null;
		}
	}

	public void setAlpha(float a)
	{
		if (null == _aModeCaches)
		{
			return;
		}
		
		foreach (AlphaModeCache aModeCache in _aModeCaches)
		{
			if (null == aModeCache.ren)
			{
				continue;
			}
			
			Material[] mats = aModeCache.ren.materials;
			foreach (Material mat in mats)
			{
				Color c = mat.color;
				// Only the alpha channel changes: a = 0.5 on (1, 0, 0, 1) gives (1, 0, 0, 0.5).
				c.a = a;
				mat.color = c;
			}
		}
	}

	public abstract void	startAlphaMode();
}
