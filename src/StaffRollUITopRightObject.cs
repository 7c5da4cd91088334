/*
 * Top-right button of the staff roll UI. setParam keeps the param object only when it is a
 * StaffRollUITopRightObjectParam, and the button handler runs the shared close-button routine with
 * a check that calls moveToRankersUnionBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaffRollUITopRightObject : AbstractStaffRollUIObject
{
    // 変数の宣言
    StaffRollUITopRightObjectParam _param;

    // 関数の宣言
    // ボタン用の関数
    public void onClickMoveToRankersUnionBase()
    {
        // The lambda returns false, without calling moveToRankersUnionBase, when the param or its
        // ui is null, so a click before setParam has stored a param does nothing.
        UIInteractionUtils.clickCloseButtonProc(()=>{ return (_param != null && _param.ui != null && _param.ui.moveToRankersUnionBase()); });
    }
    // AbstractPrefabParam set
    public override void setParam(AbstractPrefabParam prefabParam)
    {
        StaffRollUITopRightObjectParam param = prefabParam as StaffRollUITopRightObjectParam;
        // A param of another type is ignored, and any param stored earlier stays in place.
        if (param == null)
        {
            return;
        }

        _param = param;
    }
}
