/*
 * Carries two optional callbacks for the age input dialog: onCancel for the close button, onDecide
 * after the age is confirmed.
 */
using System;

public class ShopAgeInputDialogParam : AbstractDialogParam
{
	private Action _onCancel;
	private Action _onDecide;

	//------------------------------------------------
	//
	//------------------------------------------------
	public Action onCancel { get { return _onCancel; } set { _onCancel = value; } }
	public Action onDecide { get { return _onDecide; } set { _onDecide = value; } }
}
