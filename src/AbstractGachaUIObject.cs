/*
 * Base for gacha screen panels that slide in and out through one shared TweenersPlayer;
 * isEndTweeners is true only once both its start and end tween lists have finished.
 */
using UnityEngine;

public abstract class AbstractGachaUIObject : AbstractPrefab, IGachaUIObject {
  [SerializeField]
  protected TweenersPlayer  _frameInOutTpl = null;

  public bool isEndTweeners {
    get { return _frameInOutTpl.isStartTweenerListEnded() && _frameInOutTpl.isEndTweenerListEnded(); }
  }

  public void frameIn() {
    _frameInOutTpl.playStartTweenerList();
  }

  public void frameOut() {
    _frameInOutTpl.playEndTweenerList();
  }

  public void undisp() {}
  
  protected virtual void Start() {}
}
