/*
 * Single-button dialog parameters carrying the treasure that TreasureGetDialog displays; it is
 * null until set.
 */
using UnityEngine;

public class TreasureGetDialogParam : CommonDialogSingleButtonParam, ITreasureGetDialogParam
{
	private Treasure _treasure;
	
	public TreasureGetDialogParam() : base()
	{
	}
	
	public Treasure treasure
	{
		get{return _treasure;}
		set{_treasure = value;}
	}
}
