/*
 * Places a 3D world-map icon for the union base screen. setParam copies position, rotation and
 * scale from a RankersUnionBaseUIWorldMapIcon3DParam onto this transform. The three
 * IRankersUnionBaseUIObject calls do nothing here.
 */
using UnityEngine;

public class RankersUnionBaseUIWorldMapIcon3D : AbstractPrefab, IRankersUnionBaseUIObject {
	//=============================================================================
	// 変数(static)
	//=============================================================================

	//=============================================================================
	// 変数(SerializeField)
	//=============================================================================

	//=============================================================================
	// 変数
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
	public void frameIn() {
	}

	public void frameOut() {
	}

	public void undisp() {
	}

	/// <summary>
	/// All three values are local, relative to the parent. A param of another type changes nothing.
	/// </summary>
	public override void setParam(AbstractPrefabParam prefabParam) {
		var param = prefabParam as RankersUnionBaseUIWorldMapIcon3DParam;
		if( param == null ) {
			return;
		}
		transform.localPosition = param.localPosition;
		// The param stores Euler angles in degrees. For example, (0, 90, 0) turns the icon a
		// quarter turn about its local Y axis.
		transform.localRotation = Quaternion.Euler(param.localRotation);
		transform.localScale = param.localScale;
	}
}
