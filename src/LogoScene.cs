/*
 * Runs the logo scene as a state machine stepped in Update, alongside a task queue that plays the
 * logo animations. After the UI loads, it posts the boot API, waits for the logo UI, starts the
 * logos and pulls the saved UUID. If the UUID is valid for the expected app version, it waits for
 * the boot result and loads the cached resource info. CHECK_DATAS then tests whether the world-map
 * data, icons and packs are cached. GOTO_TITLE waits for the logos to finish and moves to the
 * world map if the checks passed, and to the boot title otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ロゴシーン
/// </summary>
public class LogoScene : GameSceneRoot
{
    private FSMSystem _fsm = new FSMSystem();

    private enum SEQ : int
    {
        INIT = 0,
        POST_BOOT_API,
        WAIT_UI_INIT,
        START_LOGO,
        LOAD_SYSTEM,
        WAIT_BOOT_API,
        LOAD_RES_INFO,
        CHECK_DATAS,
        GOTO_TITLE,
        END,
    }

    /// <summary>
    /// Master data types whose resource paths must be in the cache, and which are pulled ahead when
    /// going straight to the world map.
    /// </summary>
    private static readonly DataManager.TYPE[] WORLD_MAP_DATAS = new DataManager.TYPE[] {
        DataManager.TYPE.MASTER_WORMD_MAP_CONTINENT,
        DataManager.TYPE.MASTER_WORMD_MAP_FOG,
        DataManager.TYPE.MASTER_LOCALE,
    };

    //このシーンでリッスンするレイヤー
    public override CameraManager.LAYER listenLayer
    {
        get
        {
            return CameraManager.LAYER.BG;
        }
    }

    // リソースのロードが終わったらシーンが生成される
    public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
    {
        base.onSceneStartAfterUiLoaded(param);
        SectionManager.getInstance().openSection();
        // The boot request is posted first, so it runs while the UI initialises and the logo
        // plays.
        _fsm.setState(SEQ.POST_BOOT_API);
    }
    public override void onSceneEnd() {
        _ui.end();
        base.onSceneEnd();
    }

    [SerializeField]
    private LogoUI _ui;

    /// <summary>
    /// _isEndBootApi marks the boot request as finished whether it succeeded or failed;
    /// _bootSucceed records which.
    /// </summary>
    private bool _isEndBootApi = false;
    private bool _bootSucceed = false;
    // 処理が終わったかどうかのフラグ
    private bool _tmpFlg = false;
    // チェック終わったら
    private bool _checkComp = false;

    private TaskQueue _logoTaskQ = new TaskQueue();
    /// <summary>
    /// Scratch list for building logo tasks; it is cleared after being handed to the queue.
    /// </summary>
    private TaskSystem.Tasks _tmpTasks = new TaskSystem.Tasks();

    protected virtual void Awake() {
        // For each FSMState, the first handler is an entry handler and the second an exec handler;
        // SEQ.END has no state object.
        _fsm.init(new Dictionary<SEQ, FSMState>
        {
            // 初期化系命令
            {SEQ.INIT, new FSMState(entryInit, null, null)},
            // ブートAPIの送出
            {SEQ.POST_BOOT_API, new FSMState(null, execPostBootApi, null)},
            // ロゴのUI初期化待ち
            {SEQ.WAIT_UI_INIT, new FSMState(entryWaitUiInit, execWaitUiInit, null)},
            // ロゴ開始
            {SEQ.START_LOGO, new FSMState(entryStartLogo, null, null)},
            // UUID ロード
            {SEQ.LOAD_SYSTEM, new FSMState(entryLoadSystem, execLoadSystem, null)},
            // ブートAPIの待ち受け
            {SEQ.WAIT_BOOT_API, new FSMState(null, execWaitBootApi, null)},
            // ResourceInfoのロード処理
            {SEQ.LOAD_RES_INFO, new FSMState(entryLoadResInfo, execLoadResInfo, null)},
            // 各種データのチェック
            {SEQ.CHECK_DATAS, new FSMState(entryCheckDatas, null, null)},
            // タイトル画面へ
            {SEQ.GOTO_TITLE, new FSMState(null, execGotoTitle, null)},
            {SEQ.END, null}
        });
    }

    protected override void Update()
    {
        base.Update();

        // FSMで大本の流れを作る
        _fsm.execute();

        // ロゴの方でロゴに必要な時間を消費していく
        _logoTaskQ.execute();
    }

    // ブートAPIが完了するまでに初期化処理をこちらでやる
    private void entryInit(FSMSystem fsm) {
        var resMgr = ResourceManager.getInstance();
        resMgr.resetResInfo();  // 必ずまっさらにする次のプロセスで全部つまってなかったら遷移するので
    }

    private FSMSystem.ACTION execPostBootApi(FSMSystem fsm) {
        _bootSucceed = false;
        _isEndBootApi = false;
        // The callbacks only set flags. WAIT_BOOT_API polls them later, so the request overlaps UI
        // init, logo start and UUID loading.
        new NetworkApiSystemBoot(true) {
            successConnectCallback = (request, response) => {
                _bootSucceed = true;
                _isEndBootApi = true;
			},
			failConnectCallback = (request, response) => {
                _isEndBootApi = true;
            }
        }.addRequest();

        fsm.next();
        return FSMSystem.ACTION.CONTINUE;
    }

    private void entryWaitUiInit(FSMSystem fsm) {
        _ui.init();
    }

    private FSMSystem.ACTION execWaitUiInit(FSMSystem fsm) {
        var sm = SectionManager.getInstance();
        // While a section transition is running or the UI is still loading, this returns without
        // advancing.
        if(sm.isExecuting) {
            return FSMSystem.ACTION.END;
        }
        if(!_ui.isLoaded) {
            return FSMSystem.ACTION.END;
        }
        fsm.next();
        return FSMSystem.ACTION.RETURN;
    }

    private void entryStartLogo(FSMSystem fsm) {
        _logoTaskQ.forceEnd();  // 流用しているのでもしも使い回しの時はきれいにしておく
        _ui.addLogoTasks(_tmpTasks);
        _logoTaskQ.add(_tmpTasks);
        _tmpTasks.Clear();

        var om = OverlayManager.getInstance();
		_logoTaskQ.add(new Task(() => { om.dispSystemLoading(ScreenMask.ALPHA_TYPE.ZERO, null); })); // ダウンロード中ルートは再生終わる前に作り直される
        fsm.next();
    }

    private void entryLoadSystem(FSMSystem fsm) {
        _tmpFlg = false;
        var dMgr = DataManager.getInstance();
        dMgr.uuid.uuid.clearGuid();
        dMgr.pullUuid(() => {
            _tmpFlg = true;
        });
    }

    private FSMSystem.ACTION execLoadSystem(FSMSystem fsm) {
        if(!_tmpFlg) {
            return FSMSystem.ACTION.END;
        }

        // UUIDに従って必要な物の検索を行う
        var dm = DataManager.getInstance();
        var uu = dm.uuid.uuid;
        // Only a valid UUID whose stored app version equals "1.0.5" restores the stored CDN root
        // and volumes and continues. Any other UUID jumps to GOTO_TITLE without waiting for the
        // boot API.
        if(uu.isValid && uu.localAppVer.Equals("1.0.5")) {
            // 引き続きRESインフォの情報を取りに行く
            fsm.next();
            NetworkConfig.URL_CDN_ROOT = uu.prevCdnRoot;  // ローカルに置いている情報の方が確実
            var smMgr = SoundManager.getInstance();
            smMgr.setBGMVol(uu.volumeBGM);
            smMgr.setSEVol(uu.volumeSE);
            smMgr.setVoiceVol(uu.volumeVoice);
        } else {
            // 頭から作り直すか、ブートAPIの通信待ち
            fsm.setState(SEQ.GOTO_TITLE);
        }
        return FSMSystem.ACTION.RETURN;
    }

    private FSMSystem.ACTION execWaitBootApi(FSMSystem fsm) {
        if(!_isEndBootApi) {
            return FSMSystem.ACTION.END;
        }

        // A failed boot skips the resource info and data checks, leaving _checkComp false, so the
        // boot title is chosen.
        if(_bootSucceed) {
            fsm.next();
        } else {
            fsm.setState(SEQ.GOTO_TITLE);
        }

        return FSMSystem.ACTION.CONTINUE;
    }

    private void entryLoadResInfo(FSMSystem fsm) {
        // "res tarball uuid"とUUIDが一致しなかったらgo to title
        var dm = DataManager.getInstance();
        var uu = dm.uuid.uuid;
        int localResVer = uu.localResVer;
        int svrResVer = dm.system.getData().svrResVer;
        // A value of -1 on either side skips the comparison. Example: local 12 and server 13 go to
        // the title, while local -1 and server 13 continue.
        if(localResVer != -1 && svrResVer != -1 && localResVer != svrResVer) {
            // ローカルとサーバーのアセットバージョンが違ったらgotoTitleへ
            fsm.setState(SEQ.GOTO_TITLE);
            return;
        }

        // UUIDが下にあったら、その情報を読む
        _tmpFlg = false;
        var resMgr = ResourceManager.getInstance();
        if(resMgr.isExistsResInfosCache(localResVer)) {
            // Disk-capacity shortages are ignored only during this load; the callback turns the
            // setting back off.
            NetworkProcessResourceDownloadInternal.setIgnoreDiskCapacityLack(true);
            resMgr.loadResInfo(localResVer, uu.localResCrc, false, (succeed) => {
                NetworkProcessResourceDownloadInternal.setIgnoreDiskCapacityLack(false);
                if(!succeed) {
                    // On failure the state is switched and _tmpFlg stays false.
                    fsm.setState(SEQ.GOTO_TITLE);
                    return;
                }
                _tmpFlg = true;
            });
        } else {
            // なかったらGoto_title
            fsm.setState(SEQ.GOTO_TITLE);
        }
    }

    private FSMSystem.ACTION execLoadResInfo(FSMSystem fsm) {
        if(!_tmpFlg) {
            return FSMSystem.ACTION.END;
        }
        fsm.next();
        return FSMSystem.ACTION.RETURN;
    }

    private void entryCheckDatas(FSMSystem fsm) {
        var sMgr = LocalSaveDataManager.getInstance();
        var resMgr = ResourceManager.getInstance();
        var dm = DataManager.getInstance();

        // next() is called before the checks, so every early return below still leaves _checkComp
        // false on the way to GOTO_TITLE.
        fsm.next();

        // セーブデータがなければスキップ
        if(!sMgr.isExistsSaveData(DataManager.saveDataPath)) {
            return;
        }

        // ワールドマップの最小限のリソースキャッシュがあるかどうか
        if(!resMgr.isExistsCache(PathDef.TYPE.PREVIEW, "WorldMap")) {
            return;
        }

        List<string> paths = new List<string>();
        // Drivers that are not IMasterDriver are skipped; every path the others report must be in
        // the icon cache.
        foreach(var type in WORLD_MAP_DATAS) {
            var driver = dm.getDriver(type) as IMasterDriver;
            if(driver == null) {
                continue;
            }
            paths.AddRange(driver.getResPaths(null));
        }

        foreach(var path in paths) {
            if(!resMgr.isExistsCache(PathDef.TYPE.ICON, path)) {
                return;
            }
        }

        //パックファイル
        PathDef.PACK_TYPE[] sceneMapDataPacks = SectionManager.SCENE_PACKS["WorldMap"] as PathDef.PACK_TYPE[];
        // Every world-map pack must be cached; the first missing pack ends the check.
        foreach(PathDef.PACK_TYPE packType in sceneMapDataPacks) {
            if(resMgr.isExistsPackCache(packType)) {
                continue;
            }
            return;
        }


        //すべてOKならワールドマップ行ける
        _checkComp = true;
    }

    private FSMSystem.ACTION execGotoTitle(FSMSystem fsm) {

        // ロゴモーションの状態を見て次のシーンに行く.
        if(!_logoTaskQ.isEmpty) {
            return FSMSystem.ACTION.END;
        }

        // When every cache check passed, the world map is entered directly, pulling
        // WORLD_MAP_DATAS with disk-capacity shortages ignored.
        if(_checkComp) {
            List<DataManager.PullParam> pullParams = new List<DataManager.PullParam>();
            // 先回りでGETしておく
            foreach(var type in WORLD_MAP_DATAS) {
                var pullParam = new DataManager.PullParam();
                pullParam.pullType = type;
                pullParams.Add(pullParam);
            }
            // ディスク容量不足は無視
            NetworkProcessResourceDownloadInternal.setIgnoreDiskCapacityLack(true);

            SectionManager.getInstance().moveToWorldMap(null, null, pullParams.ToArray(), SectionManager.FADE_TYPE.BLACK_FADE, false);
        } else {
            SectionManager.getInstance().moveToBootTitle();
        }
        fsm.next();
        return FSMSystem.ACTION.CONTINUE;
    }
}
