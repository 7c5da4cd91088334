/*
 * Base class for cockpit screens. It drives six serialized groups of tween players, three along
 * the bottom of the screen and three along the top, through their start, wait and end phases. It
 * also shows dialogs by queuing GameMainWaitDialogTask entries on a shared TaskQueue. Most dialog
 * entry points enqueue only when that queue is empty, so a new request is refused while one is
 * pending. The init method runs the base initialization and then the caller's callback, and end
 * force-ends any queued tasks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// コックピットのベクラス.
/// </summary>
public abstract class AbstractCockpitController : AbstractUIRoot
{
	/// <summary>
	/// セレクター開放時の処理.
	/// </summary>
	public abstract bool? selectOpenReloadwindow();

	
	/// <summary>
	/// 画面下部の左に表示されるオブジェクトのツイーンリスト.
	/// </summary>
	[SerializeField] protected TweenersPlayer[] _bottomLeftList = null;
	
	/// <summary>
	/// 画面下部の中央に表示されるオブジェクトのツイーンリスト.
	/// </summary>
	[SerializeField] protected TweenersPlayer[] _bottomList = null;
	
	/// <summary>
	/// 画面下部の右に表示されるオブジェクトのツイーンリスト.
	/// </summary>
	[SerializeField] protected TweenersPlayer[] _bottomRightList = null;
	
	/// <summary>
	/// 画面上部の左に表示されるオブジェクトのツイーンリスト.
	/// </summary>
	[SerializeField] protected TweenersPlayer[] _topLeftList = null;
	
	/// <summary>
	/// 画面上部に表示されるオブジェクトのツイーンリスト.
	/// </summary>
	[SerializeField] protected TweenersPlayer[] _topList = null;
	
	/// <summary>
	/// 画面上部の右に表示されるオブジェクトのツイーンリスト.
	/// </summary>
	[SerializeField] protected TweenersPlayer[] _topRightList = null;

	/// <summary>
	/// タスクキュー
	/// </summary>
	protected TaskQueue _taskQ = new TaskQueue();

	///<summary>
	/// ダイアログで表示するアイテム効果の種類リスト.
	///</summary>
	protected static readonly EnumBit32<MasterItem.EFFECT_TYPE> PERMIT_ITEM_EFFECT_TYPE
		= new EnumBit32<MasterItem.EFFECT_TYPE>(
			  MasterItem.EFFECT_TYPE.HEAL_HP
			, MasterItem.EFFECT_TYPE.HEAL_LUCK
			, MasterItem.EFFECT_TYPE.HEAL_HP_SUB_LUCK
			, MasterItem.EFFECT_TYPE.HEAL_LUCK_IGNORE_LIMIT
		);
	
	///<summary>
	/// コックピット情報ダイアログで表示できる表示.
	///</summary>
	private static readonly EnumBit32<CockpitInfoDialog.INFO> DISP_ENABLE_INFOS
		= new EnumBit32<CockpitInfoDialog.INFO>(
			CockpitInfoDialog.INFO.RANKING,
			CockpitInfoDialog.INFO.DUNGEON,
			CockpitInfoDialog.INFO.PRIZE,
			CockpitInfoDialog.INFO.HELP,
			CockpitInfoDialog.INFO.OPTION,
			CockpitInfoDialog.INFO.STONE_BREAKDOWN,
			CockpitInfoDialog.INFO.TERMS_OF_USE,
			CockpitInfoDialog.INFO.CONTACT_US,
			CockpitInfoDialog.INFO.RIGHT_NOTATION
		);
	
	//===============================
	// public methods.
	//===============================
	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual void init( Action onEnd )
	{
		// The routine has no yield before base.init and onEnd, and Unity runs a coroutine up to
		// its first yield at once, so both have run before init returns.
		base.StartCoroutine( this.initRoutine( onEnd ) ); 
	}

	/// <summary>
	/// 終了.
	/// </summary>
	public override void end()
	{
		// The base teardown runs first. Then any queued dialog tasks are force-ended so none keep
		// running after the cockpit has ended.
		base.end();
		_taskQ.forceEnd();
	}
	
	/// <summary>
	/// 画面下上のツイーンを先頭から再生.
	/// </summary>
	public void playStartTweenList()
	{
		// The bottom groups start before the top groups. Within each, the order is left, centre,
		// right.
		this.playBottomStartTweenList();
		this.playTopStartTweenList();
	}

	/// <summary>
	/// 画面下上のツイーンを開始直後の時点に移行.
	/// </summary>
	public void playWaitTweenList()
	{
		this.playBottomWaitTweenList();
		this.playTopWaitTweenList();
	}
	
	/// <summary>
	/// 画面下上のツイーンを終了直前の時点に移行.
	/// </summary>
	public void playEndTweenList()
	{
		this.playBottomEndTweenList();
		this.playTopEndTweenList();
	}

	/// <summary>
	/// 画面下部のツイーンを先頭から再生.
	/// </summary>
	public virtual void playBottomStartTweenList()
	{
		// Any of the three arrays may hold null entries, because playAllStartTween skips them.
		this.playAllStartTween( _bottomLeftList );
		this.playAllStartTween( _bottomList );
		this.playAllStartTween( _bottomRightList );
	}

	/// <summary>
	/// 画面下部のツイーンを開始直後の時点に移行.
	/// </summary>
	public void playBottomWaitTweenList()
	{
		this.playAllWaitTween( _bottomLeftList );
		this.playAllWaitTween( _bottomList );
		this.playAllWaitTween( _bottomRightList );
	}
	
	/// <summary>
	/// 画面下部のツイーンを終了直前の時点に移行.
	/// </summary>
	public virtual void playBottomEndTweenList()
	{
		this.playAllEndTween( _bottomLeftList );
		this.playAllEndTween( _bottomList );
		this.playAllEndTween( _bottomRightList );
	}

	/// <summary>
	/// 画面上部のツイーンを先頭から再生.
	/// </summary>
	public void playTopStartTweenList()
	{
		this.playAllStartTween( _topLeftList );
		this.playAllStartTween( _topList );
		this.playAllStartTween( _topRightList );
	}

	/// <summary>
	/// 画面上部のツイーンを開始直後の時点に移行.
	/// </summary>
	public void playTopWaitTweenList()
	{
		this.playAllWaitTween( _topLeftList );
		this.playAllWaitTween( _topList );
		this.playAllWaitTween( _topRightList );
	}
	
	/// <summary>
	/// 画面上部のツイーンを終了直前の時点に移行.
	/// </summary>
	public void playTopEndTweenList()
	{
		this.playAllEndTween( _topLeftList );
		this.playAllEndTween( _topList );
		this.playAllEndTween( _topRightList );
	}

	/// <summary>
	/// インフォダイアログ表示.
	/// </summary>
	public override bool dispInfoDialog()
	{
		// ダイアログを出していない場合だけ表示.
		if( !_taskQ.isEmpty ){ return false; }
		
		// インフォダイアログで使用する機能の表示可能フラグ.
		EnumBit32<CockpitInfoDialog.INFO> infoFlgs = new EnumBit32<CockpitInfoDialog.INFO>( DISP_ENABLE_INFOS.bits );
		// infoFlgs is a fresh copy of the static bits, so dropping a flag leaves DISP_ENABLE_INFOS
		// unchanged. With no current ranking season, the dialog is given the other eight entries.
		if( !DataManager.getInstance().ranking.isExistCurrentSeason() )
		{
			infoFlgs.drop( CockpitInfoDialog.INFO.RANKING );
		}
		
		// インフォダイアログ表示.
		_taskQ.add(
			new GameMainWaitDialogTask( new CockpitInfoDialogParam( infoFlgs ) )
		);
		// True means the dialog task was queued. False, returned above, means a task was already
		// pending and nothing was added.
		return true;
	}
	
	/// <summary>
	/// ダイアログ表示タスクを追加.
	/// </summary>
	/// <param name="task"></param>
	/// <returns></returns>
	public bool addDialogTask( GameMainWaitDialogTask task )
	{
		// ダイアログを出していない場合だけ表示.
		if( !_taskQ.isEmpty ){ return false; }
		
		// The caller's task is queued only when the queue was empty, which is the same rule
		// dispInfoDialog follows.
		_taskQ.add( task );
		return true;
	}

	/// <summary>
	/// 初期化ルーチン.
	/// </summary>
	protected IEnumerator initRoutine( Action onEnd )
	{
		// The base UI root initializes first, so onEnd sees an initialized screen. A null onEnd is
		// allowed and skipped.
		base.init();
		if ( onEnd != null ) { onEnd(); }
		yield break;
	}

	/// <summary>
	/// ツイーン一式を最初から再生.
	/// </summary>
	protected void playAllStartTween( TweenersPlayer[] multipleTweenPlayerList )
	{
		// Null slots in the array are skipped, but the array itself must not be null, since
		// foreach over a null array throws.
		foreach ( var multipleTweenPlayer in multipleTweenPlayerList )
		{
			if ( multipleTweenPlayer == null ){ continue; }
			multipleTweenPlayer.playStartTweenerListWithCurrentValue();
		}
	}

	/// <summary>
	/// ツイーン一式を中間点で一時停止.
	/// </summary>
	protected void playAllWaitTween( TweenersPlayer[] multipleTweenPlayerList )
	{
		foreach( var multipleTweenPlayer in multipleTweenPlayerList )
		{
			if ( multipleTweenPlayer == null ){ continue; }
			multipleTweenPlayer.playWaitTweenerListWithCurrentValue();
		}
	}
	
	/// <summary>
	/// ツイーン一式を終端で一時停止.
	/// </summary>
	protected void playAllEndTween( TweenersPlayer[] multipleTweenPlayerList )
	{
		foreach( var multipleTweenPlayer in multipleTweenPlayerList )
		{
			if ( multipleTweenPlayer == null ){ continue; }
			multipleTweenPlayer.playEndTweenerListWithCurrentValue();
		}
	}

	/// <summary>
	/// Unity calls this when the component is disabled; here it does nothing.
	/// </summary>
	protected void OnDisable(){}
	
	/// <summary>
	/// アイテムダイアログタスクを登録
	/// </summary>
	protected bool addDispItemDialogTasks( TaskSystem.Tasks tasks, ItemDialogParam param=null )
	{
		// ダイアログを出していない場合だけ表示.
		if ( !_taskQ.isEmpty ){ return false; }

		// With no param, the item dialog is limited to the four healing effect types in
		// PERMIT_ITEM_EFFECT_TYPE. Note that the task goes into the caller's tasks collection,
		// while the emptiness check above looks at _taskQ.
		if ( param == null ){ param = new ItemDialogParam( null, null, PERMIT_ITEM_EFFECT_TYPE, null, null, true ); }
		tasks.Add( new GameMainWaitDialogTask( param ) );
		return true;
	}
	
	/// <summary>
	/// カード情報ダイアログ表示
	/// </summary>
	/// <param name="card"></param>
	/// <param name="grade"></param>
	protected void viewCardInfo( Card card, MasterClass.GRADE? grade )
	{
		// Unlike the other dialog entry points, this adds to _taskQ without checking that the
		// queue is empty.
		var param = new CardInfoDialogParam( card, grade );
		_taskQ.add( new GameMainWaitDialogTask( param ) );
	}
}
