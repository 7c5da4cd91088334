/*
 * Serialized center-panel settings: the FirstLoadUI that receives tap events, and four anchor
 * points. FirstLoadUICenterObject.setParam applies the anchors to every widget it anchors. All
 * values are exposed as read-only getters.
 */
using UnityEngine;

public class FirstLoadUICenterObjectParam : AbstractPrefabParam {
	[SerializeField]
	private FirstLoadUI _ui = null;
	[SerializeField]
	private UIRect.AnchorPoint _leftAnchor = null;
	[SerializeField]
	private UIRect.AnchorPoint _rightAnchor = null;
	[SerializeField]
	private UIRect.AnchorPoint _bottomAnchor = null;
	[SerializeField]
	private UIRect.AnchorPoint _topAnchor = null;

	public FirstLoadUI ui {
		get { return _ui; }
	}
	public UIRect.AnchorPoint leftAnchor {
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
}
