/*
 * Defines a filter choice that pairs a display string with one `MasterRanking` item. Both `label`
 * and `category` return that string, and `isChangeSprite` is always false.
 */
using UnityEngine;

public class AvatarFilterClass : IOrderChoices, IItemChoicesOrder<MasterRanking>
{
	//========================================================================
	//public

	public AvatarFilterClass(string label, MasterRanking category)
	{
		_label = label;
		_category = category;
	}

	//========================================================================
	//member variable

	private string _label;
	private MasterRanking _category;

	//========================================================================
	//IOrderChoices implement

	public string label { get { return category; } }

	public string category
	{
		get { return _label; }
	}

	//========================================================================
	//IItemChoicesOrder implement

	public MasterRanking item
	{
		get { return _category; }
	}

	public bool isChangeSprite
	{
		get
		{
			return false;
		}
	}
}
