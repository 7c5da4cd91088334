/*
 * Carries the player and an optional character. A null character makes the detail dialog use the
 * player's first enabled character.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class FriendDetailDialogParam : AbstractDialogParam {
  AbstractPlayer _player;
  AbstractCharacter _character;

  public AbstractPlayer player {
    get { return _player; }
    set { _player = value; }
  }
  public AbstractCharacter character {
    get { return _character; }
    set { _character = value; }
  }

  public FriendDetailDialogParam(AbstractPlayer player, AbstractCharacter character) {
    _player = player;
    _character = character;
  }
}
