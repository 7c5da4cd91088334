/*
 * Shows the ranking changes from a dungeon result as a vertical list of cells built from
 * param.rankingDatas. Each cell gets addTasks, so a cell can queue its own task chain. Only one
 * chain can be pending at a time, and Update runs it. The scroll view stays hidden until the
 * opening animation has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/**
* ダンジョンリザルトのランキング差分表示ダイアログ.
*/
public class DungeonResultRankingDialog : AbstractDialog<DungeonResultRankingDialogParam> {

	//=========================================================================
	// private
	//=========================================================================

	/** 表示可能なセル数. */
	private const uint VIEW_CELL_COUNT = 3;

	/** スクロールビュー. */
	[SerializeField]
	private SavingObjectScrollView _scrollView;

	/** セルプレハブ. */
	[SerializeField]
	private ScrollDungeonResultRankingCell _cellPrefab;

	/** 一度に表示する要素の数. */
	[SerializeField]
	private int _cellCountV = 3;

	/** セルの縦幅. */
	[SerializeField]
	private float _cellOffset = 147f;

	/** タスク. */
	private TaskQueue _taskQ = new TaskQueue();

	//=========================================================================
	// implements AbstractDialog
	//=========================================================================
	/**
	* 更新.
	*/
	private void Update()
	{
		_taskQ.execute();
	}

	/**
	* ダイアログ初期化.
	*/
	protected override IEnumerator initDialog()
	{

		Sys.assert(_scrollView != null, "scrollView is null.");
		Sys.assert(_cellPrefab != null, "cellPrefab is null.");

		// _cellCountV sets the number of cell objects, and each entry is placed _cellOffset units
		// below the previous one.
		_scrollView.init<ScrollDungeonResultRankingCell.Data, ScrollDungeonResultRankingCell>(
				_cellPrefab.gameObject, (uint)_cellCountV, 1, UIScrollView.Movement.Vertical, (cell, i) => {
			cell.init(this.addTasks);
		});

		// Entries are added in the order they appear in the param's list.
		param.rankingDatas.ForEach(data => {
			_scrollView.addData(data, new Vector2(0, -_cellOffset));
		});

		// 更新.
		_scrollView.reposition();
		// Returns the scroll view to its start after the layout is rebuilt.
		_scrollView.resetPosition();

		yield break;
	}

	/**
	* 開始前のセットアップ.
	*/
	protected override void preStartAnim()
	{
		// Hidden here, then shown in onOpened once the dialog has finished opening.
		base.preStartAnim();

		// アニメーション開始前は隠しておく.
		_scrollView.gameObject.SetActive(false);
	}

	/**
	* 開いた時の処理.
	*/
	protected override void onOpened()
	{
		base.onOpened();

		// 隠してたものを表示する.
		_scrollView.gameObject.SetActive(true);
	}

	//=========================================================================
	// private
	//=========================================================================
	/**
	* タスクの追加.
	*/
	private bool addTasks(TaskSystem.Tasks tasks)
	{
		// A cell's tasks are rejected while an earlier chain is still queued; the cell sees false.
		if(!_taskQ.isEmpty) {
			return false;
		}
		
		_taskQ.add(tasks);

		return true;
	}


}
