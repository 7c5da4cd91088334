/*
 * Bundles the costume list, the initially chosen costume and two selection callbacks for the
 * avatar zoom dialog. It also holds an optional end callback, kept in the base parameter class's
 * field. Every value is set only in the constructor.
 */
using System;
using System.Collections.Generic;

public class AvatarZoomDialogParam : AbstractDialogParam
{
	private Action<CostumeSelectScrollCell.Data> _onSelect;

	private CostumeSelectScrollCell.Data _firstChoice;

	private Action<CostumeSelectScrollCell.Data> _externalChangeAvatar;

	/// <summary>
	/// The constructor replaces this empty default with the caller's own list object, which the
	/// dialog iterates directly rather than a copy.
	/// </summary>
	private List<CostumeSelectScrollCell.Data> _costumeDatalist = new List<CostumeSelectScrollCell.Data>();

	public List<CostumeSelectScrollCell.Data> costumeDatalist
	{
		get
		{
			return _costumeDatalist;
		}
	}

	public Action<CostumeSelectScrollCell.Data> onSelect
	{
		get
		{
			return _onSelect;
		}
	}

	public CostumeSelectScrollCell.Data firstChoice
	{
		get
		{
			return _firstChoice;
		}
	}

	public Action<CostumeSelectScrollCell.Data> externalChangeAvatar
	{
		get
		{
			return _externalChangeAvatar;
		}
	}

	public AvatarZoomDialogParam(List<CostumeSelectScrollCell.Data> costumeDatalist, CostumeSelectScrollCell.Data firstChoice, Action<CostumeSelectScrollCell.Data> onSelect, Action<CostumeSelectScrollCell.Data> externalChangeAvatar, Action onEnd = null)
	{
		// Stores the optional end callback in the field declared by the base parameter class.
		_onEnd = onEnd;
		_costumeDatalist = costumeDatalist;
		_firstChoice = firstChoice;
		_onSelect = onSelect;
		_externalChangeAvatar = externalChangeAvatar;
	}
}
