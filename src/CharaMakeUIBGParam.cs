/*
 * Holds four inspector-assigned anchor points, one for each edge, and exposes them read-only.
 * CharaMakeUIBG passes them to its widget in left, right, bottom, top order, and unassigned fields
 * stay null.
 */
using UnityEngine;

public class CharaMakeUIBGParam : AbstractPrefabParam
{
	[SerializeField]
	private UIRect.AnchorPoint	_leftAnchor		= null;
	[SerializeField]
	private UIRect.AnchorPoint	_rightAnchor	= null;
	[SerializeField]
	private UIRect.AnchorPoint	_bottomAnchor	= null;
	[SerializeField]
	private UIRect.AnchorPoint	_topAnchor		= null;


	public UIRect.AnchorPoint leftAnchor
	{
		get { return _leftAnchor; }
	}
	public UIRect.AnchorPoint rightAnchor
	{
		get { return _rightAnchor; }
	}
	public UIRect.AnchorPoint bottomAnchor
	{
		get { return _bottomAnchor; }
	}
	public UIRect.AnchorPoint topAnchor
	{
		get { return _topAnchor; }
	}
}
