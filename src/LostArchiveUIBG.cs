/*
 * Background widget of the archive screen; its four edge anchors come from a LostArchiveUIBGParam.
 */
using UnityEngine;

public class LostArchiveUIBG : AbstractLostArchiveUIObject {
	[SerializeField] private UIWidget _widget = null;

	public LostArchiveUIBG() : base() {}

	/// <summary>
	/// Any param that is not a LostArchiveUIBGParam is ignored. Otherwise the four anchors are
	/// passed to setAncher in the order left, right, bottom, top.
	/// </summary>
	public override void setParam(AbstractPrefabParam prefabParam) {
		LostArchiveUIBGParam param = prefabParam as LostArchiveUIBGParam;
		if(param == null) { return; }

		this._widget.setAncher(param.leftAnchor, param.rightAnchor, param.bottomAnchor, param.topAnchor);
	}

	protected override void Start() {
		Sys.assert(this._widget != null, "widget is null.");
	}
}

/// <summary>
/// Anchor set for the background, filled in the inspector. Each field starts as null and is read
/// only through its getter.
/// </summary>
public class LostArchiveUIBGParam : AbstractPrefabParam {
	[SerializeField] private UIRect.AnchorPoint _leftAnchor = null;
	[SerializeField] private UIRect.AnchorPoint _rightAnchor = null;
	[SerializeField] private UIRect.AnchorPoint _bottomAnchor = null;
	[SerializeField] private UIRect.AnchorPoint _topAnchor = null;

	public LostArchiveUIBGParam() : base() {}

	public UIRect.AnchorPoint leftAnchor { get {
		return this._leftAnchor;
	} }

	public UIRect.AnchorPoint rightAnchor { get {
		return this._rightAnchor;
	} }

	public UIRect.AnchorPoint bottomAnchor { get {
		return this._bottomAnchor;
	} }

	public UIRect.AnchorPoint topAnchor { get {
		return this._topAnchor;
	} }
}
