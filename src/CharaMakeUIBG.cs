/*
 * A background UI piece. setParam anchors its widget to the four edge anchors of a
 * CharaMakeUIBGParam, and a param of any other type leaves the widget unchanged.
 */
using UnityEngine;

public class CharaMakeUIBG : AbstractCharaMakeUIObject
{
	[SerializeField]
	private UIWidget	_widget = null;



	public override void setParam( AbstractPrefabParam prefabParam )
	{
		CharaMakeUIBGParam param = prefabParam as CharaMakeUIBGParam;
		if( param == null ) { return; }

		_widget.setAncher(
			param.leftAnchor,
			param.rightAnchor,
			param.bottomAnchor,
			param.topAnchor
		);
	}


	protected override void Start()
	{
		Sys.assert( _widget != null, "widget is null." );
	}
}
