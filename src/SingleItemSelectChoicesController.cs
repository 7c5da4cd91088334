/*
 * Tracks one selected item of type T across a set of choice cells. init registers each cell,
 * passing select as its handler and a predicate that compares the cell's item with the current
 * one. select(T) stores the item, refreshes every cell's selected flag, and runs exec at once if
 * immediateSelection was set. exec hands the current item to the selection callback and then
 * invokes execCallBack if one was given. Item equality is reference equality, because == on a
 * class-constrained T compares references.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 単一アイテム選択コントローラ.
/// </summary>
public class SingleItemSelectChoicesController<T> : IOrderChoicesController where T : class
{
	/// <summary> 即時選択 </summary>
	private bool _immediateSelection;

	/// <summary> 選択されたときのコールバック </summary>
	private Action<T> _selectItem;

	/// <summary> 選択されたアイテム </summary>
	private T _item;

	/// <summary> 実行コールバック </summary>
	private Action _execCallBack;

	/// <summary> 管理しているセル </summary>
	private List<IOrderChoicesCell> _cells = new List<IOrderChoicesCell>();

	/// <summary> コンストラクタ </summary>
	public SingleItemSelectChoicesController(Action<T> selectItem, T defaultItem = null, bool immediateSelection = false)
	{
		_selectItem = selectItem;
		// The item can stay null when there is no default, and exec would then pass null to the
		// callback.
		_item = defaultItem;
		_immediateSelection = immediateSelection;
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
		// The predicate asserts that the cell holds an item order, unlike select(T), which skips
		// such cells.
		cell.init(select, 
		order => 
		{
			IItemChoicesOrder<T> themeOrder = cell.orderChoices as IItemChoicesOrder<T>;

			Sys.assert(themeOrder != null, "item select is null.");

			T item = themeOrder.item;

			// References are compared, so an equal but distinct object does not count as selected.
			return (item == _item);
		});

		_cells.Add(cell);
	}
	
	/// <summary> 選択 </summary>
	public void select(IOrderChoices orderChoices)
	{
		IItemChoicesOrder<T> itemSelect = orderChoices as IItemChoicesOrder<T>;

		Sys.assert(itemSelect != null, "item select is null.");

		select(itemSelect.item);
	}

	/// <summary> 選択(アイテムから直接指定) </summary>
	public void select(T item)
	{
		_item = item;

		_cells.ForEach(cell => 
		{
			IItemChoicesOrder<T> itemSelect = cell.orderChoices as IItemChoicesOrder<T>;

			// Cells without an item order are left unchanged rather than deselected.
			if (itemSelect == null)
			{
				return;
			}

			cell.selected = (_item == itemSelect.item);
		});

		// Without immediateSelection, a choice only updates the highlights and waits for an
		// explicit exec.
		if (_immediateSelection)
		{
			exec();
		}
	}
	/// <summary> コマンド実行 </summary>
	public void exec()
	{
		_selectItem(_item);

		if (_execCallBack != null)
		{
			_execCallBack.Invoke();
		}
	}
}
