/*
 * Shows a dialog with three views of the dungeon being played: dungeon information, a list of LH
 * series, and the detail of one series. Each switch between views is built as a TaskSystem.Tasks
 * chain and pushed onto _taskQ, which Update drains every frame. A chain tweens the current view
 * out, swaps the active parent widgets, tweens the new view in, and sets _viewMode last. A switch
 * is refused while the queue holds work or any of the three tween players is still running, so the
 * chains never overlap. initDialog fills the labels from the param, starts loading the background,
 * and gives the series list selectLost as its selection callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
* ダンジョン情報ダイアログ.
*/
public class DungeonInformationDialog : AbstractDialog<DungeonInformationDialogParam> {
	//=========================================================================
	// 定数
	//=========================================================================
	private enum VIEW_MODE
	{
		DUNGEON,			//< ダンジョン情報
		SERIES,				//< LH情報
		DETAIL				//< LH詳細情報
	}

	//=========================================================================
	// Private
	//=========================================================================
	/** スクロールビュー. */
	[SerializeField]
	private UIScrollView _scrollView;

	/** ダンジョン名. */
	[SerializeField]
	private UILabel _dungeonName;

	/** フロア数. */
	[SerializeField]
	private UILabel _floorCount;

	/** 挑戦者数. */
	[SerializeField]
	private UILabel _challengerCount;

	/** 現実PC数. */
	[SerializeField]
	private UILabel _realPcCount;

	/** 事前情報テキスト. */
	[SerializeField]
	private UILabel _preliminaryLabel;

	/** 制限時間. */
	[SerializeField]
	private UILabel _timeLimit;

	/** 背景. */
	[SerializeField]
	private UITexture _dungeonBG;

	/** ＬＨ一覧親. */
	[SerializeField]
	private UIWidget _seriesListParent;

	/** ダンジョン情報親. */
	[SerializeField]
	private UIWidget _dungeonInfoParent;

	/** LH詳細親. */
	[SerializeField]
	private UIWidget _lostDetailParent;

	/** LH一覧出入りトゥイーン. */
	[SerializeField]
	private TweenersPlayer _listInOutTpl;

	/** LH詳細出入りトゥイーン. */
	[SerializeField]
	private TweenersPlayer _detailInOutTpl;

	/** ダンジョン情報出入りトゥイーン */
	[SerializeField]
	private TweenersPlayer _dungeonInfoInOutTpl;

	/** LH一覧. */
	[SerializeField]
	private LostArchiveSeriesList _seriesList;

	/** LH詳細. */
	[SerializeField]
	private LostArchiveDetail _lostDetail;

	/** ソートボタン. */
	[SerializeField]
	private UIButtonCustom _sortButton;

	/** 招待コード. */
	[SerializeField]
	private UILabel _inviteCode;

	/** ダンジョン情報ビュー. */
	[SerializeField]
	private DungeonInfoView _dungeonInfoView;

	/** 表示モード. */
	private VIEW_MODE _viewMode = VIEW_MODE.DUNGEON;

	/** タスク. */
	private TaskQueue _taskQ = new TaskQueue();

	//=========================================================================
	// プロパティ
	//=========================================================================
	/**
	* トゥイーン完了.
	*/
	private bool isEndTweeners
	{
		// Every add*Tasks helper checks this, so any running tween makes the helper return false
		// and its caller abandons the switch.
		get
		{
			// True only when both the start and end tween lists of all three players (list,
			// detail, dungeon info) have ended.
			return _listInOutTpl.isStartTweenerListEnded()
				&& _listInOutTpl.isEndTweenerListEnded()
				&& _detailInOutTpl.isStartTweenerListEnded()
				&& _detailInOutTpl.isEndTweenerListEnded()
				&& _dungeonInfoInOutTpl.isStartTweenerListEnded()
				&& _dungeonInfoInOutTpl.isEndTweenerListEnded();
		}
	}

	//=========================================================================
	// public
	//=========================================================================
	/**
	* ダンジョン情報クリック.
	*/
	public void onClickDungeonInfo()
	{
		// The lambda returns the result of dispDungeonInfo, which is false whenever no transition
		// was queued.
		UIInteractionUtils.clickIconButtonProc(() => {
			return dispDungeonInfo();
		});
	}

	/**
	* ダンジョン情報表示.
	*/
	public bool dispDungeonInfo()
	{
		// A transition is still in progress, so nothing is queued.
		if(!_taskQ.isEmpty) {
			return false;
		}

		// Dungeon information is already shown.
		if(_viewMode == VIEW_MODE.DUNGEON) {
			return false;
		}

		// The tasks run in the order they are added: frame out the current view, swap parents,
		// frame in dungeon info, then update the mode.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// ダンジョン情報出力
		_dungeonName.text = param.dungeon.m.name;

		// ソートボタン
		_sortButton.enabled = false;

		// 現在の表示に合わせて消えてもらう
		switch(_viewMode) {
			// シリーズ
			case VIEW_MODE.SERIES: {
				// A false result means a tween is still running; the switch is dropped before
				// anything is queued.
				if(!addFrameOutSeriesListTasks(tasks)) {
					return false;
				}
			} break;
			// LH詳細
			case VIEW_MODE.DETAIL: {
				if(!addFrameOutLostDetailTasks(tasks)) {
					return false;
				}
			} break;
			// DUNGEON cannot reach here because of the earlier check.
			default: break;
		}

		// シリーズリスト
		tasks.Add(new Task(delegate {
			// Runs only after the frame-out task has finished, so the list is hidden before the
			// information panel slides in.
			_seriesListParent.gameObject.SetActive(false);
			_dungeonInfoParent.gameObject.SetActive(true);
		}));

		// 入る
		if(!addFrameInDungeonInfoTasks(tasks)) {
			return false;
		}

		// 状態更新
		tasks.Add(new Task(delegate {
			// The mode changes only when the whole chain has run, so _viewMode keeps the old view
			// while the transition plays.
			_viewMode = VIEW_MODE.DUNGEON;
		}));

		_taskQ.add(tasks);
		return true;
	}

	/// <summary>
	/// Same as onClickDungeonInfo, but switches to the series list.
	/// </summary>
	public void onClickLostArchive()
	{
		UIInteractionUtils.clickIconButtonProc(() => {
			return dispLostArchive();
		});
	}

	/**
	* LH表示.
	*/
	public bool dispLostArchive()
	{
		// Refused while another transition is queued or running.
		if(!_taskQ.isEmpty) {
			return false;
		}

		// The series list is already shown.
		if(_viewMode == VIEW_MODE.SERIES) {
			return false;
		}

		// ダンジョン名
		_dungeonName.text = param.dungeon.m.name;


		// Same chain shape as dispDungeonInfo: frame out, swap parents, frame in the list, then
		// update the mode.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// フレームアウト
		switch(_viewMode) {
			// LH詳細
			case VIEW_MODE.DETAIL: {
				if(!addFrameOutLostDetailTasks(tasks)) {
					return false;
				}
			} break;
			// ダンジョン情報
			case VIEW_MODE.DUNGEON: {
				if(!addFrameOutDungeonInfoTasks(tasks)) {
					return false;
				}
			} break;
			default: break;
		}

		// シリーズリトス
		tasks.Add(new Task(delegate {
			// Shows the list parent and hides the dungeon info parent before the list tweens in.
			_seriesListParent.gameObject.SetActive(true);
			_dungeonInfoParent.gameObject.SetActive(false);
		}));

		// フレームイン
		if(!addFrameInSeriesListTasks(tasks)) {
			return false;
		}

		// 状態更新
		tasks.Add(new Task(delegate {
			// The sort button is enabled again only after the list has finished tweening in; every
			// other switch disables it at its start.
			_sortButton.enabled = true;
			_viewMode = VIEW_MODE.SERIES;
		}));

		_taskQ.add(tasks);
		return true;
	}

	//=========================================================================
	// implements AbstractDialog
	//=========================================================================

	/**
	* ダイアログ初期化.
	*/
	protected override IEnumerator initDialog()
	{
		// Checks that the serialized references are assigned in the prefab; the list ends with
		// _inviteCode.
		Sys.assert(_dungeonName != null, "dungeon Name is null.");
		Sys.assert(_floorCount != null, "floor Count is null.");
		Sys.assert(_scrollView != null, "scrollview is null.");
		Sys.assert(_challengerCount != null, "challengerCount is null.");
		Sys.assert(_realPcCount != null, "realPc Count is null.");
		Sys.assert(_preliminaryLabel != null, "preliminary Label is null.");
		Sys.assert(_timeLimit != null, "time Limit Label is null.");
		Sys.assert(_dungeonBG != null, "dungeon BG is null.");
		Sys.assert(_seriesListParent != null, "series List Parent is null.");
		Sys.assert(_dungeonInfoParent != null, "dungeon Info Parent is null.");
		Sys.assert(_lostDetailParent != null, "lost Detail Parent is null.");
		Sys.assert(_listInOutTpl != null, "list InOut Tpl is null.");
		Sys.assert(_detailInOutTpl != null, "detail InOut Tpl is null.");
		Sys.assert(_dungeonInfoInOutTpl != null, "dungeon Info InOut Tpl is null.");
		Sys.assert(_seriesList != null, "series List is null.");
		Sys.assert(_lostDetail != null, "lost Detail is null.");
		Sys.assert(_sortButton != null, "sort Button Label is null.");
		Sys.assert(_inviteCode != null, "inviteCode is null.");

		// These values are read once here, and the labels below are filled only during
		// initialization.
		var dm = SingletonBase<DataManager>.getInstance();
		var ml = dm.masterLocale;
		var dungeon = param.dungeon;
		var dungeonPlay = param.dungeonPlay;
		var dungeonFloor = param.dungeonFloor;

		//---------------------------------------------------------------------
		// 背景テクスチャの読み込み.
		//---------------------------------------------------------------------
		// 背景.
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture2D>(PathDef.PACK_TYPE.VANILLA_2D, dungeon.m.additive2DDir + "/", dungeon.m.backimageName, delegate(Texture2D tex) {
			// Runs when the asynchronous load completes, which may be after initDialog has
			// returned.
			this._dungeonBG.mainTexture = tex;
		}, ResourceManager.IMPORTANCE.HIGH);

		//---------------------------------------------------------------------
		// フレーム値初期化.
		//---------------------------------------------------------------------
		// ダンジョン名
		_dungeonName.text = dungeon.m.name;
		// フロア数
		_floorCount.text = dungeonFloor.data.floorId.ToString();
		// 現実PC
		var character = dm.player.getMine().getCurrentPlayerCharacter();
		// Example of the count: 3 real PCs in dispRealPCList and isPublicViewing false gives "4";
		// with isPublicViewing true it stays "3".
		var characterDungeon = character.getCharacterDungeon(dungeon.m.dungeonId);
		var floorRankerCount = dungeonFloor.dispRealPCList.Count;
		if(!characterDungeon.isPublicViewing(dungeon.m.dungeonId)) {
			++floorRankerCount;
		}
		_realPcCount.text = floorRankerCount.ToString();
		// 制限時間
		_timeLimit.text = UIFormat.formatDungeonRemainingTime(dungeon.closeTime);
		// 招待コード
		_inviteCode.text = dungeonPlay.isInvite ? dungeonPlay.inviteCode : ml.get(LocaleDef.COMMON.NON_SET).msg;

		//---------------------------------------------------------------------
		// 詳細ビュー.
		//---------------------------------------------------------------------
		_dungeonInfoView.setData(dungeon, dungeon.m.desc);

		//---------------------------------------------------------------------
		// 初期化.
		//---------------------------------------------------------------------
		// LH一覧
		_seriesList.init(this.selectLost);
		// シリーズ一覧
		_seriesList.createSeriesScrollview(dungeon.m.seriesIds);
		// ソートボタン
		_sortButton.enabled = false;

		//---------------------------------------------------------------------
		_detailInOutTpl.onStartTweenerFinished.Add(new EventDelegate(delegate {
			// Fires each time the detail tween-in finishes, playing the completion template with
			// true and then the reward-get template.
			_lostDetail.playLostCompTpl(true);
			_lostDetail.playRewardGetTpl();
		}));

		// Initialization is synchronous; the coroutine ends on its first step.
		yield break;
	}

	//-------------------------------------------------------------------------
	// MonoBehaviour method.
	//-------------------------------------------------------------------------

	/**
	* 更新.
	*/
	private void Update()
	{
		// Drives the view-switch chains; without this, queued transitions never run.
		_taskQ.execute();
	}

	/**
	* 開始前のセットアップ.
	*/
	protected override void preStartAnim()
	{
		base.preStartAnim();

		// The dialog opens showing dungeon info, which matches the initial DUNGEON value of
		// _viewMode.
		_seriesListParent.gameObject.SetActive(false);
	}

	/**
	* 抽出.
	*/
	private bool selectLost(uint seriesId)
	{
		// Called by the series list with the chosen series id. It queues a chain that frames the
		// list out, frames the detail in, and sets DETAIL. Unlike the disp methods, it checks only
		// the tween state and not the queue.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// ソートボタン
		_sortButton.enabled = false;

		MasterLostDriver mLost = SingletonBase<DataManager>.getInstance().masterLost;
		MasterSeries mSeries = mLost.getSeries(seriesId);
		MasterLostDriver masterLost = SingletonBase<DataManager>.getInstance().masterLost;
		// Default title is the series name. The completed branch writes the same name, which is
		// overwritten again below.
		string seriesName = mSeries.name;
		
		// 変数用意
		var player = SingletonBase<DataManager>.getInstance().player.getMine();
		// シリーズがクリア済みならシリーズ名
		if(player.getLostSeries(seriesId).isCompleted) {
			_dungeonName.text = mSeries.name;
		}	
		else {
			// シリーズからロストの一覧を取得
			var lostMasters = masterLost.getLostWithSeries(seriesId);
			// When the series is not completed, the title comes from the first lost in the series
			// with its last character removed, e.g. "ABC" becomes "AB". An empty name would make
			// Substring throw.
			seriesName = lostMasters[0].name;
			// 最後に名称の一部を削除している
			seriesName = seriesName.Substring(0, seriesName.Length - 1);
		}
		_dungeonName.text = seriesName;

		// 現在の表示に合わせて消えてもらう.
		if(!addFrameOutSeriesListTasks(tasks)) {
			return false;
		}

		// LH詳細.
		if(!addFrameInLostDetailTasks(tasks, seriesId)) {
			return false;
		}

		// モード更新
		tasks.Add(new Task(delegate {
			// Sets DETAIL again at the end of the chain; the frame-in task already sets it when it
			// starts.
			_viewMode = VIEW_MODE.DETAIL;
		}));

		_taskQ.add(tasks);
		return true;
	}

	//-------------------------------------------------------------------------
	// 抽出タスク.
	//-------------------------------------------------------------------------

	/**
	* Listフレームインタスク.
	*/
	private bool addFrameInSeriesListTasks(TaskSystem.Tasks tasks)
	{
		// Each helper appends one Task made of three delegates: a start action, a poll that
		// returns FINISHED or CONTINUE, and a finish action (or null). The poll is repeated until
		// the tween reports that it has ended.
		if(!isEndTweeners) {
			return false;
		}

		tasks.Add(new Task(delegate {
			_listInOutTpl.playStartTweenerList();
		}, delegate {
			// The finish action refreshes the series list once it has tweened in.
			return _listInOutTpl.isStartTweenerListEnded() ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
		}, delegate {
			// リフレッシュ.
			_seriesList.refresh();
		}));

		return true;
	}

	/**
	* Listフレームアウトタスク.
	*/
	private bool addFrameOutSeriesListTasks(TaskSystem.Tasks tasks)
	{
		if(!isEndTweeners) {
			return false;
		}

		tasks.Add(new Task(delegate {
			_listInOutTpl.playEndTweenerList();
		}, delegate {
			// No finish action is needed after the list tweens out.
			return _listInOutTpl.isEndTweenerListEnded() ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
		}, null));

		return true;
	}

	/**
	* LH詳細フレームインタスク.
	*/
	private bool addFrameInLostDetailTasks(TaskSystem.Tasks tasks, uint lostId)
	{
		if(!isEndTweeners) {
			return false;
		}

		tasks.Add(new Task(delegate {
			// Sets DETAIL as soon as the detail starts to appear, before the chain's own mode task
			// runs.
			_viewMode = VIEW_MODE.DETAIL;

			// The detail parent is activated and initialized before it tweens in. The list parent
			// is then hidden, so only the detail is visible.
			_lostDetailParent.gameObject.SetActive(true);
			// ロストの情報をセットしておきます（初期化）
			_lostDetail.init(lostId);

			_seriesListParent.gameObject.SetActive(false);

			// トゥイーン.
			_detailInOutTpl.playStartTweenerList();
		}, delegate {
			return _listInOutTpl.isStartTweenerListEnded() ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
		}, null));

		return true;
	}

	/**
	* LH詳細アウトタスク.
	*/
	private bool addFrameOutLostDetailTasks(TaskSystem.Tasks tasks)
	{
		if(!isEndTweeners) {
			return false;
		}

		tasks.Add(new Task(delegate {
			// トゥイーン.
			_detailInOutTpl.playEndTweenerList();
		}, delegate {
			// After the detail tweens out, the series list is refreshed and the completion
			// template is played with false, the opposite of the true used on tween-in.
			return _detailInOutTpl.isEndTweenerListEnded() ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
		}, delegate {
			// リフレッシュ.
			_seriesList.refresh();

			// LH完了テンプレート再生.
			_lostDetail.playLostCompTpl(false);
		}));
		return true;
	}

	/**
	* ダンジョン情報フレームインタスク.
	*/
	private bool addFrameInDungeonInfoTasks(TaskSystem.Tasks tasks)
	{
		if(!isEndTweeners) {
			return false;
		}

		tasks.Add(new Task(delegate {
			// Frame-in for the dungeon info panel. It finishes when the start tween list of
			// _dungeonInfoInOutTpl ends.
			_dungeonInfoInOutTpl.playStartTweenerList();
		}, delegate {
			return _dungeonInfoInOutTpl.isStartTweenerListEnded() ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
		}, null));
		return true;
	}

	/**
	* ダンジョン情報フレームアウトタスク.
	*/
	private bool addFrameOutDungeonInfoTasks(TaskSystem.Tasks tasks)
	{
		if(!isEndTweeners) {
			return false;
		}

		tasks.Add(new Task(delegate {
			// Frame-out for the dungeon info panel. It finishes when the end tween list ends.
			_dungeonInfoInOutTpl.playEndTweenerList();
		}, delegate {
			return _dungeonInfoInOutTpl.isEndTweenerListEnded() ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
		}, null));
		return true;
	}
}
