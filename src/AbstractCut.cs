/*
 * Drives a staged animation cut over a set of objects that a subclass supplies through its cut
 * param. play records the end point and flags, and the subclass's playInternal starts each object
 * through start. Each update then starts objects whose delay has passed and can feed elapsed time
 * to their animators. It calls the end callback once isEnd finds every counted object finished.
 * pause, resume and changeSpeed all route speed through setSpeed, which updates the playing
 * animators and the subclass. addPlayCustomCutTask queues the asynchronous creation of a cut
 * followed by its play task.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 演出用クラス
/// </summary>
public abstract partial class AbstractCut
{
    public const int BASE_ANIM_LAYER = 0;
    public const float DEFAULT_SPEED = 1.0f;
    //------------------------------------------------------------.
    // プロパティ
    //------------------------------------------------------------.
    protected abstract AbstractCutParam cutParam { get; }
    public float currentSpeed { get { return _playSpeed; } }
    //------------------------------------------------------------.
    // メンバ変数
    //------------------------------------------------------------.
    private int _baseLayer = 0;
    private bool _isPause = false;
    /// <summary>
    /// Time at which play was called; delayResolution measures each object's delay from it.
    /// </summary>
    private float _playStartTime = 0;
    /// <summary>
    /// Speed last applied to the animators, 0 while paused; an object whose delay ends later starts
    /// at this speed.
    /// </summary>
    private float _currentSpeed = DEFAULT_SPEED;
    /// <summary>
    /// Speed chosen by changeSpeed, kept apart from _currentSpeed so resume can restore it after
    /// pause sets 0.
    /// </summary>
    private float _playSpeed = DEFAULT_SPEED;
    private bool _enableTimeCount = false;	// 時間を経過させるか否か
    /// <summary>
    /// When set, start hooks each object's receiver so a ForceEnd event can end that object early.
    /// </summary>
    private bool _enableForceEndPoint = false;
    /// <summary>
    /// Normalized animator time at which an object counts as finished.
    /// </summary>
    private float _endPoint = 1.0f;
    
	//------------------------------------------------------------.
	// typedef
	//------------------------------------------------------------.
    public abstract class AbstractCutParam
    {
        private System.Action _endCallback = null;
        //------------------------------------------------------------.
        // プロパティ
        //------------------------------------------------------------.
        public System.Action endCallback { get { return _endCallback; } }
        //------------------------------------------------------------.
        // typedef
        //------------------------------------------------------------.
        public delegate bool ForEachObjParamCB(ObjParam param);
        //------------------------------------------------------------.
        // 外部公開関数
        //------------------------------------------------------------.
        public AbstractCutParam(System.Action endCallback) {
            _endCallback = endCallback;
        }
        //------------------------------------------------------------.
        public void forEach(ForEachObjParamCB cb) {
            if (cb == null) return;
            // Null entries are skipped by answering true, so the callback sees only real objects;
            // its bool is handed back to forEachInternal, which decides whether to continue.
            forEachInternal((ObjParam param) => {
                if (param == null) return true;
                return cb(param);
            });
        }
        //------------------------------------------------------------.
        // 内部使用関数
        //------------------------------------------------------------.
        protected abstract void forEachInternal(ForEachObjParamCB cb);
    }

    /// <summary>
    /// Per-object play state: its delay, whether it counts toward the cut's end, and its animator;
    /// it starts out not playing.
    /// </summary>
    public class ObjParam
    {
        //------------------------------------------------------------.
        // メンバ変数
        //------------------------------------------------------------.
        private float _startTime = 0;
        private float _delayTime = 0;
        private bool _isPlaying = false;
        private bool _endCondition = true;
        private bool _endFlg = false;
        private GameObject _obj = null;
        private Animator _anim = null;
        private AnimEventReceiver _bodyReceiver = null;
        //------------------------------------------------------------.
        // プロパティ
        //------------------------------------------------------------.
        public float startTime { get { return _startTime; } }
        public float delayTime { get { return _delayTime; } }
        public bool isPlaying { get { return _isPlaying; } }
        public bool endCondition { get { return _endCondition; } }
        /// <summary>
        /// True only with an animator and an object that is active itself; speed, delay, time and
        /// end handling all skip objects for which this is false.
        /// </summary>
        public bool isEnable { get { return anim != null && obj != null && obj.activeSelf; } }
        public GameObject obj { get { return _obj; } }
        public Animator anim { get { return _anim; } }
        public AnimEventReceiver bodyReceiver { get { return _bodyReceiver; } }
        //------------------------------------------------------------.
        // 外部公開関数
        //------------------------------------------------------------.
        public ObjParam(float delayTime, bool endCondition, GameObject obj, Animator anim, AnimEventReceiver bodyReceiver) {
            _delayTime = delayTime;
            _endCondition = endCondition;
            _obj = obj;
            _anim = anim;
            _bodyReceiver = bodyReceiver;
        }
        //------------------------------------------------------------.
        public void playStart() {
            _isPlaying = true;
        }
        //------------------------------------------------------------.
        public void setStartTime(float startTime) {
            _startTime = startTime;
        }
        //------------------------------------------------------------.
        public void assignForceEndCB() {
            if (_bodyReceiver == null) {
                return;
            }

            // Registers forceEnd under the event name ForceEnd, so the animation can end this
            // object before endPoint.
            _bodyReceiver.addCB("ForceEnd", forceEnd);
        }
        //------------------------------------------------------------.
        public bool isEnd(int baseLayer, float endPoint) {
            // Finished once the base layer's normalized time reaches endPoint or forceEnd has run.
            // Example: with endPoint 1.0, normalizedTime 0.8 gives false unless forced, and 1.0 or
            // more gives true.
            if (_anim.GetCurrentAnimatorStateInfo(baseLayer).normalizedTime < endPoint && ! _endFlg) {
                return false;
            }
            return true;
        }
        //------------------------------------------------------------.
        public void forceEnd() {
            _endFlg = true;
        }
    }
    //------------------------------------------------------------.
    // 外部公開関数
    //------------------------------------------------------------.
    public void addPlayCustomCutTask(TaskQueue taskQ, GameSceneRoot scene, System.Action<PlayCutTask> playInit = null, System.Action init = null, System.Action end = null, ICustomCutParam customCutParam = null) {
        // isEnd and handles are captured by the task's delegates: the creation callback sets
        // isEnd, the second delegate polls it, and the third unloads each handle that
        // createCustomCut returned.
        bool isEnd = false;
        TaskQueue execTaskQ = new TaskQueue(null, null);
        List<IHandle> handles = null;
        Task create = new Task(()=> {
            // When creation completes, the new cut's play task is appended to the same nested
            // queue, behind the create task.
            handles = this.createCustomCut((cut) => {
                var playCutTask = this.getPlayCutTask(cut, scene, playInit, init, end);
                execTaskQ.add(playCutTask);
                isEnd = true;
            }, customCutParam);
        }, ()=> {
            return isEnd ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.IN_PROGRESS;
        }, ()=> {
            var r = SingletonBaseWithGameObject<ResourceManager>.getInstance();
            foreach(var handle in handles) {
                r.unload(handle);
            }
        });
        execTaskQ.add(create);
        // The nested queue enters taskQ as one entry, so creation and play stay together.
        taskQ.add(execTaskQ);
    }
    //------------------------------------------------------------.
    public List<IHandle> createCustomCut(System.Action<AbstractCut> onCreated, ICustomCutParam customCutParam) {
        return createCustomCutInternal(onCreated, customCutParam);
    }
    //------------------------------------------------------------.
    public void play(
        int baseLayer,
        float startPoint  = 0.0f,
        float endPoint    = 1.0f,
        bool enableTimeCount    = false,
        bool enableForceEndPoint = false,
        System.Action onEnd = null)
    {
        // Clears any pause and records the settings that update, isEnd and start read later.
        _isPause  = false;
        _baseLayer  = baseLayer;
        // Every object's delay counts from this moment.
        _playStartTime = Time.time;
        _enableTimeCount = enableTimeCount;
        _enableForceEndPoint = enableForceEndPoint;
        _endPoint = endPoint;
        
        playInternal(baseLayer, startPoint, DEFAULT_SPEED, onEnd);
        // Must follow playInternal, because setSpeed does nothing while cutParam is null and
        // GachaCut builds its cutParam inside playInternal.
        setSpeed(DEFAULT_SPEED);
    }
    //------------------------------------------------------------.
    public void update() {
        // Delays are resolved first, so an object whose delay ends this frame is already playing
        // for timeCount and the end check.
        delayResolution();
        // インスタンスによって再生オブジェクトが違う
        if (_enableTimeCount) {
            timeCount();
        }
        if (isEnd()) {
            if (cutParam.endCallback != null) {
                cutParam.endCallback();
            }
        }
    }
    //------------------------------------------------------------.
    public void pause() {
        _isPause = true;
        // setSpeed also stores 0 as _currentSpeed, so objects whose delay ends during a pause
        // start frozen.
        setSpeed(0);
    }
    //------------------------------------------------------------.
    public void resume() {
        // Acts only after pause, restoring _playSpeed, which is DEFAULT_SPEED until changeSpeed
        // sets another value.
        if (!_isPause) return;
        _isPause = false;
        setSpeed(_playSpeed);
    }
    //------------------------------------------------------------.
    public void forceEnd() {
        // Flags each object passed by forEach as ended, so the next end check treats it as
        // finished whatever its animator time.
        cutParam.forEach((param) => {
            param.forceEnd();
            return true;
        });
    }
    //------------------------------------------------------------.
    public void changeSpeed(float speed) {
        if (cutParam == null) return;
        
        // Stored as _playSpeed so a later resume brings back this speed rather than DEFAULT_SPEED.
        _playSpeed = speed;
        setSpeed(speed);
    }
    //------------------------------------------------------------.
    public bool isEnd() {
        Sys.assert(cutParam != null, "cut param is null.");
        // Starts true and is cleared by the first object still running; objects with endCondition
        // false or not enabled are ignored, so a cut with no qualifying object counts as ended.
        bool isEnd = true;
        cutParam.forEach((param) => {
            if (!param.endCondition) return true; // 常に終了しないオブジェクトは除く
            if (!param.isEnable) return true;     // 非表示じゃないとダメ
            if (param.isEnd(_baseLayer, _endPoint)) return true;
            isEnd = false;
            // False reports an unfinished object; whether iteration stops early is up to
            // forEachInternal.
            return false;
        });
        return isEnd;
    }
    //------------------------------------------------------------.
    public virtual float getSceneCutSpeed() {
        return DEFAULT_SPEED;
    }
    //------------------------------------------------------------.
    public virtual bool isCalcCutSpeed() {
        return false;
    }

    //------------------------------------------------------------.
    // 内部使用関数
    //------------------------------------------------------------.
    private void timeCount() {
        if (cutParam == null) return;

        float time = Time.time;
        cutParam.forEach((param) => {
            if (!param.isEnable) return true;
            // Second is the time since the object's start time, which start shifted back by a
            // random amount. Example: a start at 10.0 with a draw of 2 gives startTime 8, so at
            // 11.0 Second is 3.
            param.anim.SetFloat("Second", time - param.startTime);
            return true;
        });
    }
    //------------------------------------------------------------.
    private void setSpeed(float speed) {
        if (cutParam == null) return;
        _currentSpeed = speed;
        cutParam.forEach((param) => {
            if (!param.isEnable) return true;
            // Objects still waiting on their delay keep speed 0 here; delayResolution gives them
            // _currentSpeed when they start.
            if (!param.isPlaying) return true;
            param.anim.speed = speed;
            return true;
        });
        // Lets the subclass apply the same speed to parts outside the objects, such as a camera.
        setSpeedInternal(speed);
    }
    //------------------------------------------------------------.
    private void delayResolution() {
        if (cutParam == null) return;
        
        float time = Time.time;
        cutParam.forEach((param) => {
            if (param.isPlaying) return true;
            if (!param.isEnable) return true;
            
            // An object starts once delayTime has passed since play. Example: play at 10.0 with a
            // delay of 0.5 still waits at 10.4 and starts at 10.5.
            if (param.delayTime + _playStartTime > time) return true;

            // Uses _currentSpeed rather than _playSpeed so that a paused cut stays frozen.
            param.anim.speed = _currentSpeed;
            param.playStart();
            return true;
        });
    }
    //------------------------------------------------------------.
    protected void start(ObjParam objParam, int baseLayer, RuntimeAnimatorController actionAnim, float startPoint, float speed) {
        if (objParam == null) return;
        // An object that is already playing is not restarted.
        if (objParam.isPlaying) return;
        
        GameObject obj = objParam.obj;
        Animator   anim = objParam.anim;

        if (_enableForceEndPoint) {
            objParam.assignForceEndCB();
        }
        
        // With no delay the object is marked playing at once; otherwise its speed is held at 0
        // below and delayResolution starts it later.
        if (objParam.delayTime <= 0.0f) {
            if (anim != null) {
                anim.speed = speed;
            }
            objParam.playStart();
        }
        if (obj == null) return;

        // With no controller the object is hidden, which also makes isEnable false, so the end
        // check and speed changes skip it.
        if (actionAnim == null) {
            obj.SetActive(false);
            return;
        }
        
        if (_enableTimeCount) {
            // SecondMin and SecondMax are animator parameters; the random draw shifts the start
            // time back so that Second begins somewhere in that range.
            float t = UnityEngine.Random.Range(anim.GetFloat("SecondMin"), anim.GetFloat("SecondMax"));
            objParam.setStartTime(Time.time - t);
        }

        if (!obj.activeSelf)
        {
            obj.SetActive(true);
        }
        // Resets the object's local pose to its parent's origin before playing.
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        if (objParam.delayTime > 0.0f) {
            anim.speed = 0.0f;
        }

        // The controller is assigned before Play, so the seek applies to the state of the new
        // controller.
        anim.runtimeAnimatorController = actionAnim;
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(baseLayer);
        // Restarts the base layer's current state at normalized time startPoint, for example 0.5
        // to begin halfway through.
        anim.Play(info.nameHash, baseLayer, startPoint);
    }

    //------------------------------------------------------------.
    // 関数必要
    //------------------------------------------------------------.
    public abstract void prePlayCutProc();
    protected abstract List<IHandle> createCustomCutInternal(System.Action<AbstractCut> onCreated, ICustomCutParam customCutParam);
    protected abstract void playInternal(int baseLayer, float startPoint, float speed, System.Action onEnd);
    protected abstract void setSpeedInternal(float spead);
    protected abstract PlayCutTask getPlayCutTask(AbstractCut cut, GameSceneRoot scene, System.Action<PlayCutTask> playInit = null, System.Action init = null, System.Action end = null);
}
