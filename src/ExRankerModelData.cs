/*
 * Asset holding a model prefab, its animator controller, a field camera distance and a model scale
 * (default 1.0), all set in the inspector and read-only in code.
 */
using UnityEngine;

public class ExRankerModelData : ScriptableObject
{
	[SerializeField]
	private	GameObject	_model;
	[SerializeField]
	private	RuntimeAnimatorController	_controller;
	[SerializeField]
	private	int			_fieldCameraDist;
	[SerializeField]
	private	float		_modelScale	= 1.0f;
	
	public RuntimeAnimatorController	controller
	{
		get
		{
			return _controller;
		}
	}

	public GameObject model
	{
		get
		{
			return _model;
		}
	}

	public float	modelScale
	{
		get
		{
			return _modelScale;
		}
	}

	public int	fieldCameraDist
	{
		get
		{
			return _fieldCameraDist;
		}
	}
}
