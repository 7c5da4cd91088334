using UnityEngine;

/// <summary>
/// アプリケーションの起動処理用クラス(起動時のリソース読み込みと初期化)
/// </summary>
public static partial class BootApplicationUtils
{
    //=========================================================================
    // 定数・定義
    //=========================================================================
    // エラーメッセージのリソース名
    private const string ERROR_MESSAGES_NAME = "ErrorMessages";

    // The managers whose cameras and overlays are made: each manager makes them once, so a Title
    // loaded again (after the cache clear) finds them made; a reset manager makes them anew.
    private static CameraManager _initedCameraMng;
    private static OverlayManager _initedOverlayMng;

    //=========================================================================
    // 初期化
    //=========================================================================
    /// <summary>
    /// 起動時のリソース読み込みと、それを使うマネージャーの初期化のタスクを追加
    /// </summary>
    public static void addLoadResTasks(MonoBehaviour scene, ITaskHolder tasks)
    {
        // The error messages come first, so that a failure in the loads after them can be shown.
        addLoadResourceTasks<ErrorMessages>(tasks, PathDef.PACK_TYPE.APP_SYSTEM, ERROR_MESSAGES_NAME, createErrorManager);

        // The cameras are made before the system overlays that are shown through them.
        if (_initedCameraMng != CameraManager.getInstance()) {
            _initedCameraMng = CameraManager.getInstance();
            addInitProcTasks(tasks, _initedCameraMng.init);
        }
        if (_initedOverlayMng != OverlayManager.getInstance()) {
            _initedOverlayMng = OverlayManager.getInstance();
            addInitProcTasks(tasks, _initedOverlayMng.init);
        }

        addLoadResPackTasks(tasks, PathDef.PACK_TYPE.SHADER, warmupShader);
    }
}
