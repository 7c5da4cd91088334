using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

//****************************************************************************
// EventNotificationButton
//****************************************************************************
public class EventNotificationButton : UIButtonColor
{
    const float DEFAULT_LONG_PRESS_DURATION = 0.5f;

    [SerializeField]
    bool _changeScaleFlg = false;
    [SerializeField]
    Vector3 _normalScale;
    [SerializeField]
    Vector3 _pressedScale;
    [SerializeField]
    Vector3 _disabledScale;
    [SerializeField]
    float _scaleTransition;

    [SerializeField]
    List<Action<bool>> _onPress = new List<Action<bool>>();         // ボタンが押された時のコールバック(OnPress)
    [SerializeField]
    List<Action<bool>> _onHover = new List<Action<bool>>();         // 押した後に非選択時のコールバック(OnHover)
    [SerializeField]
    List<Action> _onDragOver = new List<Action>();                  // 他の位置にカーソルが移動したときのコールバック(OnDragOver)
    [SerializeField]
    List<Action> _onDragOut = new List<Action>();                   // カーソルが別位置から戻った時のコールバック(OnDragOut)
    [SerializeField]
    List<Action<bool>> _onSelect = new List<Action<bool>>();        // 選択時のコールバック(OnSelect)
    [SerializeField]
    List<Action> _onLongPress = new List<Action>();                 // 一定時間押したら呼ばれるコールバック
    [SerializeField]
    float _longPressDuration = DEFAULT_LONG_PRESS_DURATION;

    /// <summary>
    /// float.MaxValue means no press is active; Time.time minus it never exceeds the duration, so
    /// Update stays idle.
    /// </summary>
    float _pressStartTime = float.MaxValue;

    public List<Action<bool>> onPress { get { return _onPress; } }
    public List<Action<bool>> onHover { get { return _onHover; } }
    public List<Action> onDragOver { get { return _onDragOver; } }
    public List<Action> onDragOut { get { return _onDragOut; } }
    public List<Action<bool>> onSelect { get { return _onSelect; } }
    public List<Action> onLongPress { get { return _onLongPress; } }
    public float longPressDucation { get { return _longPressDuration; } }

    //============================================================
    // callback function
    //============================================================
    void Update()
    {
        // Fires once per press: the reset stops it from repeating until the next press. With a
        // duration of 0.5 and a press at time 10.0, it fires on the first frame after 10.5.
        if (Time.time - _pressStartTime > _longPressDuration)
        {
            actionCall(_onLongPress);
            _pressStartTime = float.MaxValue;
        }
    }

    /// <summary>
    /// Scale is set instantly on enable and disable, so there is no tween left running on an object
    /// that is turning off.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        changeScale(_normalScale, true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        changeScale(_disabledScale, true);
    }

    /// <summary>
    /// Callbacks run before the scale change and before base handling, so listeners see the press
    /// before the tween starts.
    /// </summary>
    protected override void OnPress(bool isPressed)
    {
        actionCall(_onPress, isPressed);
        if (isPressed)
        {
            changeScale(_pressedScale);
            _pressStartTime = Time.time;
        }
        else
        {
            changeScale(_normalScale);
            // Release clears the timer, so a release before the duration means the long press
            // never fires.
            _pressStartTime = float.MaxValue;
        }

        base.OnPress(isPressed);
    }

    protected override void OnHover(bool isOver)
    {
        actionCall(_onHover, isOver);
        base.OnHover(isOver);
    }

    /// <summary>
    /// Dragging back onto the button restores the pressed scale but does not restart the long-press
    /// timer.
    /// </summary>
    protected override void OnDragOver()
    {
        actionCall(_onDragOver);
        base.OnDragOver();
        changeScale(_pressedScale);

    }

    protected override void OnDragOut()
    {
        actionCall(_onDragOut);
        base.OnDragOut();
        changeScale(_normalScale);
    }

    protected override void OnSelect(bool isSelected)
    {
        actionCall(_onSelect, isSelected);
        base.OnSelect(isSelected);
        changeScale(_normalScale);
    }

    /// <summary>
    /// Lists are iterated directly, so a callback that adds or removes listeners on the same list
    /// while it runs will throw.
    /// </summary>
    void actionCall(List<Action<bool>> actions, bool flag)
    {
        foreach (var action in actions)
        {
            action(flag);
        }
    }

    void actionCall(List<Action> actions)
    {
        foreach (var action in actions)
        {
            action();
        }
    }

    /// <summary>
    /// スケール変更
    /// </summary>
    /// <param name="scale">変更後のスケール</param>
    /// <param name="instantScale">瞬間的に変更するか</param>
    protected void changeScale(Vector3 scale, bool instantScale = false)
    {
        // Does nothing unless scaling is turned on and a tween target exists.
        if (!_changeScaleFlg || !tweenTarget)
        {
            return;
        }

        if (instantScale)
        {
            transform.localScale = scale;
        }
        else
        {
            // The scale is tweened on tweenTarget but set directly on this transform when instant,
            // so the two differ when tweenTarget is another object.
            TweenScale.Begin(tweenTarget, _scaleTransition, scale);
        }
    }
}
