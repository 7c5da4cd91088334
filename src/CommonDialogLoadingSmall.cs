/*
 * Progress dialog showing current and max counts, a whole percentage and a scaled bar. It
 * refreshes from its param in initDialog and again every frame in Update. Missing labels or a
 * missing bar are skipped.
 */
using UnityEngine;
using System.Collections;

public class CommonDialogLoadingSmall : AbstractDialog<CommonDialogLoadingSmallParam>
{
    [SerializeField]
    UILabel _cur;

    [SerializeField]
    UILabel _max;

    [SerializeField]
    UILabel _per;

    [SerializeField]
    Transform _bar;

    void Update()
    {
        if(this.param == null)
        {
            return;
        }
        updateDisp();
    }

    #region Dialog
    protected override IEnumerator initDialog()
    {
        updateDisp();
        yield break;
    }
    #endregion

    #region Updaters
    void updateDisp()
    {
        var progress = param.progress;
        setLabel(_cur, param.cur);
        setLabel(_max, param.max);
        // Floors the percentage, so a progress of 0.456 shows 45. Because progress is clamped, the
        // value stays within 0 to 100.
        setLabel(_per, (uint)Mathf.Floor(progress * 100));
        setBar(_bar, progress);
    }

    void setLabel(UILabel label, uint num)
    {
        if (label == null)
        {
            return;
        }
        label.text = num.ToString();
    }

    void setBar(Transform bar, float scale)
    {
        if (bar == null)
        {
            return;
        }
        bar.SetLocalScaleX(scale);
    }
    #endregion
}
