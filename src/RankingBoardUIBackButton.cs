/*
 * Back button for the ranking board. A parameter object supplies the board UI, and a click asks
 * that UI to move to the rankers union base with the close sound.
 */
using UnityEngine;

public class RankingBoardUIBackButton : AbstractPrefab, IRankingBoardUIObject
{
// フィールド -------------------------------------------------------

	[SerializeField]
	private UIButtonCustom _backButton = null;				// 戻るボタン

	/// <summary>
	/// Stays null until setParam receives the right parameter type. A click before that simply
	/// yields false.
	/// </summary>
	private RankingBoardUIBackButtonParam _param = null;	// パラメータ

// プロパティ -------------------------------------------------------

// メソッド -------------------------------------------------------

	public void	onClickBackButton()
	{
		// The delegate yields false when the parameter or its UI is missing. Otherwise it returns
		// whether moveToRankersUnionBase succeeded.
		UIInteractionUtils.clickCloseButtonProc(
			() => { return (_param != null && _param.ui != null && _param.ui.moveToRankersUnionBase()); },
			null,
			null,
			SoundDef.SE_COMMON.CLOSE_BUTTON,
			SoundDef.SE_COMMON.INVALID,
			SoundDef.SE_COMMON.INVALID
		);
	}

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		var param = prefabParam as RankingBoardUIBackButtonParam;
		// Other parameter types are ignored, and any previously stored parameter is kept.
		if (param == null) { return; }

		_param = param;
	}

	private void	Start()
	{
		Sys.assert(_backButton != null, "backButton is null.");
	}
}

/// <summary>
/// Gives the back button a reference to the board UI, assigned in the inspector.
/// </summary>
public class RankingBoardUIBackButtonParam : AbstractPrefabParam
{
// フィールド -------------------------------------------------------

	[SerializeField]
	private RankingBoardUI _ui = null;			// UI

// プロパティ -------------------------------------------------------

	public RankingBoardUI ui { get { return _ui; } }

// メソッド -------------------------------------------------------
}
