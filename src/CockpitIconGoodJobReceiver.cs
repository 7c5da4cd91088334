/*
 * Cockpit icon that opens the ranking-result character list dialog when clicked. setDialogParam
 * supplies the dialog data; until it is set, the icon refuses to display and clicks queue nothing.
 * On click, the shared icon-button helper receives dispUseCardCharacterList as its action,
 * together with the decide and cancel sounds. That action queues a GameMainWaitDialogTask through
 * addTasks.
 */
using UnityEngine;

/// <summary>
/// クエストランキング結果 表示用のアイコン. 
/// </summary>
public class CockpitIconGoodJobReceiver : AbstractCockpitIcon
{
	//===========================================================================
	// フィールド
	//===========================================================================
	private RankersActionResultScrollviewDialogParam _dialogParam;		//!< キャラクター一覧表示用のパラメータ

	//===========================================================================
	// 関数
	//===========================================================================
	//---------------------------------------------------------------------------
	/**
	 * 初期化.
	 * @param	followObj		参照するオブジェクト.
	 * @param	scene			シーンオブジェクト.
	 */
	//---------------------------------------------------------------------------
	public void init(GameObject followObj, GameMainScene scene)
	{
		Sys.assert(followObj != null, "followObj is null.");
		Sys.assert(scene != null, "scene is null.");

		// Base init takes the scene first and the followed object second, the reverse of this
		// overload's parameter order.
		init(scene, followObj);
	}

	//---------------------------------------------------------------------------
	/**
	* ダイアログ表示用データ設定.
	* @param	param	設定するダイアログ表示用データ
	*/
	//---------------------------------------------------------------------------
	public void setDialogParam(RankersActionResultScrollviewDialogParam param)
	{
		_dialogParam = param;
	}

	//============================================
	// callback
	//============================================
	//---------------------------------------------------------------------------
	/**
	 * クリック時処理.
	 */
	//---------------------------------------------------------------------------
	public void onClick()
	{
		UIInteractionUtils.clickIconButtonProc(dispUseCardCharacterList, SoundDef.SE_COMMON.DECIDE, SoundDef.SE_COMMON.CANCEL);
	}

	//===========================================================================
	// オーバーライド
	//===========================================================================
	//-----------------------------------------------
	/**
	 * オーバーライド.
	 · アイコンの表示.
	 */
	//-----------------------------------------------
	public override void disp()
	{
		// Without dialog data there is nothing to open, so the icon stays hidden.
		if(_dialogParam == null) return;

		base.disp();
	}

	//===========================================================================
	// 内部関数
	//===========================================================================
	//-----------------------------------------------
	/**
	 * ダイアログ表示を行う為のタスクを作成する.
	 * @return 処理を行えた場合true
	 */
	//-----------------------------------------------
	private bool dispUseCardCharacterList()
	{
		// Returns false when no dialog data is set; otherwise it returns whatever addTasks reports
		// for queuing the wait-dialog task.
		if(_dialogParam == null) return false;

		return addTasks(
			      false,
			      new GameMainWaitDialogTask(_dialogParam)
			   );
	}
}
