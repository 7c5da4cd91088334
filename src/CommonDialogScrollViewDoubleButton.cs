/*
 * Fills a two-button dialog that also holds a scroll view. It copies the title and both button
 * labels from the param, then hands the scroll view to the param's init delegate to fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonDialogScrollViewDoubleButton : CommonDialogDoubleButton {
	[SerializeField]
	UILabel _title;
	[SerializeField]
	UILabel _leftButtonLabel;
	[SerializeField]
	UILabel _rightButtonLabel;
	[SerializeField]
	SavingObjectScrollView _scrollView;

	protected override IEnumerator initDialog(){
		// The base coroutine is started, not awaited, so its steps may still be running when the
		// labels below are set.
		StartCoroutine(base.initDialog());
		Sys.assert(_title != null, "title is null.");
		Sys.assert(_leftButtonLabel != null, "labelButtonLeft is null.");
		Sys.assert(_rightButtonLabel != null, "labelButtonRight is null.");
		Sys.assert(_scrollView != null, "scrollView is null.");

		ICommonDialogScrollviewDoubleButtonParam param = this.param as ICommonDialogScrollviewDoubleButtonParam;
		// With a param of another type, the labels stay as they are and the scroll view is never
		// filled.
		if (param == null) { yield break; }
		_title.text = param.titleLabel;
		_leftButtonLabel.text = param.leftButton.label;
		_rightButtonLabel.text = param.rightButton.label;
		param.init(_scrollView);
	}
}
