/*
 * Drives the center area of the archive screen, which moves between a dungeon list, a series list
 * for the chosen dungeon, and a detail panel for one lost entry. Every view change is built as
 * Tasks and added to _taskQ, and Update runs the queue each frame, so tweens, list swaps and
 * dialogs happen in the order they were queued. init builds the dungeon list, queues the opening
 * tween, and then queues one dialog for each series that holds new entries. Clicks do nothing
 * while the queue holds work or a tween player is still running, and onClickReturnButton steps
 * back one view at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static TaskSystem;

public class LostArchiveUICenterObject : AbstractLostArchiveUIObject {
	/// <summary>
	/// Current view. Return goes from DETAIL to SERIES to DUNGEON, and from DUNGEON it leaves the
	/// screen.
	/// </summary>
	public enum VIEW_MODE {
		DUNGEON,
		SERIES,
		DETAIL,
	}

	private const uint SCROLL_VIEW_OBJ = 6u;

	[SerializeField] private UIWidget _scrollArea = null;
	[SerializeField] private SavingObjectScrollView _dungeonList = null;
	[SerializeField] private LostArchiveSeriesList _seriesList = null;
	[SerializeField] private GameObject _dungeonCellPrefab = null;
	[SerializeField] private TweenersPlayer _listSendTpl = null;
	[SerializeField] private TweenersPlayer _listBackTpl = null;
    [SerializeField] private TweenersPlayer _detailSendTpl = null;
	[SerializeField] private TweenersPlayer _detailBackTpl = null;
    [SerializeField] private UIWidget _dungeonListParent = null;
	[SerializeField] private UIWidget _seriesListParent = null;
	[SerializeField] private UIWidget _listMainParent = null;
	[SerializeField] private UILabel _sortLabel = null;
	[SerializeField] private LostArchiveDetail _lostDetail = null;

	[SerializeField] private Vector2 _listAlignmentOffset = Vector2.zero;

	/// <summary>
	/// Serial queue for every view change and dialog. Whether it is empty is the busy check used by
	/// clicks, sorting and the dungeon list rebuild.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();
	private VIEW_MODE _viewMode;
	/// <summary>
	/// The last applied sort choice. Until sortDungeon changes it, it holds each enum's first
	/// member, RATE and GREATER.
	/// </summary>
	private LostDungeonSortOrder.SORT_CATEGORY _category;
	private LostDungeonSortOrder.SORT_ORDER _order;

	private LostArchiveUI _ui;

	public LostArchiveUICenterObject() : base() {}

	/// <summary>
	/// True only when all four tween players have finished both their start and end lists. Each
	/// frame builder below checks it and queues nothing when it is false.
	/// </summary>
	public bool isEndTweeners {
		get {return (
			this._listSendTpl.isStartTweenerListEnded() &&
			this._listSendTpl.isEndTweenerListEnded()   &&
			this._listBackTpl.isStartTweenerListEnded() &&
			this._listBackTpl.isEndTweenerListEnded()   &&
			this._detailSendTpl.isStartTweenerListEnded() &&
			this._detailSendTpl.isEndTweenerListEnded() &&
			this._detailBackTpl.isStartTweenerListEnded() &&
			this._detailBackTpl.isEndTweenerListEnded()
		);}
	}

	/// <summary>
	/// The dungeon list is built before anything is queued, because createDungeonScrollview returns
	/// without building when the queue holds tasks.
	/// </summary>
	public void init(LostArchiveUI ui) {
		this._ui = ui;

		this._dungeonList.init<LostArchivePanelDungeonCell.Data, LostArchivePanelDungeonCell>(
			this._dungeonCellPrefab, SCROLL_VIEW_OBJ, 1u, UIScrollView.Movement.Vertical, (cell, i) => {
				cell.init(this.selectDungeon);
			}, true
		);
		this.createDungeonScrollview();

		// Series cells report the chosen lost id back through selectLost.
		this._seriesList.init(this.selectLost);
		this._seriesListParent.gameObject.SetActive(false);

		// フレームインして、背景のリストを表示	
		Tasks tasks = new Tasks();
		this.addFrameInSendListTasks(tasks);
		this._taskQ.add(tasks);

		Player player = DataManager.getInstance().player.getMine();

		// Every time the detail tween's start list finishes, the detail panel's completion and
		// reward tweens play.
		this._detailSendTpl.onStartTweenerFinished.Add(new EventDelegate(() => {
			this._lostDetail.playLostCompTpl(true);
			this._lostDetail.playRewardGetTpl();
		}));

		// For each series with at least one new lost, a dialog listing those entries is queued.
		// The new-lost tutorial follows it when the scene adds any tutorial tasks. For example,
		// two series with new entries give two dialogs, both after the opening tween.
		foreach(KeyValuePair<uint, LostSeries> series in player.getLostSerieses()) {
			List<Lost> newLosts = new List<Lost>();
			foreach(KeyValuePair<uint, Lost> lost in player.getLosts(series.Value.m.seriesId)) {
				if(lost.Value.isNew) {
					newLosts.Add(lost.Value);
				}
			}

			if(newLosts.Count > 0) {
				LostArchiveDialogEnemyParam dialogParam = new LostArchiveDialogEnemyParam(newLosts, this._ui.checkSceneRunTask);
				this._taskQ.add(new GameMainWaitDialogTask(dialogParam));

				Tasks tutorialTasks = new Tasks();
				this._ui.scene.addTutorialTasks(tutorialTasks, TutorialDef.LOCATION.LOST_ARCHIVE, TutorialDef.TIMING.LOST_ARCHIVE_NEW_LOST);
				if(tutorialTasks.Count > 0) {
					this._taskQ.add(tutorialTasks);
				}
			}
		}
	}

	/// <summary>
	/// Returns false and does nothing while the queue is busy or a tween is running. Otherwise it
	/// queues one step back and returns true.
	/// </summary>
	public bool onClickReturnButton() {
		if(!this._taskQ.isEmpty) { return false; }
		if(!this.isEndTweeners) { return false; }

		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();

		Tasks tasks = new Tasks();

		switch(this._viewMode) {
		// The save is queued on its own ahead of the task group, so it runs before
		// moveToUnionBase.
		case VIEW_MODE.DUNGEON:
			// どれ押されても次のシーンに遷移するので、ローカルセーブ.
			this._taskQ.add(new LocalSaveTask());
			
			// フレームアウトして戻る
			tasks.Add(new Task(
				delegate() {
					this._ui.moveToUnionBase();
				}, null, null
			));
			break;

		case VIEW_MODE.SERIES:
			// 一度消して再生成
			if(!this.addFrameOutBackListTasks(tasks)) { return false; }
			tasks.Add(new Task(
				delegate() {
					this._seriesListParent.gameObject.SetActive(false);
					this._dungeonListParent.gameObject.SetActive(true);
				}, null, null
			));
			if(!this.addFrameInBackListTasks(tasks)) { return false; }
			tasks.Add(new Task(
				delegate() {
					this._viewMode = VIEW_MODE.DUNGEON;
				}, null, null
			));
			break;

		case VIEW_MODE.DETAIL:
			// 項目一覧に戻る場合
			if(!this.addFrameOutDetailTasks(tasks)) { return false; }
			tasks.Add(new Task(
				delegate() {
					// Shows again the list frame that addFrameInDetailTasks hid, and shows the
					// series list rather than the dungeon list.
					this._listMainParent.gameObject.SetActive(true);
					this._seriesListParent.gameObject.SetActive(true);

					this._dungeonListParent.gameObject.SetActive(false);
				}, null, null
			));
			if(!this.addFrameInBackListTasks(tasks)) { return false; }
			tasks.Add(new Task(
				delegate() {
					this._viewMode = VIEW_MODE.SERIES;
				}, null, null
			));

			break;
		}

		// リストタスク追加
		this._taskQ.add(tasks);
		return true;
	}

	/// <summary>
	/// clickIconButtonProc gets the empty-queue check as its gate and createSortDialog as its
	/// action.
	/// </summary>
	public void onClickSort() {
		UIInteractionUtils.clickIconButtonProc(
			() => this._taskQ.isEmpty,
			this.createSortDialog,
			null,
			SoundDef.SE_COMMON.DIALOG_OPEN,
			SoundDef.SE_COMMON.DIALOG_CLOSE,
			SoundDef.SE_COMMON.DIALOG_CLOSE
		);
	}
	/// <summary>
	/// Only a DeckEditUICenterObjectParam is applied, and only its local position. Any other param
	/// leaves the object where it is.
	/// </summary>
	public override void setParam(AbstractPrefabParam prefabParam) {
		DeckEditUICenterObjectParam param = prefabParam as DeckEditUICenterObjectParam;
		if(param == null) { return; }

		base.transform.localPosition = param.localPosition;
	}

	protected override void Start() {
		base.Start();
		Sys.assert(this._scrollArea != null, "scrol lArea is null.");
		Sys.assert(this._dungeonList != null, "dungeon List is null.");
		Sys.assert(this._seriesList != null, "series List is null.");
		Sys.assert(this._dungeonCellPrefab != null, "dungeon Cell Prefab is null.");
		Sys.assert(this._listSendTpl != null, "list Send Tpl is null.");
		Sys.assert(this._listBackTpl != null, "list Back Tpl is null.");
		Sys.assert(this._detailSendTpl != null, "detail Send Tpl is null.");
		Sys.assert(this._detailBackTpl != null, "detail Back Tpl List is null.");
		Sys.assert(this._dungeonListParent != null, "dungeon List Parent is null.");
		Sys.assert(this._seriesListParent != null, "series List Parent is null.");
		Sys.assert(this._listMainParent != null, "list Main Parent is null.");

	}

	/// <summary>
	/// Moves the queued tasks forward once per frame. No queued view change runs without this call.
	/// </summary>
	private void Update() {
		this._taskQ.execute();
	}

	/// <summary>
	/// Adds one cell for each challenged dungeon whose first series has been obtained, then applies
	/// the current sort and lays out the list. For example, three challenged dungeons, one of them
	/// with an unobtained first series, give two cells.
	/// </summary>
	private void createDungeonScrollview() {
		// 表示に使うタスクキューがからになったら並び替え表示出来る.
		if(!this._taskQ.isEmpty) { return; }

		MasterDungeonDriver md = DataManager.getInstance().masterDungeon;
		Player mine = DataManager.getInstance().player.getMine();

		foreach(uint masterDungeonId in mine.challengedDungeonIDList) {
			MasterDungeon masterDungeon2 = md.get(masterDungeonId);

			// Only seriesIds[0] is checked. Later series of the dungeon do not decide whether its
			// cell is shown.
			if(!DataManager.getInstance().masterLost.isSeriesGet(masterDungeon2.seriesIds[0])) { continue; }

			LostArchivePanelDungeonCell.Data d = new LostArchivePanelDungeonCell.Data(
				masterDungeon2,
				mine.getLostRate(masterDungeonId),
				mine.isExistNewSeries(masterDungeonId)
			);
			this._dungeonList.addData(d, this._listAlignmentOffset);
		}

		// The sort runs before the size, position and refresh calls, so those calls lay out the
		// cells in sorted order.
		this.sortDungeon(this._category, this._order);

		// スクロールエリアサイズ変更.
		this._dungeonList.changeSize(new Vector2(this._scrollArea.width, this._scrollArea.height));
		// スクロール位置設定.
		this._dungeonList.resetPosition();
		// スクロールエリア内調整.
		this._dungeonList.reposition();
		// 作成.
		this._dungeonList.refresh();
	}

	/// <summary>
	/// Dungeon cell callback. Queues the frame-out, the swap to a series list built from seriesIds,
	/// the frame-in, and finally sets SERIES. Returns false without queuing if a tween is running.
	/// </summary>
	private bool selectDungeon(uint[] seriesIds) {
		Tasks tasks = new Tasks();

        if(!this.addFrameOutSendListTasks(tasks)) { return false; }
		tasks.Add(new Task(
			delegate() {
				this._seriesListParent.gameObject.SetActive(true);
				this._seriesList.createSeriesScrollview(seriesIds);
				this._dungeonListParent.gameObject.SetActive(false);
			}, null, null
		));
		if(!this.addFrameInSendListTasks(tasks)) { return false; }
		tasks.Add(new Task(
			delegate() {
				this._viewMode = VIEW_MODE.SERIES;
			}, null, null
		));

		this._taskQ.add(tasks);
		return true;
	}

	/// <summary>
	/// Series cell callback. The detail builder sets DETAIL when its task starts, and the last task
	/// sets it again after the tween.
	/// </summary>
	private bool selectLost(uint lostId) {
		Tasks tasks = new Tasks();

        // フレームアウト
        if(!this.addFrameOutSendListTasks(tasks)) { return false; }

		if(!this.addFrameInDetailTasks(tasks, lostId)) { return false; }

		tasks.Add(new Task(
			delegate() {
				this._viewMode = VIEW_MODE.DETAIL;
			}, null, null
		));

		this._taskQ.add(tasks);
		return true;
    }

	/// <summary>
	/// Offers one choice for each pair of category and order. With one category and two orders that
	/// is two choices. The picked pair is applied through sortDungeon.
	/// </summary>
	private void createSortDialog() {
		MasterLocaleDriver md = DataManager.getInstance().masterLocale;
		SortChoicesController<
			LostDungeonSortOrder.SORT_CATEGORY,
			LostDungeonSortOrder.SORT_ORDER
		> c = new SortChoicesController<
			LostDungeonSortOrder.SORT_CATEGORY,
			LostDungeonSortOrder.SORT_ORDER
		>((ec, eo) => {
			// If the choice lacks either part, the current sort stays unchanged.
			if(!ec.HasValue || !eo.HasValue) {
				return;
			}

			LostDungeonSortOrder.SORT_CATEGORY s = ec.Value;
			LostDungeonSortOrder.SORT_ORDER o = eo.Value;
			this.sortDungeon(s, o);
		}, this._category, this._order);

		CommonDialogOrderSelectParam p = new CommonDialogOrderSelectParam(c);
		p.title = md.get(LocaleDef.COMMON.Sort).msg;

		foreach(
			LostDungeonSortOrder.SORT_CATEGORY s
			in EnumExtension.Values<LostDungeonSortOrder.SORT_CATEGORY>()
		) {
			foreach(
				LostDungeonSortOrder.SORT_ORDER o
				in EnumExtension.Values<LostDungeonSortOrder.SORT_ORDER>()
			) {
				Sys.assert(
					LostDungeonSortOrder.SORT_CATEGPRY_NAME.ContainsKey(s),
					"Not defined category name : " + s.ToString()
				);

				Sys.assert(
					LostDungeonSortOrder.SORT_ORDER_STRING.ContainsKey(s),
					"Not defined category order name : " + s.ToString()
				);

				// Order names are nested by category, so the inner table is read by order once the
				// category has been found.
				Hashtable n = (Hashtable)LostDungeonSortOrder.SORT_ORDER_STRING[s];

				Sys.assert(
					n.ContainsKey(o),
					"Not defined order name : " + o.ToString()
				);

				// Table values are unboxed to int and cast to LocaleDef.COMMON to fetch the
				// localized text.
				p.addOrder(new LostDungeonSortOrder(
					s, o,
					md.get((LocaleDef.COMMON)((int)LostDungeonSortOrder.SORT_CATEGPRY_NAME[s])).msg,
					md.get((LocaleDef.COMMON)((int)n[o])).msg
				));
			}
		}

		// The dialog is queued like any other step, so the queue stays non-empty while this task
		// is pending.
		this._taskQ.add(new GameMainWaitDialogTask(
			new CommonDialogSingleOrderSelectParam(p)
		));
	}

	/// <summary>
	/// The label is the category name followed by the order symbol. A key missing from its table
	/// adds nothing, and if both are missing the label is empty.
	/// </summary>
	private void setSortLabel() {
		MasterLocaleDriver md = DataManager.getInstance().masterLocale;

		string label = string.Empty;

		if(LostDungeonSortOrder.SORT_CATEGPRY_NAME.ContainsKey(this._category)) {
			label = md.get((LocaleDef.COMMON)LostDungeonSortOrder.SORT_CATEGPRY_NAME[this._category]).msg;
		}

		if(LostDungeonSortOrder.SORT_ORDER_SYMBOL.ContainsKey(this._order)) {
			label += md.get((LocaleDef.COMMON)((int)LostDungeonSortOrder.SORT_ORDER_SYMBOL[this._order])).msg;
		}

		this._sortLabel.text = label;
	}

	/// <summary>
	/// The choice is stored first, so setSortLabel and later list rebuilds use it.
	/// </summary>
	private void sortDungeon(
		LostDungeonSortOrder.SORT_CATEGORY category,
		LostDungeonSortOrder.SORT_ORDER    order
	) {
		this._category = category;
		this._order    = order;

		Sys.assert(LostDungeonSortOrder.SORT_FUNCS.ContainsKey(this._category), "unknown category");
		Hashtable funcs = (Hashtable)LostDungeonSortOrder.SORT_FUNCS[this._category];
		Sys.assert(funcs.ContainsKey(this._order), "unknown order");

		SavingObjectScrollView.IScrollViewController<
			LostArchivePanelDungeonCell.Data,
			LostArchivePanelDungeonCell
		> ctrl = this._dungeonList.getCtrl<
			LostArchivePanelDungeonCell.Data,
			LostArchivePanelDungeonCell
		>();
		// The comparison is taken from the table for the stored order. The rate arithmetic is in
		// LostDungeonSortOrder.
		ctrl.sort((a, b) => {
			LostDungeonSortOrder.Comparison f = (LostDungeonSortOrder.Comparison)funcs[this._order];
			return f(a, b);
		});

		// The list is repositioned after sorting so that the cells move to their new places.
		this._dungeonList.reposition();
		this.setSortLabel();
	}

	/// <summary>
	/// Each frame builder returns false when a tween is running. Otherwise it adds one task that
	/// plays a tween list and polls it until the list ends. Most builders also have a closing
	/// delegate.
	/// </summary>
	private bool addFrameInSendListTasks(Tasks tasks) {
		if(!this.isEndTweeners) { return false; }

		tasks.Add(new Task(
			delegate() {
				this._listSendTpl.playStartTweenerList();
			},
			delegate() {
				return this._listSendTpl.isStartTweenerListEnded() ?
					TaskSystem.RESULT.SUCCESS :
					TaskSystem.RESULT.RUNNING;
			},
			delegate() {
				this._dungeonList.refresh();
				this._seriesList.refresh();
			}
		));
		return true;
	}

	/// <summary>
	/// Forward frame-out. It has no closing delegate because the caller's next task swaps the
	/// lists.
	/// </summary>
	private bool addFrameOutSendListTasks(Tasks tasks) {
		if(!this.isEndTweeners) { return false; }

		tasks.Add(new Task(
			delegate() {
				this._listSendTpl.playEndTweenerList();
			},
			delegate() {
				return this._listSendTpl.isEndTweenerListEnded() ?
					TaskSystem.RESULT.SUCCESS :
					TaskSystem.RESULT.RUNNING;
			}, null
		));
		return true;
	}

	/// <summary>
	/// Back-direction versions of the send builders, used by onClickReturnButton.
	/// </summary>
	private bool addFrameInBackListTasks(Tasks tasks) {
		if(!this.isEndTweeners) { return false; }

		tasks.Add(new Task(
			delegate() {
				this._listBackTpl.playStartTweenerList();
			},
			delegate() {
				return this._listBackTpl.isStartTweenerListEnded() ?
					TaskSystem.RESULT.SUCCESS :
					TaskSystem.RESULT.RUNNING;
			},
			delegate() {
				this._dungeonList.refresh();
				this._seriesList.refresh();
			}
		));
		return true;
	}

	private bool addFrameOutBackListTasks(Tasks tasks) {
		if(!this.isEndTweeners) { return false; }

		tasks.Add(new Task(
			delegate() {
				this._listBackTpl.playEndTweenerList();
			},
			delegate() {
				return this._listBackTpl.isEndTweenerListEnded() ?
					TaskSystem.RESULT.SUCCESS :
					TaskSystem.RESULT.RUNNING;
			},
			delegate() {
				this._dungeonList.refresh();
				this._seriesList.refresh();
			}
		));
		return true;
	}

	/// <summary>
	/// Loads the detail for lostId, hides the list frame and starts the detail tween, all within
	/// the task's start.
	/// </summary>
	private bool addFrameInDetailTasks(Tasks tasks, uint lostId) {
		if(!this.isEndTweeners) { return false; }

		tasks.Add(new Task(
			delegate() {
				this._viewMode = VIEW_MODE.DETAIL;
				this._lostDetail.init(lostId);
				this._listMainParent.gameObject.SetActive(false);

				this._detailSendTpl.playStartTweenerList();
			},
			delegate() {
				return this._listSendTpl.isStartTweenerListEnded() ?
					TaskSystem.RESULT.SUCCESS :
					TaskSystem.RESULT.RUNNING;
			},
			null
		));
		return true;
	}

	/// <summary>
	/// After the back tween, the closing delegate refreshes the series list and calls
	/// playLostCompTpl with false.
	/// </summary>
	private bool addFrameOutDetailTasks(Tasks tasks) {
		if(!this.isEndTweeners) { return false; }

		tasks.Add(new Task(
			delegate() {
				this._detailBackTpl.playEndTweenerList();
			},
			delegate() {
				return this._detailBackTpl.isEndTweenerListEnded() ?
					TaskSystem.RESULT.SUCCESS :
					TaskSystem.RESULT.RUNNING;
			},
			delegate() {
				this._seriesList.refresh();
				this._lostDetail.playLostCompTpl(false);
			}
		));
		return true;
	}

	/// <summary>
	/// Same null handling as the sort dialog callback: sortDungeon runs only when both parts are
	/// present.
	/// </summary>
	private void applySortChoice(
		LostDungeonSortOrder.SORT_CATEGORY? ec,
		LostDungeonSortOrder.SORT_ORDER?    eo
	) {
		if(!ec.HasValue || !eo.HasValue) {
			return;
		}

		LostDungeonSortOrder.SORT_CATEGORY s = ec.Value;
		LostDungeonSortOrder.SORT_ORDER    o = eo.Value;
		this.sortDungeon(s, o);
	}
}
