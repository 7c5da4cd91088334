/*
 * A list cell that binds one IconData to a ConditionDialogSmallCatIcon. updateView enables the
 * button only for set entries and passes the data to the icon. onClick needs init to have stored a
 * callback; it fetches the icon's name and description and hands both to that callback inside
 * clickDecideButtonProc.
 */
using UnityEngine;

[RequireComponent(typeof(ConditionDialogSmallCatIcon))]
public class ConditionDialogSmallCatIconScrollObject : AbstractScrollObject<ConditionDialogSmallCatIcon.IconData> {
	[SerializeField]
	ConditionDialogSmallCatIcon _icon       = null;
	[SerializeField]
	UIButtonCustom             _iconButton = null;

	System.Func<string, string, bool> _clickCallback = null;

	public void init(System.Func<string, string, bool> onClick) {
		_clickCallback = onClick;
	}

	public void onClick() {
		Sys.assert(_clickCallback != null, "Click Call Back is none.");

		UIInteractionUtils.clickDecideButtonProc(
			delegate {
			string nameText = string.Empty;
			string descText = string.Empty;
			// Data with neither parameter makes the handler return false without calling the
			// callback.
			if(data.conditionParam != null) {
				nameText = this._icon.getConditionName();
				descText = this._icon.getConditionDesc();
			} else if(data.attrParam != null) {
				nameText = this._icon.getAttrName();
				descText = this._icon.getAttrDesc();
			} else {
				return false;
			}
				
			return _clickCallback(nameText, descText); }
			);
	}


	protected override void updateView() {
		_iconButton.enabled = data.isSet;
			
		_icon.setData(data);
	}

	protected override void Start () {
		Sys.assert(_icon != null,       "icon is null.");
		Sys.assert(_iconButton != null, "iconButton is null.");		
	}
}
