/*
 * Provides the binder's back button and, when it is clicked, asks the binder UI to move to the
 * Rankers Union base. The button is exposed under the BACK key through buttons, which builds a new
 * array on each read.
 */
using UnityEngine;

public class BinderUIBackButton : AbstractPrefab, IBinderUIObject
{
	[SerializeField]
    private UIButtonCustom _backButton;

	public BinderUI.Button[] buttons
	{
		get { return new BinderUI.Button[] { new BinderUI.Button(MasterBinderUIButtonState.BUTTON.BACK, _backButton) }; }
	}

	private BinderUIBackButtonParam _param;

    public void onClickBackButton()
    {
        // The action returns false when no parameter or UI has been set; otherwise it passes on
        // the scene move result.
        UIInteractionUtils.clickCloseButtonProc(
            () => _param != null && _param.ui != null && _param.ui.selectRankersUnionBase(),
            null, null,
            SoundDef.SE_COMMON.CMN_STD_027,
            SoundDef.SE_COMMON.CMN_STD_030,
            SoundDef.SE_COMMON.CMN_STD_030);
    }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        BinderUIBackButtonParam param = prefabParam as BinderUIBackButtonParam;
        if (param == null) { return; }

        _param = param;
    }

	private void Start()
	{
		Sys.assert(_backButton != null, "backButton is null.");
	}
}

public class BinderUIBackButtonParam : AbstractPrefabParam
{
	[SerializeField]
	private BinderUI _ui;
	public BinderUI ui { get { return _ui; } }
}
