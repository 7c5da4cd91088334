/*
 * Right navigation button. A click asks the board UI from the parameter object to move right, and
 * the board can hide the button through setButtonDisp.
 */
using UnityEngine;

public class RankingBoardUIRightButton : AbstractPrefab, IRankingBoardUIObject
{
	[SerializeField]
	private UIButtonCustom _rightButton = null;			// 右ボタン

	/// <summary>
	/// Stays null until setParam receives the right parameter type. A click before that simply
	/// yields false.
	/// </summary>
	private RankingBoardUIRightButtonParam _param = null;// パラメータ

	public void onClickRightButton()
	{
		// Returns false when the parameter or UI is missing. Otherwise it returns whether
		// moveRight succeeded.
		UIInteractionUtils.clickIconButtonProc(
			() =>{ return (_param != null && _param.ui != null && _param.ui.moveRight()); },
			null,
			null,
			SoundDef.SE_COMMON.TAB_BUTTON,
			SoundDef.SE_COMMON.INVALID,
			SoundDef.SE_COMMON.INVALID
		);
	}

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		var param = prefabParam as RankingBoardUIRightButtonParam;
		if (param == null) { return; }

		_param = param;
	}

	public void setButtonDisp(bool disp)
	{
		// Toggles the whole button GameObject, not just its interactability.
		_rightButton.gameObject.SetActive(disp);
	}

	private void	Start()
	{
		Sys.assert(_rightButton != null, "backButton is null.");
	}
}

public class RankingBoardUIRightButtonParam : AbstractPrefabParam
{
// フィールド -------------------------------------------------------

	[SerializeField]
	private RankingBoardUI _ui = null;			// UI

// プロパティ -------------------------------------------------------

	public RankingBoardUI ui { get { return _ui; } }
}
