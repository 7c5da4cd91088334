/*
 * Defines a category filter choice for avatar lists, with a display string and a bit set of
 * `FILTER_CATEGORY` values. It also provides shared tables of category labels and of grade
 * wrappers for `AvatarFilterGrade` choices.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AvatarFilter : IOrderChoices, ICategorySelectOrder<AvatarFilter.FILTER_CATEGORY>
{
	//========================================================================
	//constant / enum / class variable

	public enum FILTER_CATEGORY
	{
		ALL,
		CLASS,
		GRADE,
	}

	public static readonly Hashtable FILTER_CATEGORY_LABELS = new Hashtable() {
		{ FILTER_CATEGORY.ALL,		LocaleDef.COMMON.FILTER_ALL },
		{ FILTER_CATEGORY.CLASS,	LocaleDef.COMMON.FILTER_CLASS },
		{ FILTER_CATEGORY.GRADE,	LocaleDef.COMMON.FILTER_GRADE },
	};

	/// <summary>
	/// Wraps a grade in a class instance so that it can be used as the item type of
	/// `IItemChoicesOrder`.
	/// </summary>
	public class OrderGrade
	{
		public MasterClass.GRADE grade;
	}

	/// <summary>
	/// One shared instance for each grade from `GRADE_1` to `GRADE_7`, keyed by the grade itself.
	/// </summary>
	public static readonly Dictionary<MasterClass.GRADE, OrderGrade> ORDER_GRADES = new Dictionary<MasterClass.GRADE, OrderGrade>() {
		{ MasterClass.GRADE.GRADE_1, new OrderGrade() { grade = MasterClass.GRADE.GRADE_1 } },
		{ MasterClass.GRADE.GRADE_2, new OrderGrade() { grade = MasterClass.GRADE.GRADE_2 } },
		{ MasterClass.GRADE.GRADE_3, new OrderGrade() { grade = MasterClass.GRADE.GRADE_3 } },
		{ MasterClass.GRADE.GRADE_4, new OrderGrade() { grade = MasterClass.GRADE.GRADE_4 } },
		{ MasterClass.GRADE.GRADE_5, new OrderGrade() { grade = MasterClass.GRADE.GRADE_5 } },
		{ MasterClass.GRADE.GRADE_6, new OrderGrade() { grade = MasterClass.GRADE.GRADE_6 } },
		{ MasterClass.GRADE.GRADE_7, new OrderGrade() { grade = MasterClass.GRADE.GRADE_7 } }
	};

	//========================================================================
	//public

	public AvatarFilter(string label, EnumBit32<FILTER_CATEGORY> category)
	{
		_label = label;
		_category = category;
	}

	//========================================================================
	//member variable

	private string _label;
	private EnumBit32<FILTER_CATEGORY> _category;

	//========================================================================
	//IOrderChoices implement

	public string label { get { return category; } }

	//========================================================================
	//ICategorySelectOrder implement

	public string category
	{
		get { return _label; }
	}

	public EnumBit32<FILTER_CATEGORY> bits
	{
		get { return _category; }
	}

	/// <summary>
	/// True only when `_category` has exactly the bits of every `FILTER_CATEGORY` value, that is,
	/// when ALL, CLASS and GRADE are all selected.
	/// </summary>
	public bool isChangeSprite
	{
		get
		{
			EnumBit32<FILTER_CATEGORY> CATEGORY = new EnumBit32<FILTER_CATEGORY>(EnumExtension.Values<FILTER_CATEGORY>());
			return CATEGORY.bits == _category.bits;
		}
	}
}
