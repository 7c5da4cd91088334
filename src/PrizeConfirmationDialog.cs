/*
 * Shows a fixed list of found treasures in a vertically scrolling grid beside one detail window.
 * Awake creates the window from its prefab. initDialog sets the title, fills the scroll view from
 * the parameter list and selects the first cell. Tapping a cell stores its treasure in
 * _curTreasure and shows it in the window, and each cell checks itself against _curTreasure
 * through the predicate it is given. A long press on a card queues a card info dialog on _taskQ,
 * which Update runs every frame and onEnd stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宝物獲得確認ダイアログ
/// </summary>
public class PrizeConfirmationDialog : AbstractDialog<PrizeConfirmationDialogParam> {
	/// <summary>
	/// Defaults for the serialized layout counts below: 3 columns by 4 rows gives a pool of 12
	/// cells.
	/// </summary>
	private const int CELL_HORIZONTAL_LAYOUT_COUNT = 3;
	private const int CELL_VERTICAL_LAYOUT_COUNT = 4;

	#region SerializeField
	[SerializeField] private Transform _foundTreasureWindowParent = null;
	[SerializeField] private FoundTreasureWindow _foundTreasureWindowPrefab = null;
	[SerializeField] private UILabel _title = null;
	[SerializeField] private SavingObjectScrollView _scrollView = null;
	[SerializeField] private UILabel _posessionCount = null;
	[SerializeField] private ScrollPrizeConfirmCell _cellPrefab = null;
	#endregion	// SerializeField

	#region serialize variable
	[SerializeField] private int _cellLayoutCountH = CELL_HORIZONTAL_LAYOUT_COUNT;
	[SerializeField] private int _cellLayoutCountV = CELL_VERTICAL_LAYOUT_COUNT;
	/// <summary>
	/// Applied as (offset, -offset) to every cell, so the default 100 gives each cell an offset of
	/// (100, -100).
	/// </summary>
	[SerializeField] private int _cellAlignmentOffset = 100;
	#endregion	// serialize variable

	#region member variable
	private FoundTreasureWindow _foundTreasureWindow = null;
	/// <summary>
	/// Mirrors the entries handed to the scroll view and is cleared together with it in
	/// addData(list).
	/// </summary>
	private List<IFoundTreasureContent> _datas = new List<IFoundTreasureContent>();
	/// <summary>
	/// Treasure currently shown in the window. Only onTrigger sets it, and each cell's selection
	/// predicate reads it.
	/// </summary>
	private IFoundTreasureContent _curTreasure = null;
	
	// 長押したときにタスクキューで会話を挿む
	private TaskQueue _taskQ = new TaskQueue(null);
	#endregion	// member variable

	private void	Awake() {
		Sys.assert(_foundTreasureWindowParent != null, "foundTreasureWindowParent is null.");
		Sys.assert(_foundTreasureWindowPrefab != null, "foundTreasureWindowPrefab is null.");

		// Instantiated once per dialog. SetParent with false keeps the prefab's local position and
		// scale under the parent.
		var	obj = Instantiate(_foundTreasureWindowPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_foundTreasureWindowParent, false);
		_foundTreasureWindow = obj.GetComponent<FoundTreasureWindow>();
		Sys.assert(_foundTreasureWindow != null, "foundTreasureWindow is null.");
	}
	/// <summary>
	/// ダイアログを初期化する.(継承先で実装すること)
	/// </summary>
	protected override IEnumerator	initDialog() {
		Sys.assert(_title != null, "title is null,");
		Sys.assert(_scrollView != null, "scrollView is null,");
		Sys.assert(_posessionCount != null, "posessionCount is null,");
		Sys.assert(_cellPrefab != null, "cellPrefab is null,");

		_title.text = param.title;
		createCells();
		yield break;
	}
	private	void	Update() {
		// Advancing the queue each frame is what runs the card info dialogs that dispCardInfo
		// adds.
		_taskQ.execute();
	}
	/// <summary>
	/// 終了
	/// </summary>
	override protected void	onEnd() {
		base.onEnd();
		_taskQ.end();
	}
	/// <summary>
	/// ×ボタンが押された時のハンドラー
	/// </summary>
	override protected bool		close(System.Action callback = null) {
		// Wraps the caller's callback so the tutorial manager's setEndWaitButton runs first. A
		// null callback is allowed.
		return base.close(() => {
			SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
			if(callback != null) {
				callback();
			}
		});
	}
	
	private void	createCells() {
		// Set before the cells are built, so the label holds the total even when addData returns
		// before its own update.
		_posessionCount.text = param.tmpList.Count.ToString();

		// スクロールビューを初期化
		initScrollView(new FoundTreasureIcon.Callbacks(onTrigger, null, onLongPress));
		addData(param.tmpList);
	}
	private void	initScrollView(FoundTreasureIcon.Callbacks callbacks) {
		// Pools H × V cells (12 by default), H per row. Each cell gets the tap and long-press
		// handlers and a predicate that is true only for the treasure in _curTreasure.
		_scrollView.init<IFoundTreasureContent, ScrollPrizeConfirmCell>(
			_cellPrefab.gameObject, (uint)(_cellLayoutCountH * _cellLayoutCountV), (uint)_cellLayoutCountH,
			UIScrollView.Movement.Vertical,
			(cell, i) => {
				cell.init(callbacks, (treasure) => _curTreasure == treasure);
			});
	}
	private void	addData(IFoundTreasureContent foundTreasure) {
		var	offset = new Vector2(_cellAlignmentOffset, -_cellAlignmentOffset);
		_scrollView.addData(foundTreasure, offset);
		_datas.Add(foundTreasure);
	}
	private void	addData(List<IFoundTreasureContent> foundTreasures) {
		// Clears both the view and _datas first, so a second call replaces the contents instead of
		// appending.
		_scrollView.clear();
		_datas.Clear();
		foundTreasures.ForEach((foundTreasure) => {
			addData(foundTreasure);
		});
		// Repositioning after all the adds lays the cells out once for the whole list.
		_scrollView.reposition();
		
		// The early returns below skip the initial selection when there is no pooled cell or the
		// first one is inactive.
		var	objs = _scrollView.getObjs<IFoundTreasureContent, ScrollPrizeConfirmCell>();
		if(objs == null) {
			return;
		}
		var	obj = objs[0];
		if(obj == null) {
			return;
		}
		if(!obj.gameObject.activeSelf) {
			return;
		}

		// 一番最初のを表示します
		onTrigger(obj.icon);
		_posessionCount.text = foundTreasures.Count.ToString();
	}
	/// <summary>
	/// 宝物アイコンをタップした時の挙動
	/// </summary>
	private bool	onTrigger(FoundTreasureIcon icon) {
		// A null icon changes nothing and reports false.
		if(icon == null) {
			return false;
		}
		_curTreasure = icon.foundTreasure;
		_foundTreasureWindow.set(icon.foundTreasure);
		return true;
	}
	/// <summary>
	/// 宝物アイコンを長押しした時の挙動
	/// </summary>
	private bool	onLongPress(FoundTreasureIcon icon) {
		// 長押しではすべてが出来ないようにしてください
		var treasure = icon.foundTreasure;
		// Only cards react to a long press, and every other type returns false. The as cast yields
		// null for a non-PossessionCard, which dispCardInfo rejects.
		switch(treasure.treasureType) {
			case Treasure.TYPE.CARD:{
				return dispCardInfo(treasure as PossessionCard);
			}
		}
		return false;
	}
	/// <summary>
	/// カード情報を表示する
	/// </summary>
	private bool	dispCardInfo(PossessionCard card) {
		// While a card info task is still queued, further long presses are ignored and return
		// false, so at most one is pending.
		if(!_taskQ.isEmpty) {
			return false;
		}
		if(card == null) {
			return false;
		}
		_taskQ.add(
			new GameMainWaitDialogTask(new CardInfoDialogParam(card.data))
		);
		return true;
	}
}
