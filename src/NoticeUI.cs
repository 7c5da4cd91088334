/*
 * Runs the notice screen. It builds two lists of notices still inside their display period, both
 * newest first: every such notice, and the subset whose title contains a localized marker. It
 * pages these lists through the center object. An FSM driven from Update stays in INIT until this
 * root and every registered UI object are loaded, then enters NORMAL. Each change-view request
 * moves between NORMAL and EXTRA, and each list keeps its own current page. Opening a notice
 * queues a detail download when needed, followed by a web-view dialog; read flags that change are
 * saved at end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 *	お知らせ管理画面のUI管理クラス
 *
 */
public class NoticeUI : AbstractUIRoot
{
	/// <summary>
	/// These values index the callback arrays; INIT is the loading state, and NORMAL and EXTRA
	/// choose which notice list is shown.
	/// </summary>
	public enum STATE
	{
		INIT,
		NORMAL,
		EXTRA,
	}

    /// <summary>
    /// Pairs a button key from MasterNoticeUIButtonState with its widget, so the base class can
    /// apply button state and selection icons per button.
    /// </summary>
    [Serializable]
    public class Button : IButton<MasterNoticeUIButtonState.BUTTON>
    {
		[SerializeField] MasterNoticeUIButtonState.BUTTON _key;
		[SerializeField] UIButtonCustom _button;

		public Button(MasterNoticeUIButtonState.BUTTON key, UIButtonCustom button)
        {
			_key = key;
			_button = button;
		}

		public MasterNoticeUIButtonState.BUTTON key
        {
			get
            {
				return _key;
            }
        }

		public UIButtonCustom button
        {
			get
            {
				return _button;
            }
        }
    }

	/// <summary>
	/// Maps each News category id to its icon sprite name; NoticeCell reads from this table.
	/// </summary>
	public static readonly Hashtable CATEGORY_SPRITES = new Hashtable()
	{
		{ News.CATEGORY_ID.NOTICE_MAINTENANCE, "omega_icon_notice" },
		{ News.CATEGORY_ID.NOTICE_GLOBAL, "omega_icon_notice" },
		{ News.CATEGORY_ID.NOTICE_INFORMATION, "omega_icon_notice" },
		{ News.CATEGORY_ID.NOTICE_TROUBLE, "omega_icon_notice" },
		{ News.CATEGORY_ID.NOTICE_GENERIC, "omega_icon_notice" },
		{ News.CATEGORY_ID.NOTICE_CAMPAIGN, "omega_icon_campaign" },
		{ News.CATEGORY_ID.NOTICE_PR, "omega_icon_notice" },
		{ News.CATEGORY_ID.NOTICE_EVENT, "omega_icon_event" },
		{ News.CATEGORY_ID.NOTICE_NEWS, "omega_icon_notice" },
		{ News.CATEGORY_ID.NOTICE_UPDATE, "omega_icon_notice" }
	};

	[SerializeField] NoticeScene _scene = null;

	NoticeUICenterObject			_centerObj = null;
	NoticeUITopRightObject			_topRightObj = null;

	/// <summary>
	/// One current page index per list, so switching between the normal and extra views returns to
	/// the page last shown in each.
	/// </summary>
	int _curDispNormalIdx = 0;
	int _curDispExtraIdx = 0;
	/// <summary>
	/// Filled by init: _normalNotices holds every notice that can be shown, and _extraNotices holds
	/// only those whose title contains the marker.
	/// </summary>
	NoticeListCell.Data[]           _normalNotices = null;
	NoticeListCell.Data[]           _extraNotices = null;

	bool _isInit = false;
	/// <summary>
	/// Set when a notice changes from unread to read; end saves only when this is true.
	/// </summary>
	bool _saveDirty = false;

	/// <summary>
	/// Every created prefab that implements INoticeUIObject; used for button state, selection icons
	/// and the loaded check in INIT.
	/// </summary>
	List<INoticeUIObject> _uiObjs = new List<INoticeUIObject>();

	FSMSystem _fsm = new FSMSystem();

	TaskQueue _taskQ = new TaskQueue();
	/// <summary>
	/// The state set when INIT completes; this class never assigns it again, so startup always
	/// lands on NORMAL.
	/// </summary>
	STATE _nextState = STATE.NORMAL;

	/// <summary>
	/// One optional callback slot per STATE value, sized from the enum count and indexed by
	/// (int)state; the setXxxCallback methods fill them and the FSM handlers invoke them.
	/// </summary>
	Action[] _entryCB = new Action[EnumExtension.Length<STATE>()];
	Action[] _executeCB = new Action[EnumExtension.Length<STATE>()];
	Action[] _exitCB = new Action[EnumExtension.Length<STATE>()];

	public override AbstractMasterUIButtonStateBase.TYPE uiType
    {
        // お知らせ管理.
        get { return AbstractMasterUIButtonStateBase.TYPE.NOTICES; }
    }

	public bool isInit
	{
		get
		{
			return _isInit;
		}
	}

	public NoticeUICenterObject centerObj
    {
		get
        {
			return _centerObj;
        }
    }

    public override void init()
    {
		base.init();
		
		// Each state's linked state is where fsm.next goes: INIT to NORMAL, NORMAL to EXTRA, and
		// EXTRA back to NORMAL. Every state exits through exitAllState.
		_fsm.init(new Dictionary<STATE, FSMSystem.LinkedState<STATE>>()
		{
			{ STATE.INIT, new FSMSystem.LinkedState<STATE>(
				new FSMState(entryInit, executeInit, exitAllState),
				STATE.NORMAL)
			},
			{ STATE.NORMAL, new FSMSystem.LinkedState<STATE>(
				new FSMState(entryNormalNotice, execTaskQ, exitAllState),
				STATE.EXTRA)
			},
			{ STATE.EXTRA, new FSMSystem.LinkedState<STATE>(
				new FSMState(entryExtraNotice, execTaskQ, exitAllState),
				STATE.NORMAL)
			}
		});
		
		var extraNotices = new List<NoticeListCell.Data>();
		var normalNotices = new List<NoticeListCell.Data>();

        var dataMng = DataManager.getInstance();
		// A notice whose title contains this localized text is treated as extra.
		var currentTitle = dataMng.masterLocale.get(LocaleDef.NOTICE.EXTRA_NOTICE_DETERMINATION).msg;
		var nowTime = TimeManager.getInstance().now();
        var notices = DataManager.getInstance().news.getAll();
		foreach (var notice in notices.Values)
		{
			// 既にお知らせ期間が合わなくなったら表示しない.
			if (notice.endTime < nowTime)
			{
				continue;
			}

            // Untitled notices are dropped, since the marker test calls Contains on the title.
            if (notice.title == null)
            {
                continue;
            }

            // A marked notice goes into both lists, flagged isExtra in each, so the normal list
            // also shows it with the extra row style.
            var isExtra = notice.title.Contains(currentTitle);
            normalNotices.Add(new NoticeListCell.Data(notice, isExtra));
			if (isExtra)
			{
				extraNotices.Add(new NoticeListCell.Data(notice, isExtra));
			}
		}

		// 公開日が新しいもの順にする.
		normalNotices.Sort((a, b) =>
		{
			// Comparing b to a reverses the normal order, so a notice that starts later sorts
			// first.
			return DateTime.Compare(b.news.startTime, a.news.startTime);
		});
		extraNotices.Sort((a, b) =>
		{
			return DateTime.Compare(b.news.startTime, a.news.startTime);
		});

		// 公開結果を保存.
		_extraNotices = extraNotices.ToArray();
		_normalNotices = normalNotices.ToArray();

		_saveDirty = false;
	}

	public override void end()
	{
		base.end();

		// Saves only when a notice was newly marked read; the completion callback does nothing.
		if (_saveDirty)
		{
			DataManager.getInstance().save(() => { });
		}
	}

	public void setEntryCallback(STATE state, Action cb)
	{
		_entryCB[(int)state] = cb;
	}
	
	public void setExecuteCallback(STATE state, Action cb)
	{
		_executeCB[(int)state] = cb;
	}
	
	public void setExitCallback(STATE state, Action cb)
	{
		_exitCB[(int)state] = cb;
	}

	/// <summary>
	/// Returns false while loading or in INIT. Otherwise it moves to the linked state, whose entry
	/// handler relabels the change button and redraws that list's remembered page, and returns
	/// true.
	/// </summary>
	public bool selectChangeView()
	{
		if (!_isInit)
		{
			return false;
		}

		var cur = _fsm.getCurState<STATE>();
		if (cur == STATE.INIT)
		{
			return false;
		}
		
		_fsm.next();

		return true;
	}

	public virtual bool selectBack()
	{
		return _scene.moveToWorldMap();
	}

	/// <summary>
	/// Returns false outside NORMAL and EXTRA, or when pageIdx is already shown. Example: on page 0
	/// of the normal list, tapping page button 2 calls changeDisp(2), which records 2 as
	/// _curDispNormalIdx. The index is not range-checked here; the center object disables buttons
	/// for empty pages.
	/// </summary>
	public bool dispNoticesPage(int pageIdx)
	{
		// 現在ページを取得.
		var state = _fsm.getCurState<STATE>();
		var curDispIdx = 0;
		switch (state)
		{
		case STATE.NORMAL:
			curDispIdx = _curDispNormalIdx;
			break;
		case STATE.EXTRA:
			curDispIdx = _curDispExtraIdx;
			break;
		default:
			return false;
		}

		// 現在のページだったら何もしない.
		if (curDispIdx == pageIdx)
		{
			return false;
		}

		// ページを切り替える.
		changeDisp(pageIdx);

		return true;
	}

	public bool dispNoticeDetail(News news)
	{
		// 管理画面表示中しか処理しない.
		if (!_taskQ.isEmpty)
		{
			return false;
		}

		// お知らせ表示、ダウンロード.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		addDispNoticeDetailTasks(tasks, news);
		// These tasks are advanced by execTaskQ, the execute handler of NORMAL and EXTRA.
		_taskQ.add(tasks);
		
		return true;
	}

	// ボタン状態を設定.
	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
		// Each registered object's buttons go through the base helper with the same master state;
		// the cast gives null when data is another state type.
		_uiObjs.ForEach(a =>
		{
			 setButtonState<MasterNoticeUIButtonState.BUTTON, MasterNoticeUIButtonState, Button>(data as MasterNoticeUIButtonState, a.buttons);
		});
	}
	
	// ボタン選択アイコンを各オブジェクトに設置する.
	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
	{
		_uiObjs.ForEach(a =>
		{
			instantiateSelectionIcons<MasterNoticeUIButtonState.BUTTON, MasterNoticeUIButtonState, Button>(data as MasterNoticeUIButtonState, a.buttons, onEnd);
		});
	}

	/// <summary>
	/// Called for each created prefab. It records INoticeUIObject instances and keeps the center
	/// and top-right objects. Casts to other types give null, which initUiObj ignores.
	/// </summary>
	public override void onCreatedPrefab(AbstractPrefab obj)
    {
		base.onCreatedPrefab(obj);

		var uiObj = obj as INoticeUIObject;
		if (uiObj != null)
        {
			_uiObjs.Add(uiObj);
        }

		initUiObj(obj as NoticeUICenterObject);
		initUiObj(obj as NoticeUITopRightObject);
	}

	void Start()
    {
		Sys.assert(_scene != null, "scene is null.");
	}

	protected override void Update()
	{
		base.Update();

		_fsm.execute();
	}

	STATE getCurState(FSMSystem fsm)
	{
		return fsm.getCurState<STATE>();
	}
	// 各状態全体処理から参照されるコールバックを呼ぶ処理をエントリー処理全体へ 各ステータスのエントリー処理にて使用される.
	void entryAllState(FSMSystem fsm)
	{
		callCB(_entryCB, getCurState(fsm));
	}
	// 各状態全体処理から参照されるコールバックを呼ぶ処理を実行処理全体へ 各ステータスの実行処理にて使用される.
	void executeAllState(FSMSystem fsm)
	{
		callCB(_executeCB, getCurState(fsm));
	}
	// 各状態全体処理から参照されるコールバックを呼ぶ処理を終了処理全体へ 各ステータスの終了処理にて使用される.
	void exitAllState(FSMSystem fsm)
	{
		callCB(_exitCB, getCurState(fsm));
	}

	// 初期化状態の各エントリー、実行、終了処理.
	// 各状態全体処理から参照されるコールバックを呼ぶ処理を使用する形で登録してある.
	void entryInit(FSMSystem fsm)
	{
		entryAllState(fsm);

		// 状態が初期化中になったので、初期化フラグをリセットしておく.
		_isInit = false;
	}
	/// <summary>
	/// Every path returns END; INIT is left only through setState, once this root and every
	/// registered UI object report isLoaded.
	/// </summary>
	FSMSystem.ACTION executeInit(FSMSystem fsm)
	{
		executeAllState(fsm);

		// 初期化がまだ終わっていなければ継続.
		if (!isLoaded)
		{
			return FSMSystem.ACTION.END;
		}
		foreach (var uiObj in _uiObjs)
		{
			if (!uiObj.isLoaded)
			{
				return FSMSystem.ACTION.END;
			}
		}

		// 初期化完了.
		_isInit = true;

		// 初期化が終わったので初期ページをセット.
		changeDisp(_curDispNormalIdx);

		// 次の状態へ.
		fsm.setState(_nextState);

		return FSMSystem.ACTION.END;
	}

	// 通常時お知らせ状態のエントリー処理.
	void entryNormalNotice(FSMSystem fsm)
	{
		entryAllState(fsm);

		var dataMng = DataManager.getInstance();
		_topRightObj.setChangeButtonLabel(dataMng.masterLocale.get(LocaleDef.NOTICE.CHANGE_NOTICE_BUTTON_NORMAL).msg);

		changeDisp(_curDispNormalIdx);
	}

	// 特別お知らせ状態のエントリー処理.
	void entryExtraNotice(FSMSystem fsm)
	{
		entryAllState(fsm);

		var dataMng = DataManager.getInstance();
		_topRightObj.setChangeButtonLabel(dataMng.masterLocale.get(LocaleDef.NOTICE.CHANGE_NOTICE_BUTTON_EXTRA).msg);

		changeDisp(_curDispExtraIdx);
	}
	
	// 全状態の実行処理およびタスク処理実行.
	FSMSystem.ACTION execTaskQ(FSMSystem fsm)
	{
		// Runs any registered callback, then advances the detail tasks queued by dispNoticeDetail.
		executeAllState(fsm);

		_taskQ.execute();

		// 終了パターンがないので継続扱い.
		return FSMSystem.ACTION.END;
    }

	/// <summary>
	/// Stores idx as the current page of the active list and passes that list to the center object;
	/// in INIT it does nothing. _centerObj must already be set through onCreatedPrefab.
	/// </summary>
	void changeDisp(int idx)
    {
		// 現在ページを取得.
		var state = _fsm.getCurState<STATE>();
		NoticeListCell.Data[] notices = null;
		switch (state)
		{
		case STATE.NORMAL:
			notices = _normalNotices;
			_curDispNormalIdx = idx;
			break;
		case STATE.EXTRA:
			notices = _extraNotices;
			_curDispExtraIdx = idx;
			break;
		default:
			return;
		}

		// ページ表示を切り替える.
		_centerObj.changeDisp(state, idx, notices);
    }

    /// <summary>
    /// Builds, in order, an optional detail-download API task and an inner queue whose first task
    /// opens the notice. Both closures share isExistNoticeDetail, so a download whose success
    /// callback never runs leaves it false, and the dialog is skipped.
    /// </summary>
    void addDispNoticeDetailTasks(TaskSystem.Tasks tasks, News news)
    {
		var isExistNoticeDetail = true;

		// ダウンロードできていない場合は追加でAPIを実行する.
		if (!news.isDownloaded)
        {
			// 通信に失敗していたらダウンロードしていないので、falseの可能性あり.
			isExistNoticeDetail = false;

			// APIタスクを追加する.
			var request = new NetworkApiNewsGetDetail();
			request.newsId = news.newsId;
			request.successConnectCallback = (NetworkRequest req, NetworkResponse res) =>
			{
				isExistNoticeDetail = true;

				// 既読にする.
				if (!news.isRead)
				{
					// 既読の情報をサーバに送るので、保存する必要あり.
                    _saveDirty = true;
				}
				news.isRead = true;

				// 詳細情報を更新したので、表示に反映する.
				_centerObj.updateView();
			};

            tasks.Add(new NetworkApiTask(request));
        }

		// タスクを作る.
		var taskQ = new TaskQueue();
		taskQ.add(new Task(
			() =>
			{
				// 通信エラー時はダウンロードしていないので、表示してはいけない.
				if (!isExistNoticeDetail)
				{
					return;
				}

				// 既読にする.
				if (!news.isRead)
				{
					// 既読の情報をサーバに送るので、保存する必要あり.
					_saveDirty = true;
				}
				news.isRead = true;

				// お知らせを表示する.
				var param = new CommonDialogWebViewParam(string.Empty, news.message, false);
				// The dialog task is added to the same inner queue from inside its first task, so
				// it runs after that task; it has an empty title and the notice message as
				// content.
				taskQ.add(new GameMainWaitDialogTask(param));
			},
			null, null
		));

		// ダウンロードと表示の2つをタスクにする.
		tasks.Add(taskQ);
	}

	/// <summary>
	/// One overload per object type, so onCreatedPrefab can pass each cast result; a null argument
	/// is ignored.
	/// </summary>
	void initUiObj(NoticeUICenterObject centerObj)
    {
		if (centerObj == null)
        {
			return;
        }

		// パラメータを保持する.
		_centerObj = centerObj;
    }

	void initUiObj(NoticeUITopRightObject topRightObj)
    {
		if (topRightObj == null)
        {
			return;
        }

		// パラメータを保持する.
		_topRightObj = topRightObj;

		var dataMng = DataManager.getInstance();
		// Sets the normal-view label when the object is created, before any state entry.
		_topRightObj.setChangeButtonLabel(dataMng.masterLocale.get(LocaleDef.NOTICE.CHANGE_NOTICE_BUTTON_NORMAL).msg);
	}

	/// <summary>
	/// Invokes the callback stored for the state, and skips empty slots.
	/// </summary>
	void callCB(Action[] cbs, STATE state)
	{
		var idx = (int)state;
		if (cbs[idx] == null)
		{
			return;
		}

		cbs[idx].Invoke();
	}
}
