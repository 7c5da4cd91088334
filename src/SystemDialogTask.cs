/*
 * Runs one system dialog as a task and, after it closes, any follow-up tasks. Each constructor
 * selects the overlay display method that matches the parameter type and wraps param.onEnd so
 * closing the dialog sets _isEndDialog. init shows the dialog at most once; update drives the
 * queued tasks and reports FINISHED only when the queue is empty and the dialog has ended; end
 * force-ends whatever is still queued.
 */
using System;

/*===========================================================================*/
/// <summary>
/// 共通ダイアログのタスク
/// </summary>
/// <remarks>
/// ダイアログ表示の順番待ちはキューで行うが、結果待ちは１つずつ監視
/// </remarks>
public class SystemDialogTask : ITask {

    //=========================================================================
    // 定数・定義
    //=========================================================================
    // なし

    //=========================================================================
    // 変数
    //=========================================================================
    private Action _dispDialog; // ダイアログ表示
    private bool _isEndDialog = false; // ダイアログが終了したか
    private TaskQueue _taskQ = new TaskQueue(); // 追加したタスクを１つずつ実行

    //=========================================================================
    // 初期化・破棄
    //=========================================================================
    /// <summary>
    /// １ボタンのコンストラクタ
    /// </summary>
    public SystemDialogTask(CommonDialogSingleButtonParam param) {
        setup(
            param,
            OverlayManager.getInstance().dispSystemDialogSingleButton
            );
    }

    /// <summary>
    /// ２ボタンのコンストラクタ
    /// </summary>
    public SystemDialogTask(CommonDialogDoubleButtonParam param) {
        setup(
            param,
            OverlayManager.getInstance().dispSystemDialogDoubleButton
            );
    }

    /// <summary>
    /// ３ボタンのコンストラクタ
    /// </summary>
    public SystemDialogTask(CommonDialogThreeButtonParam param) {
        setup(
            param,
            OverlayManager.getInstance().dispSystemDialogTripleButton
            );
    }

    /// <summary>
    /// Web表示のコンストラクタ
    /// </summary>
    public SystemDialogTask(CommonDialogWebViewParam param) {
        setup(
            param,
            OverlayManager.getInstance().dispSystemDialogWebView
            );
    }

    //=========================================================================
    // 操作
    //=========================================================================
    /// <summary>
    /// 初期化
    /// </summary>
    public void init() {
        if(_dispDialog == null) {
            return;
        }
        // Cleared after the first call, so a second init does not show the dialog again.
        _dispDialog();
        _dispDialog = null;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public TaskSystem.RESULT update() {
        // The queue is run on every update, and both conditions must hold before FINISHED is
        // returned: an empty queue and a closed dialog.
        _taskQ.execute();
        if (!_taskQ.isEmpty) {
            return TaskSystem.RESULT.NONE;
        }

        if (!_isEndDialog) {
            return TaskSystem.RESULT.NONE;
        }
        return TaskSystem.RESULT.FINISHED;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public void end() {
        _taskQ.forceEnd();
    }

    /// <summary>
    /// 終了したらタスクを実行するようキューに追加
    /// </summary>
    public void addTask(ITask task) {
        // A null task is ignored rather than queued.
        if(task == null) {
            return;
        }
        _taskQ.add(task);
    }

    /// <summary>
    /// 共通初期化
    /// </summary>
    private void setup<T>(T param, Func<T, AbstractScreenMask.ALPHA_TYPE, bool> dispDialogProc, AbstractScreenMask.ALPHA_TYPE alphaType = AbstractScreenMask.ALPHA_TYPE.DEFAULT) where T : AbstractDialogParam {

        //--------------------------------------------------------------
        // 終了コールバックを作り直す
        //--------------------------------------------------------------
        // ダイアログ側がコールバックに指定された関数を握ってしまう
        // 途中の関数を握るようにすることで、参照を減らす
        param.onEnd = createOnEndCB(param.onEnd);

        //--------------------------------------------------------------
        // ダイアログ生成を仕込む
        //--------------------------------------------------------------
        _dispDialog = () => {
            // The flag is reset before display; if dispDialogProc returns false, the wrapped onEnd
            // is called directly, so the task can still finish and the caller's callback still
            // runs.
            _isEndDialog = false;
            if (dispDialogProc(param,alphaType)) {
                return;
            }
            // 表示に失敗したら仕方ないので終了したことにする
            param.onEnd();
        };
    }

    /// <summary>
    /// 終了コールバック作成
    /// </summary>
    /// <returns>仕込み済みコールバック</returns>
    /// <param name="onEnd">終了コールバック</param>
    private Action createOnEndCB(Action onEnd) {
        // The flag is set first, so the dialog counts as ended even when the caller supplied no
        // callback.
        return () => {
            _isEndDialog = true;
            if(onEnd == null) {
                return;
            }
            onEnd();
        };
    }
}
