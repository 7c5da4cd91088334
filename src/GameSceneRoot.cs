/*
 * Holds the shared start, stop and frame logic for game scenes. On start, a coroutine waits frame
 * by frame until every active child UI root and prefab loader reports loaded. It then re-anchors
 * UI panels under the serialized sleep objects and passes the scene parameter to
 * onSceneStartAfterUiLoaded. That call stores the parameter and runs onSceneStartProcess, which
 * points the CameraManager at this transform and the subclass's listen layer, applies the
 * serialized camera settings and sets UICamera's touch finger count. Update keeps retrying panel
 * anchoring until every panel has an anchor camera, and runs tutorialAction each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class GameSceneRoot : AbstractSceneRoot
{
    /*===========================================================================*/
    /* public definition prop/func                                               */
    /*===========================================================================*/
    // カメラのパラメータ
    [Serializable]
    public struct CameraParam
    {
        /// <summary>
        /// Selects which CameraManager camera setCameraParams writes the remaining four values
        /// onto.
        /// </summary>
        public CameraManager.LAYER layer;
        public float fieldOfView;
        public float clippingPlanesNear;
        public float clippingPlanesFar;
        public float depth;
    }

    /*---

    public const

    ----*/
    // 問い合わせ・お知らせ画面を開いたとき等に、問い合わせ画面の閉じるボタンが押せるようになるまでの指の本数
    // 現在は１本。
    public const uint PERMISSION_TOUCH_FINGER_COUNT = 1;

    /*---

    public abstract - (CameraManager.LAYER listenLayer)

    ----*/
    public abstract CameraManager.LAYER listenLayer { get; }

    /*---

    public virtual - (uint permissionButtonTouchFingerCount)

    ----*/
    public virtual uint permissionButtonTouchFingerCount { get { return PERMISSION_TOUCH_FINGER_COUNT; } }

    /*---

    public - (Action tutorialAction)

    ----*/
    public Action tutorialAction { get { return _tutorialAction; } set { _tutorialAction = value; } }

    /*===========================================================================*/
    /* public prop/func                                                          */
    /*===========================================================================*/
    /*---

    public sealed override - (void onSceneStart (AbstractSceneParam param))

    ----*/
    public sealed override void onSceneStart(AbstractSceneParam param)
    {
        // Sealed, so every subclass start goes through the load wait; subclasses hook in by
        // overriding onSceneStartAfterUiLoaded instead. The coroutine runs on this component, so
        // if the object is deactivated or destroyed before loading ends, the callback never fires.
        StartCoroutine(syncLoadedUiResources(onSceneStartAfterUiLoaded, param));
    }

    /*---

    public virtual - (void onSceneStartAfterUiLoaded (AbstractSceneParam param))

    ----*/
    public virtual void onSceneStartAfterUiLoaded(AbstractSceneParam param)
    {
        // Stored before the start process so that receivedSceneParam and checkMasterMedal can see
        // it from here on, including in subclass overrides that call this base first.
        _receivedSceneParam = param;
        onSceneStartProcess();
    }

    /*---

    public override - (void onSceneEnd ())

    ----*/
    public override void onSceneEnd()
    {
        CameraManager cm = CameraManager.getInstance();
        // Undoes the listener setup that onSceneStartProcess made through cm.adjust.
        cm.resetListener();
    }

    /*---

    public override - (void onScenePush ())

    ----*/
    public override void onScenePush()
    {
        CameraManager cm = CameraManager.getInstance();
        // When another scene is pushed over this one, this scene's cameras are removed; onScenePop
        // rebuilds the camera state.
        cm.destroySceneCameras();
    }

    /*---

    public override - (void onScenePop ())

    ----*/
    public override void onScenePop()
    {
        // Returning to this scene repeats only the camera and touch setup: there is no second load
        // wait, and _receivedSceneParam keeps the value from the first start.
        onSceneStartProcess();
    }

    /*===========================================================================*/
    /* protected prop/func                                                       */
    /*===========================================================================*/
    /*---

    private - (void Awake ())

    ----*/
    void Awake()
    {

    }

    /*---

    protected virtual - (void Start ())

    ----*/
    protected virtual void Start()
    {

    }

    /*---

    protected virtual - (void Update ())

    ----*/
    protected virtual void Update()
    {
        // Panel anchoring can fail while anchor cameras are not ready yet, so it is retried here
        // each frame until it succeeds.
        if (!_isInitSceneRoot)
        {
            if (_panels == null)
            {
                // Panels are gathered only after loading; with no sleep objects there is nothing
                // to anchor, so init counts as done at once.
                _isInitSceneRoot = _sleepObjects == null;
            }
            else
            {
                // Counts only panels that were unanchored at the start of this pass and got an
                // anchor camera from ResetAnchors; skipped panels add nothing. For example, two
                // unanchored panels that both anchor give 2 == 2 and end the retries, and an empty
                // list gives 0 == 0 at once.
                int count = 0;
                foreach (var panel in _panels)
                {
                    if (panel.anchorCamera != null)
                    {
                        continue;
                    }
                    panel.ResetAnchors();
                    if (panel.anchorCamera != null)
                    {
                        ++count;
                    }
                }
                if (count == _panels.Count)
                {
                    _isInitSceneRoot = true;
                }
            }
        }

        // チュートリアル用Action 
        if(_tutorialAction != null)
        {
            // Runs every frame for as long as an action is set; assigning null stops it.
            _tutorialAction();
        }
    }

    /*---

    protected - (void onSceneStartProcess ())

    ----*/
    protected void onSceneStartProcess()
    {
        CameraManager cm = CameraManager.getInstance();
        // Hands the listen layer chosen by the subclass to the camera manager, together with this
        // scene's transform.
        cm.adjust(transform, listenLayer);

        setCameraParams();

        // This is a static UICamera setting, so whichever scene last started or was popped decides
        // it.
        UICamera.permissionButtonTouchFingerCount = permissionButtonTouchFingerCount;
    }

    /*---

    protected - (IEnumerator syncLoadedUiResources (Action<AbstractSceneParam> cb, AbstractSceneParam param))

    ----*/
    protected IEnumerator syncLoadedUiResources(Action<AbstractSceneParam> cb, AbstractSceneParam param)
    {
        // GetComponentsInChildren without arguments returns only components on active objects, so
        // inactive UI roots are not waited on.
        AbstractUIRoot[] aps = this.gameObject.GetComponentsInChildren<AbstractUIRoot>();
        // In these loops the flag means "still waiting": true keeps the loop polling.
        bool isLoaded = true;
        if (aps != null && aps.Length > 0)
        {
            while (isLoaded) {
                isLoaded = false;
                foreach (AbstractUIRoot ui in aps)
                {
                    if (ui != null)
                    {
                        // A UI root counts as ready only when both its resource flag and its own
                        // loaded flag are set. Entries that became null are skipped so that they
                        // cannot block the wait.
                        if (!ui.isLoadedUiResources || !ui.isLoaded)
                        {
                            isLoaded = true;
                            break;
                        }
                    }
                }
                // The yield runs on every pass, so each non-empty group costs at least one frame,
                // even if it was ready at the first check.
                yield return 1;
            }
        }
        
        // Runs only after all UI roots are ready; prefab loaders are checked on isLoaded alone.
        PrefabLoader[] pls = this.gameObject.GetComponentsInChildren<PrefabLoader>();
        if (pls != null && pls.Length > 0)
        {
            isLoaded = true;
            while (isLoaded) {
                isLoaded = false;
                foreach (PrefabLoader ui in pls)
                {
                    if (ui != null && !ui.isLoaded)
                    {
                        isLoaded = true;
                        break;
                    }
                }
                yield return 1;
            }
        }

        if (_sleepObjects != null)
        {
            // With no sleep objects, _panels stays null, and Update treats that as init already
            // done.
            _panels = new List<UIPanel>();
            foreach (GameObject so in _sleepObjects)
            {
                _panels.AddRange(so.GetComponentsInChildren<UIPanel>());
            }

            if (_panels != null && _panels.Count > 0)
            {
                foreach (UIPanel panel in _panels)
                {
                    if (panel.anchorCamera != null)
                    {
                        continue;
                    }
                    // Panels that already have an anchor camera are left as they are; any panel
                    // still unanchored after this call is retried in Update.
                    panel.ResetAnchors();
                }
            }
        }
        if (cb != null)
        {
            // Called only after both waits and the panel pass, so the callback sees fully loaded
            // UI.
            cb(param);
        }
    }

    /*===========================================================================*/
    /* private prop/func                                                         */
    /*===========================================================================*/
    /*---

    private - (void setCameraParams ())

    ----*/
    private void setCameraParams()
    {
        // With no entries, the cameras keep whatever settings CameraManager gave them.
        if (_cameraParams == null || _cameraParams.Length <= 0)
        {
            return;
        }

        CameraManager cm = CameraManager.getInstance();

        foreach (var c in _cameraParams)
        {
            // If two entries share a layer, the later one overwrites the earlier one, since each
            // entry is written in array order.
            var camera = cm.getCamera(c.layer);
            camera.fieldOfView = c.fieldOfView;
            camera.nearClipPlane = c.clippingPlanesNear;
            camera.farClipPlane = c.clippingPlanesFar;
            camera.depth = c.depth;
        }
    }

    /*---

    protected - (bool checkMasterMedal (TaskSystem.Tasks tasks, Player player))

    ----*/
    protected bool checkMasterMedal(TaskSystem.Tasks tasks, Player player)
    {
        // Returns false when no parameter has arrived yet, for example before the load wait ends.
        if (_receivedSceneParam == null)
        {
            return false;
        }

        // Only parameters of type CheckMasterMedal carry the check; any other parameter type gives
        // false.
        CheckMasterMedal cmmp = _receivedSceneParam as CheckMasterMedal;
        if (cmmp == null)
        {
            return false;
        }

        return cmmp.exec(tasks, player);
    }

    /*===========================================================================*/
    /* serialized field                                                          */
    /*===========================================================================*/
    [SerializeField]
    GameObject[] _sleepObjects = null;

    /// <summary>
    /// Applied on every start and pop by setCameraParams.
    /// </summary>
    [SerializeField]
    CameraParam[] _cameraParams = null;

    /*===========================================================================*/
    /* private / protected field                                                 */
    /*===========================================================================*/
    /*---

    private List panels

    ----*/
    List<UIPanel> _panels = null;

    /*---

    private bool isInitSceneRoot

    ----*/
    bool _isInitSceneRoot = false;

    /*---

    private Action tutorialAction

    ----*/
    Action _tutorialAction = null;
    
    /*---

    protected AbstractSceneParam receivedSceneParam

    ----*/
    protected AbstractSceneParam receivedSceneParam { get { return _receivedSceneParam; } }
    /// <summary>
    /// Set only in onSceneStartAfterUiLoaded; read through receivedSceneParam and checkMasterMedal.
    /// </summary>
    private AbstractSceneParam _receivedSceneParam = null;
}
