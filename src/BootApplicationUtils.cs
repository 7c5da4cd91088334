/*
 * Runs application startup as a coroutine: it first creates the manager singletons in a fixed
 * order, then runs loading tasks through a TaskQueue, one execute per frame, until the queue is
 * empty. The helpers wrap asynchronous loads and callback-style initialisers into Task objects
 * built from three lambdas: one starts the work, one reports FINISHED once a flag or handle says
 * the work is done, and one runs an optional end callback. warmupShader and createErrorManager
 * have the callback shapes these helpers accept.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// アプリケーションの起動処理用クラス
/// </summary>
public static partial class BootApplicationUtils
{
    //=========================================================================
    // 定数・定義
    //=========================================================================
    // なし

    //=========================================================================
    // 初期化
    //=========================================================================
    /// <summary>
    /// アプリケーション初期化開始
    /// </summary>
    public static IEnumerator initApp(MonoBehaviour scene) {
        //-------------------------------------------------
        // まずマネージャーのインスタンスを作る
        //-------------------------------------------------
        IEnumerator itr = instantiateManagers();
        // Pumps the nested enumerator by hand, passing each yielded value up so the caller's
        // coroutine waits on it too.
        while(itr.MoveNext()) {
            yield return itr.Current;
        }

        //-------------------------------------------------
        // マネージャー初期化開始
        //-------------------------------------------------
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        addLoadResTasks(scene, tasks);
        TaskQueue taskQ = new TaskQueue();
        taskQ.add(tasks);
        // Executes the queue once per frame and yields between calls; initApp completes when every
        // task has been removed.
        while(!taskQ.isEmpty) {
            taskQ.execute();
            yield return null;
        }
    }

    /// <summary>
    /// マネージャーのインスタンスを生成
    /// </summary>
    public static IEnumerator instantiateManagers() {

        // パーティトラック
        Partytrack.start(0, "YOUR_PARTYTRACK_APP_KEY");

        //-------------------------------------------------
        // 先にGameObjectが必要なマネージャーの生成
        // 
        // NOTE:順番によっては
        // Awake中にシングルトンが存在せずnullExceptionで落ちてしまうため
        // なるべくシーン配置依存関係をなくすよう上の階層から処理する
        //-------------------------------------------------
        FileManager.getInstance();
        ResourceManager.getInstance();
        NetworkProcessManager.getInstance();
        LocalSaveDataManager.getInstance();
        ServerSaveDataManager.getInstance();

        // マスターデータは要リソースなのでリソースマネージャの次
        MasterDataManager.getInstance();

        // サーバクライアントの前にデータマネージャー
        DataManager.getInstance();

        // 入力マネージャー
        InputReceiver.getInstance();
        InputAdapter.getInstance();

        // カメラマネージャー
        CameraManager.getInstance();

        //エフェクトマネージャー
        EffectManager.getInstance();

        // 課金マネージャー
        BillingManager.getInstance();

        // プッシュ通知マネージャー
        PushNotificationManager.getInstance();

        // UIボタンに付けるタグ保持用
        UIButtonTagManager.getInstance();

        // チュートリアルマネージャー
        NewTutorialManager.getInstance();

        // 協業
        URLSchemeManager.getInstance().init(UnityEngine.Object.FindObjectOfType<URLSchemeReceiver>());

        // A single yield: all managers are created within one frame, and the caller resumes on the
        // next.
        yield return null;
    }

    /// <summary>
    /// タスク追加 パック
    /// </summary>
    public static void addLoadResPackTasks(
        ITaskHolder tasks,
        PathDef.PACK_TYPE packType,
        Action<IHandle> onEnd = null
    )
    {
        // The first lambda starts the pack load and stores the handle, the second reports FINISHED
        // once the resource manager says that handle is loaded, and the third passes the handle to
        // onEnd.
        ResourceManager rm = ResourceManager.getInstance();
        // Captured by all three lambdas; it stays null until the first lambda runs.
        IHandle hdl = null;

        tasks.add(new Task(
            () => { hdl = rm.loadPackAsync<UnityEngine.Object>(packType); },
            () => { return rm.isLoaded(hdl) ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.NONE; },
            () => {
                if (onEnd != null) {
                    onEnd(hdl);
                }
            }
        ));
    }
    /// <summary>
    /// タスク追加 リソース
    /// </summary>
    private static void addLoadResourceTasks<T>(
            ITaskHolder tasks,
            PathDef.PACK_TYPE packType,
            string resName,
            Action<IHandle, T> onLoaded = null
        ) where T : UnityEngine.Object
    {
        ResourceManager rm = ResourceManager.getInstance();
        IHandle hdl = null;
        // Set when the load has answered: onLoaded may unload the handle (createErrorManager
        // does), after which the handle no longer reads as loaded.
        bool isLoaded = false;

        // Has no end lambda, so results reach the caller only through onLoaded.
        tasks.add(new Task(
            () => {
                hdl = rm.loadAsync(
                        packType,
                        resName,
                        (T res)=> {
                            isLoaded = true;
                            if (onLoaded != null) {
                                onLoaded(hdl, res);
                            }
                        }
                    );
            },
            () => { return isLoaded ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.NONE; },
            null
            ));
    }

    /// <summary>
    /// 初期化タスク追加
    /// </summary>
    private static void addInitProcTasks(
            ITaskHolder tasks,
            Action<Action> initProc,
            Action onEnd = null
        )
    {
        // initProc receives a completion action, and the task reports FINISHED only after initProc
        // has called it; onEnd then runs from the third lambda.
        bool isEnd = false;
        tasks.add(new Task(
            () => initProc(
                    () => { isEnd = true;}
                ),
            () => { return isEnd ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.NONE; },
            () => {
                if (onEnd != null) {
                    onEnd();
                }
            }
            ));
    }

    //=========================================================================
    // 操作
    //=========================================================================
    /// <summary>
    /// シェーダウォームアップ
    /// </summary>
    static void warmupShader(IHandle hdl)
    {
        // Its IHandle parameter is unused and exists only so the method matches the onEnd shape of
        // addLoadResPackTasks.
        Shader.WarmupAllShaders();
    }

    /// <summary>
    /// エラーマネージャ生成
    /// </summary>
    private static void createErrorManager(IHandle hdl, ErrorMessages errorMsg)
    {
        // Matches the onLoaded shape for an ErrorMessages load: it sets up the controller with the
        // messages, hands its errorExec to ErrorManager, and finally unloads the handle.
        ErrorController errCtrl = ErrorController.getInstance();
        errCtrl.init(errorMsg);
        ErrorManager.getInstance().init(errCtrl.errorExec);
        ResourceManager.getInstance().unload(hdl);
    }
}
