/*
 * Keeps a far camera and a near camera in step, so targeting, animation and speed settings apply
 * to both. setCameraObj must receive both camera GameObjects first, and it adds an Animator and a
 * CameraTargetAim to each. Every operation goes through the private forEach, which does nothing
 * while the list is unset or cleared. destroy removes the added components, while clearCameras
 * only drops the references.
 */
using UnityEngine;
using System;

public class BattleCamera : IBattleController
{
    // ================================================================================
    // 定数/静的変数
    // ================================================================================

    private const int BASE_ANIM_LAYER = 0;


    /// <summary>
    /// Values index _cameraObjList.
    /// </summary>
    private enum CAMERA_TYPE
    {
        FAR,  //! 奥側カメラ
        NEAR, //! 手前側カメラ
    }

    // ================================================================================
    // プロパティ
    // ================================================================================

    private BattleScene _scene;

    private CameraObject[] _cameraObjList;

    public BattleScene scene { get { return _scene; } }
    /// <summary>
    /// Throws NullReferenceException if setCameraObj has not run or clearCameras ran last.
    /// </summary>
    public Camera farCamera { get { return _cameraObjList[(int)CAMERA_TYPE.FAR].camera; } }
    public Camera nearCamera { get { return _cameraObjList[(int)CAMERA_TYPE.NEAR].camera; } }

    // ================================================================================
    // 関数(IBattleController)
    // ================================================================================

    public void init(BattleScene scene)
    {
        _scene = scene;
    }

    public void update()
    {
    }

    public void destroy()
    {
        if(_cameraObjList == null) { return; }

        // Destroying components removes the Animator and aim script, but the camera GameObjects
        // remain.
        forEach(cameraObj =>
        {
            GameObject.Destroy(cameraObj.anim);
            GameObject.Destroy(cameraObj.targetAim);
        });
    }

    public virtual void onLoaded()
    {
    }


    // ================================================================================
    // 関数(カメラオブジェクト情報管理)
    // ================================================================================

    class CameraObject
    {
        private GameObject _obj;
        private Camera _camera;
        private Animator _anim;
        private CameraTargetAim _targetAim;

        public GameObject obj
        {
            get { return _obj; }
            set { _obj = value; }
        }

        public Camera camera
        {
            get { return _camera; }
            set { _camera = value; }
        }

        public Animator anim
        {
            get { return _anim; }
            set { _anim = value; }
        }

        public CameraTargetAim targetAim
        {
            get { return _targetAim; }
            set { _targetAim = value; }
        }
    }

    public void setCameraObj(GameObject farCameraObj, GameObject nearCameraObj)
    {
        _cameraObjList = new CameraObject[EnumExtension.Length<CAMERA_TYPE>()];
        for(var i = 0; i < _cameraObjList.Length; i++)
        {
            _cameraObjList[i] = new CameraObject();
        }

        _cameraObjList[(int)CAMERA_TYPE.FAR].obj = farCameraObj;
        _cameraObjList[(int)CAMERA_TYPE.NEAR].obj = nearCameraObj;

        forEach(cameraObj =>
        {
            var obj = cameraObj.obj;

            cameraObj.camera = obj.GetComponent<Camera>();
            // The animator and aim components are added, not looked up, and the Camera must
            // already be on the object.
            cameraObj.anim = obj.AddComponent<Animator>();
            cameraObj.targetAim = obj.AddComponent<CameraTargetAim>();
        });
    }

    public void clearCameras()
    {
        // Only drops the references; the added components stay unless destroy ran first.
        _cameraObjList = null;
    }


    // ================================================================================
    // 関数
    // ================================================================================

    public void setTarget(Transform target, Vector3 offset)
    {
        forEach(cameraObj =>
        {
            var targetAim = cameraObj.targetAim;
            targetAim.target = target;
            targetAim.offset = offset;
        });
    }

    public void startAnim(RuntimeAnimatorController actionAnim,
                          float startPoint = 0.0f,
                          float animSpeed = 1.0f)
    {
        var upVec = new Vector3(0, 1, 0);
        forEach(cameraObj =>
        {
            var obj = cameraObj.obj;
            var targetAim = cameraObj.targetAim;
            var anim = cameraObj.anim;
            // Each camera's local transform is reset before its animation starts, so the clip
            // drives from a known origin.
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            targetAim.upVec = upVec;
            anim.runtimeAnimatorController = actionAnim;
            anim.speed = animSpeed;
            // Replays the current state of layer 0 from normalized time startPoint, so 0.5 starts
            // halfway through.
            anim.Play(anim.GetCurrentAnimatorStateInfo(BASE_ANIM_LAYER).nameHash, BASE_ANIM_LAYER, startPoint);
        });
    }

    public void setSpeed(float speed)
    {
        forEach(cameraObj =>
        {
            var anim = cameraObj.anim;
            // Skips cameras whose animator has been destroyed.
            if(anim == null) { return; }

            anim.speed = speed;
        });
    }

    private void forEach(Action<CameraObject> proc)
    {
        if(proc == null) { return; }
        if(_cameraObjList == null) { return; }

        var length = _cameraObjList.Length;
        for(var i = 0; i < length; i++)
        {
            var cameraObj = _cameraObjList[i];
            if(cameraObj == null) { continue; }

            // Null entries are skipped, but a present entry must have its GameObject set.
            Sys.assert(cameraObj.obj != null, "camera obj is null. index = " + i);

            proc(cameraObj);
        }
    }
}
