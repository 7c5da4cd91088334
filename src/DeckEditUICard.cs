/*
 * A draggable card slot in the deck editor. It wraps a CardObject and forwards press, release and
 * long-press events to a CallbackPackage. It moves with two position tweens, a general one and one
 * for insert motion. isEndPlay reports when both tweens have stopped. A card may be hidden, shown
 * blank with viewInvalid, or updated to new data.
 */
using System;
using UnityEngine;

public class DeckEditUICard : MonoBehaviour
{
  [SerializeField]
  private TweenPosition _tweenPosition;
  [SerializeField]
  private TweenPosition _insertAnimation;
  [SerializeField]
  private EventNotificationButton _button;
  [SerializeField]
  private UIDragScrollView _uiDragScrollView;
  [SerializeField]
  private UIDragItem _uiDragItem;
  [SerializeField]
  private BoxCollider _boxCollider;
  private CardObject _card;
  /// <summary>
  /// Set in init. Each callback may be null and is checked before use.
  /// </summary>
  private DeckEditUICard.CallbackPackage _callbacks;

  public DeckEditUICard()
  {
  }

  public Card cardData
  {
    get
    {
      return this._card.cardData;
    }
  }

  public UIScrollView scrollView
  {
    set
    {
      this._uiDragScrollView.scrollView = value;
    }
  }

  public bool isDrag
  {
    get
    {
      return this._uiDragItem.isDrag;
    }
  }

  public bool isMoveInserted
  {
    get
    {
      return this._insertAnimation.enabled;
    }
  }

  /// <summary>
  /// Reparents the card object under this slot before showing its data, then parents this slot
  /// under the given parent. Both tween endpoints are set to the current position, so move() with
  /// no arguments returns here.
  /// </summary>
  public void init(CardObject cardObj, Card cardData, Transform parent, UIScrollView scrollview, DeckEditUICard.CallbackPackage callbacks)
  {
    this._card = cardObj;
    cardObj.transform.parent = this.transform;
    cardObj.transform.localScale = Vector3.one;
    this.setCardInfo(cardData, false);
    this.transform.parent = parent;
    this.transform.localScale = Vector3.one;
    this.transform.localPosition = this.transform.localPosition;
    this._tweenPosition.from = this.transform.localPosition;
    this._tweenPosition.to = this.transform.localPosition;
    this._uiDragScrollView.scrollView = scrollview;
    UIDragItem component = this.GetComponent<UIDragItem>();
    component.movement.up(UIDragItem.MOVEMENT.DOWN);
    component.movement.up(UIDragItem.MOVEMENT.UP);
    this._callbacks = callbacks;
  }

  public void setCardActive(bool active)
  {
    this._card.gameObject.SetActive(active);
    this._boxCollider.enabled = active;
  }

  public void onTrigger()
  {
    if (this._callbacks.onTrigger == null)
      return;
    this._callbacks.onTrigger(this);
  }

  public void onClick()
  {
    if (this._callbacks.onClick == null)
      return;
    this._callbacks.onClick(this);
  }

  /// <summary>
  /// Press down fires onTrigger and release fires onClick.
  /// </summary>
  public void onPress(bool isPress)
  {
    if (isPress)
      this.onTrigger();
    else
      this.onClick();
  }

  public void onLongPress()
  {
    if (this._callbacks.onLongPress == null)
      return;
    this._callbacks.onLongPress(this);
  }

  /// <summary>
  /// A null card without viewInvalid hides the slot. Otherwise the slot is shown. The update is
  /// skipped when the same card is already set. A null card with viewInvalid is passed on to
  /// updateCardInfo.
  /// </summary>
  public void setCardInfo(Card card, bool viewInvalid)
  {
    if (card == null && !viewInvalid)
    {
      this.gameObject.SetActive(false);
    }
    else
    {
      if (!this.gameObject.activeSelf)
        this.gameObject.SetActive(true);
      if (card != null && this._card.cardData == card)
        return;
      this._card.updateCardInfo(card, new MasterClass.GRADE?());
      if (this._card.gameObject.activeSelf)
        return;
      this._card.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Resets the insert tween to the start, so a tween still running restarts from the given from
  /// position.
  /// </summary>
  public void moveInsert(Vector3 from, Vector3 to)
  {
    this._insertAnimation.tweenFactor = 0.0f;
    this._insertAnimation.from = from;
    this._insertAnimation.to = to;
    this._insertAnimation.enabled = true;
    this._insertAnimation.PlayForward();
  }

  /// <summary>
  /// Sets the tween's current value to from, so the move(to) below starts from there.
  /// </summary>
  public void move(Vector3 from, Vector3 to)
  {
    this._tweenPosition.value = from;
    this.move(to);
  }

  /// <summary>
  /// The tween starts from its current value, so an interrupted move carries on from where it
  /// stopped.
  /// </summary>
  public void move(Vector3 to)
  {
    this._tweenPosition.tweenFactor = 0.0f;
    this._tweenPosition.SetStartToCurrentValue();
    this._tweenPosition.to = to;
    this._tweenPosition.enabled = true;
    this._tweenPosition.PlayForward();
  }

  public void forceMove(Vector3 to)
  {
    this.transform.localPosition = to;
  }

  /// <summary>
  /// Tweens from the actual position back to the last destination set on the tween, which is the
  /// init position unless a later move changed it.
  /// </summary>
  public void move()
  {
    this._tweenPosition.tweenFactor = 0.0f;
    this._tweenPosition.from = this.transform.localPosition;
    this._tweenPosition.enabled = true;
    this._tweenPosition.PlayForward();
  }

  /// <summary>
  /// True only when neither the move tween nor the insert tween is enabled.
  /// </summary>
  public bool isEndPlay()
  {
    if (!this._tweenPosition.enabled)
      return !this._insertAnimation.enabled;
    return false;
  }

  public void forceEndTracking()
  {
    this._uiDragItem.forceEnd();
  }

  private void Start()
  {
    Sys.assert(this._tweenPosition != null, "tweenPosition is null.");
    Sys.assert(this._insertAnimation != null, "insertAnimation is null.");
    Sys.assert(this._button != null, "button is null.");
    Sys.assert(this._uiDragScrollView != null, "uiDragScrollView is null.");
    Sys.assert(this._uiDragItem != null, "uiDragItem is null.");
    Sys.assert(this._boxCollider != null, "boxCollider is null.");
    // Turning the move tween off when it finishes lets isEndPlay report true.
    this._tweenPosition.onFinished.Add(new EventDelegate(() => this._tweenPosition.enabled = false));
    this._button.onPress.Add(new Action<bool>(this.onPress));
    this._button.onLongPress.Add(new Action(this.onLongPress));
    this._button.onHover.Add(new Action<bool>(this.onOver));
    this._button.onDragOver.Add(new Action(this.onDragOver));
    this._button.onDragOut.Add(new Action(this.onDragOut));
  }

  private void disable()
  {
    this.gameObject.SetActive(false);
  }

  private void onOver(bool isOver)
  {
  }

  private void onDragOver()
  {
  }

  private void onDragOut()
  {
  }

  /// <summary>
  /// Holds the three card event handlers passed to init.
  /// </summary>
  public class CallbackPackage
  {
    private Action<DeckEditUICard> _onTrigger;
    private Action<DeckEditUICard> _onClick;
    private Action<DeckEditUICard> _onLongPress;

    public CallbackPackage(Action<DeckEditUICard> onTriggerAct, Action<DeckEditUICard> onClickAct, Action<DeckEditUICard> onLongPressAct)
    {
      this._onTrigger = onTriggerAct;
      this._onClick = onClickAct;
      this._onLongPress = onLongPressAct;
    }

    public Action<DeckEditUICard> onTrigger
    {
      get
      {
        return this._onTrigger;
      }
    }

    public Action<DeckEditUICard> onClick
    {
      get
      {
        return this._onClick;
      }
    }

    public Action<DeckEditUICard> onLongPress
    {
      get
      {
        return this._onLongPress;
      }
    }
  }
}
