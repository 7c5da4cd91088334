/*
 * Shows a name and a description taken from its param, after asserting that both labels are set.
 */
using UnityEngine;
using System.Collections;

public class CommonDialogMiniMessage : AbstractDialog<CommonDialogMiniMessageParam>
{
    [SerializeField]
    private UILabel _labelName;

    [SerializeField]
    private UILabel _labelDesc;

    protected override IEnumerator initDialog()
    {
        Sys.assert(_labelName != null, "labelNAme is null.");
        Sys.assert(_labelDesc != null, "labelDesc is null.");
        setLabel(_labelName, param.name);
        setLabel(_labelDesc, param.desc);
        yield break;
    }
}
