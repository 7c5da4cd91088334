/*
 * Lists the param's friends in a scroll view whose cells request a detail dialog for their player.
 * Requests go into _taskQ, which Update runs each frame. Closing the dialog also frames out the
 * param's message window, if one is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class FriendListDialog : AbstractDialog<FriendListDialogParam> {
  [SerializeField]
  SavingObjectScrollView _scrollview;

  [SerializeField]
  UILabel _friendCount;
  [SerializeField]
  UILabel _friendCountMax;

  [SerializeField]
  RankersUnionBaseFriendCell _cellPrefab;

  TaskQueue _taskQ = new TaskQueue();

  protected override IEnumerator initDialog() {
    Sys.assert(_scrollview != null, "scrollview is null.");
    Sys.assert(_friendCount != null, "friendCount is null.");
    Sys.assert(_friendCountMax != null, "friendCountMax is null.");
    Sys.assert(_cellPrefab != null, "cellPrefab is null.");

    var friendCount = param.friends.Count;
    _friendCount.text = friendCount.ToString();
    // Both labels are given the list's count.
    _friendCountMax.text = friendCount.ToString();

    // Five rows and one column. Each cell receives createFriendDetailDialog as its tap handler.
    _scrollview.init<AbstractPlayer, RankersUnionBaseFriendCell>(_cellPrefab.gameObject, 5, 1, UIScrollView.Movement.Vertical,
        (cell, _) => cell.init(createFriendDetailDialog));

    // Spacing is the cell height plus half the extra pressed height. Example: 100 and 120 give
    // 110.
    var height = (_cellPrefab.height + (_cellPrefab.pressedHeight - _cellPrefab.height) * 0.5f);
    foreach(var friend in param.friends) {
      _scrollview.addData(friend, new Vector3(0, -height, 0));
    }

    _scrollview.reposition();

    yield break;
  }

  void Update() {
    _taskQ.execute();
  }

  protected override bool close(Action callback = null) {
    return base.close(() => {
        callCallback(callback);
        if(param.messageWindow != null) {
          param.messageWindow.frameOut();
        }
    });
  }

  bool createFriendDetailDialog(AbstractPlayer player) {
    // While a dialog task is pending, taps are refused, so at most one detail dialog is queued.
    if(!_taskQ.isEmpty) {
      return false;
    }
    _taskQ.add(new ITask[] {
      new GameMainWaitDialogTask(new FriendDetailDialogParam(player, null)),
    });
    return true;
  }
}
