/*
 * Exit point variant that swaps in its own emergency effects and does not build itself when the
 * server escape flag is set but the local escape flag is not. Its pre-step always opens the plain
 * confirm dialog, and requireExit can turn that dialog off entirely.
 */
using UnityEngine;
using static TaskSystem;


/**
 *  脱出ポイントダンジョンイベント
 */
public class GameMainDungeonEventEscapeModeOnlyExit : GameMainDungeonEventExit
{
	//--------------------------------------------------------
	// Protected variables & functions & classes

	public GameMainDungeonEventEscapeModeOnlyExit(DungeonEventEscapeModeOnlyExit eveData) : base( eveData ){}

	protected override string startEffName     { get{ return "ef_f_escape_point/ef_f_Emergency_es_S_loop"; } }
	protected override string loopEffName      { get{ return "ef_f_escape_point/ef_f_Emergency_es_loop"; } }
	protected override string executeEffName   { get{ return "ef_f_escape_point/ef_f_Emergency_es_use"; } }

	/// <summary>
	/// While true, addPreTasks adds no task and returns false. Nothing in this class sets it, so it
	/// changes only through the public property.
	/// </summary>
	private bool _requireExit;
	public bool requireExit
	{
		get{ return _requireExit; }
		set{ _requireExit = value; }
	}

	protected override void onCreate(DungeonPoint point, bool playStartAnim, Transform parent)
	{
		// サーバーからもらった情報で帰還済みだったら作成しない
		var player = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Returning here skips base.onCreate, so the effect may never be built; onSetDisp guards
		// against that.
		if(player.playerDungeon.isEscapeFromServer && !player.playerDungeon.isEscape){
			return;
		}

		base.onCreate( point, playStartAnim, parent );
	}

	protected override void onSetDisp(bool disp)
	{
		// Covers the case where onCreate returned early and no effect object exists.
		if(_eff == null){
			return;
		}

		base.onSetDisp(disp);
	}

	// 事前実行タスク追加
	protected override bool addPreTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point )
	{
		// 未撤退確定したらフォース撤退ダイアログに変更
		if( _requireExit ){
			return false;
		}
		
		// 撤退ダイアログ表示
		var player = scene.unitCtrl.playerCtrl;
		Sys.assert( player != null, "player contraller is null." );

		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		var title = masterLocale.get( LocaleDef.COMMON.INFO ).msg;
		var msg = masterLocale.get( LocaleDef.DUNGEON.ESCAPE_DIALOG_MSG ).msg;
		// forceExit true sends Pre straight to EXIT_DIALOG, past the tutorial, seal and retry
		// checks. Unlike the base class, base.addPreTasks is not called and the message never
		// carries a cancel time.
		tasks.Add( new Pre( scene, executeBreak, title, msg, true ) );

		return true;
	}

	// 実行タスク追加
	protected override bool addExecTasks( TaskSystem.Tasks tasks, GameMainScene scene, GameMainDungeonPoint point, System.Action executeObj, bool isNetworkRequest )
	{
		// Same target as the base class: the point position plus its model-type offset. skipApi is
		// the inverse of isNetworkRequest.
		Vector3 eveObjPos = point.data.data.pos + getObjOffset( point.data.data );
		tasks.Add( new Exec( scene, executeObj, eveObjPos, !isNetworkRequest ) );

		return true;
	}
}
