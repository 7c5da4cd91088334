/*
 * Holds Inspector transform data for RankersUnionBaseUIWorldMapIcon3D: a rotation kept as Euler
 * angles and a scale, read through getters. Position comes from the base param's localPosition,
 * which the icon's setParam also reads.
 */
using UnityEngine;

public class RankersUnionBaseUIWorldMapIcon3DParam : AbstractPrefabParam {
	// Inspector変数
	[SerializeField] private Vector3 _localRotation = Vector3.zero;
	/// <summary>
	/// Applied directly as localScale, so the zero default leaves the icon with no size unless a
	/// value is set in the Inspector. (1, 1, 1) keeps the prefab's own size.
	/// </summary>
	[SerializeField] private Vector3 _localScale = Vector3.zero;

	//=============================================================================
	// 変数(static)
	//=============================================================================

	//=============================================================================
	// 変数(SerializeField)
	//=============================================================================

	//=============================================================================
	// プロパティ(公開)
	//=============================================================================
	public Vector3 localRotation {
		get { return _localRotation; }
	}

	public Vector3 localScale {
		get { return _localScale; }
	}
	
	//=============================================================================
	// 変数
	//=============================================================================

	//=============================================================================
	// プロパティ
	//=============================================================================

	//=============================================================================
	// 関数(static)
	//=============================================================================

	//=============================================================================
	// 関数(MonoBehaviour)
	//=============================================================================

	//=============================================================================
	// 関数
	//=============================================================================
}
