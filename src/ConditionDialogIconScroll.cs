/*
 * Fills a horizontally scrolling strip of small condition icons for one unit and sets the matching
 * mid-category header icon. Each public init picks a set of entries: conditions from a buff or
 * debuff category, or attribute tolerances. It builds one IconData per entry, flagged by whether
 * the unit currently has it, and adds it to _scrollView offset by _IconMergin. Once all data is
 * added, it resizes the view to _scrollArea, repositions, resets the scroll and shows the arrows
 * only when the counted entries exceed SCROLL_ITEM_CNT. Entries the unit lacks still get an icon,
 * built from a placeholder param.
 */
using System.Collections.Generic;

using UnityEngine;

public class ConditionDialogIconScroll : MonoBehaviour
{
	/// <summary>
	/// Default for _IconMergin, the x offset passed to addData for every icon.
	/// </summary>
	private const float ICON_MERGIN = 75f;
	// 幅×4 +はみ出の1/4
	private const int SCROLL_ITEM_CNT = 5;


	[SerializeField]
	private SavingObjectScrollView _scrollView = null;

	[SerializeField]
	private ConditionDialogMidCatIcon _midCatIcon = null;

	[SerializeField]
	private GameObject _smallIconPrefab = null;

	[SerializeField]
	private GameObject _setActiveObject = null;

	[SerializeField]
	private UIWidget _scrollArea = null;

	[SerializeField]
	private UIButtonCustom _leftArrow = null;

	[SerializeField]
	private UIButtonCustom _rightArrow = null;

	private List<AbstractUnit.CONDITION> _conditionList = null;

	/// <summary>
	/// Serialized, so a value set in the inspector replaces the 75 default.
	/// </summary>
	[SerializeField]
	private float _IconMergin = ICON_MERGIN;

	public SavingObjectScrollView scrollView
	{
		get{ return _scrollView;}
	}

	/// <summary>
	///バフの初期化
	/// </summary>
	/// <param name="buffMidCategory">Buff mid category.</param>
	public void init( AbstractUnit.BUFF buffMidCategory, AbstractUnit unit )
	{
		// The list depends on both the category and the unit's type, so two units can get
		// different lists for one category.
		_conditionList = AbstractUnit.getBuffWithCategory( buffMidCategory, unit.unitType );

		setScrollViewItems( _conditionList, unit );

		// A count of 0 keeps the header's count label hidden, because setCount shows it only for
		// counts above zero.
		_midCatIcon.init( buffMidCategory, 0 );
	}
	/// <summary>
	///デバフの初期化
	/// </summary>
	/// <param name="debuffMidCategory">Debuff mid category.</param>
	public void init( AbstractUnit.DEBUFF debuffMidCategory, AbstractUnit unit )
	{
		_conditionList = AbstractUnit.getDebuffWithCategory( debuffMidCategory, unit.unitType );

		setScrollViewItems( _conditionList, unit );

		_midCatIcon.init( debuffMidCategory, 0 );
	}

	//attr
	public void initAttrBuff( AbstractUnit unit )
	{
		setScrollViewItemsAttrBuff( unit );

		// The attribute buff header reuses the BUFF.DEFENCE entry of the mid icon buff table.
		_midCatIcon.init( AbstractUnit.BUFF.DEFENCE, 0 );
	}

	public void initAttrDebuff( AbstractUnit unit )
	{
		setScrollViewItemsAttrDebuff( unit );

		// Looks up the WEAKNESS entry in the attribute tolerance table, so the name goes to the
		// debuff label.
		_midCatIcon.init( BattleAttr.TOLERANCE.WEAKNESS, 0 );
	}

	// Use this for initialization
	void Start()
	{
		Sys.assert( _scrollView != null, "scrollView is null." );
		Sys.assert( _midCatIcon != null, "midCatIcon is null." );
		Sys.assert( _smallIconPrefab != null, "smallIconPrefab is null." );
		Sys.assert( _setActiveObject != null, "setActiveObject is null." );
	}

	/// <summary>
	/// スクロールビューのアイテムをセット
	/// </summary>
	/// <param name="conditionList">Condition list.</param>
	private void setScrollViewItems( List<AbstractUnit.CONDITION> conditionList, AbstractUnit unit )
	{
		// An empty list hides the whole _setActiveObject and returns before the scroll view or the
		// arrows are touched.
		if ( _conditionList.Count <= 0 )
		{
			_setActiveObject.gameObject.SetActive( false );
			return;
		}

		AbstractUnit.ConditionParam param = null;
		int loopCnt = 0;
		foreach ( AbstractUnit.CONDITION condition in conditionList )
		{
			if ( !unit.isCondition( condition ) )
			{
				// Placeholder for a condition the unit doesn't have; the flag built below is then
				// false, so the icon is shown as inactive.
				param = new AbstractUnit.ConditionParam( condition, null, 0 );
			}
			else
			{
				param = unit.getConditionParam( condition );
			}

			ConditionDialogSmallCatIcon.IconData iconData = new ConditionDialogSmallCatIcon.IconData( unit.isCondition( condition ), param );

			_scrollView.addData<ConditionDialogSmallCatIcon.IconData>( iconData, new Vector3( _IconMergin, 0.0f, 0.0f ) );
			loopCnt++;
		}
		// These three calls run once, after every addData: resize to the area widget, lay out the
		// items, then move the scroll back to its start.
		_scrollView.changeSize( new Vector2( _scrollArea.width, _scrollArea.height ) );

		_scrollView.reposition();
		_scrollView.resetPosition();

		setActiveArrows( loopCnt > SCROLL_ITEM_CNT );
	}

	/// <summary>
	/// 耐性を除くスクロールビューアイテム
	/// </summary>
	/// <param name="unit">Unit.</param>
	private void setScrollViewItemsAttrBuff( AbstractUnit unit )
	{
		//攻撃減腫
		AbstractUnit.ConditionParam param = null;
		// DOWN_DAMAGE is added first as its own icon and is skipped in the special loop below, so
		// it appears only once.
		if ( !unit.isCondition( AbstractUnit.CONDITION.DOWN_DAMAGE ) )
		{
			param = new AbstractUnit.ConditionParam( AbstractUnit.CONDITION.DOWN_DAMAGE, null, 0 );
		}
		else
		{
			param = unit.getConditionParam( AbstractUnit.CONDITION.DOWN_DAMAGE );
		}
		ConditionDialogSmallCatIcon.IconData iconData = new ConditionDialogSmallCatIcon.IconData( unit.isCondition( AbstractUnit.CONDITION.DOWN_DAMAGE ), param );
		_scrollView.addData<ConditionDialogSmallCatIcon.IconData>( iconData, new Vector3( _IconMergin, 0.0f, 0.0f ) );


		// 属性
		int loopCnt = 1;
		// loopCnt starts at 1 to count the DOWN_DAMAGE icon. For each remaining tolerance, every
		// attribute gets one icon, so 3 tolerances and 6 attributes would add 18 icons.
		foreach ( BattleAttr.TOLERANCE tolerance in EnumExtension.Values<BattleAttr.TOLERANCE>() )
		{
			// NORMAL, WEAKNESS and REFLECT are left out here; weakness has its own row in
			// setScrollViewItemsAttrDebuff.
			if ( tolerance == BattleAttr.TOLERANCE.NORMAL || tolerance == BattleAttr.TOLERANCE.WEAKNESS || tolerance == BattleAttr.TOLERANCE.REFLECT )
			{
				continue;
			}
			foreach ( BattleAttr.ATTR attr in EnumExtension.Values<BattleAttr.ATTR>() )
			{
				BattleAttr.TOLERANCE unitAttrTolerance = unit.getAttrToleranceByAttr( attr );

				AbstractUnit.AttrParam attrParam = null;

				bool isUnitAttrParams = false;
				// An icon is active only when the unit's tolerance for this attribute equals the
				// current tolerance and getTmpAttrParam returns a non-null param.
				if ( unitAttrTolerance == tolerance )
				{
					attrParam = unit.getTmpAttrParam( attr );

					if ( attrParam != null )
					{
						isUnitAttrParams = true;
					}
				}

				if ( attrParam == null )
				{
					// Placeholder with zero values, used when the tolerance doesn't match or the
					// unit has no temporary param.
					attrParam = new AbstractUnit.AttrParam( attr, tolerance, 0, 0 );					
				}

				ConditionDialogSmallCatIcon.IconData attrIconData = new ConditionDialogSmallCatIcon.IconData( isUnitAttrParams, attrParam );

				_scrollView.addData<ConditionDialogSmallCatIcon.IconData>( attrIconData, new Vector3( _IconMergin, 0.0f, 0.0f ) );
				loopCnt++;
			}
		}

		// 特殊
		AbstractUnit.CONDITION[] specialConditions = (AbstractUnit.CONDITION[])AbstractUnit.BUFF_CONDITION_LIST[AbstractUnit.BUFF.DEFENCE];

		// The extra conditions come from the DEFENCE entry of BUFF_CONDITION_LIST, cast to a
		// CONDITION array.
		foreach ( AbstractUnit.CONDITION condition in specialConditions )
		{
			// Skips DOWN_DAMAGE, which is already added, and the four damage conversion
			// conditions.
			if ( condition == AbstractUnit.CONDITION.DOWN_DAMAGE ||
				 condition == AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_MONEY ||
				 condition == AbstractUnit.CONDITION.CONVERT_DAMAGE_TO_LUCK ||
				 condition == AbstractUnit.CONDITION.CONVERT_DOWN_DAMAGE_TO_MONEY ||
				 condition == AbstractUnit.CONDITION.CONVERT_DOWN_DAMAGE_TO_LUCK )
			{
				continue;
			}

			if ( !unit.isCondition( condition ) )
			{
				param = new AbstractUnit.ConditionParam( condition, null, 0 );
			}
			else
			{
				param = unit.getConditionParam( condition );
			}

			iconData = new ConditionDialogSmallCatIcon.IconData( unit.isCondition( condition ), param );

			_scrollView.addData<ConditionDialogSmallCatIcon.IconData>( iconData, new Vector3( _IconMergin, 0.0f, 0.0f ) );
		}
		// loopCnt at this point counts the DOWN_DAMAGE icon and the attribute icons.
		_scrollView.changeSize( new Vector2( _scrollArea.width, _scrollArea.height ) );

		_scrollView.reposition();
		_scrollView.resetPosition();

		setActiveArrows( loopCnt > SCROLL_ITEM_CNT );
	}

	//耐性スクロールビューアイテムのセット
	private void setScrollViewItemsAttrDebuff( AbstractUnit unit )
	{
		int loopCnt = 0;
		// One icon per attribute, all shown under the WEAKNESS tolerance.
		foreach ( BattleAttr.ATTR attr in EnumExtension.Values<BattleAttr.ATTR>() )
		{
			BattleAttr.TOLERANCE unitAttrTolerance = unit.getAttrToleranceByAttr( attr );

			AbstractUnit.AttrParam attrParam = null;

			// The unit's temporary param is used only for attributes it is currently weak to.
			// Every other attribute falls through to the placeholder.
			if ( unitAttrTolerance == BattleAttr.TOLERANCE.WEAKNESS )
			{
				attrParam = unit.getTmpAttrParam( attr );
			}

			if ( attrParam == null )
			{
				attrParam = new AbstractUnit.AttrParam( attr, BattleAttr.TOLERANCE.WEAKNESS, 0, 0 );
			}

			// The active flag comes from turnMax instead of isCondition. Placeholders carry 0, so
			// they are always inactive.
			ConditionDialogSmallCatIcon.IconData attrIconData = new ConditionDialogSmallCatIcon.IconData( attrParam.turnMax != 0 , attrParam );

			_scrollView.addData<ConditionDialogSmallCatIcon.IconData>( attrIconData, new Vector3( _IconMergin, 0.0f, 0.0f ) );
			loopCnt++;
		}


		_scrollView.changeSize( new Vector2( _scrollArea.width, _scrollArea.height ) );

		_scrollView.reposition();
		_scrollView.resetPosition();

		setActiveArrows( loopCnt > SCROLL_ITEM_CNT );
	}

	/// <summary>
	/// Both arrows are always switched together.
	/// </summary>
	private void setActiveArrows( bool isActive )
	{
		_leftArrow.gameObject.SetActive( isActive );
		_rightArrow.gameObject.SetActive( isActive );
	}
}
