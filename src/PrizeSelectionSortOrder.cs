/// <summary>
/// Sort choice of the prize selection dialog: the category and order with their localized names.
/// </summary>
public class PrizeSelectionSortOrder : IOrderChoices, ISortOrder<PrizeSelectionDialog.SORT_CATEGORY, PrizeSelectionDialog.SORT_ORDER>
{
	private PrizeSelectionDialog.SORT_CATEGORY _category;
	private PrizeSelectionDialog.SORT_ORDER _order;
	private string _categoryName;
	private string _orderName;

	/// <summary>
	/// The names are stored as given. A null name joins into the label as an empty string.
	/// </summary>
	public PrizeSelectionSortOrder( PrizeSelectionDialog.SORT_CATEGORY category, PrizeSelectionDialog.SORT_ORDER order, string categoryName, string orderName )
	{
		_category = category;
		_order = order;
		_categoryName = categoryName;
		_orderName = orderName;
	}

	/// <summary>
	/// The category name and the order name are joined by a line break, giving two lines.
	/// </summary>
	public string label { get { return _categoryName + "\n" + _orderName; } }
	public bool isChangeSprite { get { return false; } }
	public PrizeSelectionDialog.SORT_CATEGORY category { get { return _category; } }
	public PrizeSelectionDialog.SORT_ORDER order { get { return _order; } }
	public string categoryName { get { return _categoryName; } }
	public string orderName { get { return _orderName; } }
}
