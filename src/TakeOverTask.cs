/*
 * Runs an account takeover as a task: a state machine steps through the STATE values, and each
 * state's entry action fills a shared task queue. executeTaskQ drains that queue each update and
 * moves to the next state once it is empty. The steps delete local save data, create a native
 * token and session, open the update-login page in the browser, update login, restore and push
 * save data and UUID, load resources, log in, and finish setup. A network failure clears
 * _isSeccess, after which no further tasks are queued, so the remaining states pass through empty
 * to END. end() then calls either the success or the failure callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//=============================================================================
/**
 * ITask
 */
//=============================================================================
public class TakeOverTask : ITask
{
    // STATE
    private enum STATE
    {
        /// <summary>
        /// Each non-END state queues the tasks for one takeover step when it is entered, with BOOT
        /// deleting the local save data and UUID.
        /// </summary>
        BOOT,
        CREATE_NATIVE_TOKEN,
        CREATE_NATIVE_SESSION,
        GET_URL,
        DISP_WEB_VIEW,
        UPDATE_LOGIN,
        RESTORE_SAVE,
        LOAD_RESOURCE,
        LOGIN,
        LOAD_SAVE_DATA,
        END,
    }

    // 変数の宣言
    FSMSystem _fsm = new FSMSystem();
    /// <summary>
    /// Shared by all states: entry actions add task groups here, and executeTaskQ drains them.
    /// </summary>
    TaskQueue _taskQ = new TaskQueue();
    /// <summary>
    /// Starts true and is set false by the failConnectCallback of the network APIs. Once it is
    /// false, addTasks queues nothing, and end() calls the failure callback.
    /// </summary>
    bool _isSeccess = true;
    System.Action _succeedCB;
    System.Action _failCB;
    /// <summary>
    /// Called only when LOAD_RESOURCE is entered, to supply the progress notification that
    /// TitleStartTask receives.
    /// </summary>
    System.Func<TitleStartTask.ProgressNotification> _startLoading;
    /// <summary>
    /// Maps a locale key to display text for the confirmation dialog shown after the web page
    /// opens.
    /// </summary>
    System.Func<string, string> _getLocale;

    //===================================================================
    /**
     * 関数の宣言
     */
    //===================================================================
    public TakeOverTask(System.Action succeedCB, System.Action failCB, System.Func<TitleStartTask.ProgressNotification> startLoading, System.Func<string, string> getLocale)
    {
        // Either callback may be null, because succeed() and fail() check for null before calling
        // them.
        _succeedCB = succeedCB;
        _failCB = failCB;
        _startLoading = startLoading;
        _getLocale = getLocale;
    }
    public void init()
    {
        // Every state except END pairs its entry action with executeTaskQ. END has an empty
        // FSMState, so the machine stays there once reached. init must run before update.
        _fsm.init(new Dictionary<STATE, FSMState>() {
          { STATE.BOOT, new FSMState(entryBoot, executeTaskQ, null) },
          { STATE.CREATE_NATIVE_TOKEN, new FSMState(entryCreateNativeToken, executeTaskQ, null) },
          { STATE.CREATE_NATIVE_SESSION, new FSMState(entryCreateNativeSesion, executeTaskQ, null) },
          { STATE.GET_URL, new FSMState(entryGetUrl, executeTaskQ, null) },
          { STATE.DISP_WEB_VIEW, new FSMState(entryDispWebView, executeTaskQ, null) },
          { STATE.UPDATE_LOGIN, new FSMState(entryUpdateLogin, executeTaskQ, null) },
          { STATE.RESTORE_SAVE, new FSMState(entryRestoreSave, executeTaskQ, null) },
          { STATE.LOAD_RESOURCE, new FSMState(entryLoadResource, executeTaskQ, null) },
          { STATE.LOGIN, new FSMState(entryLogin, executeTaskQ, null) },
          { STATE.LOAD_SAVE_DATA, new FSMState(entryLoadSaveData, executeTaskQ, null) },
          { STATE.END, new FSMState() },
        });
        _fsm.setState(STATE.BOOT);
    }
    public TaskSystem.RESULT update()
    {
        _fsm.execute();

        // Reaching END reports SUCCEEDED even after a failure; the real outcome is decided in
        // end() from _isSeccess.
        if (_fsm.getCurState<STATE>() == STATE.END)
        {
            return TaskSystem.RESULT.SUCCEEDED;
        }
        else
        {
            return TaskSystem.RESULT.NONE;
        }
    }
    public void end()
    {
        if (_isSeccess)
        {
            succeed();
        }
        else
        {
            fail();
        }
    }

    // STATE
    void entryBoot(FSMSystem fsm)
    {
        addTasks(addDeleteSaveDataTasks);
    }
    void entryCreateNativeToken(FSMSystem fsm)
    {
        addTasks(addCreateNativeTokenTasks);
    }
    void entryCreateNativeSesion(FSMSystem fsm)
    {
        addTasks(addCreateNativeSessionTasks);
    }
    void entryGetUrl(FSMSystem fsm)
    {
        addTasks(addGetUpdateLoginUrlTasks);
    }
    void entryDispWebView(FSMSystem fsm)
    {
        addTasks(addDispWebViewTasks);
    }
    void entryUpdateLogin(FSMSystem fsm)
    {
        addTasks(addUpdateLoginTasks);
    }
    void entryRestoreSave(FSMSystem fsm)
    {
        // Two groups are queued in order: the server backup import first, then the UUID push. The
        // state advances only after both have drained.
        addTasks(addRestoreSaveDataTasks);
        addTasks(addSaveUUIDTasks);
    }
    void entryLoadResource(FSMSystem fsm)
    {
        addTasks(addLoadResourceTasks);
    }
    void entryLogin(FSMSystem fsm)
    {
        addTasks(addLoginTasks);
    }
    void entryLoadSaveData(FSMSystem fsm)
    {
        addTasks(addLoadSaveDataTasks);
    }

    /// <summary>
    /// Always returns NONE. State changes happen only through fsm.next() once the queue is empty,
    /// so a state whose entry queued nothing advances on its first execute.
    /// </summary>
    FSMSystem.ACTION executeTaskQ(FSMSystem fsm)
    {
        _taskQ.execute();

        // タスクの終了チェック
        if (_taskQ.isEmpty)
        {
            fsm.next();
        }

        return FSMSystem.ACTION.NONE;
    }

    /// <summary>
    /// Returns without queueing when a failure has already occurred, or when the builder returns
    /// false. In both cases the queue stays empty, so the current state moves straight on.
    /// </summary>
    void addTasks(System.Func<TaskSystem.Tasks, bool> addTasksCB)
    {
        if(!_isSeccess)
        {
            return;
        }

        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        if(!addTasksCB(tasks))
        {
            return;
        }
        _taskQ.add(tasks);
    }
    /// <summary>
    /// Deletes the save and UUID files, clears their buffers in LocalSaveDataManager and clears the
    /// in-memory GUID, so the takeover starts from empty local data.
    /// </summary>
    bool addDeleteSaveDataTasks(TaskSystem.Tasks tasks)
    {
        tasks.Add(new Task(() => {
            var dm = DataManager.getInstance();
            var fm = FileManager.getInstance();
            var lsdm = LocalSaveDataManager.getInstance();

            string uuidPath = DataManager.uuidDataPath;
            string savePath = DataManager.saveDataPath;
            fm.del(savePath);
            fm.del(uuidPath);
            lsdm.clearBuf(savePath);
            lsdm.clearBuf(uuidPath);
            dm.uuid.uuid.clearGuid();

            return;
        }));

        return true;
    }
    bool addCreateNativeTokenTasks(TaskSystem.Tasks tasks)
    {
        if (!_isSeccess)
        {
            return false;
        }

        var dm = DataManager.getInstance();

        // Captured by the first lambda's pullUuid callback and polled by the second lambda, which
        // returns SUCCEEDED once the pull has called back.
        bool isEnd = false;
        tasks.Add(new Task(
            () =>
            {
                dm.pullUuid(() => {
                    isEnd = true;

                    return;
                });

                return;
            },
            () =>
            {
                return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.NONE;
            },
            () =>
            {
                // 取得した暗証番号を設定.
                var uuid = dm.uuid.uuid;
                // Makes sure a GUID exists when the pulled UUID is not valid, because the session
                // step sends uuid.guid.
                if (!uuid.isValid)
                {
                    uuid.generateGuid();
                }

                return;
            }
        ));

        // 引継ぎ認証トークンの作成
        {
            // Queued in the same group after the UUID task, so the token request follows the UUID
            // pull.
            var api = new NetworkApiAuthCreateNativeToken();
            api.failConnectCallback = (request, response) =>
            {
                _isSeccess = false;

                return;
            };
            tasks.Add(new NetworkApiTask(api));
        }

        return true;
    }
    bool addCreateNativeSessionTasks(TaskSystem.Tasks tasks)
    {
        if(!_isSeccess)
        {
            return false;
        }

        var dm = DataManager.getInstance();

        // 引継ぎセッション開始トークンの作成
        {
            // Values are read when CREATE_NATIVE_SESSION is entered, after the token state's queue
            // has drained.
            Auth auth = dm.auth.get();
            Uuid uuid = dm.uuid.uuid;

            var api = new NetworkApiBridgeCreateNativeSession();
            api.uuid = uuid.guid;
            api.nativeToken = auth.nativeToken;
            api.failConnectCallback = (request, response) =>
            {
                _isSeccess = false;

                return;
            };
            tasks.Add(new NetworkApiTask(api));
        }

        return true;
    }
    bool addGetUpdateLoginUrlTasks(TaskSystem.Tasks tasks)
    {
        // ログイン更新URLの取得
        {
            // This builder does not check _isSeccess itself, because addTasks already returns
            // early after a failure.
            var api = new NetworkApiAuthGetUpdateLoginUrl();
            api.failConnectCallback = (request, response) =>
            {
                _isSeccess = false;

                return;
            };
            tasks.Add(new NetworkApiTask(api));
        }

        return true;
    }
    bool addDispWebViewTasks(TaskSystem.Tasks tasks)
    {
        var dm = DataManager.getInstance();	

        // webview open
        {
            Auth auth = dm.auth.get();
            Uuid uuid = dm.uuid.uuid;

            // Builds the update-login URL with the UUID and device type as query parameters and
            // opens it outside the app.
            CommonDialogWebViewParam param = new CommonDialogWebViewParam(auth.updateLoginUrl);
            param.addGetParam("UUID", uuid.guid);
            param.addGetParam("type", Device.CUR_TYPE_STR);

            Application.OpenURL(param.url);
        }

        // The single-button dialog holds the flow until the user confirms that registration is
        // finished. Its task builder's return value decides whether anything is queued.
        CommonDialogSingleButtonParam param2 = new CommonDialogSingleButtonParam();
        param2.titleLabel = _getLocale("TakeoverCheckTitle");
        param2.contentLabel = _getLocale("TakeoverCheckRegistFinish");
        param2.button.label = _getLocale("TakeoverCheckOK");
        return BootUIUtils.addCommonDialogSingleButtonTasks(tasks, param2);
    }
    bool addUpdateLoginTasks(TaskSystem.Tasks tasks)
    {
        // ログイン更新
        {
            var api = new NetworkApiAuthUpdateLogin();
            api.failConnectCallback = (request, response) =>
            {
                _isSeccess = false;

                return;
            };
            tasks.Add(new NetworkApiTask(api));
        }

        return true;
    }
    bool addRestoreSaveDataTasks(TaskSystem.Tasks tasks)
    {
        // Set only in the import completion callback, and polled by the second lambda.
        bool importEnd = false;
        tasks.Add(new Task(
            () =>
            {
                var dm = DataManager.getInstance();

                // セーブデータの復元
                Auth auth = dm.auth.get();
                // Raises NOT_FOUND_SAVEDATA when the auth data holds no save data.
                if (auth.saveData == null)
                {
                    // ここには来ないけどロジック的にありえるので作ってみる
                    ErrorManager.getInstance().error(ErrorManager.ERROR.NOT_FOUND_SAVEDATA);
                }

                dm.importServerBackup(auth.saveData, () => {
                    // Clears the stored save data once the import has completed.
                    auth.saveData = null;    // 初期化

                    importEnd = true;

                    return;
                });

                return;
            },
            () =>
            {
                return importEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.NONE;
            }
        ));

        return true;
    }
    bool addSaveUUIDTasks(TaskSystem.Tasks tasks)
    {
        bool isEnd = false;
        tasks.Add(new Task(
            () =>
            {
                // Reset at the start of the task so the poll waits for this push's callback.
                isEnd = false;

                var dm = DataManager.getInstance();

                dm.pushAndFlushUuid(() => {
                    isEnd = true;

                    return;
                });

                return;
            },
            () =>
            {
                return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.NONE;
            }
        ));

        return true;
    }
    bool addLoadResourceTasks(TaskSystem.Tasks tasks)
    {
        // TakeOverTask runs TitleStartTask as a subtask in TAKE_OVER mode, and _startLoading is
        // called at this point, on state entry.
        tasks.Add(new TitleStartTask(
            null,
            null,
            TitleStartTask.MODE.TAKE_OVER,
            _startLoading(),
            null,
            null
        ));

        return true;
    }
    bool addLoginTasks(TaskSystem.Tasks tasks)
    {
        // Unlike the earlier API calls, no failConnectCallback is set here, so this step leaves
        // _isSeccess unchanged.
        var api = new NetworkApiAuthLogin();
        tasks.Add(new NetworkApiTask(api));

        return true;
    }
    /// <summary>
    /// Queues three tasks in order: push notification activation, billing setup and the data pull.
    /// </summary>
    bool addLoadSaveDataTasks(TaskSystem.Tasks tasks)
    {
        // プッシュ通知初期化.
        tasks.Add(new Task(
            () =>
            {
                var pushMgr = PushNotificationManager.getInstance();

                // When activation yields a notification id, it is sent to the server with a
                // NetworkApiAuthSetNotificationData request.
                pushMgr.activation(
                    (notificationId) =>
                    {
                        var api = new NetworkApiAuthSetNotificationData();
                        api.notificationId = notificationId;
                        api.addRequest();

                        return;
                    }
                );

                return;
            },
            null,
            null
        ));

        // 課金初期化
        tasks.Add(new Task(
            () =>
            {
                var billingMgr = BillingManager.getInstance();

                // Billing setup is skipped entirely when purchases are disabled.
                if(!billingMgr.enabledBuy)
                {
                    return;
                }

                var player = DataManager.getInstance().player.getMine();

                var dm = DataManager.getInstance();

                var datas = dm.masterProduct.getDatas();
                // Copies the master product list into an array. An entry that is not a
                // MasterProduct becomes null through the "as" cast.
                MasterProduct[] masterProducts = new MasterProduct[datas.Count];
                for (int i = 0; i < datas.Count; i++)
                {
                    masterProducts[i] = datas[i] as MasterProduct;
                }

                billingMgr.setCallback(BillingReceiver.Response.INIT, null);
                // Once purchases are restored, finishBuy is called for every master product id,
                // provided buying is still enabled at that point.
                billingMgr.setCallback(BillingReceiver.Response.RESTORED, () =>
                {
                    if (!billingMgr.enabledBuy)
                    {
                        return;
                    }

                    foreach (MasterProduct data in masterProducts)
                    {
                        billingMgr.finishBuy(data.productId);
                    }

                    return;
                });
                billingMgr.initProducts(masterProducts, player.publicKey);

                return;
            },
            null,
            null
        ));

        // リソース取得.
        bool isEnd = false;
        tasks.Add(new Task(
            () =>
            {
                isEnd = false;

                // Pulls player, ranking, dungeon, system and news data in one request. The task
                // succeeds when the pull callback sets isEnd.
                var types = new DataManager.TYPE[] {
                    DataManager.TYPE.PLAYER,
                    DataManager.TYPE.RANKING,
                    DataManager.TYPE.DUNGEON,
                    DataManager.TYPE.SYSTEM,
                    DataManager.TYPE.NEWS,
                };

                List<DataManager.PullParam> pullParams = new List<DataManager.PullParam>();
                foreach (var t in types)
                {
                    var pullParam = new DataManager.PullParam();
                    pullParam.pullType = t;

                    pullParams.Add(pullParam);
                }

                var dm = DataManager.getInstance();

                // clearGuid runs right after pull is called, not in its completion callback.
                dm.pull(() =>
                {
                    isEnd = true;

                    return;
                }, null, pullParams.ToArray());

                // UUIDを初期化しておく.
                dm.uuid.uuid.clearGuid();


                return;
            },
            () =>
            {
                return isEnd ? TaskSystem.RESULT.SUCCEEDED : TaskSystem.RESULT.NONE;
            }
        ));

        return true;
    }
    /// <summary>
    /// Called from end() when _isSeccess is still true; a null callback is skipped.
    /// </summary>
    void succeed()
    {
        if (_succeedCB == null)
        {
            return;
        }

        _succeedCB();
    }
    /// <summary>
    /// Called from end() after any failure recorded in _isSeccess; a null callback is skipped.
    /// </summary>
    void fail()
    {
        if (_failCB == null)
        {
            return;
        }

        _failCB();
    }
}
