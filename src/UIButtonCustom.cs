/*
 * Extends the NGUI button with optional sprite swapping and scale tweening per state, tinting of
 * extra widgets from the button's widget color, a selected/unselected color scheme, and callbacks
 * for press, long press and drag-out. Pressing starts a long-press timer that Update checks each
 * frame; release and drag-out cancel it. Enabling and disabling go through isEnabled, which keeps
 * the behaviour's enabled flag, colors, sprite, scale and tinted objects in step. Two static
 * fields let one chosen button, or none, take clicks across all instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIButtonCustom: UIButton
{
    /// <summary>
    /// Seconds a press must be held before the long-press callbacks fire.
    /// </summary>
    private static readonly float DEFAULT_LONG_PRESS_DURATION = 0.5f;

    /// <summary>
    /// Sprite changes happen only when this flag is set and a UISprite was found in Awake.
    /// </summary>
    [SerializeField]
    private bool _changeSpriteFlg = false;
    [SerializeField]
    private UISprite _sprite = null;
    [SerializeField]
    private UIWidget _widget = null;
    [SerializeField]
    private Vector3 _normalScale = Vector3.one;
    /// <summary>
    /// Scale changes need this flag and a tween target; _scaleTransition is the tween duration in
    /// seconds.
    /// </summary>
    [SerializeField]
    private bool _changeScaleFlg = false;
    [SerializeField]
    private Vector3 _pressedScale = Vector3.one;
    [SerializeField]
    private Vector3 _disabledScale = Vector3.one;
    [SerializeField]
    private float _scaleTransition;
    [SerializeField, HideInInspector]
    private UIAtlas atlas = null;
    [SerializeField, HideInInspector]
    private string normalSprite = string.Empty;
    [SerializeField, HideInInspector]
    private string pressedSprite = string.Empty;
    [SerializeField, HideInInspector]
    private string disabledSprite = string.Empty;
    /// <summary>
    /// Extra widgets tinted with the button; Awake keeps their starting colors at the same indices
    /// in the array below as base colors.
    /// </summary>
    [SerializeField]
    private UIWidget[] changeColorObjcts = null;
    [SerializeField]
    private Color[] _changeColorObjectsDefaultColors = null;

    [SerializeField]
    private List<EventDelegate> _onTrigger = new List<EventDelegate>();
    [SerializeField]
    private float _longPressDuration = DEFAULT_LONG_PRESS_DURATION;
    /// <summary>
    /// float.MaxValue means no press is being timed: Time.time minus it is far below zero, so
    /// Update never fires the long press.
    /// </summary>
    private float _longPressStartTime = float.MaxValue;
    [SerializeField]
    private List<EventDelegate> _onLongPress = new List<EventDelegate>();
    [SerializeField]
    private List<EventDelegate> _onDragOut = new List<EventDelegate>();

    [SerializeField]
    private Color _unselectedColor = Color.gray;

    /// <summary>
    /// Colors captured in Awake so selected can switch back from the unselected color.
    /// </summary>
    private Color _defaultColor = Color.white;
    private Color _hoverColor = Color.white;
    private Color _pressedColor = Color.white;

    private bool _selected = true;
    private bool _isEnabled = true;
    
    /// <summary>
    /// Static, so shared by every button: when set, only that button handles clicks; when null,
    /// _validAllOnClick decides for all.
    /// </summary>
    private static UIButtonCustom _forceClickableButton = null;
    private static bool _validAllOnClick = true;

    public List<EventDelegate> onTrigger
    {
        get
        {
            return _onTrigger;
        }
    }
    public List<EventDelegate> onLongPress
    {
        get
        {
            return _onLongPress;
        }
    }
    public float longPressDuration
    {
        get
        {
            return _longPressDuration;
        }
    }
    public List<EventDelegate> onDragOut
    {
        get
        {
            return _onDragOut;
        }
    }
    public Color unselectedColor 
    {
        get {
            return _unselectedColor;
        }
        set {
            _unselectedColor = value;
        }
    }

    public bool selected
    {
        get
        {
            return _selected;
        }
        set
        {
            // Setting selected also re-enables the button, then swaps default, pressed and hover
            // colors to the unselected color or back to the ones captured in Awake, and applies
            // the default at once with a zero-length tween.
            _selected = value;
            isEnabled = true;					// 再有効化
            // 指定した色に表示変更
            defaultColor = (_selected) ? _defaultColor : _unselectedColor;
            pressed = (_selected) ? _pressedColor : _unselectedColor;
            hover = (_selected) ? _hoverColor : _unselectedColor;
            TweenColor.Begin(tweenTarget, 0f, defaultColor);
        }
    }
    public Vector3 normalScale
    {
        get
        {
            return _normalScale;
        }
        set
        {
            _normalScale = value;
        }
    }
    public Vector3 pressedScale
    {
        get
        {
            return _pressedScale;
        }
    }
    public Vector3 disabledScale
    {
        get
        {
            return _disabledScale;
        }
    }
    public override bool isEnabled {
        get {
            return _isEnabled;
        }
        set {
            // Returns early only when both the cached flag and the behaviour flag already match,
            // so a mismatch between them is repaired on the next write.
            if (_isEnabled == value && base.enabled == value) return;
            
            // Toggling base.enabled runs OnEnable or OnDisable, which apply the look instantly;
            // the following lines then apply it again through the NGUI color update and the tween
            // path.
            base.enabled = value;
            _isEnabled = value;
            UpdateColor (value, false);
            changeSprite(value ? normalSprite : disabledSprite);
            changeScale(value ? _normalScale : _disabledScale);
            this.changeObjectsColor();
        }
    }
    /// <summary>
    /// Hides Behaviour.enabled so writes through a UIButtonCustom reference go through isEnabled;
    /// writes through a base-type reference bypass it.
    /// </summary>
    public new bool enabled {
        get
        {
            return isEnabled;
        }
        set
        {
            isEnabled = value;
        }
    }

    public UIWidget widget
    {
        get
        {
            return _widget;
        }
    }

    public string normalSpriteName
    {
        get
        {
            return normalSprite;
        }
    }
    public string pressedSpriteName
    {
        get
        {
            return pressedSprite;
        }
    }
    public string disabledSpriteName
    {
        get
        {
            return disabledSprite;
        }
    }

    public static bool validAllOnClick
    {
        get
        {
            return _validAllOnClick;
        }
        set
        {
            _validAllOnClick = value;
        }
    }

    public void Awake() {
        // Init runs once, guarded by the NGUI started flag, before the colors below are read.
        if (!mStarted)
        {
            mStarted = true;
            Init();
        }

        /** 無効状態だった場合は色の変更を行う */
        var baseEnabled = base.enabled;
        // Re-applying the current enabled state gives a button that starts disabled its disabled
        // look.
        isEnabled = baseEnabled;

        _defaultColor = defaultColor;
        _hoverColor = hover;
        _pressedColor = pressed;
        // The sprite, widget and normal scale are taken from this object at wake-up and replace
        // any inspector values.
        _sprite = GetComponent<UISprite>();
        _widget = GetComponent<UIWidget>();
        _normalScale = transform.localScale;

        if (changeColorObjcts != null && changeColorObjcts.Length > 0)
        {
            // Null entries keep the default zero color in their slot.
            _changeColorObjectsDefaultColors = new Color[changeColorObjcts.Length];
            for (var i = 0; i < changeColorObjcts.Length; i++)
            {
                var changeColorObjct = changeColorObjcts[i];
                if (changeColorObjct == null)
                {
                    continue;
                }
                _changeColorObjectsDefaultColors[i] = changeColorObjct.color;
            }
        }
    }

    public void Update()
    {
        // Example: pressed at 10.0 s with the 0.5 s default, the callbacks fire on the first frame
        // after 10.5 s, then the timer is cleared so they fire once per press.
        var duration = Time.time - _longPressStartTime;
        if (duration > _longPressDuration)
        {
            EventDelegate.Execute(_onLongPress);
            _longPressStartTime = float.MaxValue;
        }

        // Runs every frame so tinted objects follow color tweens on the button's widget.
        this.changeObjectsColor();

    }


    /// <summary>
    /// Omitted names become null; only the normal sprite is shown now, the others on the next state
    /// change.
    /// </summary>
    public void overwriteSpriteNames(string normalSpriteName = null, string pressedSpriteName = null, string disabledSpriteName = null)
    {
        this.normalSprite = normalSpriteName;
        this.pressedSprite = pressedSpriteName;
        this.disabledSprite = disabledSpriteName;
        if (_sprite != null)
        {
            _sprite.spriteName = this.normalSprite;
        }
    }

    public static void setForceClickableButton(UIButtonCustom forceClickableButton)
    {
        _forceClickableButton = forceClickableButton;
    }

    public static void clearForceClickableButton()
    {
        _forceClickableButton = null;
    }


    protected override void OnEnable()
    {
        // After the NGUI enable handling, the normal sprite, scale and default color are applied
        // instantly rather than tweened.
        base.OnEnable();

        changeSprite(normalSprite);
        changeScale(_normalScale, true);
        if (_widget != null) _widget.color = defaultColor;
        this.changeObjectsColor();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Mirrors OnEnable with the disabled sprite, scale and color, again applied instantly.
        changeSprite(disabledSprite);
        changeScale(_disabledScale, true);
        if (_widget != null) _widget.color = disabledColor;
        this.changeObjectsColor();
    }

    protected override void OnPress(bool isPressed)
    {
        if (!isEnabled)
        {
            return;
        }

        // Press shows the pressed sprite and scale, starts the long-press timer and fires the
        // trigger callbacks at once; release only stops the timer.
        base.OnPress(isPressed);
        if (isPressed)
        {
            changeSprite(pressedSprite);
            changeScale(_pressedScale);

            _longPressStartTime = Time.time;
            EventDelegate.Execute(_onTrigger);
            return;
        }
        _longPressStartTime = float.MaxValue;
    }

    protected override void OnDragOver()
    {
        if (!isEnabled)
        {
            return;
        }

        // Reacts only when drag highlighting is on or this object holds the current press.
        if (!dragHighlight && UICamera.currentTouch.pressed != gameObject)
        {
            return;
        }

        base.OnDragOver();
        changeSprite(pressedSprite);
        changeScale(_pressedScale);
    }

    protected override void OnDragOut()
    {
        if (!isEnabled)
        {
            return;
        }

        if (!dragHighlight && UICamera.currentTouch.pressed != gameObject)
        {
            return;
        }

        base.OnDragOut();

        // Callbackでナニカされる可能性が微レ存
        UIButton.current = this;
        EventDelegate.Execute(_onDragOut);
        UIButton.current = null;

        changeSprite(normalSprite);
        changeScale(_normalScale);

        // Dragging out also cancels a pending long press.
        _longPressStartTime = float.MaxValue;
    }

    protected override void OnSelect(bool isSelected)
    {
        if (!isEnabled)
        {
            return;
        }
        base.OnSelect(isSelected);
        // A selection change either way resets to the normal sprite and scale.
        changeSprite(normalSprite);
        changeScale(_normalScale);
    }

    protected override void OnClick()
    {
        // With a force-clickable button set, only that instance passes, even when _validAllOnClick
        // is false; with none set, _validAllOnClick blocks or allows every button.
        if (_forceClickableButton == null)
        {
            if (!_validAllOnClick)
            {
                return;
            }
        }
        else
        {
            if(!this.Equals(_forceClickableButton))
            {
                return;
            }
        }

        base.OnClick();
        // A click on a disabled button plays the disable sound and shows the disabled sprite and
        // scale instantly.
        if (isEnabled)
        {
            changeSprite(normalSprite);
            changeScale(_normalScale);
        }
        else
        {
            SoundManagerExtension.playSE(SoundManager.getInstance(), SoundDef.SE_COMMON.DISABLE);
            changeSprite(disabledSprite);
            changeScale(_disabledScale, true);
        }
    }

    /// <summary>
    /// ボタンの画像を変更する
    /// </summary>
    protected void changeSprite(string spriteName)
    {
        if (!(_sprite && _changeSpriteFlg))
        {
            return;
        }

        _sprite.spriteName = spriteName;
    }

    /// <summary>
    /// ボタンのスケールを変更する
    /// </summary>
    protected void changeScale(Vector3 scale, bool instantScale = false)
    {
        if (!(_changeScaleFlg && tweenTarget))
        {
            return;
        }

        if (instantScale)
        {
            transform.localScale = scale;
            return;
        }
        // Tweens tweenTarget to the scale over _scaleTransition seconds; the instant branch above
        // writes this object's own transform instead.
        TweenScale.Begin(tweenTarget, _scaleTransition, scale);
    }

    private void changeObjectsColor()
    {
        // Unselected buttons leave the tinted objects as they are; otherwise each base color is
        // multiplied by the widget color, e.g. white times (0.5, 0.5, 0.5, 1) gives mid gray.
        if (changeColorObjcts == null || !_selected)
        {
            return;
        }

        for (var i = 0; i < changeColorObjcts.Length; i++)
        {
            var changeColorObjct = changeColorObjcts[i];
            if (_changeColorObjectsDefaultColors.Length < i)
            {
                break;
            }
            var defaultColor = _changeColorObjectsDefaultColors[i];
            if (changeColorObjct == null)
            {
                continue;
            }
            changeColorObjct.color = defaultColor*_widget.color;
        }

    }
}
