/*
 * Top-right panel of the deck edit screen, holding the back button. init stores the DeckEditUI,
 * which onClickBack later relies on to leave the screen. setParam positions the panel.
 */
using UnityEngine;


/**
 * @brief デッキ編集のトップ右オブジェクトクラス.
 */
public class DeckEditUITopRightObject : AbstractDeckEditUIObject
{
	//=========================================================================
	// define
	//=========================================================================

	//=========================================================================
	// var
	//=========================================================================
	/// UI
	private DeckEditUI _ui;
	//=========================================================================
	// inspector
	//=========================================================================
	//=========================================================================
	// property
	//=========================================================================
	//=========================================================================
	// function
	//=========================================================================
	/**
	 * @briefUI表示の初期化処理.
	 * 主タスク.
	 */
	public void init(DeckEditUI ui)
	{
		// This must run before onClickBack, because the back callback calls through _ui.
		_ui = ui;
	}

	/**
	 * パラメータ設定.
	 */
	public override void setParam(AbstractPrefabParam prefabParam)
	{
		// Only an AvatarUINear2DCenterLeftObjectParam is accepted. Other types, or null, leave the
		// position unchanged.
		AvatarUINear2DCenterLeftObjectParam param = prefabParam as AvatarUINear2DCenterLeftObjectParam;
		if(param == null) {
			return;
		}
		this.transform.localPosition = param.localPosition;
	}

	/**
	 * 戻るボタンが押された.
	 */
	public void onClickBack() {
		// Passes the DeckEditUI back handler as the callback and returns its result through the
		// delegate. It supplies the BACK sound effect and two TOUCH sound effects, and leaves the
		// other two callback slots null.
		UIInteractionUtils.clickCloseButtonProc(
			//戻るコールバック
			delegate() { return _ui.onClickUnionBase(); },
			null,
			null,
			SoundDef.SE_COMMON.BACK, 
			SoundDef.SE_COMMON.TOUCH,
			SoundDef.SE_COMMON.TOUCH);
	}

	/**
	 * 初期化.
	 * 毎フレーム更新がある場合はUpdate()を作っても良い.
	 */
	protected override void Start()
	{
		base.Start();
	}
}
