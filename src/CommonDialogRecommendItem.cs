/*
 * Shows one recommended order as a label row in a scroll view; a click hands the close delegate
 * and the order's exec to the shared icon-button handler.
 */
using UnityEngine;

public class CommonDialogRecommendItem : MonoBehaviour {
	[SerializeField]
	UILabel _label;
	[SerializeField]
	UIDragScrollView _dragScrollView;
	ICommonDialogRecommendOrder _order = null;
	System.Func<bool> _close = null;

	/// <summary>
	/// Must run before onClick, because onClick calls _order.exec() without a null check. It binds
	/// drag scrolling to the given scroll view, reparents the row and resets its scale to one.
	/// </summary>
	public void init(ICommonDialogRecommendOrder order, System.Func<bool> close, UIScrollView scrollView, Transform parent) {
		_order = order;
		_label.text = order.label;
		_close = close;
		_dragScrollView.scrollView = scrollView;
		transform.parent = parent;
		transform.localScale = Vector3.one;
	}

	public void onClick() {
		// The first delegate returns false when no close delegate was given; otherwise it returns
		// the close delegate's result.
		UIInteractionUtils.clickIconButtonProc(
			() => _close != null && _close(),
			() => { _order.exec(); }
		);
	}

	// Use this for initialization
	void Start () {
		Sys.assert(_label != null, "label is null.");
		Sys.assert(_dragScrollView != null, "dragScrollView is null.");
	}
}
