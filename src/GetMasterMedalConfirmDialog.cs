/*
 * Confirms a medal item: it shows the item's image and description and puts the related ranking's
 * name into the content label. The ranking comes from the item's third effect parameter. A button
 * queues a ranking condition dialog on the OVERLAY layer through _taskQ, which Update runs.
 * Closing is refused while that queue holds tasks.
 */
using System;
using System.Collections;
using UnityEngine;

public class GetMasterMedalConfirmDialog : CommonDialogDoubleButton {
  public void onClickRankingDetail() {
    // One action fills tasks with the detail dialog, and the other adds them to the queue.
    TaskSystem.Tasks tasks = new TaskSystem.Tasks();
    UIInteractionUtils.clickIconButtonProc(
      () => addRankingDetailDialogTasks(tasks), 
      () => _taskQ.add(tasks),
      null,
      SoundDef.SE_COMMON.COMMAND, SoundDef.SE_COMMON.NEXT_PAGE, SoundDef.SE_COMMON.NEXT_PAGE);
  }
  [SerializeField]
  UILabel _desc;
  [SerializeField]
  TreasureImage _treasureImage;
  TaskQueue _taskQ = new TaskQueue();

  void Update() {
    _taskQ.execute();
  }

  protected override IEnumerator initDialog() {
    StartCoroutine(base.initDialog());

    Sys.assert(_desc != null, "desc is null.");
    Sys.assert(_treasureImage != null, "treasureImage is null.");

    var ml = DataManager.getInstance().masterLocale;
    var param = this.param as GetMasterMedalConfirmDialogParam;

    var masterItem = getMasterItem(param.itemId);
    var masterRanking = getMasterRanking(masterItem);

    // The content label is a format string. Its {0} is replaced with the ranking name, and the
    // result overwrites the param's label.
    param.contentLabel = string.Format(param.contentLabel, masterRanking.name);

    _treasureImage.set(masterItem, AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
    _desc.text = UIFormat.replaceDescs(ml.get(LocaleDef.RANKING_BOARD.POINT_UP_NAME_2).msg, masterItem.desc);

    yield break;
  }

  protected override bool close(Action callback = null) {
    // The dialog stays open while a queued detail dialog is pending or running.
    if(!_taskQ.isEmpty) {
      return false;
    }
    return base.close(callback);
  }

  bool addRankingDetailDialogTasks(TaskSystem.Tasks tasks) {
    // Returns false if a task is pending, or if the item or its ranking cannot be found.
    if(!_taskQ.isEmpty) {
      return false;
    }

    var param = this.param as GetMasterMedalConfirmDialogParam;
    var masterRanking = getMasterRanking(getMasterItem(param.itemId));
    if(masterRanking == null) {
      return false;
    }

    var rankingDetailParam = new RankingPointUpConditionDialogParam(masterRanking);
    tasks.Add(new GameMainWaitDialogTask(rankingDetailParam, CameraManager.LAYER.OVERLAY));

    return true;
  }

  MasterItem getMasterItem(uint itemId) {
    // An item id of 0 means no item.
    if(itemId == 0) {
      return null;
    }
    return DataManager.getInstance().masterItem.get(itemId);
  }

  MasterRanking getMasterRanking(MasterItem item) {
    if(item == null) {
      return null;
    }
    // The third effect parameter holds the ranking id.
    return DataManager.getInstance().masterRanking.get((uint)item.effectParams[2]);
  }
}
