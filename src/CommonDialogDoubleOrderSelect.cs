/*
 * Order-select dialog with two category lists, each built from its own param with its own title
 * and scroll view. Closing runs both params' controllers after the base close.
 */
using System.Collections;
using UnityEngine;

public class CommonDialogDoubleOrderSelect : AbstractCommonDialogOrderSelect<CommonDialogDoubleOrderSelectParam>
{
    [SerializeField]
    protected UILabel _firstTitle;

    [SerializeField]
    protected SavingObjectScrollView _firstScrollView;

    [SerializeField]
    protected UILabel _secondTitle;

    [SerializeField]
    protected SavingObjectScrollView _secondScrollView;

    public override void onClickClose()
    {
        // The closed check keeps a second tap from running the controllers twice.
        if (this.closed)
        {
            return;
        }
        base.onClickClose();
        base.param.firstParam.controller.exec();
        base.param.secondParam.controller.exec();
    }

    #region Dialog
    protected override IEnumerator initDialog()
    {
        StartCoroutine(base.initDialog());

        Sys.assert(_firstTitle != null, "firstTitle is null.");
        Sys.assert(_firstScrollView != null, "firstScrollView is null.");
        Sys.assert(_secondTitle != null, "secondTitle is null.");
        Sys.assert(_secondScrollView != null, "secondScrollView is null.");

        createCategoryList(_firstTitle, _firstScrollView, param.firstParam, 8, 2, true);
        createCategoryList(_secondTitle, _secondScrollView, param.secondParam, 7, 1, true);

        yield break;
    }
    #endregion
}
