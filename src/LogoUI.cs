/*
 * Logo scene UI root that collects each created LogoUILogo prefab and turns them into tasks.
 * addLogoTasks hides every logo, then adds one task per logo, in creation order. Each task shows
 * its logo, starts playback, continues while the logo is playing and hides it again at the end.
 * The button-state overrides are empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LogoUI : AbstractUIRoot
{
    public override AbstractMasterUIButtonStateBase.TYPE uiType
    {
        get
        {
            return AbstractMasterUIButtonStateBase.TYPE.LOGO;
        }
    }

    public override bool isLoaded
    {
        get
        {
            return base.isLoaded;
        }
    }

    public override void init()
    {
        base.init();
    }

    public void addLogoTasks(TaskSystem.Tasks dst) {
        _logos.ForEach((LogoUILogo logo) => {
            logo.gameObject.SetActive(false);
            dst.Add(new Task(() => {
                logo.gameObject.SetActive(true);
                logo.playStart();
            }, () => {
                var result = (logo.isPlaying) ? TaskSystem.RESULT.CONTINUE : TaskSystem.RESULT.END;
                return result;
            }, () => {
                logo.gameObject.SetActive(false);
            }));
        });
    }

    public override void setButtonState(AbstractMasterUIButtonStateBase data)
    {

    }

    public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
    {

    }

    public override void onCreatedPrefab(AbstractPrefab obj) {
        base.onCreatedPrefab(obj);
        // Prefabs of other types cast to null here and are not collected.
        initUiObj(obj as LogoUILogo);
    }
    protected virtual IHandle createConnectingSmall(Action<CommonConnectingDisplay> onCreated) {
        return null;
    }


    private List<LogoUILogo> _logos = new List<LogoUILogo>();

    private void initUiObj(LogoUILogo logo) {
        if(logo == null) {
            return;
        }
        _logos.Add(logo);
    }
}
