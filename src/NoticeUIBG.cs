/*
 * Background prefab that anchors its widget to the four anchor points from a NoticeUIBGParam; it
 * exposes no buttons.
 */
using UnityEngine;


public class NoticeUIBG : AbstractPrefab, INoticeUIObject
{
    [SerializeField] UIWidget _widget = null;

    public NoticeUI.Button[] buttons { get { return null; } }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        base.setParam(prefabParam);

        NoticeUIBGParam param = prefabParam as NoticeUIBGParam;
        // Any other parameter type leaves the anchors as they were.
        if (param == null)
        {
            return;
        }

        _widget.setAncher(param.leftAnchor, param.rightAnchor, param.bottomAnchor, param.topAnchor);
    }

    void Start()
    {
        Sys.assert(_widget != null, "widget is null.");
	}
}
