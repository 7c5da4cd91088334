/*
 * Holds Inspector data for RankersUnionBaseBG: four anchor points in serialized fields, exposed
 * through read-only getters. RankersUnionBaseBG.setParam reads them and passes them to setAncher
 * in left, right, bottom, top order.
 */
using UnityEngine;

public class RankersUnionBaseBGParam : AbstractPrefabParam {
	// Inspector変数
	[SerializeField] private UIRect.AnchorPoint _leftAnchor = null;
	[SerializeField] private UIRect.AnchorPoint _rightAnchor = null;
	[SerializeField] private UIRect.AnchorPoint _bottomAnchor = null;
	/// <summary>
	/// Each of the four can be left null on its own. Nothing in this class checks them, and it adds
	/// only the getters below.
	/// </summary>
	[SerializeField] private UIRect.AnchorPoint _topAnchor = null;

	//=============================================================================
	// 変数(static)
	//=============================================================================

	//=============================================================================
	// 変数(SerializeField)
	//=============================================================================

	//=============================================================================
	// プロパティ(公開)
	//=============================================================================
	public UIRect.AnchorPoint leftAnchor {
		// The getters return the stored AnchorPoint references rather than copies, so a change
		// made through one is also seen by the param.
		get { return _leftAnchor; }
	}

	public UIRect.AnchorPoint rightAnchor {
		get { return _rightAnchor; }
	}

	public UIRect.AnchorPoint bottomAnchor {
		get { return _bottomAnchor; }
	}

	public UIRect.AnchorPoint topAnchor {
		get { return _topAnchor; }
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
