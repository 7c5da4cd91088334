/*
 * Holds Inspector links for RankersUnionBaseUIBottomLeftObjects: the scene and the UI controller
 * it works through. That class keeps this param after setParam. It asks ui for the clickable flag
 * and to open dialogs or move to other screens, and it calls scene.addTiming when a menu opens or
 * closes.
 */
using UnityEngine;

public class RankersUnionBaseUIBottomLeftObjectsParam : AbstractPrefabParam {
	// Inspector変数
	[SerializeField] private RankersUnionBaseScene _scene = null;
	/// <summary>
	/// isClickable in the bottom-left class checks ui for null, so an unset ui makes every click
	/// there fail. scene has no such check and the menu tasks use it directly.
	/// </summary>
	[SerializeField] private RankersUnionBaseUI _ui = null;

	//=============================================================================
	// 変数(static)
	//=============================================================================

	//=============================================================================
	// 変数(SerializeField)
	//=============================================================================

	//=============================================================================
	// プロパティ(公開)
	//=============================================================================
	public RankersUnionBaseScene scene {
		get { return _scene; }
	}

	public RankersUnionBaseUI ui {
		get { return _ui; }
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
