/*
 * Plays one battle cut: player, enemy, support and assist units each run an action animator
 * controller, and the camera may run its own animation. The constructor copies the asset
 * references out of the cut data. createCustomCutInternal clones the cut and asynchronously loads
 * replacement assets by name into the clone, calling onCreated once every load flag is set.
 * playInternal builds a CutParam from the scene's current controllers and the per-unit Param,
 * starts every unit, pairs assists with anims, then starts the camera. The cut's end callback
 * destroys all effect objects before forwarding the caller's onEnd, and prePlayCutProc puts the
 * scene back into a playable state beforehand.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// バトル用カットクラス
/// </summary>
public class BattleCut : AbstractCut {
    //==============================================
    // バトルカット専用の総合Param
    public class CutParam : AbstractCutParam {
        /// <summary>
        /// Null means setSpeedInternal and playInternal skip all camera handling.
        /// </summary>
        private BattleCamera _camera;

        private ObjParam _playerParam;
        private ObjParam _enemyParam;
        private ObjParam _supportParam;
        /// <summary>
        /// Index-aligned with the scene's assist units; slots whose unit has no avatar stay null.
        /// </summary>
        private ObjParam[] _assistParams;

        public CutParam(
            BattleCamera battleCamera,
            ObjParam playerParam,
            ObjParam enemyParam,
            ObjParam supportParam,
            ObjParam[] assistParams,
            Action endCallback
            ) : base(endCallback) {
            _camera = battleCamera;
            _playerParam = playerParam;
            _enemyParam = enemyParam;
            _supportParam = supportParam;
            _assistParams = assistParams;
        }
        public BattleCamera camera { get { return _camera; } }
        public ObjParam playerParam { get { return _playerParam; } }
        public ObjParam enemyParam { get { return _enemyParam; } }
        public ObjParam supportParam { get { return _supportParam; } }
        public ObjParam[] assistParams { get { return _assistParams; } }

        /// <summary>
        /// Visits player, enemy, support, then each assist in array order, and stops as soon as the
        /// callback returns false; for example, if it returns false for the enemy, the support and
        /// all assists are never visited.
        /// </summary>
        protected override void forEachInternal(ForEachObjParamCB cb) {
            if(!cb(_playerParam)) {
                return;
            }
            if (!cb(_enemyParam)) {
                return;
            }
            if (!cb(_supportParam)) {
                return;
            }
            if (_assistParams != null) {
                foreach(var a in _assistParams) {
                    if(!cb(a)) {
                        return;
                    }
                }
            }
        }
    }

    //=========================================================================
    // 定数・定義
    //=========================================================================
    // なし

    //=========================================================================
    // 変数
    //=========================================================================
    private BattleCutData _cutData; // Define.plyから生成したカットデータ
    /// <summary>
    /// Rebuilt on every play by createCutParam, so setSpeedInternal and the cutParam property
    /// reflect the latest play.
    /// </summary>
    private CutParam _cutParam; // バトルカット専用の開始引数

    /// <summary>
    /// Scene whose controllers, camera and effect root the cut drives; clones share this same
    /// scene.
    /// </summary>
    private BattleScene _scene; // 本物の保持

    private RuntimeAnimatorController _playerActionAnim; // アクション
    private RuntimeAnimatorController _enemyActionAnim;

    private RuntimeAnimatorController _supportActionAnim; // サポート
    private GameObject _supportCharaModel;
    /// <summary>
    /// The default is replaced by the cut data's scale in copyDatas and is passed to the support
    /// controller in prePlayCutProc.
    /// </summary>
    private float _supportCharaScale = 1.0f;

    /// <summary>
    /// A fresh array copied from the cut data, so a custom clone that resizes it or overwrites
    /// slots leaves the cut data's own array untouched.
    /// </summary>
    private RuntimeAnimatorController[] _assistActionAnims; // アシスト

    private RuntimeAnimatorController _cameraAnim; // カメラ



    //=========================================================================
    // プロパティ
    //=========================================================================
    // 開始時の違いを重視
    protected override AbstractCutParam cutParam { get { return _cutParam; } }

    public Param param { get { return _param; } }

    //=========================================================================
    // 初期化
    //=========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <remarks>
    /// スキルテストプレハブから参照してるため、非シーンオブジェクトに依存しないこと
    /// </remarks>
    public BattleCut(BattleScene scene, BattleCutData cutData, Param param = null) {
        _scene = scene;
        _cutData = cutData;
        // A missing Param is replaced by defaults: delay 0 and endCondition true for every unit,
        // plus 10 default assist entries.
        _param = param != null ? param : new Param();

        // Copies must happen in the constructor so clone, which goes through it, starts with the
        // same assets as the original.
        copyDatas(_cutData);

    }
    /// <summary>
    /// Shared by reference with every clone, so changing a UnitParam affects the original and its
    /// custom cuts alike.
    /// </summary>
    private Param _param;
    /// <summary>
    /// Per-unit start settings; createObjParam copies delay and endCondition into the ObjParam for
    /// the unit.
    /// </summary>
    public class UnitParam {
        private float _delay;
        private bool _endCondition = true;
        public UnitParam(float delay = 0.0f, bool endCondition = true) {
            _delay = delay;
            _endCondition = endCondition;
        }
        public float delay { get { return _delay; } set { _delay = value; } }
        public bool endCondition { get { return _endCondition; } set { _endCondition = value; } }
    }
    public class Param {
        private UnitParam _playerParam;
        private UnitParam _enemyParam;
        private UnitParam _supportParam;
        private UnitParam[] _assistParams;
        /// <summary>
        /// Null arguments become default UnitParams; a supplied assist array is stored as given, so
        /// its length and any null entries carry through to createCutParam, which falls back to
        /// delay 0 and endCondition true.
        /// </summary>
        public Param(UnitParam playerParam = null,UnitParam enemyParam = null,UnitParam supportParam = null,UnitParam[] assistParams = null) {
            _playerParam = playerParam != null ? playerParam : new UnitParam();
            _enemyParam = enemyParam != null ? enemyParam : new UnitParam();
            _supportParam = supportParam != null ? supportParam : new UnitParam();
            if (assistParams != null) {
                _assistParams = assistParams;
            }
            else {
                _assistParams = new UnitParam[10];
                for (int i = 0; i < 10; ++i) {
                    _assistParams[i] = new UnitParam();
                }
            }
        }
        public UnitParam playerParam { get { return _playerParam; } }
        public UnitParam enemyParam { get { return _enemyParam; } }
        public UnitParam supportParam { get { return _supportParam; } }
        public UnitParam[] assistParams { get { return _assistParams; } }
    }

    //=========================================================================
    // 操作
    //=========================================================================

    /// <summary>
    /// カット再生前処理
    /// </summary>
    /// <remarks>
    /// このカットではキャラのアセットを使用するタイミングで上書きしているので
    /// 元の状態へ戻すため戦闘開始処理をここで呼ぶ
    /// </remarks>
    public override void prePlayCutProc() {
        // Effects are removed and the support cut is set up with this cut's model and scale before
        // the units are restored; calcCutSpeedFlg is cleared so isCalcCutSpeed reports false.
        _scene.removeEffects();
        _scene.supportCtrl.startSupportCut(_supportCharaModel, _supportCharaScale);
        _scene.calcCutSpeedFlg = false;

        // The camera target goes back to the scene root at zero offset before any camera animation
        // runs.
        _scene.cameraCtrl.setTarget(_scene.transform, Vector3.zero);
        _scene.playerCtrl.restorePause();
        _scene.playerCtrl.model.resetEyeBlink();
        _scene.enemyCtrl.restorePause();

        _scene.supportCtrl.restorePause();
        // Every assist unit currently held by the scene is restored, not only those that the cut
        // animates.
        foreach (var a in _scene.assistCtrl.getCharacterUnits()) {
            a.restorePause();
        }
    }

    /// <summary>
    /// Both of these forward to scene state that prePlayCutProc sets.
    /// </summary>
    public override float getSceneCutSpeed() {
        return _scene.cutSpeed;
    }
    public override bool isCalcCutSpeed() {
        return _scene.calcCutSpeedFlg;
    }

    /// <summary>
    /// 複製
    /// </summary>
    private BattleCut clone(){
        // Passes the same scene, data and Param, so the constructor gives the clone the same
        // assets; custom loads then overwrite only the clone's fields.
        BattleCut cut = new BattleCut( _scene, _cutData, _param );
        return cut;
    }
    //=========================================================================
    // イベント
    //=========================================================================
    // なし

    //=========================================================================
    // データ取得
    //=========================================================================
    // なし

    //=========================================================================
    // 操作
    //=========================================================================
    /// <summary>
    /// 架空カット生成の実装処理
    /// </summary>
    /// <returns name="handles">生成過程で確保されたアセット</returns>
    /// <param name="onCreated">生成完了コールバック</param>
    /// <param name="customCutParam">開始引数</param>
    protected override List<IHandle> createCustomCutInternal(Action<AbstractCut> onCreated, ICustomCutParam customCutParam) {
        // Collects every load handle so the caller can release the assets; when the argument is
        // not a CustomCutParam the list comes back empty and onCreated is never called.
        List<IHandle> handles = new List<IHandle>();

        //----------------------------------------------------------
        // バトルカット専用の開始引数か
        //----------------------------------------------------------
        CustomCutParam customParam = customCutParam as CustomCutParam;
        if(customParam == null) {
            return handles;
        }

        //----------------------------------------------------------
        // 複製して架空カットを作る
        // シーンアセット必要な情報が複製元に紐付けられているため
        //----------------------------------------------------------
        BattleCut customCut = clone();

        //----------------------------------------------------------
        // カットのロードを開始
        //----------------------------------------------------------
        ResourceManager resMgr = ResourceManager.getInstance();

        //-------------------------------
        // 非同期でロードする引数で有れば
        //-------------------------------
        string playerActionAnimName = customParam.playerActionAnimName;
        string enemyActionAnimName = customParam.enemyActionAnimName;
        string supportActionAnimName = customParam.supportActionAnimName;
        string supportCharaModelName = customParam.supportCharaModelName;
        string cameraAnimName = customParam.cameraAnimName;
        string[] assistActionAnimNames = customParam.assistActionAnimNames;

        //----------------------------------------------------------
        // 非同期でロードする必要があるもの
        //----------------------------------------------------------
        // ロード済みか（名前が無ければロード不要なのでロード済み扱い）
        bool playerActionLoad = string.IsNullOrEmpty(playerActionAnimName);
        bool enemyActionLoad = string.IsNullOrEmpty(enemyActionAnimName);
        bool supportActionLoad = string.IsNullOrEmpty(supportActionAnimName);
        bool supportCharaLoad = string.IsNullOrEmpty(supportCharaModelName);
        bool cameraLoad = string.IsNullOrEmpty(cameraAnimName);

        bool[] assistActionLoads = null;
        if(assistActionAnimNames != null) {
            // The flags start false for every assist slot; slots with empty names are marked as
            // loaded in the assist loop below.
            assistActionLoads = new bool[assistActionAnimNames.Length];
        }

        //----------------------------------------------------------
        // 全てロード終了したらコールバック発火
        //----------------------------------------------------------
        Action checkFlgAll = () => {
            // Re-evaluated on every call from a load callback; onCreated receives the clone only
            // when every single flag and every assist slot is true, and a null onCreated just
            // returns.
            bool loadedAssistAll = true;
            if(assistActionLoads != null) {
                foreach(bool b in assistActionLoads) {
                    if(b) {
                        continue;
                    }
                    loadedAssistAll = false;
                    break;
                }
            }

            if(playerActionLoad
                && enemyActionLoad
                && supportActionLoad
                && supportCharaLoad
                && loadedAssistAll
                && cameraLoad
            ) {
                if(onCreated == null) {
                    return;
                }
                onCreated(customCut);
            }
        };

        //----------------------------------------------------------
        // プレイヤー側のアクション
        //----------------------------------------------------------
        if (!playerActionLoad) {
            // The result is written into the clone, not into this cut, so the original keeps its
            // assets.
            IHandle hdl = resMgr.loadAsync<RuntimeAnimatorController>(
                PathDef.TYPE.RESOURCE_BATTLE_ACTION,
                playerActionAnimName,
                (anim) => {
                    customCut._playerActionAnim = anim;
                    playerActionLoad = true;
                    checkFlgAll();
                });
            handles.Add(hdl);
        }

        //----------------------------------------------------------
        // 相手側のアクション
        //----------------------------------------------------------
        if (!enemyActionLoad) {
            IHandle hdl = resMgr.loadAsync<RuntimeAnimatorController>(
                PathDef.TYPE.RESOURCE_BATTLE_ACTION,
                enemyActionAnimName,
                (anim) => {
                    customCut._enemyActionAnim = anim;
                    enemyActionLoad = true;
                    checkFlgAll();
                });
            handles.Add(hdl);
        }

        //----------------------------------------------------------
        // サポートアクション
        //----------------------------------------------------------
        if (!supportActionLoad) {
            IHandle hdl = resMgr.loadAsync<RuntimeAnimatorController>(
                PathDef.TYPE.RESOURCE_BATTLE_ACTION,
                supportActionAnimName,
                (anim) => {
                    customCut._supportActionAnim = anim;
                    supportActionLoad = true;
                    checkFlgAll();
                });
            handles.Add(hdl);
        }
        if (!supportCharaLoad) {
            // The support model is loaded as a GameObject from the character model path, unlike
            // the other assets, which are animator controllers from the battle action path.
            IHandle hdl = resMgr.loadAsync<GameObject>(
                PathDef.TYPE.MODEL_CHARA_W,
                supportCharaModelName,
                (model) => {
                    customCut._supportCharaModel = model;
                    supportCharaLoad = true;
                    checkFlgAll();
                });
            handles.Add(hdl);
        }

        //----------------------------------------------------------
        // 助っ人
        //----------------------------------------------------------
        if (assistActionAnimNames != null) {

            /// 遅いかも
            MultipleAction multAct = new MultipleAction();
            // Each entry is a deferred load that receives a per-item completion callback;
            // individual assist loads call only onFinishedOne, and the closing callback passed to
            // execute is what calls checkFlgAll.
            var actions = new List<Action<Action>>();

            // Slots with empty names stay null here, and the copy below keeps the clone's copied
            // anims for those slots.
            RuntimeAnimatorController[] assistActionAnims = new RuntimeAnimatorController [assistActionAnimNames.Length];
            for (int i=0; i<assistActionAnimNames.Length; ++i) {
                if(string.IsNullOrEmpty(assistActionAnimNames[i])) {
                    // An empty name needs no load, so its flag is set here and checkFlgAll counts
                    // the slot as done.
                    assistActionLoads[i] = true;
                    continue;
                }

                // loop内から呼ばれるためのスタティック処理
                int index = i;

                actions.Add(
                    (Action onFinishedOne) =>
                    {
                        IHandle hdl = resMgr.loadAsync<RuntimeAnimatorController>(
                            PathDef.TYPE.RESOURCE_BATTLE_ACTION,
                            assistActionAnimNames[index],
                            (anim) => {
                                assistActionAnims[index] = anim;
                                assistActionLoads[index] = true;
                                onFinishedOne();
                            });
                        // Adds to the same list that is returned at the end, so handles from
                        // actions that run later still reach the caller's list.
                        handles.Add(hdl);
                    }
                );
            }

            multAct.execute(
                actions, 
                () => {
                    // The clone's assist array is grown to the names array length when shorter.
                    if (customCut._assistActionAnims == null || customCut._assistActionAnims.Length < assistActionAnims.Length) {
                        Array.Resize(ref customCut._assistActionAnims, assistActionAnims.Length);
                    }
                    // Only loaded slots overwrite the clone: with a clone array of [a, b, c] and
                    // names of ["", "X"], the loads give [null, X'] and the clone ends up as [a,
                    // X', c].
                    for (int j = 0; j < assistActionAnims.Length; ++j) {
                        if (assistActionAnims[j] != null) {
                            customCut._assistActionAnims[j] = assistActionAnims[j];
                        }
                    }
                    checkFlgAll();
                });
        }

        //----------------------------------------------------------
        // カメラ
        //----------------------------------------------------------
        if(!cameraLoad) {
            // The camera animation uses the battle action path like the unit actions and is stored
            // on the clone.
            resMgr.loadAsync<RuntimeAnimatorController>(
                PathDef.TYPE.RESOURCE_BATTLE_ACTION,
                cameraAnimName,
                (anim) => {
                    customCut._cameraAnim = anim;
                    cameraLoad = true;
                    checkFlgAll();
                });
        }

        return handles;
    }

    /// <summary>
    /// カット再生の実装処理
    /// </summary>
    /// <param name="baseLayer">ベースレイヤー</param>
    /// <param name="startPoint">開始点</param>
    /// <param name="speed">再生速度倍率</param>
    /// <param name="onEnd">カット再生完了のコールバック</param>
    protected override void playInternal(int baseLayer, float startPoint, float speed, Action onEnd) {
        // The parameters are rebuilt from the scene on every play, so units that changed since the
        // last play are picked up.
        _cutParam = createCutParam(onEnd);

        start(_cutParam.playerParam,   baseLayer, _playerActionAnim,   startPoint, speed);
        start(_cutParam.enemyParam,    baseLayer, _enemyActionAnim,    startPoint, speed);
        start(_cutParam.supportParam,  baseLayer, _supportActionAnim,  startPoint, speed);

        if(_cutParam.assistParams != null) {
            // c walks the anims and n walks the units, each skipping its own nulls independently,
            // so the nth present unit gets the next present anim; for units [A, null, B] and anims
            // [x, null, y], A gets x and B gets y.
            int c = 0;
            int n = 0;
            while(c < _assistActionAnims.Length && n < _cutParam.assistParams.Length) {
                if(_cutParam.assistParams[n].obj == null) {
                    ++n;
                    continue;
                }
                if(_assistActionAnims[c] == null) {
                    ++c;
                    continue;
                }
                start(_cutParam.assistParams[n], baseLayer, _assistActionAnims[c], startPoint, speed);
                ++n;
                ++c;
            }
        }

        // The camera animates only when the cut has a camera animation and the scene provided a
        // camera.
        if (_cameraAnim == null) {
            return;
        }
        var cam = _cutParam.camera;
        if (cam == null) {
            return;
        }
        cam.startAnim(_cameraAnim, startPoint);
    }

    /// <summary>
    /// Speed changes here reach only the camera; it reads the CutParam built by the most recent
    /// playInternal.
    /// </summary>
    protected override void setSpeedInternal (float speed) {
        if (_cutParam.camera == null) {
            return;
        }
        _cutParam.camera.setSpeed(speed);
    }

    /// <summary>
    /// カット再生用タスク生成の実装処理
    /// </summary>
    protected override PlayCutTask getPlayCutTask(AbstractCut cut, GameSceneRoot scene, Action<PlayCutTask> playInit = null, Action init = null, Action end = null) {

        // Returns null unless both the cut and the scene are the battle types.
        BattleCut btlCut = cut as BattleCut;
        if(btlCut == null) {
            return null;
        }
        BattleScene btlScene = scene as BattleScene;
        if(btlScene == null) {
            return null;
        }

        // Declared before construction so the wrapper lambda can hand the finished task to
        // playInit when it runs.
        PlayCutTask task = null;
        task = new PlayCutTask( btlCut,
            () => {
                if (playInit != null) { playInit(task);}
            },
            init,
            end
        );
        return task;
    }

    /// <summary>
    /// Define.plyのデータからバトル用開始引数生成用
    /// </summary>
    private CutParam createCutParam(Action onEndCutProc) {
        // Each main unit gets its settings from the shared Param.
        ObjParam playerParam = createObjParam( _scene.playerCtrl,  _param.playerParam );
        ObjParam enemyParam = createObjParam( _scene.enemyCtrl,  _param.enemyParam );
        ObjParam supportParam = createObjParam( _scene.supportCtrl,  _param.supportParam );

        var units = _scene.assistCtrl.getCharacterUnits();
        // Sized to the scene's assist units so indices stay aligned; units whose model has no
        // avatar are skipped and leave a null slot.
        var assistParams = new ObjParam[units.Length];
        var assistParam = _param.assistParams;
        for (int i = 0; i < units.Length; ++i) {
            var u = units[i];

            if(u.model.avatar == null) {
                continue;
            }
            UnitParam par = null;
            // Units beyond the end of the Param's assist array get a null UnitParam, which means
            // defaults; for example, with 12 units and the 10 default entries, units 10 and 11 get
            // delay 0 and endCondition true.
            if(_param.assistParams != null && _param.assistParams.Length > i) {
                par = assistParam[i];
            }

            assistParams[i] = createObjParam(u, par);
        }

        CutParam cutParam = new CutParam( 
            _scene.cameraCtrl,
            playerParam,
            enemyParam,
            supportParam,
            assistParams,
            () => {
                // バトルで使われた(作られた)エフェクトは全部消す
                foreach ( Transform t in _scene.effectObjRoot.transform ) {
                    // GameObject.Destroy is deferred to the end of the frame, so iterating the
                    // root's children while destroying them does not disturb the enumeration.
                    GameObject.Destroy(t.gameObject);
                }
                if (onEndCutProc != null) {
                    onEndCutProc();
                }
            }
            );

        return cutParam;
    }

    /// <summary>
    /// オブジェクト情報構造体を作成
    /// </summary>
    private ObjParam createObjParam(AbstractBattleUnitController unitCtrl, UnitParam unitParam)
    {
        // A null unitParam falls back to delay 0 and endCondition true, the same defaults as
        // UnitParam.
        return new ObjParam(
                unitParam != null ? unitParam.delay : 0.0f,
                unitParam != null ? unitParam.endCondition : true,
                unitCtrl.obj,
                unitCtrl.anim,
                unitCtrl.bodyReceiver
            );
    }

    /// <summary>
    /// カットデータから他の値をコピー
    /// </summary>
    private void copyDatas(BattleCutData cutData) {
        // Asset references are shared with the cut data, while the assist array alone is copied
        // into a new array.
        _playerActionAnim = cutData.playerActionAnim;
        _enemyActionAnim = cutData.enemyActionAnim;

        _supportActionAnim = cutData.supportActionAnim;
        _supportCharaModel = cutData.supportCharaModel;
        _supportCharaScale = cutData.supportCharaScale;

        var actions = cutData.assistActionAnims;
        if (actions != null) {
            _assistActionAnims = new RuntimeAnimatorController[actions.Length];
            Array.Copy(actions, _assistActionAnims, actions.Length);
        }

        _cameraAnim = cutData.cameraAnim;
    }

    //=========================================================================
    /// <summary>
    /// 架空カット用開始引数
    /// </summary>
    public class CustomCutParam : ICustomCutParam {
        /// <summary>
        /// Each empty name means that slot keeps the original cut's asset; a null assist array
        /// skips assist loading altogether, and an empty entry inside it keeps that assist slot.
        /// </summary>
        private string _playerActionAnimName = string.Empty;
        private string _enemyActionAnimName = string.Empty;
        private string _supportActionAnimName = string.Empty;
        private string _supportCharaModelName = string.Empty;
        private string[] _assistActionAnimNames;
        private string _cameraAnimName = string.Empty;

        public CustomCutParam(
                string playerActionAnimName = "",
                string enemyActionAnimName = "",
                string supportActionAnimName = "",
                string supportCharaModelName = "",
                string[] assistActionAnimNames = null,
                string cameraAnimName = ""
            ) {
            _playerActionAnimName = playerActionAnimName;
            _enemyActionAnimName = enemyActionAnimName;
            _supportActionAnimName = supportActionAnimName;
            _supportCharaModelName = supportCharaModelName;
            _assistActionAnimNames = assistActionAnimNames;
            _cameraAnimName = cameraAnimName;
        }

        public string playerActionAnimName {get{ return _playerActionAnimName; } }
        public string enemyActionAnimName {get{ return _enemyActionAnimName; } }
        public string supportActionAnimName {get { return _supportActionAnimName; } }
        public string supportCharaModelName { get { return _supportCharaModelName; } }
        public string[] assistActionAnimNames { get { return _assistActionAnimNames; } }
        public string cameraAnimName { get { return _cameraAnimName; } }
    }
}
