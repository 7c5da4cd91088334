/// <summary>
/// Holds four UIRect anchor points for the left, right, bottom and top edges, which are set through
/// Unity serialization, typically in the inspector, and are exposed to other code as read-only
/// properties.
/// </summary>
public class DeckEditUIBGParam : AbstractPrefabParam
{
    // エディタ上で編集していると楽だから、あえてSerialize
    [UnityEngine.SerializeField]
    private UIRect.AnchorPoint _leftAnchor;

    // エディタ上で編集していると楽だから、あえてSerialize
    [UnityEngine.SerializeField]
    private UIRect.AnchorPoint _rightAnchor;

    // エディタ上で編集していると楽だから、あえてSerialize
    [UnityEngine.SerializeField]
    private UIRect.AnchorPoint _bottomAnchor;

    // エディタ上で編集していると楽だから、あえてSerialize
    [UnityEngine.SerializeField]
    private UIRect.AnchorPoint _topAnchor;

    /// <summary>
    /// The properties have no setters, so callers can read the anchors but cannot change them at
    /// runtime.
    /// </summary>
    public UIRect.AnchorPoint leftAnchor { get { return _leftAnchor; } }
    public UIRect.AnchorPoint rightAnchor { get { return _rightAnchor; } }
    public UIRect.AnchorPoint bottomAnchor { get { return _bottomAnchor; } }
    public UIRect.AnchorPoint topAnchor { get { return _topAnchor; } }
}
