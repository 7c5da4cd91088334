/*
 * Holds a UI panel and nine anchor transforms laid out as a three-by-three grid of top, middle and
 * bottom rows with left, centre and right columns, all assigned in the inspector. Other code reads
 * them through get-only properties, so the references cannot be replaced at runtime. Start asserts
 * that the panel and each of the nine anchors is assigned.
 */
using UnityEngine;

public class CommonUIAnchorPoint : MonoBehaviour
{
    [SerializeField]
    private UIPanel _panel;

    [SerializeField]
    private Transform _topLeftAnchor;
    [SerializeField]
    private Transform _topCenterAnchor;
    [SerializeField]
    private Transform _topRightAnchor;

    [SerializeField]
    private Transform _middleLeftAnchor;
    [SerializeField]
    private Transform _middleCenterAnchor;
    [SerializeField]
    private Transform _middleRightAnchor;

    [SerializeField]
    private Transform _bottomLeftAnchor;
    [SerializeField]
    private Transform _bottomCenterAnchor;
    [SerializeField]
    private Transform _bottomRightAnchor;

    public UIPanel panel { get { return _panel; } }

    public Transform topLeftAnchor { get { return _topLeftAnchor; } }
    public Transform topCenterAnchor { get { return _topCenterAnchor; } }
    public Transform topRightAnchor { get { return _topRightAnchor; } }

    public Transform middleLeftAnchor { get { return _middleLeftAnchor; } }
    public Transform middleCenterAnchor { get { return _middleCenterAnchor; } }
    public Transform middleRightAnchor { get { return _middleRightAnchor; } }

    public Transform bottomLeftAnchor { get { return _bottomLeftAnchor; } }
    public Transform bottomCenterAnchor { get { return _bottomCenterAnchor; } }
    public Transform bottomRightAnchor { get { return _bottomRightAnchor; } }

    private void Start()
    {
        // These checks run once, when Start is called, not each time a property is read.
        Sys.assert(_panel != null, "panel is null.");

        Sys.assert(_topLeftAnchor != null, "topLeftAnchor is null.");
        Sys.assert(_topCenterAnchor != null, "topCenterAnchor is null.");
        Sys.assert(_topRightAnchor != null, "topRightAnchor is null.");

        Sys.assert(_middleLeftAnchor != null, "middleLeftAnchor is null.");
        Sys.assert(_middleCenterAnchor != null, "middleCenterAnchor is null.");
        Sys.assert(_middleRightAnchor != null, "middleRightAnchor is null.");

        Sys.assert(_bottomLeftAnchor != null, "bottomLeftAnchor is null.");
        Sys.assert(_bottomCenterAnchor != null, "bottomCenterAnchor is null.");
        Sys.assert(_bottomRightAnchor != null, "bottomRightAnchor is null.");

    }
}
