/*
 * Positions the ranking board background. The prefab system hands in a parameter object, and its
 * four anchor points are applied to the background widget. The background offers no buttons, so
 * its buttons property returns null.
 */
using UnityEngine;

public class RankingBoardBG : AbstractPrefab, IRankingBoardUIObject
{
// フィールド -------------------------------------------------------

	[SerializeField]
	private UIWidget _widget = null;				// ウィジェット

// プロパティ -------------------------------------------------------

	public BinderUI.Button[] buttons{ get{ return null; } }

// メソッド -------------------------------------------------------

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		// Any other param type leaves the anchors as set in the prefab.
		var param = prefabParam as RankingBoardBGParam;
		if (param == null) { return; }

		// The anchors are applied in left, right, bottom, top order, which is the argument order
		// setAncher takes here.
		_widget.setAncher(param.leftAnchor, param.rightAnchor, param.bottomAnchor, param.topAnchor);
	}

	private void	Start()
	{
		// Asserts that the widget reference was assigned in the inspector.
		Sys.assert(_widget != null, "widget is null.");
	}
}

/// <summary>
/// Holds the four anchor points, set in the inspector, that RankingBoardBG.setParam applies to its
/// widget.
/// </summary>
public class RankingBoardBGParam : AbstractPrefabParam
{
// フィールド -------------------------------------------------------

	[SerializeField]
	private UIRect.AnchorPoint _leftAnchor = null;		// 左アンカー
	[SerializeField]
	private UIRect.AnchorPoint _rightAnchor = null;		// 右アンカー
	[SerializeField]
	private UIRect.AnchorPoint _bottomAnchor = null;	// 下アンカー
	[SerializeField]
	private UIRect.AnchorPoint _topAnchor = null;		// 上アンカー

// プロパティ -------------------------------------------------------

	public UIRect.AnchorPoint leftAnchor { get { return _leftAnchor; } }
	public UIRect.AnchorPoint rightAnchor { get { return _rightAnchor; } }
	public UIRect.AnchorPoint bottomAnchor { get { return _bottomAnchor; } }
	public UIRect.AnchorPoint topAnchor { get { return _topAnchor; } }

// メソッド -------------------------------------------------------
}
