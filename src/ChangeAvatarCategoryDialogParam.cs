/*
 * Carries the player character used to set up the categories and the callback that receives the
 * chosen category type id. The setter allows the callback to be replaced after construction.
 */
using System;

public class ChangeAvatarCategoryDialogParam : AbstractDialogParam
{
	private Action<uint> _clickCallback;

	private PlayerCharacter _character;

	public PlayerCharacter character
	{
		get
		{
			return _character;
		}
	}

	public Action<uint> clickCallback
	{
		get
		{
			return _clickCallback;
		}
		set
		{
			_clickCallback = value;
		}
	}

	public ChangeAvatarCategoryDialogParam(Action<uint> clickCallback, PlayerCharacter character)
	{
		_clickCallback = clickCallback;
		_character = character;
	}
}
