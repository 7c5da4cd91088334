/*
 * Defines a filter choice for one grade, holding a display string and a shared
 * `AvatarFilter.OrderGrade`. `grade` reads the value through that wrapper, and `isChangeSprite` is
 * always false.
 */
using UnityEngine;

public class AvatarFilterGrade : IOrderChoices, IItemChoicesOrder<AvatarFilter.OrderGrade>
{
	//========================================================================
	//public

	public AvatarFilterGrade(string label, AvatarFilter.OrderGrade grade)
	{
		_label = label;
		_grade = grade;
	}

	//========================================================================
	//IItemChoicesOrder implement

	public AvatarFilter.OrderGrade item
	{
		get { return _grade; }
	}

	public string label { get { return _label; } }

	public bool isChangeSprite
	{
		get
		{
			return false;
		}
	}

	//========================================================================
	//member variable

	public MasterClass.GRADE grade
	{
		get { return _grade.grade; }
	}

	private string _label;
	private AvatarFilter.OrderGrade _grade;
}
