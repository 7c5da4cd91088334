/*
 * Carries the player whose characters are shown, the callback that receives the chosen character
 * and the display mode that picks the caption, which is CHANGE unless the caller gives SELECT. All
 * three are set once in the constructor, and the dialog ignores the callback's bool result.
 */
using System;

public class CharacterSelectDialogParam : AbstractDialogParam
{
	private Player _player;

	private Func<PlayerCharacter, bool> _onSelected;

	private CharacterSelectDialog.DISPMODE _dispMode;

	public Player player
	{
		get
		{
			return _player;
		}
	}

	public Func<PlayerCharacter, bool> onSelected
	{
		get
		{
			return _onSelected;
		}
	}

	public CharacterSelectDialog.DISPMODE dispMode
	{
		get
		{
			return _dispMode;
		}
	}

	public CharacterSelectDialogParam(Player player, Func<PlayerCharacter, bool> onSelected, CharacterSelectDialog.DISPMODE dispMode = CharacterSelectDialog.DISPMODE.CHANGE)
	{
		_player = player;
		_onSelected = onSelected;
		_dispMode = dispMode;
	}
}
