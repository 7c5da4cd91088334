/*
 * Stretches a background widget to the four anchor points carried by its parameter object.
 * setParam accepts only a BinderBGParam and copies its left, right, bottom and top anchors onto
 * the serialized widget. Any other parameter type is ignored. The piece exposes no buttons.
 */
using UnityEngine;

public class BinderBG : AbstractPrefab, IBinderUIObject
{
	[SerializeField]
    private UIWidget _widget;

	public BinderUI.Button[] buttons{ get { return null; } }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        BinderBGParam param = prefabParam as BinderBGParam;
        if (param == null) { return; }

        _widget.setAncher(param.leftAnchor, param.rightAnchor,
						  param.bottomAnchor, param.topAnchor);
    }

	private void Start()
	{
		Sys.assert(_widget != null, "widget is null.");
	}
}

/// <summary>
/// Holds anchors set in the inspector; BinderBG.setParam reads them through these read-only
/// properties.
/// </summary>
public class BinderBGParam : AbstractPrefabParam
{
	[SerializeField]
	private UIRect.AnchorPoint _leftAnchor;
	public UIRect.AnchorPoint leftAnchor { get { return _leftAnchor; } }

	[SerializeField]
	private UIRect.AnchorPoint _rightAnchor;
	public UIRect.AnchorPoint rightAnchor { get { return _rightAnchor; } }

	[SerializeField]
	private UIRect.AnchorPoint _bottomAnchor;
	public UIRect.AnchorPoint bottomAnchor { get { return _bottomAnchor; } }

	[SerializeField]
	private UIRect.AnchorPoint _topAnchor;
	public UIRect.AnchorPoint topAnchor { get { return _topAnchor; } }
}
