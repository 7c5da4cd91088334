/*
 * Read-only parameter holding the treasure content for TreasureSimpleDispDialog; the value may be
 * null.
 */
using UnityEngine;

public class TreasureSimpleDispDialogParam : AbstractDialogParam, ISimpleDispDialogParam
{
	private ITreasureContent _treasure;
	
	public TreasureSimpleDispDialogParam(ITreasureContent treasure)
	{
		_treasure = treasure;
	}
	
	public ITreasureContent treasure
	{
		get{return _treasure;}
	}
}
