/*
 * Shows one category list of selectable orders. Closing runs the controller's exec unless the list
 * is marked isCloseSelected. With isExecOnClose set, an exec callback installed on the controller
 * closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// CommonDialogユースケースのひとつ
public class CommonDialogSingleOrderSelect : AbstractCommonDialogOrderSelect<CommonDialogSingleOrderSelectParam> {
	[SerializeField]
	protected UILabel _firstTitle;
	[SerializeField]
	protected SavingObjectScrollView _firstScrollView;

	public override void onClickClose() {
		UIInteractionUtils.clickCloseButtonProc(
			() => {
				return close(() => {
					// When isCloseSelected is set, closing does not run the controller.
					if (!param.param.isCloseSelected) {
						param.param.controller.exec();
					}
				});
			}
		);
	}

	protected override IEnumerator initDialog() {
		StartCoroutine(base.initDialog());
		Sys.assert(_firstTitle != null, "firstTitle is null.");
		Sys.assert(_firstScrollView != null, "firstScrollView is null.");

		// ワイド表示時の表示項目数
		uint wideViewObjCount = param.param.wideViewObjCount == 0 ? 9 : param.param.wideViewObjCount;
		// ワイド表示時に横にいくつ並ぶか
		uint wideObjHorizonalCount = param.param.wideObjHorizonalCount == 0 ? 3 : param.param.wideObjHorizonalCount;
		// A zero count in the param means unset and falls back to 9 items with 3 per row.
		createCategoryList(_firstTitle, _firstScrollView, param.param, wideViewObjCount, wideObjHorizonalCount, true);

		if (param.param.isExecOnClose) {
			param.param.controller.execCallBack = () => {
				// If close fails, the callback stays installed, so a later exec can try again.
				if (!close()) { return; }
				param.param.controller.execCallBack = null;
			};
		}
		yield break;
	}
}
