/*
 * Base for sort-order choice dialogs. createCategoryList sets the title and fills a
 * SavingObjectScrollView with one OrderChoicesCell per entry of param.orderChoices, built from the
 * prefab that initDialog checks. The constant pairs give the visible cell count and column count
 * for narrow, middle and wide layouts, which subclasses pass in as viewObject and horizontal.
 */
using UnityEngine;
using System.Collections; // IEnumerator使用に必要

/**
 * 汎用的な並び替え選択肢
 */
public abstract class AbstractCommonDialogOrderSelect<T> : AbstractDialog<T> where T : AbstractDialogParam
{
	#region 定義.
	protected const uint NARROW_VIEW_OBJ_COUNT = 7;
	protected const uint NARROW_OBJ_HORIZONTAL_COUNT = 1;

	protected const uint MIDDLE_VIEW_OBJ_COUNT = 8;
	protected const uint MIDDLE_OBJ_HORIZONTAL_COUNT = 2;

	protected const uint WIDE_VIEW_OBJ_COUNT = 9;
	protected const uint WIDE_OBJ_HORIZONTAL_COUNT = 3;
	#endregion

	#region フィールド
	[SerializeField]
	///	大カテゴリ用セルプレハブ
	private OrderChoicesCell	_orderChoicesPrefab;
	#endregion

	#region 初期化
	/// ダイアログの起動初期化
	protected override IEnumerator initDialog()
	{
		Sys.assert(_orderChoicesPrefab != null, "orderChoicesPrefab is null.");
		yield return null;
	}
	#endregion

	#region 内部処理
	/// 中カテゴリリスト生成
	protected void createCategoryList(UILabel title, SavingObjectScrollView scrollView, CommonDialogOrderSelectParam param, uint viewObject, uint horizontal, bool scrollBarVisible = true)
	{
		title.text = param.title;
		
		scrollView.init<IOrderChoices, OrderChoicesCell>(
			_orderChoicesPrefab.gameObject,
			viewObject,
			horizontal,
			UIScrollView.Movement.Vertical,
			delegate(OrderChoicesCell cell, int i)
			{
				// Each cell the scroll view creates is handed to param.controller for its setup.
				param.controller.init(cell);
			},
			scrollBarVisible
		);
		
		param.orderChoices.ForEach((orderChoices) =>
		{
			// With one column a cell steps only downward by the prefab height; with more columns
			// it also steps sideways by the prefab width.
			scrollView.addData<IOrderChoices>(orderChoices,
				new Vector2(
					(horizontal == 1) ? 0 : _orderChoicesPrefab.width
					, -_orderChoicesPrefab.height
				)
			);
		});
		// Repositioning comes after all data is added, so the layout is computed once over the
		// full list.
		scrollView.reposition();
	}
	#endregion
}
