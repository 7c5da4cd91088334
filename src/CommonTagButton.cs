/*
 * Tag-style button whose label property reads and writes the label text, and whose click reports
 * the integer buttonTag to onClickCallback.
 */
using System;
using UnityEngine;

public class CommonTagButton :
MonoBehaviour
{
    
    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UIButtonCustom _button;

    public string label
    {
        get { return _label.text; }
        set { _label.text = value; }
    }

    private Action<int> _onClick;
    public Action<int> onClickCallback
    {
        get { return _onClick; }
        set { _onClick = value; }
    }

    private int _buttonTag;
    
    public int buttonTag
    {
        get { return _buttonTag; }
        set { _buttonTag = value; }
    }

    public UIButtonCustom button
    {
        get { return _button; }
    }

    public void onClick()
    {
        // onClickCallback must be set before the first click; the click is routed through
        // UIInteractionUtils with a condition that always returns true.
        Sys.assert(_onClick != null , "onClick is null." );
        UIInteractionUtils.clickIconButtonProc(
            () => true ,
        () =>
        {
            _onClick(_buttonTag);
        }
        , null
        );
    }

    private void Start()
    {
        Sys.assert(_label != null, "label is null.");
        Sys.assert(_button != null, "button is null.");
    }
}
