/*
 * Runs the bottom-left menu block of the union base screen. An FSM records which of five menus is
 * open, with NONE meaning all are closed, and a task queue plays each menu's open and close
 * tweens; Update advances both every frame. init builds the states and queues one task that plays
 * every menu's end tweens, marking the block loaded once they report finished. It then sets the
 * ranking button and the new-lost badges. Every click first passes isClickable, and menu changes
 * are refused while the queue still holds a task.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankersUnionBaseUIBottomLeftObjects : AbstractRankersUnionBaseUIObject {
	/// <summary>
	/// Names the open menu. NONE has no tweener in _menuTps, so entering or leaving it queues
	/// nothing.
	/// </summary>
	enum STATE {
		NONE,
		MY_ROOM,
		SHOP,
		RANKING,
		ARCHIVE,
		OTHER,
	}

	// Inspector変数
	[SerializeField] private GameObject _archiveNew = null;
	[SerializeField] private UILabel _archiveNewCount = null;
	[SerializeField] private GameObject _seriesLostNew = null;
	[SerializeField] private UILabel _seriesLostNewLabel = null;
	[SerializeField] private UIButtonCustom _rankingButton = null;
	[SerializeField] private TweenersPlayer _myRoomTp = null;
	[SerializeField] private TweenersPlayer _shopTp = null;
	[SerializeField] private TweenersPlayer _rankingTp = null;
	[SerializeField] private TweenersPlayer _archiveTp = null;
	[SerializeField] private TweenersPlayer _otherTp = null;
	[SerializeField] private RankersUnionBaseUI.Button[] _buttons = null;

	//=============================================================================
	// 変数(static)
	//=============================================================================

	//=============================================================================
	// 変数(SerializeField)
	//=============================================================================

	//=============================================================================
	// プロパティ(公開)
	//=============================================================================
	public override bool isLoaded {
		get { return _isLoaded; }
	}

	public override RankersUnionBaseUI.Button[] buttons {
		get { return _buttons; }
	}

	//=============================================================================
	// 変数
	//=============================================================================
	private RankersUnionBaseUIBottomLeftObjectsParam _param = null;
	/// <summary>
	/// _fsm holds the open menu, and _taskQ holds the tween tasks and the initial load task.
	/// setState treats an empty _taskQ as the sign that nothing is pending.
	/// </summary>
	private FSMSystem _fsm = new FSMSystem();
	private TaskQueue _taskQ = new TaskQueue();
	/// <summary>
	/// initTp fills this. Until then it is empty, so addMenuInTasks and addMenuOutTasks return
	/// false for every state.
	/// </summary>
	private Dictionary<STATE, TweenersPlayer> _menuTps = new Dictionary<STATE, TweenersPlayer>();
	private bool _isLoaded = false;

	//=============================================================================
	// プロパティ
	//=============================================================================

	//=============================================================================
	// 関数(static)
	//=============================================================================

	//=============================================================================
	// 関数(MonoBehaviour)
	//=============================================================================
	protected override void Start() {
		// Checks every Inspector reference up front, because the handlers below use them without
		// null checks.
		base.Start();
		Sys.assert(_archiveNew != null, "archiveNew is null.");
		Sys.assert(_archiveNewCount != null, "archiveNewCount is null.");
		Sys.assert(_seriesLostNew != null, "seriesLostNew is null.");
		Sys.assert(_seriesLostNewLabel != null, "seriesListNewLabel is null.");
		Sys.assert(_rankingButton != null, "rankingButton is null.");
		Sys.assert(_myRoomTp != null, "myRoomTp is null.");
		Sys.assert(_shopTp != null, "shopTp is null.");
		Sys.assert(_rankingTp != null, "rankingTp is null.");
		Sys.assert(_archiveTp != null, "archiveTp is null.");
		Sys.assert(_otherTp != null, "otherTp is null.");
		Sys.assert(_buttons != null, "buttons is null.");
	}
	
	/// <summary>
	/// Nothing in this block animates or changes state unless Update keeps calling these two.
	/// </summary>
	private void Update() {
		_fsm.execute();
		_taskQ.execute();
	}

	//=============================================================================
	// 関数
	//=============================================================================
	public override void init() {
		base.init();
		initFsm();
		initTp();
		// The ranking menu button is enabled only when DataManager reports a current ranking
		// season.
		_rankingButton.isEnabled = SingletonBase<DataManager>.getInstance().ranking.isExistCurrentSeason();
		setLostNewCount();
	}

	public override void setParam(AbstractPrefabParam prefabParam) {
		var param = prefabParam as RankersUnionBaseUIBottomLeftObjectsParam;
		if( param == null ) {
			return;
		}
		_param = param;
		transform.localPosition = param.localPosition;
	}

	/// <summary>
	/// Each handler gives clickIconButtonProc a predicate joined with &amp;&amp;. The UI action
	/// runs only when isClickable is true, and the predicate is false if either part fails.
	/// </summary>
	public void onClickInfo() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.dispInfoDialog() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// Menu buttons go through setState, which toggles: clicking my room while it is open returns
	/// to NONE. getClickMenuButtonSe picks BACK for that case and SELECT_MENU otherwise.
	/// </summary>
	public void onClickMyRoom() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && setState(STATE.MY_ROOM) ),
			null,
			null,
			getClickMenuButtonSe(STATE.MY_ROOM),
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// The second callback calls setState(MY_ROOM). If MY_ROOM is still current when it runs, this
	/// toggles back to NONE and closes the menu. While tasks are queued the call is refused.
	/// </summary>
	public void onClickRest() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.dispRestDialog() ),
			() => { setState(STATE.MY_ROOM); },
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickClassChange() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.moveToClassChange() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickDeckEdit() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.moveToDeckEdit() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickBinder() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.moveToBinder() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickShop() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && setState(STATE.SHOP) ),
			null,
			null,
			getClickMenuButtonSe(STATE.SHOP),
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// The billing and non-billing shop entries both fall back to setState(SHOP), closing the shop
	/// menu the same way onClickRest closes my room.
	/// </summary>
	public void onClickBillingShop() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.dispBillingShopDialog() ),
			() => { setState(STATE.SHOP); },
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickGacha() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.moveToGacha() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickNonBillingShop() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.dispNonBillingShopDialog() ),
			() => { setState(STATE.SHOP); },
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickRanking() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && setState(STATE.RANKING) ),
			null,
			null,
			getClickMenuButtonSe(STATE.RANKING),
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickMyRank() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.dispMyRank() ),
			() => { setState(STATE.RANKING); },
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickArchive() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && setState(STATE.ARCHIVE) ),
			null,
			null,
			getClickMenuButtonSe(STATE.ARCHIVE),
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickSeries() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.moveToSeriesLost() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickOther() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && setState(STATE.OTHER) ),
			null,
			null,
			getClickMenuButtonSe(STATE.OTHER),
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickHelp() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.dispHelp() ),
			() => { setState(STATE.OTHER); },
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	public void onClickStaffRoll() {
		UIInteractionUtils.clickIconButtonProc(
			() => ( isClickable() && _param.ui.moveToStaffRoll() ),
			null,
			null,
			SoundDef.SE_COMMON.CURSOL_CONFIRM,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL
		);
	}

	/// <summary>
	/// Every state shares the same entry and exit handlers. They read the current state from the
	/// FSM and look up its tweener in _menuTps, so a STATE with no row in initTp gets no animation.
	/// </summary>
	private void initFsm() {
		_fsm.init(new Dictionary<STATE, FSMState>() {
			{ STATE.NONE    , new FSMState(entryAllState, null, exitAllState) },
			{ STATE.MY_ROOM , new FSMState(entryAllState, null, exitAllState) },
			{ STATE.SHOP    , new FSMState(entryAllState, null, exitAllState) },
			{ STATE.RANKING , new FSMState(entryAllState, null, exitAllState) },
			{ STATE.ARCHIVE , new FSMState(entryAllState, null, exitAllState) },
			{ STATE.OTHER   , new FSMState(entryAllState, null, exitAllState) },
		});
	}

	private void initTp() {
		_menuTps = new Dictionary<STATE, TweenersPlayer>() {
			{ STATE.MY_ROOM , _myRoomTp },
			{ STATE.SHOP    , _shopTp },
			{ STATE.RANKING , _rankingTp },
			{ STATE.ARCHIVE , _archiveTp },
			{ STATE.OTHER   , _otherTp },
		};

		// Each action registers a finish callback on its player and then starts the end tween
		// list. The per-iteration copy keeps each closure bound to its own player.
		var acts = new List<Action<Action>>();
		foreach( var tp in _menuTps.Values ) {
			TweenersPlayer tweenersPlayer = tp;
			acts.Add((onFinishedOne) => {
				tweenersPlayer.onEndTweenerFinished.Add(
					new EventDelegate(() => { onFinishedOne(); })
				);
				tweenersPlayer.playEndTweenerList();
			});
		}

		// The completion callback and the task's polling step share isEndMA. The task reports
		// RUNNING until MultipleAction calls that callback, and the task's last step sets
		// _isLoaded.
		var multiAct = new MultipleAction();
		var isEndMA = false;
		_taskQ.add(new Task(
			() => {
				multiAct.execute(acts,
					() => {
						// Removes the handlers added above, along with anything else on those
						// lists, so later close animations do not fire them again.
						foreach( var tp in _menuTps.Values ) {
							tp.onEndTweenerFinished.Clear();
						}
						isEndMA = true;
					}
				);
			},
			() => {
				if( !isEndMA ) {
					return TaskSystem.RESULT.RUNNING;
				}
				return TaskSystem.RESULT.END;
			},
			() => {
				_isLoaded = true;
			}
		));
	}

	/// <summary>
	/// Queues the open tween of whichever menu getCurState reports. NONE yields no task.
	/// </summary>
	private void entryAllState(FSMSystem fsm) {
		var state = fsm.getCurState<STATE>();
		var tasks = new TaskSystem.Tasks();
		if( addMenuInTasks(tasks, state) ) {
			_taskQ.add(tasks);
		}
	}

	/// <summary>
	/// Does the same lookup for the close tween. No task is queued when the reported state is NONE.
	/// </summary>
	private void exitAllState(FSMSystem fsm) {
		var state = fsm.getCurState<STATE>();
		var tasks = new TaskSystem.Tasks();
		if( addMenuOutTasks(tasks, state) ) {
			_taskQ.add(tasks);
		}
	}

	private STATE getState() {
		return _fsm.getCurState<STATE>();
	}

	/// <summary>
	/// Returns false and changes nothing while the queue still holds tasks, including the initial
	/// load task from initTp, so a click cannot start a second transition mid-animation. Otherwise
	/// it signals the tutorial manager and toggles: choosing the open menu goes to NONE, and any
	/// other choice opens that menu. For example, SHOP then RANKING moves to RANKING, and RANKING
	/// again moves to NONE.
	/// </summary>
	private bool setState(STATE state) {
		if( !_taskQ.isEmpty ) {
			return false;
		}
		SingletonBaseWithGameObject< NewTutorialManager>.getInstance().setEndWaitButton();	
        _fsm.setState(getState() == state ? STATE.NONE : state);
		return true;
	}

	private bool addMenuInTasks(TaskSystem.Tasks tasks, STATE state) {
		if( !_menuTps.ContainsKey(state) ) {
			return false;
		}
		var tp = _menuTps[state];
		// The task reports the MENU_BUTTON timing to the scene and plays the start tweens. It
		// polls until they end, then fires the menu's tutorial step.
		tasks.Add(new Task(
			() => {
				_param.scene.addTiming(TutorialDef.TIMING.MENU_BUTTON);
				tp.playStartTweenerList();
			},
			() => {
				return tp.isStartTweenerListEnded() ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
			},
			() => {
				// Only ARCHIVE, MY_ROOM and SHOP have a tutorial step. RANKING and OTHER fall
				// through and do nothing.
				switch(state)
				{
					case STATE.ARCHIVE:
					//アルバムを押した後
					SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.UI_CHANGE_OTHERS);
					break;

					case STATE.MY_ROOM:
					SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.MY_ROOM_ENTERED);
					break;

					case STATE.SHOP:
					SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.SHOP_SORT);
					break;
				}
			}	
		));
		return true;
	}

	private bool addMenuOutTasks(TaskSystem.Tasks tasks, STATE state) {
		if( !_menuTps.ContainsKey(state) ) {
			return false;
		}
		var tp = _menuTps[state];
		// Closing mirrors opening, using the MENU_BUTTON2 timing and the end tweens, and has no
		// finishing step.
		tasks.Add(new Task(
			() => {
				_param.scene.addTiming(TutorialDef.TIMING.MENU_BUTTON2);
				tp.playEndTweenerList();
			},
			() => {
				return tp.isEndTweenerListEnded() ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
			},
			null
		));
		return true;
	}

	/// <summary>
	/// Example: with SHOP open, clicking shop gives BACK because the click will close it, while
	/// clicking ranking gives SELECT_MENU.
	/// </summary>
	private SoundDef.SE_COMMON getClickMenuButtonSe(STATE nextState) {
		return ( getState() != nextState ) ? SoundDef.SE_COMMON.SELECT_MENU : SoundDef.SE_COMMON.BACK;
	}

	/// <summary>
	/// Counts entries flagged isNew across every series from getLostSerieses, so two series with 1
	/// and 2 new entries give 3. Both badges show only when the count is above zero, and both
	/// labels get the count even when it is 0 and hidden.
	/// </summary>
	public void setLostNewCount() {
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		int newCount = 0;
		foreach( var pair in mine.getLostSerieses() ) {
			foreach( var lost in mine.getLosts(pair.Value.m.seriesId) ) {
				if( !lost.Value.isNew ) {
					continue;
				}
				++newCount;
			}
		}
		var countStr = newCount.ToString();
		var isNew = ( newCount > 0 );
		_archiveNew.SetActive(isNew);
		_archiveNewCount.text = countStr;
		_seriesLostNew.SetActive(isNew);
		_seriesLostNewLabel.text = countStr;
	}

	/// <summary>
	/// Returns false until setParam has supplied a param with a ui. After that, the UI's clickable
	/// flag decides.
	/// </summary>
	private bool isClickable() {
		if( _param == null ) {
			return false;
		}
		if( _param.ui == null ) {
			return false;
		}
		return _param.ui.clickable;
	}
}
