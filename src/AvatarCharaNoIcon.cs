/*
 * Drives one character-number button: shows a label, forwards clicks to a settable callback, and
 * plays start or end tweens when selected or unselected.
 */
using System;
using UnityEngine;

public class AvatarCharaNoIcon : MonoBehaviour {
    [SerializeField]
    UILabel _labelNo = null;
    [SerializeField]
    UIButtonCustom _button = null;
    [SerializeField]
    TweenersPlayer _tp = null;

    /// <summary>
    /// Guards select and unselect so a tween plays only on a real change of state; repeated calls
    /// in the same state do nothing.
    /// </summary>
    private bool _selected = false;

    private Action _callback;

    /// <summary>
    /// キャラ番号に表示するテキスト
    /// </summary>
    public string labelNo {
        get {
            return _labelNo.text;
        }
        set {
            _labelNo.text = value;
        }
    }

    public void Start() {
        Sys.assert(_labelNo != null, "labelNo is null.");
        Sys.assert(_button != null, "button is null.");
        Sys.assert(_tp != null, "tp is null.");
    }

    /// <summary>
    /// Does nothing until setCallback has been given a non-null action.
    /// </summary>
    public void onClick() {
        if (_callback != null)
            _callback.Invoke();
    }

    public void setCallback(Action callback) {
        _callback = callback;
    }

    public void setButtonEnabled(bool enabled) {
        _button.enabled = enabled;
    }

    /// <summary>
    /// キャラ番号が選択された演出
    /// </summary>
    public void select() {
        if (!_selected) {
            _tp.playStartTweenerListWithCurrentValue();
            _selected = true;
        }
    }

    /// <summary>
    /// キャラ番号が選択されていない演出
    /// </summary>
    public void unselect() {
        if (_selected) {
            _tp.playEndTweenerListWithCurrentValue();
            _selected = false;
        }
    }
}
