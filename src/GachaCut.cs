/*
 * Plays a gacha cut: one box object animated with the cut data's box controller, plus an optional
 * camera animation. The base class's play calls playInternal, which builds the cut param from the
 * scene's box and camera controllers, starts the box and then starts the camera. Speed changes
 * reach the camera through setSpeedInternal. Because the box counts toward the end, the cut ends
 * when the box animation reaches the end point or is forced to end.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GachaCut : AbstractCut
{
    private GachaCut.CutParam _cutParam = null;
    private GachaCutData _cutData = null;
    private IGachaScene _scene = null;
    //------------------------------------------------------------.
    protected override AbstractCutParam cutParam { get { return _cutParam; } }

    public class CutParam : AbstractCutParam
    {
        private GachaCamera _camera = null;
        private ObjParam _boxParam = null;
		//------------------------------------------------------------.
		// プロパティ
		//------------------------------------------------------------.
		public GachaCamera camera { get { return _camera; } }
        public ObjParam boxParam { get { return _boxParam; } }
		//------------------------------------------------------------.
		// 外部公開関数
		//------------------------------------------------------------.
		public CutParam(GachaCamera camera, ObjParam boxParam, Action encCallback) : base(encCallback)
		{ _camera = camera; _boxParam = boxParam; }
		//------------------------------------------------------------.
		// 内部使用関数
		//------------------------------------------------------------.
		protected override void forEachInternal( ForEachObjParamCB cb )
		{
			// The box is the only object passed to the callback, so the callback's result has
			// nothing further to stop.
			cb( _boxParam );
		}
    }

    //------------------------------------------------------------.
    // 外部公開関数
    //------------------------------------------------------------.
    public GachaCut(IGachaScene scene, GachaCutData cutData)
    {
        _scene = scene;
        _cutData = cutData;
    }
	public override void prePlayCutProc()
	{
		// Clears the scene's effects and points the camera controller at the scene's camera target
		// before play.
		_scene.removeEffects();
		_scene.cameraCtrl.setTarget( _scene.cameraTarget );
	}

	//------------------------------------------------------------.
	protected override List<IHandle> createCustomCutInternal(System.Action<AbstractCut> onCreated, ICustomCutParam customCutParam)
	{
		// Nothing is created here: no handles are returned and onCreated is not called.
		return null;
	}

    //------------------------------------------------------------.
    // 内部使用関数
    //------------------------------------------------------------.
    protected override void playInternal(int baseLayer,
        float startPoint, float speed, Action onEnd)
    {
        var param = createCutParam(onEnd);
        if (param == null) return;
        _cutParam = param;
        start(_cutParam.boxParam, baseLayer, _cutData.boxAnim, startPoint, speed);

        // The camera animation is optional; with no camera controller in the data or no camera in
        // the scene, only the box plays.
        if (_cutData.cameraAnim == null) return;
        var camera = _cutParam.camera;
        if (camera == null) return;

        camera.startAnim(_cutData.cameraAnim, startPoint, speed);
    }
    //------------------------------------------------------------.
    protected override void setSpeedInternal(float spead)
    {
        // Only the camera needs extra handling here, because the base class already sets the box's
        // animator speed.
        if (_cutParam.camera == null) return;
        _cutParam.camera.setSpeed(spead);
    }

    protected override PlayCutTask getPlayCutTask(AbstractCut cut, GameSceneRoot scene, System.Action<PlayCutTask> playInit = null, System.Action init = null, System.Action end = null)
    {
        var c = cut as GachaCut;
        if (c == null) {
            return null;
        }

        var s = scene as IGachaScene;
        if (s == null) {
            return null;
        }

        // Declared before assignment because a lambda can't read a local inside that local's own
        // initializer; playInit then receives the created task.
        PlayCutTask task = null;
        task = new PlayCutTask(c,() => { if (playInit != null) playInit(task); }, init, end);
        return task;
    }

    //------------------------------------------------------------.
    private CutParam createCutParam(Action onEndCutProc)
    {
        // The box has no delay and endCondition true, so it starts at once and decides when the
        // cut ends.
        return new CutParam(_scene.cameraCtrl, createObjParam(_scene.boxCtrl), onEndCutProc);
    }

    private ObjParam createObjParam(IGachaObjectController ctrl)
    {
        return new ObjParam(0f, true, ctrl.obj, ctrl.anim, ctrl.bodyReceiver);
    }
}
