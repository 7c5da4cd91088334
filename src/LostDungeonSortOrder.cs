/*
 * One dungeon sort choice for the order dialog, along with the static tables that the center
 * object reads. The tables hold locale ids for category names, order symbols and order names, plus
 * comparison delegates keyed first by category and then by order. An instance only carries a
 * category, an order and their two display strings, which label joins with a newline.
 */
using System.Collections;

public class LostDungeonSortOrder : IOrderChoices, ISortOrder<LostDungeonSortOrder.SORT_CATEGORY, LostDungeonSortOrder.SORT_ORDER> {
	public enum SORT_CATEGORY {
		RATE,
	}

	public enum SORT_ORDER {
		GREATER,
		LESS,
	}

	public delegate int Comparison(LostArchivePanelDungeonCell.Data a, LostArchivePanelDungeonCell.Data b);

	public static readonly Hashtable SORT_CATEGPRY_NAME = new Hashtable {
		{ SORT_CATEGORY.RATE, LocaleDef.COMMON.FINISH_RATE },
	};

	public static readonly Hashtable SORT_ORDER_SYMBOL = new Hashtable {
		{ SORT_ORDER.GREATER, LocaleDef.COMMON.GREATER },
		{ SORT_ORDER.LESS, LocaleDef.COMMON.LESS },
	};

	/// <summary>
	/// Nested by category, then by order. createSortDialog asserts that every pair has an entry.
	/// </summary>
	public static readonly Hashtable SORT_ORDER_STRING = new Hashtable {
		{
			SORT_CATEGORY.RATE,
			new Hashtable{
				{ SORT_ORDER.GREATER, LocaleDef.COMMON.LARGEST },
				{ SORT_ORDER.LESS, LocaleDef.COMMON.NUMERICAL_ORDER },
			}
		},
	};

	/// <summary>
	/// Rates are scaled by 100 and truncated before subtracting. So 0.756 against 0.5 gives 75 - 50
	/// = 25, while 0.751 and 0.759 both become 75 and compare equal. LESS is the same calculation
	/// with the operands swapped.
	/// </summary>
	public static readonly Hashtable SORT_FUNCS = new Hashtable {
		{
			SORT_CATEGORY.RATE,
			new Hashtable{
				{ SORT_ORDER.GREATER, (Comparison)((a, b) => { return (int)(a.compRate*100) - (int)(b.compRate*100); }) },
				{ SORT_ORDER.LESS, (Comparison)((a, b) => { return (int)(b.compRate*100) - (int)(a.compRate*100); }) },
			}
		},
	};

	private string _categoryName;
	private string _orderName;
	private SORT_CATEGORY _sortCategory;
	private SORT_ORDER _sortOrder;

	public LostDungeonSortOrder(SORT_CATEGORY sortCategory, SORT_ORDER sortOrder, string categoryName, string orderName) {
		this._sortCategory = sortCategory;
		this._sortOrder = sortOrder;
		this._categoryName = categoryName;
		this._orderName = orderName;
	}

	/// <summary>
	/// Category name on the first line, order name on the second.
	/// </summary>
	public string label {
		get { return this.categoryName + "\n" + this.orderName; }
	}

	public string categoryName {
		get { return this._categoryName; }
	}

	public string orderName {
		get { return this._orderName; }
	}

	public bool isChangeSprite {
		get { return false; }
	}

	public SORT_CATEGORY category {
		get { return this._sortCategory; }
	}

	public SORT_ORDER order {
		get { return this._sortOrder; }
	}
}
