/*
 * Base for screen icons that follow a scene object. It reports the camera controller's target
 * distance and a fixed distance range of 2000 to 6000 to the inherited icon logic.
 */
using UnityEngine;

public abstract class AbstractRankersUnionBaseUIIcon : AbstractIcon {
    private RankersUnionBaseCamera _cameraCrtl;
    protected override float targetDistance { get { return this._cameraCrtl.targetDistance; } }

    protected override int cameraDistanceMin { get { return 2000; } }
    protected override int cameraDistanceMax { get { return 6000; } }

    protected virtual void init(GameObject followObj, Transform parent, RankersUnionBaseCamera cameraCtrl) {
        this.transform.SetParentKeepingLocalWithoutLayer(parent);
        Sys.assert(cameraCtrl != null, "cameraCtrl is null.");
        // init parents the icon, then stores the controller before the inherited init runs, so
        // targetDistance has a controller to read.
        this._cameraCrtl = cameraCtrl;
        this.init(followObj.transform);
    }

    protected override void Update() {
        base.Update();
    }

    public abstract void updateDisp();
}
