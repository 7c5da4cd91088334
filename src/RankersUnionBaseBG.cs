/*
 * Sizes a background prefab on the union base screen. setParam reads the four anchor points from a
 * RankersUnionBaseBGParam and passes them to the serialized UIWidget. The frame-in, frame-out and
 * undisp calls from IRankersUnionBaseUIObject do nothing here.
 */
using UnityEngine;

public class RankersUnionBaseBG : AbstractPrefab, IRankersUnionBaseUIObject {
	// Inspector変数
	[SerializeField] private UIWidget _anchorTarget = null;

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
	/// Ignores a param of any other type and leaves the widget's anchors as they were. Unlike the
	/// sibling UI objects, it sets no localPosition.
	/// </summary>
	public override void setParam(AbstractPrefabParam prefabParam) {
		var param = prefabParam as RankersUnionBaseBGParam;
		if( param == null ) {
			return;
		}
		// The arguments go in left, right, bottom, top order, matching the param's four getters.
		_anchorTarget.setAncher(param.leftAnchor, param.rightAnchor, param.bottomAnchor, param.topAnchor);
	}
}
