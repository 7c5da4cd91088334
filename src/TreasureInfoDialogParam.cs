/*
 * Dialog parameters holding a treasure and an optional end callback, which goes into the inherited
 * _onEnd field.
 */
using System;

public class TreasureInfoDialogParam : AbstractDialogParam
{
	private ITreasureContent _treasure;
	
	public TreasureInfoDialogParam(
		ITreasureContent	treasure,
		Action				onEnd = null
	)
	{
		_treasure	= treasure;
		_onEnd		= onEnd;
	}
	
	public ITreasureContent treasure
	{
		get{return _treasure;}
		set{_treasure = value;}
	}
}
