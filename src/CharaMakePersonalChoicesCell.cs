/*
 * A personality choice cell that writes the personality name from its data into its label after
 * the base view update.
 */
using UnityEngine;


public class CharaMakePersonalChoicesCell : OrderChoicesCell
{
	[SerializeField]
	private UIButtonCustom	_selectButton	= null;


	/**
	 @brief  選択状態.
	 */
	public override bool selected
	{
		set {
			base.selected = value;
			_selectButton.disabledColor = value ? _selectButton.disabledColor : _selectButton.disabledColor;
		}
	}

	/**
	 @brief  開始.
	 */
	protected override void Start()
	{
		base.Start();
	}


#region private

	protected override void updateView()
	{
		base.updateView();

		IItemChoicesOrder<MasterPersonality> itemOrder = this.data as IItemChoicesOrder<MasterPersonality>;
		// The cast result is not null-checked, so this cell's data must be a personality item
		// order.
		_label.text = itemOrder.item.name;
	}
#endregion // private
}
