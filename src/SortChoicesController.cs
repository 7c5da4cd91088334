/*
 * Holds a sort category and a sort order, each nullable, and keeps the choice cells' highlights in
 * step with them. select stores both values from the chosen cell and refreshes each cell's
 * selected flag through isSelected. A cell counts as selected only when both values are set and
 * both match its own. exec passes both values to the sort callback and then to execCallBack.
 * Unlike the single-item controller, select never runs exec by itself.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 並び替えコントローラ.
/// </summary>
public class SortChoicesController<EC,EO> : IOrderChoicesController where EC : struct, IComparable, IFormattable, IConvertible where EO : struct, IComparable, IFormattable, IConvertible
{
	/// <summary> 並び替えカテゴリ：NONEの時にnull </summary>
	private EC? _selectedCategory;

	/// <summary> 並び替え順：NONEの時にnull </summary>
	private EO? _selectedOrder;

	/// <summary> 実行時に呼ばれるコールバック </summary>
	private Action<EC?, EO?> _sort;

	/// <summary> 実行コールバック </summary>
	private Action _execCallBack;

	/// <summary> 管理しているセル </summary>
	private List<IOrderChoicesCell> _cells = new List<IOrderChoicesCell>();

	/// <summary> コンストラクタ </summary>
	public SortChoicesController(Action<EC?, EO?> sort, EC? defaultCategory = null, EO? defaultorder = null)
	{
		_sort = sort;
		_selectedCategory = defaultCategory;
		// Either default may be null, and isSelected then reports no cell as selected until select
		// is called.
		_selectedOrder = defaultorder;
	}

	// ********************************************************************/
	// set/get
	// ********************************************************************/
	/// <summary> 感触実行コールバック登録 </summary>
	public Action execCallBack
	{
		set
		{
			_execCallBack = value;
		}
	}

	// ********************************************************************/
	// IOrderChoicesController
	// ********************************************************************/
	/// <summary> セルを章初期化 </summary>
	public void init(List<IOrderChoicesCell> cells)
	{
		cells.ForEach(cell => 
		{
			init(cell);
		});
	}
	/// <summary> セル章初期化 </summary>
	public void init(IOrderChoicesCell cell)
	{
		// The predicate returns false for cells that do not hold a sort order, instead of
		// asserting as isSelected would.
		cell.init(select, 
		order =>
		{
			// テーマ以外の場合は表示しないようにする
			ISortOrder<EC,EO> themeOrder = cell.orderChoices as ISortOrder<EC,EO>;
			
			// The value is cast to object so that this is a plain reference null test.
			if((object)themeOrder == null)
			{
				return false;
			}

			return isSelected(order);
		});

		_cells.Add(cell);
	}

	/// <summary> コマンド実行 </summary>
	public void exec()
	{
		_sort(_selectedCategory, _selectedOrder);

		if (_execCallBack != null)
		{
			_execCallBack.Invoke();
		}
	}

	/// <summary> 選択 </summary>
	public void select(IOrderChoices orderChoices)
	{
		ISortOrder<EC,EO> sortOrder = orderChoices as ISortOrder<EC,EO>;

		Sys.assert(sortOrder != null, "sort order is null.");

		// Both values come from the same cell, so selecting a cell replaces any earlier category
		// and order together.
		_selectedCategory = sortOrder.category;
		_selectedOrder = sortOrder.order;

		_cells.ForEach(cell =>
		{
			// Cells that do not hold an ISortOrder are skipped.
			if (!(cell.orderChoices is ISortOrder<EC,EO>))
			{
				return;
			}

			cell.selected = isSelected(cell.orderChoices);
		});
	}

	/// <summary>
	/// 選択中か判定.
	/// </summary>
	private bool isSelected(IOrderChoices orderChoices)
	{
		ISortOrder<EC,EO> sortOrder = orderChoices as ISortOrder<EC,EO>;

		Sys.assert(sortOrder != null, "sort order is null.");

		// 何も選ばれていない場合
		if (!_selectedCategory.HasValue)
		{
			// A missing category makes every cell unselected, whatever its order.
			return false;
		}
		
		// The nullable argument is boxed to its underlying value when set, so CompareTo compares
		// two values of EC.
		if (sortOrder.category.CompareTo(_selectedCategory) != 0)
		{
			return false;
		}

		// 何も選ばれていない場合
		if (!_selectedOrder.HasValue)
		{
			// A missing order also makes every cell unselected, even when its category matches.
			return false;
		}

		if (sortOrder.order.CompareTo(_selectedOrder) != 0)
		{
			return false;
		}
		
		return true;
	}
}
