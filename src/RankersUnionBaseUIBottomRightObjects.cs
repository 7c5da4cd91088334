/*
 * Runs the bottom-right block of the union base UI. It holds one item-icon click handler and the
 * button list it reports upward. setParam takes its position and UI link from a
 * RankersUnionBaseUIBottomRightObjectsParam.
 */
using UnityEngine;

public class RankersUnionBaseUIBottomRightObjects : AbstractRankersUnionBaseUIObject {
	// Inspector変数
	[SerializeField] private RankersUnionBaseUI.Button[] _buttons = null;

	//=============================================================================
	// 変数(static)
	//=============================================================================

	//=============================================================================
	// 変数(SerializeField)
	//=============================================================================

	//=============================================================================
	// プロパティ(公開)
	//=============================================================================
	public override bool isLoaded {
		// Nothing here loads asynchronously, so the block reports itself loaded at once.
		get { return true; }
	}

	public override RankersUnionBaseUI.Button[] buttons {
		get { return _buttons; }
	}

	//=============================================================================
	// 変数
	//=============================================================================
	private RankersUnionBaseUIBottomRightObjectsParam _param = null;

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
	public void onClickItemIcon() {
		// The predicate short-circuits, so dispItemDialog is called only when a param is set, its
		// ui exists and ui.clickable is true. These are the same checks as isClickable in the
		// bottom-left block.
		UIInteractionUtils.clickIconButtonProc(
			() => ( _param != null && _param.ui != null && _param.ui.clickable && _param.ui.dispItemDialog() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// A param of any other type is ignored, leaving the earlier param and position in place. While
	/// _param is null, the item icon does nothing.
	/// </summary>
	public override void setParam(AbstractPrefabParam prefabParam) {
		var param = prefabParam as RankersUnionBaseUIBottomRightObjectsParam;
		if( param == null ) {
			return;
		}
		_param = param;
		transform.localPosition = param.localPosition;
	}
}
