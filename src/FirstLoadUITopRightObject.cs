/*
 * Runs the top-right skip button. Its visibility is set by FirstLoadUI, and a click asks the
 * owning FirstLoadUI to skip through the param from setParam.
 */
using UnityEngine;

public class FirstLoadUITopRightObject : AbstractPrefab, IFirstLoadUIObject {
	[SerializeField]
	private UIButtonCustom _skipButton = null;

	private FirstLoadUITopRightObjectParam _param = null;

	public void onClickSkip() {
		// The skip succeeds only when a param and its UI exist and selectSkip accepts. That
		// boolean goes to clickIconButtonProc along with the menu sound effects.
		UIInteractionUtils.clickIconButtonProc(()=>{ return this._param != null && this._param.ui != null && this._param.ui.selectSkip(); }, null, null,
			SoundDef.SE_COMMON.MENU_OPEN, SoundDef.SE_COMMON.MENU_CLOSE, SoundDef.SE_COMMON.MENU_CLOSE
		);
	}
	public void setSkipButtonActive(bool active) {
		_skipButton.gameObject.SetActive(active);
	}
	public override void setParam(AbstractPrefabParam prefabParam) {
		base.setParam(prefabParam);
		FirstLoadUITopRightObjectParam param = prefabParam as FirstLoadUITopRightObjectParam;
		if(param == null) {
			return;
		}
		_param = param;
	}
	// Use this for initialization
	void Start () {
		Sys.assert(_skipButton != null, "skipButton is null.");
	}
}
