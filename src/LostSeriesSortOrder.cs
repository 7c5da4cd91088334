/*
 * Same design as the dungeon sort choice, but its comparisons take lost cell data. It holds the
 * static tables of locale ids and comparison delegates, keyed by category and then by order. An
 * instance carries one category and order pair and their display strings, joined with a newline in
 * label.
 */
using System.Collections;

public class LostSeriesSortOrder : IOrderChoices, ISortOrder<LostSeriesSortOrder.SORT_CATEGORY, LostSeriesSortOrder.SORT_ORDER> {
	public enum SORT_CATEGORY {
		RATE,
	}

	public enum SORT_ORDER {
		GREATER,
		LESS,
	}

	public delegate int Comparison(LostArchivePanelLostCell.Data a, LostArchivePanelLostCell.Data b);

	public static readonly Hashtable SORT_CATEGPRY_NAME = new Hashtable {
		{ SORT_CATEGORY.RATE, LocaleDef.COMMON.FINISH_RATE },
	};

	public static readonly Hashtable SORT_ORDER_SYMBOL = new Hashtable {
		{ SORT_ORDER.GREATER, LocaleDef.COMMON.GREATER },
		{ SORT_ORDER.LESS, LocaleDef.COMMON.LESS },
	};

	/// <summary>
	/// Nested by category, then by order. Each pair maps to the locale id of its order name.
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
	/// Same truncation as the dungeon table: compRate 0.42 against 0.3 gives 42 - 30 = 12, and
	/// rates that differ by less than one hundredth can compare equal. LESS swaps the operands.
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

	public LostSeriesSortOrder(SORT_CATEGORY sortCategory, SORT_ORDER sortOrder, string categoryName, string orderName) {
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
