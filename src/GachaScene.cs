/*
 * Runs the gacha scene through a five-state machine. START moves straight to LOADING, which starts
 * the UI, 3D objects and resource packs and waits until all of them report loaded. IDLE plays the
 * waiting cut, GACHA_EFFECT runs the effect cut and the gacha API call, and RESULT waits for the
 * close button and then returns to IDLE. Update ticks the machine and then the local task queue
 * each frame, and GachaUI drives the transitions through startEffect and setResultClose.
 * onSceneEnd releases the objects and packs that LOADING created.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaScene : GameSceneRoot, IGachaScene {
  private const string GACHA_CUT_NAME_PREFIX = "Gacha_cut_";

  [SerializeField]
  private GachaUI _gachaUI = null;
  [SerializeField]
  private GameObject _3dRoot = null;
  [SerializeField]
  private Transform _cameraTarget = null;
  [SerializeField]
  private GameObject _effectRoot = null;

  // ガチャオブジェクト
  private GachaObjectController _objs = null;

  // ローカルタスク
  private TaskQueue _taskQ = new TaskQueue();

  // 内部ステート管理
  private FSMSystem _fsm = new FSMSystem();

  // リザルトクローズボタン押したか？
  private bool _isResultClose = false;

  // ステート
  private enum STATE {
    START = 0,    // 初期化中
    LOADING,      // ロード中
    IDLE,         // 待機中
    GACHA_EFFECT, // ガチャ演出中
    RESULT,       // ガチャリザルト
  }

  // ガチャカメラ
  public GachaCamera cameraCtrl {
    // Reads through _objs, which is only created on entry to LOADING, so using this earlier
    // dereferences null.
    get { return _objs.cameraCtrl; }
  }

  // ガチャボックス
  public GachaBox boxCtrl {
    get { return _objs.boxCtrl; }
  }

  // カメラターゲット位置
  public Transform cameraTarget {
    get { return _cameraTarget; }
  }

  // 3Dオブジェクトルート
  public GameObject worldRoot {
    get { return _3dRoot; }
  }

  // エフェクト表示レイヤー
  public override CameraManager.LAYER listenLayer {
    get { return CameraManager.LAYER.FAR_3D; }
  }

  /// <summary>
  /// Sets up the state machine that Update ticks; its START entry forwards straight on to LOADING.
  /// </summary>
  public override void onSceneStartAfterUiLoaded(AbstractSceneParam param) {
    base.onSceneStartAfterUiLoaded(param);

    // 初期化ステート作成
    initFsm();

    Sys.assert(_gachaUI != null, "GachaUI is null.");

    // BGMを再生
    SoundManager.getInstance().replaceBGM(SoundDef.BGM.BGM_GACHA);
  }

  /// <summary>
  /// Ends the UI and destroys the 3D objects, then unloads the effect packs and a resource pack
  /// list built the same way entryLoading built it.
  /// </summary>
  public override void onSceneEnd() {
    base.onSceneEnd();

    _gachaUI.end();
    _objs.destroy();
    EffectManager.getInstance().unloadGachaPacks();
    ResourceManager resrcMng = ResourceManager.getInstance();
    resrcMng.unloadPacks(resrcMng.createGachaPacks());
  }

  public void moveToUnionBase() {
    var sectionParam = new SectionManager.SectionParam();
    sectionParam.nextSceneName = "RankersUnionBase";
    SectionManager.getInstance().moveSection(sectionParam);
  }

  // 3D3の子に移動させる
  public void setFar3d(GameObject go) {
    // Reparents the object under the 3D root through an extension that keeps its local transform
    // values.
    go.transform.SetParentKeepingLocalWithoutLayer(_3dRoot.transform);
  }

  // ガチャエフェクト削除
  public void removeEffects() {
    // Returns quietly when called before entryLoading has created the object controller.
    if( _objs == null ) {
      return;
    }
    _objs.removeEffects();
  }

  // ガチャエフェクト開始
  public bool startEffect() {
    // Effects start only from IDLE. A false return during loading, an effect or the result screen
    // means the request was dropped, and nothing retries it.
    if( _fsm.getCurState<STATE>() != STATE.IDLE ) {
      return false;
    }

    _fsm.setState<STATE>(STATE.GACHA_EFFECT);

    return true;
  }

  // リザルトクローズボタン押した
  public void setResultClose() {
    // Only sets the flag. executeResult polls it on a later tick, and entryResult clears it at the
    // start of each result.
    _isResultClose = true;
  }

  protected override void Start() {
    base.Start();

    Sys.assert(_gachaUI     != null, "ui is null.");
    Sys.assert(_3dRoot      != null, "edRoot is null.");
    Sys.assert(_cameraTarget!= null, "cameraTarget is null.");
    Sys.assert(_effectRoot  != null, "effectRoot is null.");
  }

  /// <summary>
  /// The state machine ticks first, so anything a state entry adds to _taskQ is already queued when
  /// the queue runs this frame.
  /// </summary>
  protected override void Update() {
    base.Update();

    _fsm.execute();

    _taskQ.execute();
  }

  // -------------------------------------------------
  // ステート
  // -------------------------------------------------
  // ステート初期化
  private void initFsm() {
    // Each state maps to its callbacks and to the state that fsm.next() moves to: START to
    // LOADING, LOADING to IDLE, GACHA_EFFECT to RESULT, and RESULT back to IDLE. IDLE links to
    // itself and is left only through startEffect.
    var states = new Dictionary<STATE, FSMSystem.LinkedState<STATE>>();
    states.Add(STATE.START,        new FSMSystem.LinkedState<STATE>( new FSMState(entryStart)                          , STATE.LOADING ));
    states.Add(STATE.LOADING,      new FSMSystem.LinkedState<STATE>( new FSMState(entryLoading, executeLoading)        , STATE.IDLE ));
    states.Add(STATE.IDLE,         new FSMSystem.LinkedState<STATE>( new FSMState(entryIdle,    executeIdle)           , STATE.IDLE ));
    states.Add(STATE.GACHA_EFFECT, new FSMSystem.LinkedState<STATE>( new FSMState(entryGachaEffect, executeGachaEffect), STATE.RESULT ));
    states.Add(STATE.RESULT,       new FSMSystem.LinkedState<STATE>( new FSMState(entryResult, executeResult)          , STATE.IDLE ));
    _fsm.init<STATE>(states);
  }

  // 初期化開始
  private void entryStart(FSMSystem fsm) {
    fsm.next();// ロードステート開始
  }

  // ロード開始
  private void entryLoading(FSMSystem fsm) {
    // Every asynchronous load starts here; executeLoading then polls each one on later frames.
    _gachaUI.init();

    // オブジェクトのロード開始
    _objs = new GachaObjectController(CameraManager.getInstance().getCamera(CameraManager.LAYER.FAR_3D).gameObject);
    _objs.init(this);

    // リソース読み込み
    EffectManager.getInstance().loadGachaPacks(ResourceManager.IMPORTANCE.MANDATORY);

    ResourceManager resrcMng = ResourceManager.getInstance();
    resrcMng.loadPacks(resrcMng.createGachaPacks(), ResourceManager.IMPORTANCE.MANDATORY);
  }

  // ロード待ち
  private FSMSystem.ACTION executeLoading(FSMSystem fsm) {
    // Each check that is still pending returns IGNORED, so the whole sequence of UI, objects,
    // effect packs and resource packs is checked again on the next frame until all are loaded.
    if(!_gachaUI.isLoaded) {
      return FSMSystem.ACTION.IGNORED;// 一通り読み込み完了待ち
    }

    // オブジェクトの読み込み完了待ち
    if(!_objs.isLoaded()) {
      return FSMSystem.ACTION.IGNORED;
    }

    // リソース読み込み待ち
    if(!EffectManager.getInstance().isLoadedGachaPacks()) {
      return FSMSystem.ACTION.IGNORED;
    }

    // リソース読み込み待ち
    ResourceManager resrcMng = ResourceManager.getInstance();
    if(!resrcMng.isLoadedPacks(resrcMng.createGachaPacks())) {
      return FSMSystem.ACTION.IGNORED;
    }

    // 全てのパーツの読み込みが完了したためUIの初期設定を卸す
    _gachaUI.initUi();

    // セクションオープン
    SectionManager.getInstance().openSection();
    // When initUi filled no gacha button, a dialog is queued whose close leaves for the union
    // base. The machine still advances to IDLE.
    if (_gachaUI.isOpenAnyCampaign) {
      _gachaUI.frameInTopObjects();
    }
    else {
      this.noGachaCampaign();
    }
    fsm.next();// 次のステートへ移行

    return FSMSystem.ACTION.EXECUTING;
  }

  // アイドル開始
  private void entryIdle(FSMSystem fsm) {
    // If the waiting cut resource is missing, nothing is queued and idle only updates the objects.
    var idleLoopTask = new TaskSystem.Tasks();

    if (this.addEffectTasks(idleLoopTask, "Gacha_cut_wait")) {
      _taskQ.add(idleLoopTask);
    }
  }

  // アイドル
  private FSMSystem.ACTION executeIdle(FSMSystem fsm) {
    _objs.update();

    return FSMSystem.ACTION.IGNORED;
  }

  // ガチャ演出開始
  private void entryGachaEffect(FSMSystem fsm) {
    // One TaskSystem holds two sub-queues: one for the effect cut and one for the execute API
    // task. The shared Tasks list is cleared after each add so the cut and the API task land in
    // separate queues.
    TaskSystem gachaRunTasks = new TaskSystem();
    TaskQueue effectWaitTasks  = new TaskQueue();
    TaskQueue apiRunTasks = new TaskQueue();

    var execEffectTasks = new TaskSystem.Tasks();

    if (this.addEffectTasks(execEffectTasks, "Gacha_cut_effect")) {
      effectWaitTasks.add(execEffectTasks);
      execEffectTasks.Clear();
    }

    if (_gachaUI.addGachaExecApiTasks(execEffectTasks)) {
      apiRunTasks.add(execEffectTasks);
      execEffectTasks.Clear();
    }
    
    gachaRunTasks.add(effectWaitTasks);
    gachaRunTasks.add(apiRunTasks);

    _taskQ.add(gachaRunTasks);
  }

  // ガチャ演出
  private FSMSystem.ACTION executeGachaEffect(FSMSystem fsm) {
		// 演出とガチャ実行の完了待ち
    if(_taskQ.isEmpty) {
      // Leaves only when the whole local queue is empty. That covers the effect cut and the API
      // call, and any task still queued from IDLE also holds the move back.
      fsm.next();
      return FSMSystem.ACTION.EXECUTING;
    }

    return FSMSystem.ACTION.IGNORED;
  }
  
  // リザルト開始
  private void entryResult(FSMSystem fsm) {
    // The close flag is cleared before the results are shown, so a press from an earlier round
    // cannot end this round at once.
    _isResultClose = false;
    _gachaUI.initCostumeSelectScroll();
    _gachaUI.frameInResultObjects();
  }

  // リザルト
  private FSMSystem.ACTION executeResult(FSMSystem fsm) {
    // 閉じるボタンを押すまで待つ
    if (_isResultClose) {
      fsm.next();
      return FSMSystem.ACTION.EXECUTING;
    }

    return FSMSystem.ACTION.IGNORED;
  }

  //エフェクトタスクを生成し、task内に追加する。
  private bool addEffectTasks(TaskSystem.Tasks tasks, string cutName) {
    ResourceManager resManag = ResourceManager.getInstance();

    GachaCutData gachaData = null;

    // Returns false without queuing anything when the named cut is not among the GachaCut
    // resources.
    if (!resManag.tryGetResource(PathDef.TYPE.GachaCut, cutName, out gachaData)) {
      return false;
    }

    GachaCut gachaCut = new GachaCut(this, gachaData);

    tasks.Add(new PlayCutTask(gachaCut,null,null,null));

    return true;
  }

  // ガチャ開催していない旨の文章を出して終了くれ
  private void noGachaCampaign() {
    // One-button dialog built from locale texts; closing it leaves the gacha scene for the union
    // base.
    MasterLocaleDriver mld = DataManager.getInstance().masterLocale;

    CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
    param.titleLabel = mld.get(LocaleDef.GACHA.FESTIVAL_MENU_BANNER_ALT1).msg;
    param.contentLabel = mld.get(LocaleDef.GACHA.FESTIVAL_MENU_BANNER_ALT2).msg;
    param.button.label = mld.get(LocaleDef.COMMON.CLOSE).msg;
    param.onClose = () => {
      this.moveToUnionBase();
    };

    _taskQ.add(new GameMainWaitDialogTask(param));
  }
}
