/*
 * Base for deck-edit UI panels that animate in and out with a tween player. frameIn shows the
 * object and plays the start tweens, and frameOut plays the end tweens. The handler added in Start
 * hides the object once the end tweens finish.
 */
using System;
using UnityEngine;

public abstract class AbstractDeckEditUIObject : AbstractPrefab, IDeckEditUIObject
{
  [SerializeField]
  private TweenersPlayer _player;
  [SerializeField]
  protected DeckEditUI.Button[] _buttons;

  protected AbstractDeckEditUIObject()
  {
  }

  public DeckEditUI.Button[] buttons
  {
    get
    {
      return this._buttons;
    }
  }

  public virtual void frameIn()
  {
    if (this._player == null)
      return;
    if (!this.gameObject.activeSelf)
      this.gameObject.SetActive(true);
    this._player.playStartTweenerList();
  }

  public virtual void frameOut()
  {
    // End tweens play only when a player is set, the object is active and the player reports its
    // end list as ended.
    if (!(this._player == null) && this.gameObject.activeSelf && this._player.isEndTweenerListEnded())
      this._player.playEndTweenerList();
  }

  public virtual void undisp()
  {
  }

  protected virtual void Start()
  {
    Sys.assert(this._player != null, "player is null.");
    this._player.onEndTweenerFinished.Add(new EventDelegate(() => this.gameObject.SetActive(false)));
  }
}
