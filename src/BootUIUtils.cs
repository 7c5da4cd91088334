/*
 * Wraps the parameters for four kinds of dialog (single, double and triple button, and web view)
 * in a SystemDialogTask and appends it to the caller's task holder, so the dialog opens only when
 * that holder runs its tasks. Every helper returns true.
 */
using UnityEngine;

public static class BootUIUtils {
  /// <summary> 単一ボタンのダイアログを表示 </summary>
  public static bool addCommonDialogSingleButtonTasks(ITaskHolder tasks, CommonDialogSingleButtonParam param) {
    tasks.add(new SystemDialogTask(param));
    return true;
  }

  /// <summary> ダブルボタンのダイアログを表示 </summary>
  public static bool addCommonDialogDoubleButtonTasks(ITaskHolder tasks, CommonDialogDoubleButtonParam param) {
    tasks.add(new SystemDialogTask(param));
    return true;
  }

  /// <summary> トリプルボタンのダイアログを表示 </summary>
  public static bool addCommonDialogTripleButtonTasks(ITaskHolder tasks, CommonDialogThreeButtonParam param) {
    tasks.add(new SystemDialogTask(param));
    return true;
  }

  /// <summary> webviewのダイアログを表示 </summary>
  public static bool addCommonDialogWebViewTasks(ITaskHolder tasks, CommonDialogWebViewParam param) {
    tasks.add(new SystemDialogTask(param));
    return true;
  }

}
