/*
 * Runs the middle area of the gacha screen. It binds execute buttons to gacha types by position,
 * sets the description labels and both banner windows, and forwards button clicks to the GachaUI
 * held in its param. Screen changes are queued as task batches in _taskQ, which Update runs every
 * frame. switchGacha always enqueues its batch, while the banner windows can enqueue only when the
 * queue is idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------
//! ガチャオブジェクトプレハブのパラメータ
//--------------------------------------------------------------------
public class GachaUICenterObjectParam : AbstractPrefabParam
{
	[SerializeField]
	private GachaUI _gachaUI;
	public GachaUI gachaUI { get { return _gachaUI; } }
	
}

//--------------------------------------------------------------------
//! ガチャ画面中ほどのオブジェクトのプレハブクラス
//--------------------------------------------------------------------
public class GachaUICenterObject : AbstractGachaUIObject
{
	// 実行ボタン
	[SerializeField]
	private GachaUIExecButtonCell[] _execButtonCells;
	
	// 通貨描画
	[SerializeField]
	private GachaUICurrencyDialog _currencyDisp;
	
	// ガチャ説明文
	[SerializeField]
	private UILabel _desc;
	
	// ガチャ説明文などの注意書き
	[SerializeField]
	private UILabel _attention;
	
	[SerializeField]
	private UILabel _sunAttention;
	
	// バナー窓口
	[SerializeField]
	private BannerWindow _bannerWindow;
	
	// 全天バナー窓口
	[SerializeField]
	private BannerWindow _recommendBannerWindow;
	
	private GachaUICenterObjectParam _param;

	/// <summary>
	/// Shared by switchGacha and the two banner windows; Update executes it once per frame.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();
	
	
	public override void setParam( AbstractPrefabParam prefabParam ) {
		GachaUICenterObjectParam _ = prefabParam as GachaUICenterObjectParam;
		if( _ == null ) {
			return;
		}
		_param = _;
	}
	
	// ガチャ選択へ
	public void onClickExecButton() {
		UIInteractionUtils.clickCloseButtonProc( () => _param.gachaUI.characterListOpen() );
	}
	
	public void onClickRateListButton() {
		UIInteractionUtils.clickCloseButtonProc( () => _param.gachaUI.onClickRateListButton() );
	}
	
	public void onClickDispBillingShopButton () {
		UIInteractionUtils.clickCloseButtonProc( () => _param.gachaUI.dispBillingShopDialog() );
	}
	
	/// <summary>
	/// The batch runs in order: frame-out, the caller's switch tasks, then frame-in. The callback's
	/// bool result is ignored. When isEndTweeners is false, the frame tasks are skipped and only
	/// the callback's tasks remain.
	/// </summary>
	public void switchGacha( Func<TaskSystem.Tasks,EnumBit32<GachaUI.TYPE>,bool> switchGachaDispCB, EnumBit32<GachaUI.TYPE> gacha ) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		addFrameOutTasks( tasks );
		switchGachaDispCB( tasks, gacha );
		addFrameInTasks( tasks );

		_taskQ.add( tasks );
	}
	
	public void initExecButtons( List<GachaType> gachaTypeList, GachaUI.OnClickExecButton onClick ) {
		int i = 0;
		GachaType gachaType = null;
		// Cells get 1-based positions in array order. For each cell the whole list is scanned, and
		// the last type with that positionNumber wins. Example: with three cells and types at
		// positions 1 and 3, cell 2 gets null, which its init hides.
		foreach( GachaUIExecButtonCell _ in _execButtonCells ) {
			++i;
			gachaType = null;
			foreach( GachaType __ in gachaTypeList ) {
				if( (int)( __.positionNumber ) == i ) {
					gachaType = __;
				}
			}
			_.init( gachaType, onClick );
		}
	}
	
	public void setLabels( string desc, string attention, string sunAttention ) {
		_desc.text = desc;
		_attention.text = attention;
		_sunAttention.text = sunAttention;
	}
	
	public void initBannerWindow( AbstractBanner[] bannerDatas ) {
		_bannerWindow.init( bannerDatas, (tasks) => addTasks( tasks ), new BannerWindow.TypeGachaUtil() );
	}
	
	public void initRecommendBannerWindow( AbstractBanner[] bannerDatas ) {
		_recommendBannerWindow.init( bannerDatas, (tasks) => addTasks( tasks ), new BannerWindow.TypeGachaUtil() );
	}
	
	//! Use this for initialization
	protected override void Start() {
		base.Start();
		Sys.assert( _execButtonCells != null, "execButtonCells is null." );
		Sys.assert( _currencyDisp != null, "currencyDisp is null." );
		Sys.assert( _desc != null, "desc is null." );
		Sys.assert( _attention != null, "attention is null." );
		Sys.assert( _sunAttention != null, "sunAttention is null." );
		Sys.assert( _bannerWindow != null, "bannerWindow is null." );
		Sys.assert( _recommendBannerWindow != null, "recommendBannerWindow is null." );
	}

	private void Update() {
		_taskQ.execute();
	}

	/// <summary>
	/// The task starts the frame-out tween and reports RUNNING until the end tweener list has
	/// finished, so later tasks in the batch wait for it.
	/// </summary>
	private bool addFrameOutTasks( TaskSystem.Tasks tasks ) {
		if( !isEndTweeners ) {
			return false;
		}
		tasks.Add( new Task(
			() => {
				frameOut();
			},
			() => _frameInOutTpl.isEndTweenerListEnded() ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING
		) );
		return true;
	}

	private bool addFrameInTasks( TaskSystem.Tasks tasks ) {
		if( !isEndTweeners ) {
			return false;
		}
		// The task reports RUNNING until the start tweener list ends; the third delegate refreshes
		// both banner windows.
		tasks.Add( new Task(
			() => {
				frameIn();
			},
			() => _frameInOutTpl.isStartTweenerListEnded() ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING,
			() => {
				_bannerWindow.refresh();
				_recommendBannerWindow.refresh();
			}
		) );
		return true;
	}

	/// <summary>
	/// When the queue is busy this returns false and enqueues nothing, so banner tasks never
	/// interleave with a running batch.
	/// </summary>
	private bool addTasks( TaskSystem.Tasks tasks ) {
		if( !_taskQ.isEmpty ) {
			return false;
		}
		_taskQ.add( tasks );
		return true;
	}
}
