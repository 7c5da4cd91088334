/*
 * Runs the title screen's startup flow as a state machine that Update ticks every frame. The
 * public start methods only act from IDLE. Each state's entry handler fills the shared _taskQ with
 * work, and execTaskQ moves the machine to the state linked in init once that queue is empty.
 * Callers hook into state changes through setEntryCallback and setExitCallback, which
 * entryAllState and exitAllState replay. Awake must create the per-state lists before init clears
 * them and before any callback is registered. Progress reported through progressNotification is
 * read back through the getLoading getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タイトルコントローラー.
/// </summary>
public class TitleController : MonoBehaviour {
  //=========================================================================//
  // 定数、列挙、構造体.
  //=========================================================================//
  // ステート.
  public enum STATE {
    /// <summary>
    /// Each value is cast to int and used as an index into the callback arrays, which are sized by
    /// the member count, so the values must stay contiguous from zero.
    /// </summary>
    START,
    IDLE,
    LOAD,
    SAVE,
    FINISH,
    TAKE_OVER,
    REPAYMENT,
  };

  //=========================================================================//
  // 変数.
  //=========================================================================//
  [SerializeField]
  private CSVObj _bootLocale;

  /// <summary>
  /// One slot per STATE. Every slot stays null until Awake fills it with an empty list.
  /// </summary>
  private List<Action>[] _entryStateActionList
    = new List<Action>[EnumExtension.Length<STATE>()];
  private List<Action>[] _exitStateActionList
    = new List<Action>[EnumExtension.Length<STATE>()];

  // ステートマシン.
  private FSMSystem _fsm = new FSMSystem();

  // タスクキュー.
  private TaskQueue _taskQ = new TaskQueue();

  // ローディング情報.
  private int _cur = 0;
  /// <summary>
  /// _cur and _max are stored exactly as reported; nothing here checks that cur stays within max.
  /// </summary>
  private int _max = 0;
  /// <summary>
  /// A fraction that getLoadingPer scales to a percentage.
  /// </summary>
  private float _per = 0.0f;

  //=========================================================================//
  // プロパティ.
  //=========================================================================//
  public STATE getState() {
    // The state is read from the FSM on every call; no copy is kept here.
    return this._fsm.getCurState<STATE>();
  }

  /// <summary>
  /// 通常ロードを開始.
  /// </summary>
  public void startLoad() {
    // Requests made in any state other than IDLE are silently ignored, so a repeated call while
    // loading cannot restart the flow.
    if (this.getState() != STATE.IDLE) {
      return;
    }
    // Entering LOAD runs entryLoad, which queues the login and data-pull tasks.
    this._fsm.setState(STATE.LOAD);
  }

  /// <summary>
  /// 終了.
  /// </summary>
  public void finish() {
    // As with startLoad, this only works from IDLE. FINISH has no execute handler and links to
    // itself, so the machine stays there.
    if (this.getState() != STATE.IDLE) {
      return;
    }
    this._fsm.setState(STATE.FINISH);
  }

  /// <summary>
  /// 引き継ぎを開始.
  /// </summary>
  public void startTakeOver() {
    // Only from IDLE; entryTakeOver queues the TakeOverTask, and the state links to FINISH.
    if (this.getState() != STATE.IDLE) {
      return;
    }
    this._fsm.setState(STATE.TAKE_OVER);
  }

  /// <summary>
  /// 返金を開始.
  /// </summary>
  public void startRepayment() {
    // Only from IDLE. The REPAYMENT state links back to IDLE, so the other start methods become
    // usable again once its queue drains.
    if (this.getState() != STATE.IDLE) {
      return;
    }
    this._fsm.setState(STATE.REPAYMENT);
  }

  public uint getLoadingCur() {
    return (uint)this._cur;
  }
  public uint getLoadingMax() {
    return (uint)this._max;
  }
  public uint getLoadingPer() {
    // Truncates rather than rounds. For example, 0.375f becomes 37.5 and is cast to 37.
    return (uint)(this._per * 100.0f);
  }

  //=========================================================================//
  // public関数.
  //=========================================================================//
  public void init(STATE idleNext = STATE.LOAD) {
    // ステート毎のActionリストを初期化.
    foreach (var actions in this._entryStateActionList) {
      // The lists are created in Awake, so init must run after Awake. Any callbacks registered
      // before this call are dropped.
      actions.Clear();
    }
    // Only IDLE's link depends on idleNext. The other links are: START to IDLE, LOAD to SAVE, SAVE
    // to FINISH, TAKE_OVER to FINISH, REPAYMENT to IDLE, and FINISH to itself. IDLE and FINISH
    // have no execute handler, so they never advance through execTaskQ.
    foreach (var actions in this._exitStateActionList) {
      actions.Clear();
    }

    // ステートイベント定義.
    this._fsm.init(new Dictionary<STATE, FSMSystem.LinkedState<STATE>>() {
      {
        STATE.START, new FSMSystem.LinkedState<STATE>(
          new FSMState(
            this.entryStart,
            this.execTaskQ,
            this.exitAllState
          ), STATE.IDLE
        )
      },
      {
        STATE.IDLE, new FSMSystem.LinkedState<STATE>(
          new FSMState(
            this.entryAllState,
            null,
            this.exitAllState
          ), idleNext
        )
      },
      {
        STATE.LOAD, new FSMSystem.LinkedState<STATE>(
          new FSMState(
            this.entryLoad,
            this.execTaskQ,
            this.exitAllState
          ), STATE.SAVE
        )
      },
      {
        STATE.SAVE, new FSMSystem.LinkedState<STATE>(
          new FSMState(
            this.entrySave,
            this.execTaskQ,
            this.exitAllState
          ), STATE.FINISH
        )
      },
      {
        STATE.FINISH, new FSMSystem.LinkedState<STATE>(
          new FSMState(
            this.entryAllState,
            null,
            this.exitAllState
          ), STATE.FINISH
        )
      },
      {
        STATE.TAKE_OVER, new FSMSystem.LinkedState<STATE>(
          new FSMState(
            this.entryTakeOver,
            this.execTaskQ,
            this.exitAllState
          ), STATE.FINISH
        )
      },
      {
        STATE.REPAYMENT, new FSMSystem.LinkedState<STATE>(
          new FSMState(
            this.entryRepayment,
            this.execTaskQ,
            this.exitAllState
          ), STATE.IDLE
        )
      },
    });
  }

  /// <summary>
  /// Nothing prevents duplicates, so a callback added twice runs twice. Callbacks run in
  /// registration order. Register after init, because init clears these lists.
  /// </summary>
  public void setEntryCallback(STATE state, Action callback) {
    this._entryStateActionList[(int)state].Add(callback);
  }

  /// <summary>
  /// Exit callbacks are keyed by the state being left, because exitAllState indexes with the FSM's
  /// current state.
  /// </summary>
  public void setExitCallback(STATE state, Action callback) {
    this._exitStateActionList[(int)state].Add(callback);
  }

  /// <summary>
  /// ローディング通知.
  /// </summary>
  public void progressNotification(int cur, int max, float per) {
    // Passed as a delegate to TitleStartTask and wrapped for TakeOverTask, so their progress
    // reaches the getters.
    this._cur = cur;
    this._max = max;
    this._per = per;
  }

  public void end() {
    // Cuts the shared queue short. Whether the FSM then advances is decided by the next execTaskQ
    // call, which checks isEmpty.
    this._taskQ.forceEnd();
  }

  /// <summary>
  /// ブートロケールから文字列を取得.
  /// </summary>
  public string getLocale(string key) {
    // Linear scan of the boot-locale CSV. Column 0 is the key and column 1 the text, and the first
    // matching row wins.
    foreach (CSVObj.Row row in this._bootLocale.rows) {
      if (row.values[0] == key) {
        return row.values[1];
      }
    }
    // Returned when no row's first column equals the key.
    return string.Empty;
  }

  //=========================================================================//
  // private関数.
  //=========================================================================//
  /// <summary>
  /// 生成時.
  /// </summary>
  private void Awake() {
    {
      // Iterates the enum's actual values, so every index used by setEntryCallback gets a list.
      var states = EnumExtension.Values<STATE>();
      for (int i = 0; i < states.Length; ++i) {
        int index = (int)states[i];
        this._entryStateActionList[index] = new List<Action>();
        this._exitStateActionList[index] = new List<Action>();
      }
    }
  }

  /// <summary>
  /// 初期化.
  /// </summary>
  private void Start() {
    // ブートロケール未設定はエラー.
    Sys.assert(this._bootLocale != null, "bootLocale is null.");
  }

  /// <summary>
  /// 更新.
  /// </summary>
  private void Update() {
    this._fsm.execute();
  }

  /// <summary>
  /// 全ステート共通 エントリイベント.
  /// </summary>
  private void entryAllState(FSMSystem fsm) {
    // Indexes by the FSM's current state, so one handler serves every state that uses it.
    this.execStateCallback(
      (int)fsm.getCurState<STATE>(), this._entryStateActionList);
  }

  /// <summary>
  /// 全ステート共通 イグジットイベント.
  /// </summary>
  private void exitAllState(FSMSystem fsm) {
    // Every state uses this as its exit handler, so exit callbacks fire for all transitions.
    this.execStateCallback(
      (int)fsm.getCurState<STATE>(), this._exitStateActionList);
  }

  /// <summary>
  /// ステートコールバック実行.
  /// </summary>
  private void execStateCallback(int state, List<Action>[] callbacks) {
    List<Action> callback = callbacks[state];
    // Guards against slots that Awake has not filled. Null entries inside a list are skipped one
    // by one below.
    if (callback == null) {
      return;
    }
    callback.ForEach((cb) => {
      if (cb == null) {
        return;
      }
      // Runs synchronously in list order on the FSM's update.
      cb();
    });
  }

  /// <summary>
  /// スタートエントリ.
  /// </summary>
  private void entryStart(FSMSystem fsm) {
    // エントリイベントを実行.
    this.entryAllState(fsm);

    // タスクをキューイング.
    // WindowsPCや旧OS等VorbisがBGMに使われているデバイスで読み込みに失敗するケースを考慮し、ここで鳴らしておく.
    this._taskQ.add(
      new WaitTimeTask(0.5f),
      new Task(
        () => {
          // Runs only after the WaitTimeTask of 0.5 ahead of it in the same add call has finished.
          SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
          soundMgr.pushThemeBGM();
        }
      )
    );
    // オフライン判定(簡易).
    this._taskQ.add(
      new Task(
        () => {
          // オフライン.
          if (!NetworkUtils.isConnected()) {
            // The task only reports the condition to ErrorManager and then returns. What happens
            // next is left to ErrorManager.
            SingletonBase<ErrorManager>.getInstance().error(
              ErrorManager.ERROR.NOT_ONLINE
            );
          }
        }
      )
    );
    // リソースダウンロードの空き容量判定(簡易).
    this._taskQ.add(
      new Task(
        () => {
          // 容量不足.
          if (NetworkProcessResourceDownload.isDiskCapacityLack()) {
            // Like the offline check, a lack of disk space is only reported; this task does not
            // remove later queue entries.
            SingletonBase<ErrorManager>.getInstance().error(
              ErrorManager.ERROR.RESOURCE_DL_SPACE_NO_LONGER
            );
          }
        }
      )
    );
  }

  /// <summary>
  /// ロードエントリ.
  /// </summary>
  private void entryLoad(FSMSystem fsm) {
    // エントリイベントを実行.
    this.entryAllState(fsm);

    // タスクをキューイング.
    // OTAアップデート、コアリソース更新 + AuthLogin + (PreCacheResource) + PushNotification設定 + プレイヤー情報取得.
    this._taskQ.add(
      new TitleStartTask(
        mode:TitleStartTask.MODE.MINIMUM,
        progressNotification:this.progressNotification,
        onInit:null,
        onEnd:null
      ),
      new NetworkApiTask(new NetworkApiAuthLogin()),
      new Task(
        () => {
          PushNotificationManager pushNotificationMgr
            = SingletonBaseWithGameObject<PushNotificationManager>.getInstance();
          // When push notifications are inactive, no registration request is sent and the task
          // simply ends.
          if (!pushNotificationMgr.isActive()) {
            return;
          }

          // The id arrives through this callback, and the registration request is created and sent
          // from inside it.
          pushNotificationMgr.activation(
            (notificationId) => {
              // PushNotification登録
              new NetworkApiAuthSetNotificationData() {
                notificationId = notificationId,
              }.addRequest();
            }
          );
        }
      )
    );
    // PLAYER is fetched through a separate DataGet API after login, ahead of the pull tasks below.
    NetworkApiDataGet networkApi0 = new NetworkApiDataGet();
    networkApi0.addDataType(DataManager.TYPE.PLAYER);
    this._taskQ.add(
      new NetworkApiTask(networkApi0)
    );

    // 確実に取得したい情報.
    {
      // PLAYER gets its own PullDataTask, queued before the parallel block, so later steps can
      // rely on player data.
      DataManager.TYPE[] pullTypes = new DataManager.TYPE[] {
        DataManager.TYPE.PLAYER,
      };
      List<DataManager.PullParam> paramList = new List<DataManager.PullParam>();
      foreach (DataManager.TYPE type in pullTypes) {
        DataManager.PullParam param = new DataManager.PullParam();
        param.pullType = type;
        paramList.Add(param);
      }
      this._taskQ.add(new PullDataTask(paramList.ToArray()));
    }
    // できれば取得したい情報.
    {
      // These four types share one PullDataTask, which addBillingConnectTask places behind or
      // beside the billing work.
      DataManager.TYPE[] pullTypes = new DataManager.TYPE[] {
        DataManager.TYPE.DUNGEON,
        DataManager.TYPE.RANKING,
        DataManager.TYPE.NEWS,
        DataManager.TYPE.SYSTEM,
      };
      List<DataManager.PullParam> paramList = new List<DataManager.PullParam>();
      foreach (DataManager.TYPE type in pullTypes) {
        DataManager.PullParam param = new DataManager.PullParam();
        param.pullType = type;
        paramList.Add(param);
      }
      // パラレルで行う.
      TaskSystem.Tasks tasks = new TaskSystem.Tasks();
      // 課金各アイテムの販売情報取得 + 課金処理リトライループ処理.
      this.addBillingConnectTask(tasks, new PullDataTask(paramList.ToArray()));
      // The whole Tasks group occupies one slot in _taskQ, so the news fetch below waits for all
      // of it.
      this._taskQ.add(tasks);
    }
    // Runs before the nested queue below, so the unread check sees the freshly fetched news list.
    this._taskQ.add(
      new NetworkApiTask(new NetworkApiNewsGetList())
    );
    {
      // This nested queue initially holds only the check task. That task appends the notice dialog
      // to the same nested queue at run time, so the dialog is shown only when every condition
      // passes.
      TaskQueue taskQ = new TaskQueue();
      taskQ.add(
        new Task(
          () => {
            // チュートリアルガチャ未プレイなら読まない.
            bool isPlayed = SingletonBase<DataManager>.getInstance().player.getMine().
                                     playerTutorialState.isComplete(
                                       TutorialDef.ID.GACHA_TUTORIAL_ID);
            // Without the gacha tutorial completed, no dialog is appended and the nested queue
            // ends.
            if (!isPlayed) {
              return;
            }
            // チュートリアル未クリアなら見ない.
            bool isComplete = SingletonBase<DataManager>.getInstance().player.
                                                         getMine().playerTutorialState.
                                                         isTutorialEnd;
            // The tutorial as a whole must also be finished.
            if (!isComplete) {
              return;
            }
            // 未読が存在しなければしない.
            bool isExist = false;
            DataManager dataMgr = SingletonBase<DataManager>.getInstance();
            foreach (var pair in dataMgr.news.getAll()) {
              if (pair.Value.isRead) {
                continue;
              }
              isExist = true;
              break;
            }
            // The search stops at the first unread item. One unread item is enough to show the
            // list.
            if (!isExist) {
              return;
            }
            // For example, a player who has finished both tutorials and has one unread news item
            // gets the notice dialog here.
            taskQ.add(new GameMainWaitDialogTask(new NoticeListDialogParam()));
          }
        )
      );
      this._taskQ.add(taskQ);
    }
  }

  /// <summary>
  /// 課金トランザクションのための通信.
  /// </summary>
  private void addBillingConnectTask(TaskSystem.Tasks tasks, ITask paraTask) {
    // This queue starts with only BillingConnectTask. The task's init body decides at run time
    // which dialogs, billing work and paraTask get appended after it.
    TaskQueue taskQ = new TaskQueue();
    Task.TaskInit BillingConnectTask = new Task.TaskInit(
      () => {
        // When purchasing is forbidden, nothing more is appended, so this queue ends without ever
        // running paraTask.
        if (BillingManager.forbid) {
          return;
        }
        // 課金許可判定.
        BillingManager billingMgr = SingletonBaseWithGameObject<BillingManager>.getInstance();
        // Captured by the closures below; bridgeTransId being non-zero selects the refund dialogs.
        Player player = SingletonBase<DataManager>.getInstance().player.getMine();
        TaskSystem subTasks = new TaskSystem();
        MasterLocaleDriver masterLocaleDriver =
          SingletonBase<DataManager>.getInstance().masterLocale;
        // 返金有りなのに課金可能領域ではない場合のメッセージ.
        CommonDialogSingleButtonParam alertDialogParam = new CommonDialogSingleButtonParam();
        // Both dialogs are built up front but are queued only when bridgeTransId is non-zero.
        // Their text comes from the master locale.
        alertDialogParam.titleLabel = masterLocaleDriver.get(LocaleDef.TITLE.TITLE_600).msg;
        string alert = masterLocaleDriver.get(LocaleDef.TITLE.TITLE_601).msg;
        alert += masterLocaleDriver.get(LocaleDef.TITLE.TITLE_603).msg;
        alertDialogParam.contentLabel = alert;
        alertDialogParam.button.label = masterLocaleDriver.get(LocaleDef.COMMON.COMMON_006).msg;
        // 課金可能領域で返金継続を促すメッセージ.
        CommonDialogDoubleButtonParam alertSelectDialogParam =
          new CommonDialogDoubleButtonParam();
        alertSelectDialogParam.titleLabel = masterLocaleDriver.get(LocaleDef.TITLE.TITLE_600).msg;
        alertSelectDialogParam.contentLabel =
          masterLocaleDriver.get(LocaleDef.TITLE.TITLE_604).msg;
        alertSelectDialogParam.rightButton.label =
          masterLocaleDriver.get(LocaleDef.TITLE.TITLE_605).msg;
        // Accepting moves to the title section and force-ends this billing queue, which abandons
        // whatever is still queued after the dialog, including paraTask.
        alertSelectDialogParam.rightButton.callback =
          () => {
            // OKならタイトル遷移.
            SingletonBaseWithGameObject<SectionManager>.getInstance().moveToTitle();
            taskQ.forceEnd();
          };
        alertSelectDialogParam.leftButton.label =
          masterLocaleDriver.get(LocaleDef.TITLE.TITLE_606).msg;
        // When buying is disabled, only the optional refund dialogs and then paraTask are queued,
        // in that order.
        if (!billingMgr.enabledBuy) {
          if (player.bridgeTransId != 0) {
            taskQ.add(new GameMainWaitDialogTask(alertDialogParam));
            taskQ.add(new GameMainWaitDialogTask(alertSelectDialogParam));
          }
          taskQ.add(paraTask);
        } else {
          TaskQueue billingConnectTask = new TaskQueue();
          DataManager dataMgr = SingletonBase<DataManager>.getInstance();
          List<AbstractData> productDatas = dataMgr.masterProduct.getDatas();
          // The 'as' cast turns any entry that is not a MasterProduct into null in this array.
          MasterProduct[] masterProducts = new MasterProduct[productDatas.Count];
          for (int i = 0; i < productDatas.Count; ++i) {
            masterProducts[i] = productDatas[i] as MasterProduct;
          }
          // 販売情報受信後にリストア.
          ITask restoreTask = null;
          // Fires on the GOT_PRODUCTS response. For each product whose restore returns true, it
          // builds a sub-queue that calls restore again and then creates a shop deposit. On
          // success, that sub-queue is extended by addBillingRestoreConnectTask.
          restoreTask = billingMgr.createResponseTask(
            BillingReceiver.Response.GOT_PRODUCTS,
            null,
            () => {
              productDatas.ForEach(
                (productData) => {
                  MasterProduct masterProduct = productData as MasterProduct;
                  if (!billingMgr.restore(masterProduct.productId)) {
                    return;
                  }
                  TaskQueue billingRestoreConnectTask = new TaskQueue();
                  billingRestoreConnectTask.add(
                    new Task(
                      () => {
                        // リストア.
                        billingMgr.restore(masterProduct.productId);
                      }
                    )
                  );
                  NetworkApiShopDepositCreate networkApiShopDepositCreate =
                    new NetworkApiShopDepositCreate();
                  networkApiShopDepositCreate.productId = masterProduct.productId;
                  networkApiShopDepositCreate.successConnectCallback =
                    delegate(NetworkRequest request, NetworkResponse response) {
                      this.addBillingRestoreConnectTask(
                        billingRestoreConnectTask, masterProduct.productId);
                    };
                  billingRestoreConnectTask.add(
                    new NetworkApiTask(networkApiShopDepositCreate)
                  );
                  // Appended while billingConnectTask is already running, so these sub-queues run
                  // after restoreTask in the same queue.
                  billingConnectTask.add(billingRestoreConnectTask);
                }
              );
            });
          billingConnectTask.add(restoreTask);
          // 通った.画面に組み込む.
          billingMgr.setCallback(
            BillingReceiver.Response.SUCCESS_SERVER_CONNECT,
            () => {
              // Once the server connect succeeds, the refund dialogs are queued on the outer taskQ
              // and billingConnectTask is force-ended.
              if (player.bridgeTransId != 0) {
                taskQ.add(new GameMainWaitDialogTask(alertDialogParam));
                taskQ.add(new GameMainWaitDialogTask(alertSelectDialogParam));
              }
              // ここで強制終了させることによりcallbackの2重呼び出しを防ぐ.
              billingConnectTask.forceEnd();
            });
          // リストアして、レスポンス確認.
          billingMgr.initProducts(masterProducts, player.publicKey);
          // subTasks holds the billing queue and paraTask together and is queued as a single step
          // after BillingConnectTask.
          subTasks.add(billingConnectTask);
          subTasks.add(paraTask);
          taskQ.add(subTasks);
          // Runs after subTasks. It calls finishBuy for every product unless purchasing became
          // forbidden or disabled in the meantime.
          taskQ.add(
            new Task(
              () => {
                if (BillingManager.forbid || !billingMgr.enabledBuy) {
                  return;
                }
                foreach (MasterProduct masterProduct in masterProducts) {
                  billingMgr.finishBuy(masterProduct.productId);
                }
              }
            )
          );
        }
      }
    );
    // The single seed task; its init body builds the rest of taskQ when the queue reaches it.
    taskQ.add(
      new Task(BillingConnectTask)
    );
    // Joins the Tasks group created in entryLoad, which _taskQ treats as one entry.
    tasks.Add(taskQ);
  }

  private void addBillingRestoreConnectTask(TaskQueue billingRestoreConnectTask,
      string productId) {
    BillingManager billingMgr =
      SingletonBaseWithGameObject<BillingManager>.getInstance();
    // The public key is destroyed before the bridgeTransId check, so this happens even when no
    // refund is pending.
    Player player = SingletonBase<DataManager>.getInstance().player.getMine();
    // リストアに成功した以上、publicKeyは不要.
    player.destroyPublicKey();
    // A value of zero means there is no pending refund transaction, so no update request is added.
    if (player.bridgeTransId == 0) {
      return;
    }
    // レシート存在判定.
    if (string.IsNullOrEmpty(billingMgr.lastReceipt)) {
      // リストアのレシートをServerに送信したが、返金にした後、
      // アプリアンインストで、課金状態を消した後でアプリを入れ直した
      // →酔いレシートが取れない.
      player.addBillingFinishTask(billingRestoreConnectTask);
      // Without a receipt, the sub-queue is handed to the player's billing-finish handling without
      // sending a deposit update.
      return;
    }
    NetworkApiShopDepositUpdate networkApiShopDepositUpdate =
      new NetworkApiShopDepositUpdate();
    // The update carries the pending transaction id, the product, and the billing manager's last
    // receipt and signature.
    networkApiShopDepositUpdate.bridgeTransId = player.bridgeTransId;
    networkApiShopDepositUpdate.productId = productId;
    networkApiShopDepositUpdate.purchase = billingMgr.lastReceipt;
    networkApiShopDepositUpdate.signature = billingMgr.lastSignature;
    networkApiShopDepositUpdate.successConnectCallback =
      delegate(NetworkRequest request, NetworkResponse response) {
        // 課金完了通知に移行.
        billingMgr.finishBuy(productId);
        // The purchase is finished before the sub-queue is handed to the player, so the finish
        // call precedes the finish-task handling.
        player.addBillingFinishTask(billingRestoreConnectTask);
      };
    billingRestoreConnectTask.add(
      new NetworkApiTask(networkApiShopDepositUpdate)
    );
  }

  /// <summary>
  /// セーブエントリ.
  /// </summary>
  private void entrySave(FSMSystem fsm) {
    // エントリイベントを実行.
    this.entryAllState(fsm);

    {
      // This flag is shared by the init and update closures. Init resets it, so the task polls
      // until pullUuid reports completion.
      bool isEnd = false;
      // UUIDを取得.
      this._taskQ.add(
        new Task(
          init:() => {
            isEnd = false;
            DataManager dataMgr = SingletonBase<DataManager>.getInstance();
            dataMgr.pullUuid(
              onFinished:() => {
                isEnd = true;
              }
            );
          },
          update:() => {
            // Polled on every queue update. The task stays current until onFinished sets the flag.
            return (isEnd == true) ? TaskSystem.RESULT.END : TaskSystem.RESULT.CONTINUE;
          }
        )
      );
    }
    {
      // A separate flag for the save step, so a completed pull cannot end this task early.
      bool isEnd = false;
      // UUIDを保存.
      this._taskQ.add(
        new Task(
          init:() => {
            isEnd = false;
            DataManager dataMgr = SingletonBase<DataManager>.getInstance();
            dataMgr.pushAndFlushUuid(
              onFinished:() => {
                isEnd = true;
              }
            );
          },
          update:() => {
            // The save task ends only after pushAndFlushUuid calls back, so FINISH is reached only
            // after the UUID has been flushed.
            return (isEnd == true) ? TaskSystem.RESULT.END : TaskSystem.RESULT.CONTINUE;
          }
        )
      );
    }
  }

  /// <summary>
  /// 引き継ぎエントリ.
  /// </summary>
  private void entryTakeOver(FSMSystem fsm) {
    // エントリイベントを実行.
    this.entryAllState(fsm);

    // 実行タスクを定義.
    this._taskQ.add(
      new TakeOverTask(
        succeedCB:null,
        failCB:() => {
          // エラーで終了.
          SingletonBase<ErrorManager>.getInstance().error(ErrorManager.ERROR.TAKE_OVER);
        },
        startLoading:() => {
          // Each call returns a fresh delegate that forwards to progressNotification, so take-over
          // progress shows in the loading getters.
          return new TitleStartTask.ProgressNotification(this.progressNotification);
        },
        getLocale:this.getLocale
      )
    );
  }

  /// <summary>
  /// 返金エントリ.
  /// </summary>
  private void entryRepayment(FSMSystem fsm) {
    this.entryAllState(fsm);

    // 実行タスクを定義.
    this._taskQ.add(
      new TitleStartTask(
        mode:TitleStartTask.MODE.ONLY_PRE_LOGIN,
        progressNotification:this.progressNotification,
        onInit:null,
        onEnd:null
      )
    );

    // クローズサポートとOTA.
    NetworkApiAuthCloseSupport networkApi = new NetworkApiAuthCloseSupport();
    // Its response is expected to fill the auth data that the next task reads closeSupportHtml
    // from.
    this._taskQ.add(new NetworkApiTask(networkApi));

    // HTML表示.
    this._taskQ.add(
      new Task(
        () => {
          AuthDriver auth = SingletonBase<DataManager>.getInstance().auth;
          string url = auth.get().closeSupportHtml;
          CommonDialogWebViewParam param = new CommonDialogWebViewParam(string.Empty, url, false);
          // The dialog is appended to _taskQ from inside a running task. This keeps the queue
          // non-empty, so the FSM does not leave REPAYMENT until the dialog task ends.
          this._taskQ.add(new SystemDialogTask(param));
        }
      )
    );
  }

  /// <summary>
  /// TaskQueue実行.
  /// </summary>
  private FSMSystem.ACTION execTaskQ(FSMSystem fsm) {
    // Runs on every update of a state that uses it. Entry handlers fill the queue before the first
    // call.
    this._taskQ.execute();

    // タスク完了したら次へ.
    if (this._taskQ.isEmpty) {
      // Moves to the state linked in init. That state's entry handler may refill _taskQ for the
      // next round.
      fsm.next();
    }

    // The return value is NONE in every case; advancing is done only through fsm.next().
    return FSMSystem.ACTION.NONE;
  }
}
