/*
 * Holds the friend list and an optional message window for the friend list dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class FriendListDialogParam : AbstractDialogParam {
  public List<AbstractPlayer> friends { get { return _friends; } }

  MessageWindow _messageWindow;

  public MessageWindow messageWindow {
    get { return _messageWindow; }
    set { _messageWindow = value; }
  }

  List<AbstractPlayer> _friends = new List<AbstractPlayer>();
  public FriendListDialogParam(List<AbstractPlayer> friends) {
    // The given list replaces the default empty list, so a null argument leaves friends null.
    _friends = friends;
  }
}
