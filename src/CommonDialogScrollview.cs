/*
 * A single-button dialog whose body is a grid inside a scroll view. Rows come from one of two
 * sources. If the param supplies createScrollObj, that delegate builds them straight into the grid
 * after the old children are destroyed. Otherwise each scrollStrings entry becomes a row from a
 * prefab loaded asynchronously. The grid is repositioned at once, again from the task queue driven
 * by Update, and once more after prefab rows are added. Every reposition resets the scroll view's
 * position.
 */
using System.Collections;
using UnityEngine;

// スクロールビューに文字列を設定するために使う。
// 表示するスクロールビューは、param.createScrollObj
// を  CommonDialogときの createScrollObj に渡すことで
// それに相当するスクロールビューの表示を判断できる。
public class CommonDialogScrollview : CommonDialogSingleButton {
	const string COMMON_SCROLL_STRING_PATH = "Overlay/CommonScrollString";
	const float SCROLL_VIEW_MARGIN = 100.0f;

	public enum SCROLL_TYPE {
		VERTICAL = 0,
		HORIZONTAL,
	}

	[SerializeField]
	UIScrollView _scrollView;
	[SerializeField]
	UIGrid _grid;
	[SerializeField]
	UISprite _frame;

	TaskQueue _taskQueue = new TaskQueue(null, null);

	protected override IEnumerator initDialog(){
		StartCoroutine(base.initDialog());

		Sys.assert(_scrollView != null, "scrollview is null.");
		Sys.assert(_grid != null, "grid is null.");
		Sys.assert(_frame != null, "frame is null.");

		CommonDialogScrollviewParam param = this.param as CommonDialogScrollviewParam;
		if (param == null) { yield break; }

		// The frame is the scroll view width plus a fixed margin; for example, a width of 400
		// gives a frame 500 wide.
		_frame.width = (int)(param.scrollViewWidth + SCROLL_VIEW_MARGIN);

		// The string rows load asynchronously, so they may appear after the first reposition; the
		// grid is repositioned again once they have been added.
		StartCoroutine(createStringObjects(param));
		updateScrollObjList(param);

		_grid.cellWidth = param.cellWidth;
		_grid.cellHeight = param.cellHeight;

		_grid.onReposition = onReposition;
		_grid.Reposition();

		// なぜかCellWidthの反映が遅れるので、
		// 次のフレームもう一度実行する。
		_taskQueue.add(new Task(
			() => {
				_grid.Reposition();
			}
		));
	}

	void Update() {
		_taskQueue.update();
	}

	IEnumerator createStringObjects(CommonDialogScrollviewParam param) {
		if (param == null) { yield break; }
		if (param.scrollStrings.Count == 0) { yield break; }
		// When createScrollObj is set, updateScrollObjList builds the rows instead, so the two
		// sources never both run.
		if (param.createScrollObj != null) { yield break; }

		ResourceManager rm = ResourceManager.getInstance();

		IHandle resourceHandle = rm.loadAsync<GameObject>(
			PathDef.PACK_TYPE.SCENE,
			COMMON_SCROLL_STRING_PATH
		);
		// Polls once per frame until the prefab has loaded; there is no timeout.
		while (!rm.isLoaded(resourceHandle)) {
			yield return null;
		}

		GameObject resource = rm.getResource<GameObject>(resourceHandle);

		foreach (CommonButtonParam scrollString in param.scrollStrings) {
			GameObject obj = GameObject.Instantiate(resource) as GameObject;
			Sys.assert(obj != null, "Cant create string object.");
			CommonScrollString commonScrollString = obj.GetComponent<CommonScrollString>();
			commonScrollString.buttonParam = scrollString;
			commonScrollString.transform.SetParent(_grid.transform, false);
			commonScrollString.transform.localScale = Vector3.one;
		}
		_grid.Reposition();
	}

	void updateScrollObjList(CommonDialogScrollviewParam param) {
		if (_grid == null) { return; }
		if (param == null || param.createScrollObj == null) { return; }

		// 一旦グリッドにアタッチされている子オブジェクトをすべて削除
		_grid.transform.DestroyChildrenWithDetach();
		// 渡された引数を使用して、リストを作成する。
		param.createScrollObj(_grid.transform);
	}

	/// <summary>
	/// Called after each grid reposition, so the scroll view position is reset to fit the changed
	/// content.
	/// </summary>
	void onReposition() {
		_scrollView.ResetPosition();
	}
}
