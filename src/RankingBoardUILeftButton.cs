/*
 * Left navigation button. A click asks the board UI from the parameter object to move left, and
 * the board can hide the button through setButtonDisp.
 */
using UnityEngine;

public class RankingBoardUILeftButton : AbstractPrefab, IRankingBoardUIObject
{
	[SerializeField]
	private UIButtonCustom _leftButton = null;			// 左ボタン

	/// <summary>
	/// Stays null until setParam receives the right parameter type. A click before that simply
	/// yields false.
	/// </summary>
	private RankingBoardUILeftButtonParam _param = null;// パラメータ

	public void onClickLeftButton()
	{
		// Returns false when the parameter or UI is missing. Otherwise it returns whether moveLeft
		// succeeded.
		UIInteractionUtils.clickIconButtonProc(
			() =>{ return (_param != null && _param.ui != null && _param.ui.moveLeft()); },
			null,
			null,
			SoundDef.SE_COMMON.TAB_BUTTON,
			SoundDef.SE_COMMON.INVALID,
			SoundDef.SE_COMMON.INVALID
		);
	}

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		var param = prefabParam as RankingBoardUILeftButtonParam;
		if (param == null) { return; }

		_param = param;
	}

	public void setButtonDisp(bool disp)
	{
		// Toggles the whole button GameObject, not just its interactability.
		_leftButton.gameObject.SetActive(disp);
	}

	private void	Start()
	{
		Sys.assert(_leftButton != null, "leftButton is null.");
	}
}

public class RankingBoardUILeftButtonParam : AbstractPrefabParam
{
// フィールド -------------------------------------------------------

	[SerializeField]
	private RankingBoardUI _ui = null;			// UI

// プロパティ -------------------------------------------------------

	public RankingBoardUI ui { get { return _ui; } }
}
