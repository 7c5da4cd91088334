/*
 * Two-button dialog driven by its param. initDialog sets the title, content and both button
 * labels. When the param asks for it, initDialog swaps the sprite sets of the two buttons. Each
 * click passes the matching param button to buttonCallbackProc along with a guard that reads
 * closed.
 */
using UnityEngine;
using System.Collections;

public class CommonDialogDoubleButton : AbstractDialog<ICommonDialogDoubleButtonParam>
{
    [SerializeField]
    private UILabel _labelTitle;

    [SerializeField]
    private UILabel _labelContent;

    [SerializeField]
    private UILabel _labelLeftButton;

    [SerializeField]
    private UILabel _labelRightButton;

    //　左ボタン押下時の挙動
    public void onClickLeftButton()
    {
        // The guard is a lambda, so closed is read at the moment buttonCallbackProc evaluates it,
        // not when the click arrives.
        buttonCallbackProc(() => !closed, param.leftButton);
    }

    //　右ボタン押下時の挙動
    public void onClickRightButton()
    {
        buttonCallbackProc(() => !closed, param.rightButton);
    }

    [SerializeField]
    private UIButtonCustom _leftButton;

    [SerializeField]
    private UIButtonCustom _rightButton;

    protected string content { get { return _labelContent.text; } }

    #region Dialog
    protected override IEnumerator initDialog()
    {
        updateLabels();
        replaceButtonImage();
        // Returning null makes the init coroutine finish one frame later rather than immediately.
        yield return null;
    }
    #endregion

    #region Updaters
    private void updateLabels()
    {
        // A null param leaves the labels as they are in the prefab.
        if(param == null)
        {
            return;
        }
        setLabel(_labelTitle, param.titleLabel);
        setLabel(_labelContent, param.contentLabel);
        setLabel(_labelLeftButton, param.leftButton);
        setLabel(_labelRightButton, param.rightButton);
    }

    private void replaceButtonImage()
    {
        // If either button is missing, the swap is skipped.
        if(_leftButton == null || _rightButton == null)
        {
            return;
        }
        if (!param.replaceButtonImageEnabled) { return; }
        // The right button's names are saved first because overwriteSpriteNames replaces them. The
        // right's original normal sprite ends up on the left.
        var t1 = _rightButton.normalSpriteName;
        var t2 = _rightButton.pressedSpriteName;
        var t3 = _rightButton.disabledSpriteName;
        _rightButton.overwriteSpriteNames(_leftButton.normalSpriteName, _leftButton.pressedSpriteName, _leftButton.disabledSpriteName);
        _leftButton.overwriteSpriteNames(t1, t2, t3);
    }
    #endregion
}
