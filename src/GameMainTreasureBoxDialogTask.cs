using System;

/// <summary>
/// Opens the treasure box dialog of a dungeon box, titled after the box's kind, and waits until it
/// closes; onSelected gets the pick (or CANCEL when the box is broken instead).
/// </summary>
public class GameMainTreasureBoxDialogTask : GameMainWaitDialogTask
{
	public GameMainTreasureBoxDialogTask( TreasureBox treasureBox, Action<TreasureBoxDialog.SELECTED_TYPE, Treasure> onSelected )
		// The dialog kinds follow the box kinds one for one.
		: base( new TreasureBoxDialogParam( (TreasureBoxDialog.DIALOG_TYPE)(int)treasureBox.m.type, treasureBox.treasures, onSelected ) )
	{
	}
}
