/*
 * Button that relays clicks, through the shared decide-button handling, to a settable callback,
 * using a condition that always returns true.
 */
using System;
using UnityEngine;

public class AvatarSort : MonoBehaviour {
    private Action<AvatarSort> _clickCallback = null;

    public Action<AvatarSort> clickCallback {
        get {
            return _clickCallback;
        }
        set {
            _clickCallback = value;
        }
    }

    public void onClick() {
        UIInteractionUtils.clickDecideButtonProc(
            () => {
                return true;
            },
            () => {
                Sys.assert(_clickCallback != null, "Click Call Back is none.");
                _clickCallback(this);
            }
        );
    }
}
