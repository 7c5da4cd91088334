/*
 * Shows a character as an assist card inside a scrolling list: init adopts a card object and two
 * icon callbacks, and each view update pushes the character and its avatar icon to the card. When
 * the icon is not yet available it is requested, and the card is redrawn once the request
 * completes.
 */
using System;
using static TaskSystem;
using UnityEngine;

public class AssistHandCard : AbstractScrollObject<AbstractCharacter> {
    [SerializeField]
    GameObject _assistCardObj;

    [SerializeField]
    TweenersPlayer _mtp;

    private CardObject _cardObj;
    private Func<string, Texture> _getAvatarIcon;
    private Action<string, Action> _requestAvatarIcon;


    /// <summary>
    /// Must run before the first updateView, since setCardInfo uses the stored callbacks and card
    /// object; the card is reparented under this cell and reset to unit scale at the origin.
    /// </summary>
    public void init(CardObject cardObj, Func<string, Texture> getAvatarIcon, Action<string, Action> requestAvatarIcon) {
        _cardObj = cardObj;
        _getAvatarIcon = getAvatarIcon;
        _requestAvatarIcon = requestAvatarIcon;
        _cardObj.transform.parent = transform;
        cardObj.transform.localScale = Vector3.one;
        cardObj.transform.localPosition = Vector3.zero;
    }

    public void setActive(bool active) {
        _assistCardObj.SetActive(active);
    }

    protected override void Start() {
        base.Start();
        Sys.assert(_assistCardObj != null, "Assist Object is null.");
        Sys.assert(_mtp != null, "Multiple Tween Player is null.");
    }

    private void setCardInfo(AbstractCharacter character) {
        string code = character.characterCode;
        Texture icon = _getAvatarIcon(code);
        _cardObj.updateAssistCardInfo(character, icon);
        // The card is drawn once at once, even with a null icon, so the character data shows while
        // the icon loads.
        if (icon == null) {
            _requestAvatarIcon(code, delegate() {
                // The callback may fire after this cell was destroyed or reused for another
                // character, so it redraws only while the cell exists and still holds the same
                // character code.
                if (this == null) {
                    return;
                }
                if (this.data == null || this.data.characterCode != code) {
                    return;
                }
                Texture icon2 = _getAvatarIcon(code);
                _cardObj.updateAssistCardInfo(character, icon2);
            });
        }
    }

    protected override void updateView() {
        setCardInfo(data);
    }

    public delegate void ClickEvent(int index);
}
