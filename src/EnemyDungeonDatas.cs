/*
 * Holds a dungeon enemy's model, animator controller, scale and position offset as a
 * ScriptableObject asset with read-only properties; EliminatorDungeonDatas extends it with its own
 * settings.
 */
using UnityEngine;

/// <summary>
/// 敵の設定データクラス.
/// </summary>
public class EnemyDungeonDatas : ScriptableObject
{
	[SerializeField] private GameObject _model = null;
	[SerializeField] private RuntimeAnimatorController _controller = null;
	[SerializeField] private float _modelScale = 1f;
	[SerializeField] private Vector3 _offset = Vector3.zero;

	/// <summary>アニメーターデータ.</summary>
	public RuntimeAnimatorController controller
	{
		get { return _controller; }
	}

	/// <summary>モデルデータ.</summary>
	public GameObject model
	{
		get { return _model; }
	}

	/// <summary>モデルの大きさ.</summary>
	public float modelScale
	{
		get { return _modelScale; }
	}

	/// <summary>処理の調整オフセット.</summary>
	public Vector3 offset
	{
		get { return _offset; }
	}
}
