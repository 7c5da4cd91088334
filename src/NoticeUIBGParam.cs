/*
 * Read-only holder for the left, right, bottom and top anchor points; NoticeUIBG passes them to
 * its widget in that order.
 */
using UnityEngine;


public class NoticeUIBGParam : AbstractPrefabParam
{
    [SerializeField] UIRect.AnchorPoint _leftAnchor = null;
    [SerializeField] UIRect.AnchorPoint _rightAnchor = null;
    [SerializeField] UIRect.AnchorPoint _bottomAnchor = null;
    [SerializeField] UIRect.AnchorPoint _topAnchor = null;

    public UIRect.AnchorPoint leftAnchor { get { return _leftAnchor; } }

    public UIRect.AnchorPoint rightAnchor { get { return _rightAnchor; } }

    public UIRect.AnchorPoint bottomAnchor { get { return _bottomAnchor; } }

    public UIRect.AnchorPoint topAnchor { get { return _topAnchor; } }
}
