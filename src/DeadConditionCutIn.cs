/*
 * Cut-in that shows one condition's small icon. setIconInfo wraps the condition in a
 * ConditionParam and passes it to the icon with a false flag.
 */
using UnityEngine;

public class DeadConditionCutIn : AbstractCutInEffect {
	[SerializeField]
	private ConditionDialogSmallCatIcon _icon;

	protected ConditionDialogSmallCatIcon icon {
		get {
			Sys.assert(_icon != null, "Icon is null.");
			return _icon;
		}
	}
	
	public void setIconInfo(AbstractUnit.CONDITION condition) {
		var data = new ConditionDialogSmallCatIcon.IconData(false,
				new AbstractUnit.ConditionParam(condition));
		icon.setData(data);
	}
}
