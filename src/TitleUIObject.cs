/*
 * Title-screen view: TitleUI passes itself in through init and receives the screen taps and button
 * presses, while this class plays the tweens, switches the control objects on and off and queues
 * tasks for the touch prompt and loading bar. The add methods only append tasks to the given
 * holder; tweens and bar transitions run when that holder executes them. Each loading-bar task
 * finishes when the bar reports its transition done, then calls onEnd if given. init must come
 * before any click handler, because they forward to the stored TitleUI.
 */
using System;
using static TaskSystem;
using UnityEngine;

/// <summary>
/// Title用のオブジェクトを制御するスクリプト.
/// </summary>
public class TitleUIObject : MonoBehaviour
{
    [SerializeField]
    private TweenersPlayer _objPlayer;      //!< 全体一括のTweenPlayer.
    [SerializeField]
    private TweenersPlayer _imagePlayer;    //!< 背景画像(女性とか)のTweenPlayer.
    [SerializeField]
    private TweenersPlayer _touchPlayer;    //!< タッチ領域のTweenPlayer.
    [SerializeField]
    private UILabel _appVer;                //!< APPバージョン.
    [SerializeField]
    private CommonLoadingBar _loadingBar;   //!< ローディング情報.

    [SerializeField]
    private GameObject[] _dispCtrlObjs;     //!< 表示/非表示を切り替えるオブジェクト群.

    private TitleUI _ui;    //!< 親TitleUI.

    /// <summary>
    /// 初期化.
    /// </summary>
    public void init(TitleUI ui, Action<CommonLoadingBar> initLoadingBarProc)
    {
        // initLoadingBarProc is called directly, so it must not be null; it lets the caller
        // configure the bar before any bar task starts.
        _ui = ui;

        // LoadingBar初期化.
        initLoadingBarProc(_loadingBar);

        // App Version.
        _appVer.text = "1.2.3";
    }

    /// <summary>
    /// 表示.
    /// </summary>
    public void disp()
    {
        // 表示開始.
        _objPlayer.playStartTweenerList();
    }

    /// <summary>
    /// 表示有効化.
    /// </summary>
    public void dispCtrlObjs()
    {
        // Activates every non-null object in _dispCtrlObjs; undispCtrlObjs does the reverse.
        forEachDispCtrlObjs((GameObject obj) =>
        {
            obj.SetActive(true);
        });
    }

    /// <summary>
    /// 表示無効化.
    /// </summary>
    public void undispCtrlObjs()
    {
        forEachDispCtrlObjs((GameObject obj) =>
        {
            obj.SetActive(false);
        });
    }

    /// <summary>
    /// Touch画像の表示開始タスク群追加.
    /// </summary>
    public void addDispTouchTasks(ITaskHolder tasks)
    {
        // The first callback passed to the player activates the touch object when it is inactive;
        // the end tweens never deactivate it.
        _touchPlayer.addPlayStartTweenTasks(tasks, () =>
        {
            // アクティブ化.
            if (!_touchPlayer.gameObject.activeSelf)
            {
                _touchPlayer.gameObject.SetActive(true);
            }
        },
        null);
    }

    /// <summary>
    /// Touch画像の表示終了タスク群追加.
    /// </summary>
    public void addUndispTouchTasks(ITaskHolder tasks)
    {
        _touchPlayer.addPlayEndTweenTasks(tasks, null, null);
    }

    /// <summary>
    /// LoadingBarの表示開始タスク群追加.
    /// </summary>
    public void addDispLoadingBarTasks(ITaskHolder tasks, Action onEnd)
    {
        tasks.add(new Task(
            // Init.
            () =>
            {
                _loadingBar.start();
            },
            // Update.
            () =>
            {
                // Polled each update until the bar finishes its start transition; onEnd runs in
                // the task's end step.
                return _loadingBar.isStartEnded() ? RESULT.ENDED : RESULT.CONTINUE;
            },
            // End.
            () =>
            {
                if (onEnd != null)
                {
                    onEnd();
                }
            }));
    }

    /// <summary>
    /// LoadingBarの表示終了タスク群追加.
    /// </summary>
    public void addUndispLoadingBarTasks(ITaskHolder tasks, Action onEnd)
    {
        tasks.add(new Task(
            // Init.
            () =>
            {
                _loadingBar.end();
            },
            // Update.
            () =>
            {
                // Same pattern as the start task, waiting on the bar's end transition instead.
                return _loadingBar.isEndEnded() ? RESULT.ENDED : RESULT.CONTINUE;
            },
            // End.
            () =>
            {
                if (onEnd != null)
                {
                    onEnd();
                }
            }));
    }

    /// <summary>
    /// 画面タッチ時の処理.
    /// </summary>
    public void onClickScreen()
    {
        // Forwards to TitleUI.onClickScreen through the shared helper, with the decide and cursor
        // sounds given explicitly.
        UIInteractionUtils.clickDecideButtonProc(_ui.onClickScreen,
            // タッチ音だけ特別なので個別に指定.
            SoundDef.SE_COMMON.DECIDE,
            SoundDef.SE_COMMON.CURSOR);
    }

    /// <summary>
    /// キャッシュクリアボタン押下処理.
    /// </summary>
    public void onClickCacheClear()
    {
        UIInteractionUtils.clickDecideButtonProc(_ui.onClickCacheClear,
            // 情報取得ボタン押下音だけ特別なので個別に指定.
            SoundDef.SE_COMMON.DECIDE,
            SoundDef.SE_COMMON.CURSOR);
    }

    /// <summary>
    /// 引継ぎボタン押下処理.
    /// </summary>
    public void onClickTakeOver()
    {
        UIInteractionUtils.clickDecideButtonProc(_ui.onClickTakeOver,
            // 情報取得ボタン押下音だけ特別なので個別に指定.
            SoundDef.SE_COMMON.DECIDE,
            SoundDef.SE_COMMON.CURSOR);
    }

    /// <summary>
    /// Eマーク押下処理.
    /// </summary>
    public void onClickEMark()
    {
        UIInteractionUtils.clickDecideButtonProc(_ui.onClickEMark,
            // 情報取得ボタン押下音だけ特別なので個別に指定.
            SoundDef.SE_COMMON.DECIDE,
            SoundDef.SE_COMMON.CURSOR);
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Start()
    {
        // Checks only that references are assigned; _dispCtrlObjs may still hold null entries,
        // which forEachDispCtrlObjs skips.
        Sys.assert(_objPlayer != null, "objPlayer is null.");
        Sys.assert(_imagePlayer != null, "imagePlayer is null.");
        Sys.assert(_touchPlayer != null, "touchPlayer is null.");
        Sys.assert(_appVer != null, "appVer is null.");
        Sys.assert(_loadingBar != null, "loadingBar is null.");
        Sys.assert(_dispCtrlObjs != null, "dispCtrlObjs is null.");
    }

    /// <summary>
    /// 表示非表示を切り替えるオブジェクト群一括処理.
    /// </summary>
    private void forEachDispCtrlObjs(Action<GameObject> proc)
    {
        foreach (GameObject obj in _dispCtrlObjs)
        {
            if(obj == null)
            {
                continue;
            }

            proc(obj);
        }
    }

}
