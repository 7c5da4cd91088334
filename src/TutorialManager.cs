/*
 * Builds the task sequences that show tutorial messages, update button UI state and record
 * tutorial completion, reading the player's state through DataManager. Completion of packs without
 * saveFlg is deferred: their IDs collect in the character's sumUpSaveTutorialIds and are completed
 * together when a pack with saveFlg completes, followed by a single local save. Selection icons
 * created for buttons are kept in _icons until removeAllSelectionIcon destroys them and empties
 * the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> チュートリアル管理用clas </summary>
public class TutorialManager : SingletonBase<TutorialManager> {
  List<CommonSelectionTargetIcon> _icons = new List<CommonSelectionTargetIcon>();
  /// <summary> ボタンUIの状態を指定のものに更新して、セーブ </summary>
  public bool addUpdateUIStateTask(TaskSystem.Tasks destTasks, AbstractUIRoot ui, uint id) {
    // The button state change and the UI-state update happen when the task runs, and the local
    // save task follows it.
    destTasks.Add(new Task(() => {
      ui.setButtonState(id);

      var player = DataManager.getInstance().player.getMine();
      player.playerUIState.updateUIState(ui.uiType, id);
    }));
    destTasks.Add(new LocalSaveTask());

    return true;
  }

  /// <summary> ボタンに選択肢表示の更新をかける </summary>
  public bool addSetButtonSelectionIconTasks(TaskSystem.Tasks dstTasks, AbstractUIRoot ui, uint id) {
    // Every icon the UI creates is collected through the callback so that removeAllSelectionIcon
    // can destroy it later.
    ui.addSetButtonSelectionIconTasks(dstTasks, id, (icon) => {
      _icons.Add(icon);
    });
    return true;
  }

  public void removeAllSelectionIcon() {
    foreach (var icon in _icons) {
      GameObject.Destroy(icon.gameObject);
    }
    _icons.Clear();
  }

  /// <summary> 指定IDのチュートリアルメッセージを表示するタスクを追加 </summary>
  public bool addDispTutorialMessageTask(ITaskHolder destTasks, uint messageId,
    TutorialMessageWindowParam.SetTargetPointIcon setTargetPointIcon = null,
    TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = null) {

    // 呼び出しのタイミング調整のごり押し対処
    destTasks.add(new WaitTimeTask(0.5f));

    // The 0.5 second wait is queued ahead of the dialog task. The message pack is looked up now,
    // when the tasks are built, not when they run.
    var drv = DataManager.getInstance().masterTutorialMessage;
    var pack = drv.getTutorialMessagePack(messageId);

    var param = new TutorialMessageWindowParam(pack);
    param.notificationSpeakerExRanker = notificationSpeakerExRanker;
    param.setTargetPointIcon = setTargetPointIcon;

    destTasks.add(new GameMainWaitDialogTask(param));

    return true;
  }

  /// <summary>
  /// 貯め込んでるチュートリアルのフラグをセーブ込みで完了にする
  /// </summary>
  public bool addCompleteTutorialTask(ITaskHolder destTasks, MasterTutorialBasePack tutorial) {
    var character = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
    // 保存待ちにして、保存処理が終わってからサーバに上げる
    if (!tutorial.saveFlg) {
      // Duplicate IDs are not added. The method returns false because no task was queued.
      if (!character.sumUpSaveTutorialIds.Contains(tutorial.id)) {
        // 被りを防止
        character.sumUpSaveTutorialIds.Add(tutorial.id);
      }
      return false;
    }

    var masterTutorialBase = DataManager.getInstance().masterTutorialBase;
    var sumUpSaveTutorials = character.sumUpSaveTutorialIds;
    // Each pending ID gets completion and server-sync tasks without a local save. The list is
    // cleared now while those tasks run later, and the final pack's tasks carry the only local
    // save.
    foreach (var tutorialId in sumUpSaveTutorials) {
      var tutorialMaster = masterTutorialBase.getTutorialBasePack((uint)tutorialId);
      addCompleteOneTutorialTasks(destTasks, tutorialMaster, false);
    }
    // タスクで処理入れたのでここで初期化
    character.sumUpSaveTutorialIds.Clear();

    // 今回分を登録して、保存とかやって終了
    addCompleteOneTutorialTasks(destTasks, tutorial, true);

    return true;
  }

  /// <summary> チュートリアルを行ったかどうかの確認 </summary>
  public bool isCompleteTutorial(TutorialDef.ID tutorialId) {
    var player = DataManager.getInstance().player.getMine();
    return player.playerTutorialState.isComplete(tutorialId);
  }

  /// <summary> チュートリアルを行ったかどうかの確認 </summary>
  public bool isCompleteAllTutorial(TutorialDef.LOCATION location, TutorialDef.TIMING timing) {
    var drv = DataManager.getInstance().masterTutorialBase;
    var ids = drv.getTutorialBasePackIdList(location, timing);
    var player = DataManager.getInstance().player.getMine();
    // An empty ID list counts as all complete.
    foreach (var id in ids) {
      if (!player.playerTutorialState.isComplete(id)) { return false; }
    }
    return true;
  }

  /// <summary>
  /// 完了の処理を追加(フラグを完了にして、tutorialレコードを更新して、都度タスクに追加なら保存して上げる)
  /// </summary>
  bool addCompleteOneTutorialTasks(ITaskHolder destTasks, MasterTutorialBasePack tutorial, bool needLocalSave = true) {
    // The flag is set when the task runs. Server sync is queued only for packs with
    // isNeedSyncServer, and the save is queued last only when needLocalSave is set.
    destTasks.add(new Task(() => {
      var player = DataManager.getInstance().player.getMine();
      player.playerTutorialState.complete(tutorial.id);
    }));

    if (tutorial.isNeedSyncServer) {
      var api = new NetworkApiTutorialUp();
      api.tutorialId = (int)tutorial.id;
      destTasks.add(new NetworkApiTask(api));
    }

    if (needLocalSave) {
      destTasks.add(new LocalSaveTask());
    }
    return true;
  }
}
