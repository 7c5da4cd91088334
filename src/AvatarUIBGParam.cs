using UnityEngine;

/// <summary>
/// アバター画面背景UIのパラメータ.
/// </summary>
public class AvatarUIBGParam : AbstractPrefabParam
{
    /// <summary>
    /// 左のアンカー.
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _leftAnchor = null;
    /// <summary>
    /// 右のアンカー.
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _rightAnchor = null;
    /// <summary>
    /// 下のアンカー.
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _bottomAnchor = null;
    /// <summary>
    /// 上のアンカー.
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _topAnchor = null;

    /// <summary>
    /// 左のアンカー.
    /// </summary>
    public UIRect.AnchorPoint leftAnchor
    {
        // Each anchor is set in the inspector and passed as is to the widget's anchor setup; an
        // unassigned anchor stays null.
        get { return _leftAnchor; }
    }

    /// <summary>
    /// 右のアンカー.
    /// </summary>
    public UIRect.AnchorPoint rightAnchor
    {
        get { return _rightAnchor; }
    }

    /// <summary>
    /// 下のアンカー.
    /// </summary>
    public UIRect.AnchorPoint bottomAnchor
    {
        get { return _bottomAnchor; }
    }

    /// <summary>
    /// 上のアンカー.
    /// </summary>
    public UIRect.AnchorPoint topAnchor
    {
        get { return _topAnchor; }
    }
}
