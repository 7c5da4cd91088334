/*
 * Three-button dialog that shows how long until a character can retry a dungeon. The label shows
 * the remaining time. The bar shows the elapsed share of the dungeon's disableRetryTime, measured
 * in minutes by this formula.
 */
using System;
using UnityEngine;
using System.Collections;

public class CommonDialogDungeonCharge : CommonDialogThreeButton
{
    [SerializeField]
    private UILabel _timeLabel;

    [SerializeField]
    private GameObject _timeBar;

    protected override IEnumerator initDialog()
    {
        StartCoroutine(base.initDialog());
        var dungeonChargeParam = this.param as CommonDialogDungeonChargeParam;
        Sys.assert(dungeonChargeParam != null, "dungeonChargeParam is null.");
        _timeLabel.text = UIFormat.formatRemainingTime(dungeonChargeParam.character.enableRetryTime);
        var remainingTime = dungeonChargeParam.character.enableRetryTime - SingletonBaseWithGameObject<TimeManager>.getInstance().now();
        uint disableRetryTime = dungeonChargeParam.characterDungeon.m.disableRetryTime;
        // A zero duration would divide by zero, so the bar is shown full.
        if (disableRetryTime == 0)
        {
            _timeBar.transform.SetLocalScaleX(1.0f);
        }
        else
        {
            // Rounds the remaining minutes up. With disableRetryTime 60 and 14.2 minutes left, it
            // computes 1 - 15/60 = 0.75. Clamp01 keeps the result in 0 to 1 when the time left is
            // negative or longer than the duration.
            _timeBar.transform.SetLocalScaleX(Mathf.Clamp01(1.0f - (float)Math.Ceiling(remainingTime.TotalMinutes) / (float)disableRetryTime));
        }
        yield break;
    }
}
