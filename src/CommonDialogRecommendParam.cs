/*
 * Holds a dialog title and the recommend orders in the order they were added, duplicates included;
 * forEach visits them in that same order.
 */
using System.Collections.Generic;
using System;

public class CommonDialogRecommendParam : AbstractDialogParam {
	string _title = string.Empty;
	List<ICommonDialogRecommendOrder> _orders = new List<ICommonDialogRecommendOrder>();

	public CommonDialogRecommendParam(string title) {
		_title = title;
	}

	public string title { get { return _title; } }

	public void addOrder(ICommonDialogRecommendOrder order) {
		_orders.Add(order);
	}

	public void forEach(Action<ICommonDialogRecommendOrder> callback) {
		_orders.ForEach(callback);
	}
}
