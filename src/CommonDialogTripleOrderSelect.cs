/*
 * Shows three category lists of selectable orders, each with its own title and scroll view.
 * Closing first runs the base close handling, then executes the three controllers in order: first,
 * second, third.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// CommonDialogユースケースのひとつ
public class CommonDialogTripleOrderSelect : AbstractCommonDialogOrderSelect<CommonDialogTripleOrderSelectParam> {
	[SerializeField]
	protected UILabel _firstTitle;
	[SerializeField]
	protected SavingObjectScrollView _firstScrollView;
	[SerializeField]
	protected UILabel _secondTitle;
	[SerializeField]
	protected SavingObjectScrollView _secondScrollView;
	[SerializeField]
	UILabel _thirdTitle;
	[SerializeField]
	SavingObjectScrollView _thirdScrollView;

	public override void onClickClose() {
		// Without this guard, a second click on an already closed dialog would run every
		// controller again.
		if (closed) { return; }
		base.onClickClose();
		param.firstParam.controller.exec();
		param.secondParam.controller.exec();
		param.thirdParam.controller.exec();
	}

	protected override IEnumerator initDialog() {
		StartCoroutine(base.initDialog());
		Sys.assert(_firstTitle != null, "firstTitle is null.");
		Sys.assert(_firstScrollView != null, "firstScrollView is null.");
		Sys.assert(_secondTitle != null, "secondTitle is null.");
		Sys.assert(_secondScrollView != null, "secondScrollView is null.");
		Sys.assert(_thirdTitle != null, "thirdTitle is null.");
		Sys.assert(_thirdScrollView != null, "thirdScrollView is null.");

		// The layout is fixed rather than taken from the param: the first two lists get 7 items,
		// one per row, and the third gets 8 items, two per row.
		createCategoryList(_firstTitle, _firstScrollView, param.firstParam, 7, 1, false);
		createCategoryList(_secondTitle, _secondScrollView, param.secondParam, 7, 1, false);
		createCategoryList(_thirdTitle, _thirdScrollView, param.thirdParam, 8, 2, false);

		yield break;
	}

}
