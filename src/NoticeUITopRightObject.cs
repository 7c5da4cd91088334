/*
 * Top-right bar with a change-view button and a back button. Clicks go to the NoticeUI held in the
 * parameter given to setParam. NoticeUI sets the change button's label to match the list being
 * shown.
 */
using UnityEngine;

public class NoticeUITopRightObject : AbstractPrefab, INoticeUIObject
{
	[SerializeField] UILabel _changeButtonLabel = null;

    [SerializeField] UIButtonCustom _changeButton = null;

    [SerializeField] UIButtonCustom _backButton = null;

    NoticeUITopRightObjectParam _param;

	public NoticeUI.Button[] buttons
    {
		get
        {
			// Builds a new array on each read, pairing CHANGE and BACK with their widgets so
			// NoticeUI can apply master button states.
			return new NoticeUI.Button[]
			{
				new NoticeUI.Button(MasterNoticeUIButtonState.BUTTON.CHANGE, _changeButton),
				new NoticeUI.Button(MasterNoticeUIButtonState.BUTTON.BACK, _backButton),
			};
        }
    }

    public void onClickChange()
    {
		UIInteractionUtils.clickIconButtonProc(
		() =>
		{
			// Returns false when no parameter or UI is set; otherwise it returns
			// selectChangeView's result, which is false while the UI is still loading.
			return (_param != null && _param.ui != null && _param.ui.selectChangeView());
		},
		null, null, SoundDef.SE_COMMON.BUTTON_TAP, SoundDef.SE_COMMON.CANCEL, SoundDef.SE_COMMON.CANCEL);
	}

    public void onClickBack()
    {
        UIInteractionUtils.clickCloseButtonProc(
                () =>
		        {
			        // selectBack moves to the world map and returns true.
			        return (_param != null && _param.ui != null && _param.ui.selectBack());
		        },
			null, null, SoundDef.SE_COMMON.WINDOW_CLOSE, SoundDef.SE_COMMON.CANCEL, SoundDef.SE_COMMON.CANCEL);
    }

	public void setChangeButtonLabel(string label)
    {
		_changeButtonLabel.text = label;
    }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        // 初期設定.
        base.setParam(prefabParam);

        NoticeUITopRightObjectParam param = prefabParam as NoticeUITopRightObjectParam;
        if (param == null)
        {
            return;
        }

        // パラメータを保持する.
        _param = param;
    }

    void Start()
    {
        Sys.assert(_changeButtonLabel != null, "changeButtonLabel is null.");
        Sys.assert(_changeButton != null, "changeButton is null.");
        Sys.assert(_backButton != null, "backButton is null.");

    }
}
